/*
 * Models a shareable, versioned template for a bank, holding an id, an optional remote id, default
 * and free flags, an editable name and description, and a set of scales. An instance comes from
 * the public constructor, from the copy constructor or Clone, or from a live Bank through
 * FromBank. Serialize always writes the version 4 layout, and Deserialize reads versions 1 to 4 by
 * mapping each older layout onto the current constructor. Equals compares every stored field,
 * while GetHashCode uses only the id.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class BankTemplate : IShareableEntry, IEquatable<BankTemplate>
    {
        public BankTemplateId BankTemplateId { get; }

        public bool Default { get; }
        public bool Free { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public BankScales Scales { get; }

        /// <summary>
        /// Count always reports 12 and is not taken from Scales.
        /// </summary>
        public int Count => 12;
        public Id Id => BankTemplateId;
        /// <summary>
        /// Version must match the newest case in Deserialize, because Serialize writes only that
        /// layout.
        /// </summary>
        public int Version => 4;
        public string RemoteId { get; set; }
        public ShareableId ShareableId => BankTemplateId;

        /// <summary>
        /// Version 2 and 3 reads use this constructor, so the Vibe value is taken from the stream
        /// in its place and then discarded.
        /// </summary>
        [Obsolete("Vibe removed, this is only for deserialization.")]
        BankTemplate(BankTemplateId bankTemplateId, string remoteId, Vibe a, bool @default, bool free, string name,
            string description,
            BankScales scales) : this(bankTemplateId, remoteId, @default, free, name, description, scales)
        { }
        
        public BankTemplate(BankTemplateId bankTemplateId, string remoteId, bool @default, bool free, string name, string description,
            BankScales scales)
        {
            BankTemplateId = bankTemplateId;
            RemoteId = remoteId;
            Default = @default;
            Name = name;
            Description = description;
            Scales = scales;
            Free = free;
        }

        /// <summary>
        /// A new BankScales is built from the source's Scales.Scales, so the copy does not hold the
        /// same BankScales instance as the original.
        /// </summary>
        public BankTemplate(BankTemplate other) :
            this(other.BankTemplateId, other.RemoteId, other.Default, other.Free, other.Name, other.Description, new BankScales(other.Scales.Scales)) { }

        public bool Equals(BankTemplate other)
        {
            if (other == null)
                return false;

            // BankTemplate declares no == operator, so this is a reference check that skips the
            // field comparison when both are the same object.
            if (this == other)
                return true;

            // All seven stored fields take part, including RemoteId, and the strings are compared
            // by value.
            return BankTemplateId.Equals(other.BankTemplateId) && Default == other.Default && Free == other.Free &&
                   Name == other.Name && Description == other.Description && Scales.Equals(other.Scales) && RemoteId == other.RemoteId;
        }

        public IShareableEntry Clone()
        {
            return new BankTemplate(this);
        }

        /// <summary>
        /// The write order here is the exact read order of case 4 in Deserialize; changing one
        /// without the other corrupts round trips.
        /// </summary>
        public void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(BankTemplateId);
            writer.Write(RemoteId);
            writer.Write(Default);
            writer.Write(Free);
            writer.Write(Name);
            writer.Write(Description);
            writer.WriteSerializable(Scales);
        }

        public static BankTemplate Deserialize(IStreamReader reader, int version)
        {
            switch (version)
            {
                // C# evaluates arguments left to right, so the reader calls run in the listed
                // order and follow the stream layout.
                case 4:
                    return new BankTemplate(reader.ReadSerializable<BankTemplateId>(), reader.ReadString(),
                        reader.ReadBool(), reader.ReadBool(), reader.ReadString(), reader.ReadString(),
                        reader.ReadSerializable<BankScales>());
                // The version 3 layout has a Vibe enum between the remote id and the default flag,
                // and the obsolete constructor drops it.
                case 3:
                    return new BankTemplate(reader.ReadSerializable<BankTemplateId>(), reader.ReadString(),
                        reader.ReadEnum<Vibe>(), reader.ReadBool(), reader.ReadBool(),
                        reader.ReadString(), reader.ReadString(),
                        reader.ReadSerializable<BankScales>());
                // Version 2 has the same layout as 3 but no description, so the description
                // becomes an empty string.
                case 2:
                    return new BankTemplate(reader.ReadSerializable<BankTemplateId>(), reader.ReadString(),
                        reader.ReadEnum<Vibe>(), reader.ReadBool(), reader.ReadBool(),
                        reader.ReadString(), string.Empty,
                        reader.ReadSerializable<BankScales>());
                // Version 1 stored no remote id, Vibe or description, so RemoteId is null and the
                // description is empty.
                case 1:
                    return new BankTemplate(reader.ReadSerializable<BankTemplateId>(), null,
                        reader.ReadBool(), reader.ReadBool(),
                        reader.ReadString(), string.Empty,
                        reader.ReadSerializable<BankScales>());
            }

            // Any version outside 1 to 4, such as 0 or 5, ends here.
            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            // An exact runtime type match is required, so an object of a derived type never equals
            // a plain BankTemplate.
            if (obj.GetType() != GetType())
                return false;

            return Equals((BankTemplate) obj);
        }

        /// <summary>
        /// This gives the template a fresh random id, no remote id, false default and free flags,
        /// the bank's name and an empty description. It takes the scale from the first expression
        /// of each cymatic, in bank order, and not from the active one.
        /// </summary>
        public static BankTemplate FromBank(Bank bank)
        {
            return new BankTemplate(
                (BankTemplateId) Guid.NewGuid(),
                null,
                false,
                false,
                bank.Name,
                string.Empty,
                new BankScales(bank.Cymatics.Select(c => c.Expressions[0].Scale)));
        }

        /// <summary>
        /// Name and Description are settable, so hashing only the id keeps the hash stable while
        /// they change.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
