using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Tutorial.UI;
using Galvetix.Welnotra.Presentation.Window;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps
{
    /// <summary>
    /// Options to pass to a tutorial step to setup how this step should be initialized.
    /// </summary>
    public class InitializationOptions
    {
        /// <summary>
        /// Whether the blocker dims the screen; only read by ClickBlocker.SetEnabled together with
        /// ClickBlockerEnabled.
        /// </summary>
        public bool ClickBlockerDark { get; private set; }
        public bool ClickBlockerEnabled { get; private set; }
        /// <summary>
        /// Rect passed to the click blocker alongside the enabled flags; null is allowed.
        /// </summary>
        public RectTransform ClickBlockerCover { get; private set; }
        /// <summary>
        /// The element to highlight and anchor the explanation and arrow to; null means no
        /// highlight and no arrow.
        /// </summary>
        public RectTransform Item { get; private set; }
        public bool ShowArrow { get; private set; }
        
        /// <summary>
        /// When true the explanation window's confirm button completes the step, but only if the
        /// step also has explanation text.
        /// </summary>
        public bool StepCompleteButtonEnabled { get; private set; }


        public InitializationOptions(RectTransform item, bool clickBlockerEnabled, bool clickBlockerDark, bool stepCompleteButtonEnabled, bool showArrow, RectTransform clickBlockerCover)
        {
            ClickBlockerDark = clickBlockerDark;
            ClickBlockerEnabled = clickBlockerEnabled;
            ClickBlockerCover = clickBlockerCover;
            Item = item;
            ShowArrow = showArrow;
            StepCompleteButtonEnabled = stepCompleteButtonEnabled;
        }

        /// <summary>
        /// All options default to false or null: no blocker, no highlight, no arrow, no confirm
        /// button.
        /// </summary>
        public InitializationOptions()
        { }

        /// <summary>
        /// Setters return this so overrides can adjust a base class's options in a chain.
        /// </summary>
        public InitializationOptions SetClickBlockerEnabled(bool enabled)
        {
            ClickBlockerEnabled = enabled;
            return this;
        }

        public InitializationOptions SetClickBlockerDark(bool enabled)
        {
            ClickBlockerDark = enabled;
            return this;
        }

        public InitializationOptions SetShowArrow(bool enabled)
        {
            ShowArrow = enabled;
            return this;
        }

        public InitializationOptions SetStepCompleteButtonEnabled(bool enabled)
        {
            StepCompleteButtonEnabled = enabled;
            return this;
        }

        public InitializationOptions SetClickBlockerCover(RectTransform cover)
        {
            ClickBlockerCover = cover;
            return this;
        }

        public InitializationOptions SetItem(RectTransform item)
        {
            Item = item;
            return this;
        }
    }

    /// <summary>
    /// The base class for all steps in the tutoial manager.
    /// </summary>
    public abstract class TutorialStep : MonoBehaviour
    {
        [SerializeField, TextArea(3, 20)]
        private string explanation = string.Empty;

        [SerializeField]
        private SnapDir expDir;
        
        /// <summary>
        /// Unsupported platforms complete the step immediately instead of showing it.
        /// </summary>
        [SerializeField]
        private SupportedPlatform SupportedPlatform;
        
        /// <summary>
        /// Event called when the user completes the step, the tutorial manager starts the next tutorial step on this event.
        /// </summary>
        public UnityEvent stepCompleted = new UnityEvent();

        /// <summary>
        /// Intended to be used in child classes, override this to initialized your step.
        /// Such as fading in the click blocker and highlighting an item.
        /// You must return an initialization options object so that we can setup the UI for your class. Don't do anything weird to your UI, and use the return object instead.
        /// </summary>
        /// <returns>The options to initalize the tutorial UI.</returns>
        protected virtual InitializationOptions Initialize()
        {
            return new InitializationOptions();
        }

        /// <summary>
        /// Intended to be used in child classes, override this to clean up your step when it is completed or cancelled.
        /// Such as removing any event listeners from this step.
        /// </summary>
        protected virtual void CleanUp()
        {
        }
        
        /// <summary>
        /// Call when the step is complete, Intended to be called from within child classes.
        /// </summary>
        protected void StepComplete()
        {
            // Cleanup runs before the event so listeners are removed before the manager starts the
            // next step.
            EndStep();
            stepCompleted.Invoke();
        }

        /// <summary>
        /// Intended to be overridden by children, override when this class is ready to do listeners or other things
        /// </summary>
        protected virtual void StepStarted() { }
        
        /// <summary>
        /// Called when the tutorial manager cancels the step, such as the user pressing the end tutorial popup button.
        /// </summary>
        protected virtual void StepCancelled()
        {
            // Only coroutines are stopped here; listener removal happens afterwards in EndStep via
            // CleanUp.
            StopAllCoroutines();
        }

        
        /// <summary>
        /// Perform any on start method logic, and start the step, DO NOT override
        /// </summary>
        public void BeginStep()
        {
            // A platform value without a case here falls through and the step runs everywhere.
            switch (SupportedPlatform)
            {
                case GenericSteps.SupportedPlatform.Desktop:
                    if (!Platform.Desktop) goto OnUnsupportedPlatform;
                    break;
                case GenericSteps.SupportedPlatform.iOS:
                    if (!Platform.iOS) goto OnUnsupportedPlatform;
                    break;
                case GenericSteps.SupportedPlatform.Android:
                    if (!Platform.Android) goto OnUnsupportedPlatform;
                    break;
                case GenericSteps.SupportedPlatform.iOSOrDesktop:
                    if (!Platform.Desktop && !Platform.iOS) goto OnUnsupportedPlatform;
                    break;
                case GenericSteps.SupportedPlatform.Windows:
                    if (!Platform.Windows) goto OnUnsupportedPlatform;
                    break;
                case GenericSteps.SupportedPlatform.OSX:
                    if (!Platform.OSX) goto OnUnsupportedPlatform;
                    break;
            }
            
            // Initialize must run before any UI setup, since every call below reads these options.
            InitializationOptions initOptions = Initialize();
            
            ClickBlocker.Instance.SetEnabled(initOptions.ClickBlockerEnabled, initOptions.ClickBlockerDark, initOptions.ClickBlockerCover);
            ExplanationWindow.Instance.SetStepCompleteEnabled(initOptions.StepCompleteButtonEnabled);

            if (initOptions.Item != null) HighlightManager.Instance.HighlightItem(initOptions.Item);
            else HighlightManager.Instance.StopHighlighting();

            // if not explanation exists then don't show an explanation yo
            if (explanation != string.Empty)
            {
                if (initOptions.StepCompleteButtonEnabled)
                {
                    // Added only when the window is shown; EndStep removes it unconditionally,
                    // which is harmless when it was never added.
                    ExplanationWindow.Instance.confirmButtonPressed.AddListener(StepComplete);
                }
                
                ExplanationWindow.Instance.Show(initOptions.Item, expDir, explanation, initOptions.StepCompleteButtonEnabled);
                // A larger offset leaves room for the arrow between the window and the item.
                ExplanationWindow.Instance.offset = initOptions.ShowArrow ? 7.5f : 3; 
            }
            else
            {
                ExplanationWindow.Instance.Hide();
            }

            // No arrow means that we don't really have a direction that we can point to either.
            // So we just make sure that the TutorialArrow class isn't visible on the screen again.
            if (!initOptions.ShowArrow || initOptions.Item == null)
            {
                // Show is still called before Hide, presumably so the arrow's target and direction
                // are reset; with a null item it receives null.
                TutorialArrow.Instance.Show(initOptions.Item, expDir);
                TutorialArrow.Instance.Hide();
            }
            else
            {
                TutorialArrow.Instance.Show(initOptions.Item, expDir);
            }
                
            // Listeners are attached only after the UI is set up, so a child completing
            // immediately still sees a fully initialized step.
            StepStarted();
            return;
            
            // Skipped steps still raise stepCompleted so the manager advances instead of stalling.
            OnUnsupportedPlatform:
            StepComplete();
        }
        
        private void EndStep()
        {
            // Removing is needed because the confirm listener would otherwise fire StepComplete on
            // a later step's confirm press.
            ExplanationWindow.Instance.confirmButtonPressed.RemoveListener(StepComplete);
            CleanUp();
        }

        /// <summary>
        /// Called when the tutorial manager cancels this step tutorial step, perform any logic in child classes with StepCancelled
        /// </summary>
        public void CancelStep()
        {
            // Child cancel logic runs before CleanUp removes listeners.
            StepCancelled();
            EndStep();
        }
    }
}
