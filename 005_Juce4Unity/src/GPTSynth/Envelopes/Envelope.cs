using System;
using UnityEngine;

namespace Juce4Unity.GPTSynth.Envelopes {
    /// <summary>
    /// A basic ADSR envelope typically used for gating the amplitude.
    /// </summary>
    public class Envelope : IEnvelope {
        /// <summary>
        /// Holds playback state for one voice; times passed in are seconds since the note started.
        /// </summary>
        private bool _isNoteOn;
        private double _lastValue;
        private double _peak;
        private double _releaseStart;

        public ADSR ADSR { get; set; }

        public bool IsActive { get; private set; }

        public double Amplitude => _lastValue;

        /// <summary>
        /// Starts release from the current level, so release from mid-attack fades from that level.
        /// </summary>
        public void NoteOff(double time) {
            _isNoteOn = false;
            _releaseStart = time;
            _peak = _lastValue;
        }

        public void NoteOn() {
            _isNoteOn = true;
            IsActive = true;
        }

        /// <summary>
        /// Given a time in seconds, evaluates the shape of the envelope and returns
        /// the value (amplitude) at that point in time.
        /// </summary>
        public double Read(double time) {
            if (_isNoteOn) {
                // A zero attack skips this phase.
                if (time < ADSR.attack) {
                    // Attack phase.
                    _lastValue = Math.Clamp(time / ADSR.attack, 0, 1);
                    return _lastValue;
                }

                if (time < ADSR.attack + ADSR.decay) {
                    // Decay phase.
                    var timeOfDecay = time - ADSR.attack;
                    // Falls linearly from 1 to sustain over the decay time.
                    _lastValue = 1 - (timeOfDecay / ADSR.decay) * (1 - ADSR.sustain);
                    return _lastValue;
                }

                _lastValue = ADSR.sustain;
                return _lastValue;
            }

            if (time < _releaseStart + ADSR.release) {
                // Release phase.
                _lastValue = _peak * (1 - (time - _releaseStart) / (ADSR.release));
                return _lastValue;
            }

            // The voice becomes free for reuse only after a Read past the release end.
            IsActive = false;
            _lastValue = 0.0;
            return 0.0;
        }
    }
}
