using System;
using System.Globalization;

namespace Galvetix.Welnotra.Utils.MathE
{
    public static class Formatting
    {
        public static DateTime TrimMilliseconds(DateTime value)
            => new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond, value.Kind);

        /// <summary>
        /// Counts as short text: 999, 1.2K, 3.4M.
        /// </summary>
        public static string ToAbbreviated(this int value)
        {
            if (Math.Abs(value) >= 1_000_000) return (value / 1_000_000d).ToString("0.#", CultureInfo.InvariantCulture) + "M";
            if (Math.Abs(value) >= 1_000) return (value / 1_000d).ToString("0.#", CultureInfo.InvariantCulture) + "K";
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "1.2.3" as an int that orders versions: three digits for each of minor and build.
        /// </summary>
        public static int ParseVersion(this string value)
        {
            var version = Version.Parse(value.Trim());
            return version.Major * 1_000_000 + version.Minor * 1_000 + Math.Max(version.Build, 0);
        }
    }
}
