/*
 * Holds how one chord's voices lead to the next as mutable mode and flags plus a range object, and
 * writes it to or reads it from a versioned stream. Serialize writes mode, range, reverse flag and
 * low-interval flag in that order, and Deserialize reads them back in the same order, so the two
 * must change together. The copy constructor gives the copy a new range object built from the
 * other's.
 */
using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// How one chord's voices lead to the next: the direction mode, the range, whether the
    /// direction turns round at the range's edge, and whether low-interval limits apply.
    /// </summary>
    public class VoiceLeadSetting : IEquatable<VoiceLeadSetting>, ISerializable
    {
        public VoiceLeadMode Mode { get; set; }
        /// <summary>
        /// Get-only, but the range object itself may still change; the copy constructor builds a
        /// new VoiceLeadRange from the other's range.
        /// </summary>
        public VoiceLeadRange Range { get; }
        public bool ReverseDirection { get; set; }
        public bool LowerIntervalLimits { get; set; }

        /// <summary>
        /// Deserialize accepts only version 1 and throws for any other.
        /// </summary>
        public int Version => 1;

        public VoiceLeadSetting(VoiceLeadMode mode, VoiceLeadRange range, bool reverseDirection, bool lowerIntervalLimits)
        {
            Mode = mode;
            Range = range;
            ReverseDirection = reverseDirection;
            LowerIntervalLimits = lowerIntervalLimits;
        }

        public VoiceLeadSetting(VoiceLeadSetting other)
            : this(other.Mode, new VoiceLeadRange(other.Range), other.ReverseDirection, other.LowerIntervalLimits) { }

        public static VoiceLeadSetting Default() => new VoiceLeadSetting(VoiceLeadMode.BestChoice, VoiceLeadRange.Default(), false, false);

        /// <summary>
        /// A null other gives false; the range is compared through its own Equals, not by
        /// reference.
        /// </summary>
        public bool Equals(VoiceLeadSetting other) =>
            other != null && Mode == other.Mode && Range.Equals(other.Range) && ReverseDirection == other.ReverseDirection &&
            LowerIntervalLimits == other.LowerIntervalLimits;

        public override bool Equals(object obj) => obj is VoiceLeadSetting other && Equals(other);
        /// <summary>
        /// Range is left out of the hash, so settings that differ only in range share a hash; equal
        /// settings still hash alike, because their mode and flags match.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Mode, ReverseDirection, LowerIntervalLimits);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Mode);
            writer.WriteSerializable(Range);
            writer.Write(ReverseDirection);
            writer.Write(LowerIntervalLimits);
        }

        public static VoiceLeadSetting Deserialize(IStreamReader reader, int version)
        {
            // C# evaluates arguments left to right, so the reads happen in Serialize's order:
            // mode, range, reverse flag, then low-interval flag.
            if (version == 1)
                return new VoiceLeadSetting(reader.ReadEnum<VoiceLeadMode>(), reader.ReadSerializable<VoiceLeadRange>(), reader.ReadBool(), reader.ReadBool());
            throw new UnsupportedVersionException();
        }
    }
}
