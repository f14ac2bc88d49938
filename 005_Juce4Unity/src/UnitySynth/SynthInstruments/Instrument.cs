/*
 * Combines a set of oscillators with an envelope. Oscillate mixes the waveforms by their strength
 * weights. Frequency passes the pitch through each oscillator's hook, then adds optional vibrato
 * and random pitch noise.
 */
using System;
using System.Linq;
using Juce4Unity.UnitySynth.Envelope;
using Juce4Unity.UnitySynth.Oscillators;
using UnityEngine;

namespace Juce4Unity.UnitySynth.SynthInstruments {
    public class Instrument : MonoBehaviour {
        #region Parameters

        #region Envelope

        [Header("Envelope")]
        // 包络部分
        public Envelope.Envelope envelope;

        #endregion

        #region Instrument

        [Header("Instrument")]
        // 乐器部分
        public Oscillator[] oscillators;

        #endregion

        #region Modulation

        [Header("Modulation")]
        // 颤音部分
        public bool useModulation;

        [Range(0f, 20f)]
        public float modulationHertz = 5f;

        [Range(0f, 100f)]
        public float modulationStrength = 3f;
        #endregion

        #region Noise

        // 噪声部分
        [Header("Noise")]
        public bool useNoise;

        [Range(0f, 100f)]
        public float noiseStrength = 5f;

        /// <summary>
        /// Source of the per-call pitch jitter used when useNoise is enabled.
        /// </summary>
        private readonly System.Random _random = new();

        #endregion

        #endregion

        /// <summary>
        ///     振荡核心
        /// </summary>
        /// <param name="phase">复角</param>
        public double Oscillate(double phase) {
            var val = 0d;

            // Weights are normalised by their sum, so strengths 100 and 50 contribute two thirds
            // and one third.
            var total = oscillators.Sum(o => o.strength);

            // offset times Constants.TwoPI shifts each oscillator's phase.
            foreach (var o in oscillators) val += o.Oscillate(phase + o.offset * Constants.TwoPI) * o.strength / total;
            // The extra +1 lowers the level further. For example, two oscillators both outputting
            // 1 give 1/3. With no oscillators, the result is 0.
            val /= oscillators.Length + 1;

            return val;
        }

        public double Frequency(double freq) {
            var val = freq;

            // Each oscillator's Frequency hook receives the previous one's result, in array order.
            foreach (var o in oscillators) val = o.Frequency(val);

            // 颤音
            if (useModulation) val = OscillatorFunc.ModulateFreq(val, modulationHertz, modulationStrength * 0.01, AudioSettings.dspTime);

            // 噪声
            if (useNoise) val += (_random.NextDouble() * 2 - 1) * noiseStrength * 0.1 * freq;

            return val;
        }
    }
}
