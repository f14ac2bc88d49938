/*
 * Holds two read-only flags, on and include-bass. A change is made by building a new instance, as
 * the FollowValue edits do. It has value equality and a version 1 binary form, written Enabled
 * first and IncludeBass second.
 */
using System;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// Whether notes shared by two chords in a row are held instead of struck again, and whether
    /// the bass takes part.
    /// </summary>
    public class SustainCommonTones : IEquatable<SustainCommonTones>, ISerializable
    {
        public bool Enabled { get; }
        public bool IncludeBass { get; }

        public int Version => 1;

        public SustainCommonTones(bool enabled, bool includeBass)
        {
            Enabled = enabled;
            IncludeBass = includeBass;
        }

        public SustainCommonTones(SustainCommonTones other) : this(other.Enabled, other.IncludeBass) { }

        public bool Equals(SustainCommonTones other) =>
            other != null && Enabled == other.Enabled && IncludeBass == other.IncludeBass;

        public override bool Equals(object obj) => obj is SustainCommonTones other && Equals(other);
        /// <summary>
        /// Packs the two flags into a value from 0 to 3, e.g. enabled without bass gives 1 and both
        /// flags give 3. The four distinct states therefore get four distinct hashes.
        /// </summary>
        public override int GetHashCode() => (Enabled ? 1 : 0) + (IncludeBass ? 2 : 0);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Enabled);
            writer.Write(IncludeBass);
        }

        public static SustainCommonTones Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new SustainCommonTones(reader.ReadBool(), reader.ReadBool());
            throw new UnsupportedVersionException();
        }
    }
}
