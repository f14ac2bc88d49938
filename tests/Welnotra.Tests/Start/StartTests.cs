using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Utils.Serialization;
using UnityEngine;
using Xunit;

namespace Welnotra.Tests.Start
{
    /// <summary>
    /// The player's start (stubs/Player) on a temporary data folder. The first start runs in this
    /// process; later starts run the player as its own process, as each start of the program is.
    /// </summary>
    public class StartTests : DataFolderTest
    {
        private string DataFile(string name) => Path.Combine(DataFolder, name);

        private (int code, string log) StartPlayer()
        {
            var bin = AppContext.BaseDirectory;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            foreach (var arg in new[] { "exec", "--runtimeconfig", Path.Combine(bin, "Welnotra.Tests.runtimeconfig.json"),
                         "--depsfile", Path.Combine(bin, "Welnotra.Tests.deps.json"), typeof(Player.Program).Assembly.Location })
                start.ArgumentList.Add(arg);
            start.Environment["WELNOTRA_DATA_PATH"] = DataFolder;
            using var player = Process.Start(start);
            var log = player.StandardOutput.ReadToEnd();
            player.WaitForExit();
            return ((sbyte)player.ExitCode, log);
        }

        [Fact]
        public void FirstStartWritesTheDatabasesAndTheSecondReadsBackWhatWasSaved()
        {
            SceneHelpers.Begin();
            foreach (var name in new[] { "user.db", "cymasphere.db", "presentation.db" })
                Assert.True(File.Exists(DataFile(name)), name);

            // A change as the program makes it is saved by LocalDbStorage's debounced commit.
            var committed = new ManualResetEventSlim();
            Application.logMessageReceivedThreaded += (message, _, _) => { if (message == "Pro Db committed") committed.Set(); };
            var sustain = !DbUtils.ProRepository.Sustain;
            DbUtils.UpdateDb(repository => repository.Sustain = sustain);
            Assert.True(committed.Wait(10000));

            // The second start commits what it loaded: the change survives only if it was read back.
            var (code, log) = StartPlayer();
            Assert.Equal(0, code);
            Assert.Contains("Loading login scene", log);
            Assert.Equal(sustain, Serializer.Deserialize<Repository>(File.ReadAllBytes(DataFile("cymasphere.db"))).Sustain);
        }

        [Fact]
        public void DamagedDatabaseIsDeletedAndThePlayerQuitsWithMinusOne()
        {
            File.WriteAllBytes(DataFile("cymasphere.db"), new byte[] { 1, 2, 3 });

            var (code, log) = StartPlayer();

            Assert.Equal(-1, code);
            Assert.Contains("Error loading local databases", log);
            Assert.False(File.Exists(DataFile("cymasphere.db")));
            Assert.DoesNotContain("Loading login scene", log);
        }
    }
}
