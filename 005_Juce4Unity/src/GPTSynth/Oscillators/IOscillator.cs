/*
 * Contract for a sample source at a given frequency and time, with a mixing amplitude.
 */
namespace Juce4Unity.GPTSynth.Oscillators {
    public interface IOscillator {
        float Amplitude { get; }
        double GetSample(double frequency, double time);
    }
}
