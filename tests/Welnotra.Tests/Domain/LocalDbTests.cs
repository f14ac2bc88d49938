using System;
using System.IO;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Database;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Xunit;

namespace Welnotra.Tests.Domain
{
    // RegisterDeserializers returns at once while another thread is still registering, so the
    // classes that read and write records run one at a time.
    [Collection("Serializer")]
    public class LocalDbTests
    {
        [Fact]
        public void Rollback_returns_to_the_last_commit()
        {
            RepositorySerializerRegistrations.RegisterDeserializers();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            try
            {
                IDb<PresentationRepository> db = null;
                LocalDb<PresentationRepository>.Load(path, PresentationRepository.Default()).Then(d => db = d);

                db.Repository.Value.ShowDashboard = true;
                db.Commit();
                db.Repository.Value.ShowSidebar = true;
                db.Rollback();
                Assert.True(db.Repository.Value.ShowDashboard);
                Assert.False(db.Repository.Value.ShowSidebar);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
