/*
 * Waits for the user to choose a different scale. It subscribes to the last selected cymatic cell
 * when the step starts and unsubscribes in cleanup. Each change compares the new scale with the
 * previous one and completes the step on a difference.
 */
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using Galvetix.Welnotra.StateManagement.CellStructure;

namespace Galvetix.Welnotra.Presentation.Tutorial.SpecificSteps.Scale {
  public class TutorialStepSelectAnyScale : TutorialStepHighlight {
    protected override void CleanUp() {
      App.Cells.PDb.Cells.LastSelectedCymatic.Unsubscribe(LastSelectedCymaticChanged);
      base.CleanUp();
    }

    /// <summary>
    /// Both the click blocker and the step complete button are off, so the user can reach the scale
    /// controls and the only way forward is a scale change.
    /// </summary>
    protected override InitializationOptions Initialize() {
      return base.Initialize()
        .SetClickBlockerEnabled(false)
        .SetStepCompleteButtonEnabled(false);
    }

    protected override void StepStarted() {
      base.StepStarted();
      App.Cells.PDb.Cells.LastSelectedCymatic.Subscribe(LastSelectedCymaticChanged);
    }

    private void LastSelectedCymaticChanged() {
      var current = App.Cells.PDb.Cells.LastSelectedCymatic.Value.Scale;
      var prev = App.Cells.PDb.Cells.LastSelectedCymatic.PrevValue.Scale;
      // Selecting another cymatic that has the same scale does not complete the step.
      if (current != prev) {
        StepComplete();
      }
    }
  }
}
