/*
 * Turns Interval values into text through two lookup tables, each keyed by all 38 Interval
 * members. Name gives the interval label, and ScaleName gives a degree symbol with ♭ and ♯ signs.
 * Adding an Interval member without entries in both tables makes these methods throw
 * KeyNotFoundException for it.
 */
using System.Collections.Generic;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class IntervalExtensions
    {
	    /// <summary>
	    /// Labels repeat the member text, except root, which reads "Root".
	    /// </summary>
	    private static readonly Dictionary<Interval, string> _names = new Dictionary<Interval, string>()
	    {
            {Interval.root, "Root"},
	        {Interval.m2, "m2"},
	        {Interval.M2, "M2"},
	        {Interval.A2, "A2"},
            
            {Interval.m3, "m3"},
            {Interval.M3, "M3"},
            {Interval.A3, "A3"},
            
            {Interval.d4, "d4"},
            {Interval.P4, "P4"},
            {Interval.A4, "A4"},
            
            {Interval.d5, "d5"},
            {Interval.P5, "P5"},
            {Interval.A5, "A5"},
            
            {Interval.m6, "m6"},
            {Interval.M6, "M6"},
            {Interval.A6, "A6"},
            
            {Interval.d7, "d7"},
            {Interval.m7, "m7"},
            {Interval.M7, "M7"},
            
            {Interval.P8, "P8"},
            
            {Interval.m9, "m9"},
            {Interval.M9, "M9"},
            {Interval.A9, "A9"},
            
            {Interval.m10, "m10"},
            {Interval.M10, "M10"},
            
            {Interval.d11, "d11"},
            {Interval.P11, "P11"},
            {Interval.A11, "A11"},
            
            {Interval.d12, "d12"},
            {Interval.P12, "P12"},
            {Interval.A12, "A12"},
            
            {Interval.m13, "m13"},
            {Interval.M13, "M13"},
            {Interval.A13, "A13"},
            
            {Interval.d14, "d14"},
            {Interval.m14, "m14"},
            {Interval.M14, "M14"},
            
            {Interval.P15, "P15"}
	    };
	    
        /// <summary>
        /// Tenths, twelfths and fourteenths fold to their simple degree (M10 gives "3", P12 gives
        /// "5", d14 gives "♭♭7"), and P8 and P15 give "R". Ninths, elevenths and thirteenths keep
        /// their compound numbers.
        /// </summary>
        private static readonly Dictionary<Interval, string> _scaleValues = new Dictionary<Interval, string>()
        {
            {Interval.root, "R"},
            {Interval.m2, "♭2"},
            {Interval.M2, "2"},
            {Interval.A2, "♯2"},
            
            {Interval.m3, "♭3"},
            {Interval.M3, "3"},
            {Interval.A3, "♯3"},
            
            {Interval.d4, "♭4"},
            {Interval.P4, "4"},
            {Interval.A4, "♯4"},
            
            {Interval.d5, "♭5"},
            {Interval.P5, "5"},
            {Interval.A5, "♯5"},
            
            {Interval.m6, "♭6"},
            {Interval.M6, "6"},
            {Interval.A6, "♯6"},
            
            {Interval.d7, "♭♭7"},
            {Interval.m7, "♭7"},
            {Interval.M7, "7"},
            
            {Interval.P8, "R"},
            
            {Interval.m9, "♭9"},
            {Interval.M9, "9"},
            {Interval.A9, "♯9"},
            
            {Interval.m10, "♭3"},
            {Interval.M10, "3"},
            
            {Interval.d11, "♭11"},
            {Interval.P11, "11"},
            {Interval.A11, "♯11"},
            
            {Interval.d12, "♭5"},
            {Interval.P12, "5"},
            {Interval.A12, "♯5"},
            
            {Interval.m13, "♭13"},
            {Interval.M13, "13"},
            {Interval.A13, "♯13"},
            
            {Interval.d14, "♭♭7"},
            {Interval.m14, "♭7"},
            {Interval.M14, "7"},
            
            {Interval.P15, "R"}
        };

        public static string Name(this Interval interval) => _names[interval];
        /// <summary>
        /// The result is not one-to-one: M3 and M10 both return "3", so a symbol cannot be mapped
        /// back to a single Interval.
        /// </summary>
        public static string ScaleName(this Interval interval) => _scaleValues[interval];
    }
}
