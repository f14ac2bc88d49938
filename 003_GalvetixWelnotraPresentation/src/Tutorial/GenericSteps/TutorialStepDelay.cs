using System.Collections;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// Represents a tutorial step that works as a delay, after a given amount of seconds the tutorial step will be completed.
    /// </summary>
    public class TutorialStepDelay : TutorialStep
    {
        [SerializeField] float delaySeconds;
        [SerializeField] bool dark;
        protected override InitializationOptions Initialize()
        {
            // Blocks all input for the duration, with no highlight, arrow or confirm button; dark
            // controls dimming.
            return new InitializationOptions(null, true, dark, false, false, null);
        }

        protected override void StepStarted()
        {
            base.StepStarted();
            StartCoroutine(Delay());
        }

        protected override void CleanUp()
        {
            // Stops a pending Delay on early completion or cancel so StepComplete cannot fire
            // afterwards.
            StopAllCoroutines();
            base.CleanUp();
        }

        private IEnumerator Delay()
        {
            // Scaled game time, so a time scale of zero would keep the step from ever finishing.
            yield return new WaitForSeconds(delaySeconds);
            StepComplete();
        }
    }
}
