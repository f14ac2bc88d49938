using System;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal
{
	/// <summary>
	/// This algorithm takes a generated voicing and returns it with the correct number of voices.
	/// 
	/// If the voicing is too small, it adds extra voices in octaves above existing notes.
	/// 
	/// If the voicing is too large, it removes the highest voices.
	/// </summary>
	internal static class FixedVoicesAlgorithm
	{
		public static Func<VoicingGeneratorResult, VoicingGeneratorResult> Apply(VoiceCount voiceCount)
		{
			return result =>
			{
				// A count equal to AnyNumberOfVoices leaves the voicing untouched.
				if (voiceCount.Value.Equals((int)VoiceCount.AnyNumberOfVoices))
					return result;

				var voicing = result.Voicing.ToList();

				var noBassVoticing = result.Voicing.WithoutBass.ToList();

				int diff = voiceCount.Value - noBassVoticing.Count;

				if (diff > 0)
				{
					for (int i = 0; i < diff; i++)
					{
						// Added voices cycle through the non-bass letters from the lowest, each
						// one octave above the highest existing copy of that letter.
						var lowest = noBassVoticing[i % noBassVoticing.Count];
						int topVoiceOctaveWithVoice = voicing.Last(v => v.Letter == lowest.Letter).Octave;
						voicing.Add(new Voice(lowest.Letter, ++topVoiceOctaveWithVoice));
					}
				}
				else if (diff < 0)
				{
					// Removal takes from the end of the voicing as given, before re-sorting by
					// pitch.
					voicing.RemoveRange(voicing.Count + diff, -diff);
				}

				var newVoicing = new Voicing(voicing.OrderBy(v => v.Midi), result.Voicing.Root, result.Voicing.RootedChord);

				return new VoicingGeneratorResult(result.Success, newVoicing, result.Reversed, result.FilteredLIL, result.InsideRange);
			};
		}
	}
}
