/*
 * Highlights the drag handle of the last selected bank's list item. It finds the matching item and
 * hands the handle's RectTransform to the base highlight setup.
 */
using System.Linq;
using Galvetix.Welnotra.Presentation.Components.Bank;
using Galvetix.Welnotra.Presentation.Components.DragAndDrop;
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.SpecificSteps.Overview {
  public class TutorialStepBankDragHandle : TutorialStepHighlight {
    protected override InitializationOptions Initialize() {
      var selectedBank = App.Cells.PDb.Cells.LastSelectedBank.Value;
      // This compares the whole entry with Equals, not its Id as the bank step does. First throws
      // if nothing matches, and the handle is the first DragHandle that GetComponentInChildren
      // finds under the item.
      var item = FindObjectsOfType<BankListItem>().First(b => b.Entry.Equals(selectedBank))
                                                  .GetComponentInChildren<DragHandle>()
                                                  .GetComponent<RectTransform>();
      return base.Initialize().SetItem(item);
    }
  }
}
