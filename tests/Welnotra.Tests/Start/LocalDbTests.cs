using System.IO;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Database;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Xunit;

namespace Welnotra.Tests.Start
{
    public class LocalDbTests
    {
        private static IDb<PresentationRepository> Load(string path)
        {
            IDb<PresentationRepository> db = null;
            LocalDb<PresentationRepository>.Load(path, PresentationRepository.Default()).Then(loaded => db = loaded);
            return db;
        }

        [Fact]
        public void MissingFileGivesTheFallbackCommitIsReadBackAndRollbackReturnsToTheCommit()
        {
            RepositorySerializerRegistrations.RegisterDeserializers();
            var path = Path.Combine(Directory.CreateTempSubdirectory("localdb").FullName, "presentation.db");

            var db = Load(path);
            Assert.False(File.Exists(path));
            var shown = !db.Repository.Value.ShowDashboard;
            db.Repository.Value.ShowDashboard = shown;
            db.Commit();

            Assert.Equal(shown, Load(path).Repository.Value.ShowDashboard);

            db.Repository.Value.ShowDashboard = !shown;
            db.Rollback();
            Assert.Equal(shown, db.Repository.Value.ShowDashboard);
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
