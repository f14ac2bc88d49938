/*
 * Disables the config-mode and palette-menu buttons during the tutorial. It enables the synth on
 * all platforms except Android, hides the sidebar and turns swell off, all in one transaction.
 * Cleanup re-enables both buttons.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.StateManagement.CellStructure;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  public class ExpressionsTutorial : Tutorial {
    [SerializeField]
    private Button configMode;

    [SerializeField]
    private Button paletteMenu;

    protected override void Initialize() {
      base.Initialize();
      configMode.interactable = false;
      paletteMenu.interactable = false;
      App.Services.Get<CellTree>().Transact(() => {
        App.DbUtils.UpdatePDbTransaction(rep => {
          rep.SynthEnabled = !App.Platform.Android;
          rep.ShowSidebar = false;
        });
        App.DbUtils.UpdateDbTransaction(rep => { rep.ActivePalette.APSetting.Dynamics.Value.SwellEnabled = false; });
      });
    }

    protected override void Cleanup() {
      base.Cleanup();
      // Both buttons end up interactable whatever their state was before the tutorial began.
      configMode.interactable = true;
      paletteMenu.interactable = true;
    }
  }
}
