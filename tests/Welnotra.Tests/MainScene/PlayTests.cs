using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.Components.Bank;
using Galvetix.Welnotra.Presentation.Components.Piano;
using Galvetix.Welnotra.Presentation.Components.Sidebar;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Utils.ReadOnly;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Welnotra.Tests.MainScene.Scene;

namespace Welnotra.Tests.MainScene
{
    public class PlayTests : DataFolderTest
    {
        [Fact]
        public void APadPlaysItsChordThePianoLabelsItAndStopSustainAndListenEndOrHoldIt()
        {
            Load();
            var list = BankList(out _);
            var piano = Obj("Piano");
            var keys = new List<PianoKey>();
            for (var octave = 0; octave < 9; octave++)
                foreach (var letter in Data.Letters)
                {
                    var key = Obj($"{letter}{octave}", piano);
                    Add<Animator>(key);
                    Add<MeshRenderer>(key);
                    keys.Add(Add<PianoKey>(key, "octave", octave, "letter", letter, "displayBackground", Obj("Background", key), "display", Text("Label", key)));
                }
            Add<Piano>(piano, "keyMat", new Material(new Shader()));
            var listen = Add<ListenButton>(Obj("Listen"), "button", Button("ListenButton"));
            var stop = Sidebar<StopSidebarButton>("Stop");
            var sustain = Sidebar<SustainSidebarButton>("Sustain");
            Activate();

            Assert.True(EngineLoop.RunUntil(() => list.Entries.Any(), 120));
            var row = (BankListItem)list.Entries.First();
            var cymatic = Db.Cells.ActiveBanks.Value[0].Cymatics.First(c => c.Scale != Scale.blank);
            var pad = row.cymatics.Single(p => cymatic.CymaticId.Equals(p.CymaticId));
            var padButton = SceneHelpers.Get<Button>(pad, "cymaticButton");

            Click(padButton, up: false);
            var state = Audio.Cells.State.Value;
            Assert.True(state.Playing && pad.Vibing);
            Assert.Equal(cymatic.CymaticId, state.LastPlayedCymatic.CymaticId);
            string[] Labels() => state.Played.Select(v => keys.Single(k => k.Midi == v.Midi)).Select(k => k.display.gameObject.activeSelf ? k.display.text : null).ToArray();
            Assert.All(Labels(), Assert.NotEmpty);
            DbUtils.UpdatePDb(r => r.PianoDisplayType = PianoDisplayType.Pitch);
            Assert.Equal(state.Played.Select(v => v.Letter.DisplayName()), Labels());
            DbUtils.UpdatePDb(r => r.PianoDisplayType = PianoDisplayType.Voice);
            Assert.Equal(state.Played.Select((v, i) => v.Bass ? "B" : (state.Played.Bass.Count > 0 ? i : i + 1).ToString()), Labels());
            DbUtils.UpdatePDb(r => r.PianoDisplayType = PianoDisplayType.Solfege);
            Assert.All(Labels(), Assert.NotEmpty);

            // Sustain (on by default) holds the chord after the pad is let go; stop ends it.
            Click(padButton, down: false);
            Assert.True(Audio.Cells.State.Value.Playing && pad.Vibing);
            Click(stop.iconButton.button);
            Assert.False(Audio.Cells.State.Value.Playing || pad.Vibing);
            Assert.True(Audio.Cells.State.Value.ResetVoiceLead);
            Assert.DoesNotContain(keys, k => k.display.gameObject.activeSelf);
            Click(sustain.iconButton.button);
            Assert.False(DbUtils.ActiveRepository.Sustain);
            Click(padButton, up: false);
            Assert.True(Audio.Cells.State.Value.Playing);
            Click(padButton, down: false);
            Assert.False(Audio.Cells.State.Value.Playing || pad.Vibing);

            // Listening to a chord stops the one playing and plays bass, then the first voice.
            Click(padButton, up: false);
            Assert.True(Audio.Cells.State.Value.Playing);
            var notes = new List<int>();
            Midi.NoteOnEvent += notes.Add;
            listen.Play(new ReadOnlyList<Letter>(new[] { Letter.C, Letter.E, Letter.G }));
            EngineLoop.RunFrame();
            Midi.NoteOnEvent -= notes.Add;
            listen.StopIfPlaying();
            Assert.False(Audio.Cells.State.Value.Playing);
            var root = new Voice(Letter.C, 3);
            Assert.Equal(new[] { root.Shift(-1).Midi, root.Midi }, notes.Take(2));
            Done();
        }

        [Fact]
        public void APianoKeySlidBackToBeforeItsReleaseEndsKeepsSounding()
        {
            Load();
            var piano = Obj("Piano");
            PianoKey Key(Letter letter, float x)
            {
                var key = Obj(letter.ToString(), piano);
                key.transform.position = new Vector3(x, 0, 10);
                Add<Animator>(key);
                Add<MeshRenderer>(key);
                Add<Collider>(key);
                return Add<PianoKey>(key, "octave", 4, "letter", letter, "displayBackground", Obj("Background", key), "display", Text("Label", key));
            }
            var (c, d) = (Key(Letter.C, 0), Key(Letter.D, 1));
            Add<Piano>(piano, "keyMat", new Material(new Shader()));
            var camera = new GameObject("Camera").AddComponent<Camera>();
            Activate();

            // The pointer is held and slides C, D, then back to C before C's release (0.1 s) is due.
            void PointAt(PianoKey key)
            {
                camera.transform.position = new Vector3(key.transform.position.x, 0, 0);
                UnityEngine.Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
                EngineLoop.RunFrame();
            }
            UnityEngine.Input.SetKey(KeyCode.Mouse0, true);
            PointAt(c);
            PointAt(d);
            PointAt(c);
            EngineLoop.RunFrames(30);
            Assert.True(Midi.IsPlaying(c.Midi));
            Assert.False(Midi.IsPlaying(d.Midi));
            UnityEngine.Input.SetKey(KeyCode.Mouse0, false);
            EngineLoop.RunFrames(30);
            Assert.False(Midi.IsPlaying(c.Midi));
            Done();
        }

        [Fact]
        public void PressingAPadAgainStepsItsExpression()
        {
            Load();
            var list = BankList(out _);
            Activate();
            Assert.True(EngineLoop.RunUntil(() => list.Entries.Any(), 120));
            var id = Db.Cells.ActiveBanks.Value[0].Cymatics.First(c => c.Scale != Scale.blank).CymaticId;
            Cymatic Stored() => DbUtils.ActiveRepository.Cymatics[id];
            AddExpressions(id, Scale.lydian, Scale.locrian);
            var padButton = SceneHelpers.Get<Button>(((BankListItem)list.Entries.First()).cymatics.Single(p => id.Equals(p.CymaticId)), "cymaticButton");

            var scales = new List<Scale>();
            for (var i = 0; i < 4; i++)
            {
                Click(padButton);
                scales.Add(Audio.Cells.State.Value.LastPlayedCymatic.Scale);
                Assert.Equal(Stored().Scale, scales[i]);
            }
            // Setting the order moved the pending expression past the one shown, so the first press plays the second.
            var first = Stored().Expressions[0].Scale;
            Assert.Equal(new[] { Scale.lydian, Scale.locrian, first, Scale.lydian }, scales);
            Done();
        }
    }
}
