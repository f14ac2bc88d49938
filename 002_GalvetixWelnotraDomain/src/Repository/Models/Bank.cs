/*
 * Holds a named bank that belongs to a palette and keeps an ordered list of cymatic ids plus a
 * rotation. Parent and Cymatics turn the stored ids into objects through the inherited Repository.
 * The bank is written to a binary stream, and Deserialize reads both the current layout and the
 * older version 1 layout.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Serialization;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class Bank : SettingEntry, IEquatable<Bank>, ISerializable
    {
        private int _rotation;
        
        public BankId BankId { get; }
        public PaletteId ParentId { get; }
        public IDList<CymaticId> CymaticIds { get; }
        public string Name { get; set; }

        public override Id Id => BankId;
        public Palette Parent => Repository.Palettes[ParentId];

        public int Rotation
        {
            get => _rotation;
            // Every assignment, including the one in the constructor and in deserialization,
            // passes through MathE.Wrap with bounds 0 and 11, so the stored value is whatever Wrap
            // returns for those bounds.
            set => _rotation = MathE.Wrap(value, 0, 11);
        }

        /// <summary>
        /// Evaluated lazily: each enumeration looks the ids up in the repository again, in list
        /// order.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Cymatic> Cymatics => CymaticIds.Select(id => Repository.Cymatics[id]);
        
        /// <summary>
        /// Matches the layout Serialize writes, with Rotation included. Version 1 data lacks
        /// Rotation.
        /// </summary>
        public override int Version => 2;
        
        public Bank(SettingId settingId, BankId bankId, PaletteId parentId, IDList<CymaticId> cymaticIds, String name, int rotation) : base(settingId)
        {
            BankId = bankId;
            ParentId = parentId;
            CymaticIds = cymaticIds;
            Name = name;
            Rotation = rotation;
        }

        /// <summary>
        /// Wraps the ids in a new ReorderableIdList, so the copy has its own list object instead of
        /// sharing the original's.
        /// </summary>
        public Bank(Bank other) : this(other.SettingId, other.BankId, other.ParentId, new ReorderableIdList<CymaticId>(other.CymaticIds),other.Name, other.Rotation)
        {
            
        }
        
        public bool Equals(Bank other)
        {
            if (other == null) return false;
            if (this == other) return true;
                
            // Cymatics are compared as resolved objects in order, so both banks need a repository,
            // and the same cymatics in a different order are not equal.
            return base.Equals(other) && ParentId.Equals(other.ParentId) && Name == other.Name && Rotation == other.Rotation && Cymatics.SequenceEqual(other.Cymatics);
        }

        public override void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(SettingId);
            writer.WriteSerializable(BankId);
            writer.WriteSerializable(ParentId);
            // The field order here must match the version 2 read in Deserialize.
            writer.WriteSerializable(CymaticIds);  
            
            writer.Write(Name);
            writer.Write(Rotation);
        }

        public static Bank Deserialize(IStreamReader reader, int version)
        {
            if (version == 2)
            {
                return new Bank(reader.ReadSerializable<SettingId>(), reader.ReadSerializable<BankId>(), reader.ReadSerializable<PaletteId>(), 
                                reader.ReadSerializable<IDList<CymaticId>>(), 
                                reader.ReadString(), reader.ReadInt());
            }

            // Version 1 streams end after Name, so Rotation starts at 0.
            if (version == 1)
            {
                return new Bank(reader.ReadSerializable<SettingId>(), reader.ReadSerializable<BankId>(), reader.ReadSerializable<PaletteId>(), 
                                reader.ReadSerializable<IDList<CymaticId>>(), 
                                reader.ReadString(), 0);
            }

            throw new UnsupportedVersionException();
        }
        
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (this == obj) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((Bank) obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
