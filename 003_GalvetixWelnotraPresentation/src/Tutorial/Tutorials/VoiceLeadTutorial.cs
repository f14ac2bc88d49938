/*
 * After the base setup, turns on reverse direction for the active palette's voice lead.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;

namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  public class VoiceLeadTutorial : Tutorial {
    protected override void Initialize() {
      base.Initialize();
      App.DbUtils.UpdateDb(rep => { rep.ActivePalette.APSetting.VoiceLead.Value.ReverseDirection = true; });
    }
  }
}
