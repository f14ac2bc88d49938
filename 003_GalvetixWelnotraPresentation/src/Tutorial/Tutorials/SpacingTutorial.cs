/*
 * After the base setup, leaves exactly one spacing template, the default one, and sets every
 * setting's chord to the default seventh chord, in one transaction.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  public class SpacingTutorial : Tutorial {
    protected override void Initialize() {
      base.Initialize();
      App.DbUtils.UpdateDbTransaction(rep => {
        rep.Account.SpacingTemplates.Clear();
        rep.Account.SpacingTemplates.Add(Spacing.Default());
        foreach (var setting in rep.Settings) {
          setting.Chord.LocalValue = Data.FindDefaultChord(ChordType.Seventh);
        }
      });
    }
  }
}
