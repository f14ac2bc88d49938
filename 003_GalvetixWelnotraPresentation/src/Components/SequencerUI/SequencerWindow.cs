/*
 * Binds a Unity panel of sliders, dropdowns, toggles and buttons to the sequencer settings of the
 * active palette. Start wires each widget to a handler, and most handlers send their change
 * through UpdateSequencer or UpdateFollow into App.DbUtils.UpdateDb. Start also subscribes to the
 * sequencer cell and the DAW sync device cell. When the stored sequencer changes,
 * OnSequencerChanged copies the stored values back into the widgets, with _ignoreUpdate raised so
 * that widget events fired by that refresh are not written back as edits. The DAW sync device list
 * is built from MIDI input devices, and the chosen device is stored separately through UpdatePDb.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer;
using Galvetix.Welnotra.Utils.Assertions;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Tuplet = Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Tuplet;

namespace Galvetix.Welnotra.Presentation.Components.SequencerUI
{
    public class SequencerWindow : MonoBehaviour
    {
        /// <summary>
        /// Raises accountSelected and paletteSelected, which set the stored Follow flag, and
        /// displays that flag again through SetFollowing.
        /// </summary>
        [SerializeField] private APLayerSelect     apLayerSelect;
        [SerializeField] private Michsky.UI.ModernUIPack.SwitchManager enabledSwitch;
        /// <summary>
        /// Shown while DAW sync is on, covering the BPM controls.
        /// </summary>
        [SerializeField] private GameObject        bpmCover;
        [SerializeField] private SliderManager     bpmSlider;
        [SerializeField] private TMP_InputField    bpmInput;
        [SerializeField] private SliderManager     notesSlider;
        [SerializeField] private TMP_Dropdown      directionDropdown;
        [SerializeField] private SliderManager     deviationSlider;
        [SerializeField] private SliderManager     sustainSlider;
        [SerializeField] private TMP_Text          sustainValueText;
        /// <summary>
        /// Shown in place of sustainValueText when the stored Sustain is 0.
        /// </summary>
        [SerializeField] private GameObject        sustainInfinite;
        [SerializeField] private Button            latchButton;
        [SerializeField] private Button            loopButton;
        [SerializeField] private Button            includeBassButton;
        [SerializeField] private Toggle            dawSync;
        [SerializeField] private Button            closeDawSyncSettingsWindowArea;
        [SerializeField] private GameObject        dawSyncSettingsWindow;
        [SerializeField] private Button            dawSyncSettingsButton;
        [SerializeField] private TMP_InputField    ppqn;
        [SerializeField] private TMP_Dropdown      dawSyncDeviceDropdown;
        [SerializeField] private TMP_Dropdown      tupletDropdown;
        [SerializeField] private Toggle            continuePlaying;
        [SerializeField] private SliderManager     swing;
        [SerializeField] private Button            swingTriplet;
        [SerializeField] private Button            swingGolden;
        [SerializeField] private Button            swingQuint;
        [SerializeField] private Button            swingSept;
        [SerializeField] private Button            swingStraight;
        /// <summary>
        /// Shown while the sequencer is disabled.
        /// </summary>
        [SerializeField] private GameObject        disabledCover;

        /// <summary>
        /// Upper bound of the notes slider, which writes Subdivisions, so Subdivisions can be set
        /// from 1 to 11 here.
        /// </summary>
        public const int MaxNotesValue = 11;
        /// <summary>
        /// Scale between the sustain slider position and the stored Sustain: slider position 5 is
        /// stored as 50, and a stored 30 shows at position 3.
        /// </summary>
        private const int ArpIncrements = 10;
        /// <summary>
        /// True while widgets are being refreshed from stored state; UpdateSequencer, UpdateFollow
        /// and DAWSyncDeviceDropdownChanged return early while it is set.
        /// </summary>
        private bool _ignoreUpdate;

        public void Start()
        {
            // Asserts that the serialized references below are assigned before any listener is
            // attached to them.
            this.apLayerSelect.ShouldNotBeNull();
            this.enabledSwitch.ShouldNotBeNull();
            this.bpmCover.ShouldNotBeNull();
            this.bpmSlider.ShouldNotBeNull();
            this.bpmInput.ShouldNotBeNull();
            this.notesSlider.ShouldNotBeNull();
            this.directionDropdown.ShouldNotBeNull();
            this.deviationSlider.ShouldNotBeNull();
            this.sustainSlider.ShouldNotBeNull();
            this.sustainValueText.ShouldNotBeNull();
            this.latchButton.ShouldNotBeNull();
            this.loopButton.ShouldNotBeNull();
            this.dawSync.ShouldNotBeNull();
            this.dawSyncDeviceDropdown.ShouldNotBeNull();
            this.closeDawSyncSettingsWindowArea.ShouldNotBeNull();
            this.dawSyncSettingsWindow.ShouldNotBeNull();
            this.dawSyncSettingsButton.ShouldNotBeNull();
            this.ppqn.ShouldNotBeNull();
            this.tupletDropdown.ShouldNotBeNull();
            this.continuePlaying.ShouldNotBeNull();
            this.swing.ShouldNotBeNull();

            this.apLayerSelect.accountSelected.AddListener(this.ToAccount);
            this.apLayerSelect.paletteSelected.AddListener(this.ToPalette);
            // The notes slider range is set here in code rather than taken from the scene.
            this.notesSlider.mainSlider.minValue = 1;
            this.notesSlider.mainSlider.maxValue = MaxNotesValue;

            // Direction options are every name in SortOrderExtensions.Names except Locked, ordered
            // by key; OnDirectionChanged maps the selection back through the same Names table.
            this.directionDropdown.ClearOptions();
            this.directionDropdown.AddOptions(SortOrderExtensions.Names
                                                                 .Where(kv => kv.Key != SortOrder.Locked)
                                                                 .OrderBy(kv => kv.Key)
                                                                 .Select(kv => kv.Value)
                                                                 .ToList());

            // Both subscriptions are removed in OnDestroy.
            App.Cells.Db.Cells.Sequencer.Subscribe(this.OnSequencerChanged);
            App.Cells.PDb.Cells.DAWSyncDevice.Subscribe(this.DAWSyncDeviceChanged);

            // On and Off both route to OnEnabledChanged, which flips the stored Enabled value
            // instead of reading the switch state.
            this.enabledSwitch.OnEvents.AddListener(this.OnEnabledChanged);
            this.enabledSwitch.OffEvents.AddListener(this.OnEnabledChanged);
            // BPM text is committed only on submit, not on each keystroke.
            this.bpmInput.onSubmit.AddListener(OnBPMInputChanged);
            this.bpmSlider.mainSlider.onValueChanged.AddListener(OnBpmSliderChanged);
            this.notesSlider.mainSlider.onValueChanged.AddListener(OnNotesChanged);
            this.deviationSlider.mainSlider.onValueChanged.AddListener(OnDeviationChanged);
            this.sustainSlider.mainSlider.onValueChanged.AddListener(OnSustainChanged);
            this.directionDropdown.onValueChanged.AddListener(OnDirectionChanged);
            this.latchButton.onClick.AddListener(OnLatchClicked);
            this.loopButton.onClick.AddListener(OnLoopClicked);
            this.includeBassButton.onClick.AddListener(OnIncludeBassButton);

            this.dawSync.onValueChanged.AddListener(DawSyncToggled);
            this.tupletDropdown.onValueChanged.AddListener(TupletDropdownChanged);

            this.dawSyncSettingsButton.onClick.AddListener(OpenDAWSyncSettingsWindow);
            this.closeDawSyncSettingsWindowArea.onClick.AddListener(CloseDawSyncSettingsWindow);
            this.dawSyncDeviceDropdown.onValueChanged.AddListener(this.DAWSyncDeviceDropdownChanged);

            this.continuePlaying.onValueChanged.AddListener(this.ContinuePlayingChanged);
            this.ppqn.onSubmit.AddListener(this.PPQNChanged);

            // The swing slider is set to round its values, and SwingChanged also truncates them to
            // int.
            this.swing.useRoundValue = true;
            this.swing.mainSlider.onValueChanged.AddListener(this.SwingChanged);
            // Preset buttons write fixed swing constants defined on Sequencer.
            this.swingTriplet.onClick.AddListener(() => this.SwingSpecific(Domain.Repository.Values.Sequencer.Sequencer.SwingTriplet));
            this.swingGolden.onClick.AddListener(() => this.SwingSpecific(Domain.Repository.Values.Sequencer.Sequencer.SwingGoldenRatio));
            this.swingQuint.onClick.AddListener(() => this.SwingSpecific(Domain.Repository.Values.Sequencer.Sequencer.SwingQuintuplet));
            this.swingSept.onClick.AddListener(() => this.SwingSpecific(Domain.Repository.Values.Sequencer.Sequencer.SwingSeptuplet));
            this.swingStraight.onClick.AddListener(() => this.SwingSpecific(Domain.Repository.Values.Sequencer.Sequencer.SwingStraight));
        }

        /// <summary>
        /// Hides the DAW sync settings popup so it does not reappear open when the panel is enabled
        /// again.
        /// </summary>
        private void OnDisable()
        {
            this.dawSyncSettingsWindow.SetActive(false);
        }

        private void OnDestroy()
        {
            // Stops the cells from calling back into this destroyed component.
            App.Cells.Db.Cells.Sequencer.Unsubscribe(this.OnSequencerChanged);
            App.Cells.PDb.Cells.DAWSyncDevice.Unsubscribe(this.DAWSyncDeviceChanged);

            this.enabledSwitch.OnEvents.RemoveListener(this.OnEnabledChanged);
            this.enabledSwitch.OffEvents.RemoveListener(this.OnEnabledChanged);
            this.bpmInput.onValueChanged.RemoveListener(OnBPMInputChanged);
            this.bpmSlider.mainSlider.onValueChanged.RemoveListener(OnBpmSliderChanged);
            this.notesSlider.mainSlider.onValueChanged.RemoveListener(OnNotesChanged);
            this.deviationSlider.mainSlider.onValueChanged.RemoveListener(OnDeviationChanged);
            this.sustainSlider.mainSlider.onValueChanged.RemoveListener(OnSustainChanged);
            this.directionDropdown.onValueChanged.RemoveListener(OnDirectionChanged);
            this.latchButton.onClick.RemoveListener(OnLatchClicked);
            this.loopButton.onClick.RemoveListener(OnLoopClicked);
            this.includeBassButton.onClick.RemoveListener(OnIncludeBassButton);
        }

        private void CloseDawSyncSettingsWindow() => this.dawSyncSettingsWindow.SetActive(false);

        private void ContinuePlayingChanged(bool value) =>
            this.UpdateSequencer(s => s.ContinuePlaying = value);

        /// <summary>
        /// Rebuilds the device dropdown under the guard so that any dropdown event raised during
        /// the rebuild is not stored as a device choice.
        /// </summary>
        private void DAWSyncDeviceChanged()
        {
            this._ignoreUpdate = true;

            this.RefreshDevicesDropdown();

            this._ignoreUpdate = false;
        }

        private void DAWSyncDeviceDropdownChanged(int index)
        {
            if (this._ignoreUpdate) return;

            // Stores the device name taken from the option text, not the index, so the choice
            // still matches after the list is rebuilt in a different order.
            App.DbUtils.UpdatePDb(rep => rep.DAWSyncDevice = this.dawSyncDeviceDropdown.options[index].text);
        }

        private void DawSyncToggled(bool value) =>
            this.UpdateSequencer(s => s.DAWSync = value);

        /// <summary>
        /// Non-numeric text is ignored; a number outside MinBPM..MaxBPM is clamped, so an entry
        /// above MaxBPM is stored as MaxBPM.
        /// </summary>
        private void OnBPMInputChanged(string value)
        {
            if (int.TryParse(value, out int bpm))
                this.UpdateSequencer(a => a.BPM = Mathf.Clamp(bpm, Domain.Repository.Values.Sequencer.Sequencer.MinBPM, Domain.Repository.Values.Sequencer.Sequencer.MaxBPM));
        }

        /// <summary>
        /// The fractional part is dropped; the slider range is set to MinBPM..MaxBPM in
        /// OnSequencerChanged.
        /// </summary>
        private void OnBpmSliderChanged(float value) =>
            this.UpdateSequencer(a => a.BPM = (int)value);

        private void OnDeviationChanged(float value) =>
            this.UpdateSequencer(a => a.Deviation = (int)value);

        /// <summary>
        /// The index argument is unused; DropdownValue resolves the selected option against
        /// SortOrderExtensions.Names.
        /// </summary>
        private void OnDirectionChanged(int index) =>
            this.UpdateSequencer(a => a.Direction = this.directionDropdown.DropdownValue(SortOrderExtensions.Names));

        /// <summary>
        /// Each of these flips the stored flag, so the result depends on the stored value and not
        /// on the clicked widget's own state.
        /// </summary>
        private void OnEnabledChanged() => this.UpdateSequencer(a => a.Enabled = !a.Enabled);
        private void OnIncludeBassButton() => this.UpdateSequencer(a => a.IncludeBass = !a.IncludeBass);
        private void OnLatchClicked() => this.UpdateSequencer(a => a.Latch = !a.Latch);
        private void OnLoopClicked() => this.UpdateSequencer(a => a.Loop = !a.Loop);
        private void OnNotesChanged(float value) => this.UpdateSequencer(a => a.Subdivisions = (int)value);

        /// <summary>
        /// Reads the sequencer cell, whose Follow carries the account/palette follow flag and whose
        /// Value carries the settings. Most values are pushed with SetValueWithoutNotify. Plain
        /// assignments such as isOn and the swing value may fire handlers, and those handlers
        /// return early because the guard is set.
        /// </summary>
        private void OnSequencerChanged()
        {
            this._ignoreUpdate = true;

            var res      = App.Cells.Db.Cells.Sequencer.Value;
            var sequence = res.Value;

            this.apLayerSelect.SetFollowing(res.Follow);
            this.enabledSwitch.isOn = sequence.Enabled;
            this.enabledSwitch.UpdateUI();
            this.disabledCover.SetActive(!sequence.Enabled);
            this.bpmSlider.mainSlider.SetValueWithoutNotify(sequence.BPM);
            // The slider range comes from the Sequencer constants, the same bounds
            // OnBPMInputChanged clamps to.
            this.bpmSlider.mainSlider.minValue = Domain.Repository.Values.Sequencer.Sequencer.MinBPM;
            this.bpmSlider.mainSlider.maxValue = Domain.Repository.Values.Sequencer.Sequencer.MaxBPM;
            this.bpmInput.SetTextWithoutNotify($"{sequence.BPM}");
            this.notesSlider.mainSlider.SetValueWithoutNotify(sequence.Subdivisions);
            this.deviationSlider.mainSlider.SetValueWithoutNotify(sequence.Deviation);
            // A stored Sustain of 0 means infinite and is shown at slider position 90. Any other
            // value is divided by ArpIncrements, so a stored 40 shows at position 4.
            var sustain = sequence.Sustain == 0 ? 90f : sequence.Sustain / (float)ArpIncrements;
            this.sustainSlider.mainSlider.SetValueWithoutNotify(sustain);
            this.sustainInfinite.SetActive(sequence.Sustain == 0);
            this.sustainValueText.gameObject.SetActive(sequence.Sustain != 0);
            this.sustainValueText.text = $"{sequence.Sustain}%";
            this.directionDropdown.UpdateDropdownIndex(sequence.Direction.Name());
            // Button tints reflect the stored flags, each either white or gray.
            this.latchButton.image.color = !sequence.Latch ? Color.white : Color.gray;
            this.loopButton.image.color = sequence.Loop ? Color.white : Color.gray;
            this.includeBassButton.image.color = sequence.IncludeBass ? Color.white : Color.gray;

            this.dawSync.isOn = sequence.DAWSync;
            this.continuePlaying.isOn = sequence.ContinuePlaying;
            this.bpmCover.SetActive(sequence.DAWSync);

            // This index mapping mirrors TupletDropdownChanged; any value not listed shows as
            // index 0, which is None.
            this.tupletDropdown.SetValueWithoutNotify(
                sequence.Tuplet switch
                {
                    Tuplet.Third => 1,
                    Tuplet.Fifth => 2,
                    Tuplet.Sixth => 3,
                    Tuplet.Seventh => 4,
                    Tuplet.Ninth => 5,
                    Tuplet.Eleventh => 6,
                    Tuplet.None => 0,
                    _ => 0
                });


            this.ppqn.SetTextWithoutNotify($"{sequence.PPQN}");
            // Assigned through value, so SwingChanged fires here and returns early because the
            // guard is set.
            this.swing.mainSlider.value = sequence.Swing;

            this._ignoreUpdate = false;
        }

        /// <summary>
        /// Slider position 90 stands for infinite sustain and is stored as 0. Other positions are
        /// scaled by ArpIncrements, so position 7 is stored as 70.
        /// </summary>
        private void OnSustainChanged(float value) => this.UpdateSequencer(a =>
                                                   {
                                                       if ((int)value == 90)
                                                       {
                                                           a.Sustain = 0;
                                                           return;
                                                       }

                                                       a.Sustain = (int)value * ArpIncrements;
                                                   });

        /// <summary>
        /// The device list is rebuilt every time the window opens, so MIDI inputs connected since
        /// the last opening are listed.
        /// </summary>
        private void OpenDAWSyncSettingsWindow()
        {
            this.DAWSyncDeviceChanged();
            this.dawSyncSettingsWindow.SetActive(true);
        }

        private void PPQNChanged(string value)
        {
            // Non-numeric text is ignored; any parsed integer is stored as it is, without
            // clamping.
            if (int.TryParse(value, out int result))
                this.UpdateSequencer(s => s.PPQN = result);
        }

        /// <summary>
        /// Lists the names of MIDI input devices and selects the stored device; IndexOf returns -1
        /// when the stored name is not among the current inputs.
        /// </summary>
        private void RefreshDevicesDropdown()
        {
            var devices = MidiExtensions.Devices.Instance.Devices()
                                        .Where(d => d.IsInput)
                                        .Select(d => d.Name)
                                        .ToList();

            this.dawSyncDeviceDropdown.ClearOptions();
            this.dawSyncDeviceDropdown.AddOptions(devices);
            this.dawSyncDeviceDropdown.SetValueWithoutNotify(devices.IndexOf(App.Cells.PDb.Cells.DAWSyncDevice.Value));
        }

        private void SwingChanged(float swingValue) => this.UpdateSequencer(s => s.Swing = (int)swingValue);

        private void SwingSpecific(int value) => this.UpdateSequencer(s => s.Swing = value);

        /// <summary>
        /// Account selection sets Follow to true, and palette selection sets it to false.
        /// </summary>
        private void ToAccount() => this.UpdateFollow(true);

        private void ToPalette() => this.UpdateFollow(false);

        /// <summary>
        /// Index 0, or any index not listed, maps to Tuplet.None, matching the reverse mapping in
        /// OnSequencerChanged.
        /// </summary>
        private void TupletDropdownChanged(int index) =>
            this.UpdateSequencer(s => s.Tuplet = index switch
                                                 {
                                                     1 => Tuplet.Third,
                                                     2 => Tuplet.Fifth,
                                                     3 => Tuplet.Sixth,
                                                     4 => Tuplet.Seventh,
                                                     5 => Tuplet.Ninth,
                                                     6 => Tuplet.Eleventh,
                                                     _ => Tuplet.None
                                                 });

        /// <summary>
        /// Writes the Follow flag on the active palette's sequencer setting, unless a refresh from
        /// the store is in progress.
        /// </summary>
        private void UpdateFollow(bool follow)
        {
            if (this._ignoreUpdate) return;

            App.DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.Sequencer.Follow = follow);
        }

        /// <summary>
        /// Every sequencer edit from this panel passes through here. The mutation is applied inside
        /// UpdateDb to the active palette's sequencer value, and it is skipped while _ignoreUpdate
        /// is set.
        /// </summary>
        private void UpdateSequencer(Action<Domain.Repository.Values.Sequencer.Sequencer> update)
        {
            if (this._ignoreUpdate) return;

            App.DbUtils.UpdateDb(rep => update(rep.ActivePalette.APSetting.Sequencer.Value));
        }
    }
}
