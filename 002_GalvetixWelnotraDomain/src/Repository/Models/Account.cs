/*
 * Holds one account's settings (MIDI mappings, spacing templates and a degree prefix) on top of
 * the SettingId and APSettingId kept by the base, and reads and writes them through the stream
 * serializer. Serialize always writes the version 5 layout, while Deserialize also accepts
 * versions 3 and 4. Those older layouts carry palette ids, snapshot ids and bank templates, which
 * go through the obsolete constructor. Equality compares the base state, the prefix and both lists
 * in order.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models {
	using Abstract;
	using DataStructs;
	using EntryCollection;
	using Galvetix.Welnotra.Utils.Serialization;
	using Ids;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Values;
	using Values.MidiMapping;

	public class Account : AccountOrPalette, IEquatable<Account>, ISerializable {
		public AccountId AccountId { get; }
		[Obsolete("Use snapshots in Repository instead")]
		ReorderableIdList<PaletteId> SnapshotIds { get; }

		[Obsolete("Use snapshots in BankTemplates instead")]
		internal Collection<BankTemplateId, BankTemplate> BankTemplates { get; }
		public List<MidiMapping> MidiMappings { get; }
		public List<Spacing> SpacingTemplates { get; }
		public ChordPrefix DegreePrefix { get; set; }

		public override Id Id => AccountId;

		[Obsolete("Use snapshots in Repository instead")]
		internal IEnumerable<Palette> Snapshots => SnapshotIds.Select(id => Repository.Palettes[id]);

		public override int Version => 5;

		[Obsolete("Obsolete: this is only for deserializing v3")]
		public Account(
			SettingId settingId, APSettingId apSettingId, AccountId accountId,
			ReorderableIdList<PaletteId> paletteIds,
			ReorderableIdList<PaletteId> snapshotIds,
			Collection<BankTemplateId, BankTemplate> bankTemplates,
			List<MidiMapping> midiMappings,
			List<Spacing> spacingTemplates,
			ChordPrefix degreePrefix
		) : base(settingId, apSettingId) {
			AccountId = accountId;
			SnapshotIds = snapshotIds;
			BankTemplates = bankTemplates;
			MidiMappings = midiMappings;
			SpacingTemplates = spacingTemplates;
			DegreePrefix = degreePrefix;
		}

		public Account(SettingId settingId, APSettingId apSettingId, AccountId accountId,
			List<MidiMapping> midiMappings,
			List<Spacing> spacingTemplates,
			ChordPrefix degreePrefix
		) : base(settingId, apSettingId) {
			AccountId = accountId;
			MidiMappings = midiMappings;
			SpacingTemplates = spacingTemplates;
			DegreePrefix = degreePrefix;
		}

		/// <summary>
		/// Each MidiMapping and Spacing is rebuilt through its copy constructor, so editing the
		/// copy's lists or their elements leaves the source untouched.
		/// </summary>
		public Account(Account other) : this(
			other.SettingId, other.APSettingId, other.AccountId,
			other.MidiMappings.Select(m => new MidiMapping(m)).ToList(),
			other.SpacingTemplates.Select(s => new Spacing(s)).ToList(),
			other.DegreePrefix) { }


		public bool Equals(Account other) {
			if (other == null)
				return false;
			if (this == other)
				return true;
			// SequenceEqual compares elements pairwise in order, so two accounts holding the same
			// mappings in a different order are unequal.
			return base.Equals(other)
				&& DegreePrefix == other.DegreePrefix
				&& MidiMappings.SequenceEqual(other.MidiMappings)
				&& SpacingTemplates.SequenceEqual(other.SpacingTemplates);
		}

		/// <summary>
		/// The write order must match the version 5 branch of Deserialize field for field, or the
		/// stream is read out of alignment.
		/// </summary>
		public override void Serialize(IStreamWriter writer) {
			writer.WriteSerializable(SettingId);
			writer.WriteSerializable(APSettingId);
			writer.WriteSerializable(AccountId);
			writer.WriteListSerializable(MidiMappings);
			writer.WriteListSerializable(SpacingTemplates);
			writer.Write(DegreePrefix);
		}

		public static new Account Deserialize(IStreamReader reader, int version) {
			if (version == 5)
				return new Account(reader.ReadSerializable<SettingId>(), reader.ReadSerializable<APSettingId>(),
					reader.ReadSerializable<AccountId>(), reader.ReadListSerializable<MidiMapping>(),
					reader.ReadListSerializable<Spacing>(), reader.ReadEnum<ChordPrefix>());

			// The version 4 layout is the version 3 layout plus a trailing shared-item collection.
			if (version == 4) {
				var result = new Account(
					reader.ReadSerializable<SettingId>(),
					reader.ReadSerializable<APSettingId>(),
					reader.ReadSerializable<AccountId>(),
					reader.ReadSerializable<ReorderableIdList<PaletteId>>(),
					reader.ReadSerializable<ReorderableIdList<PaletteId>>(),
					reader.ReadSerializable<Collection<BankTemplateId, BankTemplate>>(),
					reader.ReadListSerializable<MidiMapping>(),
					reader.ReadListSerializable<Spacing>(),
					reader.ReadEnum<ChordPrefix>());
				// The shared-item collection is read only to move the reader past it; its contents
				// are dropped.
				reader.ReadSerializable<Collection<SharedItemId, SharedItem>>();
				return result;
			}

			if (version == 3)
				return new Account(reader.ReadSerializable<SettingId>(), reader.ReadSerializable<APSettingId>(),
					reader.ReadSerializable<AccountId>(), reader.ReadSerializable<ReorderableIdList<PaletteId>>(),
					reader.ReadSerializable<ReorderableIdList<PaletteId>>(),
					reader.ReadSerializable<Collection<BankTemplateId, BankTemplate>>(),
					reader.ReadListSerializable<MidiMapping>(),
					reader.ReadListSerializable<Spacing>(), reader.ReadEnum<ChordPrefix>());
			// Any version other than 3, 4 or 5 is rejected.
			throw new UnsupportedVersionException();
		}

		public override bool Equals(object obj) {
			if (obj == null)
				return false;
			if (this == obj)
				return true;
			// The exact runtime type is compared, so an instance of a derived type never equals a
			// plain Account.
			if (obj.GetType() != GetType())
				return false;
			return Equals((Account)obj);
		}

		public override int GetHashCode() {
			// Only the base hash is used, so accounts that differ only in mappings, spacings or
			// prefix share a hash code.
			return base.GetHashCode();
		}
	}
}
