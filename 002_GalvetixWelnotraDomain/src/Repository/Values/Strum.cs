/*
 * Holds a strum setting, made of an on flag and a speed in steps, and converts steps to
 * milliseconds at 10 ms per step. It has a copy constructor, value equality and a version 1 binary
 * form, written flag first and speed second.
 */
using System;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// Whether a chord's notes are struck one after another, and how far apart (StrumSpeed steps
    /// of MSPerStep milliseconds).
    /// </summary>
    public class Strum : IEquatable<Strum>, ISerializable
    {
        public const int MSPerStep = 10;

        public bool Enabled { get; set; }
        public int StrumSpeed { get; set; }
        public int StrumSpeedMS => ToMS(StrumSpeed);

        public int Version => 1;

        public Strum(bool enabled, int strumSpeed)
        {
            Enabled = enabled;
            StrumSpeed = strumSpeed;
        }

        public Strum(Strum other) : this(other.Enabled, other.StrumSpeed) { }

        /// <summary>
        /// A new, disabled strum each time.
        /// </summary>
        public static Strum Default => new Strum(false, 5);

        /// <summary>
        /// Example: the default speed of 5 steps gives 5 * 10 = 50 ms. No range is checked, so a
        /// negative speed gives a negative time.
        /// </summary>
        public static int ToMS(int strumSpeed) => strumSpeed * MSPerStep;

        public bool Equals(Strum other) => other != null && Enabled == other.Enabled && StrumSpeed == other.StrumSpeed;
        public override bool Equals(object obj) => obj is Strum other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Enabled, StrumSpeed);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Enabled);
            writer.Write(StrumSpeed);
        }

        public static Strum Deserialize(IStreamReader reader, int version)
        {
            // Reads the flag and then the speed, as Serialize wrote them.
            if (version == 1) return new Strum(reader.ReadBool(), reader.ReadInt());
            throw new UnsupportedVersionException();
        }
    }
}
