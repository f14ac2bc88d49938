using System;
using System.IO;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Database;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using RSG;
using Xunit;

namespace Welnotra.Tests.Domain
{
    // RegisterDeserializers returns at once while another thread is still registering, so the
    // classes that read and write records run one at a time.
    [Collection("Serializer")]
    public class LocalDbTests
    {
        private static IDb<PresentationRepository> Load(string path, PresentationRepository fallback)
        {
            IDb<PresentationRepository> db = null;
            Exception error = null;
            LocalDb<PresentationRepository>.Load(path, fallback).Then(d => db = d).Catch(e => error = e);
            if (error != null) throw error;
            return db;
        }

        [Fact]
        public void Commit_is_read_back_by_the_next_load_and_rollback_returns_to_it()
        {
            RepositorySerializerRegistrations.RegisterDeserializers();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            try
            {
                var fallback = PresentationRepository.Default();
                var db = Load(path, fallback);
                Assert.Same(fallback, db.Repository.Value);

                db.Repository.Value.ShowDashboard = true;
                db.Commit();
                db.Repository.Value.ShowSidebar = true;
                db.Rollback();
                Assert.True(db.Repository.Value.ShowDashboard);
                Assert.False(db.Repository.Value.ShowSidebar);

                var again = Load(path, PresentationRepository.Default());
                Assert.Equal(db.Repository.Value, again.Repository.Value);

                File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
                Assert.ThrowsAny<Exception>(() => Load(path, fallback));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
