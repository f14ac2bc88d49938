/*
 * Produces an endless stream of notes, each picked at random from a copy of the input, with
 * repeats allowed.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Utils.Threading;

namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
public class Chaos : IArpeggiatorAlgorithm
{
    public IEnumerable<int> GenerateSequence(IReadOnlyList<int> midi, bool includeBass)
    {
        var copy = midi.ToList();

        // This never ends, so callers must take a bounded count. Empty input throws on the first
        // item requested.
        while (true) {
            yield return copy[ThreadSafeRandom.Next(copy.Count)];
        }
    }
}
}
