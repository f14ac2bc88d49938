/*
 * Square wave that is -1 for the first half cycle and 1 for the second.
 */
namespace Juce4Unity.GPTSynth.Oscillators {
    public class SquareWaveOscillator : Oscillator {
        protected override double Calculate(double frequency, double time) {
            return frequency * time % 1 < 0.5 ? -1 : 1;
        }
    }
}
