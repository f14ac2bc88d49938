using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Commons.Music.Midi;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Components.Sequencer;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Presentation.Setup;
using Juce4Unity;
using MidiPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Welnotra.Tests.Sound
{
    /// <summary>
    /// A new start with fresh MIDI ports, and the scene objects that sound, built as a scene holds
    /// them (serialized fields set before they wake).
    /// </summary>
    internal static class SoundScene
    {
        public static MemoryMidiAccess Ports;

        public static void Begin()
        {
            App.AppServices.Register();
            EngineLoop.RunRuntimeInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, typeof(ThreadManager).Assembly);
            Devices.Instance.Cleanup().Wait();
            VirtualMidiPorts.Reset();
            MidiAccessManager.Memory = Ports = new MemoryMidiAccess();
        }

        /// <summary>The persistent metronome and chord player of the main scene.</summary>
        public static Metronome Persistent()
        {
            var metronome = Add<Metronome>(null);
            Add<ChordPlayer>(null);
            EngineLoop.RunFrame();
            return metronome;
        }

        public static IDevice Device(string name)
        {
            Devices.Instance.RefreshDevices(null).Wait();
            return Devices.Instance.Devices().First(d => d.Name == name);
        }

        public static Cymatic Chord(int i) =>
            DbUtils.ActiveRepository.ActivePalette.Banks.First().Cymatics.Where(c => c.Scale != Galvetix.Welnotra.Domain.DataStructs.Scale.blank).ElementAt(i);

        public static byte[][] NoteOns(MemoryMidiOutputPort port) => port.Sent.Where(m => m[0] == 0x90).ToArray();

        public static byte[][] NoteOffs(MemoryMidiOutputPort port) => port.Sent.Where(m => m[0] == 0x80).ToArray();

        public static T Add<T>(GameObject parent, params object[] fields) where T : Component => Later.Scene.Add<T>(parent, fields);

        public static void Set(object target, string name, object value) => Later.Scene.Set(target, name, value);

        public static void Click(Selectable s) => Later.Scene.Click(s);

        public static bool Until(Func<bool> condition, int seconds = 10) => Later.Scene.Until(condition, seconds);
    }
}
