/*
 * Bundles oscillators, envelope settings, filter, LFO and noise level for voices to read.
 */
using UnityEngine;

namespace Juce4Unity.GPTSynth {
    public class Instrument : MonoBehaviour {
        public Oscillators.Oscillator[] oscillators;
        public Envelopes.ADSR adsr;
        public Filters.Filter filter;
        public LowFrequencyOscillators.LFO lfo;
        public float windStrength;

        private void Awake() {
            // This replaces any inspector-assigned array with the oscillators on this GameObject.
            oscillators = GetComponents<Oscillators.Oscillator>();
        }
    }
}
