/*
 * Triangle wave that starts at -1, peaks at 1 at mid-cycle, and returns to -1.
 */
using System;

namespace Juce4Unity.GPTSynth.Oscillators {
    public class TriangleWaveOscillator : Oscillator {
        protected override double Calculate(double frequency, double time) {
            var x = frequency * time;
            x %= 1.0;
            return 2.0 * Math.Abs(2.0 * (x - Math.Floor(x + 0.5))) - 1.0;
        }
    }
}
