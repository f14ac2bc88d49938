/*
 * Name returns each ChordPrefix member's own text. Any other value, such as an undefined integer
 * cast to ChordPrefix, throws ArgumentOutOfRangeException.
 */
using System;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class ChordPrefixExtensions
    {
        public static string Name(this ChordPrefix prefix)
        {
            switch (prefix)
            {
                case ChordPrefix.None:
                    return "None";
                case ChordPrefix.Letter:
                    return "Letter";
                case ChordPrefix.Numeral:
                    return "Numeral";
                case ChordPrefix.Solfege:
                    return "Solfege";
                default:
                    throw new ArgumentOutOfRangeException(nameof(prefix), prefix, null);
            }
        }
    }
}
