/*
 * Helpers that join and split pipe-separated strings and write 32-bit values into a byte array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Juce4Unity
{
    public static class Utils
    {
        public static string BuildPipeDelimitedList<T>(IEnumerable<T> items, in Func<T, string> select)
        {
            var sb = new StringBuilder();
            // The separator goes before every item except the first: [1, 2, 3] gives "1|2|3", and
            // an empty sequence gives "".
            var assigned = false;
            foreach (var item in items)
            {
                if (assigned)
                {
                    sb.Append("|");
                }
                sb.Append(select(item));
                assigned = true;
            }
            return sb.ToString();
        }

        public static IEnumerable<string> ParsePipeDelimitedList(this string list)
        {
            // Empty pieces are dropped, so "a||b|" yields a and b, and an empty string yields
            // nothing.
            return list.Split('|').Where(s => s != string.Empty);
        }

        public static unsafe void WriteToBuffer(ref byte[] buffer, int index, int value)
        {
            // Writes 4 bytes at index in the machine's byte order; the array must hold at least
            // index + 4 bytes.
            fixed (byte* pointer = &buffer[index])
            {
                *(int*) pointer = value;
            }
        }
        public static unsafe void WriteToBuffer(ref byte[] buffer, int index, float value)
        {
            // Reinterprets the float's bits as an int, so the stored bytes are the IEEE 754 bit
            // pattern rather than a rounded integer.
            WriteToBuffer(ref buffer, index, *(int*) &value);
        }
    }
}
