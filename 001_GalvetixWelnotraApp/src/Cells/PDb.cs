/*
 * Static helpers around the selected setting entry kept in PDbCells, which is fetched from
 * Services on each access; updates run a caller's function on the active layer's current value and
 * write the result back.
 */
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using System;

namespace Galvetix.Welnotra.App.Cells
{
    public static class PDb
    {
        public static PDbCells Cells => Services.Get<PDbCells>();

        public static void SetSelectedEntryId(SettingEntryId id)
        {
            UpdateActiveLayer(l => l.SetSelectedEntryId(id));
        }

        public static SettingEntry GetDbSelectedEntry(Repository rep = null)
        {
            // Falls back to the active repository when rep is null; with no selection, Find
            // receives a null id.
            return (rep ?? DbUtils.ActiveRepository).Find<SettingEntry>(Cells.SelectedEntry.Value?.Id);
        }

        public static void UpdateActiveLayer(Func<SelectedEntry, SelectedEntry> mod)
        {
            Cells.ActiveLayerSink.Update(mod(Cells.ActiveLayerSink.Value));
        }

        public static void UpdateActiveLayerTransaction(Func<SelectedEntry, SelectedEntry> mod)
        {
            Cells.ActiveLayerSink.UpdateTransaction(mod(Cells.ActiveLayerSink.Value));
        }
    }
}
