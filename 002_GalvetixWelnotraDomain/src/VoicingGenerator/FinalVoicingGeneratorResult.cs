/*
 * Bundles the flags and voicing of a VoicingGeneratorResult with the chord tones resolved for that
 * voicing, so a caller gets both from one value.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;

namespace Galvetix.Welnotra.Domain.VoicingGenerator {
    public readonly struct FinalVoicingGeneratorResult {
        public bool Success { get; }
        public bool Reversed { get; }
        public bool FilteredLIL { get; }
        public bool InsideRange { get; }
        public Voicing Voicing { get; }
        public List<Interval> ChordTones { get; }

        /// <summary>
        /// Every field is copied from result. The chordTones list is stored as given, not copied,
        /// so later changes to it show through ChordTones.
        /// </summary>
        public FinalVoicingGeneratorResult(VoicingGeneratorResult result, List<Interval> chordTones) {
            Success = result.Success;
            Voicing = result.Voicing;
            Reversed = result.Reversed;
            FilteredLIL = result.FilteredLIL;
            InsideRange = result.InsideRange;
            ChordTones = chordTones;
        }
    }
}
