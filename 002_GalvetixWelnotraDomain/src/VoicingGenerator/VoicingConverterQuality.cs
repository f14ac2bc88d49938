using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;

namespace Galvetix.Welnotra.Domain.VoicingGenerator {
    public static partial class VoicingConverter {
        /// <summary>
        /// The known quality with exactly these intervals in this order, else a Custom quality of
        /// them.
        /// </summary>
        public static Quality FindQualityForChord(Interval[] intervals) {
            var match = Data.KnownQualities.KeyOf(v => v.SequenceEqual(intervals));
            return new Quality(match.IsSuccess ? match.Value : QualityType.Custom, intervals);
        }
    }
}
