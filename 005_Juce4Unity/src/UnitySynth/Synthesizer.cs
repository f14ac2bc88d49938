/*
 * Renders a simple polyphonic synth in Unity's audio filter callback. NoteOn adds a Note to
 * _playing once per key and starts the instrument's envelope, while NoteOff and AllNotesOff only
 * release the envelope. OnAudioFilterRead drops a note once its envelope is off and silent. Each
 * callback copies the active list under the lock, sums velocity times envelope times oscillator
 * for each note into the first channel of each frame, then scales and clamps the mix and copies it
 * to the remaining channels. The keyboard flag lets z, x, c and space play test notes.
 */
using System;
using System.Collections.Generic;
using Juce4Unity.UnitySynth.SynthInstruments;
using UnityEngine;

namespace Juce4Unity.UnitySynth
{
    public class Synthesizer : MonoBehaviour
    {
        public SynthInstruments.Instrument instrument;
        public bool synthEnabled;
        public bool keyboard = false;

        private readonly List<Note> _playing = new List<Note>();
        /// <summary>
        /// Reused snapshot, so the audio thread renders outside the lock while NoteOn may add to
        /// _playing.
        /// </summary>
        private readonly List<Note> _playingCopy = new List<Note>();
        private int _spaceBarNote = 0;

        void Awake()
        {
            // Radians per sample for 1 Hz: at a 48000 Hz output this is about 0.000131, so a 440
            // Hz note advances about 0.0576 radians per sample.
            Constants.SampleRateMultiplier = Constants.TwoPI / AudioSettings.outputSampleRate;
        }

        void Update()
        {
            if (!keyboard)
            {
                return;
            }
            if (Input.GetKeyDown("z"))
            {
                NoteOn(60, .5f);
            } else if (Input.GetKeyUp("z"))
            {
                NoteOff(60);
            }
            if (Input.GetKeyDown("x"))
            {
                NoteOn(62, .5f);
            } else if (Input.GetKeyUp("x"))
            {
                NoteOff(62);
            }
            if (Input.GetKeyDown("c")) {
                NoteOn(64, .5f);
            } else if (Input.GetKeyUp("c"))
            {
                NoteOff(64);
            }
            if (Input.GetKeyDown("space"))
            {
                NoteOn(_spaceBarNote + 65, .5f);
            }
            else if (Input.GetKeyUp("space"))
            {
                NoteOff(_spaceBarNote + 65);
                // Space steps through notes 65 to 88 and wraps after 24 presses.
                _spaceBarNote = (_spaceBarNote + 1) % 24;
            }
        }

        void OnAudioFilterRead(float[] data, int channels)
        {
            if (!synthEnabled)
            {
                Array.Clear(data, 0, data.Length);
                return;
            }
            _playingCopy.Clear();
            lock (_playing)
            {
                for (var i = _playing.Count - 1; i >= 0; i--)
                {
                    // Iterates backwards so RemoveAt does not skip the element after a removed
                    // one; a note stays until it is released and its amplitude is exactly zero.
                    if (!instrument.envelope.IsOn(_playing[i].midi) && instrument.envelope.GetAmplitude(AudioSettings.dspTime, _playing[i].midi) == 0.0)
                    {
                        _playing.RemoveAt(i);
                    }
                }
                _playingCopy.AddRange(_playing);
            }
            for (var i = 0; i < data.Length; i += channels)
            {
                for (var x = 0; x < _playingCopy.Count; x++)
                {
                    var note = _playingCopy[x];

                    var frequency = instrument.Frequency(note.frequency);
                    var increment = frequency * Constants.SampleRateMultiplier;

                    // Adds onto whatever the first channel already holds; this class never wraps
                    // the phase, so it keeps growing across callbacks.
                    data[i] += note.velocity * (float)instrument.envelope.GetAmplitude(AudioSettings.dspTime, note.midi) * (float)instrument.Oscillate(note.phase);
                    note.phase += increment;
                }
            }
            for (var i = 0; i < data.Length; i += channels)
            {
                // Dividing by the note count plus one keeps the sum in range; three notes at full
                // scale are divided by 4. Clamping to ±0.99 catches whatever remains out of range.
                data[i] /= _playingCopy.Count + 1;
                data[i] = Mathf.Clamp(data[i], -0.99f, 0.99f);
                for (var j = 1; j < channels; j++)
                {
                    data[i + j] = data[i];
                }
            }
        }

        public void NoteOn(int midi, float velocity)
        {
            lock (_playing)
            {
                // Repeating a held key keeps the existing Note and its original velocity, but the
                // envelope below is still retriggered.
                if (!_playing.Exists(x => x.midi == midi))
                {
                    _playing.Add(new Note(midi, velocity));
                }
            }

            instrument.envelope.NoteOn(AudioSettings.dspTime, midi);
        }

        public void NoteOff(int midi)
        {
            instrument.envelope.NoteOff(AudioSettings.dspTime, midi);
        }

        public void AllNotesOff()
        {
            lock (_playing)
            {
                foreach (var note in _playing)
                {
                    instrument.envelope.NoteOff(AudioSettings.dspTime, note.midi);
                }
            }
        }
    }
}
