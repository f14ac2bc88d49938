using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.Components.ChordQuality;
using Galvetix.Welnotra.Presentation.Layout;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Welnotra.Tests.MainScene.Scene;

namespace Welnotra.Tests.MainScene
{
    public class WindowTests
    {
        private static SelectableButton Selectable(GameObject parent, int index)
        {
            var b = Button("Filter" + index, parent);
            return Add<SelectableButton>(b.gameObject, "index", index, "button", b);
        }

        private static ListenButton Listen(GameObject parent)
        {
            var b = Button("Listen", parent);
            return Add<ListenButton>(b.gameObject, "button", b);
        }

        [Fact]
        public void ChordFiltersArePartlyProTheChosenChordIsSavedAndWindowsQueueAndClose()
        {
            var windows = Load();
            var go = Obj("ChordQualityWindow");
            var circle = Obj("QualityCircle", go);
            RectTransform[] Labels(string name) => Enumerable.Range(0, 12).Select(i => (RectTransform)Text(name + i, Obj(name, circle)).transform.parent).ToArray();
            var qualityCircle = Add<QualityCircle>(circle, "line", Add<LineRenderer>(circle), "intervalIndexes", Labels("Index"), "intervalNames", Labels("Name"));
            var itemPrefab = Obj("Quality", Prefabs);
            Add<ChordQualityListItem>(itemPrefab, "text", Text("Text", itemPrefab), "image", Add<UIManagerImage>(itemPrefab));
            var list = Add<FlexibleGridLayout>("List", go);
            var showAll = Selectable(go, 0);
            var voiceCounts = Enumerable.Range(1, 6).Select(i => Selectable(go, i)).ToArray();
            Add<ChordQualityWindow>(go, "qualityCircleArea", circle, "selectedQuality", Text("Selected", go), "chordQualityListItemPrefab", itemPrefab,
                "qualityList", list, "qualityCircle", qualityCircle, "demoChordQuality", Obj("Demo", go), "listenButton", Listen(go),
                "scaleButton", Button("Scale", go), "scaleDisplay", Text("ScaleText", go), "scaleWindow", Obj("ScaleWindow"), "showAllButton", showAll,
                "voiceCountButtons", voiceCounts, "chordMemberButtons", Enumerable.Range(0, 10).Select(i => Selectable(go, i)).ToArray());
            var sustainGo = Obj("SustainCommonTonesWindow");
            var includeBass = Add<Toggle>("IncludeBass", sustainGo);
            Add<SustainCommonTonesWindow>(sustainGo, "includeBassToggle", includeBass);
            sustainGo.SetActive(false);
            Activate();
            windows.OpenWindow(go);
            EngineLoop.RunFrames(70);

            ChordQualityListItem[] Shown() => list.GetComponentsInChildren<ChordQualityListItem>();
            var all = Data.FilteredChords.Count;
            Assert.Equal(all, list.transform.childCount);
            Click(voiceCounts[2]);
            Click(showAll);
            Assert.All(Shown(), i => Assert.True(i.Chord.Type is ChordType.Ninth or ChordType.Eleventh));
            Assert.InRange(Shown().Length, 1, all - 1);

            // Pro, as the server reports it, filters by voice count and sees every chord.
            GrantPro();
            Click(showAll);
            Assert.Equal(all, Shown().Length);
            Click(voiceCounts[2]);
            Assert.All(Shown(), i => Assert.Equal(3, i.Chord.Value.Length));
            var chosen = Shown().First();
            chosen.OnSelected();
            var chord = DbUtils.ActiveRepository.ActivePalette.Setting.Chord;
            Assert.Equal((chosen.Chord, false), (chord.Value, chord.Follow));

            windows.QueueWindow(sustainGo);
            Assert.Same(go, windows.ActiveWindow);
            Click(windows.background);
            Assert.Same(sustainGo, windows.ActiveWindow);
            EngineLoop.RunFrames(20);
            Assert.False(go.activeSelf);
            var bass = DbUtils.ActiveRepository.ActivePalette.Setting.SustainCommonTones.Value.IncludeBass;
            Assert.Equal(bass, includeBass.isOn);
            Click(includeBass);
            Assert.Equal(!bass, DbUtils.ActiveRepository.ActivePalette.Setting.SustainCommonTones.Value.IncludeBass);
            windows.CloseWindow();
            Assert.False(sustainGo.activeSelf);
            Done();
        }
    }
}
