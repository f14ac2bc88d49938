/*
 * Resolves which setting entry a MIDI mapping points at, then derives its SettingId or
 * APSettingId; all sequencer targets reach the database through GetAPSettingId. An active-layer
 * mapping follows the current account, palette or last selected bank, cymatic or entry. A specific
 * mapping uses its stored id, and an index mapping picks a cymatic of the last selected bank.
 * KeyOf reverses a name lookup in an id-to-name dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets
{
    public static class TargetUtils
    {
        public static SettingEntryId GetEntryId(this Domain.Repository.Values.MidiMapping.MidiMapping mapping)
        {
            // Stays null for mapping types not handled below, index mappings on layers other than
            // Cymatic, and layers with nothing selected.
            SettingEntryId settingEntryId = null;
            var activeRepository = DbUtils.ActiveRepository;
            if (mapping.MidiSettingType == MidiSettingType.ActiveLayer) {
                switch (mapping.Layer)
                {
                    case Layer.Account:
                        settingEntryId = activeRepository.Account.AccountId;
                        break;
                    case Layer.Palette:
                        settingEntryId = activeRepository.ActivePalette.PaletteId;
                        break;
                    case Layer.Bank:
                        settingEntryId = Cells.PDb.Cells.LastSelectedBank.Value?.BankId;
                        break;
                    case Layer.Cymatic:
                        settingEntryId = Cells.PDb.Cells.LastSelectedCymatic.Value?.CymaticId;
                        break;
                    case Layer.Any:
                        settingEntryId = Cells.PDb.Cells.SelectedEntry.Value?.SettingEntryId;
                        break;
                    default:
                        // A layer outside the five handled ones throws instead of returning null.
                        throw new System.ArgumentOutOfRangeException();
                }
            } else if (mapping.MidiSettingType == MidiSettingType.Specific) {
                var settingId = mapping.SettingId;
                if (settingId != null) {
                    // A stored id that is null or matches no entry leaves the result null.
                    settingEntryId = (SettingEntryId)activeRepository.Find<SettingEntry>(settingId)?.Id;
                }
            } else if (mapping.MidiSettingType == MidiSettingType.Index) {
                if (mapping.Layer == Layer.Cymatic) {
                    // The ?. only covers a missing bank; SettingIndex must be within its
                    // CymaticIds, so index 2 takes the third cymatic.
                    settingEntryId = activeRepository.Find<Domain.Repository.Models.Bank>(Cells.PDb.Cells.LastSelectedBank.Value?.BankId)
                        ?.CymaticIds[mapping.SettingIndex];
                }
            }

            // The ! only silences nullable warnings; null can still be returned.
            return settingEntryId!;
        }

        public static SettingId GetSettingId(this Domain.Repository.Values.MidiMapping.MidiMapping mapping)
        {
            // Two lookups: the mapping's entry id, then that entry's SettingId, null when no entry
            // is found.
            var entry = DbUtils.ActiveRepository.Find<SettingEntry>(mapping.GetEntryId());

            return entry?.SettingId;
        }
        
        public static APSettingId GetAPSettingId(this Domain.Repository.Values.MidiMapping.MidiMapping mapping)
        {
            // Looked up as AccountOrPalette; the ?. below returns null when nothing is found.
            var acct = DbUtils.ActiveRepository.Find<AccountOrPalette>(mapping.GetEntryId());

            return acct?.APSettingId;
        }
        
        /// <summary>
        /// First throws InvalidOperationException when no value equals the name; with duplicate
        /// names, the first pair enumerated wins.
        /// </summary>
        public static T KeyOf<T>(this IReadOnlyDictionary<T, string> names, string name) => names.First(kv => kv.Value == name).Key;
    }
}
