using UnityEngine;

namespace Juce4Unity.GPTSynth.Filters {
    /// <summary>
    /// Filters keep per-instance state between calls, so one filter instance yields a single
    /// history.
    /// </summary>
    public abstract class Filter : MonoBehaviour {
        /// <summary>
        /// Processes an audio sample through the filter.
        /// </summary>
        /// <param name="input">The input sample.</param>
        /// <param name="sampleRate">The sample rate of the audio data.</param>
        /// <returns>The filtered audio sample.</returns>
        public abstract double Process(double input, double sampleRate);
    }
}
