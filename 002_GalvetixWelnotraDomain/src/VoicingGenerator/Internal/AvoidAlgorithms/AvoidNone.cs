/*
 * Passes the avoid intervals for a scale and chord through unchanged, keeping every interval the
 * Data lookup flags as an avoid.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.DataStructs;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal.AvoidAlgorithms
{
    public class AvoidNone : IAvoidAlgorithm
    {
        public IEnumerable<AvoidInterval> Calculate(Scale scale, Chord chord) =>
            Data.GetAvoidIntervals(scale, chord, true);
    }
}
