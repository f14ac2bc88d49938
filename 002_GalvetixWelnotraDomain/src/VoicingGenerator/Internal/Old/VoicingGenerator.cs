/*
 * Builds one chord voicing from a setting, key, scale and degree. Calculate derives a root index
 * and a chord quality and turns them into sorted voices. Voice leading, bass tones and spacing
 * then rewrite only the Played voicing, while Generated keeps the raw chord. VoicingOutput carries
 * both, so the next call can lead from the last Played voicing.
 */
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.FunctionalExtensions;
using System.Collections.Generic;
using System.Linq;
using static Galvetix.Welnotra.FunctionalExtensions.F;
using Voice = Galvetix.Welnotra.Domain.Repository.Values.Immutable.Voice;
using Voicing = Galvetix.Welnotra.Domain.Repository.Values.Immutable.Voicing;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal.Old
{
    internal static class OldVoicingGenerator
    {
        public static VoicingOutput Calculate(Setting setting, Letter key, Scale scale,
            Degree degree, VoicingOutput prevOutput)
        {
            var indexOfChordRoot = GetIndexOfChordRoot(degree, key);

            var qualityType = VoicingConverter.ToChordQuality(
                scale, (Chord) setting.Chord, setting.SmartChord.Value.Avoid);

            var generatedVoicing =
                GenerateChord((int) setting.Octave, (Inversion) setting.Inversion, qualityType, indexOfChordRoot);

            // Both slots start as the same voicing. ApplySpacing spaces the voices only while
            // Played still equals Generated under Voicing.Equals.
            var output = new VoicingOutput(generatedVoicing, generatedVoicing);

            if (setting.VoiceLeadEnabled.Value)
            {
                output = ApplyVoiceLeading(prevOutput, generatedVoicing, (VoiceCount) setting.VoiceCount);
            }

            if (setting.Bass.Value.Enabled)
            {
                output = setting.Bass.Value.Mode == BassMode.VoiceLead
                    ? AddLeadBassTones(output)
                    : AddUnleadBassTones(output);
            }

            output = ApplySpacing((Spacing) setting.Spacing, output);

            return output;
        }

        /// <summary>
        /// Puts the bass voice and a copy shifted by -1 in front of the played voices, with the
        /// shifted copy first. Distinct drops any repeats, and Generated is carried over untouched.
        /// </summary>
        private static VoicingOutput AddBassTones(Voice bassVoice, VoicingOutput output)
        {
            var bassVoices = output.Played.Value
                .Prepend(bassVoice)
                .Prepend(bassVoice.Shift(-1))
                .Distinct()
                .ToList();

            var newVoicing = new Voicing(bassVoices, output.Played.Root, output.Played.RootedChord);

            return new VoicingOutput(output.Generated, newVoicing);
        }

        /// <summary>
        /// Lead mode takes the bass from the first entry of Played and unlead mode from Generated,
        /// so with voice leading on the two can differ.
        /// </summary>
        private static VoicingOutput AddLeadBassTones(VoicingOutput output) =>
            AddBassTones(output.Played[0].Shift(-1).ToBass(), output);

        private static VoicingOutput AddUnleadBassTones(VoicingOutput output) =>
            AddBassTones(output.Generated[0].Shift(-1).ToBass(), output);

        private static VoicingOutput ApplySpacing(Spacing spacing, VoicingOutput output)
        {
            // Returns the output unspaced when Played differs from Generated. Otherwise each
            // generated voice shifts by spacing[i] for its position, and all are re-sorted.
            if (!output.Generated.Equals(output.Played)) return output;

            // Shift all of the voices if not voice led.
            var spacedVoices = output.Generated.Value
                .Select((t, i) => t.Shift(spacing[i]))
                .OrderBy(Id);

            // Existing bass voices go first, unshifted.
            var newVoicing = new Voicing(output.Played.Bass.Concat(spacedVoices), output.Played.Root, output.Played.RootedChord);
            return new VoicingOutput(output.Generated, newVoicing);
        }

        private static VoicingOutput ApplyVoiceLeading(
            VoicingOutput lastPlayed, Voicing generated, VoiceCount voices)
        {
            // With no previous output nothing is led, and both slots hold the generated voicing.
            if (lastPlayed == null) return new VoicingOutput(generated, generated);
            
            var voicing = (new SlowVoiceLead()).Lead(lastPlayed.Played, generated, voices, VoiceLeadSetting.Default(),
                VoiceLeadMode.BestChoice).Voicing;
            return new VoicingOutput(generated, voicing);
        }

        private static Voicing ConvertIntervalsToChord(int octave, Inversion inversion, int indexOfChordRoot,
            IEnumerable<int> intervals)
        {
            // The Select index serves as the position in the inversion table, so the i-th interval
            // receives that inversion's i-th octave offset.
            var tones = intervals.Select((voice, inversionValue) =>
                    VoiceToTone(octave, inversion, inversionValue, indexOfChordRoot, voice))
                .OrderBy(Id).ToArray();
            // The first sorted tone becomes the root argument, and an empty interval list would
            // make tones[0] throw.
            return new Voicing(tones, tones[0], true);
        }

        private static Voicing GenerateChord(int octave, Inversion inversion, Quality qualityType, int indexOfChordRoot)
        {
            var intervals = GetIntervalValuesFromQuality(qualityType);
            return ConvertIntervalsToChord(octave, inversion, indexOfChordRoot, intervals);
        }

        /// <summary>
        /// The sum can pass 11; VoiceToTone folds it back with modulo 12 and turns the overflow
        /// into octaves.
        /// </summary>
        private static int GetIndexOfChordRoot(Degree degree, Letter key) =>
            Data.IndexOfCommonEquivalent(key) + Data.DegreeValue[degree];

        private static IEnumerable<int> GetIntervalValuesFromQuality(Quality quality) =>
            quality.Value.Select(i => Data.Intervals[i]);

        private static Voice VoiceToTone(int octave, Inversion inversion, int inversionValue,
            int indexOfChordRoot, int voice)
        {
            var rawIndex = indexOfChordRoot + voice;
            // Example: root index 9 and interval 7 give raw index 16, letter Letters[4] and one
            // extra octave. With octave 4 and an inversion offset of 0, the voice sits in octave
            // 5.
            var letter = Data.Letters[rawIndex % 12];
            var addOctave = (int) System.Math.Floor(rawIndex / 12.0);
            var octavesToAdd = Data.Inversions[inversion][inversionValue] + addOctave;
            return new Voice(letter, octave + octavesToAdd, false);
        }
    }

    public class VoicingOutput : System.IEquatable<VoicingOutput>
    {
        public VoicingOutput(Voicing generated, Voicing played)
        {
            Generated = generated;
            Played = played;
        }

        public Voicing Generated { get; }
        public Voicing Played { get; }

        /// <summary>
        /// Equality compares the voice sequences of both slots in order, not the Voicing objects
        /// themselves.
        /// </summary>
        public bool Equals(VoicingOutput other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return this.Generated.Value.SequenceEqual(other.Generated.Value) &&
                   this.Played.Value.SequenceEqual(other.Played.Value);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj.GetType() == this.GetType() && Equals((VoicingOutput)obj);
        }

        public override int GetHashCode() => Generated.GetHashCode() * 397 ^ Played.GetHashCode();

        public override string ToString() =>
            "Generated: " + Generated.Value.Display() + " Played: " + Played.Value.Display();
    }
}
