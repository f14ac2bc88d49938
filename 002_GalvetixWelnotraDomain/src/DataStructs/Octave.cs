/*
 * Octaves run from -1 to 9 inclusive, and Clamp pins values into that range: 12 becomes 9.
 */
using System;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class Octave
    {
        public const int Min = -1;
        public const int Max = 9;

        public static int Clamp(int value) => Math.Max(Min, Math.Min(Max, value));
    }
}
