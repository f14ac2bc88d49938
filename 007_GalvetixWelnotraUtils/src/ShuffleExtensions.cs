using System.Collections.Generic;
using Galvetix.Welnotra.Utils.Threading;

namespace Galvetix.Welnotra.Utils
{
    public static class ShuffleExtensions
    {
        /// <summary>
        /// Shuffles the list in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            // The loop stops at i = 1 because element 0 has only itself left. An empty list or a
            // one-item list is left as it is.
            for (var i = list.Count - 1; i > 0; i--)
            {
                // j is drawn from [0, i] and may equal i. Drawing from the whole list instead
                // would make some orders more likely than others.
                var j = ThreadSafeRandom.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
