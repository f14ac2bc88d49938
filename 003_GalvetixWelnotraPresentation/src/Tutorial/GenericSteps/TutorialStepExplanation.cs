namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// This step shows an explanation, and waits until the user presses done, all the explanations where this is active should say press done to complete this step.
    /// </summary>
    public class TutorialStepExplanation : TutorialStep
    {
        protected override InitializationOptions Initialize()
        {
            // Dark blocker and confirm button; without explanation text there is no window to
            // confirm and the step never completes.
            return new InitializationOptions(null, true, true, true, false, null);
        }

    }
}
