/*
 * Works out what a chord shows on a setting entry: a display text and whether an avoid rule
 * changes its quality. An entry that is a Cymatic with a non-blank scale gets quality names
 * prefixed by the key's enharmonic prefix. Any other entry falls back to the ionian scale and the
 * chord's own name. ChordQuality packages the result.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.VoicingGenerator;

namespace Galvetix.Welnotra.Presentation.Components.ChordQuality
{
    public static class ChordQualityData
    {
        /// <summary>
        /// Each branch computes two qualities, one with no avoidance as a baseline and one with
        /// avoidance applied. The avoid flag is true exactly when the two differ.
        /// </summary>
        public static ChordQuality CalculateChordQuality(SettingEntry entry, Chord chord, Letter key, bool forceAvoid = false)
        {
            // Scale tiles other than blank show a key-prefixed quality; all else falls back to
            // diatonic chord names.
            if (entry is Cymatic cymatic && cymatic.Scale != Scale.blank)
            {
                var avoidType = entry.Setting.SmartChord.Value.Avoid;
                // forceAvoid only lifts a setting of None up to Chord; any other avoid type the
                // setting holds is kept as it is.
                var avoidOverride = forceAvoid && avoidType == AvoidType.None
                    ? AvoidType.Chord
                    : avoidType;

                var quality = VoicingConverter.ToChordQuality(cymatic.Scale, chord, AvoidType.None);
                var avoid = VoicingConverter.ToChordQuality(cymatic.Scale, chord, avoidOverride);
                var enharmonicName = cymatic.EnharmonicPrefix(key).Name();

                // The prefix is prepended to both names, so OriginalDisplayText and
                // AvoidDisplayText differ only in their quality part.
                return ChordQuality.Quality(enharmonicName, enharmonicName + quality.Name(), enharmonicName + avoid.Name(), quality, avoid);
            }
            else
            {
                var quality = VoicingConverter.ToChordQuality(Scale.ionian, chord, AvoidType.None);
                var avoid = VoicingConverter.ToChordQuality(Scale.ionian, chord, AvoidType.Chord);
                // This path passes chord.Name() as both display texts, so only the Avoid flag
                // tells the two apart.
                return ChordQuality.Chord(chord, quality, avoid);
            }
        }

        public readonly struct ChordQuality
        {
            public ChordQualityType Type { get; }
            public string OriginalDisplayText { get; }
            public string AvoidDisplayText { get; }
            public string Prefix { get; }
            public bool Avoid { get; }

            /// <summary>
            /// Private, so values come only from the Chord and Quality factories below, which fix
            /// Type and derive Avoid.
            /// </summary>
            private ChordQuality(ChordQualityType type, string prefix, string originalDisplayText, string avoidDisplayText, bool avoid)
            {
                Type = type;
                OriginalDisplayText = originalDisplayText;
                Avoid = avoid;
                AvoidDisplayText = avoidDisplayText;
                Prefix = prefix;
            }

            /// <summary>
            /// Prefix is empty here; Avoid is the negation of quality.Equals(avoid).
            /// </summary>
            public static ChordQuality Chord(Chord chord, Quality quality, Quality avoid)
                => new ChordQuality(ChordQualityType.Chord, string.Empty, chord.Name(), chord.Name(), !quality.Equals(avoid));

            public static ChordQuality Quality(string prefix, string name, string avoidName, Quality quality, Quality avoid)
                => new ChordQuality(ChordQualityType.Quality, prefix, name, avoidName, !quality.Equals(avoid));
        }
    }
}
