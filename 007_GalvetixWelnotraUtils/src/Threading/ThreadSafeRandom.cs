using System;

namespace Galvetix.Welnotra.Utils.Threading
{
    /// <summary>
    /// Random numbers that any thread may ask for.
    /// </summary>
    public static class ThreadSafeRandom
    {
        /// <summary>
        /// In [0, 1).
        /// </summary>
        public static float Next() => Random.Shared.NextSingle();

        /// <summary>
        /// In [0, max).
        /// </summary>
        public static int Next(int max) => Random.Shared.Next(max);

        /// <summary>
        /// In [min, max).
        /// </summary>
        public static int Next(int min, int max) => Random.Shared.Next(min, max);

        public static float Next(float min, float max) => min + (max - min) * Random.Shared.NextSingle();
    }
}
