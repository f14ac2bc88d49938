using System;
using UnityEngine;

namespace Juce4Unity.GPTSynth.Filters {
    /// <summary>
    /// A simple implementation of a high-pass filter using a first-order Butterworth filter.
    /// </summary>
    public class HighPassFilter : Filter {
        [SerializeField] private double cutoffFrequency = 200.0;
        private double _previous;
        private double _previousInput;

        /// <summary>
        /// Processes a single audio sample through the filter.
        /// </summary>
        /// <param name="input">The input audio sample.</param>
        /// <param name="sampleRate">The sample rate of the audio signal.</param>
        /// <returns>The filtered audio sample.</returns>
        public override double Process(double input, double sampleRate) {
            // RC from cutoff: 200 Hz gives about 0.8 ms.
            var RC = 1.0 / (cutoffFrequency * 2 * Math.PI);
            var dt = 1.0 / sampleRate;

            var filtered = RC / (RC + dt) * (_previous + input - _previousInput);
            _previous = filtered;
            _previousInput = input;
            return filtered;
        }
    }
}
