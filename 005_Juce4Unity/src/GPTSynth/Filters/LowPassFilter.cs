/*
 * One-pole smoothing low-pass that blends each input with the previous output.
 */
using System;
using UnityEngine;

namespace Juce4Unity.GPTSynth.Filters {
    public class LowPassFilter : Filter {
        [SerializeField] private double cutoffFrequency = 20;
        private double _previous;

        public override double Process(double input, double sampleRate) {
            var RC = 1 / (cutoffFrequency * 2 * Math.PI);
            var dt = 1 / sampleRate;
            // Cutoff 20 Hz at 48000 Hz gives RC≈0.00796 and dt≈0.0000208, so alpha≈0.0026. Each
            // sample therefore moves the output only slightly toward the input.
            var alpha = dt / (RC + dt);

            var filtered = alpha * input + (1 - alpha) * _previous;
            _previous = filtered;
            return filtered;
        }
    }
}
