/*
 * Holds the mutable bass settings and writes them in a fixed order: Enabled, Mode, Degree,
 * Sustain. Deserialize must read them in the same order, and any version other than 1 throws.
 */
using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// The bass voice: whether one is added, how it is chosen (BassMode), the scale degree a pedal
    /// bass sits on and its sustain (0 is infinite).
    /// </summary>
    public class Bass : IEquatable<Bass>, ISerializable
    {
        /// <summary>
        /// The setters are public, so everyone holding one instance sees its edits; the copy
        /// constructor gives an independent instance.
        /// </summary>
        public bool Enabled { get; set; }
        public BassMode Mode { get; set; }
        public Degree Degree { get; set; }
        public int Sustain { get; set; }

        public int Version => 1;

        public Bass(bool enabled, BassMode mode, Degree degree, int sustain)
        {
            Enabled = enabled;
            Mode = mode;
            Degree = degree;
            Sustain = sustain;
        }

        public Bass(Bass other) : this(other.Enabled, other.Mode, other.Degree, other.Sustain) { }

        /// <summary>
        /// Starts off, in normal mode, on degree I, with infinite sustain (0).
        /// </summary>
        public static Bass Default() => new Bass(false, BassMode.Normal, Degree.I, 0);

        public bool Equals(Bass other) =>
            other != null && Enabled == other.Enabled && Mode == other.Mode && Degree == other.Degree && Sustain == other.Sustain;

        public override bool Equals(object obj) => obj is Bass other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Enabled, Mode, Degree, Sustain);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Enabled);
            writer.Write(Mode);
            writer.Write(Degree);
            writer.Write(Sustain);
        }

        public static Bass Deserialize(IStreamReader reader, int version)
        {
            // C# evaluates arguments left to right, so these reads follow the write order in
            // Serialize.
            if (version == 1)
                return new Bass(reader.ReadBool(), reader.ReadEnum<BassMode>(), reader.ReadEnum<Degree>(), reader.ReadInt());
            throw new UnsupportedVersionException();
        }
    }
}
