/*
 * Sawtooth that ramps from -1 toward 1 each period. A quarter period gives -0.5.
 */
namespace Juce4Unity.GPTSynth.Oscillators {
    public class SawtoothOscillator : Oscillator {
        protected override double Calculate(double frequency, double time) {
            var period = 1.0 / frequency;
            return (time % period) / period * 2.0 - 1.0;
        }
    }
}
