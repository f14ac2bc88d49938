/*
 * Looks up a voicing prefix letter for a key and degree in the pitch tables in Data. It also
 * derives a chord's quality: it runs the avoid algorithm chosen for the avoid type over the chord,
 * keeps the distinct intervals and passes them to FindQualityForChord.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.VoicingGenerator.Internal.AvoidAlgorithms;
using Galvetix.Welnotra.FunctionalExtensions;
using Galvetix.Welnotra.Utils.Enumerable;

namespace Galvetix.Welnotra.Domain.VoicingGenerator {
    public static partial class VoicingConverter {
        public static Letter GetVoicingPrefix(Letter key, Degree degree) {
            var index = Root(key);
            return Data.Pitches[degree][index];
        }
        
        public static int Root(Letter key) {
            var commonKey = key.ToCommonPitch();
            return Data.Pitches[Degree.I].FindIndex(l => l == commonKey);
        }

        public static Quality ToChordQuality(Scale scale, Chord chord, AvoidType avoidType) {
            var avoidAlgo = AvoidAlgorithmFactory.Get(avoidType);
            var avoidedChord = avoidAlgo.Calculate(scale, chord).ToList();
            var chordIntervals = ExtractIntervalsWithAvoids(avoidedChord);
            return FindQualityForChord(chordIntervals);
        }

        static Interval[] ExtractIntervalsWithAvoids(IReadOnlyCollection<AvoidInterval> avoidedChord) {
            var intervals = avoidedChord.Select(x => x.Interval);
            // Distinct keeps one copy of an interval that appears in several avoid entries, so the
            // quality lookup sees each interval once.
            return intervals.Distinct().ToArray();
        }
    }
}
