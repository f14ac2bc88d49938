/*
 * Plays notes on the built-in sampler and on output devices, and keeps a lock-guarded list of
 * voices to track what sounds. Each NoteOn adds one voice with a null device for the sampler, plus
 * one voice per device it reached. Note-off calls clear those voices and raise events for
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using JetBrains.Annotations;
using Juce4Unity;

namespace Galvetix.Welnotra.Presentation.MidiExtensions
{
    public static class Midi
    {
        public static event Action<int> NoteOffEvent;

        public static event Action<int> NoteOnEvent;

        /// <summary>
        /// Guarded by its own lock in every method, since notes can arrive from several sources.
        /// </summary>
        private static readonly List<PlayingVoice> _playingVoices = new List<PlayingVoice>();

        [PublicAPI]
        public static bool IsPlaying(int midi)
        {
            lock (_playingVoices)
            {
                foreach (var playingVoice in _playingVoices)
                {
                    if (playingVoice.Midi == midi)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        [PublicAPI]
        public static void AllSoundOff(IDevice device = null)
        {
            lock (_playingVoices)
            {
                // Silences the whole sampler even when only one device is targeted; the ToList
                // snapshot lets voices be removed while looping, and the event fires once per
                // removed voice.
                Juce.SamplerAllNotesOff();
                foreach (var playingVoice in _playingVoices.Where(playingVoice =>
                    device == null || device.Equals(playingVoice.Device)).ToList())
                {
                    playingVoice.Device?.NoteOff(playingVoice.Midi, playingVoice.Channel);
                    _playingVoices.Remove(playingVoice);
                    NoteOffEvent?.Invoke(playingVoice.Midi);
                }
            }
        }

        public static void NoteOff(int midi, int channel = 0)
        {
            lock (_playingVoices)
            {
                Juce.SamplerNoteOff(midi);
                // Sampler voices for the note are cleared regardless of channel.
                _playingVoices.RemoveAll(v => v.Device == null && v.Midi == midi);
                foreach (var playingVoice in _playingVoices.ToList())
                {
                    if (playingVoice.Device != null && playingVoice.Midi == midi)
                    {
                        // Channel 0 acts as a wildcard here, releasing the note on every channel
                        // of every device.
                        if (channel == 0 || channel == playingVoice.Channel)
                        {
                            playingVoice.Device.NoteOff(playingVoice.Midi, playingVoice.Channel);
                            _playingVoices.Remove(playingVoice);
                        }
                    }
                }
                // The event fires even when no voice for the note was found.
                NoteOffEvent?.Invoke(midi);
            }
        }

        public static void NoteOn(int midi, int velocity = 80, int channel = 0, IDevice device = null)
        {
            lock (_playingVoices)
            {
                // Velocity is scaled to 0..1 for the sampler, so 80 becomes about 0.63.
                Juce.SamplerNoteOn(midi, velocity / 127.0f);
                _playingVoices.Add(new PlayingVoice((byte)midi, channel, null));
                foreach (var activeDevice in GetActiveOutputDevices(device))
                {
                    activeDevice.NoteOn(midi, velocity, channel);
                    _playingVoices.Add(new PlayingVoice((byte)midi, channel, activeDevice!));
                }
                NoteOnEvent?.Invoke(midi);
            }
        }
        
        private static IEnumerable<IDevice> GetActiveOutputDevices(IDevice device)
        {
            // A requested device is used only if its output is enabled; otherwise the note goes to
            // every output-enabled device.
            if (device != null && Devices.Instance.IsOutputConnected(device))
            {
                yield return device;
            }
            else
            {
                foreach (var connectedDevice in Devices.Instance.Devices().Where(d => Devices.Instance.IsOutputConnected(d)))
                {
                    yield return connectedDevice;
                }
            }
        }
    }
    /// <summary>
    /// A voice is a single note being played from either keyboard input or MIDI input. This is necessary because notes can be
    /// played simultaneously from different input sources. The engine should be notified of each individual note.
    /// </summary>
    public struct PlayingVoice
    {
        public readonly byte Midi;
        public readonly int Channel;
        /// <summary>
        /// A null Device marks the voice held by the built-in sampler.
        /// </summary>
        public readonly IDevice Device;

        public PlayingVoice(byte midi, int channel, IDevice device)
        {
            Midi = midi;
            Channel = channel;
            Device = device;
        }
    }
}
