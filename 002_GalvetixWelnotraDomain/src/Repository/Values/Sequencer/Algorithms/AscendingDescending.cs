/*
 * Arpeggio order that goes up through the notes and back down, without repeating either end note.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
public class AscendingDescending : IArpeggiatorAlgorithm
{
    /// <summary>
    /// For 60,64,67,72 this gives 60,64,67,72,67,64. A single note gives just that note, because
    /// Take(-1) yields nothing. The result is lazy, so it reads midi when enumerated.
    /// </summary>
    public IEnumerable<int> GenerateSequence(IReadOnlyList<int> midi, bool includeBass)
        => midi.Concat(midi.Reverse().Skip(1).Take(midi.Count - 2));
}
}
