/*
 * Attack-decay envelope that rises to startAmplitude and then falls to zero. Note-off state is not
 * read, so the shape runs its course regardless.
 */
using UnityEngine;

namespace Juce4Unity.UnitySynth.Envelope {
    /// <summary>
    ///     AD包络
    /// </summary>
    public class EnvelopeAD : Envelope {
        [Range(0.1f, 5f)]
        public double attackTime = 0.1;

        [Range(0.01f, 5f)]
        public double decayTime = 0.05;

        [Range(0f, 1f)]
        public double startAmplitude = 1;

        public override double GetAmplitude(double time, int voice) {
            var amp = 0.0;

            var v = voices[voice];
            var elapseTime = time - v.triggerOnTime;

            // With attack 0.1, decay 0.05 and start 1, elapsed time 0.05 gives 0.5 and 0.125 gives
            // 0.5. From 0.15 onward the result stays 0.
            if (elapseTime <= attackTime)
                amp = elapseTime / attackTime * startAmplitude;
            else if (elapseTime > attackTime && elapseTime < attackTime + decayTime)
                amp = (elapseTime - attackTime) / decayTime * -startAmplitude + startAmplitude;

            // Tiny and negative values snap to exactly 0.
            if (amp <= 0.0001) amp = 0;

            return amp;
        }
    }
}
