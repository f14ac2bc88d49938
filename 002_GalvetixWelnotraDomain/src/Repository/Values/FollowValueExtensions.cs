/*
 * Reads FollowValue layers back from the binary stream, with one reader for each kind of local
 * value that FollowValue.Serialize writes. Each reader takes the follow flag first and the value
 * second, matching the write order. It also provides edits that give a layer its own value. Each
 * edit builds a new local value from the value the layer currently shows, which may be the
 * parent's, and then clears Follow. The layer therefore keeps what it displayed plus the one
 * change, instead of falling back to an older LocalValue.
 */
using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// Readers for FollowValue (the follow flag, then the value as FollowValue.Serialize wrote it)
    /// and edits that give a layer its own value.
    /// </summary>
    public static class FollowValueExtensions
    {
        public static FollowValue<bool> DeserializeBool(IStreamReader reader, int version)
        {
            // Both reads are arguments, evaluated left to right, so the first bool is the flag and
            // the second is the value. Any version other than 1 throws.
            if (version == 1) return new FollowValue<bool>(reader.ReadBool(), reader.ReadBool());
            throw new UnsupportedVersionException();
        }

        public static FollowValue<int> DeserializeInt(IStreamReader reader, int version)
        {
            if (version == 1) return new FollowValue<int>(reader.ReadBool(), reader.ReadInt());
            throw new UnsupportedVersionException();
        }

        public static FollowValue<TEnum> DeserializeEnum<TEnum>(IStreamReader reader, int version) where TEnum : struct, Enum
        {
            if (version == 1) return new FollowValue<TEnum>(reader.ReadBool(), reader.ReadEnum<TEnum>());
            throw new UnsupportedVersionException();
        }

        public static FollowValue<T> Deserialize<T>(IStreamReader reader, int version) where T : ISerializable
        {
            if (version == 1) return new FollowValue<T>(reader.ReadBool(), reader.ReadSerializable<T>());
            throw new UnsupportedVersionException();
        }

        /// <summary>
        /// The layer takes the value it shows, flipped, as its own and stops following.
        /// </summary>
        public static void ToggleValue(this FollowValue<bool> value)
        {
            value.LocalValue = !value.Value;
            value.Follow = false;
        }

        public static void SetEnabled(this FollowValue<Bass> value, bool enabled)
        {
            // Enabled is set on a new Bass built from the shown value, not on the shown object
            // itself, which may belong to the parent layer.
            value.LocalValue = new Bass(value.Value) { Enabled = enabled };
            value.Follow = false;
        }

        public static void SetEnabled(this FollowValue<SmartChord> value, bool enabled)
        {
            value.LocalValue = new SmartChord(value.Value) { Enabled = enabled };
            value.Follow = false;
        }

        public static void SetAvoidType(this FollowValue<SmartChord> value, AvoidType avoid)
        {
            value.LocalValue = new SmartChord(value.Value, avoid);
            value.Follow = false;
        }

        public static void SetEnabled(this FollowValue<SustainCommonTones> value, bool enabled)
        {
            value.LocalValue = new SustainCommonTones(enabled, value.Value.IncludeBass);
            value.Follow = false;
        }

        public static void SetIncludeBass(this FollowValue<SustainCommonTones> value, bool includeBass)
        {
            value.LocalValue = new SustainCommonTones(value.Value.Enabled, includeBass);
            value.Follow = false;
        }
    }
}
