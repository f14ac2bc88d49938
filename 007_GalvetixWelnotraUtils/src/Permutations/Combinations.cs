using System.Collections.Generic;

namespace Galvetix.Welnotra.Utils.Permutations
{
    public static class Combinations
    {
        /// <summary>
        /// Every choice of k items from the array, without recursion: items keep their order, and
        /// the choices come in lexicographic order of their positions.
        /// </summary>
        public static IEnumerable<T[]> CombinationsRosettaWoRecursion<T>(T[] array, int k)
        {
            if (k < 0 || k > array.Length) yield break;
            var indexes = new int[k];
            for (var i = 0; i < k; i++) indexes[i] = i;

            while (true)
            {
                var combination = new T[k];
                for (var i = 0; i < k; i++) combination[i] = array[indexes[i]];
                yield return combination;

                // The rightmost position that can still move forward moves, and those after it
                // follow it directly.
                var p = k - 1;
                while (p >= 0 && indexes[p] == array.Length - k + p) p--;
                if (p < 0) yield break;
                indexes[p]++;
                for (var i = p + 1; i < k; i++) indexes[i] = indexes[i - 1] + 1;
            }
        }
    }
}
