/*
 * Models a palette as an account-or-palette entry holding an ordered, reorderable list of bank
 * ids, an editable name and description, and a rotation kept within 0 to 11. Banks resolves the
 * ids through Repository on each enumeration, so it needs the repository set and every id present
 * in it. Serialize writes the version 2 layout, and Deserialize reads versions 1 and 2, setting
 * rotation to 0 for version 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class Palette : AccountOrPalette, IEquatable<Palette>
    {
        public PaletteId PaletteId { get; }
        public ReorderableIdList<BankId> BankIds { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The query is lazy, so each enumeration looks the banks up again and reflects the current
        /// order of BankIds.
        /// </summary>
        public IEnumerable<Bank> Banks => BankIds.Select(id => Repository.Banks[id]);

        /// <summary>
        /// The backing field is written only through the Rotation setter, so it always holds a
        /// bounded value, including values set by the constructor.
        /// </summary>
        int _rotation;
        public int Rotation
        {
            get => _rotation;
            set => _rotation = MathE.Wrap(value, 0, 11);
        }

        public override Id Id => PaletteId;
        public override int Version => 2;

        public Palette(SettingId settingId, APSettingId apSettingId, PaletteId paletteId,
            ReorderableIdList<BankId> bankIds, string name, string description, int rotation) : base(settingId, apSettingId)
        {
            PaletteId = paletteId;
            BankIds = bankIds;
            Name = name;
            Description = description;
            Rotation = rotation;
        }

        /// <summary>
        /// A new ReorderableIdList is built from the source's list, so reordering the copy does not
        /// act on the same list instance as the original.
        /// </summary>
        public Palette(Palette other) : this(other.SettingId, other.APSettingId, other.PaletteId,
            new ReorderableIdList<BankId>(other.BankIds), other.Name, other.Description, other.Rotation){}

        public bool Equals(Palette other)
        {
            if (other == null)
                return false;

            if (this == other)
                return true;

            // Banks are compared in order as resolved Bank objects, which goes through Repository
            // for both palettes.
            return Name == other.Name && Description == other.Description && Rotation == other.Rotation &&
                   base.Equals(other) && Banks.SequenceEqual(other.Banks);
        }

        /// <summary>
        /// The write order matches the version 2 read in Deserialize.
        /// </summary>
        public override void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(SettingId);
            writer.WriteSerializable(APSettingId);
            writer.WriteSerializable(PaletteId);
            writer.WriteSerializable(BankIds);
            writer.Write(Name);
            writer.Write(Description);
            writer.Write(Rotation);
        }

        public static Palette Deserialize(IStreamReader reader, int version)
        {
            switch (version)
            {
                case 2:
                    return new Palette(
                        reader.ReadSerializable<SettingId>(),
                        reader.ReadSerializable<APSettingId>(),
                        reader.ReadSerializable<PaletteId>(),
                        reader.ReadSerializable<ReorderableIdList<BankId>>(),
                        reader.ReadString(), reader.ReadString(), reader.ReadInt());
                // The version 1 layout had no rotation, so rotation starts at 0.
                case 1:
                    return new Palette(
                        reader.ReadSerializable<SettingId>(),
                        reader.ReadSerializable<APSettingId>(),
                        reader.ReadSerializable<PaletteId>(),
                        reader.ReadSerializable<ReorderableIdList<BankId>>(),
                        reader.ReadString(), reader.ReadString(), 0);
            }

            // Any version other than 1 or 2 ends here.
            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((Palette) obj);
        }

        public override int GetHashCode()
        {
            // Only the base hash is used, so changes to the name, description, rotation or bank
            // list do not change it.
            return base.GetHashCode();
        }
    }
}
