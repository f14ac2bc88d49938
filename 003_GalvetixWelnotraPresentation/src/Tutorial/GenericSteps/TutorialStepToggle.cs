using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// Represents a tutorial step intended for use with toggle. This step will complete when the toggle value changes to expected.
    /// </summary>
    public class TutorialStepToggle : TutorialStep
    {
        [SerializeField] protected Toggle item;
        [SerializeField] private bool expected = true;

        protected override void CleanUp()
        {
            item.onValueChanged.RemoveListener(OnToggleChanged);
            base.CleanUp();
        }

        protected override InitializationOptions Initialize()
        {
            // Assumes item is assigned; a missing toggle throws here before any UI is set up.
            var boxRectTransform = item.GetComponent<RectTransform>();

            // No blocker and no confirm button; the user must flip the toggle.
            return new InitializationOptions(boxRectTransform, false, false, false, true, null);
        }

        protected override void StepStarted()
        {
            base.StepStarted();
            item.onValueChanged.AddListener(OnToggleChanged);
        }

        private void OnToggleChanged(bool newValue)
        {
            // Only a change to the expected value completes; flipping away from it is ignored.
            if (newValue == expected)
            {
                StepComplete();
            }
        }
    }
}
