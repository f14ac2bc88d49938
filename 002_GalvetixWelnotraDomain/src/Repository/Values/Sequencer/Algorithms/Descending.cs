/*
 * Arpeggio order that plays the notes in the reverse of the order given, copied into a list as one
 * finite pass.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
public class Descending : IArpeggiatorAlgorithm
{
    public IEnumerable<int> GenerateSequence(IReadOnlyList<int> midi, bool includeBass) => midi.Reverse().ToList();
}
}
