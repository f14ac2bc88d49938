using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// Intended to be used as a base class for all tutorial steps that complete whenever the user presses a button.
    /// </summary>
    public class TutorialStepClick : TutorialStep
    {
        [SerializeField] private RectTransform item;
        [SerializeField] protected Button button;

        protected override void CleanUp()
        {
            button.onClick.RemoveListener(OnButtonClicked);
            base.CleanUp();
        }
        
        protected override InitializationOptions Initialize()
        {
            // Highlights the explicit item when set, otherwise the button itself, so a larger area
            // can be shown around it.
            var boxRectTransform = item != null ? item : button.GetComponent<RectTransform>();

            // No blocker and no confirm button: the only way forward is clicking the button.
            return new InitializationOptions(boxRectTransform, false, false, false, true, null);
        }

        protected override void StepStarted()
        {
            base.StepStarted();
            button.onClick.AddListener(OnButtonClicked);
        }
        
        private void OnButtonClicked()
        {
            // Removed at once so a double click cannot complete the step twice; CleanUp removes it
            // again harmlessly.
            button.onClick.RemoveListener(OnButtonClicked);
            StepComplete();
        }
    }
}
