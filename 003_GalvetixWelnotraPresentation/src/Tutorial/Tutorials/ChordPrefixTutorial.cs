/*
 * After the base tutorial setup, sets every setting's local chord to the default triad chord in
 * one database update.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;

namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  public class ChordPrefixTutorial : Tutorial {
    protected override void Initialize() {
      base.Initialize();
      App.DbUtils.UpdateDb(rep => {
        foreach (var setting in rep.Settings) {
          setting.Chord.LocalValue = Data.FindDefaultChord(ChordType.Triad);
        }
      });
    }
  }
}
