using System;
using System.Collections.Generic;

namespace Galvetix.Welnotra.FunctionalExtensions
{
    public static class ResultExtensions
    {
        /// <summary>
        /// Pipes a value into a function: x.Return(f) is f(x).
        /// </summary>
        public static TR Return<T, TR>(this T value, Func<T, TR> func) => func(value);

        /// <summary>
        /// The items as text, in order: [a, b, c].
        /// </summary>
        public static string Display<T>(this IEnumerable<T> values) => "[" + string.Join(", ", values) + "]";
    }
}
