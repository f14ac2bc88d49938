/*
 * Wraps a native sampler library behind one static API: an enable flag, a single active
 * instrument, and note events sent on MIDI channel 1. Loading checks that the file exists and
 * returns the current instrument when the stored path matches. Otherwise it unloads any previous
 * instrument, hands the path to the native load call, and calls SamplerSetInstrument, which
 * activates it natively, records it in ActiveInstrument and queues ActiveInstrumentChangedEvent
 * for the main thread through ThreadManager. Unloading raises the same event at once on the
 * calling thread. Each state change and native call runs under _samplerLock, which nested calls
 * re-enter on the same thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using AOT;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Juce4Unity
{
    public static class Juce
    {
        /// <summary>
        /// Holds the name and full path of the instrument last activated; it is set only in
        /// SamplerSetInstrument and cleared only in SamplerUnloadInstrument.
        /// </summary>
        public static Instrument? ActiveInstrument { get; private set; }
        public static bool SamplerEnabled { get; private set; }

        /// <summary>
        /// Serializes the flag, ActiveInstrument and the native calls; a C# lock is re-entrant, so
        /// DisableSampler and SamplerLoadInstrument can call other locked methods here without
        /// deadlocking.
        /// </summary>
        private static readonly object _samplerLock = new object();

        private delegate void InternalMidiInputCallback(int id, byte command, byte control, byte value);

        [DllImport("AudioPlugin_Juce4Unity_Sampler", EntryPoint = "midiDeviceManagerRegisterCallback")]
        private static extern void midiDeviceManagerRegisterCallback(
            InternalMidiInputCallback callback
        );
        
        [DllImport("AudioPlugin_Juce4Unity_Sampler", EntryPoint = "samplerReset")]
        private static extern void samplerReset();
        
        /// <summary>
        /// Paths cross to the native side as a StringBuilder, with its character count from
        /// sb.Length passed alongside.
        /// </summary>
        [DllImport("AudioPlugin_Juce4Unity_Sampler", EntryPoint = "samplerLoadInstrument")]
        private static extern void samplerLoadInstrument(
            StringBuilder path,
            int len
        );
        
        [DllImport("AudioPlugin_Juce4Unity_Sampler", EntryPoint = "samplerUnloadInstrument")]
        private static extern void samplerUnloadInstrument(
            StringBuilder path,
            int len
        );

        [DllImport("AudioPlugin_Juce4Unity_Sampler", EntryPoint = "samplerClearInstruments")]
        private static extern void samplerClearInstruments();

        [DllImport("AudioPlugin_Juce4Unity_Sampler", EntryPoint = "samplerSetInstrument")]
        private static extern void samplerSetInstrument(
            StringBuilder builder,
            int len
        );
        
        [DllImport("AudioPlugin_Juce4Unity_Sampler", EntryPoint = "samplerNoteOn")]
        private static extern void samplerNoteOn(
            int channel,
            int midi,
            float velocity
        );

        [DllImport("AudioPlugin_Juce4Unity_Sampler", EntryPoint = "samplerNoteOff")]
        private static extern void samplerNoteOff(
            int channel,
            int midi
        );

        [DllImport("AudioPlugin_Juce4Unity_Sampler", EntryPoint = "samplerAllNotesOff")]
        private static extern void samplerAllNotesOff(
            int channel
        );

        public static void EnableSampler()
        {
            lock (_samplerLock)
            {
                // A second call leaves the state unchanged; enabling loads no instrument by
                // itself.
                if (SamplerEnabled)
                {
                    return;
                }
                SamplerEnabled = true;
            }
        }

        public static void DisableSampler()
        {
            lock (_samplerLock)
            {
                if (!SamplerEnabled)
                {
                    return;
                }
                SamplerEnabled = false;
                // The flag is cleared first, but unloading does not check it, so the active
                // instrument is still released natively.
                SamplerUnloadInstrument();
            }
        }

        public static void ResetSampler()
        {
            lock (_samplerLock)
            {
                samplerReset();
            }
        }

        public static Instrument? SamplerLoadInstrument(string path)
        {
            // A missing file returns null before the lock is taken or any state changes.
            if (!File.Exists(path))
            {
                return null;
            }
            lock (_samplerLock)
            {
                if (!SamplerEnabled)
                {
                    return null;
                }
                // The comparison is against the stored full path, so only a caller passing that
                // same string gets the current instrument back without a reload.
                if (ActiveInstrument?.Path == path)
                {
                    return ActiveInstrument;
                }
                // Releasing the previous instrument first keeps one instrument active at a time.
                SamplerUnloadInstrument();
                var sb = new StringBuilder(path);
                samplerLoadInstrument(sb, sb.Length);
                // For "Sounds/piano.sfz" the name becomes "piano" and the path is resolved against
                // the current directory.
                var instrument = new Instrument(Path.GetFileNameWithoutExtension(path), Path.GetFullPath(path));
                SamplerSetInstrument(instrument);
                return instrument;
            }
        }

        public static void SamplerUnloadInstrument()
        {
            lock (_samplerLock)
            {
                if (ActiveInstrument == null)
                {
                    return;
                }
                var sb = new StringBuilder(ActiveInstrument.Value.Path);
                samplerUnloadInstrument(sb, sb.Length);
                ActiveInstrument = null;
                // Handlers run synchronously while the lock is held, unlike SamplerSetInstrument,
                // which defers them to the main thread.
                ActiveInstrumentChangedEvent?.Invoke();
            }
        }

        public static void SamplerNoteOn(int midi, float velocity)
        {
            lock (_samplerLock)
            {
                if (!SamplerEnabled)
                {
                    return;
                }
                // The channel is fixed at 1; while the sampler is disabled, note-ons are dropped.
                samplerNoteOn(1, midi, velocity);
            }
        }

        public static void SamplerNoteOff(int midi)
        {
            lock (_samplerLock)
            {
                // Unlike note-on there is no enabled check, so releases still reach the native
                // sampler after DisableSampler.
                samplerNoteOff(1, midi);
            }
        }

        public static void SamplerAllNotesOff()
        {
            lock (_samplerLock)
            {
                samplerAllNotesOff(1);
            }
        }

        private static void SamplerSetInstrument(Instrument instrument)
        {
            lock (_samplerLock)
            {
                if (!SamplerEnabled)
                {
                    return;
                }
                var sb = new StringBuilder(instrument.Path);
                samplerSetInstrument(sb, sb.Length);
                ActiveInstrument = instrument;
                // The handler runs during a later ThreadManager.Update, after this lock has been
                // released.
                ThreadManager.RunOnMainThread(() =>
                {
                    ActiveInstrumentChangedEvent?.Invoke();
                });
            }
        }

        public static event Action ActiveInstrumentChangedEvent;
        
        public static void Save()
        {
        }

        
        private delegate void Logger(
            IntPtr message,
            int len
        );
        
        /// <summary>
        /// Matches the Logger delegate; the attribute marks it as a native callback target for AOT
        /// platforms such as IL2CPP. It decodes len bytes of UTF-8 and writes the text to the Unity
        /// log.
        /// </summary>
        [MonoPInvokeCallback(typeof(Logger))]
        private static void LogMidiDeviceManagerMessage(
            IntPtr message,
            int len
        )
        {
            Debug.Log(Marshal.PtrToStringUTF8(message, len));
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
        }
    }
}
