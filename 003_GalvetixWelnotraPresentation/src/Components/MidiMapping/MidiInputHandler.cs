/*
 * Receives raw MIDI messages from the device layer, decodes them, and routes them to scene
 * components that map MIDI to settings. Start caches the MidiMappingTarget components found in the
 * scene and subscribes to device input, and OnDestroy unsubscribes. Each message that passes
 * validation is first broadcast on MidiInputEvent. Unless Listening was already on or the Pro flag
 * is off, it is then matched against enabled mappings by device name, command and control number.
 * For each match, targets whose HandlesSetting equals the mapping's setting name are triggered
 * with a value chosen by the mapping's control direction.
 */
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Juce4Unity;
using UniRx;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping
{
    public class MidiInputHandler : MonoBehaviour
    {
        public delegate void MidiInputCallback(string device, MidiCommand command, MidiControl control, byte value);

        /// <summary>
        /// Raised for every decoded message before mapping dispatch, whatever the Listening and Pro
        /// states are.
        /// </summary>
        public event MidiInputCallback MidiInputEvent;

        /// <summary>
        /// Filled once in Start, so targets that appear in the scene afterwards are never
        /// triggered.
        /// </summary>
        private MidiMappingTarget[] _targets;

        private bool _listenerAdded;

        public ReactiveProperty<bool> Listening { get; } = new ReactiveProperty<bool>();

        private void Start()
        {
            _targets = FindObjectsOfType<MidiMappingTarget>();
            Devices.Instance.MidiInputEvent += MidiInputOnMidiBytesEvent;
        }

        private void OnDestroy()
        {
            Devices.Instance.MidiInputEvent -= MidiInputOnMidiBytesEvent;
        }

        private void MidiInputOnMidiBytesEvent(IDevice input, byte[] bytes, int channel)
        {
            // All decoding and dispatch below runs inside the callback given to RunOnMainThread,
            // so the connection check reflects the state when that callback runs.
            Juce4Unity.ThreadManager.RunOnMainThread(() =>
            {
                var deviceName = input.Name;

                if (!Devices.Instance.IsInputConnected(input)) return;

                if (bytes[0].IsTimingCommand()) return;
                
                // Without a second byte there is no control number to match against mappings.
                if (bytes.Length < 2) return;

                if (!bytes[0].IsCommand())
                {
                    Debug.LogWarning($"Received unknown midi command {bytes[0]}");
                    return;
                }
                
                if (!bytes[1].IsControl())
                {
                    Debug.LogWarning($"Received unknown midi control {bytes[1]}");
                    return;
                }
                
                var command = (MidiCommand) bytes[0];
                var control = (MidiControl) bytes[1];
                // A two-byte message gets the value 0.
                var newVal = bytes.Length > 2 ? bytes[2] : (byte) 0;

                // A note-on with velocity 0 is treated as a release, so a note-on for control 60
                // at value 0 arrives everywhere as note-off for 60.
                if (command == MidiCommand.MidiNoteOn && newVal == 0)
                {
                    command = MidiCommand.MidiNoteOff;
                }

                // Listening is read before subscribers run, so a subscriber that changes it only
                // affects later messages.
                var wasListening = this.Listening.Value;

                MidiInputEvent?.Invoke(deviceName, command, control, newVal);
                Debug.Log($"Midi Input {deviceName} (id: {input.InputId}, channel: {channel}): {command.Name()} [{(byte)command}, {control.Name()}, {newVal}]");

                // While listening, messages are broadcast but never trigger mappings.
                if (wasListening) return;

                if (!App.Cells.Db.Cells.Pro.Value) return;

                var matches = App.Cells.Db.Cells.MidiMappings.Value.Where(map => {
                    if (!map.Enabled || map.DeviceName != deviceName) return false;
                    // A note-on mapping also accepts note-off, so press and release both reach it.
                    if (!(map.Command == command || (map.Command == MidiCommand.MidiNoteOn && command == MidiCommand.MidiNoteOff))) return false;
                    return map.ControlType == (byte) control;
                });

                foreach (var map in matches) {

                    // Get components that handle a specific setting
                    var targets = _targets.Where(t => t.HandlesSetting == map.SettingName);

                    var isNoteOn = command == MidiCommand.MidiNoteOn;
                    var isNoteOff = command == MidiCommand.MidiNoteOff;

                    // For each component, get the handler function.
                    foreach (var target in targets) {
                        switch (map.ControlDirection) {
                            // Fires only on the mapping's own command, so a note-on mapping fires
                            // on press but not on release, always passing 0.
                            case ControlDirection.MomentarySwitch:
                                if (target is IBooleanTarget || target is ISetterTarget)
                                {
                                    if (command == map.Command)
                                    {
                                        target.Trigger(map, 0);
                                    }
                                }
                                break;
                            case ControlDirection.Momentary:
                            case ControlDirection.Switch:
                                if (target is IBooleanTarget)
                                {
                                    // Boolean targets get 127 on note-on, 0 on note-off, and
                                    // otherwise the raw value, so a control change at 64 passes
                                    // 64.
                                    target.Trigger(map, isNoteOn ? 127 : isNoteOff ? 0 : newVal);
                                }
                                break;
                            case ControlDirection.Continuous:
                                if (target is IContinuousTarget)
                                {
                                    // Values outside the inclusive Min to Max range are dropped,
                                    // not clamped, so with Min 10 a value of 5 triggers nothing.
                                    if (newVal >= map.Min && newVal <= map.Max)
                                    {
                                        target.Trigger(map, newVal);
                                    }
                                }
                                break;
                            // Behaves like MomentarySwitch but accepts only boolean targets.
                            case ControlDirection.Trigger:
                                if (target is IBooleanTarget)
                                {
                                    if (command == map.Command)
                                    {
                                        target.Trigger(map, 0);
                                    }
                                }
                                break;
                        }
                    }
                }
            });
        }
    }
}
