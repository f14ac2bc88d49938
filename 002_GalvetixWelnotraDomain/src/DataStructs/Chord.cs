using System;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    /// <summary>
    /// A voicing as scale steps (0 is the root step, 7 the octave). Type is the known voicing
    /// these steps match, or Custom.
    /// </summary>
    public class Chord : IEquatable<Chord>, ISerializable
    {
        public ChordType Type { get; }
        public ScaleIndex[] Value { get; }

        public int Version => 1;

        public Chord(ChordType type, ScaleIndex[] value)
        {
            Type = type;
            Value = value;
        }

        /// <summary>
        /// The ChordNames label of a known voicing; a custom one lists its steps as in those
        /// labels, e.g. "R, 2, 6".
        /// </summary>
        public string Name() =>
            Type != ChordType.Custom && Data.ChordNames.TryGetValue(Type, out var name)
                ? name
                : string.Join(", ", Value.Select(i => i.Value == 0 ? "R" : (i.Value + 1).ToString()));

        public bool Equals(Chord other) =>
            other != null && (ReferenceEquals(this, other) || Type == other.Type && Value.SequenceEqual(other.Value));

        public override bool Equals(object obj) => obj is Chord c && Equals(c);

        public override int GetHashCode() => Value.Aggregate((int)Type, (h, i) => h * 31 + i.Value);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Type);
            writer.WriteListSerializable(Value.ToList());
        }

        public static Chord Deserialize(IStreamReader reader, int version)
        {
            if (version == 1)
                return new Chord(reader.ReadEnum<ChordType>(), reader.ReadListSerializable<ScaleIndex>().ToArray());
            throw new UnsupportedVersionException();
        }
    }
}
