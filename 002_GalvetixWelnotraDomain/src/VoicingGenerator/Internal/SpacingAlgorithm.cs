/*
 * Builds a step that re-spaces the voices of a voicing generator result. Bass voices all shift by
 * spacing.Bass and the rest by spacing[i] for their position, then everything is re-sorted. The
 * other result fields pass through unchanged.
 */
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.FunctionalExtensions;
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using static Galvetix.Welnotra.FunctionalExtensions.F;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal
{
    internal static class SpacingAlgorithm
    {
        public static Func<VoicingGeneratorResult, VoicingGeneratorResult> Apply(
            Repository.Values.Spacing spacing, Scale scale)
        {
            return result =>
            {
                // Spacing is indexed by position within WithoutBass, so the first non-bass voice
                // uses spacing[0] whatever the bass count.
                var voicing = result.Voicing.WithoutBass;

                var newVoicing = new Repository.Values.Immutable.Voicing(
                    result.Voicing.Bass.Select(v => v.Shift(spacing.Bass))
                        .Concat(voicing.Select((v, i) => v.Shift(spacing[i])))
                        .OrderBy(Id),
                    result.Voicing.Root, result.Voicing.RootedChord);

                return new VoicingGeneratorResult(
                    result.Success,
                    newVoicing,
                    result.Reversed,
                    result.FilteredLIL, 
                    result.InsideRange
                );
            };
        }
    }
}
