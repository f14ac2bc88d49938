using System;
using System.IO;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.IAP;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Welnotra.Server;
using Xunit;
using static Welnotra.Tests.Screens.Scene;
using static Welnotra.Tests.SceneHelpers;

namespace Welnotra.Tests.Screens
{
    /// <summary>Upgrading to pro: the plans page, the backend's status, the trial. Nothing here opens the gate but a test's own call.</summary>
    public class ProTests : DataFolderTest
    {
        private readonly BackendServer _backend;

        public ProTests()
        {
            Begin();
            _backend = SignIn();
        }

        public override void Dispose()
        {
            base.Dispose();
            _backend.Stop();
        }

        private Button[] Buttons(int n) => Enumerable.Range(0, n).Select(_ => Button()).ToArray();

        [Fact]
        public void ChoosingAPlanOpensThePlansPageAndTheStatusPollMovesOnToTheMainSceneOnlyOnceTheBackendReportsPro()
        {
            var b = Buttons(4);
            var spinner = Go();
            spinner.SetActive(false);
            Add<UpgradeToProManager>(null, "choosePlanButton", b[0], "logoutButton", b[1], "deleteAccountButton", b[2],
                "closeButton", b[3], "iapArea", Go(), "syncingDataSpinner", spinner);
            EngineLoop.RunFrame();

            // On this desktop build the plan is bought on the plans page, which the player writes to the console.
            var console = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            try { Click(b[0]); }
            finally { Console.SetOut(console); }
            Assert.NotEmpty(DbUtils.AccountData.Token);
            Assert.Contains("/plans?token=" + DbUtils.AccountData.Token, written.ToString());
            Assert.True(spinner.activeSelf);

            // The status poll, every ten seconds: the backend's answer (its trial status) comes, with no pro, and the scene stays.
            EngineLoop.RunFrame(10f);
            Assert.True(Until(() => Db.Cells.TrialStatus.Value == TrialStatus.NotStarted));
            EngineLoop.RunFrames(3);
            Assert.False(spinner.activeSelf);
            Assert.False(Db.Cells.Pro.Value);
            Assert.DoesNotContain("Main", SceneManager.LoadedSceneNames);

            // Behind the gate by the test's own call: the account as a paid subscription would leave it.
            _backend.SetAccountStatusByTest("ada", "active", 60, "not-started");
            EngineLoop.RunFrame(10f);
            Assert.True(Until(() => SceneManager.LoadedSceneNames.Contains("Main")));
            Assert.True(Db.Cells.Pro.Value);
        }

        [Fact]
        public void TrialButtonOffersTheTrialAndShowsTheStatusAgainWhenTheBackendDoesNotStartIt()
        {
            var toast = Toasts(out _, out _);
            var windows = Windows();
            var startTrial = Button();
            var label = Add<TextMeshProUGUI>(startTrial.gameObject);
            var window = Add<UpgradeToProWindow>(null, "startTrial", startTrial);
            EngineLoop.RunFrame(1f);
            EngineLoop.RunFrame(1f);
            windows.OpenWindow(window.gameObject);
            Assert.True(Until(() => label.text == "Start 14 day PRO trial"));
            Assert.True(startTrial.interactable);

            Click(startTrial);
            Assert.False(startTrial.interactable);
            Assert.True(Until(() => startTrial.interactable));
            Assert.Contains(_backend.Received, r => r.Path == "user/activate_trial");
            Assert.Equal("Start 14 day PRO trial", label.text);
            Assert.True(Until(() => toast.text.StartsWith("Unable to start the trial.")));
            Assert.False(Db.Cells.Pro.Value);
            Assert.False(Db.Cells.TrialMode.Value);
        }
    }
}
