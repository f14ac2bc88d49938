/*
 * Holds a template's scales as an array copied from the input and compares them element by
 * element. It is stored as a count followed by each scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// The scale of each of a bank template's cymatics, in order.
    /// </summary>
    public class BankScales : IEquatable<BankScales>, ISerializable
    {
        public Scale[] Scales { get; }
        public Scale this[int index] => Scales[index];
        public int Version => 1;

        public BankScales(IEnumerable<Scale> scales)
        {
            Scales = scales.ToArray();
        }

        public bool Equals(BankScales other) => other != null && Scales.SequenceEqual(other.Scales);
        public override bool Equals(object obj) => obj is BankScales other && Equals(other);
        /// <summary>
        /// Hashes on the length only. This agrees with Equals, since equal arrays have equal
        /// lengths, but banks of the same size collide.
        /// </summary>
        public override int GetHashCode() => Scales.Length;

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Scales.Length);
            foreach (var scale in Scales) writer.Write(scale);
        }

        public static BankScales Deserialize(IStreamReader reader, int version)
        {
            // Reads the count first, then that many scales. ToArray runs the reads in order before
            // the constructor copies them.
            if (version == 1) return new BankScales(Enumerable.Range(0, reader.ReadInt()).Select(_ => reader.ReadEnum<Scale>()).ToArray());
            throw new UnsupportedVersionException();
        }
    }
}
