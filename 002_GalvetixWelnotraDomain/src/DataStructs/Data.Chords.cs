/*
 * Looks up predefined chords by type in FilteredChords, with FindChord also falling back to
 * AdditionalChords; both lookups reject Custom first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static partial class Data
    {
        public static Chord FindChord(this ChordType type)
        {
            if (type == ChordType.Custom) {
                throw new InvalidOperationException("Can only convert default chords");
            }
            // AdditionalChords is searched only when FilteredChords has no match, and First throws
            // if neither has the type.
            return FilteredChords.FirstOrDefault(c => c.Type == type) ?? AdditionalChords.First(c => c.Type == type);
        }

        public static IEnumerable<Chord> DefaultChords() {
            return FilteredChords.Where(c => c.Type != ChordType.Custom);
        }
        
        public static Chord FindDefaultChord(ChordType type) {
            if (type == ChordType.Custom) {
                throw new InvalidOperationException("Expected default chord type");
            }
            // AdditionalChords is not searched here, so a type found only there makes First throw.
            return FilteredChords.First(c => c.Type == type);
        }
    }
}
