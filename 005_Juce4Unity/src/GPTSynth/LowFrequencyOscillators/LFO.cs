/*
 * Low-frequency modulator whose waveform delegate is supplied by subclasses.
 */
using System;
using UnityEngine;

namespace Juce4Unity.GPTSynth.LowFrequencyOscillators {
    public class LFO : MonoBehaviour {
        [Range(100, 1000)]
        public double frequency = 100.0;

        [Range(0, 1)]
        public double amount = 0.5;

        protected Func<double, double> Waveform { get; set; }

        public double GetFrequency(double time) {
            // The 0.01 factor makes frequency 100 complete one radian cycle of 2π per second.
            return 2.0 * Math.PI * frequency * 0.01 * time;
        }

        public double GetSample(double time) {
            // This maps a waveform in [-1,1] to [1-2·amount, 1]. For example, amount 0.5 gives
            // [0,1].
            return amount * Waveform(GetFrequency(time)) + (1 - amount);
        }
    }
}
