using System;
using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.Utils.Enumerable
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Position of the first item that matches, or -1.
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item)) return index;
                index++;
            }

            return -1;
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }

        /// <summary>
        /// True when both are null, or both hold equal items in the same order.
        /// </summary>
        public static bool NullableSequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null || second == null) return first == null && second == null;
            return first.SequenceEqual(second);
        }

        /// <summary>
        /// The names of an enum-keyed table, in the order of their enum values.
        /// </summary>
        public static IEnumerable<string> NamesByEnumValue<TEnum>(this IEnumerable<KeyValuePair<TEnum, string>> names)
            where TEnum : Enum
            => names.OrderBy(pair => pair.Key).Select(pair => pair.Value);
    }
}
