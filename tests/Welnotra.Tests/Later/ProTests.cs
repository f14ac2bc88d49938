using System;
using System.Linq;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.IAP;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Welnotra.Server;
using Xunit;
using static Welnotra.Tests.Later.Scene;
using static Welnotra.Tests.SceneHelpers;

namespace Welnotra.Tests.Later
{
    /// <summary>Upgrading to pro: the store, the backend's status, the trial. Nothing here opens the gate but a test's own call.</summary>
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
            StandInStore.ClearApprovals();
            _backend.Stop();
        }

        private Button[] Buttons(int n) => Enumerable.Range(0, n).Select(_ => Button()).ToArray();

        [Fact]
        public void PurchaseIsDeclinedUntilTheStoreApprovesItThenTheReceiptGoesToTheBackendAndStatusIsReadAgain()
        {
            Toasts(out _, out _);
            var windows = Windows();
            var iap = Add<IAPManager>(null);
            // The store's setup, which IAPManager starts on mobile only (Platform is fixed to a desktop OS).
            UnityPurchasing.Initialize(iap, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance())
                .AddProduct("annual", ProductType.Subscription).AddProduct("monthly", ProductType.Subscription));
            var b = Buttons(12);
            var spinner = Go();
            var window = Add<IAPWindow>(null, "monthly", b[0], "annual", b[1], "restore", b[2], "eula", b[3],
                "privacy", b[4], "refund", b[5], "syncingDataSpinner", spinner);
            var menuSpinner = Go();
            menuSpinner.SetActive(false);
            Add<PurchaseProMenu>(null, "monthly", b[6], "annual", b[7], "restore", b[8], "eula", b[9],
                "privacy", b[10], "refund", b[11], "syncingDataSpinner", menuSpinner);
            windows.OpenWindow(window.gameObject);
            EngineLoop.RunFrame();

            Click(b[1]);
            Assert.False(spinner.activeSelf);
            Assert.Same(window.gameObject, windows.ActiveWindow);

            // The test's own approval. The menu wires its buttons on mobile only, so its click buys nothing.
            const string receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"t-1\",\"Payload\":\"p\"}";
            StandInStore.ApproveNextPurchase(receipt);
            Click(b[7]);
            Assert.False(menuSpinner.activeSelf);
            Click(b[1]);
            Assert.True(spinner.activeSelf);
            Assert.True(Until(() => windows.ActiveWindow == null));

            Assert.False(spinner.activeSelf);
            var received = _backend.Received.ToList();
            var posted = received.FindIndex(r => r.Path == "iap");
            Assert.Equal(receipt, received[posted].Body);
            Assert.Contains(received.Skip(posted), r => r.Path == "auth/status");
            Assert.False(Db.Cells.Pro.Value);
        }

        [Fact]
        public void UpgradeToProMovesOnToTheMainSceneOnlyOnceTheBackendReportsPro()
        {
            var b = Buttons(4);
            Add<UpgradeToProManager>(null, "choosePlanButton", b[0], "logoutButton", b[1], "deleteAccountButton", b[2],
                "closeButton", b[3], "iapArea", Go(), "syncingDataSpinner", Go());
            EngineLoop.RunFrame();
            EngineLoop.RunFrame(10f);
            Assert.True(Until(() => Db.Cells.TrialStatus.Value == TrialStatus.NotStarted));
            EngineLoop.RunFrames(3);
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
