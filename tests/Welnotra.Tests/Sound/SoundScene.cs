/*
 * Shared setup for the sound tests. BeginWithNewPorts resets the scene, waits for device cleanup,
 * clears the virtual ports and installs a new in-memory MIDI access that tests add ports to.
 * Persistent then adds the metronome and chord player, and Device refreshes the device list and
 * looks one up by name. NoteOns and NoteOffs filter what an output port sent by status byte.
 */
using System.Linq;
using Commons.Music.Midi;
using Galvetix.Welnotra.Presentation.Components.Sequencer;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Presentation.Setup;
using MidiPro;
using UnityEngine;
using static Welnotra.Tests.SceneHelpers;

namespace Welnotra.Tests.Sound
{
    /// <summary>A new start with fresh MIDI ports, and the scene objects that sound.</summary>
    internal static class SoundScene
    {
        /// <summary>
        /// Static and shared by every test; each BeginWithNewPorts replaces it, so ports from an
        /// earlier test are not reused.
        /// </summary>
        public static MemoryMidiAccess Ports;

        public static void BeginWithNewPorts()
        {
            SceneHelpers.Begin();
            // Blocks until cleanup finishes so no device work from the previous test overlaps the
            // port reset.
            Devices.Instance.Cleanup().Wait();
            VirtualMidiPorts.Reset();
            MidiAccessManager.Memory = Ports = new MemoryMidiAccess();
        }

        /// <summary>The persistent metronome and chord player of the main scene.</summary>
        public static Metronome Persistent()
        {
            var metronome = Add<Metronome>(null);
            Add<ChordPlayer>(null);
            // Runs one frame so both components start before the test acts.
            EngineLoop.RunFrame();
            return metronome;
        }

        public static IDevice Device(string name)
        {
            Devices.Instance.RefreshDevices(null).Wait();
            // First throws if the refreshed list has no device of that name.
            return Devices.Instance.Devices().First(d => d.Name == name);
        }

        /// <summary>
        /// Matches only note-on on MIDI channel 1 (status 0x90); a note-on with velocity 0 still
        /// counts here.
        /// </summary>
        public static byte[][] NoteOns(MemoryMidiOutputPort port) => port.Sent.Where(m => m[0] == 0x90).ToArray();

        /// <summary>
        /// Matches only note-off on channel 1 (status 0x80).
        /// </summary>
        public static byte[][] NoteOffs(MemoryMidiOutputPort port) => port.Sent.Where(m => m[0] == 0x80).ToArray();
    }
}
