using System.Linq;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Presentation;
using Galvetix.Welnotra.Presentation.Components;
using TMPro;
using UnityEngine;
using Xunit;
using static Welnotra.Tests.Screens.Scene;
using static Welnotra.Tests.SceneHelpers;

namespace Welnotra.Tests.Screens
{
    public class LoggingTests : DataFolderTest
    {
        [Fact]
        public void DebugWindowListsEveryLogMessageOnce()
        {
            Begin();
            var all = Add<AllLogMessages>(null);
            Debug.Log("first");
            var list = (RectTransform)Go("List").transform;
            Add<DebugWindow>(null, "list", list);
            Debug.LogWarning("second");

            Assert.Equal(all.Messages.Count, list.childCount);
            var last = list.GetChild(list.childCount - 1).GetComponent<TMP_Text>();
            Assert.StartsWith($"({Application.version}) Warning: second", last.text);
            Assert.Equal(Color.yellow, last.color);
        }

        [Fact]
        public void ToastsMergeRepeatsIntoACountAndShowTheNextMessageAfterwards()
        {
            Begin();
            var toast = Toasts(out var count, out var countText);
            CLogger.Instance.LogWarning("Disk full");
            CLogger.Instance.LogWarning("Disk full");
            CLogger.Instance.Log("Saved");
            CLogger.Instance.LogWarning("Disk full");
            CLogger.Instance.Log("Done");

            Assert.True(Until(() => toast.text == "Disk full" && count.activeSelf));
            Assert.Equal("3", countText.text);
            EngineLoop.RunFrame(1.5f);
            Assert.Equal("Disk full", toast.text);
            EngineLoop.RunFrames(2);
            EngineLoop.RunFrame(1f);
            Assert.True(Until(() => toast.text == "Saved"));
            Assert.False(count.activeSelf);
            Assert.True(toast.gameObject.activeSelf);
            EngineLoop.RunFrame(2.5f);
            Assert.True(Until(() => toast.text == "Done"));
        }

        [Fact]
        public void PianoAlertShowsForAboutASecond()
        {
            Begin();
            var alertObject = Go("Alert");
            var text = Add<TextMeshProUGUI>(null);
            Add<PianoAlert>(null, "alertObject", alertObject, "text", text);
            EngineLoop.RunFrame();
            Assert.False(alertObject.activeSelf);

            PianoAlert.Instance.ShowAlert("Low Interval Limit Avoided");
            Assert.True(alertObject.activeSelf);
            Assert.Equal("Low Interval Limit Avoided", text.text);
            EngineLoop.RunFrame(0.9f);
            Assert.True(alertObject.activeSelf);
            EngineLoop.RunFrame(0.2f);
            Assert.False(alertObject.activeSelf);
        }
    }
}
