/*
 * Arpeggio order that plays the notes exactly as received, as one finite pass.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
public class Ascending : IArpeggiatorAlgorithm
{
    /// <summary>
    /// ToList takes a copy, so later changes to the caller's list do not alter the result.
    /// </summary>
    public IEnumerable<int> GenerateSequence(IReadOnlyList<int> midi, bool includeBass) => midi.ToList();
}
}
