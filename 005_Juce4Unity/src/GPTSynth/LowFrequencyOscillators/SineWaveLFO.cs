/*
 * Sine-shaped LFO whose constructor installs Math.Sin as the waveform.
 */
using System;

namespace Juce4Unity.GPTSynth.LowFrequencyOscillators {
    public class SineWaveLFO : LFO {
        public SineWaveLFO() {
            Waveform = Math.Sin;
        }
    }
}
