/*
 * Builds a voicing from scratch from a key, a degree and a chord quality, with no previous voicing
 * to lead from. Each interval of the quality becomes one voice, spelled from the cymatic's
 * enharmonic root and placed relative to the setting's octave; when two voices share a letter, the
 * first is kept.
 */
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.FunctionalExtensions;
using static Galvetix.Welnotra.FunctionalExtensions.F;
using static Galvetix.Welnotra.FunctionalExtensions.Result;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal
{
	internal static class InitialVoicingAlgorithm
	{
		public static Result<VoicingGeneratorResult> Generate(Cymatic cymatic, Setting setting, Letter key,
															  Quality quality, Degree degree)
		{
			var root = Data.ShiftByDegree(key, degree);
			var rootSpelling = cymatic.EnharmonicPrefix(key);

			// A rotated index below the cymatic's own index lowers every voice by one octave.
			int rotated = cymatic.RotatedIndex < cymatic.Index ? 1 : 0;

			bool hasRootVoice = (uint)setting.Chord.Value.Value[0] == 0;

			var voicing = quality.Value.Select((interval, i) =>
			{
				var shifted = Data.ShiftByInterval(root, interval);

				var letter = i == 0 && hasRootVoice ? rootSpelling : Spelling.Calculate(rootSpelling, interval);

				int crossedOctaves = shifted.OctavesCrossed - rotated;

				return new Voice(letter, Octave.Clamp(setting.Octave.Value + crossedOctaves));
			})
			.DistinctBy(x => x.Letter).OrderBy(Id).ToArray();

			// Without a root voice, the root is recorded as the root spelling at the setting's
			// octave, outside the voice list.
			var actualRoot = hasRootVoice ? voicing[0] : new Voice(rootSpelling, setting.Octave.Value);
			var result = new Voicing(voicing, actualRoot, hasRootVoice);

			// this algorithm always generates valid voicings
			return Ok(new VoicingGeneratorResult(true, result, false, false, true));
		}
	}
}
