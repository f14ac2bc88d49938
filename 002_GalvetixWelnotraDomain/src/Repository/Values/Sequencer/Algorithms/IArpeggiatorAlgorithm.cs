/*
 * Generates an int sequence from read-only MIDI values and an includeBass flag.
 */
using System.Collections.Generic;
namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
	public interface IArpeggiatorAlgorithm
	{
		IEnumerable<int> GenerateSequence(IReadOnlyList<int> midi, bool includeBass);
	}
}
