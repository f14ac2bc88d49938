/*
 * Runs the startup sequence of the main screen. Both canvases start hidden and appear after one
 * second; a second later the synth window closes if one is assigned. Next, the Android MIDI
 * reminder, initial theme selection and tutorial windows are queued, in that order, as the stored
 * flags allow. Pro-cover click events open the upgrade window. The subscription to the pro flag is
 * made only at the end of the coroutine, so pro changes during those first seconds reach no
 * handler here.
 */
using System.Collections;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.App.Events;
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.Presentation.Components.Audio;
using Galvetix.Welnotra.Presentation.Components.Sequencer;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Setup {
public class Startup : Animated {
  [SerializeField] protected SynthWindow synthWindow;
  [SerializeField] protected CanvasGroup cymasphereCanvas;
  [SerializeField] protected CanvasGroup windowCanvas;
  [SerializeField] protected GameObject tutorialWindow;
  [SerializeField] protected GameObject upgradeProWindow;
  [SerializeField] private GameObject droidMidiReminder;
  [SerializeField] protected GameObject initialThemeSelectionWindow;

  protected void Start() {
    droidMidiReminder.ShouldNotBeNull();
    cymasphereCanvas.alpha = 0;
    windowCanvas.alpha = 0;
    EventManager.EventSent += EventManagerOnEventSent;
    StartCoroutine(WaitToEnableCanvases());
  }

  private void EventManagerOnEventSent(IEventData eventData) {
    // The window opens at the left edge, near the top of the screen.
    if (eventData is ProCoverClickedEvent)
      CWindowManager.Instance.OpenWindow(upgradeProWindow, normalizedPosX: 0, normalizedPosY: 0.98f);
  }

  /// <summary>
  /// Any change closes the current window first; the app quits only when pro goes from true to
  /// false while tutorial mode was off both before and after.
  /// </summary>
  private void OnProChanged() {
    CWindowManager.Instance.CloseWindow();
    var pro = Db.Cells.Pro;
    if (pro is {Value: false, PrevValue: true}) {
      var tutMode = Db.Cells.TutorialMode;
      if (tutMode is {Value: false, PrevValue: false}) Application.Quit();
    }
  }

  private IEnumerator WaitToEnableCanvases() {
    yield return new WaitForSeconds(1);
    cymasphereCanvas.alpha = 1;
    windowCanvas.alpha = 1;

    if (synthWindow != null) {
      yield return new WaitForSeconds(1);
      synthWindow.Close();
    }

    // The preference defaults to 1, so the reminder keeps showing until another value is stored
    // under that key.
    if (Platform.Android && PlayerPrefs.GetInt("ShowDroidMidiReminder", 1) == 1)
      CWindowManager.Instance.QueueWindow(droidMidiReminder);

    if (PDb.Cells.Repository.Value.ShowInitialThemeSelection)
      CWindowManager.Instance.QueueWindow(initialThemeSelectionWindow);

    if (PDb.Cells.ShowTutorialWindowOnStart.Value)
      CWindowManager.Instance.QueueWindow(tutorialWindow);

    Db.Cells.Pro.Subscribe(OnProChanged);
  }
}
}
