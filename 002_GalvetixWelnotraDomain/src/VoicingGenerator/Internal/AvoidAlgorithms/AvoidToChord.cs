/*
 * Drops the intervals flagged Avoid from a chord's avoid-interval list.
 */
using System.Linq;
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.DataStructs;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal.AvoidAlgorithms
{
    internal class AvoidToChord : IAvoidAlgorithm
    {
        public IEnumerable<AvoidInterval> Calculate(Scale scale, Chord chord)
        {
            var avoidIntervals = Data.GetAvoidIntervals(scale, chord, true).ToArray();
            var avoidedIntervals = avoidIntervals.Where(a => !a.Avoid).ToArray();

            // Flags [true, false, false] keep the two unflagged entries; when all are flagged, the
            // full list comes back rather than nothing.
            return avoidedIntervals.Length == 0 ? avoidIntervals : avoidedIntervals;
        }
    }
}
