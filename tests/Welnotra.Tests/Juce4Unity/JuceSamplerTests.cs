using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Juce4Unity;
using UnityEngine;
using Xunit;

namespace Welnotra.Tests.Juce4Unity
{
    public class JuceSamplerTests
    {
        private const string Lib = "AudioPlugin_Juce4Unity_Sampler";
        [DllImport(Lib)] private static extern int samplerQueryLoadedCount();
        [DllImport(Lib)] private static extern int samplerQueryActiveInstrument(byte[] buffer, int capacity);
        [DllImport(Lib)] internal static extern float samplerQueryNote(int channel, int midi);

        /// <summary>The instrument that the native sampler holds, as its query tells.</summary>
        internal static string ActiveInNative()
        {
            var buffer = new byte[4096];
            var n = samplerQueryActiveInstrument(buffer, buffer.Length);
            return Encoding.UTF8.GetString(buffer, 0, n);
        }

        [Fact]
        public void SamplerCallsReachTheNativeSampler()
        {
            EngineLoop.Reset();
            EngineLoop.RunRuntimeInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, typeof(Juce).Assembly);
            var path = Path.Combine(Path.GetTempPath(), "welnotra-test-piano.sfz");
            File.WriteAllText(path, "");
            var changes = 0;
            Juce.ActiveInstrumentChangedEvent += () => changes++;

            Juce.EnableSampler();
            var instrument = Juce.SamplerLoadInstrument(path);
            Assert.Equal(("welnotra-test-piano", path), (instrument?.Name, ActiveInNative()));
            Assert.Equal(1, samplerQueryLoadedCount());
            Assert.Equal(0, changes);
            EngineLoop.RunFrame();
            Assert.Equal(1, changes);

            Juce.SamplerNoteOn(60, 0.5f);
            Juce.SamplerNoteOn(64, 0.7f);
            Juce.SamplerNoteOff(60);
            Assert.Equal((0f, 0.7f), (samplerQueryNote(1, 60), samplerQueryNote(1, 64)));
            Juce.SamplerAllNotesOff();
            Assert.Equal(0f, samplerQueryNote(1, 64));

            Juce.DisableSampler();
            Assert.Equal((0, "", (Instrument?)null), (samplerQueryLoadedCount(), ActiveInNative(), Juce.ActiveInstrument));
            Juce.SamplerNoteOn(60, 0.5f);
            Assert.Equal(0f, samplerQueryNote(1, 60));
        }
    }
}
