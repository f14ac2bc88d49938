using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// Represents a tutorial step, whereas the only thing that this class really does interesting is highlighting something.
    /// </summary>
    public class TutorialStepHighlight : TutorialStep
    {
        [SerializeField] private RectTransform item;
        [SerializeField] private bool showArrow = true;

        protected override InitializationOptions Initialize()
        {
            // Blocker on with confirm button, so the user proceeds only via the explanation
            // window's done button.
            return new InitializationOptions(item, true, false, true, showArrow, null);
        }
    }
}
