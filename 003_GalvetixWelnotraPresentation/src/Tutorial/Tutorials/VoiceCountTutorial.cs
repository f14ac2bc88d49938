/*
 * After the base setup, sets every setting's local voice count to 4 in one database update.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;

namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  public class VoiceCountTutorial : Tutorial {
    protected override void Initialize() {
      base.Initialize();
      App.DbUtils.UpdateDb(rep => {
        foreach (var setting in rep.Settings) {
          setting.VoiceCount.LocalValue = 4;
        }
      });
    }
  }
}
