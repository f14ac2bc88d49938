/*
 * On step start, writes the inspector-chosen sort order into the active palette's sequencer
 * direction, then runs the normal highlight behaviour.
 */
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.SpecificSteps {
  public class TutorialStepSequencerPattern : TutorialStepHighlight {
    /// <summary>
    /// Set in the inspector; every start of this step writes it again.
    /// </summary>
    [SerializeField]
    private SortOrder pattern;

    protected override void StepStarted() {
      base.StepStarted();
      App.DbUtils.UpdateDb(rep => { rep.ActivePalette.APSetting.Sequencer.Value.Direction = pattern; });
    }
  }
}
