/*
 * Gives each piano display type a display name, e.g. ChordTone gives "Chord Tone". Name throws
 * KeyNotFoundException for a value that is not in the table.
 */
using System.Collections.Generic;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    public static class PianoDisplayTypeExtensions
    {
        public static readonly IReadOnlyDictionary<PianoDisplayType, string> Names = new Dictionary<PianoDisplayType, string>
        {
            { PianoDisplayType.Pitch, "Pitch" },
            { PianoDisplayType.ChordTone, "Chord Tone" },
            { PianoDisplayType.Solfege, "Solfege" },
            { PianoDisplayType.Voice, "Voice" },
        };

        public static string Name(this PianoDisplayType type) => Names[type];
    }
}
