/*
 * Band-pass made by chaining the low-pass and high-pass filters found on the same GameObject,
 * which the RequireComponent attributes ensure exist.
 */
using UnityEngine;

namespace Juce4Unity.GPTSynth.Filters {
    [RequireComponent(typeof(LowPassFilter))]
    [RequireComponent(typeof(HighPassFilter))]
    public class BandPassFilter : Filter {
        private HighPassFilter _hpf;
        private LowPassFilter _lpf;

        private void Awake() {
            _lpf = GetComponent<LowPassFilter>();
            _hpf = GetComponent<HighPassFilter>();
        }

        public override double Process(double input, double sampleRate) {
            // The low-pass runs first and the high-pass second. Each keeps its own history, so
            // every call advances both filters by one sample.
            var output = _lpf.Process(input, sampleRate);
            output = _hpf.Process(output, sampleRate);
            return output;
        }
    }
}
