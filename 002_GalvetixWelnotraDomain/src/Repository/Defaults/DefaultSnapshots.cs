/*
 * Builds three snapshots from the DefaultBanks templates and keeps them in static properties. Load
 * calls Build once per snapshot with a fixed snapshot id and name. Build mints new Guids for every
 * setting, palette, bank and cymatic, so those ids differ from run to run while the snapshot ids
 * stay fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.EntryCollection;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Domain.Repository.Defaults
{
    /// <summary>
    /// The three built-in snapshots, each a palette of default banks. Load builds them; it must run
    /// before a repository is made (Entry calls it at start).
    /// </summary>
    public static class DefaultSnapshots
    {
        public static Snapshot Default1 { get; private set; }
        public static Snapshot Default2 { get; private set; }
        public static Snapshot Default3 { get; private set; }

        public static void Load()
        {
            // Only Default1 is checked, so repeated calls do nothing after the first and the
            // generated ids stay the same for the rest of the process.
            if (Default1 != null) return;
            // Indexes follow DefaultBanks order: 0 major, 1 harmonic minor, 2 melodic minor, 3
            // harmonic major. Default2 puts both minor banks in one palette.
            var banks = DefaultBanks.Generate().ToArray();
            Default1 = Build("05ac0532-0937-4771-9120-4ecc387bc57c", "Major", banks[0]);
            Default2 = Build("1aeb70e9-399d-4efb-9e8a-d48fa9c1ea17", "Minor", banks[1], banks[2]);
            Default3 = Build("b4d4f83b-d8c4-43a3-8061-0d261cfdeb62", "Harmonic Major", banks[3]);
        }

        /// <summary>
        /// A palette with a bank of 12 cymatics for each template, set up as Repository.BuildPalette
        /// and BuildBank would: each setting follows the one above it.
        /// </summary>
        private static Snapshot Build(SnapshotId id, string name, params BankTemplate[] templates)
        {
            var settings = new Collection<SettingId, Setting>();
            // Adds to the one settings collection the snapshot owns. Entries built below refer to
            // their setting only through the id returned here.
            SettingId NewSetting(SettingId parent)
            {
                var setting = Setting.Default(null, parent, Guid.NewGuid());
                settings.Add(setting);
                return setting.SettingId;
            }

            var paletteSetting = NewSetting(null);
            // The player settings use the Spectrum theme, whose id is fixed, so the theme is found
            // in any repository built from the default themes.
            var apSetting = APSetting.Default(null, null, DefaultThemes.SpectrumId, false);
            var paletteId = (PaletteId)Guid.NewGuid();
            var bankIds = new ReorderableIdList<BankId>();
            var banks = new Collection<BankId, Bank>();
            var cymatics = new Collection<CymaticId, Cymatic>();

            foreach (var template in templates)
            {
                var bankSetting = NewSetting(paletteSetting);
                var bankId = (BankId)Guid.NewGuid();
                var cymaticIds = new ReorderableIdList<CymaticId>();
                // One cymatic for each scale in the template. The default templates hold 12
                // scales, blank ones included, so degrees with no mode still get a cymatic.
                for (var i = 0; i < template.Count; i++)
                {
                    var expression = new Expression(NewSetting(bankSetting), template.Scales[i], EnharmonicSpelling.Default());
                    var cymatic = new Cymatic((CymaticId)Guid.NewGuid(), bankId, new List<Expression> { expression }, 0);
                    cymatics.Add(cymatic);
                    cymaticIds.Add(cymatic.CymaticId);
                }
                banks.Add(new Bank(bankSetting, bankId, paletteId, cymaticIds, template.Name, 0));
                bankIds.Add(bankId);
            }

            // The palette points to its player settings by id, and the snapshot carries that
            // APSetting next to it. The description is left empty.
            var palette = new Palette(paletteSetting, apSetting.APSettingId, paletteId, bankIds, name, string.Empty, 0);
            return new Snapshot(id, false, null, palette, apSetting, banks, cymatics, settings);
        }
    }
}
