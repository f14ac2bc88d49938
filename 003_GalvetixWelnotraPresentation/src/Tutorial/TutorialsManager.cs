/*
 * Runs one tutorial at a time. BeginTutorial records the tutorial, switches the shared
 * TutorialMode cell on and listens for the tutorial's completion. The quit button goes through
 * EndTutorial into the same completion path. OnTutorialModeChanged reacts to that cell: it shows
 * or hides the overlay canvas and the quit button, and it clears the tutorial UI singletons when
 * the mode turns off. After completion, the tutorials window reopens one frame later.
 */
using System.Collections;
using Galvetix.Welnotra.Presentation.Tutorial.Tutorials;
using Galvetix.Welnotra.Presentation.Tutorial.UI;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial
{
    public class TutorialsManager : MonoBehaviour
    {
        [SerializeField] private GameObject tutorialsWindow;
        [SerializeField] private CanvasGroup tutorialsCanvas;
        [SerializeField] private UnityEngine.UI.Button quitTutorialButton;
        /// <summary>
        /// Null whenever no tutorial is running, so EndTutorial ignores quit presses when nothing
        /// is active.
        /// </summary>
        public Tutorials.Tutorial ActiveTutorial { get; private set; }

        private void Start()
        {
            quitTutorialButton.onClick.AddListener(EndTutorial);
            App.Cells.Db.Cells.TutorialMode.Subscribe(OnTutorialModeChanged, true);
        }

        private void OnDestroy()
        {
            App.Cells.Db.Cells.TutorialMode.Unsubscribe(OnTutorialModeChanged);
        }

        public void BeginTutorial(Tutorials.Tutorial tutorial)
        {
            ActiveTutorial = tutorial;
            App.Cells.Db.Cells.TutorialMode.Update(true);
            tutorial.tutorialCompleted.AddListener(OnTutorialCompleted);
            tutorial.BeginTutorial();
        }

        public void EndTutorial()
        {
            if(ActiveTutorial == null) return;
            ActiveTutorial.EndTutorial();
            // Completion handling is called here directly, so quitting tears down the same way as
            // finishing.
            OnTutorialCompleted(ActiveTutorial);
        }

        private void HideAll() {
            ClickBlocker.Instance.SetEnabled(false, false);
            ExplanationWindow.Instance.Hide();
            HighlightManager.Instance.StopHighlighting();
            TutorialArrow.Instance.Hide();
        }

        private void OnTutorialCompleted(Tutorials.Tutorial tutorial)
        {
            ActiveTutorial = null;
            Window.CWindowManager.Instance.CloseWindow();
            tutorial.tutorialCompleted.RemoveListener(OnTutorialCompleted);
            HideAll();
            App.Cells.Db.Cells.TutorialMode.Update(false);
            Debug.Log("Tutorial Completed");
            // The coroutine delays opening by a frame, so it happens after the CloseWindow call
            // above instead of in the same frame.
            StartCoroutine(OpenTutorialWindow());
        }
        
        private void OnTutorialModeChanged() {
            bool visible = App.Cells.Db.Cells.TutorialMode.Value;
            tutorialsCanvas.alpha = visible ? 1 : 0;
            quitTutorialButton.gameObject.SetActive(visible);
            
            if (!visible) {
                HideAll();
            }
        }
        
        private IEnumerator OpenTutorialWindow() {
            yield return null;
            Window.CWindowManager.Instance.OpenWindow(tutorialsWindow, 0f, 0.98f);
        }
    }
}
