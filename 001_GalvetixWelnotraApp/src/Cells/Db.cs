/*
 * Gives access to the database cells and swaps the pro repository in one cell-tree transaction. If
 * the new repository lacks the selected entry, selection moves to its active palette.
 */
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.StateManagement.CellStructure;

namespace Galvetix.Welnotra.App.Cells
{
    public static class Db
    {
        public static DbCells Cells => Services.Get<DbCells>();

        public static void SetProRepository(Repository rep) {
          Services.Get<CellTree>().Transact(() => {
            Cells.ProRepository.UpdateTransaction(rep);
            if (rep.Find<SettingEntry>(PDb.Cells.SelectedEntry.Value?.Id) == null) {
              // The layer's lock is turned off before the selected id changes, then set back to
              // its earlier value.
              PDb.UpdateActiveLayerTransaction(layer => layer
                .SetLocked(false)
                .SetSelectedEntryId(rep.ActivePaletteId)
                .SetLocked(layer.Locked)
              );
            }
          });
        }
    }
}
