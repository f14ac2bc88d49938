/*
 * Tests MIDI device selection and MIDI mapping through their UI components against fake ports.
 * BeginWithNewPorts starts each test, and Ports adds named inputs and outputs. Feed pushes raw
 * MIDI bytes in as if a device had sent them. Results are read back from Db.Cells, from DbUtils
 * and from an output's Sent list. Components are built with Add and wired by field-name and value
 * pairs, and EngineLoop frames let them react before each check.
 */
using System.Linq;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.Components.ButtonGroup;
using Galvetix.Welnotra.Presentation.Components.DeviceChooser;
using Galvetix.Welnotra.Presentation.Components.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Misc;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Sequencer;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Juce4Unity;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Welnotra.Tests.SceneHelpers;
using static Welnotra.Tests.Sound.SoundScene;
using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;
using SettingDataList = Galvetix.Welnotra.Presentation.Components.MidiMapping.SettingDataList.SettingDataList;

namespace Welnotra.Tests.Sound
{
    public class MidiDeviceTests : DataFolderTest
    {
        /// <summary>
        /// Builds a layer selector whose account and palette fields are HighlightableIcons, each on
        /// its own new button.
        /// </summary>
        private static APLayerSelect LayerSelect()
        {
            HighlightableIcon Icon() => Add<Button>(null).gameObject.AddComponent<HighlightableIcon>();
            return Add<APLayerSelect>(null, "account", Icon(), "palette", Icon());
        }

        /// <summary>The mapping panel, with the mapping at index selected as the mapping menu does.</summary>
        private static MidiMappingSelected Panel(MidiInputHandler handler, int index)
        {
            TMP_Dropdown Dropdown() => Add<TMP_Dropdown>(null);
            // Each named field of the panel gets its own new component, and settingDataList gets a
            // SettingDataList with its own entries dropdown.
            var selected = Add<MidiMappingSelected>(null, "listenButton", Add<Button>(null), "deviceNames", Dropdown(),
                "commands", Dropdown(), "controlTypes", Dropdown(), "controlDirections", Dropdown(),
                "controlMin", Add<TMP_InputField>(null), "controlMax", Add<TMP_InputField>(null), "layers", Add<ButtonGroup>(null),
                "settingType", Dropdown(), "settingName", Dropdown(), "settingModes", Dropdown(),
                "settingDataList", Add<SettingDataList>(null, "entries", Dropdown()));
            selected.InputHandler = handler;
            selected.MidiMappingIndex.Value = index;
            // Handler and index are set before two frames run, and callers read the panel's
            // dropdowns straight after.
            EngineLoop.RunFrames(2);
            return selected;
        }

        [Fact]
        public void TheDeviceListShowsThePortsAndEnablingAPortStoresItInThePaletteAndUsesItUntilDisabled()
        {
            BeginWithNewPorts();
            // The output is kept so that the raw bytes it was sent can be inspected.
            var synth = Ports.AddOutput("Synth");
            Ports.AddInput("Pads");
            // A row template with an input and an output button, text, image manager and text
            // manager; DeviceManager gets it as deviceListItemPrefab.
            var row = Add<DeviceItem>(null);
            foreach (var name in new[] { "input", "output" })
                Set(row, name, Add<Button>(row.gameObject));
            foreach (var name in new[] { "inputText", "outputText" })
                Set(row, name, Add<TextMeshProUGUI>(row.gameObject));
            foreach (var name in new[] { "inputManager", "outputManager" })
                Set(row, name, Add<UIManagerImage>(row.gameObject));
            foreach (var name in new[] { "inputTextManager", "outputTextManager" })
                Set(row, name, Add<UIManagerText>(row.gameObject));
            var list = new GameObject("List").transform;
            Add<DeviceManager>(null, "apLayerSelect", LayerSelect(), "deviceListItemPrefab", row.gameObject,
                "list", list, "demoDeviceItem", new GameObject("Demo"));

            // Until waits for three rows: the two added ports plus the program's own port.
            Assert.True(Until(() => list.childCount == 3));
            var rows = list.GetComponentsInChildren<DeviceItem>();
            // The program's own virtual port comes with the machine's ports, sorted by name.
            Assert.Equal(new[] { "Cymasphere", "Pads", "Synth" }, rows.Select(r => r.Device.Name));
            // After sorting by name, index 2 is Synth.
            var synthRow = rows[2];
            // Synth is only an output, so its input button is hidden.
            Assert.False(Get<Button>(synthRow, "input").gameObject.activeSelf);

            Click(Get<Button>(synthRow, "output"));
            Assert.Equal(new[] { "Synth" }, Db.Cells.MidiDevices.Value.Value.Outputs);
            // 0x90 is note on for channel 1, followed by note 60 and velocity 90, and it is sent
            // once to the enabled output.
            Midi.NoteOn(60, 90);
            Assert.Equal(new byte[] { 0x90, 60, 90 }, synth.Sent.Single());

            Click(Get<Button>(synthRow, "output"));
            Assert.Empty(Db.Cells.MidiDevices.Value.Value.Outputs);
            // Disabling the port sends note off (0x80) for the held note 60 with velocity 0.
            Assert.Equal(new byte[] { 0x80, 60, 0 }, synth.Sent.Last());
            Midi.NoteOn(62, 90);
            // The later note on is not sent, leaving only the note on and the note off.
            Assert.Equal(2, synth.Sent.Count);

            Click(Get<Button>(rows[1], "input"));
            Assert.Equal(new[] { "Pads" }, Db.Cells.MidiDevices.Value.Value.Inputs);
        }

