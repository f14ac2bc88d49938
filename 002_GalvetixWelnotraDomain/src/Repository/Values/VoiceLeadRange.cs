/*
 * Holds a pair of voices, lower and upper, that bound voice leading. It has a copy constructor,
 * value equality and a version 1 binary form, written lower first and upper second.
 */
using System;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// The lowest and highest note that voice leading may reach.
    /// </summary>
    public class VoiceLeadRange : IEquatable<VoiceLeadRange>, ISerializable
    {
        public Voice Lower { get; set; }
        public Voice Upper { get; set; }

        public int Version => 1;

        public VoiceLeadRange(Voice lower, Voice upper)
        {
            Lower = lower;
            Upper = upper;
        }

        public VoiceLeadRange(VoiceLeadRange other) : this(other.Lower, other.Upper) { }

        /// <summary>
        /// Builds the default from note names, which requires Voice to convert from a string.
        /// Nothing here checks that Lower is below Upper.
        /// </summary>
        public static VoiceLeadRange Default() => new VoiceLeadRange("C2", "C6");

        public bool Equals(VoiceLeadRange other) => other != null && Lower.Equals(other.Lower) && Upper.Equals(other.Upper);
        public override bool Equals(object obj) => obj is VoiceLeadRange other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Lower, Upper);

        public void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(Lower);
            writer.WriteSerializable(Upper);
        }

        public static VoiceLeadRange Deserialize(IStreamReader reader, int version)
        {
            // Reads lower and then upper, matching Serialize. Any other version throws.
            if (version == 1) return new VoiceLeadRange(reader.ReadSerializable<Voice>(), reader.ReadSerializable<Voice>());
            throw new UnsupportedVersionException();
        }
    }
}
