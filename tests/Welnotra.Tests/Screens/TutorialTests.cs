using System;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Components.Audio;
using Galvetix.Welnotra.Presentation.Tutorial;
using Galvetix.Welnotra.Presentation.Tutorial.DBModifyingSteps;
using Galvetix.Welnotra.Presentation.Tutorial.GenericSteps;
using Galvetix.Welnotra.Presentation.Tutorial.SpecificSteps;
using Galvetix.Welnotra.Presentation.Tutorial.SpecificSteps.WorkingWithAudio;
using Galvetix.Welnotra.Presentation.Tutorial.Tutorials;
using Galvetix.Welnotra.Presentation.Tutorial.UI;
using Newtonsoft.Json.Linq;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Welnotra.Tests.Screens.Scene;
using static Welnotra.Tests.SceneHelpers;

namespace Welnotra.Tests.Screens
{
    public class TutorialTests : DataFolderTest
    {
        [Fact]
        public void TutorialRunsInTheTutorialStoresStepByStepOnTheUsersActionsAndPostsItsCompletion()
        {
            Begin();
            using var backend = SignIn();
            AnalyticsService.ClearRecorded();
            var windows = Windows();
            var canvas = Add<Canvas>(null).gameObject;
            Add<ClickBlocker>(canvas, "image", Add<Image>(null));
            var confirm = Button();
            Add<ExplanationWindow>(canvas, "content", Add<TextMeshProUGUI>(null), "stepCompleteButton", confirm);
            Add<HighlightManager>(canvas, "left", Go().transform, "right", Go().transform, "up", Go().transform, "down", Go().transform);
            Add<TutorialArrow>(canvas, "image", Add<Image>(null));
            // The downloader is in the scene, with nothing to download.
            var progressBar = Add<DownloadProgressBar>(null, "downloadText", Add<TextMeshProUGUI>(null));
            Add<SamplerDownloader>(null, "progressBar", progressBar).gameObject.SetActive(false);

            // The main view's controls that the steps point at; the sidebar button opens a window.
            var settings = Go("Settings");
            var sidebar = Button();
            sidebar.onClick.AddListener(() => windows.OpenWindow(settings));
            var sustain = Add<Toggle>(null);
            var chord = Add<TMP_InputField>(null);

            var tutorialObject = Go("Tutorial");
            tutorialObject.SetActive(false);
            Add<TutorialStepClick>(tutorialObject, "button", sidebar);
            Add<TutorialStepToggle>(tutorialObject, "item", sustain);
            Add<TutorialStepChangeTextField>(tutorialObject, "textbox", chord, "expectedValue", "Cmaj7");
            Add<TutorialStepCloseWindow>(tutorialObject);
            Add<TutorialStepChangeLayerAuto>(tutorialObject, "layer", Layer.Bank);
            Add<TutorialStepSequencerPattern>(tutorialObject, "pattern", SortOrder.Descending, "explanation", "Pick a pattern");
            Add<TutorialStepWaitForDownload>(tutorialObject);
            var tutorial = tutorialObject.AddComponent<OverviewTutorial>();
            tutorial.tutorialId = TutorialId.Dashboard;
            tutorialObject.SetActive(true);

            var window = Go("Tutorials");
            window.SetActive(false);
            var item = Button(window);
            var listItem = item.gameObject.AddComponent<TutorialListItem>();
            var mark = Add<Image>(null);
            Set(listItem, "tutorial", tutorial);
            Set(listItem, "title", Add<TextMeshProUGUI>(null));
            Set(listItem, "completed", mark);
            Set(listItem, "highlight", Go());
            var manager = Add<TutorialsManager>(null, "tutorialsWindow", window, "tutorialsCanvas", Add<CanvasGroup>(null),
                "quitTutorialButton", Button());
            var start = Button();
            var tutorialWindow = window.AddComponent<TutorialWindow>();
            Set(tutorialWindow, "manager", manager);
            Set(tutorialWindow, "toggle", Add<Toggle>(null));
            Set(tutorialWindow, "time", Add<TextMeshProUGUI>(null));
            Set(tutorialWindow, "description", Add<TextMeshProUGUI>(null));
            Set(tutorialWindow, "startTutorialButton", start);
            window.SetActive(true);
            EngineLoop.RunFrame();

            windows.OpenWindow(window);
            Click(item);
            Click(start);
            Assert.True(Db.Cells.TutorialMode.Value);
            Assert.Same(Db.Cells.TutorialRepository.Value, Db.Cells.Repository.Value);

            Click(sidebar);
            Assert.Same(settings, windows.ActiveWindow);
            Click(sustain);
            chord.text = "cmaj7";
            Click(windows.background.GetComponent<Button>());
            Assert.Null(windows.ActiveWindow);
            Assert.Equal(Layer.Bank, PDb.Cells.ActiveLayerSink.Value.Layer);
            Assert.Equal(SortOrder.Descending, Db.Cells.SequencerDirection.Value);
            Assert.NotNull(manager.ActiveTutorial);

            Click(confirm);
            Assert.True(Until(() => manager.ActiveTutorial == null));
            Assert.False(Db.Cells.TutorialMode.Value);
            Assert.NotEqual(SortOrder.Descending, Db.Cells.SequencerDirection.Value);
            Assert.True(Until(() => DbUtils.AccountData.TutorialsCompleted.Contains((int)TutorialId.Dashboard)));
            Assert.Contains(backend.Received, r => r.Path == "user/tutorials" &&
                JObject.Parse(r.Body)["tutorials"].ToObject<int[]>().SequenceEqual(new[] { 3 }));
            Assert.Contains(AnalyticsService.Recorded, e => e.Name == "tutorialCompleted" && (int)e.Parameters["tutorialId"] == 3);
            Assert.True(Until(() => windows.ActiveWindow == window));
            Assert.Equal(ColorUtils.ToColor("28D909FF"), mark.color);
        }
    }
}
