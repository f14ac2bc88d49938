/*
 * Holds one user's whole data model: an account plus id-keyed collections of palettes, banks,
 * cymatics, settings, AP settings, themes, snapshots, bank templates and songs. Entries refer to
 * one another by id, and each is stored both in its flat collection and in its parent's id list.
 * The Build and Clone methods therefore always add to both places, and the Remove methods cascade
 * downward, deleting child cymatics and settings before the parent. Serialize writes the fields in
 * a fixed order that Deserialize reads back for each stored version. Transformer then patches a
 * repository read from an older version, and Clone makes a deep copy through the copy constructor.
 */
using Galvetix.Welnotra.Domain.Repository.Defaults;
using Galvetix.Welnotra.Domain.Repository.EntryCollection;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.Enumerable;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class Repository : IRepository, ISerializable, IEquatable<Repository>
    {
        public Models.Ids.PaletteId ActivePaletteId { get; set; }
        public Models.Ids.SongId ActiveSongId { get; set; }
        public bool Sustain { get; set; }

        public Models.Account Account { get; }
        public Collection<Models.Ids.PaletteId, Palette> Palettes { get; }
        public Collection<Models.Ids.BankId, Bank> Banks { get; }
        public Collection<Models.Ids.CymaticId, Cymatic> Cymatics { get; }
        public Collection<Models.Ids.SettingId, Setting> Settings { get; }
        public Collection<Models.Ids.APSettingId, APSetting> APSettings { get; }
        public Collection<Models.Ids.ThemeId, Theme> Themes { get; }
        public Collection<Models.Ids.SnapshotId, Snapshot> Snapshots { get; }
        public Collection<Models.Ids.BankTemplateId, BankTemplate> BankTemplates { get; }
        public Collection<Models.Ids.SongId, Song> Songs { get; }
        public AvailableForLayer AvailableFor { get; }

        public DateTime? LastSynced { get; set; }

        public Models.Palette ActivePalette => Palettes[ActivePaletteId];
        public Models.Song ActiveSong => Songs[ActiveSongId];
        /// <summary>
        /// Current format number; Deserialize reads the same layout for 6 and 7.
        /// </summary>
        public int Version => 7;

        /// <summary>
        /// Takes ownership of the given collections without copying them, then points the
        /// Repository back-reference of the account and of every palette, bank, cymatic, setting
        /// and AP setting at this instance. Themes, snapshots, bank templates and songs are stored
        /// as given and get no back-reference here.
        /// </summary>
        public Repository(
            PaletteId activePaletteId,
            bool sustain,
            Account account,
            Collection<PaletteId, Palette> palettes,
            Collection<BankId, Bank> banks,
            Collection<CymaticId, Cymatic> cymatics,
            Collection<SettingId, Setting> settings,
            Collection<APSettingId, APSetting> apSettings,
            Collection<ThemeId, Theme> themes,
            AvailableForLayer availableFor,
            DateTime? lastSynced,
            Collection<SnapshotId, Models.Snapshot> snapshots,
            Collection<BankTemplateId, Models.BankTemplate> bankTemplates,
            Collection<SongId, Models.Song> songs,
            SongId activeSongId
        )
        {
            ActivePaletteId = activePaletteId;
            Sustain = sustain;

            Account = account;
            Palettes = palettes;
            Banks = banks;
            Cymatics = cymatics;
            Settings = settings;
            APSettings = apSettings;
            Themes = themes;
            AvailableFor = availableFor;
            LastSynced = lastSynced;
            Snapshots = snapshots;
            BankTemplates = bankTemplates;
            Songs = songs;
            ActiveSongId = activeSongId;

            Account.Repository = this;
            foreach (var palette in Palettes.Values) palette.Repository = this;
            foreach (var bank in Banks.Values) bank.Repository = this;
            foreach (var cymatic in Cymatics.Values) cymatic.Repository = this;
            foreach (var setting in Settings.Values) setting.Repository = this;
            foreach (var aPSetting in APSettings.Values) aPSetting.Repository = this;
        }

        /// <summary>
        /// Builds a fresh default repository. The order of steps matters: Settings and APSettings
        /// must exist before BuildAccount adds to them, and Themes must be filled first because
        /// BuildAccount takes the first theme id. No palette exists yet, so ActivePaletteId starts
        /// null and the static factories choose one.
        /// </summary>
        Repository()
        {
            LastSynced = null;
            Sustain = true;

            Palettes = new Collection<PaletteId, Models.Palette>();
            Banks = new Collection<BankId, Models.Bank>();
            Cymatics = new Collection<CymaticId, Models.Cymatic>();
            Settings = new Collection<SettingId, Models.Setting>();
            APSettings = new Collection<APSettingId, Models.APSetting>();
            Snapshots = new Collection<SnapshotId, Models.Snapshot>(new[] { DefaultSnapshots.Default1, DefaultSnapshots.Default2, DefaultSnapshots.Default3 });
            BankTemplates = new Collection<BankTemplateId, Models.BankTemplate>();
            Songs = new Collection<SongId, Models.Song>(new[] { Models.Song.Default() });
            // Songs holds exactly the one default song at this point, so that song becomes active.
            ActiveSongId = Songs.Values.First().SongId;
            Themes = DefaultThemes.Generate();
            Account = BuildAccount();
            BankTemplates.AddRange(DefaultBanks.Generate());

            AvailableFor = AvailableForLayer.Default();
            ActivePaletteId = null;
        }

        /// <summary>
        /// Deep copy: each collection is rebuilt from per-item copy constructors, and AP settings
        /// are copied with their existing ParentId. Ids and LastSynced are passed through
        /// unchanged. The main constructor then repoints the back-references of the copies at the
        /// new repository rather than at other.
        /// </summary>
        public Repository(Repository other) : this(
            other.ActivePaletteId,
            other.Sustain,
            new Account(other.Account),
            new Collection<PaletteId, Palette>(other.Palettes.Select(p => new Palette(p))),
            new Collection<BankId, Bank>(other.Banks.Select(b => new Bank(b))),
            new Collection<CymaticId, Cymatic>(other.Cymatics.Select(c => new Cymatic(c))),
            new Collection<SettingId, Setting>(other.Settings.Select(s => new Setting(s))),
            new Collection<APSettingId, APSetting>(other.APSettings.Select(a => new APSetting(a, a.ParentId))),
            new Collection<ThemeId, Theme>(other.Themes.Select(t => new Theme(t))),
            new AvailableForLayer(other.AvailableFor),
            other.LastSynced,
            new Collection<SnapshotId, Models.Snapshot>(other.Snapshots.Select(s => new Models.Snapshot(s))),
            new Collection<BankTemplateId, Models.BankTemplate>(other.BankTemplates.Select(t => new Models.BankTemplate(t))),
            new Collection<SongId, Models.Song>(other.Songs.Select(s => new Models.Song(s))),
            other.ActiveSongId
        )
        {
        }

        /// <summary>
        /// Compares the active ids, Sustain, LastSynced, AvailableFor and the account, palette,
        /// theme, snapshot, template and song collections. Banks, Cymatics, Settings and APSettings
        /// are not part of the comparison.
        /// </summary>
        public bool Equals(Repository other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            return ActivePaletteId.Equals(other.ActivePaletteId)
                && Sustain == other.Sustain
                && Themes.Equals(other.Themes)
                && LastSynced == other.LastSynced
                && AvailableFor.Equals(other.AvailableFor)
                && Snapshots.Equals(other.Snapshots)
                && BankTemplates.Equals(other.BankTemplates)
                && Account.Equals(other.Account)
                && Palettes.Equals(other.Palettes)
                && Songs.Equals(other.Songs)
                && ActiveSongId.Equals(other.ActiveSongId);
        }

        /// <summary>
        /// Field order here must match the read order in Deserialize for version 7. AvailableFor is
        /// not written; Deserialize always rebuilds it with AvailableForLayer.Default().
        /// </summary>
        public void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(ActivePaletteId);
            writer.Write(Sustain);
            writer.WriteSerializable(Account);
            writer.WriteSerializable(Palettes);
            writer.WriteSerializable(Banks);
            writer.WriteSerializable(Cymatics);
            writer.WriteSerializable(Settings);
            writer.WriteSerializable(APSettings);
            writer.WriteSerializable(Themes);
            writer.Write(LastSynced);
            writer.WriteSerializable(Snapshots);
            writer.WriteSerializable(BankTemplates);
            writer.WriteSerializable(Songs);
            writer.WriteSerializable(ActiveSongId);
        }

        public IRepository Clone() => new Repository(this);

        /// <summary>
        /// Clones the first two default snapshots into full palettes, including their settings, and
        /// makes the first one active. The third default snapshot stays only in Snapshots.
        /// </summary>
        public static Repository DefaultWithSnapshots()
        {
            var r = new Repository();

            r.ActivePaletteId = r.BuildPaletteFromSnapshot(DefaultSnapshots.Default1, true).PaletteId;
            r.BuildPaletteFromSnapshot(DefaultSnapshots.Default2, true);

            return r;
        }

        /// <summary>
        /// Creates an empty active palette named "Default Banks". It then adds one bank, with that
        /// template's scales, for every bank template whose Free flag is set. These templates were
        /// loaded by the private constructor.
        /// </summary>
        public static Repository DefaultWithFreeBanks()
        {
            var r = new Repository();

            r.ActivePaletteId = r.BuildPalette("Default Banks").PaletteId;

            foreach (var template in r.BankTemplates)
            {
                if (template.Free)
                {
                    r.BuildBankFromTemplate(r.ActivePalette, template);
                }
            }

            return r;
        }

        /// <summary>
        /// Patches a repository deserialized from the given older version. Each call applies only
        /// the branch for that one version, and versions 4 and 7 match none of them. The first if
        /// is separate from the else-if chain that follows, but only one branch can match a given
        /// version.
        /// </summary>
        public static void Transformer(ISerializable data, int version)
        {
            var repo = (Repository)data;

            if (version == 1)
            {
                // Version 1 kept snapshots as palettes on the account. Each one becomes an owned
                // Snapshot, and then its live palette is removed along with its banks and
                // settings.
                foreach (var palette in repo.Account.Snapshots)
                {
                    repo.BuildSnapshot(palette, true);
                    repo.RemovePalette(palette.PaletteId);
                }

                repo.BankTemplates.AddRange(repo.Account.BankTemplates);
            }
            if (version == 2)
            {
                // Removing inside the loop would change Snapshots while the query over it is still
                // being enumerated, so ToList takes the ids first.
                var snapshots = repo.Snapshots.Values.Where(s => s.Owned == false);

                foreach (var snapshot in snapshots.ToList()) repo.Snapshots.Remove(snapshot.SnapshotId);

                foreach (var cymatic in repo.Cymatics)
                {
                    foreach (var exp in cymatic.Expressions)
                    {
                        // Every expression setting is switched to follow its parent.
                        exp.Setting.ExpressionData.Follow = true;
                    }
                }
            }
            else if (version == 3)
            {
                foreach (var apSetting in repo.APSettings)
                {
                    // The account's own AP setting is the root and is skipped. Every other AP
                    // setting is re-parented to it and given the back-reference.
                    if (!apSetting.APSettingId.Equals(repo.Account.APSettingId))
                    {
                        apSetting.ParentId = repo.Account.APSettingId;
                        apSetting.Repository = repo;
                    }
                }
            }
            else if (version == 5)
            {
                // Deserialize passes a null ActiveSongId for version 5. This guarantees at least
                // one song and makes the first song active.
                if (repo.Songs.Count == 0) repo.Songs.Add(Models.Song.Default());
                repo.ActiveSongId = repo.Songs.Values.First().SongId;
            }
            else if (version == 6)
            {
                repo.Account.MidiMappings.AddRange(DefaultMappings.Generate());
                repo.Snapshots.Add(DefaultSnapshots.Default1);
                repo.Snapshots.Add(DefaultSnapshots.Default2);
                repo.Snapshots.Add(DefaultSnapshots.Default3);
            }
        }

        public Bank BuildBankFromTemplate(Palette parent, BankTemplate template)
        {
            // BuildBank has already created 12 aeolian cymatics. Their scales are overwritten in
            // order from the template, so template.Scales needs at least 12 entries.
            var bank = BuildBank(parent, template.Name);
            var cymatics = bank.Cymatics.ToArray();
            for (int i = 0; i < 12; i++)
            {
                cymatics[i].Scale = template.Scales[i];
            }
            return bank;
        }

        /// <summary>
        /// The expression's setting is a new child of the bank's setting, and it starts with the
        /// default enharmonic spelling.
        /// </summary>
        public Expression BuildExpression(Bank bank, Domain.DataStructs.Scale scale)
        {
            return new Expression(
                BuildSetting(bank.SettingId).SettingId,
                scale,
                EnharmonicSpelling.Default()
            )
            { Repository = this };
        }

        /// <summary>
        /// The palette's setting is parented to the account setting, and its AP setting to the
        /// account AP setting with the first theme. Themes must therefore not be empty. The palette
        /// starts with no banks, an empty description and rotation 0.
        /// </summary>
        public Palette BuildPalette(string name)
        {
            var setting = BuildSetting(Account.SettingId);
            var apSetting = BuildAPSetting(Account.APSettingId, Themes.Ids.First());

            var palette = new Palette(
                setting.SettingId,
                apSetting.APSettingId,
                (PaletteId)Guid.NewGuid(),
                new ReorderableIdList<BankId>(),
                name,
                "",
                0
            )
            { Repository = this };

            Palettes.Add(palette);

            return palette;
        }

        /// <summary>
        /// With includeSettings, the snapshot's palette, settings, banks and cymatics are copied
        /// under new ids. Without it, a palette with default settings is built, and only bank names
        /// and cymatic scales are taken from the snapshot.
        /// </summary>
        public Palette BuildPaletteFromSnapshot(Snapshot snapshot, bool includeSettings)
        {
            if (includeSettings)
            {
                return ClonePalette(snapshot.Palette, snapshot.APSetting, snapshot.Settings, snapshot.Banks, snapshot.Cymatics);
            }
            else
            {
                var palette = BuildPalette(snapshot.Palette.Name);

                foreach (var b in snapshot.Banks)
                {
                    // Each new bank has the 12 cymatics from BuildBank. Scales are copied by
                    // position in the snapshot bank's CymaticIds order, so index 0 of the new bank
                    // gets the scale of the first listed snapshot cymatic. That snapshot bank
                    // needs at least as many cymatics as the new one.
                    var cs = BuildBank(palette, b.Name).Cymatics.ToArray();
                    var scales = b.CymaticIds.Select(id => snapshot.Cymatics[id]).ToArray();
                    for (int i = 0; i < cs.Length; i++)
                    {
                        cs[i].Scale = scales[i].Scale;
                    }
                }

                return palette;
            }
        }

        /// <summary>
        /// Copies a live palette into a detached Snapshot and adds it to Snapshots. ClonePalette
        /// later looks these copies up by the ids that the palette, banks and expressions refer to,
        /// so all of them are gathered here.
        /// </summary>
        public Snapshot BuildSnapshot(Palette snapshotPalette, bool owned)
        {
            var banks = new Collection<BankId, Models.Bank>(snapshotPalette.Banks.Select(b => new Models.Bank(b)));
            var cymatics = new Collection<CymaticId, Models.Cymatic>(snapshotPalette.Banks.SelectMany(b => b.Cymatics.Select(c => new Models.Cymatic(c))));

            // The settings collection holds the palette's setting first, then each bank's setting,
            // then the setting of every expression of every cymatic in those banks.
            var settings = new Collection<SettingId, Models.Setting>(
                new Models.Setting[] { new Models.Setting(snapshotPalette.Setting) }
                .Concat(snapshotPalette.Banks.Select(b => new Models.Setting(b.Setting)))
                .Concat(snapshotPalette.Banks.SelectMany(b => b.Cymatics).SelectMany(c => c.Expressions.Select(e => new Models.Setting(e.Setting))))
            );

            var snapshot = new Models.Snapshot(
                (SnapshotId)Guid.NewGuid(),
                owned,
                null,
                new Models.Palette(snapshotPalette),
                new Models.APSetting(snapshotPalette.APSetting, Account.APSettingId),
                banks,
                cymatics,
                settings
            );

            Snapshots.Add(snapshot);

            return snapshot;
        }

        /// <summary>
        /// Reads fields in the order Serialize writes them; older versions simply lack trailing
        /// fields. Version 5 has no active song id, versions 2 to 4 have no songs, and version 1
        /// also has no snapshots or bank templates. Missing collections are filled with new empty
        /// ones or a single default song. Any other version number throws
        /// UnsupportedVersionException.
        /// </summary>
        public static Repository Deserialize(IStreamReader reader, int version)
        {
            if (version == 6 || version == 7)
            {
                return new Repository(
                    reader.ReadSerializable<PaletteId>(),
                    reader.ReadBool(),
                    reader.ReadSerializable<Account>(),
                    reader.ReadSerializable<Collection<PaletteId, Palette>>(),
                    reader.ReadSerializable<Collection<BankId, Bank>>(),
                    reader.ReadSerializable<Collection<CymaticId, Cymatic>>(),
                    reader.ReadSerializable<Collection<SettingId, Setting>>(),
                    reader.ReadSerializable<Collection<APSettingId, APSetting>>(),
                    reader.ReadSerializable<Collection<ThemeId, Theme>>(),
                    AvailableForLayer.Default(),
                    reader.ReadDateTime(),
                    reader.ReadSerializable<Collection<SnapshotId, Models.Snapshot>>(),
                    reader.ReadSerializable<Collection<BankTemplateId, Models.BankTemplate>>(),
                    reader.ReadSerializable<Collection<SongId, Models.Song>>(),
                    reader.ReadSerializable<SongId>()
                );
            }
            else if (version == 5)
            {
                return new Repository(
                    reader.ReadSerializable<PaletteId>(),
                    reader.ReadBool(),
                    reader.ReadSerializable<Account>(),
                    reader.ReadSerializable<Collection<PaletteId, Palette>>(),
                    reader.ReadSerializable<Collection<BankId, Bank>>(),
                    reader.ReadSerializable<Collection<CymaticId, Cymatic>>(),
                    reader.ReadSerializable<Collection<SettingId, Setting>>(),
                    reader.ReadSerializable<Collection<APSettingId, APSetting>>(),
                    reader.ReadSerializable<Collection<ThemeId, Theme>>(),
                    AvailableForLayer.Default(),
                    reader.ReadDateTime(),
                    reader.ReadSerializable<Collection<SnapshotId, Models.Snapshot>>(),
                    reader.ReadSerializable<Collection<BankTemplateId, Models.BankTemplate>>(),
                    reader.ReadSerializable<Collection<SongId, Models.Song>>(),
                    null
                );
            }
            else
            {
                // Versions 1 to 4 get one new default song, which is also made active.
                var song = Models.Song.Default();
                var songs = new Collection<SongId, Models.Song>(new[] { song });

                if (version == 2 || version == 3 || version == 4)
                {
                    return new Repository(
                        reader.ReadSerializable<PaletteId>(),
                        reader.ReadBool(),
                        reader.ReadSerializable<Account>(),
                        reader.ReadSerializable<Collection<PaletteId, Palette>>(),
                        reader.ReadSerializable<Collection<BankId, Bank>>(),
                        reader.ReadSerializable<Collection<CymaticId, Cymatic>>(),
                        reader.ReadSerializable<Collection<SettingId, Setting>>(),
                        reader.ReadSerializable<Collection<APSettingId, APSetting>>(),
                        reader.ReadSerializable<Collection<ThemeId, Theme>>(),
                        AvailableForLayer.Default(),
                        reader.ReadDateTime(),
                        reader.ReadSerializable<Collection<SnapshotId, Models.Snapshot>>(),
                        reader.ReadSerializable<Collection<BankTemplateId, Models.BankTemplate>>(),
                        songs,
                        song.SongId
                    );
                }
                else if (version == 1)
                {
                    return new Repository(
                        reader.ReadSerializable<PaletteId>(),
                        reader.ReadBool(),
                        reader.ReadSerializable<Account>(),
                        reader.ReadSerializable<Collection<PaletteId, Palette>>(),
                        reader.ReadSerializable<Collection<BankId, Bank>>(),
                        reader.ReadSerializable<Collection<CymaticId, Cymatic>>(),
                        reader.ReadSerializable<Collection<SettingId, Setting>>(),
                        reader.ReadSerializable<Collection<APSettingId, APSetting>>(),
                        reader.ReadSerializable<Collection<ThemeId, Theme>>(),
                        AvailableForLayer.Default(),
                        reader.ReadDateTime(),
                        new Collection<SnapshotId, Models.Snapshot>(),
                        new Collection<BankTemplateId, Models.BankTemplate>(),
                        songs,
                        song.SongId
                    );
                }
            }

            throw new UnsupportedVersionException();
        }

        /// <summary>
        /// Objects of another runtime type, including subclasses, are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;

            return Equals((Repository)obj);
        }

        /// <summary>
        /// Dispatches on the runtime type of the id and looks in the matching collection. The
        /// result is null when nothing is found, when the entry is not a T, or when the id type has
        /// no case, which includes SongId. An AccountId matches only the single account, and only
        /// if the ids are equal.
        /// </summary>
        public T Find<T>(Id id) where T : class, IEntry
        {
            switch ((object)id)
            {
                case AccountId accountId:
                    return (Account.AccountId.Equals(accountId) ? Account : null) as T;
                case APSettingId apSettingId:
                    return APSettings.Get(apSettingId) as T;
                case BankId bankId:
                    return Banks.Get(bankId) as T;
                case CymaticId cymaticId:
                    return Cymatics.Get(cymaticId) as T;
                case PaletteId paletteId:
                    return Palettes.Get(paletteId) as T;
                case SettingId settingId:
                    return Settings.Get(settingId) as T;
                case ThemeId themeId:
                    return Themes.Get(themeId) as T;
                case SnapshotId snapshotId:
                    return Snapshots.Get(snapshotId) as T;
                case BankTemplateId bankTemplateId:
                    return BankTemplates.Get(bankTemplateId) as T;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the account is hashed, which stays consistent with Equals because equal
        /// repositories have equal accounts.
        /// </summary>
        public override int GetHashCode() => Account.GetHashCode();

        /// <summary>
        /// Cascades in this order: each cymatic with its expression settings, then the bank's own
        /// setting, then the id in the parent palette's BankIds, and finally the bank itself.
        /// </summary>
        public void RemoveBank(BankId bankId)
        {
            var bank = Banks[bankId];

            bank.CymaticIds.ForEach(RemoveCymatic);

            Settings.Remove(bank.SettingId);

            bank.Parent.BankIds.Remove(bankId);
            Banks.Remove(bankId);
        }

        /// <summary>
        /// After the removal the active index is clamped to the new range. For example, with 3
        /// expressions and active index 2, removing one leaves Count 2, so Clamp(2, 0, 1) gives 1.
        /// </summary>
        public void RemoveExpression(Cymatic cymatic, Expression expression)
        {
            cymatic.Expressions.Remove(expression);
            cymatic.SetActiveExpression(cymatic.ActiveExpression.Clamp(0, cymatic.Expressions.Count - 1));
            Settings.Remove(expression.SettingId);
        }

        public void RemoveSnapshot(SnapshotId snapshotId)
        {
            Snapshots.Remove(snapshotId);
        }

        /// <summary>
        /// Dispatches on the runtime type of the id; any other shareable id type is ignored.
        /// </summary>
        public void RemoveSharedItem(ShareableId id)
        {
            switch ((object)id)
            {
                case SnapshotId snapshotId:
                    RemoveSnapshot(snapshotId);
                    break;
                case BankTemplateId bankTemplateId:
                    RemoveBankTemplate(bankTemplateId);
                    break;
                case ThemeId themeId:
                    RemoveTheme(themeId);
                    break;
            }
        }

        public void RemoveBankTemplate(BankTemplateId bankTemplateId)
        {
            BankTemplates.Remove(bankTemplateId);
        }

        public void RemoveTheme(ThemeId themeId)
        {
            Themes.Remove(themeId);
        }

        public void RemovePalette(PaletteId paletteId)
        {
            var palette = Palettes[paletteId];
            // RemoveBank deletes from palette.BankIds, so the ids are copied with ToList first to
            // avoid changing the list being iterated.
            palette.BankIds.ToList().ForEach(RemoveBank);
            APSettings.Remove(palette.APSettingId);
            Settings.Remove(palette.SettingId);
            Palettes.Remove(paletteId);
        }

        public void SyncNow()
        {
            // Uses UTC so the stored time does not depend on the local time zone.
            LastSynced = DateTime.UtcNow;
        }

        /// <summary>
        /// Matches the first non-default template with the same name as the bank. If there is none,
        /// a new template is made from the bank and stored. If there is one, its scale array is
        /// overwritten in place by position from the bank's cymatics, so the bank needs at least as
        /// many cymatics as the template has scales.
        /// </summary>
        public BankTemplate CreateOrUpdateBankTemplate(Bank bank)
        {
            var temp = BankTemplates.FirstOrDefault(t => t.Default == false && t.Name == bank.Name);
            if (temp is null)
            {
                var newTemplate = BankTemplate.FromBank(bank);
                BankTemplates.Add(newTemplate);
                return newTemplate;
            }
            else
            {
                var scales = temp.Scales.Scales;
                var cymatics = bank.Cymatics.ToArray();
                for (int i = 0; i < scales.Length; i++)
                {
                    scales[i] = cymatics[i].Scale;
                }
                return temp;
            }
        }

        /// <summary>
        /// The bank's setting is a child of the palette's setting. The bank is registered both in
        /// Banks and in the palette's BankIds, then filled with 12 cymatics, each with one aeolian
        /// expression. BuildBankFromTemplate and BuildPaletteFromSnapshot rely on those 12
        /// cymatics.
        /// </summary>
        public Bank BuildBank(Palette parent, string name)
        {
            var bank = new Bank(BuildSetting(parent.SettingId).SettingId, (BankId)Guid.NewGuid(), parent.PaletteId, new ReorderableIdList<CymaticId>(), name, 0)
            {
                Repository = this
            };

            Banks.Add(bank);
            parent.BankIds.Add(bank.BankId);

            for (int x = 0; x < 12; x++)
            {
                BuildCymatic(bank, DataStructs.Scale.aeolian);
            }

            return bank;
        }

        /// <summary>
        /// Root of the settings tree: its setting has no parent and does not follow, and its AP
        /// setting has no parent and uses the first theme. Themes must be filled before this is
        /// called.
        /// </summary>
        Account BuildAccount()
        {
            var setting = BuildSetting(null, false);
            var apSetting = BuildAPSetting(null, Themes.Ids.First());

            return new Account(setting.SettingId, apSetting.APSettingId, (AccountId)Guid.NewGuid(), DefaultMappings.Generate(), DefaultSpacings.Generate().ToList(), DataStructs.ChordPrefix.Numeral)
            {
                Repository = this
            };
        }

        /// <summary>
        /// Creates a default AP setting and registers it in APSettings; the last argument to
        /// Default is false.
        /// </summary>
        APSetting BuildAPSetting(APSettingId parentId, ThemeId themeId)
        {
            var apSetting = APSetting.Default(this, parentId, themeId, false);
            APSettings.Add(apSetting);
            return apSetting;
        }

        /// <summary>
        /// Each new cymatic holds one expression with active index 0. It is registered in Cymatics
        /// and appended to the end of the bank's cymatic order.
        /// </summary>
        void BuildCymatic (Bank bank, DataStructs.Scale scale)
        {
            var cymatic = new Cymatic(
                (CymaticId)Guid.NewGuid(),
                bank.BankId,
                new List<Expression>
                {
                    BuildExpression(bank, scale)
                },
                0
            )
            { Repository = this };

            Cymatics.Add(cymatic);
            ((ReorderableIdList<CymaticId>)bank.CymaticIds).Add(cymatic.CymaticId);
        }

        /// <summary>
        /// Settings follow their parent by default; only BuildAccount passes false.
        /// </summary>
        Setting BuildSetting(SettingId parentId, bool follow = true)
        {
            var setting = Setting.Default(this, parentId, (SettingId)Guid.NewGuid(), follow);
            Settings.Add(setting);
            return setting;
        }

        /// <summary>
        /// The copy gets a new id and is parented to the account AP setting. If its theme is not
        /// present in this repository, it falls back to the first theme so the reference still
        /// resolves.
        /// </summary>
        APSetting CloneAPSetting(APSetting s)
        {
            var apSetting = new APSetting((APSettingId)Guid.NewGuid(), s, Account.APSettingId)
            { Repository = this };

            if (Themes.Contains(apSetting.ThemeId)is false)
                apSetting.ThemeId.LocalValue = Themes.Ids.First();

            APSettings.Add(apSetting);
            return apSetting;
        }

        /// <summary>
        /// Copies a bank from source collections under a new id. Its setting becomes a child of the
        /// target palette's setting, and name and rotation are kept. Cymatics are cloned in the
        /// source bank's order before the bank is added to Banks and to the palette's BankIds.
        /// </summary>
        Bank CloneBank(Bank b, Palette p, Collection<SettingId, Setting> settings, Collection<CymaticId, Cymatic> cymatics)
        {
            var setting = CloneSetting(settings[b.SettingId], p.SettingId);

            var bank = new Bank(setting.SettingId, (BankId)Guid.NewGuid(), p.PaletteId, new ReorderableIdList<CymaticId>(), b.Name, b.Rotation)
            {
                Repository = this
            };

            b.CymaticIds.ForEach(c => CloneCymatic(cymatics[c], bank, settings));

            Banks.Add(bank);
            p.BankIds.Add(bank.BankId);

            return bank;
        }

        /// <summary>
        /// The expressions are cloned and the ActiveExpression index is kept, which is valid
        /// because the list is rebuilt with the same length and order.
        /// </summary>
        Cymatic CloneCymatic(Cymatic c, Bank b, Collection<SettingId, Setting> settings)
        {
            var expressions = c.Expressions.Select(e => CloneExpression(e, b, settings)).ToList();
            var cymatic = new Cymatic(
                (CymaticId)Guid.NewGuid(), 
                b.BankId,
                expressions, 
                c.ActiveExpression
            )
            { Repository = this };

            Cymatics.Add(cymatic);
            ((ReorderableIdList<CymaticId>)b.CymaticIds).Add(cymatic.CymaticId);

            return cymatic;
        }

        /// <summary>
        /// The cloned setting is parented to the new bank's setting, not to the setting the source
        /// expression had.
        /// </summary>
        Expression CloneExpression(Expression e, Bank bank, Collection<SettingId, Setting> settings)
        {
            var setting = CloneSetting(settings[e.SettingId], bank.SettingId);

            return new Expression(setting.SettingId, e.Scale, e.EnharmonicSpelling)
            { Repository = this };
        }

        /// <summary>
        /// The cloned palette's setting is parented to the account setting, and its AP setting goes
        /// through CloneAPSetting. Banks are cloned in the source BankIds order, and the palette is
        /// added to Palettes only after all its banks exist.
        /// </summary>
        Palette ClonePalette(Palette palette, Models.APSetting apSetting, Collection<SettingId, Models.Setting> settings, Collection<BankId, Models.Bank> banks, Collection<CymaticId, Models.Cymatic> cymatics)
        {
            var newPaletteId = (PaletteId)Guid.NewGuid();
            var setting = CloneSetting(settings[palette.SettingId], Account.SettingId);
            var apsetting = CloneAPSetting(apSetting);
            var newPalette = new Palette(
                setting.SettingId,
                apsetting.APSettingId,
                newPaletteId,
                new ReorderableIdList<BankId>(),
                palette.Name,
                palette.Description,
                palette.Rotation
            )
            { Repository = this };

            palette.BankIds.ForEach(b => CloneBank(banks[b], newPalette, settings, cymatics));

            Palettes.Add(newPalette);
            return newPalette;
        }

        /// <summary>
        /// Copies values from s into a new setting with a new id under the given parent, and
        /// registers it in Settings.
        /// </summary>
        Setting CloneSetting(Setting s, Models.Ids.SettingId parentId)
        {
            var setting = new Setting((SettingId)Guid.NewGuid(), parentId, s)
            { Repository = this };
            Settings.Add(setting);
            return setting;
        }

        /// <summary>
        /// Removes each expression's setting and then the cymatic. The id stays in the bank's
        /// CymaticIds; RemoveBank, the only caller here, then removes the bank itself.
        /// </summary>
        void RemoveCymatic(CymaticId cymaticId)
        {
            Cymatics[cymaticId].Expressions.ForEach(exp =>
            {
                Settings.Remove(exp.SettingId);
            });
            Cymatics.Remove(cymaticId);
        }
    }
}
