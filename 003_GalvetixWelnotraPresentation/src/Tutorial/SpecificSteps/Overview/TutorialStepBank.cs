/*
 * Highlights the bank list item that belongs to the last selected bank. It scans every loaded
 * BankListItem for an entry Id equal to that bank's Id, then hands the item's RectTransform to the
 * base highlight setup.
 */
using System.Linq;
using Galvetix.Welnotra.Presentation.Components.Bank;
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.SpecificSteps.Overview {
  public class TutorialStepBank : TutorialStepHighlight {
    protected override InitializationOptions Initialize() {
      var selectedBank = App.Cells.PDb.Cells.LastSelectedBank.Value.Id;
      // First throws if no item matches, so the selected bank's item must already be in the scene
      // when the step initializes.
      var item = FindObjectsOfType<BankListItem>().First(b => b.Entry.Id.Equals(selectedBank))
                                                  .GetComponent<RectTransform>();
      return base.Initialize().SetItem(item);
    }
  }
}
