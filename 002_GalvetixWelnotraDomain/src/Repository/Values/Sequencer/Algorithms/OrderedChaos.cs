/*
 * Produces an endless series of rounds. Each round is a fresh shuffle of every input note. A swap
 * keeps a round from opening on the note the previous round ended with.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Threading;

namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
public class OrderedChaos : IArpeggiatorAlgorithm
{
    public IEnumerable<int> GenerateSequence(IReadOnlyList<int> midi, bool includeBass)
    {
        var shuffle = midi.ToArray();

        // The array length never changes, so this loops forever for non-empty input. Empty input
        // yields nothing.
        while (shuffle.Length > 0) {
            // On the first round, this is the last input note. After that, it is the note the
            // previous round ended on.
            var last = shuffle[shuffle.Length - 1];

            shuffle.Shuffle();

            // The guard leaves a single note alone. Duplicate values in the input can still repeat
            // across the boundary.
            if (shuffle[0] == last && shuffle.Length > 1) {
                var swapIndex = ThreadSafeRandom.Next(1, shuffle.Length);
                (shuffle[0], shuffle[swapIndex]) = (shuffle[swapIndex], shuffle[0]);
            }

            // The whole round is yielded before the next shuffle begins.
            foreach (var note in shuffle) {
                yield return note;
            }
        }
    }
}
}
