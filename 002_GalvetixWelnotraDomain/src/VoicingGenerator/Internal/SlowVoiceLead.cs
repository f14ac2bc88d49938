/*
 * Picks how the upper voices of one voicing move to the next chord by brute-force search, then
 * restores the bass and the target's note spelling. Lead pads or trims both voicings (apart from
 * the bass) to a common voice count. It then pairs every source alternative with every target
 * alternative. For each pair, CalculateLead folds pitches into one octave above the source's first
 * note and tries octave displacements to build candidate leads. Candidates are scored by per-voice
 * movement and reduced with Decide, and candidates inside the configured range are preferred. The
 * winner is then adjusted for the requested direction mode, and the direction may flip when the
 * adjusted result leaves the range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.FunctionalExtensions;

// ReSharper disable PossibleMultipleEnumeration

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal {
    
    /// <summary>
    /// Has no fields and all helpers are static, so Lead keeps nothing between calls.
    /// </summary>
    internal class SlowVoiceLead : IVoiceLead {
        
        public VoicingGeneratorResult Lead(Voicing voicingFrom, Voicing voicingTo, VoiceCount voices, VoiceLeadSetting voiceLead, VoiceLeadMode mode) {
            var reverseDirection = voiceLead.ReverseDirection;
            var voiceLeadRange = voiceLead.Range;

            // With AnyNumberOfVoices the target's own upper-voice count sets the size; otherwise
            // the enum value is cast to int and used as the count.
            var numberOfVoices = voices.Equals(VoiceCount.AnyNumberOfVoices) ? voicingTo.WithoutBass.Count : (int) voices;

            var bass = voicingTo.Bass;

            // When the source is short it only gains same-octave duplicates, while MakeSameLength
            // also offers the target appended tones shifted by 1. Both sides become lists of
            // alternatives of length numberOfVoices.
            var from = DuplicateToSameLength(voicingFrom.WithoutBass, numberOfVoices).ToList();
            var to = MakeSameLength(voicingTo.WithoutBass, numberOfVoices).ToList();

            // Every source alternative is paired with every target alternative, so the candidate
            // count grows with the product of both lists times the 4 or 6·2^n octave variants per
            // pair.
            var potentialLeads = EnsureDuplicatesHaveUniqueOctaves(PotentialLeads(from, to, mode)).ToList();

            var min = voiceLeadRange.Lower.Midi;
            var max = voiceLeadRange.Upper.Midi;

          
            // Lead[0] and Last() are taken as the lowest and highest voices; a candidate is kept
            // only when both lie within [min, max].
            var leadsWithoutWrapAround = potentialLeads
                .Where(l => l.Lead[0].Midi >= min &&
                            !(l.Lead.Last().Midi > max)).ToList();
            
              // When no candidate fits the range, all candidates are scored instead, so a result
              // is still produced; Aggregate throws only when there are no candidates at all.
              var bestOption = CalculateDistancesForVoiceLeadingOptions(leadsWithoutWrapAround.Count > 0 ? leadsWithoutWrapAround : potentialLeads)
                .ToList()
                .Aggregate(Decide);
            
            // The mode is applied to the single winner after scoring, not to each candidate, so
            // the direction plays no part in which option wins.
            var (directionHasChanged, result) = ApplyVoiceLeadMode(mode, voicingFrom, bestOption.Voicing, reverseDirection, 
                (min, max));
            // Upper bound here is inclusive, matching the filter above and the mode check.
            var isInRange = result[0].Midi >= min && result.Last().Midi <= max;
                
            // Each voice of bass plus result takes the letter of the target voice whose
            // Data.LetterMidiValue entry matches its own, keeping its octave and bass flag. Voices
            // without a match pass through unchanged.
            var joined = from v in bass.Concat(result)
                select voicingTo.Where(vt => Data.LetterMidiValue[vt.Letter].Equals(Data.LetterMidiValue[v.Letter])).ToArray() 
                    is {Length: > 0 } r ? 
                    new Voice(r[0].Letter, v.Octave, v.Bass) :
                    v;
            
            return new VoicingGeneratorResult(
                true,
                new Voicing(joined, voicingTo.Root, voicingTo.RootedChord),
                directionHasChanged,
                false,
                isInRange
            );
        }

        /// <summary>
        /// Appends each numTones-long array from GenerateAllPermutations (shift 0) to the source
        /// and orders the whole by F.Id, giving one voicing per array.
        /// </summary>
        private static IEnumerable<Voicing> AddDuplicateTones(Voicing from, int numTones) => 
            GenerateAllPermutations(from, numTones, 0)
                .Select(p => new Voicing(
                        from.Concat(p).OrderBy(F.Id), 
                        from.Root,
                        from.RootedChord
                    )
                );

        /// <summary>
        /// Builds target alternatives in two ways: appended tones generated with shift 1, and, for
        /// each position i, numTones copies of voice i inserted before it. For example, [C,E,G]
        /// with numTones 1 and i 1 gives [C,E,E,G].
        /// </summary>
        private static IEnumerable<Voicing> AddTones(Voicing from, int numTones) {
            var toTop = GenerateAllPermutations(from, numTones, 1)
                .Select(p => new Voicing(
                        from.Concat(p).OrderBy(F.Id),
                        from.Root,
                        from.RootedChord
                    )
                );

            var duplicateTones = from.Select((t, i) =>
                new Voicing(from.Take(i).Concat(Enumerable.Range(0, numTones).Select(_ => t)).Concat(from.Skip(i)), from.Root, from.RootedChord));

            return toTop.Concat(duplicateTones);
        }

        /// <summary>
        /// Returns the mode-adjusted voicing when its lowest and highest voices fit the inclusive
        /// range. Otherwise, with reverse set, it retries the opposite direction and reports true,
        /// and Lead's isInRange then tells whether that retry fits. Without reverse, or under
        /// BestChoice, it returns the unadjusted bestOption.
        /// </summary>
        private static (bool, Voicing) ApplyVoiceLeadMode(VoiceLeadMode mode, Voicing voicingFrom,
            Voicing bestOption, bool reverse,
            (int, int) range) {
            var resultInRange = GetBestModeOption(mode, voicingFrom, bestOption);
            if (resultInRange[0].Midi < range.Item1 || resultInRange.Last().Midi > range.Item2) {
                if (reverse) {
                    return mode switch {
                        VoiceLeadMode.BestChoice => (false, bestOption),
                        VoiceLeadMode.SimilarUp => (true, GetBestModeOption(VoiceLeadMode.SimilarDown, voicingFrom, bestOption)),
                        VoiceLeadMode.SimilarDown => (true, GetBestModeOption(VoiceLeadMode.SimilarUp, voicingFrom, bestOption)),
                        VoiceLeadMode.ObliqueUp => (true, GetBestModeOption(VoiceLeadMode.ObliqueDown, voicingFrom, bestOption)),
                        VoiceLeadMode.ObliqueDown => (true, GetBestModeOption(VoiceLeadMode.ObliqueUp, voicingFrom, bestOption)),
                        _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
                    };
                } else {
                    return (false, bestOption);
                }
            }
            return (false, resultInRange);
        }

        /// <summary>
        /// Per-index difference of target minus source; Zip stops at the shorter array.
        /// </summary>
        private static int[] CalculateDeltas(int[] chordFrom, int[] chordTo) =>
            chordFrom.Zip(chordTo, (fromTone, toTone) => toTone - fromTone).ToArray();

        /// <summary>
        /// Each voice's distance is |Lead[i] - From[i]| by index, so both voicings must be equally
        /// long; Max and Min throw on an empty lead.
        /// </summary>
        private static IEnumerable<VoiceLeadOption> CalculateDistancesForVoiceLeadingOptions(IEnumerable<PotentialLead> potentialLeads) =>
            potentialLeads.Select(c => {
                var dist = c.Lead.Select((nlv, i) => Math.Abs(nlv.Midi - c.From[i].Midi)).ToList();
                var sumDist = dist.Sum();
                return new VoiceLeadOption(c.From, c.To, c.Lead, 
                    dist.Max(), 
                    dist.Min(),
                    sumDist
                    );
            });

        /// <summary>
        /// Folds both voicings into root plus pitch class and builds octave-shifted variants of the
        /// folded target. Each variant becomes per-slot deltas that are applied to the real source
        /// notes. Example: from 60,64,67 to 65,69,72 gives folded 60,64,67 and 60,65,69, deltas
        /// 0,1,2, and the lead 60,65,69.
        /// </summary>
        private static List<Voicing> CalculateLead(Voicing voicingFrom, Voicing voicingTo, VoiceLeadMode mode) {
            const int octaveShift = 12;
            
            var midiFrom = voicingFrom.Value.Select(t => t.Midi).ToArray();
            var midiTo = voicingTo.Value.Select(t => t.Midi).ToArray();

            var root = midiFrom.First();
            var fromRoot = ConvertVoicesToNewRoot(midiFrom, root);
            var toRoot = ConvertVoicesToNewRoot(midiTo, root);

            // Each y in 0..2^n-1 is a mask; the BitArray over the int y exposes bit i as o[i],
            // marking which target slots get displaced.
            var numCombinations = (int) Math.Pow(2, toRoot.Length);
            var possibilities = Enumerable.Range(0, numCombinations).Select(y => new BitArray(new[] {y})).ToList();

            // Non-BestChoice modes try six patterns per mask: marked slots all up, all down, slot
            // 0 down and others up, and the reverse. The other two are slots 0 and 1 up with
            // others down, and its reverse, since (i % n) / 2 == 0 holds only for i 0 and 1.
            // BestChoice tries four: unchanged, lowest up an octave, highest down an octave, and
            // both. Each variant is re-sorted.
            var selector = mode switch {
                not VoiceLeadMode.BestChoice =>
                    possibilities.SelectMany(o => new[] {
                            toRoot.Select((m, i) => o[i] ? m + octaveShift : m).OrderBy(F.Id).ToArray(),
                            toRoot.Select((m, i) => o[i] ? m - octaveShift : m).OrderBy(F.Id).ToArray(),
                            toRoot.Select((m, i) =>
                                o[i] ? (i % toRoot.Length == 0 ? m - octaveShift : m + octaveShift) : m).OrderBy(F.Id).ToArray(),
                            toRoot.Select((m, i) =>
                                o[i] ? (i % toRoot.Length == 0 ? m + octaveShift : m - octaveShift) : m).OrderBy(F.Id).ToArray(),
                            toRoot.Select((m, i) =>
                                o[i] ? (i % toRoot.Length / 2 == 0 ? m + octaveShift : m - octaveShift) : m).OrderBy(F.Id).ToArray(),
                            toRoot.Select((m, i) =>
                                o[i] ? (i % toRoot.Length / 2 == 0 ? m - octaveShift : m + octaveShift) : m).OrderBy(F.Id).ToArray()
                    }),
                _ =>
                    new[] {
                            toRoot,
                            toRoot.Select((m, i) => i == 0 ? m + octaveShift : m).OrderBy(F.Id).ToArray(),
                            toRoot.Select((m, i) => i == toRoot.Length - 1 ? m - octaveShift : m).OrderBy(F.Id).ToArray(),
                            toRoot.Select((m, i) =>
                                i == 0 ? m + octaveShift : (i == toRoot.Length - 1 ? m - octaveShift : m)).OrderBy(F.Id)
                                .ToArray(),
                    }
            };
            
            // Drops a variant if adding any of its deltas to any source note, not just the note's
            // own slot, would give a value of 0 or less.
            return selector
                .Select(s => CalculateDeltas(fromRoot, s))
                .Where(deltas => midiFrom.All(m => deltas.All(d => m + d > 0)))
                .Select(deltas => GetLeads(midiFrom, root, deltas, fromRoot))
                .Select(voices => new Voicing(voices, voicingTo.Root, voicingTo.RootedChord))
                .ToList();
        }

        /// <summary>
        /// Result values lie in root..root+11 and are sorted; with root 60, 55 maps to 67 and 64 to
        /// 64.
        /// </summary>
        private static int[] ConvertVoicesToNewRoot(int[] chord, int root) =>
            chord.Select(midi => ShiftUp(root, midi, 1)).OrderBy(F.Id).ToArray();

        /// <summary>
        /// Prefers the smaller largest move, then the smaller smallest move, then the smaller
        /// total; on a full tie b wins, so Aggregate keeps the later candidate.
        /// </summary>
        private static VoiceLeadOption Decide(VoiceLeadOption a, VoiceLeadOption b) {
            if (a.MaxDist != b.MaxDist) {
                return a.MaxDist < b.MaxDist ? a : b;
            }

            if (a.MinDist != b.MinDist) {
                return a.MinDist < b.MinDist ? a : b;
            }

            return a.SumDist < b.SumDist ? a : b;
        }

        /// <summary>
        /// Pads a short voicing with same-octave duplicates, or enumerates the ways to drop the
        /// surplus; equal length yields the voicing itself.
        /// </summary>
        private static IEnumerable<Voicing> DuplicateToSameLength(Voicing voicing, int length) =>
            (length - voicing.Count) switch {
                0 => new[] {voicing},
                > 0 => AddDuplicateTones(voicing, length - voicing.Count),
                _ => RemoveTones(voicing, Math.Abs(length - voicing.Count))
            };

        /// <summary>
        /// Voices sharing a letter are rebuilt from the group's first voice shifted by 0, 1, 2 and
        /// so on, so repeated letters no longer coincide. The lead is re-sorted by F.Id and rebuilt
        /// with its first voice as root and RootedChord true.
        /// </summary>
        private static IEnumerable<PotentialLead> EnsureDuplicatesHaveUniqueOctaves(IEnumerable<PotentialLead> leadResults) =>
            leadResults.Select(c => {
                var voicing = c.Lead.GroupBy(t => t.Letter)
                    .ToList()
                    .SelectMany(g => Enumerable.Repeat(g.First(), g.Count())
                        .Select((t, i) => t.Shift(i))
                    ).OrderBy(F.Id)
                    .ToList();

                return new PotentialLead {
                    From = c.From,
                    To = c.To,
                    Lead = new Voicing(
                           voicing,
                           voicing[0],
                           true
                       )
                };
            });

        /// <summary>
        /// Starts from from.GeneratePermutations and runs numTones rounds. Each option is padded to
        /// numTones by appending the voice two from the end (or the only voice) shifted by shift,
        /// and a copy one voice longer is also made. Only arrays of exactly numTones voices
        /// survive, deduplicated by Display text, and the next round extends that filtered set.
        /// </summary>
        private static Voice[][] GenerateAllPermutations(Voicing from, int numTones, int shift) {
            var options = from.GeneratePermutations();

            for (var i = 0; i < numTones; i++) {
                options = options.Concat(options.SelectMany(p => {
                            Voice[] last = p;
                            while (last.Length < numTones) {
                                last = last.Length > 1
                                    ? last.Append(last[^2].Shift(shift)).ToArray()
                                    : last.Append(last.First().Shift(shift)).ToArray();
                            }

                            return new[] {last, last.Append(p.Last().Shift(shift)).ToArray()};
                        })
                        .ToArray()
                )
                .Where(p => p.Length == numTones)
                .DistinctBy(opt => opt.Display())
                .ToArray();
            }

            return options;
        }

        /// <summary>
        /// Moves every voice to the neighbouring chord tone, up for direction 1 and down for -1.
        /// Chord tones are the sorted pitch classes left after RemoveDuplicates, and stepping past
        /// either end wraps around and moves one octave. For example, with pitch classes 0,4,7, a
        /// voice on 7 with direction 1 goes to 0 an octave higher.
        /// </summary>
        private static Voicing GenerateFromMode(Voicing bestOption, int direction) {
            var bestOptionWithoutDuplicates = RemoveDuplicates(bestOption);
            var chord = bestOptionWithoutDuplicates.MidiValues.Select(v => v % 12).OrderBy(F.Id).ToList();
            var mapping = bestOption.MidiValues.Select(v => chord.IndexOf(v % 12)).ToList();
            return new Voicing(bestOption.Select((v, i) => {
                        var shiftedNoteIndex = mapping[i] + direction;
                        var octaveShift = 0;
                        if (shiftedNoteIndex < 0) {
                            shiftedNoteIndex = chord.Count - 1;
                            octaveShift = -1;
                        } else if (shiftedNoteIndex >= chord.Count) {
                            shiftedNoteIndex = 0;
                            octaveShift = 1;
                        }

                        return Voice.FromMidi(chord[shiftedNoteIndex], false).Shift(v.Octave + octaveShift + 1);
                    })
                    .OrderBy(v => v.Midi),
                bestOption.Root, 
                bestOption.RootedChord
            );
        }

        /// <summary>
        /// Compares top voices: Similar modes need the top to move strictly up or down, while
        /// Oblique modes also accept an unchanged top. Otherwise every voice moves one chord tone
        /// that way through GenerateFromMode.
        /// </summary>
        private static Voicing GetBestModeOption(VoiceLeadMode mode, Voicing voicingFrom, Voicing bestOption) {
            var to = voicingFrom.Last().Midi;
            var result = bestOption.Last().Midi;
            return mode switch {
                VoiceLeadMode.BestChoice => bestOption,
                VoiceLeadMode.SimilarUp => result > to ? bestOption : GenerateFromMode(bestOption, 1),
                VoiceLeadMode.SimilarDown => result < to ? bestOption : GenerateFromMode(bestOption, -1),
                VoiceLeadMode.ObliqueUp => result >= to ? bestOption : GenerateFromMode(bestOption, 1),
                VoiceLeadMode.ObliqueDown => result <= to ? bestOption : GenerateFromMode(bestOption, -1),
                _ => bestOption
            };
        }

        /// <summary>
        /// Maps each real source note to its slot in the sorted folded list by pitch class and
        /// applies that slot's delta, so the note keeps its own octave. Notes with the same folded
        /// value take consecutive slots, counted in duplicates, so two source Cs receive the deltas
        /// at index and index+1.
        /// </summary>
        private static Voice[] GetLeads(int[] midiFrom, int root, int[] deltas, IList<int> shifted) {
            var duplicates = new List<int>();
            return midiFrom.Select(
                    (midi, i) => {
                        var shiftedValue = ShiftUp(root, midi, 1);
                        var index = shifted.IndexOf(shiftedValue);
                        var duplicatesCount = duplicates.FindAll(x => x == shiftedValue).Count;
                        duplicates.Add(shiftedValue);
                        return Voice.FromMidi(midi + deltas[index + duplicatesCount], false);
                    })
                .OrderBy(v => v.Midi)
                .ToArray();
        }

        /// <summary>
        /// Same as DuplicateToSameLength, except that padding uses AddTones.
        /// </summary>
        private static IEnumerable<Voicing> MakeSameLength(Voicing voicing, int length) =>
             (length - voicing.Count) switch {
                0 => new[] {voicing},
                > 0 => AddTones(voicing, length - voicing.Count),
                _ => RemoveTones(voicing, Math.Abs(length - voicing.Count))
            };

        /// <summary>
        /// Cross product of source and target alternatives; each pair contributes every lead
        /// CalculateLead returns, tagged with that pair.
        /// </summary>
        private static IEnumerable<PotentialLead> PotentialLeads(IEnumerable<Voicing> from, IReadOnlyCollection<Voicing> to, VoiceLeadMode mode) => 
            from.SelectMany(voicing => 
                    to.SelectMany(ct => CalculateLead(voicing, ct, mode)
                        .Select(lead => new PotentialLead {From = voicing, To = ct, Lead = lead})));
                    
        /// <summary>
        /// Keeps the first voice of each letter in voicing order and drops later voices with that
        /// letter.
        /// </summary>
        private static Voicing RemoveDuplicates(Voicing voicing) {
            var duplicates = new Dictionary<Letter, bool>();
            var filteredVoices = new List<Voice>();
            foreach (var voice in voicing) {
                if (!duplicates.ContainsKey(voice.Letter)) {
                    duplicates[voice.Letter] = true;
                    filteredVoices.Add(voice);
                }
            }
            
            return new Voicing(filteredVoices, voicing.Root, voicing.RootedChord);
        }

        /// <summary>
        /// Removes one voice at each position, then for each further tone removes one more at every
        /// position of every result, lazily. Dropping k of n voices yields n·(n-1)·…·(n-k+1)
        /// voicings, and the same set can appear via different removal orders.
        /// </summary>
        private static IEnumerable<Voicing> RemoveTones(Voicing from, int numTones) {
            var tones = from.Select((_, i) => from.RemoveAt(i));
            for (var index = 1; index < numTones; index++) {
                tones = tones.SelectMany(opt => opt.Select((_, t1) => opt.RemoveAt(t1)));
            }

            return tones;
        }
        /// <summary>
        /// With octaves 1 this is root plus the pitch class (0..11) of midi, not the interval above
        /// root.
        /// </summary>
        private static int ShiftUp(int root, int midi, int octaves) => root + midi % (octaves * 12);


        /// <summary>
        /// Ties a candidate lead to the padded source and target alternatives it was computed from.
        /// </summary>
        private struct PotentialLead {
            
            public Voicing From { get; init; }

            public Voicing To { get; init; }
            
            public Voicing Lead { get; init;  }
        }
        
        /// <summary>
        /// Scored candidate carrying per-voice distances between Voicing and From, compared by
        /// Decide.
        /// </summary>
        private readonly struct VoiceLeadOption {

            public readonly Voicing From;

            public readonly Voicing To;
            
            public readonly Voicing Voicing;

            public readonly int MaxDist;

            public readonly int MinDist;

            public readonly int SumDist;

            public VoiceLeadOption(Voicing from, Voicing to, Voicing voicing, int maxDist, int minDist, int sumDist) {
                From = from;
                To = to;
                Voicing = voicing;
                MaxDist = maxDist;
                MinDist = minDist;
                SumDist = sumDist;
            }
        }

    }

}
