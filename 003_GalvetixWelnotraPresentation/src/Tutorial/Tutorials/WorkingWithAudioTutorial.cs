/*
 * After the base setup, disables the synth, clears the active palette's whole matrix and turns
 * swell off, all in one transaction.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.StateManagement.CellStructure;

namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  public class WorkingWithAudioTutorial : Tutorial {
    protected override void Initialize() {
      base.Initialize();
      App.Services.Get<CellTree>().Transact(() => {
        App.DbUtils.UpdatePDbTransaction(rep => { rep.SynthEnabled = false; });
        App.DbUtils.UpdateDbTransaction(rep => {
          rep.ActivePalette.APSetting.Matrix.Value.FillAll(false);
          rep.ActivePalette.APSetting.Dynamics.Value.SwellEnabled = false;
        });
      });
    }
  }
}
