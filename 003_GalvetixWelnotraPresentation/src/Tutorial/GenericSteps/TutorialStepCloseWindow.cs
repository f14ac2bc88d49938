using Galvetix.Welnotra.Presentation.Window;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// Class for a tutorial step where a specific window must be closed. It highlights the background, and the window that the user needs to close.
    /// When a window is closed, the step is completed.
    /// </summary>
    public class TutorialStepCloseWindow : TutorialStep
    {
        protected override void CleanUp()
        {
            // Must be the same Button instance that StepStarted subscribed to, or the listener
            // stays attached.
            CWindowManager.Instance.background.GetComponent<Button>().onClick.RemoveListener(StepComplete);
            
            base.CleanUp();
        }

        protected override InitializationOptions Initialize()
        {
            // Null when no window is open, in which case no cover rect is passed to the blocker.
            RectTransform activeWindow = null;

            if (CWindowManager.Instance.ActiveWindow != null)
            {
                activeWindow = CWindowManager.Instance.ActiveWindow.GetComponent<RectTransform>();
            }
            
            // Clicking the background is what closes a window, so that click is treated as the
            // close.
            return new InitializationOptions(CWindowManager.Instance.background.GetComponent<RectTransform>(), true, false, false, false, activeWindow);
        }

        protected override void StepStarted()
        {
            base.StepStarted();
            CWindowManager.Instance.background.GetComponent<Button>().onClick.AddListener(StepComplete);
        }
    }
}
