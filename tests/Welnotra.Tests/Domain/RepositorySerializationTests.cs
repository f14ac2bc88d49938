using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Defaults;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.Serialization;
using Xunit;

namespace Welnotra.Tests.Domain
{
    // RegisterDeserializers returns at once while another thread is still registering, so the
    // classes that read and write records run one at a time.
    [Collection("Serializer")]
    public class RepositorySerializationTests
    {
        public RepositorySerializationTests()
        {
            // As Entry does at start.
            RepositorySerializerRegistrations.RegisterDeserializers();
            DefaultSnapshots.Load();
        }

        private static T RoundTrip<T>(T value) where T : ISerializable => Serializer.Deserialize<T>(Serializer.Serialize(value));

        [Fact]
        public void Repository_with_built_entries_reads_back_equal_and_a_changed_setting_tells()
        {
            var repo = Repository.DefaultWithSnapshots();
            var palette = repo.BuildPalette("Mine");
            var bank = repo.BuildBank(palette, "Modes");
            var cymatic = bank.Cymatics.First();
            cymatic.Expressions.Add(repo.BuildExpression(bank, Scale.dorian));
            cymatic.SetActiveExpression(1);
            cymatic.Setting.Chord.Follow = false;
            cymatic.Setting.Chord.Value = Data.FindDefaultChord(ChordType.Seventh);
            cymatic.EnharmonicSpelling.ToggleEnharmonic(Letter.C);
            repo.BuildSnapshot(palette, true);
            repo.CreateOrUpdateBankTemplate(bank);

            var back = RoundTrip(repo);

            Assert.Equal(repo, back);
            Assert.Equal(Scale.dorian, back.Cymatics[cymatic.CymaticId].Scale);
            Assert.Equal(ChordType.Seventh, back.Cymatics[cymatic.CymaticId].Setting.Chord.Value.Type);
            Assert.True(back.Cymatics[cymatic.CymaticId].EnharmonicValue(Letter.C));
            Assert.Equal(repo.Snapshots.Ids, back.Snapshots.Ids);
            Assert.Contains(back.BankTemplates, t => t.Name == "Modes" && !t.Default);

            // DbUtils.UpdateDb relies on this to see an edit.
            back.Cymatics[cymatic.CymaticId].Setting.Inversion.Value = Inversion.Second;
            Assert.NotEqual(repo, back);
        }

        [Fact]
        public void Presentation_repository_with_shared_entries_reads_back_equal()
        {
            var repo = Repository.DefaultWithSnapshots();
            var pdb = PresentationRepository.Default();
            pdb.Subscriptions.Add(Theme.Duplicate(repo.Themes.First()));
            pdb.Uploaded.Add(repo.Snapshots.First());
            pdb.InterfaceDisplayType = InterfaceDisplayType.Square;

            var back = RoundTrip(pdb);

            Assert.Equal(pdb, back);
            Assert.IsType<Snapshot>(back.Uploaded.Single());
        }

        [Fact]
        public void Song_edit_made_after_a_save_is_written_by_the_next()
        {
            var song = Song.Default();
            var data = song.DeserializedData;
            RoundTrip(song);

            data.Name = "Edited";

            Assert.Equal("Edited", RoundTrip(song).DeserializedData.Name);
        }
    }
}
