/*
 * Replaces each interval flagged Avoid with the nearer of its two neighbouring scale intervals and
 * keeps the others. ReplaceAvoidsWithBestOption works lazily through Select, so nothing is
 * computed until the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using static Galvetix.Welnotra.FunctionalExtensions.F;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal.AvoidAlgorithms
{
    internal class AvoidToScale : IAvoidAlgorithm
    {
        public IEnumerable<AvoidInterval> Calculate(Scale scale, Chord chord)
        {
            var avoidIntervals = Data.GetAvoidIntervals(scale, chord, true);
            return ReplaceAvoidsWithBestOption(scale, chord, true, avoidIntervals);
        }

        private static IEnumerable<AvoidInterval> ReplaceAvoidsWithBestOption(Scale scale, Chord chord,
            bool avoidEnabled, IEnumerable<AvoidInterval> avoidIntervals)
        {
            // Index i ties each entry to chord.Value[i], so the list has to follow the chord's
            // tone order.
            return avoidIntervals.Select((x, i) =>
            {
                if (!x.Avoid) return x;

                var index = chord.Value[i];
                var nextInterval = Data.Scales[scale][(int) (uint) index + 1](avoidEnabled).Interval;
                var previousInterval = Data.Scales[scale][(int) (uint) index - 1](avoidEnabled).Interval;

                var intervalDistance = Data.Intervals[x.Interval];
                var nextIntervalDistance = Data.Intervals[nextInterval];
                var previousIntervalDistance = Data.Intervals[previousInterval];

                // Example: Data.Intervals values 4, 5 and 7 for previous, current and next give 1
                // and 2, so the previous interval wins. Equal gaps pick the next one, and the
                // replacement keeps its Avoid flag set.
                var distanceToNext = intervalDistance - previousIntervalDistance;
                var distanceToPrev = nextIntervalDistance - intervalDistance;

                return new AvoidInterval(true, distanceToNext < distanceToPrev ? previousInterval : nextInterval);
            });
        }
    }
}
