/*
 * Extension helpers that convert between Unity colors and hex strings, and copy a color with a new
 * alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Globalization;

namespace Galvetix.Welnotra.App
{
    public static class ColorUtils
    {
        public static Color SetA(this Color color, float a)
        {
            return new Color(color.r, color.g, color.b, a);
        }

        /// <summary>
        /// Strips any "0x" or "#" and reads the first six hex digits as red, green and blue; alpha
        /// is read only when exactly eight digits remain, otherwise it stays 255. For example,
        /// "#ff8000" gives r=255, g=128, b=0, a=255. A string shorter than six digits makes
        /// Substring throw.
        /// </summary>
        public static Color ToColor(this string hex)
        {
            hex = hex.Replace("0x", "");
            hex = hex.Replace("#", "");

            byte a = 255;
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);

            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
            }

            return new Color32(r, g, b, a);
        }

        /// <summary>
        /// Writes lowercase RRGGBBAA with alpha last, the layout ToColor reads back; channels are
        /// rounded to bytes through Color32.
        /// </summary>
        public static string ToHex(this Color color)
        {
            Color32 color32 = color;
            var aHex = color32.a.ToString("x2");
            var rHex = color32.r.ToString("x2");
            var gHex = color32.g.ToString("x2");
            var bHex = color32.b.ToString("x2");

            return rHex + gHex + bHex + aHex;
        }
    }
}
