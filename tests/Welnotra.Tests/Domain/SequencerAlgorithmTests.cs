using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms;
using Xunit;

namespace Welnotra.Tests.Domain
{
    public class SequencerAlgorithmTests
    {
        private static readonly int[] Chord = { 48, 52, 55, 60 };

        private static int[] Order(Sequencer sequencer, SortOrder direction, int[] midi, bool includeBass = false)
        {
            sequencer.Direction = direction;
            return sequencer.Algorithm.GenerateSequence(midi, includeBass).Take(12).ToArray();
        }

        [Fact]
        public void Directions_give_their_orders()
        {
            var sequencer = Sequencer.Default();
            Assert.Equal(new[] { 48, 52, 55, 60 }, Order(sequencer, SortOrder.Ascending, Chord));
            Assert.Equal(new[] { 60, 55, 52, 48 }, Order(sequencer, SortOrder.Descending, Chord));
            Assert.Equal(new[] { 48, 52, 55, 60, 55, 52 }, Order(sequencer, SortOrder.AscendingDescending, Chord));
            Assert.Equal(new[] { 60, 55, 52, 48, 52, 55 }, Order(sequencer, SortOrder.DescendingAscending, Chord));
            Assert.Equal(Chord, Order(sequencer, SortOrder.Shuffle, Chord).OrderBy(m => m));
        }

        [Fact]
        public void Ordered_chaos_plays_every_note_each_round_and_never_one_twice_in_a_row()
        {
            var notes = Order(Sequencer.Default(), SortOrder.OrderedChaos, Chord);
            for (var round = 0; round < 3; round++)
                Assert.Equal(Chord, notes.Skip(round * 4).Take(4).OrderBy(m => m));
            Assert.All(notes.Skip(1).Zip(notes), pair => Assert.NotEqual(pair.First, pair.Second));
        }

        [Fact]
        public void Custom_sequence_plays_its_voices_rests_and_bass()
        {
            var sequencer = Sequencer.Default();
            var custom = sequencer.CustomSequence;
            custom.SetAt(1, (int)IndexSpecialCase.Rest);
            custom.SetAt(2, (int)IndexSpecialCase.Bass);

            // With the bass first in the chord, voice 0 is the first note above it; voices past
            // the chord's top are left out.
            Assert.Equal(new[] { 52, int.MinValue, 48, 60 }, Order(sequencer, SortOrder.Sequence, Chord, true));
            Assert.Equal(new[] { 48, int.MinValue, 60 }, Order(sequencer, SortOrder.Sequence, Chord));
        }
    }
}
