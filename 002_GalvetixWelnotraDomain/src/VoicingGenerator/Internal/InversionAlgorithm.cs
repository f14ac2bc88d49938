/*
 * Builds functions that put a generated voicing into a requested inversion. Every voice at or
 * below a chosen voice is raised by whole 12-semitone steps, and then the voices are reordered.
 * Rooted and unrooted voicings pick the chosen voice by different indexes. The other fields of the
 * incoming VoicingGeneratorResult are copied through unchanged.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.FunctionalExtensions;
using Immutable = Galvetix.Welnotra.Domain.Repository.Values.Immutable;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal
{
    internal static class InversionAlgorithm
    {
        /// <summary>
        /// Returns a closure so the inversion can be chained with other result transforms; the
        /// inversion's integer value doubles as an index into the voicing.
        /// </summary>
        public static Func<VoicingGeneratorResult, VoicingGeneratorResult> Apply(Inversion inversion)
            => result =>
            {
                // Inversion.Root and inversions past the available voices return the input
                // unchanged rather than failing.
                if(inversion == Inversion.Root || !ValidateInversion(inversion, result.Voicing))
                    return result;

                // For an unrooted voicing the index is offset by one, so inversion First refers to
                // voice 0 and Third to voice 2.
                if(!result.Voicing.RootedChord)
                {
                    if(inversion == Inversion.First)
                    {
                        return new VoicingGeneratorResult(result.Success,
                                                          new Immutable.Voicing(result.Voicing,
                                                                                result.Voicing[0],
                                                                                result.Voicing.RootedChord),
                                                          result.Reversed,
                                                          result.FilteredLIL,
                                                          result.InsideRange);
                    }
                    // Example: with firstVoice at 64, a voice at 60 gets a shift argument of
                    // ceil(4/12) = 1 and one at 50 gets ceil(14/12) = 2; voices above 64 are kept.
                    Immutable.Voice firstVoice = result.Voicing[((int) inversion) - 1];
                    var invertedVoicing = new Immutable
                        .Voicing(result.Voicing.Select(ShiftVoiceAbove(firstVoice.Midi)).OrderBy(F.Id),
                                 result.Voicing[(int) inversion - 1],
                                 result.Voicing.RootedChord);
                    return new VoicingGeneratorResult(result.Success,
                                                      invertedVoicing,
                                                      result.Reversed,
                                                      result.FilteredLIL,
                                                      result.InsideRange);
                }
                // In a rooted voicing the inversion value is the index itself, so First selects
                // voice 1, the voice after index 0.
                Immutable.Voice bassVoice = result.Voicing[((int) inversion)];

                var orderedShiftedVoices = result.Voicing
                                                 .Select(ShiftVoiceAbove(bassVoice.Midi))
                                                 .OrderBy(F.Id)
                                                 .ToList();

                // The chosen bass voice gets shift 0 and every lower voice has been raised, so the
                // first ordered element is passed as the second argument.
                var inverted = new Immutable.Voicing(orderedShiftedVoices,
                                                     orderedShiftedVoices[0],
                                                     result.Voicing.RootedChord);
                return new VoicingGeneratorResult(success: result.Success,
                                                  voicing: inverted,
                                                  reversed: result.Reversed,
                                                  filteredLIL: result.FilteredLIL,
                                                  insideRange: result.InsideRange);
            };
        private static Func<Immutable.Voice, Immutable.Voice> ShiftVoiceAbove(int midiValue) =>
            voice => voice.Midi > midiValue
                         ? voice
                         : voice.Shift((int) Math.Ceiling((midiValue - voice.Midi) / 12d));
        /// <summary>
        /// Unrooted voicings accept one more value because of their offset index; three unrooted
        /// voices allow inversion values below 4, three rooted voices values below 3.
        /// </summary>
        private static bool ValidateInversion(Inversion inversion, Immutable.Voicing voicing) =>
            (int) inversion < (voicing.RootedChord ? voicing.Count : voicing.Count + 1);
    }
}
