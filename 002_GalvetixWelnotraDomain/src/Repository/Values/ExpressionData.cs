/*
 * Holds a cymatic's expression settings as a small mutable value: a sort order and a flag that
 * resets the cymatic when it is first played after another one. It has a copy constructor, value
 * equality and a version 1 binary form. Serialize and Deserialize must agree on field order, with
 * the enum first and the bool second.
 */
using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// How a cymatic moves through its expressions each time it is played, and whether it starts
    /// over when it is played first after another cymatic.
    /// </summary>
    public class ExpressionData : IEquatable<ExpressionData>, ISerializable
    {
        public SortOrder SortOrder { get; set; }
        public bool ResetOnFirstPlay { get; set; }

        public int Version => 1;

        public ExpressionData(SortOrder sortOrder, bool resetOnFirstPlay)
        {
            SortOrder = sortOrder;
            ResetOnFirstPlay = resetOnFirstPlay;
        }

        public ExpressionData(ExpressionData other) : this(other.SortOrder, other.ResetOnFirstPlay) { }

        public static ExpressionData Default() => new ExpressionData(SortOrder.Locked, false);

        public bool Equals(ExpressionData other) =>
            other != null && SortOrder == other.SortOrder && ResetOnFirstPlay == other.ResetOnFirstPlay;

        public override bool Equals(object obj) => obj is ExpressionData other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(SortOrder, ResetOnFirstPlay);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(SortOrder);
            writer.Write(ResetOnFirstPlay);
        }

        public static ExpressionData Deserialize(IStreamReader reader, int version)
        {
            // Reads in the same order Serialize wrote, the enum and then the bool. C# evaluates
            // arguments left to right, which keeps that order. Any version other than 1 throws.
            if (version == 1) return new ExpressionData(reader.ReadEnum<SortOrder>(), reader.ReadBool());
            throw new UnsupportedVersionException();
        }
    }
}
