/*
 * Holds the step open until the sampler downloader reports that it is no longer downloading. It
 * hides the arrow and the complete button, so finishing the download is the only way the step
 * completes.
 */
using System.Collections;
using Galvetix.Welnotra.Presentation.Components.Audio;
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.SpecificSteps.WorkingWithAudio {
  public class TutorialStepWaitForDownload : TutorialStepHighlight {
    protected override void CleanUp() {
      base.CleanUp();
      // Stopping the coroutine keeps a cancelled step from calling StepComplete later.
      StopAllCoroutines();
    }

    protected override InitializationOptions Initialize() {
      return base.Initialize()
        .SetStepCompleteButtonEnabled(false)
              .SetShowArrow(false);
    }

    protected override void StepStarted() {
      base.StepStarted();
      StartCoroutine(WaitForDownload());
    }

    private IEnumerator WaitForDownload() {
      // The condition is checked each frame. If no download is running, the step completes without
      // waiting for one to start.
      yield return new WaitWhile(() => SamplerDownloader.Instance.Downloading);
      StepComplete();
    }
  }
}
