/*
 * Edits one stored MIDI mapping, chosen by MidiMappingIndex, through a panel of dropdowns, input
 * fields and a layer button group, and can learn a mapping from the next incoming MIDI message.
 * When the index or the stored mapping list changes, MidiMappingsChanged reads the mapping from
 * Cells.Db and rebuilds each widget's options and shown value from it. Each widget listener writes
 * only its own field back through MidiMappingUtils.UpdateMapping. When a refresh sees a mapping
 * that differs from the last one seen, it sets a dirty flag, and the next Update stores the
 * widgets' shown values in one write. Learning goes through the InputHandler property, whose
 * Listening flag drives a pulsing listen button and gates OnMidiInput.
 */
using System;
using System.Linq;
using DG.Tweening;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.ButtonGroup;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.SettingDataList;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.Utils.MathE;
using Juce4Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping {
    public class MidiMappingSelected : Animated {
        /// <summary>
        /// Display labels "1" to "128" for program numbers 0 to 127, so a list index equals the
        /// program number stored as ControlType.
        /// </summary>
        private readonly System.Collections.Generic.List<string> _programNames = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Setting types in the same order as the settingType dropdown options; the dropdown index
        /// is looked up here, so both lists must always be changed together.
        /// </summary>
        private readonly System.Collections.Generic.List<MidiSettingType> _settingTypeOptions =
            new System.Collections.Generic.List<MidiSettingType>();

        /// <summary>
        /// Note names for MIDI note numbers 0 to 127, with the list index equal to the note number.
        /// </summary>
        private readonly System.Collections.Generic.List<string> _voiceNames = new System.Collections.Generic.List<string>();

        [SerializeField] private Button listenButton;
        [SerializeField] private TMP_Dropdown deviceNames;
        [SerializeField] private TMP_Dropdown commands;
        [SerializeField] private TMP_Dropdown controlTypes;
        [SerializeField] private TMP_Dropdown controlDirections;
        [SerializeField] private TMP_InputField controlMin;
        [SerializeField] private TMP_InputField controlMax;
        [SerializeField] private ButtonGroup.ButtonGroup layers;

        [SerializeField] private TMP_Dropdown settingType;

        [SerializeField] private TMP_Dropdown settingName;

        [SerializeField] private TMP_Dropdown settingModes;

        [SerializeField] private SettingDataList.SettingDataList settingDataList;
        /// <summary>
        /// Set by MidiMappingsChanged when it sees a mapping other than the last one, and consumed
        /// once by the next Update.
        /// </summary>
        private bool _dirty;
        private MidiInputHandler _inputHandler;

        /// <summary>
        /// The last mapping seen by MidiMappingsChanged, compared with Equals to decide whether a
        /// write-back is needed.
        /// </summary>
        private Domain.Repository.Values.MidiMapping.MidiMapping _mapping;
        private IDisposable _mappingIndexSubscription;
        private IDisposable _midiListenSubscription;

        /// <summary>
        /// Stores all of the objects within the scene that implement MidiMappingTarget.
        /// </summary>
        private MidiMappingTarget[] _targets;

        /// <summary>
        /// Assigning a handler disposes any earlier listen subscription and subscribes to the new
        /// handler; removing OnMidiInput before adding it keeps a single registration when the same
        /// handler is assigned twice. Assigning null only clears the field.
        /// </summary>
        public MidiInputHandler InputHandler {
            get => _inputHandler;
            set {
                _inputHandler = value;
                if (_inputHandler == null) return;
                _midiListenSubscription?.Dispose();
                _midiListenSubscription = _inputHandler.Listening.Subscribe(OnMidiListenChanged);
                _inputHandler.MidiInputEvent -= OnMidiInput;
                _inputHandler.MidiInputEvent += OnMidiInput;
            }
        }

        /// <summary>
        /// Position of the edited mapping in Cells.Db.Cells.MidiMappings.Value; an index past the
        /// end makes refreshes return without touching the widgets.
        /// </summary>
        public ReactiveProperty<int> MidiMappingIndex { get; } = new ReactiveProperty<int>(0);

        private void Start() {
            // Collected once here, so targets that appear in the scene later are not offered as
            // setting names.
            _targets = FindObjectsOfType<MidiMappingTarget>();

            // 128 entries in each list, one per 7-bit MIDI value from 0 to 127.
            for (var i = 0; i <= 127; i++) {
                _voiceNames.Add(Voice.FromMidi(i, false).ToString());
                _programNames.Add((i + 1).ToString());
            }

            commands.options.Clear();
            // NoteOff is left out of the choices; UpdateCommands adds it while a stored NoteOff
            // mapping is shown.
            commands.AddOptions(MidiCommandExtensions.Names.Where(kv => kv.Key != MidiCommand.MidiNoteOff)
                .Select(kv => kv.Value).ToList());
            commands.RefreshShownValue();

            // Filled with every direction here; UpdateControlDirections replaces this list on each
            // refresh.
            controlDirections.options.Clear();
            controlDirections.AddOptions(ControlDirectionExtensions.Names.Values.ToList());
            controlDirections.RefreshShownValue();

            // Listeners are added after the options are filled, and each one is removed again in
            // OnDestroy.
            deviceNames.onValueChanged.AddListener(OnDeviceNamesChanged);
            commands.onValueChanged.AddListener(OnCommandsChanged);
            controlTypes.onValueChanged.AddListener(OnControlTypeChanged);
            controlDirections.onValueChanged.AddListener(OnControlDirectionChanged);
            controlMin.onValueChanged.AddListener(OnControlMinChanged);
            controlMax.onValueChanged.AddListener(OnControlMaxChanged);
            settingType.onValueChanged.AddListener(OnSettingTypeChanged);
            settingName.onValueChanged.AddListener(OnSettingNameChanged);
            settingModes.onValueChanged.AddListener(OnSettingModeChanged);

            // Whenever the currently selected mapping changes, load the data from the DB.
            _mappingIndexSubscription = MidiMappingIndex.Subscribe(_ => MidiMappingsChanged());
            // A ReactiveProperty emits its current value on subscribe, so the index subscription
            // above already runs MidiMappingsChanged once; this subscription refreshes again when
            // the stored mapping list reports a change.
            Cells.Db.Cells.MidiMappings.Subscribe(MidiMappingsChanged, true);
        }

        private void Update() {
            if (!_dirty) return;
            _dirty = false;

            // Writes every widget's shown value into the mapping in one call, so after a refresh
            // the stored mapping matches what the panel shows. Min and Max are not part of this
            // write; they change only through their input fields.
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value, mapping => {
                // UpdateDevices always leaves at least one option, the stored device, so this
                // index is valid once a refresh has run.
                mapping.DeviceName = deviceNames.options[deviceNames.value].text;
                mapping.Command = PresentationUtils.DropdownValue(commands, MidiCommandExtensions.Names);
                // The dropdown index is stored as the control number: note 60 is option 60, and
                // program 0 is option 0, labelled "1".
                mapping.ControlType = Convert.ToByte(controlTypes.value);
                mapping.ControlDirection = PresentationUtils.DropdownValue(controlDirections, ControlDirectionExtensions.Names);
                // Layer enum values double as button ids; UpdateLayer applies the same mapping in
                // reverse.
                mapping.Layer = (Layer) layers.SelectedId;
                // Valid only while settingType and _settingTypeOptions are aligned, which
                // UpdateSettingType maintains.
                mapping.MidiSettingType = _settingTypeOptions[settingType.value];
                mapping.SettingName = PresentationUtils.DropdownValue(settingName, SettingNameExtensions.Names);
                mapping.SettingMode = settingModes.value;
            });
        }

        /// <summary>
        /// Undoes each registration made in Start and the listen subscription from the InputHandler
        /// setter; the index property is disposed last, after its own subscription.
        /// </summary>
        private void OnDestroy() {
            base.OnDestroy();
            _mappingIndexSubscription?.Dispose();
            _midiListenSubscription?.Dispose();

            deviceNames.onValueChanged.RemoveListener(OnDeviceNamesChanged);
            commands.onValueChanged.RemoveListener(OnCommandsChanged);
            controlTypes.onValueChanged.RemoveListener(OnControlTypeChanged);
            controlDirections.onValueChanged.RemoveListener(OnControlDirectionChanged);
            controlMin.onValueChanged.RemoveListener(OnControlMinChanged);
            controlMax.onValueChanged.RemoveListener(OnControlMaxChanged);
            settingType.onValueChanged.RemoveListener(OnSettingTypeChanged);
            settingName.onValueChanged.RemoveListener(OnSettingNameChanged);
            settingModes.onValueChanged.RemoveListener(OnSettingModeChanged);

            Cells.Db.Cells.MidiMappings.Unsubscribe(MidiMappingsChanged);
            MidiMappingIndex.Dispose();
        }

        /// <summary>
        /// Writes only the layer; the setting type, name and mode options that depend on the layer
        /// are rebuilt by the next refresh.
        /// </summary>
        public void OnSelectedLayerChanged(int layer) {
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value, mapping => { mapping.Layer = (Layer) layer; });
        }

        /// <summary>
        /// Does nothing until an InputHandler is assigned; flipping the flag reaches
        /// OnMidiListenChanged through the subscription made in the InputHandler setter.
        /// </summary>
        public void ToggleListening() {
            if (InputHandler == null) return;
            InputHandler.Listening.Value = !InputHandler.Listening.Value;
        }

        /// <summary>
        /// Appends labels to the dropdown and their types to _settingTypeOptions in the same order,
        /// so label i means type i.
        /// </summary>
        private void AddSettingTypeOptions(System.Collections.Generic.List<(string, MidiSettingType)> options) {
            settingType.AddOptions(options.Select(x => x.Item1).ToList());
            _settingTypeOptions.AddRange(options.Select(x => x.Item2));
        }

        /// <summary>
        /// Refreshes every widget from the stored mapping, then flags a write-back only if the
        /// mapping differs from the last one seen, so an unchanged mapping is not written again.
        /// </summary>
        private void MidiMappingsChanged() {
            var mappings = Cells.Db.Cells.MidiMappings.Value;
            // An index past the end, for example 3 with three mappings, leaves the widgets showing
            // the previous mapping.
            if (MidiMappingIndex.Value >= mappings.Count) return;
            var mapping = mappings[MidiMappingIndex.Value];

            UpdateDevices(mapping);
            UpdateCommands(mapping);
            UpdateControlTypes(mapping);
            UpdateControlDirections(mapping);
            UpdateControlMinMax(mapping);
            UpdateLayer(mapping);
            UpdateSettingType(mapping);
            UpdateSettingName(mapping);
            UpdateSettingMode(mapping);

            settingDataList.UpdateMapping(MidiMappingIndex.Value);

            if (mapping.Equals(_mapping)) return;
            _mapping = mapping;
            _dirty = true;
        }

        #region On Event

        /// <summary>
        /// Each of these handlers writes only its own field, reading the dropdown's current
        /// selection rather than the passed index.
        /// </summary>
        private void OnCommandsChanged(int a) {
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value,
                mapping => { mapping.Command = PresentationUtils.DropdownValue(commands, MidiCommandExtensions.Names); });
        }

        private void OnControlDirectionChanged(int a) {
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value,
                mapping => { mapping.ControlDirection = PresentationUtils.DropdownValue(controlDirections, ControlDirectionExtensions.Names); });
        }

        /// <summary>
        /// byte.TryParse rejects empty, negative, fractional or too-large text such as "300", and
        /// the stored Max then stays as it was; Min and Max are not checked against each other.
        /// </summary>
        private void OnControlMaxChanged(string value) {
            if (!byte.TryParse(value, out var byteVal)) return;
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value,
                mapping => { mapping.Max = MathE.Clamp(byteVal, (byte) 0x00, (byte) 0xFF); });
        }

        /// <summary>
        /// Same parsing rules as OnControlMaxChanged, applied to the lower bound.
        /// </summary>
        private void OnControlMinChanged(string value) {
            if (!byte.TryParse(value, out var byteVal)) return;
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value,
                mapping => { mapping.Min = MathE.Clamp(byteVal, (byte) 0x00, (byte) 0xFF); });
        }

        private void OnControlTypeChanged(int a) {
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value,
                mapping => { mapping.ControlType = (byte) controlTypes.value; });
        }

        /// <summary>
        /// Uses the passed index, which is the new deviceNames.value.
        /// </summary>
        private void OnDeviceNamesChanged(int index) {
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value,
                mapping => { mapping.DeviceName = deviceNames.options[index].text; });
        }

        /// <summary>
        /// While listening, the next message learns its device, command and control into the
        /// mapping and ends the listening; a released note is learnt as the note.
        /// </summary>
        private void OnMidiInput(string device, MidiCommand command, MidiControl control, byte value) {
            // Messages that arrive while not listening are ignored entirely.
            if (!InputHandler.Listening.Value) return;
            // Cleared before the write so that only the first message is learnt; clearing the flag
            // also stops the listen button's pulse.
            InputHandler.Listening.Value = false;
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value, mapping => {
                mapping.DeviceName = device;
                // A learnt command is never NoteOff, because the commands dropdown offers NoteOff
                // only while a stored NoteOff mapping is shown.
                mapping.Command = command == MidiCommand.MidiNoteOff ? MidiCommand.MidiNoteOn : command;
                // The control number becomes ControlType, the same value the controlTypes dropdown
                // index stands for.
                mapping.ControlType = (byte) control;
            });
        }

        /// <summary>
        /// While listening, the button scales between 1 and 1.2 over 0.5 seconds, looping back and
        /// forth forever. When listening ends, the loop is stopped first, then the button returns
        /// to scale 1 over 0.25 seconds.
        /// </summary>
        private void OnMidiListenChanged(bool listening) {
            if (listening) {
                Animate(listenButton.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.InOutSine));
                return;
            }

            StopAnimating();
            Animate(listenButton.transform.DOScale(Vector3.one, 0.25f));
        }

        private void OnSettingModeChanged(int a) {
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value,
                mapping => { mapping.SettingMode = settingModes.value; });
        }

        private void OnSettingNameChanged(int a) {
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value, mapping => {
                mapping.SettingName = PresentationUtils.DropdownValue(settingName, SettingNameExtensions.Names);
            });
        }

        private void OnSettingTypeChanged(int index) {
            MidiMappingUtils.UpdateMapping(MidiMappingIndex.Value,
                mapping => { mapping.MidiSettingType = _settingTypeOptions[index]; });
        }

        #endregion

        #region Mapping Updates

        /// <summary>
        /// The NoteOff option is removed on each refresh and appended only when the stored command
        /// is NoteOff, so it shows up as the last option just for such mappings.
        /// </summary>
        private void UpdateCommands(Domain.Repository.Values.MidiMapping.MidiMapping mapping) {
            commands.options.RemoveAll(o => o.text == MidiCommand.MidiNoteOff.Name());
            if (mapping.Command == MidiCommand.MidiNoteOff) commands.options.Add(new TMP_Dropdown.OptionData(mapping.Command.Name()));
            PresentationUtils.UpdateDropdownIndex(commands, mapping.Command.Name());
        }

        private void UpdateControlDirections(Domain.Repository.Values.MidiMapping.MidiMapping mapping) {
            // Min and Max apply to Continuous, Switch and Momentary; Trigger and MomentarySwitch
            // hide both fields.
            var useMinMax = mapping.ControlDirection == ControlDirection.Continuous ||
                            mapping.ControlDirection == ControlDirection.Switch ||
                            mapping.ControlDirection == ControlDirection.Momentary;
            controlMin.gameObject.SetActive(useMinMax);
            controlMax.gameObject.SetActive(useMinMax);

            // Boolean commands or controls get Trigger, MomentarySwitch, Switch and Momentary; all
            // others get Continuous, Switch and Momentary, so Continuous is never offered for
            // boolean input.
            var shouldUseBoolean = mapping.IsBooleanCommand() || mapping.IsBooleanControl();
            controlDirections.options.Clear();
            if (shouldUseBoolean) {
                controlDirections.options.Add(new TMP_Dropdown.OptionData(ControlDirection.Trigger.Name()));
                controlDirections.options.Add(new TMP_Dropdown.OptionData(ControlDirection.MomentarySwitch.Name()));
                controlDirections.options.Add(new TMP_Dropdown.OptionData(ControlDirection.Switch.Name()));
                controlDirections.options.Add(new TMP_Dropdown.OptionData(ControlDirection.Momentary.Name()));
            } else {
                controlDirections.AddOptions(new System.Collections.Generic.List<string> {
                    ControlDirection.Continuous.Name(),
                    ControlDirection.Switch.Name(),
                    ControlDirection.Momentary.Name()
                });
            }

            PresentationUtils.UpdateDropdownIndex(controlDirections, mapping.ControlDirection.Name());
        }

        private void UpdateControlMinMax(Domain.Repository.Values.MidiMapping.MidiMapping mapping) {
            // Text is set without notify, so the refresh does not re-enter OnControlMinChanged or
            // OnControlMaxChanged.
            controlMin.SetTextWithoutNotify(mapping.Min.ToString());
            controlMax.SetTextWithoutNotify(mapping.Max.ToString());
        }

        private void UpdateControlTypes(Domain.Repository.Values.MidiMapping.MidiMapping mapping) {
            controlTypes.ClearOptions();
            // Note commands list 128 note names, program change lists 128 program numbers,
            // aftertouch and pitch bend hide the dropdown and leave it empty, and every other
            // command lists control names.
            switch (mapping.Command) {
                case MidiCommand.MidiNoteOff:
                case MidiCommand.MidiNoteOn:
                    controlTypes.gameObject.SetActive(true);
                    controlTypes.AddOptions(_voiceNames);
                    break;
                case MidiCommand.MidiAftertouch:
                case MidiCommand.MidiPitchBend:
                    controlTypes.gameObject.SetActive(false);
                    break;
                case MidiCommand.MidiProgramChange:
                    controlTypes.gameObject.SetActive(true);
                    controlTypes.AddOptions(_programNames);
                    break;
                default:
                    controlTypes.gameObject.SetActive(true);
                    controlTypes.AddOptions(MidiControlExtensions.Names.Values.ToList());
                    break;
            }

            // ControlType is taken as the option index; for example, ControlType 60 on a NoteOn
            // mapping selects the 61st note name.
            controlTypes.SetValueWithoutNotify(mapping.ControlType);
            controlTypes.RefreshShownValue();
        }

        private void UpdateDevices(Domain.Repository.Values.MidiMapping.MidiMapping mapping) {
            deviceNames.options.Clear();
            // Only devices whose input is connected are listed.
            deviceNames.AddOptions(
                Devices.Instance.Devices().Where(Devices.Instance.IsInputConnected).Select(d => d.Name).ToList());
            // A stored device that is not connected is added as an option, so the mapping still
            // shows its device and the write-back in Update does not overwrite it.
            if (deviceNames.options.All(o => o.text != mapping.DeviceName)) {
                deviceNames.options.Add(new TMP_Dropdown.OptionData {
                    text = mapping.DeviceName
                });
            }

            PresentationUtils.UpdateDropdownIndex(deviceNames, mapping.DeviceName);
        }

        private void UpdateLayer(Domain.Repository.Values.MidiMapping.MidiMapping mapping) {
            // The layer's enum value is used as the button id.
            layers.SetSelectedButtonWithoutNotify((int) mapping.Layer);
        }

        private void UpdateSettingMode(Domain.Repository.Values.MidiMapping.MidiMapping mapping) {
            // With no setting name, the mode dropdown keeps whatever the previous refresh left in
            // it.
            if (mapping.SettingName == SettingName.None) return;
            if (mapping.MidiSettingType == MidiSettingType.SelectLayer) {
                settingModes.gameObject.SetActive(false);
                return;
            }

            // First throws if no target in _targets handles this setting, so every stored setting
            // name other than None needs a target in the scene.
            var target = _targets.First(t => t.HandlesSetting == mapping.SettingName);
            var modes = target.Modes(mapping).ToList();
            if (modes.Count == 0) {
                settingModes.gameObject.SetActive(false);
                return;
            }

            settingModes.gameObject.SetActive(true);
            settingModes.options.Clear();
            settingModes.AddOptions(modes);
            // A stored mode outside the list, for example 3 with two modes, leaves the selection
            // wherever AddOptions left it.
            if (mapping.SettingMode < modes.Count)
                PresentationUtils.UpdateDropdownIndex(settingModes, modes[mapping.SettingMode]);
        }

        /// <summary>
        /// Builds the list of setting names that targets in the scene can serve for this mapping's
        /// type, direction and layer.
        /// </summary>
        private void UpdateSettingName(Domain.Repository.Values.MidiMapping.MidiMapping mapping) {
            settingName.options.Clear();
            var options = new System.Collections.Generic.List<string>();

            // If the mapping type is select, then we should only use the cell selector.
            if (mapping.MidiSettingType == MidiSettingType.SelectLayer) {
                // Hidden, yet it keeps Select as the single option, so the shown value and the
                // write-back in Update still resolve to Select.
                options.Add(SettingName.Select.Name());
                settingName.gameObject.SetActive(false);
            } else { 
                settingName.gameObject.SetActive(true);

                foreach (var target in _targets) {
                    if (target.HandlesSetting == SettingName.None) continue;
                    if (target.HandlesSetting == SettingName.Select) {
                        // If the setting name is cell, and the midi setting isn't individual or cymatic in bank, continue.
                        if (mapping.MidiSettingType != MidiSettingType.Specific &&
                            mapping.MidiSettingType != MidiSettingType.Index)
                            continue;
                    }

                    // Otherwise, we check if the target supports the current mode.
                    var absoluteAndContinuous = mapping.ControlDirection == ControlDirection.Continuous &&
                                                target is IContinuousTarget;
                    // A target qualifies by direction: continuous targets for Continuous, boolean
                    // targets for any other direction, and setter targets also for
                    // MomentarySwitch.
                    var isBoolean = mapping.ControlDirection != ControlDirection.Continuous && target is IBooleanTarget;
                    var isSetter = mapping.ControlDirection == ControlDirection.MomentarySwitch && target is ISetterTarget;
                    var handledLayers = target.HandlesLayers().ToList();
                    // An empty HandlesLayers list means every layer; for example, a target that
                    // lists only Palette is skipped for a Bank mapping.
                    var handlesLayer = !handledLayers.Any() || handledLayers.Contains(mapping.Layer);
                    if ((absoluteAndContinuous || isBoolean || isSetter) && handlesLayer) {
                        // Each qualifying target adds its name, in _targets order before sorting.
                        options.Add(target.HandlesSetting.Name());
                    }
                }
            }

            // Sorted alphabetically by shown name, so the option order does not depend on scene
            // order.
            options.Sort();

            settingName.AddOptions(options);

            PresentationUtils.UpdateDropdownIndex(settingName, mapping.SettingName.Name());
        }

        /// <summary>
        /// Options depend on the layer: Any offers only the active layer, Account adds Select,
        /// Palette and Bank add Specific and Select, and Cymatic adds Specific, Index and Select.
        /// </summary>
        private void UpdateSettingType(Domain.Repository.Values.MidiMapping.MidiMapping mapping) {
            settingType.ClearOptions();
            _settingTypeOptions.Clear();
            switch (mapping.Layer) {
                case Layer.Any:
                    AddSettingTypeOptions(new System.Collections.Generic.List<(string, MidiSettingType)> {
                        ("Active Layer", MidiSettingType.ActiveLayer)
                    });
                    break;
                case Layer.Account:
                    AddSettingTypeOptions(new System.Collections.Generic.List<(string, MidiSettingType)> {
                        ("Global", MidiSettingType.ActiveLayer),
                        ("Select Global Layer", MidiSettingType.SelectLayer)
                    });
                    break;
                case Layer.Palette:
                    AddSettingTypeOptions(new System.Collections.Generic.List<(string, MidiSettingType)> {
                        ("Active Palette", MidiSettingType.ActiveLayer),
                        ("Specific Palette", MidiSettingType.Specific),
                        ("Select Palette Layer", MidiSettingType.SelectLayer)
                    });
                    break;
                case Layer.Bank:
                    AddSettingTypeOptions(new System.Collections.Generic.List<(string, MidiSettingType)> {
                        ("Active Bank", MidiSettingType.ActiveLayer),
                        ("Specific Bank", MidiSettingType.Specific),
                        ("Select Bank Layer", MidiSettingType.SelectLayer)
                    });
                    break;
                case Layer.Cymatic:
                    AddSettingTypeOptions(new System.Collections.Generic.List<(string, MidiSettingType)> {
                        ("Active Cymatic", MidiSettingType.ActiveLayer),
                        ("Specific Cymatic", MidiSettingType.Specific),
                        ("Cymatic in active Bank", MidiSettingType.Index),
                        ("Select Cymatic Layer", MidiSettingType.SelectLayer)
                    });
                    break;
            }

            // Select is offered only when the direction is On. The option is removed from both
            // lists, so their indices stay aligned.
            var selectIndex = _settingTypeOptions.IndexOf(MidiSettingType.SelectLayer);
            // Example: a Palette mapping with Switch direction keeps Active Palette and Specific
            // Palette, so both lists have two entries.
            if (mapping.ControlDirection != ControlDirection.MomentarySwitch && selectIndex >= 0) {
                settingType.options.RemoveAt(selectIndex);
                _settingTypeOptions.RemoveAt(selectIndex);
            }

            // If the stored type is not among the options, IndexOf returns -1 and that value is
            // passed on unchanged.
            settingType.SetValueWithoutNotify(_settingTypeOptions.IndexOf(mapping.MidiSettingType));
        }

        #endregion
    }
}
