/*
 * Arpeggio order that goes down through the notes and back up, without repeating either end note.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
public class DescendingAscending : IArpeggiatorAlgorithm
{
    /// <summary>
    /// For 60,64,67,72 this gives 72,67,64,60,64,67. Skip(1).Take(Count-2) keeps only the middle
    /// notes on the way back up.
    /// </summary>
    public IEnumerable<int> GenerateSequence(IReadOnlyList<int> midi, bool includeBass)
        => midi.Reverse().Concat(midi.Skip(1).Take(midi.Count - 2)).ToList();
}
}
