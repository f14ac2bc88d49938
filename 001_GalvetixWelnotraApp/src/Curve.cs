/*
 * Static easing helpers built from basic power curves.
 */
using MoreLinq;
using System;
using UnityEngine;

namespace Galvetix.Welnotra.App
{
    public class Curve
    {
        /// <summary>
        /// Mirrors the curve on both axes, so an ease-in becomes an ease-out: Square at t=0.25
        /// gives Flip(0.75²)=1-0.5625=0.4375.
        /// </summary>
        public static float EaseOut(Func<float, float> curve, float t)
        {
            return Flip(curve(Flip(t)));
        }

        /// <summary>
        /// Blends from the plain curve toward its eased-out form as t grows.
        /// </summary>
        public static float EaseInOut(Func<float, float> curve, float t)
        {
            return Mathf.Lerp(curve(t), EaseOut(curve, t), t);
        }

        public static float Flip(float t)
        {
            return 1 - t;
        }

        public static float Square(float t) { return t * t; }
        public static float Cube(float t) { return t * t * t; }
        public static float Quad(float t) { return t * t * t * t; }
    }
}
