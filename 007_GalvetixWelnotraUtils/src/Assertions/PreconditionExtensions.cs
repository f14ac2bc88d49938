using System;

namespace Galvetix.Welnotra.Utils.Assertions
{
    /// <summary>
    /// Checks that stop with an exception when a value is not what the caller relies on. A
    /// destroyed engine object counts as null, as it compares equal to null.
    /// </summary>
    public static class PreconditionExtensions
    {
        public static T ShouldNotBeNull<T>(this T value, string message = null)
        {
            if (IsNull(value)) throw new InvalidOperationException(message ?? $"{typeof(T).Name} should not be null");
            return value;
        }

        public static void ShouldBeNull<T>(this T value, string message = null)
        {
            if (!IsNull(value)) throw new InvalidOperationException(message ?? $"{typeof(T).Name} should be null");
        }

        public static T ShouldBeA<T>(this object value)
        {
            if (value is T result) return result;
            throw new InvalidCastException($"{value?.GetType().Name ?? "null"} should be a {typeof(T).Name}");
        }

        public static T ShouldEqual<T>(this T value, T expected)
        {
            if (!Equals(value, expected)) throw new InvalidOperationException($"{value} should equal {expected}");
            return value;
        }

        /// <summary>
        /// Logs a warning, pointing at the object that holds the missing reference.
        /// </summary>
        public static void WarnIfNull<T>(this T value, UnityEngine.Object context)
        {
            if (IsNull(value)) UnityEngine.Debug.LogWarning($"{typeof(T).Name} is not set on {context}", context);
        }

        private static bool IsNull<T>(T value) => value == null || value.Equals(null);
    }
}
