/*
 * On step start, writes the inspector-chosen voice-lead mode into the active palette's setting, so
 * the highlighted control shows that mode.
 */
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.SpecificSteps.VoiceLead {
  public class TutorialStepVoiceLeadMode : TutorialStepHighlight {
    [SerializeField]
    private VoiceLeadMode mode;

    protected override void StepStarted() {
      base.StepStarted();
      App.DbUtils.UpdateDb(rep => { rep.ActivePalette.APSetting.VoiceLead.Value.Mode = mode; });
    }
  }
}
