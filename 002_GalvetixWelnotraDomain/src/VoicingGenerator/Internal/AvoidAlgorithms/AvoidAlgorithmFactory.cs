/*
 * Maps each AvoidType value to one avoid-interval algorithm instance, built once in a static
 * table.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.DataStructs;
using IAlgorithm = Galvetix.Welnotra.Domain.VoicingGenerator.Internal.AvoidAlgorithms.IAvoidAlgorithm;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal.AvoidAlgorithms
{
    internal static class AvoidAlgorithmFactory
    {
        private static readonly IReadOnlyDictionary<AvoidType, IAlgorithm> _algorithms =
            new Dictionary<AvoidType, IAlgorithm>
            {
                { AvoidType.None, new AvoidNone() },
                { AvoidType.Chord, new AvoidToChord() },
                { AvoidType.Scale, new AvoidToScale() }
            };
    
        /// <summary>
        /// Every caller gets the same shared instance, and a type missing from the table makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public static IAlgorithm Get(AvoidType type) => _algorithms[type];
    }
}
