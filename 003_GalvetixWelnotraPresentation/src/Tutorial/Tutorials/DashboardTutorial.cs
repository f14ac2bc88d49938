/*
 * After the base setup, locks the active layer on the palette layer and disables bass in every
 * setting. Both changes run inside one CellTree transaction.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.StateManagement.CellStructure;

namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  public class DashboardTutorial : Tutorial {
    protected override void Initialize() {
      base.Initialize();
      App.Services.Get<CellTree>().Transact(() => {
        App.Cells.PDb.UpdateActiveLayerTransaction(l => l.SetLocked(true).SetLayer(Layer.Palette));
        App.DbUtils.UpdateDbTransaction(rep => {
          foreach (var setting in rep.Settings) {
            setting.Bass.LocalValue.Enabled = false;
          }
        });
      });
    }
  }
}
