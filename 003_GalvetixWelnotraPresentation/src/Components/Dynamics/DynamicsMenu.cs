/*
 * Window that edits the dynamics settings of the active palette and mirrors them in sliders,
 * labels, a swell switch and a sine wave preview. Start fixes slider ranges, hooks each control to
 * a handler that writes one field through UpdateModel, and subscribes to the dynamics cell. When
 * that cell changes, OnDynamicsChanged pushes the values back into the controls with writes
 * suppressed, so the value-changed callbacks fired by setting a slider do not write the same
 * values back to the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Setup;
using Galvetix.Welnotra.Presentation.Window;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Dynamics {
  public class DynamicsMenu : ShiftWindow {
    [SerializeField] public APLayerSelect layerSelect;
    [SerializeField] public TMP_InputField centerValue;
    [SerializeField] public SliderManager centerSlider;
    [SerializeField] public TMP_InputField rangeValue;
    [SerializeField] public Slider rangeSlider;
    [SerializeField] public Slider amplitudeSlider;
    [SerializeField] public Slider positionSlider;
    [SerializeField] public Slider beatsSlider;
    [SerializeField] public SineWave wave;
    [SerializeField] public SwitchManager swellEnabled;
    [SerializeField] public TMP_Text[] beats;
    [SerializeField] private GameObject swellCover;
    /// <summary>
    /// Set while OnDynamicsChanged fills the controls; UpdateModel returns early while it is true.
    /// </summary>
    private bool _ignoreUpdate;

    private bool _initialized;

    /// <summary>
    /// These ranges match the scaling in OnDynamicsChanged: depth 0 to 64 becomes amplitude 0 to 1
    /// and position 0 to 360 becomes a 0 to 1 phase.
    /// </summary>
    protected override IEnumerator Start() {
      centerSlider.mainSlider.minValue = 0;
      centerSlider.mainSlider.maxValue = 127;
      
      rangeSlider.minValue = 0;
      rangeSlider.maxValue = 127;

      amplitudeSlider.minValue = 0;
      amplitudeSlider.maxValue = 64;

      beatsSlider.minValue = 4;
      beatsSlider.maxValue = 64;
      beatsSlider.wholeNumbers = true;

      positionSlider.wholeNumbers = true;
      positionSlider.minValue = 0;
      positionSlider.maxValue = 360;

      layerSelect.accountSelected.AddListener(OnAccountSelected);
      layerSelect.paletteSelected.AddListener(OnPaletteSelected);
      centerSlider.mainSlider.onValueChanged.AddListener(OnCenterSliderChanged);
      rangeSlider.onValueChanged.AddListener(OnRangeSliderChanged);
      amplitudeSlider.onValueChanged.AddListener(OnAmplitudeSliderChanged);
      beatsSlider.onValueChanged.AddListener(OnBeatsSliderChanged);
      positionSlider.onValueChanged.AddListener(OnPositionChanged);
      swellEnabled.OnEvents.AddListener(OnSwellToggled);
      swellEnabled.OffEvents.AddListener(OnSwellToggled);

      // OnDynamicsChanged is the path that copies the model into the controls, here and from
      // OnEnable.
      App.Cells.Db.Cells.Dynamics.Subscribe(OnDynamicsChanged, true);

      App.PersistentGameObjectSingleton<Metronome>.Instance.bpmChanged.AddListener(OnBPMChanged);

      yield return base.Start();

      // Set only after the base start finishes, so OnEnable does not refresh controls before
      // ranges and listeners are in place.
      _initialized = true;
    }

    private void OnEnable() {
      if (_initialized) {
        OnDynamicsChanged();
      }
    }

    private void OnDestroy() {
      App.Cells.Db.Cells.Dynamics.Unsubscribe(OnDynamicsChanged);
    }

    /// <summary>
    /// update receives the dynamics of the active palette's setting inside App.DbUtils.UpdateDb, so
    /// every handler writes through this one path.
    /// </summary>
    public void UpdateModel(Action<FollowValue<Domain.Repository.Values.Dynamics>> update) {
      if (_ignoreUpdate) {
        return;
      }

      App.DbUtils.UpdateDb(rep => {
        update(rep.ActivePalette.APSetting.Dynamics);
      }, false);
    }

    private void OnAccountSelected() {
      // Choosing the account sets Follow; choosing the palette in OnPaletteSelected clears it.
      UpdateModel(dynamics => { dynamics.Follow = true; });
    }

    private void OnAmplitudeSliderChanged(float amp) {
      UpdateModel(dynamics => { dynamics.Value.Depth = (int) amp; });
    }

    private void OnBeatsSliderChanged(float value) {
      UpdateModel(dynamics => { dynamics.Value.Length = (int) value; });
    }

    private void OnBPMChanged(int bpm) {
      // The wave tempo is read from the SequencerBPM cell, not from the bpm argument.
      wave.bpm = App.Cells.Db.Cells.SequencerBPM.Value;
    }

    private void OnCenterSliderChanged(float center) {
      UpdateModel(dynamics => { dynamics.Value.Velocity = (int) center; });
    }

    private void OnDynamicsChanged() {
      var dynamics = App.Cells.Db.Cells.Dynamics.Value.Value;

      _ignoreUpdate = true;

      layerSelect.SetFollowing(App.Cells.Db.Cells.Dynamics.Value.Follow);

      centerValue.text = dynamics.Velocity.ToString();
      centerSlider.mainSlider.value = dynamics.Velocity;

      rangeValue.text = dynamics.Deviation.ToString();
      rangeSlider.value = dynamics.Deviation;

      amplitudeSlider.value = dynamics.Depth;
      beatsSlider.value = dynamics.Length;
      positionSlider.value = dynamics.Position;
      // isOn is assigned directly, so UpdateUI is called to redraw the switch.
      swellEnabled.isOn = dynamics.SwellEnabled;
      swellEnabled.UpdateUI();

      wave.amplitude = dynamics.Depth / 64f;
      wave.beats = dynamics.Length;
      wave.position = dynamics.Position / 360F;
      // The cover is shown while swell is off.
      swellCover.SetActive(!dynamics.SwellEnabled);

      // Label 0 keeps its scene text; label i shows Length scaled by (i+1)/beats.Length and
      // rounded. With 5 labels and Length 16, labels 1 to 4 read 7, 10, 13 and 16.
      for (var i = 1; i < beats.Length; i++) {
        beats[i].text = Mathf.RoundToInt(Mathf.Lerp(1, dynamics.Length, (i + 1f) / beats.Length)).ToString();
      }

      _ignoreUpdate = false;
    }

    private void OnPaletteSelected() {
      UpdateModel(dynamics => { dynamics.Follow = false; });
    }

    private void OnPositionChanged(float pos) {
      UpdateModel(d => { d.Value.Position = (int) pos; });
    }

    private void OnRangeSliderChanged(float range) {
      UpdateModel(dynamics => { dynamics.Value.Deviation = (int) range; });
    }

    private void OnSwellToggled() {
      // OnEvents and OffEvents both land here, and the switch's current isOn is stored.
      UpdateModel(dynamics => { dynamics.Value.SwellEnabled = swellEnabled.isOn; });
    }
  }
}
