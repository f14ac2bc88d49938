/*
 * Checks that DbUtils.UpdateDb notifies Db.Cells.Repository once for a real change but not for one
 * setting the same value, and that the cell then holds an instance other than
 * DbUtils.ProRepository.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Xunit;

namespace Welnotra.Tests.App
{
    public class DbUtilsTests : DataFolderTest
    {
        [Fact]
        public void UpdateDbReachesTheDerivedCellsOnceAndOnlyWhenSomethingChanged()
        {
            SceneHelpers.Begin();
            var calls = 0;
            Db.Cells.Repository.Subscribe(() => calls++);

            DbUtils.UpdateDb(r => r.ActivePalette.Name = "Renamed");
            DbUtils.UpdateDb(r => r.ActivePalette.Name = "Renamed");

            Assert.Equal("Renamed", Db.Cells.ActivePaletteName.Value);
            Assert.Equal("Renamed", DbUtils.ProRepository.ActivePalette.Name);
            Assert.NotSame(DbUtils.ProRepository, Db.Cells.Repository.Value);
            Assert.Equal(1, calls);
        }
    }
}
