using System;

namespace Galvetix.Welnotra.Utils.MathE
{
    public static class MathE
    {
        /// <summary>
        /// Folds value into [min, max], both ends included: one past max gives min.
        /// </summary>
        public static int Wrap(this int value, int min, int max)
        {
            var range = max - min + 1;
            var offset = (value - min) % range;
            return (offset < 0 ? offset + range : offset) + min;
        }

        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0) return min;
            if (value.CompareTo(max) > 0) return max;
            return value;
        }

        /// <summary>
        /// Equal within float precision, relative to the larger of the two.
        /// </summary>
        public static bool Approximately(double a, double b)
            => Math.Abs(b - a) < Math.Max(1E-06 * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    }
}
