/*
 * Wraps a voice-leading algorithm as a step on voicing generator results. Each new voicing is led
 * from a previous one with the given voice count, settings and mode.
 */
using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.FunctionalExtensions;
using static Galvetix.Welnotra.FunctionalExtensions.F;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal
{
    internal static class VoiceLeadAlgorithm
    {
        /// <summary>
        /// A null prev makes the result's voicing its own starting point.
        /// </summary>
        public static Func<VoicingGeneratorResult, VoicingGeneratorResult> Apply(
            IVoiceLead algo,
            Repository.Values.Immutable.Voicing prev,
            VoiceCount numberOfVoices,
            VoiceLeadSetting voiceLead,
            VoiceLeadMode mode) =>
            result =>
                algo.Lead(
                    prev ?? result.Voicing, 
                    result.Voicing,
                    numberOfVoices,
                    voiceLead, mode);
    }
}
