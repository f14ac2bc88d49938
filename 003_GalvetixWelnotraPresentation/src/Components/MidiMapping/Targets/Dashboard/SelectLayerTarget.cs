/*
 * Selects which entry a layer shows. Trigger resolves an entry for the mapping's layer, preferring
 * the entry the mapping stores when its type fits that layer. Otherwise it falls back to the
 * current account, active palette, last selected bank or cymatic, or the selected entry. The
 * result is written into the active layer through Cells.PDb.UpdateActiveLayer. For palettes, the
 * repository's active palette is switched as well.
 */
using System;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;
    using Bank = Galvetix.Welnotra.Domain.Repository.Models.Bank;
    using Palette = Galvetix.Welnotra.Domain.Repository.Models.Palette;

    public class SelectLayerTarget : SetterTarget
    {
        public override SettingName HandlesSetting => SettingName.Select;

        public override void Trigger(MidiMapping mapping, int _)
        {
            var repository = DbUtils.ActiveRepository;
            // The stored entry is kept only if its type matches the layer, which the switch below
            // checks case by case.
            var selectedEntry = repository.Find<SettingEntry>(TargetUtils.GetEntryId(mapping));
            // For example, a Bank mapping whose stored entry is a palette falls back to the last
            // selected bank.
            selectedEntry = mapping.Layer switch
            {
                Domain.DataStructs.Layer.Account => repository.Account,
                Domain.DataStructs.Layer.Palette => selectedEntry is Palette ? selectedEntry : repository.ActivePalette,
                Domain.DataStructs.Layer.Bank => selectedEntry is Bank ? selectedEntry : repository.Find<SettingEntry>(Cells.PDb.Cells.LastSelectedBank.Value.Id),
                Domain.DataStructs.Layer.Cymatic => selectedEntry is Cymatic ? selectedEntry : repository.Find<SettingEntry>(Cells.PDb.Cells.LastSelectedCymatic.Value.Id),
                Domain.DataStructs.Layer.Any => Cells.PDb.Cells.SelectedEntry.Value,
                _ => throw new ArgumentOutOfRangeException()
            };

            // A null entry leaves the layer unchanged, for example when the last selected bank's
            // id finds nothing in the repository.
            if (selectedEntry == null) return;

            Cells.PDb.UpdateActiveLayer(layer => layer.SetLayer(mapping.Layer, selectedEntry.SettingEntryId));

            // Palette selection also updates ActivePaletteId, so the repository's active palette
            // matches the layer. Bank and cymatic selections touch only the layer.
            if (mapping.Layer == Domain.DataStructs.Layer.Palette)
            {
                if (selectedEntry is Palette palette)
                    DbUtils.UpdateDb(rep => rep.ActivePaletteId = palette.PaletteId, transaction: false);
            }
        }
    }
}
