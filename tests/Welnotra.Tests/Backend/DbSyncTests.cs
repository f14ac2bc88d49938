using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Presentation.Server;
using Michsky.UI.ModernUIPack;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Welnotra.Tests.Backend
{
    public class DbSyncTests : BackendTest
    {
        [Fact]
        public void ProAccountPushesTheLocalDatabaseAndPullsTheRemoteOneWhenTheyDiffer()
        {
            SignIn("eve");
            // Behind the pro gate by the test's own call: the account status that a paid account has.
            Server.SetAccountStatusByTest("eve", "active", 60 * 24 * 30, "ended");
            // Signing in again with the stored credentials: pro, with no library on the server yet.
            Make<LoginManager>();
            RunUntil(() => SceneManager.LoadedSceneNames.Contains("Main"));
            Assert.True(Cells.Db.Cells.Pro.Value);
            Assert.Contains(Server.Received, r => r.Method == "GET" && r.Path == "user/db");

            var sync = Make<ManualDbSync>();
            var modal = Get<ModalWindowManager>(sync, "unsyncedChanges");
            RunUntil(() => Server.Received.Any(r => r.Path == "user/dbstats") && !Shown(sync, "loading"));
            Assert.False(sync.IsSynced);

            // Local ahead of a server that holds nothing: the user keeps the local library.
            sync.OnSyncClicked();
            RunUntil(() => modal.isOn);
            Assert.StartsWith("Last synced from Unknown", Text(sync, "unsyncedChangesText"));
            modal.onConfirm.Invoke();
            RunUntil(() => Server.Received.Any(r => r.Method == "POST" && r.Path == "user/db") && !Shown(sync, "loading"));
            Assert.True(sync.IsSynced);

            // Another device pushed a later library: the user takes the remote one.
            var remote = new Repository(DbUtils.ProRepository) { Sustain = !DbUtils.ProRepository.Sustain };
            remote.SyncNow();
            remote.LastSynced = remote.LastSynced.Value.AddMinutes(5);
            Await(Backend.PushToRemote(remote));
            modal.CloseWindow();
            sync.OnSyncClicked();
            RunUntil(() => modal.isOn);
            modal.CloseWindow();
            RunUntil(() => DbUtils.ProRepository.Sustain == remote.Sustain && sync.IsSynced);
        }
    }
}
