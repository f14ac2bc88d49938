/*
 * Keeps one flag per key, indexed by the key's common equivalent. The flag chooses between the
 * harmonic and enharmonic tables in Data for degrees and solfège, and through VoicingConverter for
 * letter prefixes. ToggleEnharmonic is the only method that changes a flag, and the copy
 * constructor clones the array so copies toggle independently. Serialize writes the flags with no
 * count, so Deserialize reads exactly 12.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// For each key, whether a cymatic's chromatic position is spelled with the raised (enharmonic)
    /// degree, e.g. #IV, instead of the lowered (harmonic) one, e.g. bV.
    /// </summary>
    public class EnharmonicSpelling : IEquatable<EnharmonicSpelling>, ISerializable
    {
        /// <summary>
        /// Twelve entries from both Default and Deserialize. Keys that map to the same common
        /// equivalent share one flag.
        /// </summary>
        private readonly bool[] _enharmonic;

        public int Version => 1;

        private EnharmonicSpelling(bool[] enharmonic)
        {
            _enharmonic = enharmonic;
        }

        public EnharmonicSpelling(EnharmonicSpelling other) : this(other._enharmonic.ToArray()) { }

        public static EnharmonicSpelling Default() => new EnharmonicSpelling(new bool[12]);

        public bool Value(Letter key) => _enharmonic[key.IndexOfCommonEquivalent()];

        /// <summary>
        /// XOR with true flips the flag for that key.
        /// </summary>
        public void ToggleEnharmonic(Letter key) => _enharmonic[key.IndexOfCommonEquivalent()] ^= true;

        /// <summary>
        /// index selects the same position in both Data tables. For example, where those tables
        /// hold bV and #IV, a set flag picks #IV.
        /// </summary>
        public Degree Degree(int index, Letter key) => Value(key) ? Data.EnharmonicDegrees[index] : Data.HarmonicDegrees[index];

        public Solfege Solfege(int index, Letter key) => Value(key) ? Data.EnharmonicSolfege[index] : Data.HarmonicSolfege[index];

        public Letter Prefix(int index, Letter key) => VoicingConverter.GetVoicingPrefix(key, Degree(index, key));

        /// <summary>
        /// Whether toggling changes what the prefix shows at this position in this key.
        /// </summary>
        public bool CanToggle(ChordPrefix prefix, int index, Letter key)
        {
            // Numeral and Solfege depend only on the tables, not on the key. Any other prefix
            // compares the letters produced in this key.
            switch (prefix)
            {
                case ChordPrefix.Numeral:
                    return Data.HarmonicDegrees[index] != Data.EnharmonicDegrees[index];
                case ChordPrefix.Solfege:
                    return Data.HarmonicSolfege[index] != Data.EnharmonicSolfege[index];
                default:
                    return VoicingConverter.GetVoicingPrefix(key, Data.HarmonicDegrees[index]) !=
                           VoicingConverter.GetVoicingPrefix(key, Data.EnharmonicDegrees[index]);
            }
        }

        public bool Equals(EnharmonicSpelling other) => other != null && _enharmonic.SequenceEqual(other._enharmonic);
        public override bool Equals(object obj) => obj is EnharmonicSpelling other && Equals(other);
        public override int GetHashCode() => _enharmonic.Count(e => e);

        public void Serialize(IStreamWriter writer)
        {
            foreach (var enharmonic in _enharmonic) writer.Write(enharmonic);
        }

        public static EnharmonicSpelling Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new EnharmonicSpelling(Enumerable.Range(0, 12).Select(_ => reader.ReadBool()).ToArray());
            throw new UnsupportedVersionException();
        }
    }
}
