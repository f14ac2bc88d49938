using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// One of a cymatic's alternatives: a scale, its spelling, and its own setting (SettingId in
    /// the repository's Settings).
    /// </summary>
    public class Expression : IEquatable<Expression>, ISerializable
    {
        public SettingId SettingId { get; }
        public Scale Scale { get; set; }
        public EnharmonicSpelling EnharmonicSpelling { get; }
        public Models.Repository Repository { get; set; }

        /// <summary>
        /// Needs Repository to be set and to hold SettingId.
        /// </summary>
        public Setting Setting => Repository.Settings[SettingId];

        public int Version => 1;

        public Expression(SettingId settingId, Scale scale, EnharmonicSpelling enharmonicSpelling)
        {
            SettingId = settingId;
            Scale = scale;
            EnharmonicSpelling = enharmonicSpelling;
        }

        /// <summary>
        /// Same setting id, with its own copy of the spelling. Repository is not copied.
        /// </summary>
        public Expression(Expression other) : this(other.SettingId, other.Scale, new EnharmonicSpelling(other.EnharmonicSpelling)) { }

        public bool Equals(Expression other) =>
            other != null && SettingId.Equals(other.SettingId) && Scale == other.Scale && EnharmonicSpelling.Equals(other.EnharmonicSpelling);

        public override bool Equals(object obj) => obj is Expression other && Equals(other);
        public override int GetHashCode() => SettingId.GetHashCode();

        public void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(SettingId);
            writer.Write(Scale);
            writer.WriteSerializable(EnharmonicSpelling);
        }

        public static Expression Deserialize(IStreamReader reader, int version)
        {
            if (version == 1)
                return new Expression(reader.ReadSerializable<SettingId>(), reader.ReadEnum<Scale>(), reader.ReadSerializable<EnharmonicSpelling>());
            throw new UnsupportedVersionException();
        }
    }
}
