/*
 * Base oscillator that applies the pitch multiplier and exposes amplitude as a mixing weight.
 */
using UnityEngine;

namespace Juce4Unity.GPTSynth.Oscillators {
    public abstract class Oscillator : MonoBehaviour, IOscillator {
        [Range(-1f, 1f)]
        public float amplitude;

        [Range(0, 2f)]
        public float length;

        public float Amplitude => amplitude;

        public double GetSample(double frequency, double time) {
            // length multiplies the pitch: 2 raises it an octave, 0.5 lowers it an octave.
            return Calculate(frequency * length, time);
        }

        protected abstract double Calculate(double frequency, double time);
    }
}
