/*
 * Pure sine at the given frequency, with phase measured from time zero.
 */
using System;

namespace Juce4Unity.GPTSynth.Oscillators {
    public class SineWaveOscillator : Oscillator {
        protected override double Calculate(double frequency, double time) {
            return Math.Sin(2.0 * Math.PI * frequency * time);
        }
    }
}
