/*
 * Bundles a palette, an APSetting and three keyed collections (banks, cymatics, settings) into one
 * shareable entry with an owned flag and an optional remote id. Name and Description are not
 * stored here; they are read and written through the palette. The copy constructor builds a deep
 * copy and marks it as owned, and Clone uses it. Serialize writes the version 4 layout.
 * Deserialize also reads three older layouts that carried a Vibe value, and the two oldest also
 * lack the owned flag.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.EntryCollection;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class Snapshot : IShareableEntry, IEquatable<Snapshot>
    {
        public SnapshotId SnapshotId { get; }
        public Palette Palette { get; }
        public APSetting APSetting { get; }
        public Collection<BankId, Bank> Banks { get; }
        public Collection<CymaticId, Cymatic> Cymatics { get; }
        public Collection<SettingId, Setting> Settings { get; }
        public bool Owned { get; }

        public ShareableId ShareableId => SnapshotId;

        /// <summary>
        /// Setting the name mutates the Palette object itself, so every holder of the same palette
        /// reference sees the change.
        /// </summary>
        public string Name
        {
            get => Palette.Name;
            set => Palette.Name = value;
        }

        public string Description
        {
            get => Palette.Description;
            set => Palette.Description = value;
        }

        /// <summary>
        /// Deserialize has branches for versions 1 to 4, so this value must match the layout
        /// Serialize currently writes.
        /// </summary>
        public int Version => 4;
        public Id Id => SnapshotId;
        public string RemoteId { get; set; }

        /// <summary>
        /// Used by the version 1 to 3 branches of Deserialize, which still read a Vibe; the value
        /// is dropped here.
        /// </summary>
        [Obsolete("Vibe removed, this is only for deserialization.")]
        private Snapshot(SnapshotId snapshotId, bool owned, string remoteId, Vibe vibe, Palette palette,
            APSetting apSetting,
            Collection<BankId, Bank> banks, Collection<CymaticId, Cymatic> cymatics,
            Collection<SettingId, Setting> settings) : this(snapshotId, owned, remoteId, palette, apSetting, banks,
            cymatics, settings)
        {
        }

        /// <summary>
        /// Stores every argument as given without checks; the collections and palette are shared
        /// with the caller, not copied.
        /// </summary>
        public Snapshot(SnapshotId snapshotId, bool owned, string remoteId,
            Palette palette, APSetting apSetting, Collection<BankId, Bank> banks, Collection<CymaticId, Cymatic> cymatics, Collection<SettingId, Setting> settings)
        {
            SnapshotId = snapshotId;
            Owned = owned;
            RemoteId = remoteId;
            Palette = palette;
            APSetting = apSetting;
            Banks = banks;
            Cymatics = cymatics;
            Settings = settings;
        }

        /// <summary>
        /// Copies the id and remote id but forces Owned to true, so cloning a snapshot that was not
        /// owned yields one that is. The palette, the APSetting and each bank, cymatic and setting
        /// are copied through their own copy constructors, and the APSetting copy keeps its id.
        /// </summary>
        public Snapshot(Snapshot other) : this(other.SnapshotId, true, other.RemoteId, new Palette(other.Palette),
            new APSetting(other.APSetting), new Collection<BankId, Bank>(other.Banks.Select(b => new Bank(b))),
            new Collection<CymaticId, Cymatic>(other.Cymatics.Select(c => new Cymatic(c))),
            new Collection<SettingId, Setting>(other.Settings.Select(s => new Setting(s))))
        {
        }

        /// <summary>
        /// Only the snapshot id and the palette's name and description are compared; differences in
        /// the APSetting, the collections, Owned or RemoteId do not make two snapshots unequal.
        /// </summary>
        public bool Equals(Snapshot other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return SnapshotId.Equals(other.SnapshotId)
                   && Palette.Name == other.Palette.Name
                   && Palette.Description == other.Palette.Description;
        }

        public IShareableEntry Clone()
        {
            return new Snapshot(this);
        }

        /// <summary>
        /// These writes form the version 4 layout that the first branch of Deserialize reads back
        /// field for field.
        /// </summary>
        public void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(SnapshotId);
            writer.Write(Owned);
            writer.Write(RemoteId);
            writer.WriteSerializable(Palette);
            writer.WriteSerializable(APSetting);
            writer.WriteSerializable(Banks);
            writer.WriteSerializable(Cymatics);
            writer.WriteSerializable(Settings);
        }

        /// <summary>
        /// Each branch reads its arguments left to right, in the order that version wrote them.
        /// </summary>
        public static Snapshot Deserialize(IStreamReader reader, int version)
        {
            if (version == 4)
            {
                return new Snapshot(
                    reader.ReadSerializable<SnapshotId>(),
                    reader.ReadBool(),
                    reader.ReadString(),
                    reader.ReadSerializable<Palette>(),
                    reader.ReadSerializable<APSetting>(),
                    reader.ReadSerializable<Collection<BankId, Bank>>(),
                    reader.ReadSerializable<Collection<CymaticId, Cymatic>>(),
                    reader.ReadSerializable<Collection<SettingId, Setting>>()
                );
            }

            // Version 3 stored a Vibe enum between the remote id and the palette; it is read to
            // advance the stream and then discarded by the obsolete constructor.
            if (version == 3)
            {
                return new Snapshot(
                    reader.ReadSerializable<SnapshotId>(),
                    reader.ReadBool(),
                    reader.ReadString(),
                    reader.ReadEnum<Vibe>(),
                    reader.ReadSerializable<Palette>(),
                    reader.ReadSerializable<APSetting>(),
                    reader.ReadSerializable<Collection<BankId, Bank>>(),
                    reader.ReadSerializable<Collection<CymaticId, Cymatic>>(),
                    reader.ReadSerializable<Collection<SettingId, Setting>>()
                );
            }

            // Version 2 had no owned flag, so every snapshot loaded from it is treated as owned.
            if (version == 2)
            {
                return new Snapshot(
                    reader.ReadSerializable<SnapshotId>(),
                    true,
                    reader.ReadString(),
                    reader.ReadEnum<Vibe>(),
                    reader.ReadSerializable<Palette>(),
                    reader.ReadSerializable<APSetting>(),
                    reader.ReadSerializable<Collection<BankId, Bank>>(),
                    reader.ReadSerializable<Collection<CymaticId, Cymatic>>(),
                    reader.ReadSerializable<Collection<SettingId, Setting>>()
                );
            }

            // Version 1 stored the banks as a plain list, which is wrapped into a keyed collection
            // here; cymatics and settings were already stored as collections.
            if (version == 1)
            {
                return new Snapshot(
                    reader.ReadSerializable<SnapshotId>(),
                    true,
                    reader.ReadString(),
                    reader.ReadEnum<Vibe>(),
                    reader.ReadSerializable<Palette>(),
                    reader.ReadSerializable<APSetting>(),
                    new Collection<BankId, Bank>(reader.ReadListSerializable<Bank>()),
                    reader.ReadSerializable<Collection<CymaticId, Cymatic>>(),
                    reader.ReadSerializable<Collection<SettingId, Setting>>()
                );
            }

            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Snapshot) obj);
        }

        /// <summary>
        /// Hashes only the snapshot id, which Equals always compares, so equal snapshots produce
        /// equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return SnapshotId.GetHashCode();
        }
    }
}
