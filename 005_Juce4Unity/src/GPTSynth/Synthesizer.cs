/*
 * Mixes a fixed pool of voices into Unity's audio buffer. Start plays the required AudioSource,
 * reads the sample rate and builds the pool. OnAudioFilterRead then asks GetSample for each frame,
 * writes that value to every channel and advances a shared clock. NoteOn, NoteOff and AllNotesOff
 * stamp voices with this clock, so envelope timing follows rendered samples rather than game time.
 * Mixed values pass through ExponentialClamp, which reshapes only the part beyond ±0.8.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Juce4Unity.GPTSynth {
    /// <summary>
    /// A polyphonic synthesizer that generates audio samples using a given instrument's oscillators, envelopes, and other modules.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class Synthesizer : MonoBehaviour {
        /// <summary>
        /// When false, the audio callback outputs silence and the clock does not advance.
        /// </summary>
        [SerializeField] public bool synthEnabled = true;

        /// <summary>
        /// Number of voices and therefore the maximum number of simultaneous notes. When all voices
        /// are busy, a new note is dropped.
        /// </summary>
        [SerializeField] private int polyphony = 16;
        /// <summary>
        /// Used as the exponent applied to the part of the signal beyond the 0.8 threshold.
        /// </summary>
        [SerializeField, Range(0.1f, 10f)] private float volumeSmoothing = 2f;
        private int _sampleRate;
        private double _time;
        private double _timeIncrement;
        private List<Voice> _voices;

        private void Start() {
            var audioSource = GetComponent<AudioSource>();
            // The AudioSource must be playing for Unity to call OnAudioFilterRead.
            audioSource.Play();

            _sampleRate = AudioSettings.GetConfiguration().sampleRate;
            _timeIncrement = 1.0 / _sampleRate;

            UpdatePolyphony();
        }

        /// <summary>
        /// Data is interleaved, so one loop step fills all channels of a single frame with the same
        /// value.
        /// </summary>
        private void OnAudioFilterRead(float[] data, int channels) {
            if (!synthEnabled) {
                Array.Clear(data, 0, data.Length);
                return;
            }

            for (var i = 0; i < data.Length; i += channels) {
                var sample = (float) ExponentialClamp(GetSample(_time, _sampleRate), 0.8f, volumeSmoothing);

                for (var j = 0; j < channels; j++) data[i + j] = sample;

                // The clock advances once per frame, not once per channel value.
                _time += _timeIncrement;
            }
        }

        /// <summary>
        /// Any inspector change rebuilds the pool, which discards the voices that are currently
        /// sounding.
        /// </summary>
        private void OnValidate() => UpdatePolyphony();

        /// <summary>
        /// Releases all currently playing notes.
        /// </summary>
        public void AllNotesOff() {
            foreach (var voice in _voices) voice.Release(_time);
        }

        public void NoteOff(int midiNote) {
            // Every voice holding this note is released, including duplicates.
            foreach (var voice in _voices.FindAll(v => v.MidiNote == midiNote)) voice.Release(_time);
        }

        public void NoteOn(Instrument instrument, int midiNote, double velocity) {
            // A voice that last played this note is reused even if it is still sounding, which
            // retriggers it. Otherwise the first idle voice is taken.
            var voice = _voices.FirstOrDefault(v => v.MidiNote == midiNote) ?? _voices.FirstOrDefault(v => !v.IsActive);

            // When no voice is found, the null-conditional call skips the note.
            voice?.Trigger(instrument, midiNote, velocity, _time);
        }

        private double ExponentialClamp(double value, double threshold, double exponent) {
            if (value > threshold) {
                var difference = value - threshold;
                // Example with exponent 2: an input of 1.0 gives an excess of 0.2, and 0.2² =
                // 0.04, so the output is 0.84.
                return threshold + Math.Pow(difference, exponent);
            } else if (value < -threshold) {
                var difference = value + threshold;
                return -threshold - Math.Pow(Math.Abs(difference), exponent);
            }

            return value;
        }

        private double GetSample(double time, int sampleRate) {
            var sample = 0.0;
            var velocityByVoice = 0.0;

            // Accumulate the audio samples of all active voices.
            for (var i = 0; i < _voices.Count; i++) {
                var voice = _voices[i];

                if (!voice.IsActive) continue;

                sample += voice.GetSample(time, sampleRate);

                // Every active voice, including slot 0, is counted in the divisor.
                velocityByVoice += voice.Amplitude;
            }

            // Scale the mix down only when the voices' summed amplitude exceeds full scale, so a
            // lone voice keeps its envelope and velocity.
            if (velocityByVoice > 1) sample /= velocityByVoice;

            return sample;
        }

        private void UpdatePolyphony() {
            // A fresh list of new voices replaces the old one.
            _voices = new List<Voice>(polyphony);

            for (var i = 0; i < polyphony; i++) _voices.Add(new Voice());
        }
    }
}
