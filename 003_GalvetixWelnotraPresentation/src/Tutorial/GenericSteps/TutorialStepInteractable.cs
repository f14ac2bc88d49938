namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// Represents a type of tutorial step where instead the user isn't blocked from interactions with buttons, also intended to highlight some value as well. 
    /// </summary>
    public class TutorialStepInteractable : TutorialStepHighlight
    {
        protected override InitializationOptions Initialize()
        {
            // Keeps the highlight and confirm button but lets the user click anything.
            return base.Initialize().SetClickBlockerEnabled(false);
        }
    }
}
