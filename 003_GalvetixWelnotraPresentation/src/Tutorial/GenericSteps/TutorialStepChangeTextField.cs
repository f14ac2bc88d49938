using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// Intended to be used for steps where the user's tasks is to manually change a textbox. This will look and highlight the textbox and will complete when
    /// the textbox has the provided value expectedValue.
    /// </summary>
    public class TutorialStepChangeTextField : TutorialStepHighlight
    {
        [SerializeField] private TMP_InputField textbox;
        [SerializeField] private string expectedValue;

        protected override void CleanUp()
        {
            textbox.onValueChanged.RemoveListener(TextboxChanged);
            base.CleanUp();
        }

        protected override InitializationOptions Initialize()
        {
            // The user must type into the box, so clicks are not blocked and completion comes only
            // from the text matching.
            return base.Initialize().SetClickBlockerEnabled(false).SetStepCompleteButtonEnabled(false);
        }

        protected override void StepStarted()
        {
            base.StepStarted();
            textbox.onValueChanged.AddListener(TextboxChanged);
        }

        private void TextboxChanged(string newValue)
        {
            // Comparison ignores case under the current culture, so "ABC" matches "abc".
            if (string.Equals(newValue, expectedValue, StringComparison.CurrentCultureIgnoreCase))
            {
                // Deselecting ends text editing so further keystrokes don't alter the box after
                // the step completes.
                EventSystem.current.SetSelectedGameObject(null);
                StepComplete();
            }
        }
    }
}
