/*
 * Builds a voicing for a cymatic in a key through a chain of Result steps: chord quality, initial
 * voicing, then bass, spacing and voice count, or voice leading from the previous output. Each
 * step is chained with Then, or with When when a setting enables it. If the chained result failed,
 * its error is returned. Otherwise the voicing and its flags are paired with chord tones resolved
 * from the quality and the root offset.
 */
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Domain.VoicingGenerator.Internal;
using Galvetix.Welnotra.FunctionalExtensions;

namespace Galvetix.Welnotra.Domain.VoicingGenerator {
    /// <summary>
    /// Output of the step chain before chord tones are attached. FinalVoicingGeneratorResult copies
    /// all of its fields.
    /// </summary>
    public readonly struct VoicingGeneratorResult {
        public bool Success { get; }
        public bool Reversed { get; }
        public bool FilteredLIL { get; }
        public bool InsideRange { get; }
        public Voicing Voicing { get; }

        public VoicingGeneratorResult(bool success,
            Voicing voicing,
            bool reversed,
            bool filteredLIL,
            bool insideRange) {
            Success = success;
            Voicing = voicing;
            Reversed = reversed;
            FilteredLIL = filteredLIL;
            InsideRange = insideRange;
        }
    }
    
    public static class VoicingGenerator {
        /// <summary>
        /// The default algorithm used by the overload without an IVoiceLead argument. Pass another
        /// algorithm to the second overload to replace it.
        /// </summary>
        public static readonly IVoiceLead VoiceLeadAlgorithm = new AccurateFastVoiceLead();

        public static Result<FinalVoicingGeneratorResult> Generate(
            VoiceLeadSetting voiceLead,
            VoiceLeadMode mode,
            Cymatic cymatic,
            Setting setting,
            bool voiceLeadThisTime,
            Letter key,
            Voicing? previousOutput) {
            return Generate(
                VoiceLeadAlgorithm,
                voiceLead,
                mode,
                cymatic,
                setting,
                voiceLeadThisTime,
                key,
                previousOutput);
        }

        public static Result<FinalVoicingGeneratorResult> Generate(
            IVoiceLead algo,
            VoiceLeadSetting voiceLead,
            VoiceLeadMode mode,
            Cymatic cymatic,
            Setting setting,
            bool voiceLeadThisTime,
            Letter key,
            Voicing? previousOutput) {
            var scale = cymatic.Scale;
            var degree = cymatic.EnharmonicDegree(key);
            // SmartChord and Bass are read through the null-forgiving operator, so a setting must
            // have both of them set.
            var quality = VoicingConverter.ToChordQuality(scale, setting.Chord, setting.SmartChord!.Value.Avoid);
            var generateResult = InitialVoicingAlgorithm.Generate(cymatic, setting, key, quality, degree);
            var inversionResult = generateResult.Then(InversionAlgorithm.Apply(setting.Inversion));

            Result<VoicingGeneratorResult> result;

            // Without voice leading, either because it is off for this call or because there is no
            // previous voicing, the inverted voicing is used. A pedal bass comes from HandlePedal
            // at the setting's octave, and any other enabled mode uses the root voice. The voice
            // count is fixed last.
            if (!voiceLeadThisTime || previousOutput == null) {
                result = inversionResult
                    .When(
                        setting.Bass!.Value.Enabled, setting.Bass.Value.Mode == BassMode.Pedal ?
                            BassAlgorithm.HandlePedal(setting.Bass, inversionResult.Value.Voicing.Root, key, (int) setting.Octave) :
                            BassAlgorithm.UseRootVoice)
                    .Then(SpacingAlgorithm.Apply(setting.Spacing, scale))
                    .Then(FixedVoicesAlgorithm.Apply(setting.VoiceCount));
            } else {
                // With voice leading, the chain starts from the uninverted voicing, and
                // inversionResult supplies only the root for the pedal. A bass in any mode other
                // than VoiceLead is applied before leading toward previousOutput. A VoiceLead bass
                // takes the first voice after that leading.
                result = generateResult
                    .When(setting.Bass!.Value.Enabled && setting.Bass.Value.Mode != BassMode.VoiceLead,
                        BassAlgorithm.HandlePedal(setting.Bass, inversionResult.Value.Voicing.Root, key,
                            (int) setting.Octave))
                    .Then(SpacingAlgorithm.Apply(setting.Spacing, scale))
                    .Then(Internal.VoiceLeadAlgorithm.Apply(algo, previousOutput, setting.VoiceCount, voiceLead, mode))
                    .When(setting.Bass!.Value is {Enabled: true, Mode: BassMode.VoiceLead},
                        BassAlgorithm.UseFirstVoice);
            }

            var final = result.Value;

            if (!result.IsSuccess) return Result.Fail<FinalVoicingGeneratorResult>(result.Error);
            // The root offset adds cymatic.Index to the key's common-equivalent index. For
            // example, index 2 with a key offset of 3 gives 5.
            return Result.Ok(new FinalVoicingGeneratorResult(final, final.Voicing.ResolveChordTones(quality, cymatic.Index + key.IndexOfCommonEquivalent())));
        }
    }
}