        [Fact]
        public void AMappingLearnsTheControlThatIsMovedAndThenTheControlDrivesItsTarget()
        {
            BeginWithNewPorts();
            // Pro only: the account data that the server sends for a subscriber, set by the test itself.
            DbUtils.UpdateEncryptedAccountData(account => account.SetMinutesLeftOfPro(60));
            var pads = Ports.AddInput("Pads");
            Devices.Instance.SetInputEnabled(Device("Pads"), true);
            // A mapping with no device name and control 0 that switches SequencerEnabled; at this
            // point it is the last in the list.
            DbUtils.UpdateDb(rep => rep.Account.MidiMappings.Add(new MidiMapping(true, "Arp", "", MidiCommand.MidiNoteOn, 0,
                ControlDirection.Switch, Layer.Palette, MidiSettingType.ActiveLayer, SettingName.SequencerEnabled)));
            var index = Db.Cells.MidiMappings.Value.Count - 1;
            var chord = Chord(0);
            // A second mapping, for Pads note 50, plays the chord's cymatic, which it addresses by
            // id.
            DbUtils.UpdateDb(rep => rep.Account.MidiMappings.Add(new MidiMapping(true, "Play", "Pads", MidiCommand.MidiNoteOn, 50,
                ControlDirection.Switch, Layer.Cymatic, MidiSettingType.Specific, SettingName.PlayCymatic, settingId: chord.CymaticId)));
            Add<SequencerEnabledTarget>(null);
            Add<PlayCymaticTarget>(null);
            var handler = Add<MidiInputHandler>(null);
            var selected = Panel(handler, index);
            var settingName = Get<TMP_Dropdown>(selected, "settingName");

            // While listening, the next message becomes the mapping's control: 0x93 is note on for
            // channel 4, with note 48 and velocity 100.
            selected.ToggleListening();
            pads.Feed(0x93, 48, 100);
            EngineLoop.RunFrames(2);
            var mapping = Db.Cells.MidiMappings.Value[index];
            Assert.Equal(("Pads", MidiCommand.MidiNoteOn, (byte)48), (mapping.DeviceName, mapping.Command, mapping.ControlType));
            Assert.False(handler.Listening.Value);
            // Listening has stopped, and the press that was learnt did not also drive the target.
            Assert.False(Db.Cells.SequencerEnabled.Value);

            // The same press, now mapped, switches the sequencer on.
            pads.Feed(0x93, 48, 100);
            EngineLoop.RunFrames(2);
            Assert.True(Db.Cells.SequencerEnabled.Value);

            // A mapped note plays the cymatic, and its mapping can be selected in the panel.
            pads.Feed(0x93, 50, 100);
            EngineLoop.RunFrames(2);
            Assert.Equal(chord.Id, DbUtils.Audio.AudioState.LastPlayedCymatic?.Id);
            // Selecting the second mapping shows its setting name in the panel.
            selected.MidiMappingIndex.Value = index + 1;
            EngineLoop.RunFrames(2);
            Assert.Equal(SettingName.PlayCymatic.Name(), settingName.options[settingName.value].text);
        }

        [Fact]
        public void ThePanelKeepsAStoredMappingThatItDoesNotOfferAndLearnsBankSelect()
        {
            BeginWithNewPorts();
            var pads = Ports.AddInput("Pads");
            Devices.Instance.SetInputEnabled(Device("Pads"), true);
            // A note's release on a device that is unplugged now, on a press, so Select is not offered.
            DbUtils.UpdateDb(rep => rep.Account.MidiMappings.Add(new MidiMapping(true, "Old", "Keys", MidiCommand.MidiNoteOff, 50,
                ControlDirection.Trigger, Layer.Palette, MidiSettingType.ActiveLayer, SettingName.SequencerEnabled)));
            var index = Db.Cells.MidiMappings.Value.Count - 1;
            Add<SequencerEnabledTarget>(null);
            var selected = Panel(Add<MidiInputHandler>(null), index);

            // Opening the panel leaves the stored device and note-off command unchanged, although
            // Keys is not plugged in.
            var mapping = Db.Cells.MidiMappings.Value[index];
            Assert.Equal(("Keys", MidiCommand.MidiNoteOff), (mapping.DeviceName, mapping.Command));
            // Only the two palette setting types are offered for this mapping.
            Assert.Equal(new[] { "Active Palette", "Specific Palette" },
                Get<TMP_Dropdown>(selected, "settingType").options.Select(o => o.text));

            // Controller 0, Bank Select, is learnt like any other.
            selected.ToggleListening();
            // 0xB0 is control change on channel 1, and controller 0 with value 127 becomes the
            // mapping's control.
            pads.Feed(0xB0, 0, 127);
            EngineLoop.RunFrames(2);
            mapping = Db.Cells.MidiMappings.Value[index];
            Assert.Equal(("Pads", MidiCommand.MidiControlChange, (byte)0), (mapping.DeviceName, mapping.Command, mapping.ControlType));
        }
    }
}
