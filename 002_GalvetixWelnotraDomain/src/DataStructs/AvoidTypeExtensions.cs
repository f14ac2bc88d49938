/*
 * Maps each AvoidType value to a display name through a fixed table.
 */
using System.Collections.Generic;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class AvoidTypeExtensions
    {
        public static readonly IReadOnlyDictionary<AvoidType, string> Names = new Dictionary<AvoidType, string>
        {
            { AvoidType.None, "None" },
            { AvoidType.Scale, "Scale" },
            { AvoidType.Chord, "Chord" },
        };

        /// <summary>
        /// Indexes the dictionary, so a value missing from Names throws KeyNotFoundException.
        /// </summary>
        public static string Name(this AvoidType avoidType) => Names[avoidType];
    }
}
