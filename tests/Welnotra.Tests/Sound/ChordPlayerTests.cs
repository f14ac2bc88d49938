/*
 * Tests chord playback against a scene built from fresh in-memory MIDI ports. Each test resets the
 * ports, adds the metronome and chord player, and enables an output. It then changes settings
 * through DbUtils and plays chords with CymaticActions. The checks compare the note-on and
 * note-off messages recorded on the memory output port, and the sampler's note levels, with the
 * Played notes in the audio state. Sequencer tests record metronome ticks through a listener, and
 * the DAW-sync tests drive the clock by feeding MIDI Start and Timing Clock bytes into an input
 * port.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Components.SequencerUI;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Presentation.Setup;
using Juce4Unity;
using UnityEngine;
using Xunit;
using static Welnotra.Tests.Juce4Unity.JuceSamplerTests;
using static Welnotra.Tests.SceneHelpers;
using static Welnotra.Tests.Sound.SoundScene;

namespace Welnotra.Tests.Sound
{
    public class ChordPlayerTests : DataFolderTest
    {
        /// <summary>
        /// Reads the notes of the current audio state into a new array, so calling it right after a
        /// Play captures that chord before the next one replaces it.
        /// </summary>
        private static int[] Played() => Audio.Cells.State.Value.Played.MidiValues.ToArray();

        [Fact]
        public void APlayedChordSoundsOnTheSamplerAndTheEnabledOutputUntilTheNextChordOrAStop()
        {
            // Ports must be replaced before Persistent adds the player, and Device refreshes the
            // device list so the new "Keys" output can be found and enabled.
            BeginWithNewPorts();
            var port = Ports.AddOutput("Keys");
            Persistent();
            Devices.Instance.SetOutputEnabled(Device("Keys"), true);
            Juce.EnableSampler();

            CymaticActions.Instance.Play(Chord(0));
            var first = Played();
            // The note-ons leave the port in the same order as the Played notes, and byte 1 of
            // each message is the key.
            Assert.Equal(first, NoteOns(port).Select(m => (int)m[1]));
            // The palette's dynamics: velocity 100 with a swell of depth 16.
            Assert.All(NoteOns(port), m => Assert.InRange(m[2], 84, 116));
            // The sampler reports a note's level as velocity over 127, so the 84 to 116 velocity
            // window becomes about 0.661 to 0.913.
            Assert.All(first, midi => Assert.InRange(samplerQueryNote(1, midi), 84 / 127f, 116 / 127f));

            CymaticActions.Instance.Play(Chord(1));
            var second = Played();
            // Playing the next chord releases every note of the first one; both sides are sorted
            // because only the release order is left open.
            Assert.Equal(first.Order(), NoteOffs(port).Select(m => (int)m[1]).Order());
            // Note-ons accumulate on the port, so the first chord's notes come first and the
            // second chord's notes follow in their own order.
            Assert.Equal(first.Concat(second), NoteOns(port).Select(m => (int)m[1]));

            // The stop goes through the same action cell the app dispatches on, not through
            // CymaticActions.
            Audio.Cells.ActionToDispatch.Update(new StopAction());
            // Skips the note-offs already sent when the second chord replaced the first, leaving
            // only those caused by the stop.
            Assert.Equal(second.Order(), NoteOffs(port).Skip(first.Length).Select(m => (int)m[1]).Order());
            Assert.All(second, midi => Assert.Equal(0f, samplerQueryNote(1, midi)));

            // The bass ends after its own sustain (100%: one tick), while the chord sounds on.
            var chord = Chord(0);
            DbUtils.UpdateDb(rep =>
            {
                var bass = rep.Cymatics[chord.CymaticId].Setting.Bass;
                bass.SetEnabled(true);
                bass.LocalValue.Sustain = 100;
            });
            CymaticActions.Instance.Play(chord);
            // Counts every note-off sent so far; with four-note chords this is 8, and the wait
            // below ends at the ninth.
            var offs = first.Length + second.Length;
            Assert.True(Until(() => NoteOffs(port).Length > offs));
            // Only the bass notes are released before the chord itself, and they go in the order
            // of the state's Bass list.
            Assert.Equal(Audio.Cells.State.Value.Played.Bass.Select(v => v.Midi), NoteOffs(port).Skip(offs).Select(m => (int)m[1]));
        }

        [Fact]
        public void SustainedCommonTonesSoundOnWhileTheOthersAreStruckAgainOneStrumStepApart()
        {
            BeginWithNewPorts();
            var port = Ports.AddOutput("Keys");
            Persistent();
            Devices.Instance.SetOutputEnabled(Device("Keys"), true);
            var chord = Chord(0);
            DbUtils.UpdateDb(rep =>
            {
                // With strum on, one note sounds at once and the rest follow over the frames run
                // below.
                rep.ActivePalette.APSetting.Strum.Value.Enabled = true;
                var tones = rep.Cymatics[chord.CymaticId].Setting.SustainCommonTones;
                tones.Follow = false;
                tones.SetEnabled(true);
            });

            CymaticActions.Instance.Play(chord);
            // Only the first strum step has sounded at this point.
            Assert.Single(NoteOns(port));
            EngineLoop.RunFrames(30);
            var first = Played();
            Assert.Equal(first, NoteOns(port).Select(m => (int)m[1]));

            CymaticActions.Instance.Play(chord);
            EngineLoop.RunFrames(30);
            var second = Played();
            // The chord is played twice, so at least one tone must be shared or the sustaining
            // rule would go untested.
            var common = first.Intersect(second).ToArray();
            Assert.NotEmpty(common);
            // Shared tones get no note-off; only the first chord's other notes are released.
            Assert.Equal(first.Except(common).Order(), NoteOffs(port).Select(m => (int)m[1]).Order());
            // The second strum strikes only the notes that are not shared, in Played order.
            Assert.Equal(first.Concat(second.Except(common)), NoteOns(port).Select(m => (int)m[1]));
        }

        [Fact]
        public void WithTheSequencerOnTheNotesComeOnePerTickInThePatternsOrder()
        {
            BeginWithNewPorts();
            var port = Ports.AddOutput("Keys");
            var metronome = Persistent();
            Devices.Instance.SetOutputEnabled(Device("Keys"), true);
            DbUtils.UpdateDb(rep =>
            {
                var sequencer = rep.ActivePalette.APSetting.Sequencer.Value;
                (sequencer.Enabled, sequencer.BPM, sequencer.Subdivisions) = (true, 450, 9);
                (sequencer.Direction, sequencer.Loop, sequencer.Sustain) = (SortOrder.Descending, false, 50);
            });
            // The sequencer settings reach the metronome: 450 BPM, the subdivision stored as
            // 0.375, and its own ticker thread.
            Assert.Equal((450, 0.375f, true), (metronome.BPM, metronome.Subdivisions, metronome.UseTickerThread));
            var heard = new ConcurrentQueue<int>();
            // Each tick records how many note-ons have been sent; the queue is concurrent because
            // ticks arrive on the ticker thread.
            metronome.tick.AddListener(() => heard.Enqueue(NoteOns(port).Length));

            CymaticActions.Instance.Play(Chord(0));
            // Descending direction plays the non-bass notes in the reverse of Played order.
            var notes = Audio.Cells.State.Value.Played.Where(v => !v.Bass).Select(v => v.Midi).Reverse().ToArray();
            // Ticks before the chord sound nothing.
            Assert.True(Until(() => heard.Count(n => n > 0) > notes.Length));

            Assert.Equal(notes, NoteOns(port).Select(m => (int)m[1]));
            // After the silent ticks before the chord, the counts climb by one per tick and then
            // repeat, since Loop is off: with three notes, 1, 2, 3, 3.
            Assert.Equal(Enumerable.Range(1, notes.Length).Append(notes.Length), heard.SkipWhile(n => n == 0).Take(notes.Length + 1));
            // Each note sounds for half a tick.
            Assert.True(Until(() => NoteOffs(port).Length == notes.Length));
            Assert.Equal(notes.Order(), NoteOffs(port).Select(m => (int)m[1]).Order());
        }

        [Fact]
        public void TappingSetsTheSequencersTempoAndTheMetronomeFollowsIt()
        {
            BeginWithNewPorts();
            var metronome = Persistent();
            var tap = Add<SequencerTap>(null);
            // Advances the clock by 30 seconds before the first tap.
            EngineLoop.RunFrame(30f);

            tap.OnTap();
            EngineLoop.RunFrame(0.4f);
            // Two taps 0.4 s apart give 60 / 0.4 = 150 BPM.
            tap.OnTap();

            Assert.Equal(150, Db.Cells.SequencerBPM.Value);
            Assert.Equal(150, metronome.BPM);
        }

        [Fact]
        public void WithDawSyncTheSequencerPlaysOnTheClockOfTheChosenInputAndTheMetronomeMeasuresItsTempo()
        {
            BeginWithNewPorts();
            var daw = Ports.AddInput("DAW");
            var port = Ports.AddOutput("Keys");
            var metronome = Persistent();
            Devices.Instance.SetOutputEnabled(Device("Keys"), true);
            // Refreshes the device list so the "DAW" input exists before it is chosen as the sync
            // device.
            Device("DAW");
            DbUtils.UpdatePDb(rep => rep.DAWSyncDevice = "DAW");
            DbUtils.UpdateDb(rep =>
            {
                var sequencer = rep.ActivePalette.APSetting.Sequencer.Value;
                (sequencer.Enabled, sequencer.DAWSync, sequencer.ContinuePlaying) = (true, true, false);
                (sequencer.Direction, sequencer.Loop) = (SortOrder.Descending, false);
            });
            CymaticActions.Instance.Play(Chord(0));
            var notes = Audio.Cells.State.Value.Played.Where(v => !v.Bass).Select(v => v.Midi).Reverse().ToArray();
            var ticks = 0;
            metronome.tick.AddListener(() => ticks++);

            // 0xFA is the MIDI Start message; each 0xF8 below is one Timing Clock pulse.
            daw.Feed(0xFA);
            // A quarter note is 24 pulses; these come about 10 ms apart. The tempo is measured
            // over the last quarter note.
            var quarter = Stopwatch.StartNew();
            for (var i = 0; i < 48; i++)
            {
                // The stopwatch restarts before pulse 23, so it spans the 24 sleeps up to pulse
                // 47: at least 240 ms, or about 250 BPM or lower.
                if (i == 23) quarter.Restart();
                daw.Feed(0xF8);
                if (i < 47) Thread.Sleep(10);
            }

            var bpm = 60 / quarter.Elapsed.TotalSeconds;
            Assert.False(metronome.UseTickerThread);
            // The measured tempo only has to fall within a factor of two of the wall-clock
            // estimate, because sleeps overrun.
            Assert.InRange(metronome.BPMInUse, bpm / 2, bpm * 2);
            // Start, then one tick per 12 pulses (an eighth note, the default subdivision): five,
            // fewer only where a pulse came too late for the clock to count as running.
            Assert.InRange(ticks, 3, 5);
            // Each tick sounds the next note in descending order, so the notes heard are the first
            // ticks of the reversed list.
            Assert.Equal(notes.Take(ticks), NoteOns(port).Select(m => (int)m[1]));
        }

        [Fact]
        public void WithDawSyncAStrongSwingOnTheShortestTupletStillTicksOnTheClock()
        {
            BeginWithNewPorts();
            // Not "DAW": the metronome of the test before stays subscribed to its device's input.
            var daw = Ports.AddInput("Clock");
            var metronome = Persistent();
            Device("Clock");
            DbUtils.UpdatePDb(rep => rep.DAWSyncDevice = "Clock");
            DbUtils.UpdateDb(rep =>
            {
                var sequencer = rep.ActivePalette.APSetting.Sequencer.Value;
                (sequencer.Enabled, sequencer.DAWSync, sequencer.ContinuePlaying) = (true, true, false);
                (sequencer.Subdivisions, sequencer.Tuplet, sequencer.Swing) = (11, Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Tuplet.Eleventh, 20);
            });
            // Eleven subdivisions in an eleventh tuplet leave one clock pulse per beat.
            Assert.Equal(1, metronome.ClockPulsesPerBeat);
            var ticks = 0;
            metronome.tick.AddListener(() => ticks++);

            // One pulse a tick; at swing 20 the even beats round to no pulses at all.
            var fed = System.Threading.Tasks.Task.Run(() =>
            {
                daw.Feed(0xFA);
                for (var i = 0; i < 4; i++) daw.Feed(0xF8);
            });
            // The pulses are fed on a worker task, so a blocked input fails the test after five
            // seconds instead of hanging it.
            Assert.True(fed.Wait(5000), "The MIDI input hangs");
            // Start plus four pulses allows at most five ticks; swing can drop some of them.
            Assert.InRange(ticks, 2, 5);
        }
    }
}
