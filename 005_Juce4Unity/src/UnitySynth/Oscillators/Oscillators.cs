/*
 * Oscillator components share a base class that holds a mixing weight and a phase offset.
 * OscillatorFunc supplies the waveform and frequency-modulation math. Each concrete oscillator
 * wraps one of these functions.
 */
using System;
using UnityEngine;
using Random = System.Random;

namespace Juce4Unity.UnitySynth.Oscillators {
    // 所有振荡器的父类
    public abstract class Oscillator : MonoBehaviour {
        /// <summary>
        /// Relative weight of this oscillator when an instrument mixes several oscillators.
        /// </summary>
        [Range(1, 100)]
        public int strength = 100;

        /// <summary>
        /// Phase shift as a fraction of a cycle.
        /// </summary>
        [Range(0f, 1f)]
        public double offset;

        /// <summary>
        ///     合成
        /// </summary>
        /// <param name="phase">复角</param>
        public abstract double Oscillate(double phase);

        /// <summary>
        /// Hook for altering pitch. The default returns the frequency unchanged.
        /// </summary>
        public virtual double Frequency(double freq) {
            return freq;
        }
    }

    // 振荡器具体实现

    public static class OscillatorFunc {
        public static double Sin(double phase) {
            return Math.Sin(phase);
        }

        public static double Square(double phase) {
            // The sign of the sine: phases where the sine is exactly 0 give -1.
            return Math.Sin(phase) > 0 ? 1.0 : -1.0;
        }

        public static double Triangle(double phase) {
            // Asin of a sine is in [−π/2, π/2]; scaled by TwoOverPi.
            return Math.Asin(Math.Sin(phase)) * Constants.TwoOverPi;
        }

        public static double Sawtooth(double phase, int iterations = 10) {
            var val = 0d;
            // The loop adds harmonics 1 to iterations-1, so the default of 10 sums nine sine
            // terms.
            for (double i = 1; i < iterations; ++i) val += Math.Sin(i * phase) / i;

            return val * Constants.TwoOverPi;
        }

        public static double ModulateFreq(double freq, double hertz, double amp, double time) {
            // Frequency swings by up to amp times freq. For example, 440 Hz with amp 0.03 varies
            // by about ±13.2 Hz.
            return freq + amp * freq * Math.Sin(Constants.Phase(hertz, time));
        }

        public static double GenerateNoise(double freq, double hertz, double amp, double time) {
            // The depth is drawn again on every call, anywhere from 0 to amp.
            return freq + UnityEngine.Random.Range(0f, (float)amp) * freq *
                   Math.Sin(Constants.Phase(hertz, time));
        }
    }

    // 锯齿波
    public class SawtoothOscillator : Oscillator {
        /// <summary>
        /// More iterations give a sharper sawtooth at higher cost per sample.
        /// </summary>
        [Range(2, 50)]
        public int iterations = 10;

        public override double Oscillate(double phase) {
            return OscillatorFunc.Sawtooth(phase, iterations);
        }
    }

    // 正弦波
    public class SinWaveOscillator : Oscillator {
        public override double Oscillate(double phase) {
            return OscillatorFunc.Sin(phase);
        }
    }

    // 方形波
    public class SquareOscillator : Oscillator {
        public override double Oscillate(double phase) {
            return OscillatorFunc.Square(phase);
        }
    }

    // 三角波
    public class TriangleOscillator : Oscillator {
        public override double Oscillate(double phase) {
            return OscillatorFunc.Triangle(phase);
        }
    }
}
