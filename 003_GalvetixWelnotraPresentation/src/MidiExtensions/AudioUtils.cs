using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.Presentation.MidiExtensions
{
    /// <summary>
    /// Plays demo notes on numbered voices: each voice sounds one note at a time, so a new note on
    /// a voice releases the one it held.
    /// </summary>
    public static class AudioUtils
    {
        /// <summary>
        /// The note each voice holds; also the lock for it.
        /// </summary>
        private static readonly Dictionary<int, int> _voiceNotes = new Dictionary<int, int>();

        static AudioUtils()
        {
            // A note released elsewhere, e.g. by AllSoundOff, is no longer held by its voice, so a
            // later note on that voice does not release a note another voice has since taken.
            Midi.NoteOffEvent += ReleasedElsewhere;
        }

        public static void PlayNote(int voice, int midi, int velocity)
        {
            bool holding;
            int held;
            // Midi is called outside the lock, since Midi raises NoteOffEvent under its own lock.
            lock (_voiceNotes)
            {
                holding = _voiceNotes.Remove(voice, out held);
            }

            if (holding)
            {
                Midi.NoteOff(held);
            }

            Midi.NoteOn(midi, velocity);

            lock (_voiceNotes)
            {
                _voiceNotes[voice] = midi;
            }
        }

        private static void ReleasedElsewhere(int midi)
        {
            lock (_voiceNotes)
            {
                foreach (var voice in _voiceNotes.Where(kv => kv.Value == midi).Select(kv => kv.Key).ToList())
                {
                    _voiceNotes.Remove(voice);
                }
            }
        }
    }
}
