/*
 * Runs a tutorial as an ordered sequence of child TutorialStep components. BeginTutorial builds
 * fresh tutorial databases, resets the UI state and starts step 0. Each step's completion calls
 * NextStep, which starts the following step. After the last step, NextStep records the tutorial as
 * completed on the server if it is new and sends an analytics event once that succeeds. It then
 * runs Cleanup and raises tutorialCompleted. EndTutorial cancels the running step and cleans up
 * without recording anything. Subclasses extend Initialize and Cleanup and should call the base
 * versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.Events;

namespace Galvetix.Welnotra.Presentation.Tutorial.Tutorials {
  /// <summary>
  /// The steps are found at Awake, so steps added as children later are not part of the sequence.
  /// </summary>
  public class Tutorial : MonoBehaviour {
    public TutorialId tutorialId;
    public string title;
    public int minutes;
    [TextArea(10, 10)]
    public string description;
    public UnityEvent<Tutorial> tutorialCompleted;

    private TutorialStep[] _steps;
    /// <summary>
    /// Holds -1 before the first start; once the last step completes it equals _steps.Length.
    /// </summary>
    private int _current = -1;

    public bool IsActive { get; private set; }

    private void Awake() {
      // GetComponentsInChildren returns components in hierarchy order, which sets the order of the
      // steps.
      _steps = GetComponentsInChildren<TutorialStep>();
      foreach (var step in _steps) {
        step.stepCompleted.AddListener(NextStep);
      }
    }

    public void BeginTutorial() {
      IsActive = true;
      Initialize();
      // Initialize runs first, so the tutorial databases are in place before step 0 begins.
      _current = 0;
      BeginCurrentStep();
    }

    public void EndTutorial() {
      if (!IsActive) {
        Debug.LogWarning("Trying to end inactive tutorial");
        return;
      }
      IsActive = false;
      // This guard skips cancelling when no step is running, either before the first start or
      // after all steps have finished.
      if (_current > -1 && _current < _steps.Length) {
        _steps[_current].CancelStep();
      }
      Cleanup();
    }

    public void NextStep() {
      if (!IsActive) {
        Debug.LogWarning("Trying to move to next step of inactive tutorial");
        return;
      }
      _current++;
      // The step is begun before the end check, and past the last index BeginCurrentStep does
      // nothing. For example, with 3 steps, finishing step 2 sets _current to 3, nothing begins,
      // and the completion branch runs.
      BeginCurrentStep();
      if (_current >= _steps.Length) {
        IsActive = false;
        var completedTutorials = App.Cells.Db.Cells.AccountData.Value.TutorialsCompleted;
        // The server update is sent only when this tutorial's id is not already recorded. The list
        // sent is the existing ids with this id appended.
        if (!completedTutorials.Contains((int) tutorialId)) {
          App.PersistentGameObjectSingleton<CymasphereServer>.Instance
            .UpdateTutorialsCompleted(completedTutorials.Append((int) tutorialId))
            .Then(() => {
              // The analytics event is sent only after the server update succeeds and never in the
              // editor. A failed update is only logged as a warning.
              if (!App.Platform.IsEditor) {
                var service = AnalyticsService.Instance;
                service.CustomData("tutorialCompleted", new Dictionary<string, object> {
                  {"username", App.DbUtils.AccountData.Username},
                  {"tutorialId", (int) tutorialId}
                });
              }
            })
            .Catch(Debug.LogWarning);
        }

        // Cleanup runs before listeners hear of completion, so they see the reset state.
        Cleanup();
        tutorialCompleted.Invoke(this);
      }
    }

    protected virtual void Cleanup() {
      // Stops voice leading and leaves bank edit mode inside one transaction, then closes the
      // current window.
      App.Services.Get<CellTree>().Transact(() => {
        App.Cells.Audio.Cells.ActionToDispatch.UpdateTransaction(new StopAndResetVoiceLeadAction());
        App.Cells.PDb.Cells.BankEditModeSink.UpdateTransaction(false);
      });

      CWindowManager.Instance.CloseWindow();
    }

    protected virtual void Initialize() {
      // Each run starts from a default repository, keeping only the MIDI devices from the current
      // database.
      var newDb = Repository.DefaultWithFreeBanks();
      newDb.ActivePalette.APSetting.MidiDevices.Value = App.Cells.Db.Cells.MidiDevices.Value;
      App.DbUtils.TutorialDb.Repository.Value = newDb;
      var newPdb = App.DbUtils.DefaultTutorialPdb();
      App.DbUtils.TutorialPDb.Repository.Value = newPdb;
      App.Services.Get<CellTree>()
        .Transact(() => {
          // The cells receive new Repository and PresentationRepository objects built from the new
          // data, alongside the bank-edit reset, the palette-layer lock and the voice-lead stop in
          // the same transaction.
          App.Cells.Db.Cells.TutorialRepository.UpdateTransaction(new Repository(newDb));
          App.Cells.PDb.Cells.TutorialRepository.UpdateTransaction(new PresentationRepository(newPdb));
          App.Cells.PDb.Cells.BankEditModeSink.UpdateTransaction(false);
          App.Cells.PDb.UpdateActiveLayerTransaction(l => l.SetLayer(Domain.DataStructs.Layer.Palette).SetLocked(true));
          App.Cells.Audio.Cells.ActionToDispatch.UpdateTransaction(new StopAndResetVoiceLeadAction());
        });
    }


    private void BeginCurrentStep() {
      if (_current > -1 && _current < _steps.Length) {
        _steps[_current].BeginStep();
      }
    }
  }
}
