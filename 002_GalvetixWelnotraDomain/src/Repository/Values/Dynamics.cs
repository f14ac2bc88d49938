/*
 * Keeps the velocity and swell values as mutable properties and compares all six fields. It
 * serializes them as one bool followed by five ints in declaration order; Deserialize reads them
 * back in that order for version 1 and throws for any other version.
 */
using System;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// Note velocities: a centre Velocity with a random Deviation (0 to 127 each), and an optional
    /// swell of Depth (0 to 64) over Length beats (4 to 64) starting at Position degrees (0 to 360).
    /// </summary>
    public class Dynamics : IEquatable<Dynamics>, ISerializable
    {
        public bool SwellEnabled { get; set; }
        public int Velocity { get; set; }
        public int Deviation { get; set; }
        public int Depth { get; set; }
        public int Length { get; set; }
        public int Position { get; set; }

        public int Version => 1;

        /// <summary>
        /// The constructor does not check the ranges, so callers must keep each value within them.
        /// </summary>
        public Dynamics(bool swellEnabled, int velocity, int deviation, int depth, int length, int position)
        {
            SwellEnabled = swellEnabled;
            Velocity = velocity;
            Deviation = deviation;
            Depth = depth;
            Length = length;
            Position = position;
        }

        /// <summary>
        /// All six fields are ints and bools, so the copy shares no state with the original.
        /// </summary>
        public Dynamics(Dynamics other)
            : this(other.SwellEnabled, other.Velocity, other.Deviation, other.Depth, other.Length, other.Position) { }

        /// <summary>
        /// The swell is on, with velocity 100 and no deviation, depth 16 over 16 beats starting at
        /// position 0. Each value lies inside its range.
        /// </summary>
        public static Dynamics Default() => new Dynamics(true, 100, 0, 16, 16, 0);

        public bool Equals(Dynamics other) =>
            other != null && SwellEnabled == other.SwellEnabled && Velocity == other.Velocity && Deviation == other.Deviation &&
            Depth == other.Depth && Length == other.Length && Position == other.Position;

        public override bool Equals(object obj) => obj is Dynamics other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(SwellEnabled, Velocity, Deviation, Depth, Length, Position);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(SwellEnabled);
            writer.Write(Velocity);
            writer.Write(Deviation);
            writer.Write(Depth);
            writer.Write(Length);
            writer.Write(Position);
        }

        public static Dynamics Deserialize(IStreamReader reader, int version)
        {
            // Left-to-right evaluation maps the five ints to Velocity, Deviation, Depth, Length
            // and Position, as they were written.
            if (version == 1)
                return new Dynamics(reader.ReadBool(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt());
            throw new UnsupportedVersionException();
        }
    }
}
