/*
 * Calculate spells the note an interval above a root. The spelling entry steps forward through
 * Data.LetterSpelling, the pitch class is the root's MIDI value plus the Data.Intervals amount
 * modulo 12, and Data.Spellings picks the letter for that entry and pitch class.
 */
namespace Galvetix.Welnotra.Domain.DataStructs {
    public static class Spelling {
        public static Letter Calculate(Letter root, Interval interval) {
            var rootSpelled = Data.LetterSpellingMapping[root];
            var rootMidiValue = Data.LetterMidiValue[root];
            var index = Data.LetterSpelling.IndexOf(rootSpelled);

            // Subtracting one means an interval whose offset is 1 keeps the root's spelling entry.
            var offset = Data.IntervalOffsets[interval]-1;
            var offsetIndex = (index+offset);
            // Negative sums clamp to 0 before the modulo, which keeps the index within
            // LetterSpelling.
            var newLetterIndex = System.Math.Max(0,offsetIndex) % Data.LetterSpelling.Count;
            var newRootSpelled = Data.LetterSpelling[newLetterIndex];
            var rootIntervalOffset = Data.Intervals[interval];
            var spelledValue = (rootMidiValue + rootIntervalOffset) % 12;
            return Data.Spellings[newRootSpelled][spelledValue];
        }
    }

}
