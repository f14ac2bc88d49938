using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// Intelligent harmony: when enabled, avoid notes of the scale are handled by Avoid.
    /// </summary>
    public class SmartChord : IEquatable<SmartChord>, ISerializable
    {
        public bool Enabled { get; set; }
        private readonly AvoidType _avoid;

        /// <summary>
        /// The avoid handling in use: the chosen one while enabled, else none.
        /// </summary>
        public AvoidType Avoid => Enabled ? _avoid : AvoidType.None;

        public int Version => 1;

        public SmartChord(bool enabled, AvoidType avoid)
        {
            Enabled = enabled;
            _avoid = avoid;
        }

        public SmartChord(SmartChord other) : this(other.Enabled, other._avoid) { }

        /// <summary>
        /// The same setting with another avoid handling.
        /// </summary>
        public SmartChord(SmartChord other, AvoidType avoid) : this(other.Enabled, avoid) { }

        public static SmartChord Default() => new SmartChord(false, AvoidType.Scale);

        public bool Equals(SmartChord other) => other != null && Enabled == other.Enabled && _avoid == other._avoid;
        public override bool Equals(object obj) => obj is SmartChord other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Enabled, _avoid);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Enabled);
            writer.Write(_avoid);
        }

        public static SmartChord Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new SmartChord(reader.ReadBool(), reader.ReadEnum<AvoidType>());
            throw new UnsupportedVersionException();
        }
    }
}
