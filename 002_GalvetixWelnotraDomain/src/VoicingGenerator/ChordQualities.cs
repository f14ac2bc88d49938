/*
 * Selects chords from the filtered chord data by their number of voices, and maps each chord to
 * its quality under a scale and avoid type through VoicingConverter.ToChordQuality.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.VoicingGenerator.Internal;

namespace Galvetix.Welnotra.Domain.VoicingGenerator {
    /// <summary>
    /// Functions related to the quality of a chord.
    /// </summary>
    public static class ChordQualities {
        public static IEnumerable<Chord> ChordsOfLength(int numVoices) {
            // This is a lazy query, so the filter runs again each time the result is enumerated.
            return Data.FilteredChords.Where(c => c.Value.Length == numVoices);
        }

        public static IEnumerable<Quality> GetQualities(IEnumerable<Chord> chords, Scale scale, AvoidType avoidType) {
            return chords.Select(chord => VoicingConverter.ToChordQuality(scale, chord, avoidType));
        }
    }
}
