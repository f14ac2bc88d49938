/*
 * Gives Degree text. Name reads the Names table, which covers all 18 Degree members. DisplayName
 * swaps ASCII accidentals for music symbols, so "bVII" becomes "♭VII" and "#IV" becomes "♯IV".
 */
using System.Collections.Generic;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class DegreeExtensions
    {
        public static string Name(this Degree degree) => Names[degree];
        /// <summary>
        /// Replacement works per character, so only the lowercase b prefix changes, and uppercase
        /// numerals and "Maj" are untouched.
        /// </summary>
        public static string DisplayName(this Degree degree) => Name(degree).Replace('b','♭').Replace('#','♯');
        public static readonly IReadOnlyDictionary<Degree, string> Names = new Dictionary<Degree, string>
        {
            {Degree.I, "I"},
            {Degree.sI, "#I"},
            {Degree.bII, "bII"},
            {Degree.II, "II"},
            {Degree.sII, "#II"},
            {Degree.bIII, "bIII"},
            {Degree.III, "III"},
            {Degree.IV, "IV"},
            {Degree.sIV, "#IV"},
            {Degree.bV, "bV"},
            {Degree.V, "V"},
            {Degree.sV, "#V"},
            {Degree.bVI, "bVI"},
            {Degree.VI, "VI"},
            {Degree.sVI, "#VI"},
            {Degree.bVII, "bVII"},
            {Degree.VII, "VII"},
            {Degree.Maj, "Maj"}
        };
    }
}
