/*
 * Second-order recursive filter that keeps the last two inputs and outputs. Its coefficients have
 * the form of a standard low-pass biquad, with resonance as the Q value.
 */
using System;

namespace Juce4Unity.GPTSynth.Filters {
public class ButterworthFilter : Filter {
        private double _previousInput1 = 0;
        private double _previousInput2 = 0;
        private double _previousOutput1 = 0;
        private double _previousOutput2 = 0;
        public double cutoffFrequency = 3000d;
        public double resonance = 1d;

        public override double Process(double input, double sampleRate) {
            // Angular frequency per sample. For example, 3000 Hz at 48000 Hz gives 2π·3000/48000 =
            // π/8 ≈ 0.393. It is recomputed on every call, so a change to cutoffFrequency or
            // resonance takes effect on the next sample.
            var w = 2 * Math.PI * cutoffFrequency / sampleRate;
            var alpha = Math.Sin(w) / (2 * resonance);

            var a0 = (1 - Math.Cos(w)) / 2;
            var a1 = 1 - Math.Cos(w);
            var a2 = (1 - Math.Cos(w)) / 2;
            var b0 = 1 + alpha;
            var b1 = -2 * Math.Cos(w);
            var b2 = 1 - alpha;

            var normalized0 = a0 / b0;
            var normalized1 = a1 / b0;
            var normalized2 = a2 / b0;
            var normalized3 = b1 / b0;
            var normalized4 = b2 / b0;

            // All coefficients are divided by b0 so that the output term has unit weight.
            var output = normalized0 * input + normalized1 * _previousInput1 + normalized2 * _previousInput2 - normalized3 * _previousOutput1 -
                         normalized4 * _previousOutput2;

            // The history is shifted only after the output is computed, because the formula above
            // needs the older values.
            _previousInput2 = _previousInput1;
            _previousInput1 = input;
            _previousOutput2 = _previousOutput1;
            _previousOutput1 = output;

            return output;
        }
    }
}
