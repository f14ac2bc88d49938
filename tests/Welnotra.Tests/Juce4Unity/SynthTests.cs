/*
 * Drives two synthesizer engines through a simulated engine loop and checks the audio they
 * produce. Keys are held with Input.SetKey and picked up on the next EngineLoop.RunFrame. Sound is
 * then pulled through Render, which runs a GameObject's audio filter callback in 10 ms stereo
 * buffers. Loudness is judged by RMS and pitch by counting upward zero crossings in AssertSounds.
 * Each test calls EngineLoop.Reset before building its objects, and the filtered-voice test
 * samples voices directly rather than through the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Juce4Unity.GPTSynth;
using Juce4Unity.GPTSynth.Envelopes;
using Juce4Unity.GPTSynth.Filters;
using Juce4Unity.GPTSynth.Oscillators;
using Juce4Unity.GPTSynth.Prefabs;
using Juce4Unity.UnitySynth.Envelope;
using Juce4Unity.UnitySynth.Oscillators;
using UnityEngine;
using static Welnotra.Tests.SceneHelpers;
using Xunit;
using GptVoice = Juce4Unity.GPTSynth.Voice;
using UnityInstrument = Juce4Unity.UnitySynth.SynthInstruments.Instrument;
using UnityOscillator = Juce4Unity.UnitySynth.Oscillators.Oscillator;
using UnitySynthesizer = Juce4Unity.UnitySynth.Synthesizer;

namespace Welnotra.Tests.Juce4Unity
{
    public class SynthTests
    {
        /// <summary>
        /// Render cuts 480-frame buffers from this rate, and AssertSounds turns crossing counts
        /// back into hertz with it.
        /// </summary>
        private const int SampleRate = 48000;
        /// <summary>
        /// Pitch expected for key Z in both engines; AssertSounds accepts 3% either way, about
        /// 253.8 to 269.5 Hz.
        /// </summary>
        private const double MiddleC = 261.63;

        [Fact]
        public void GptSynthPlaysTheKeyedNoteAndFadesOnRelease()
        {
            EngineLoop.Reset();
            var scene = new GameObject("Scene");
            // An inactive hierarchy defers Unity's Awake and OnEnable, so SynthUI has its
            // synthesizer, instrument and buttons wired by Set before those run at
            // SetActive(true).
            scene.SetActive(false);
            var instrument = GptSineInstrument(Child(scene, "Instrument"));
            var synthObject = Child(scene, "Synth");
            var ui = synthObject.AddComponent<SynthUI>();
            Set(ui, "synthesizer", synthObject.AddComponent<Synthesizer>());
            Set(ui, "instrument", instrument);
            foreach (var key in new[] { "c", "d", "e", "f", "g" })
                Set(ui, key, Child(scene, key).AddComponent<MyButton>());
            scene.SetActive(true);
            EngineLoop.RunFrame();

            Input.SetKey(KeyCode.Z, true);
            EngineLoop.RunFrame();
            // One 10 ms buffer is 480 samples, and the first 120 (2.5 ms) must have under half the
            // RMS of the last 120.
            var attack = Render(synthObject, 0.01f);
            // The 10 ms attack rises over its whole length.
            Assert.True(Rms(attack.Take(120)) < Rms(attack.Skip(360)) / 2, "attack");
            // Another 40 ms carries the note past the 10 ms attack and 10 ms decay, so the next
            // window is at the half-level sustain.
            Render(synthObject, 0.04f);
            // Here 0.2 s is 9600 samples, and at 261.63 Hz about 52 up-crossings are expected.
            AssertSounds(Render(synthObject, 0.2f), MiddleC);

            Input.SetKey(KeyCode.Z, false);
            EngineLoop.RunFrame();
            // Of these 1920 samples, the last 480 must have under half the RMS of the first 480.
            var release = Render(synthObject, 0.04f);
            // The 50 ms release fades the lone note.
            Assert.True(Rms(release.Skip(1440)) < Rms(release.Take(480)) / 2, "release");
            // This brings the time since release to 100 ms, twice the 50 ms release, so the next
            // 20 ms must be exact zeros rather than merely quiet.
            Render(synthObject, 0.06f);
            Assert.All(Render(synthObject, 0.02f), s => Assert.Equal(0f, s));

            // A second note joining a held one keeps the mix within full scale.
            Input.SetKey(KeyCode.Z, true);
            EngineLoop.RunFrame();
            // Z reaches its sustain level before X joins it.
            Render(synthObject, 0.05f);
            Input.SetKey(KeyCode.X, true);
            EngineLoop.RunFrame();
            Assert.All(Render(synthObject, 0.05f), s => Assert.InRange(s, -1f, 1f));
        }

        [Fact]
        public void UnitySynthPlaysTheKeyedNoteAndFadesOnRelease()
        {
            EngineLoop.Reset();
            var synthObject = new GameObject("Synth");
            var envelope = synthObject.AddComponent<EnvelopeADSR>();
            var instrument = synthObject.AddComponent<UnityInstrument>();
            instrument.envelope = envelope;
            instrument.oscillators = new UnityOscillator[] { synthObject.AddComponent<SinWaveOscillator>() };
            var synth = synthObject.AddComponent<UnitySynthesizer>();
            synth.instrument = instrument;
            synth.synthEnabled = true;
            synth.keyboard = true;
            EngineLoop.RunFrame();

            Input.SetKey(KeyCode.Z, true);
            EngineLoop.RunFrame();
            // The first 0.2 s is discarded so that the measured window lies after the note's
            // onset.
            Render(synthObject, 0.2f);
            AssertSounds(Render(synthObject, 0.2f), MiddleC);

            Input.SetKey(KeyCode.Z, false);
            EngineLoop.RunFrame();
            // After 0.3 s with the key up, the following buffers must hold only exact zeros.
            Render(synthObject, 0.3f);
            Assert.All(Render(synthObject, 0.02f), s => Assert.Equal(0f, s));

            // An oscillator's offset shifts its phase: the note still swings about zero.
            instrument.oscillators[0].offset = 0.25;
            // The same oscillator object, now with offset 0.25, is keyed again through the
            // instrument's array.
            Input.SetKey(KeyCode.Z, true);
            EngineLoop.RunFrame();
            Render(synthObject, 0.2f);
            AssertSounds(Render(synthObject, 0.2f), MiddleC);
        }

        [Fact]
        public void GptSynthVoicesOfOneFilteredInstrumentSoundAsEachAlone()
        {
            EngineLoop.Reset();
            var instrument = GptSineInstrument(new GameObject("Instrument"));
            instrument.filter = instrument.gameObject.AddComponent<ButterworthFilter>();

            // Each call builds fresh voices on the shared instrument and triggers them at time 0.
            // It then sums their output over 2400 samples (50 ms), taking sample i at i / 48000
            // seconds.
            double[] Play(params int[] notes)
            {
                var voices = notes.Select(note => { var v = new GptVoice(); v.Trigger(instrument, note, 0.5, 0); return v; }).ToArray();
                return Enumerable.Range(0, 2400).Select(i => voices.Sum(v => v.GetSample(i / (double)SampleRate, SampleRate))).ToArray();
            }

            var together = Play(60, 67);
            var c = Play(60);
            var g = Play(67);
            // Equality to 9 decimal places holds only if the voices' filtering does not interact,
            // so that notes 60 and 67 together equal the sum of each played alone.
            Assert.All(Enumerable.Range(0, together.Length), i => Assert.Equal(c[i] + g[i], together[i], 9));
        }

        // A GPT synth sine instrument on go: 10 ms attack and decay to half level, 50 ms release.
        private static Instrument GptSineInstrument(GameObject go)
        {
            var osc = go.AddComponent<SineWaveOscillator>();
            osc.amplitude = 1f;
            osc.length = 1f;
            var adsr = go.AddComponent<ADSR>();
            adsr.attack = 0.01f;
            adsr.decay = 0.01f;
            adsr.sustain = 0.5f;
            adsr.release = 0.05f;
            var instrument = go.AddComponent<Instrument>();
            instrument.adsr = adsr;
            return instrument;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        // Runs the engine's audio callback in 10 ms stereo buffers; returns the left channel.
        private static float[] Render(GameObject go, float seconds)
        {
            // 48000 / 100 gives 480 frames per 10 ms buffer.
            const int frames = SampleRate / 100;
            var left = new List<float>();
            // One buffer is rendered per 10 ms requested, so 0.2 s gives 20 buffers and 9600
            // left-channel samples.
            for (var b = 0; b < seconds * 100; b++)
            {
                // A fresh zeroed buffer is used each pass, interleaved left then right, which
                // makes 960 floats.
                var data = new float[frames * 2];
                EngineLoop.RunAudioFilters(go, data, 2);
                for (var i = 0; i < frames; i++) left.Add(data[i * 2]);
            }
            return left.ToArray();
        }

        /// <summary>
        /// Root mean square of the samples; LINQ's Average throws on an empty sequence.
        /// </summary>
        private static double Rms(IEnumerable<float> samples) => Math.Sqrt(samples.Average(s => s * s));

        private static void AssertSounds(float[] samples, double hertz)
        {
            // An RMS of 0.05 or less fails as silence before pitch is checked.
            Assert.True(Math.Sqrt(samples.Average(s => s * s)) > 0.05, "silent");
            var upCrossings = Enumerable.Range(1, samples.Length - 1).Count(i => samples[i - 1] < 0 && samples[i] >= 0);
            // Crossings per second: for example, 52 crossings in 9600 samples give 52 × 48000 /
            // 9600 = 260 Hz, inside the range for middle C.
            Assert.InRange(upCrossings * (double)SampleRate / samples.Length, hertz * 0.97, hertz * 1.03);
        }
    }
}
