using System.IO;
using System.Linq;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.Presentation.Setup;
using Michsky.UI.ModernUIPack;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Welnotra.Tests.Backend
{
    public class CrashAndUpdateTests : BackendTest
    {
        [Fact]
        public void AnErrorShowsTheCrashDialogAndPostsTheLog()
        {
            var crash = Make<CrashHandler>();
            Debug.Log("before the crash");
            Debug.LogError("Sampler exploded");
            RunUntil(() => Server.Logs.Count == 1);
            Assert.True(Get<ModalWindowManager>(crash, "errorMessageWindow").isOn);
            Assert.Contains("Sampler exploded", Server.Logs[0]);
            Assert.Contains("before the crash", Server.Logs[0]);
        }

        private static string Manifest(string version, string required) =>
            $"MAINTENANCE: 0\nVERSION: {version}\nWINDOWS: https://updates.example:4223/win.zip\nOSX: https://updates.example:4223/welnotra.pkg\n" +
            $"WINDOWS_FILE: win.zip\nOSX_FILE: welnotra.pkg\nWINDOWS_UPDATER: https://updates.example:4223/updater.exe\nREQUIRED: {required}\n";

        [Fact]
        public void SameVersionGoesOnToTheGameEntryScene()
        {
            Server.PutFile("manifest3.txt", Manifest(Application.version, "0.1.0"));
            Make<WelnotraUpdater>();
            RunUntil(() => SceneManager.LoadedSceneNames.Contains("GameEntry"));
            Assert.Contains(Server.Received, r => r.Path == "manifest3.txt");
        }

        [Fact]
        public void NewerRequiredVersionAsksTheUserWithoutSkipAndDownloadsTheUpdate()
        {
            Server.PutFile("manifest3.txt", Manifest("9.0.0", "0.1.0, 9.0.0"));
            Server.PutFile("welnotra.pkg", "installer");
            var updater = Make<WelnotraUpdater>();
            RunUntil(() => Text(updater, "to") == "9.0.0");
            Assert.True(Shown(updater, "buttonContainer"));
            Assert.False(Get<Button>(updater, "skipUpdateButton").gameObject.activeSelf);

            Click(Get<Button>(updater, "updateButton"));
            var file = Path.Combine(DataFolder, "Updates", "welnotra.pkg");
            RunUntil(() => Server.Received.Any(r => r.Path == "welnotra.pkg") && File.Exists(file) && File.ReadAllText(file) == "installer");
            Assert.DoesNotContain("GameEntry", SceneManager.LoadedSceneNames);
        }
    }
}
