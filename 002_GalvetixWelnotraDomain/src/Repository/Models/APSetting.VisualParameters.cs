/*
 * Holds an immutable set of noise, recursion and interference parameters plus four coefficient
 * groups, identified by an APSettingId. Serialize writes the id, the tag, the five scalar fields
 * and the four coefficient objects in a fixed order, and Deserialize reads them back in that same
 * order for format version 1, so the two methods must change together. The copy constructors
 * duplicate every field, optionally under a new id. Equals compares the values but not the id.
 */
using System;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Utils;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class APSetting : ISerializable, IEquatable<APSetting>
    {
        public float NoiseAmount { get; }
        public int Octaves { get; }
        public float Frequency { get; }
        public int RecursionLimit { get; }
        public float InterferenceStrength { get; }
        public string Tag { get; }
        public OrientationCoefficients OrientationCoefficients { get; }
        public SizeCoefficients SizeCoefficients { get; }
        public SpeedCoefficients SpeedCoefficients { get; }
        public RadiusCoefficients RadiusCoefficients { get; }
        public APSettingId Id { get; }

        /// <summary>
        /// Deserialize handles only version 1, so this number and the branches there must stay in
        /// step.
        /// </summary>
        public int Version => 1;

        /// <summary>
        /// Takes a Vibe value, discards it, and forwards the remaining arguments unchanged to the
        /// public constructor.
        /// </summary>
        [Obsolete("Vibe removed, this is only for deserialization.")]
        private APSetting(APSettingId id, Vibe vibe, string tag, float noiseAmount, int octaves, float frequency,
            int recursionLimit, float interferenceStrength,
            OrientationCoefficients orientationCoefficients, SizeCoefficients sizeCoefficients,
            SpeedCoefficients speedCoefficients, RadiusCoefficients radiusCoefficients) : this(id, tag, noiseAmount,
            octaves, frequency,
            recursionLimit, interferenceStrength,
            orientationCoefficients, sizeCoefficients,
            speedCoefficients, radiusCoefficients)
        {
        }

        /// <summary>
        /// Stores each argument as given; nothing is checked or cloned here, so a null tag or
        /// coefficient reaches Serialize and Equals as null.
        /// </summary>
        public APSetting(APSettingId id,
            string tag, float noiseAmount, int octaves, float frequency,
            int recursionLimit, float interferenceStrength,
            OrientationCoefficients orientationCoefficients, SizeCoefficients sizeCoefficients,
            SpeedCoefficients speedCoefficients, RadiusCoefficients radiusCoefficients)
        {
            Id = id;
            Tag = tag;
            NoiseAmount = noiseAmount;
            Octaves = octaves;
            Frequency = frequency;
            RecursionLimit = recursionLimit;
            InterferenceStrength = interferenceStrength;
            OrientationCoefficients = orientationCoefficients;
            SizeCoefficients = sizeCoefficients;
            SpeedCoefficients = speedCoefficients;
            RadiusCoefficients = radiusCoefficients;
        }

        /// <summary>
        /// Passes a null id, which makes the next constructor fall back to other.Id, so the copy
        /// keeps the source identity.
        /// </summary>
        public APSetting(APSetting other) : this(other, null)
        {
        }

        /// <summary>
        /// Copies every field from other; a non-null id replaces other.Id and gives the copy a new
        /// identity. The coefficient values are assigned as they are and are not cloned by this
        /// constructor.
        /// </summary>
        public APSetting(APSetting other, APSettingId id)
        {
            Id = id ?? other.Id;
            Tag = other.Tag;
            NoiseAmount = other.NoiseAmount;
            Octaves = other.Octaves;
            Frequency = other.Frequency;
            RecursionLimit = other.RecursionLimit;
            InterferenceStrength = other.InterferenceStrength;
            OrientationCoefficients = other.OrientationCoefficients;
            SizeCoefficients = other.SizeCoefficients;
            SpeedCoefficients = other.SpeedCoefficients;
            RadiusCoefficients = other.RadiusCoefficients;
        }

        /// <summary>
        /// The order of these writes is the stream layout, and Deserialize must read the fields in
        /// exactly this order.
        /// </summary>
        public void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(Id);
            writer.Write(Tag);
            writer.Write(NoiseAmount);
            writer.Write(Octaves);
            writer.Write(Frequency);
            writer.Write(RecursionLimit);
            writer.Write(InterferenceStrength);
            writer.WriteSerializable(OrientationCoefficients);
            writer.WriteSerializable(SizeCoefficients);
            writer.WriteSerializable(SpeedCoefficients);
            writer.WriteSerializable(RadiusCoefficients);
        }

        /// <summary>
        /// C# evaluates the arguments left to right, so these reads run in the same order Serialize
        /// wrote the fields, matching the public constructor's parameter order.
        /// </summary>
        public static APSetting Deserialize(IStreamReader reader, int version)
        {
            if (version == 1)
            {
                return new APSetting(
                    reader.ReadSerializable<APSettingId>(),
                    reader.ReadString(),
                    reader.ReadFloat(),
                    reader.ReadInt(),
                    reader.ReadFloat(),
                    reader.ReadInt(),
                    reader.ReadFloat(),
                    reader.ReadSerializable<OrientationCoefficients>(),
                    reader.ReadSerializable<SizeCoefficients>(),
                    reader.ReadSerializable<SpeedCoefficients>(),
                    reader.ReadSerializable<RadiusCoefficients>()
                );
            }

            // Any other version number is rejected, including numbers above the current Version.
            throw new UnsupportedVersionException();
        }

        /// <summary>
        /// The id is not compared, so two settings with different ids but identical values are
        /// equal. Float fields go through the RoundEquals helper instead of ==, and the rest use
        /// their own Equals.
        /// </summary>
        public bool Equals(APSetting other)
        {
            // A null argument is never equal; returning early also keeps the member accesses below
            // from dereferencing null.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Tag == other.Tag && Frequency.RoundEquals(other.Frequency)
                                    && InterferenceStrength.RoundEquals(other.InterferenceStrength)
                                    && NoiseAmount.RoundEquals(other.NoiseAmount) && Octaves.Equals(other.Octaves)
                                    && RecursionLimit.Equals(other.RecursionLimit)
                                    && OrientationCoefficients.Equals(other.OrientationCoefficients)
                                    && RadiusCoefficients.Equals(other.RadiusCoefficients)
                                    && SizeCoefficients.Equals(other.SizeCoefficients)
                                    && SpeedCoefficients.Equals(other.SpeedCoefficients);
        }
    }
}
