/*
 * Lists the tutorials and starts the chosen one. Awake connects every child TutorialListItem to
 * the click handler, wires the start button and keeps the "show on start" toggle in sync with the
 * presentation repository. Clicking an item makes it the only selected one and shows its length
 * and description. Starting closes the window and passes the chosen tutorial to the manager.
 * Closing the window saves the toggle's value back to the repository.
 */
using System;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Tutorial.Tutorials;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Tutorial.UI {
  public class TutorialWindow : ShiftWindow {
    [SerializeField]
    private TutorialsManager manager;
    [SerializeField]
    private Toggle toggle;
    [SerializeField]
    private TMP_Text time;
    [SerializeField]
    private TMP_Text description;
    [SerializeField]
    private Button startTutorialButton;

    private Tutorials.Tutorial _activeTutorial;
    private TutorialListItem[] _tutorials;

    private void Awake() {
      base.Awake();
      _tutorials = GetComponentsInChildren<TutorialListItem>();
      foreach (var item in _tutorials) {
        item.tutorialItemClicked.AddListener(OnTutorialItemClicked);
      }

      startTutorialButton.onClick.AddListener(StartTutorial);
      App.Cells.PDb.Cells.Repository.Subscribe(OnPdbChanged);
      // Called once here so the toggle shows the stored value before any change arrives.
      OnPdbChanged();

      // Selects the first list item by default; with no items, indexing throws.
      OnTutorialItemClicked(_tutorials[0]);
    }

    public override void Close() {
      base.Close();
      // The toggle is saved only on close, so changes while the window is open are not stored
      // until then.
      App.DbUtils.UpdatePDb(rep => { rep.ShowTutorialWindowOnStart = toggle.isOn; });
    }

    private void OnPdbChanged() {
      var repo = App.Cells.PDb.Cells.Repository.Value;
      toggle.isOn = repo.ShowTutorialWindowOnStart;
    }

    private void OnTutorialItemClicked(TutorialListItem item) {
      _activeTutorial = item.Tutorial;
      foreach (var tutListItem in _tutorials) {
        // Exactly the clicked item ends up selected.
        tutListItem.Selected = tutListItem == item;
      }
      // Adds "s" only when minutes is not 1: 1 gives "~ 1 Minute", 5 gives "~ 5 Minutes" and 0
      // gives "~ 0 Minutes".
      time.text = $"~ {item.Tutorial.minutes} Minute{(item.Tutorial.minutes != 1 ? "s" : "")}";
      description.text = item.Tutorial.description;
    }

    private void StartTutorial() {
      // The window closes before the tutorial begins, and the tutorial's own Cleanup closes a
      // window again when it ends.
      CWindowManager.Instance.CloseWindow();
      manager.BeginTutorial(_activeTutorial);
    }
  }
}
