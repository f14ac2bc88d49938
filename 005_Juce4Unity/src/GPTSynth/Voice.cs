using System;
using Juce4Unity.GPTSynth.Envelopes;
using Juce4Unity.GPTSynth.Oscillators;

namespace Juce4Unity.GPTSynth {
    /// <summary>
    /// A single voice of a synthesizer, capable of producing audio samples based on an Instrument.
    /// </summary>
    public class Voice {
        /// <summary>
        /// Each voice owns its envelope; the instrument supplies only the ADSR settings.
        /// </summary>
        private readonly IEnvelope _envelope = new Envelope();
        /// <summary>
        /// Each voice filters through its own copy of the instrument's filter, since a filter
        /// keeps its state between samples.
        /// </summary>
        private Filters.Filter _filter;
        private readonly Random _r = new Random();
        private double _frequency;
        private Instrument _instrument;
        private double _startTime;
        private double _velocity;

        public int MidiNote { get; private set; }

        public bool IsActive => _envelope.IsActive;

        public double Amplitude => _envelope.Amplitude * _velocity;

        /// <summary>
        /// Retriggering a sounding note restarts its attack from zero.
        /// </summary>
        public void Trigger(in Instrument instrument, int midiNote, double velocity, double time) {
            if (_instrument != instrument) {
                if (_filter != null) UnityEngine.Object.Destroy(_filter.gameObject);
                _filter = instrument.filter == null ? null : UnityEngine.Object.Instantiate(instrument.filter);
            }
            _instrument = instrument;
            MidiNote = midiNote;
            // Equal temperament with A4 at 440 Hz. Example: note 60 gives 440·2^(−9/12) ≈ 261.6
            // Hz.
            _frequency = 440 * Math.Pow(2, (midiNote - 69) / 12.0);
            _velocity = velocity;
            _startTime = time;

            _envelope.ADSR = instrument.adsr;
            _envelope.NoteOn();
        }

        /// <summary>
        /// Release time is relative to the note start, matching the times passed to Read.
        /// </summary>
        public void Release(double time) {
            if (IsActive) _envelope.NoteOff(time - _startTime);
        }

        /// <summary>
        /// time is absolute synth time; oscillators and the LFO use it directly while the envelope
        /// gets time since trigger.
        /// </summary>
        public double GetSample(double time, double sampleRate) {
            if (!IsActive) return 0.0;

            var volume = _envelope.Read(time - _startTime);
            var totalSample = 0.0;
            var totalAmp = 0.0f;
            // The LFO value, which grows with time, is added to the note frequency in Hz.
            var lfoVal = _instrument.lfo == null ? 0.0 : _instrument.lfo.GetFrequency(time);

            // Sum the samples for all the oscillators in the voice.
            for (var i = 0; i < _instrument.oscillators.Length; i++) {
                var osc = _instrument.oscillators[i];
                totalSample += osc.GetSample(_frequency + lfoVal, time);
                totalAmp += osc.Amplitude;
            }

            // Divides by the sum of oscillator amplitudes; when that sum is zero or negative the
            // raw sum is used.
            if (totalAmp > 0f) totalSample /= totalAmp;

            // Noise follows the envelope, so it fades with the note.
            var windSound = _r.NextDouble() * _instrument.windStrength * 0.001 * volume;

            var noteSound = _filter == null ? totalSample : _filter.Process(totalSample, sampleRate);

            return windSound + (_velocity * volume * noteSound);
        }
    }
}
