/*
 * Wraps one byte that must lie in 0 to 12, checked in the constructor, so instances made directly,
 * by the implicit byte conversion or by deserialization all hold a valid value. Equality and
 * hashing use only that byte, and serialization writes it as a single byte under version 1.
 */
using System;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values.Immutable
{
    public class ScaleIndex
        : IEquatable<ScaleIndex>
            , ISerializable
    {
        public byte Value { get; }

        public int Version => 1;

        public ScaleIndex(byte value)
        {
            Value = value;
            Validate();
        }

        public bool Equals(ScaleIndex other) => other != null && Value == other.Value;

        public void Serialize(IStreamWriter writer)
            => writer.Write(Value);

        public static ScaleIndex Deserialize(IStreamReader reader, int version)
        {
            // Version 1 reads back the one byte Serialize wrote and passes it through the
            // constructor, so a stored 13 still throws.
            if (version == 1)
                return new ScaleIndex(reader.ReadByte());
            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
            => obj is ScaleIndex i && Equals(i);

        public override int GetHashCode() => Value;

        public static implicit operator uint(ScaleIndex scaleIndex)
            => scaleIndex.Value;

        public static implicit operator ScaleIndex(byte value)
            => new ScaleIndex(value);

        public override string ToString()
            => Value.ToString();

        private void Validate()
        {
            // Byte is unsigned, so only the upper bound is checked: 12 passes, 13 throws.
            if (Value > 12)
                throw new IndexOutOfRangeException(
                        $"Scale Index must be in range [0-12]");
        }
    }
}
