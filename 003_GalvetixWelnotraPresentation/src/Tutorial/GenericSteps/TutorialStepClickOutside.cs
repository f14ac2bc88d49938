using Galvetix.Welnotra.Presentation.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// Represents a tutorial step that finishes when the click blocker is pressed. This step will highlight the active window for the tutorial manager.
    /// Intended to show that when you click outside the window it closes the window this also shows the click blocker.
    /// </summary>
    public class TutorialStepClickOutside : TutorialStep
    {
        [SerializeField]
        Button background = null;

        [SerializeField]
        RectTransform unClickable = null;
        
        protected override void CleanUp()
        {
            background.onClick.RemoveListener(StepComplete);
            
            base.CleanUp();
        }

        protected override InitializationOptions Initialize()
        {
            // Highlights the window manager's background rather than a window.
            var boxRectTransform = CWindowManager.Instance.background.GetComponent<RectTransform>();

            // The blocker is on but not dark; unClickable is handed to it as the cover, while
            // background is the button whose click completes the step.
            return new InitializationOptions(boxRectTransform, true, false, false, false, unClickable);
        }

        protected override void StepStarted()
        {
            base.StepStarted();

            background.onClick.AddListener(StepComplete);
        }

    }
}
