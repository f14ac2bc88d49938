/*
 * ADSR envelope computed from the time since the note was pressed, then scaled down linearly after
 * release.
 */
using UnityEngine;

namespace Juce4Unity.UnitySynth.Envelope {
    /// <summary>
    ///     ADSR 包络
    /// </summary>
    public class EnvelopeADSR : Envelope {
        [Range(0.1f, 5f)]
        public double attackTime = 0.1;

        [Range(0.1f, 5f)]
        public double decayTime = 0.05;

        [Range(0.1f, 5f)]
        public double releaseTime = 0.2;

        [Range(0f, 1f)]
        public double startAmplitude = 1;

        [Range(0f, 1f)]
        public double sustainAmp = 0.8;

        public override double GetAmplitude(double time, int voice) {
            double amp;
            var v = voices[voice];
            var elapseTime = time - v.triggerOnTime;

            // With attack 0.1, decay 0.05, start 1 and sustain 0.8, elapsed time 0.125 gives 0.9.
            if (elapseTime <= attackTime) // 入音阶段
                amp = elapseTime / attackTime * startAmplitude;
            else if (elapseTime > attackTime && elapseTime < attackTime + decayTime) // 衰减阶段
                amp = (elapseTime - attackTime) / decayTime * (sustainAmp - startAmplitude) + startAmplitude;
            else
                // 衰减完成阶段
                amp = sustainAmp;

            // The release scales whatever level the note has reached. For example, sustain 0.8
            // with release 0.2, measured 0.1 seconds after note-off, gives 0.4.
            if (!v.noteOn) // 脱音阶段
                amp = (time - v.triggerOffTime) / releaseTime * -amp + amp;

            // Past the release time the level turns negative, and this step clamps it to 0.
            if (amp <= 0.0001) amp = 0;

            return amp;
        }
    }
}
