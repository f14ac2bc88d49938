/*
 * Highlights the cymatic layout whose image is currently selected by passing that layout's
 * RectTransform to the base highlight setup.
 */
using System.Linq;
using Galvetix.Welnotra.Presentation.Components.Cymatics;
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.SpecificSteps.Overview {
  public class TutorialStepCymatic : TutorialStepHighlight {
    protected override InitializationOptions Initialize() {
      // First throws if no loaded layout has a selected image.
      var item = FindObjectsOfType<CymaticLayout>().First(l => l.cymaticImage.Selected)
                                                  .GetComponent<RectTransform>();
      return base.Initialize().SetItem(item);
    }
  }
}
