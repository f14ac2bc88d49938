/*
 * Voice-leads one chord voicing to the next. Lead strips bass voices to MIDI lists, and
 * CalculateVoiceLead picks, for each target pitch class, a note reached by the least motion from
 * the source notes. The picked notes are rolled through chord tones to honour the VoiceLeadMode
 * direction, optionally reversed, then rolled until they fit or span the VoiceLeadRange. They
 * become voices with the target's bass voices in front and letters matched to the target's
 * spelling. VoiceDistance objects are mutable shared state: each pick pushes the chosen pairing an
 * octave further, so later picks move on to other notes.
 */
using System;
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Utils.MathE;
using Immutable = Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using VL = Galvetix.Welnotra.Domain.VoicingGenerator.Internal.OptimizedFasterVoiceLead;
// ReSharper disable ImplicitlyCapturedClosure
// ReSharper disable PossibleLossOfFraction

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal
{
    public class OptimizedFasterVoiceLead : IVoiceLead
    {
        /// <summary>
        /// Pairs one source note (From) with one target note (To); Above and Below are the
        /// semitones needed to reach the target's pitch class upward or downward from From, and
        /// they sum to 12 until TakeMin raises one. Example: From 60 and target pitch class 4 give
        /// Above 4, Below 8.
        /// </summary>
        public class VoiceDistance
        {
            public int From { get; set; }

            public int To { get; set; }

            public int Above { get; set; }

            public int Below { get; set; }

            /// <summary>
            /// Moves in the cheaper direction; on a tie Below wins, so a shared pitch class (Above
            /// 12, Below 0) leads to From itself.
            /// </summary>
            public int LeadsTo()
            {
                if(Above < Below)
                    return Voice.ClampMidi(From + Above);
                return Voice.ClampMidi(From - Below);
            }

            public int MinValue()
            {
                return Math.Min(Above, Below);
            }

            /// <summary>
            /// Pushes the currently cheaper direction one octave further so the next LeadsTo yields
            /// the next alternative: Above 2, Below 10 leads to From+2; after TakeMin Above is 14
            /// and LeadsTo gives From-10. Ties bump Below, matching LeadsTo.
            /// </summary>
            public void TakeMin()
            {
                if(Above < Below)
                {
                    Above += 12;
                }
                else
                {
                    Below += 12;
                }
            }
        }

        private class VoiceDistanceListComparer : IComparer<List<VL.VoiceDistance>>
        {
            /// <summary>
            /// Sorts lists in ascending order of their smallest distance, so the list with the
            /// smallest minimum comes first.
            /// </summary>
            public int Compare(List<VL.VoiceDistance> x, List<VL.VoiceDistance> y)
            {
                // The returned value is the first list's minimum minus the second's, which is what
                // yields ascending order.
                int yMin = MinVoiceDistance(x);
                int xMin = MinVoiceDistance(y);
                return yMin - xMin;
            }

            private static int MinVoiceDistance(List<VL.VoiceDistance> voiceDistances)
            {
                // An empty list yields int.MaxValue and sorts after all others.
                int outValue = int.MaxValue;

                for(var i = 0; i < voiceDistances.Count; i++)
                {
                    VL.VoiceDistance voiceDistance = voiceDistances[i];
                    int min = voiceDistance.MinValue();
                    if(min < outValue)
                    {
                        outValue = min;
                    }
                }
                return outValue;
            }
        }

        /// <summary>
        /// Holds no state, so one shared instance serves every sort.
        /// </summary>
        private static readonly VoiceDistanceListComparer _comparer = new VoiceDistanceListComparer();

        /// <summary>
        /// Returns the chosen lead notes sorted ascending. distances holds one list per distinct
        /// target note, each with one VoiceDistance per distinct source note; picks mutate these
        /// entries, so a pairing chosen again offers a farther note.
        /// </summary>
        private static List<int> CalculateVoiceLead(List<int> from, List<int> to, VoiceLeadRange range, VoiceCount fixedVoices)
        {
            // VoiceCount.AnyNumberOfVoices means one lead note per target pitch; a fixed count can double or
            // drop notes.
            int numToLead = fixedVoices == VoiceCount.AnyNumberOfVoices ? to.Count : fixedVoices.Value;

            List<List<VoiceDistance>> distances = GenerateDistances(from, to);

            var lead = new List<int>();

            // Range pre-filtering happens only when the source notes themselves lie inside the
            // range; with lead still empty, only pairings that would land outside the range are
            // bumped.
            if(VoicingInRange(from, range))
                ExcludeUsedVoicesAndOutsideRange(distances, lead, range);

            // Targets reachable with the least motion get their notes first, so when a fixed count
            // is smaller than the number of targets, the targets that need the most motion are
            // left out.
            distances.Sort(_comparer);

            bool needsRecalc = false;
            // Each pass over distances gives every target one note. When more notes are needed,
            // the index restarts at 0, pairings that hit an already chosen note or leave the range
            // are bumped, and the lists are re-sorted. Example: 3 targets and a fixed count of 4
            // take three notes in the first pass and one in the second.
            for(var i = 0; lead.Count < numToLead; i++)
            {
                if(i >= distances.Count)
                {
                    needsRecalc = true;
                }
                if(needsRecalc)
                {
                    needsRecalc = false;
                    i = 0;
                    ExcludeUsedVoicesAndOutsideRange(distances, lead, range);
                    distances.Sort(_comparer);
                }

                List<VoiceDistance> nearest = distances[i];
                int voice = TakeNearestVoice(nearest);
                lead.Add(voice);
            }
            // VoicingInRange, RollIntoRange and RollVoicesIfNeeded read the first and last
            // elements as lowest and highest, so ascending order matters.
            lead.Sort();
            return lead;
        }

        /// <summary>
        /// For every target list, bumps each pairing whose destination is outside the range, then
        /// each pairing whose destination equals a note already in lead; the destination is
        /// recomputed every time, so one pairing can be bumped several times in one call.
        /// </summary>
        private static void ExcludeUsedVoicesAndOutsideRange(List<List<VoiceDistance>> distances, List<int> lead, VoiceLeadRange range)
        {
            for(var i = 0; i < distances.Count; i++)
            {
                List<VoiceDistance> distance = distances[i];
                for(var j = 0; j < distance.Count; j++)
                {
                    VoiceDistance d = distance[j];
                    int leads = d.LeadsTo();
                    if(leads < range.Lower.Midi || leads > range.Upper.Midi)
                    {
                        d.TakeMin();
                    }
                }
                for(var j = 0; j < lead.Count; j++)
                {
                    for(var k = 0; k < distance.Count; k++)
                    {
                        VoiceDistance d = distance[k];
                        int lead2 = d.LeadsTo();
                        if(lead[j] == lead2)
                        {
                            d.TakeMin();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans left to right: a later entry replaces the held one on a tie or when smaller,
        /// except that once the held entry has From equal to To (the source note already is the
        /// target note) nothing later replaces it. Reads index 0, so the list must not be empty.
        /// </summary>
        private static VoiceDistance FindMinDist(List<VoiceDistance> distances)
        {
            VoiceDistance min = distances[0];
            for(var i = 1; i < distances.Count; i++)
            {
                VoiceDistance value = distances[i];
                min = min.MinValue() < value.MinValue() ? min : min.From == min.To ? min : value;
            }
            return min;
        }
        /// <summary>
        /// Looks up, for each voice, the first target voice whose letter has the same
        /// Data.LetterMidiValue and passes that letter to ChangeSpelling; with no match the voice's
        /// own letter is passed. The caller's bass voices are in the list as well.
        /// </summary>
        private static void FixSpelling(Immutable.Voicing original, List<Immutable.Voice> lead)
        {
            for(var i = 0; i < lead.Count; i++)
            {
                Immutable.Voice voice = lead[i];
                Letter newLetter = lead[i].Letter;
                for(var j = 0; j < original.Count; j++)
                {
                    Letter originalLetter = original[j].Letter;
                    if(Data.LetterMidiValue[originalLetter] == Data.LetterMidiValue[voice.Letter])
                    {
                        newLetter = originalLetter;
                        break;
                    }
                }
                lead[i].ChangeSpelling(newLetter);
            }
        }
        /// <summary>
        /// Both sides drop exact MIDI duplicates and are ordered by pitch class. value = target pc
        /// - source pc lies in -11..11; e.g. source pc 7 and target pc 4 give -3, so Above 9 and
        /// Below 3. Equal pitch classes give Above 12, Below 0.
        /// </summary>
        private static List<List<VoiceDistance>> GenerateDistances(List<int> from, List<int> to)
        {
            List<(int voice, int pitchClass)> voicingFrom = VoicingByLetterOrder(from, false);
            List<(int voice, int pitchClass)> voicingTo = VoicingByLetterOrder(to, false);
            var distances = new List<List<VoiceDistance>>(voicingTo.Count);

            for(var toIndex = 0; toIndex < voicingTo.Count; toIndex++)
            {
                var distance = new List<VoiceDistance>(voicingFrom.Count);
                distances.Add(distance);
                (int voice, int pitchClass) keyValue = voicingTo[toIndex];

                for(var fromIndex = 0; fromIndex < voicingFrom.Count; fromIndex++)
                {
                    (int voice, int pitchClass) innerKeyValue = voicingFrom[fromIndex];
                    int value = keyValue.pitchClass - innerKeyValue.pitchClass;
                    int valueAbs = Math.Abs(value);
                    int opposite = 12 - valueAbs;
                    bool up = value > 0;
                    var voiceDistance = new VoiceDistance
                    {
                        From = innerKeyValue.voice,
                        To = keyValue.voice,
                        Above = up ? valueAbs : opposite,
                        Below = up ? opposite : valueAbs
                    };
                    distance.Add(voiceDistance);
                }
            }
            return distances;
        }

        /// <summary>
        /// Throws on an empty list, so every list passed here needs at least one element.
        /// </summary>
        private static T Last<T>(List<T> list) => list[list.Count - 1];

        /// <summary>
        /// Keeps the non-bass MIDI values in the voicing's own order.
        /// </summary>
        private static List<int> MidiWithoutBass(Immutable.Voicing voicingFrom)
        {
            var fromNoBass = new List<int>(voicingFrom.Count);
            for(var i = 0; i < voicingFrom.Count; i++)
            {
                Immutable.Voice voice = voicingFrom[i];
                if(!voice.Bass)
                {
                    fromNoBass.Add(voice.Midi);
                }
            }
            return fromNoBass;
        }

        /// <summary>
        /// Taken when source and target are the same voicing object: the lead is only rolled toward
        /// the range, with no mode roll or reversal, and the result reports not reversed.
        /// </summary>
        private static VoicingGeneratorResult OnlyRollIntoRange(Immutable.Voicing voicingTo,
                                                                List<int> to,
                                                                VoiceLeadRange range,
                                                                IReadOnlyCollection<Immutable.Voice> bass)
        {
            List<int> rolledLead = RollIntoRange(to, range);
            bool inRange = VoicingInRange(rolledLead, range);

            List<Immutable.Voice> newVoicingList = ToVoices(rolledLead);
            newVoicingList.InsertRange(0, bass);

            FixSpelling(voicingTo, newVoicingList);

            var newVoicing = new Immutable.Voicing(newVoicingList, voicingTo.Root, voicingTo.RootedChord);

            return new VoicingGeneratorResult(true, newVoicing, false, false, inRange);
        }

        /// <summary>
        /// This method will try to reverse the motion of the lead if it is outside of the
        /// range.
        /// </summary>
        /// <param name="range">The range to check.</param>
        /// <param name="reverse">
        /// A flag that indicates whether the lead should be reversed..
        /// </param>
        /// <param name="lead">The lead.</param>
        /// <param name="mode">The mode of voice leading.</param>
        /// <param name="rolledLead">The rolled lead.</param>
        /// <returns>
        /// A <see cref="bool" />.
        /// If the lead was reversed the return will be true, else false.
        /// </returns>
        private static bool ReverseIfNeeded(VoiceLeadRange range,
                                            bool reverse,
                                            List<int> lead,
                                            VoiceLeadMode mode,
                                            ref List<int> rolledLead)
        {
            bool reversed = false;
            // A lead already in range is left alone. Out of range with reversal off, the mode roll
            // is discarded and the unrolled lead is used; with reversal on, the unrolled lead is
            // rolled once against the mode's direction, and BestChoice reports reversed while
            // keeping the lead.
            if(!VoicingInRange(rolledLead, range))
            {
                if(!reverse)
                {
                    rolledLead = lead;
                }
                else
                {
                    reversed = true;
                    rolledLead = mode switch
                                 {
                                     VoiceLeadMode.BestChoice => lead,
                                     VoiceLeadMode.SimilarUp => RollDown(lead),
                                     VoiceLeadMode.SimilarDown => RollUp(lead),
                                     VoiceLeadMode.ObliqueUp => RollDown(lead),
                                     VoiceLeadMode.ObliqueDown => RollUp(lead),
                                     _ => throw new ArgumentOutOfRangeException()
                                 };
                }
            }
            return reversed;
        }

        /// <summary>
        /// This method rolls a voicing chromatically in the specified direction.
        /// </summary>
        /// <param name="voices">The voices.</param>
        /// <param name="dir">The direction to roll.</param>
        /// <returns>
        /// The original voicing rolled in the indicated direction.
        /// </returns>
        private static List<int> RollDirection(List<int> voices, int dir)
        {
            // Each voice moves to the neighbouring distinct pitch class of the chord in direction
            // dir; the output keeps the input order and is not re-sorted.
            List<int> roll = new List<int>(voices);
            List<(int index, int pitchClass)> voicingByLetterOrder = VoicingByLetterOrder(voices, true);

            for(var i = 0; i < roll.Count; i++)
            {
                int indexOfPitchClassOfVoice =
                    voicingByLetterOrder.FindIndex(io => io.pitchClass == roll[i] % 12);
                int wrapped = MathE.Wrap(indexOfPitchClassOfVoice + dir, 0, voicingByLetterOrder.Count - 1);
                int oct = Immutable.Voice.ClampMidiOctave(roll[i]) + 1;
                // When MathE.Wrap changes the index, the step passed the first or last pitch
                // class, so the octave term moves by dir too; rolling up from the chord's highest
                // pitch class lands on its lowest pitch class with the octave term one higher.
                int offset = wrapped != indexOfPitchClassOfVoice + dir ? dir : 0;
                int addOct = (oct + offset) * 12;
                roll[i] = voicingByLetterOrder[wrapped].pitchClass + addOct;
            }

            return roll;
        }

        private static List<int> RollDown(List<int> voices) => RollDirection(voices, -1);

        /// <summary>
        /// This method will try to roll into range.
        /// </summary>
        /// <param name="lead">The lead.</param>
        /// <param name="range">The range.</param>
        /// <returns>The rolled lead.</returns>
        private static List<int> RollIntoRange(List<int> lead, VoiceLeadRange range)
        {
            // Returns the input list itself when no roll is needed.
            var rolledLead = lead;
            bool finished = false;

            int rangeHigh = range.Upper.Midi;
            int rangeLow = range.Lower.Midi;

            var iter = 0;
            var wasUp = false;
            while(!finished)
            {
                int high = rolledLead[rolledLead.Count - 1];
                int low = rolledLead[0];
                
                // Stops when the lead lies inside the range, spans the whole range, or once iter
                // exceeds 3. iter counts direction switches, the first upward roll included, so
                // up-down-up-down ends the loop, while repeated rolls in one direction leave iter
                // unchanged.
                if(iter > 3 || (low <= rangeLow && high >= rangeHigh) || (low >= rangeLow && high <= rangeHigh))
                {
                    finished = true;
                    continue;
                }
                
                // An unfinished lead is either below the range at both ends, which rolls it up, or
                // above it at both ends, which rolls it down; with range 48..72, a lead spanning
                // 40..60 rolls up and one spanning 60..80 rolls down.
                if(low < rangeLow || high < rangeHigh)
                {
                    rolledLead = RollUp(rolledLead);
                    if(!wasUp)
                    {
                        iter++;
                    }
                    wasUp = true;
                    continue;
                }
                
                if(low > rangeLow || high > rangeHigh)
                {
                    rolledLead = RollDown(rolledLead);
                    if(wasUp)
                    {
                        iter++;
                    }
                    wasUp = false;
                }
            }

            return rolledLead;
        }

        /// <summary>
        /// This method rolls the a voicing chromatically upward.
        /// </summary>
        /// <param name="voices">The voices.</param>
        /// <returns>
        /// Returns the a list of ints representing the new voicing.
        /// </returns>
        private static List<int> RollUp(List<int> voices) => RollDirection(voices, 1);

        /// <summary>
        /// Rolls at most once, comparing the new outer notes with the source's outer notes. Similar
        /// modes roll when either outer note fails to move strictly in the mode's direction;
        /// oblique modes also accept an outer note that stays put. Other modes, such as BestChoice,
        /// return the lead unchanged.
        /// </summary>
        private static List<int> RollVoicesIfNeeded(List<int> lead, VoiceLeadMode mode, int fromLow, int fromHigh)
        {
            var outLead = lead;
            switch(mode)
            {
                case VoiceLeadMode.SimilarUp:
                    if(lead[0] <= fromLow || Last(lead) <= fromHigh)
                        outLead = RollUp(lead);
                    break;
                case VoiceLeadMode.ObliqueUp:
                    if(lead[0] < fromLow || Last(lead) < fromHigh)
                        outLead = RollUp(lead);
                    break;
                case VoiceLeadMode.SimilarDown:
                    if(lead[0] >= fromLow || Last(lead) >= fromHigh)
                        outLead = RollDown(lead);
                    break;
                case VoiceLeadMode.ObliqueDown:
                    if(lead[0] > fromLow || Last(lead) > fromHigh)
                        outLead = RollDown(lead);
                    break;
            }
            return outLead;
        }

        /// <summary>
        /// This method handles checking for the minimum distance.
        /// </summary>
        /// <param name="distances">The distances for this voice.</param>
        /// <returns>Returns the nearest voice pair.</returns>
        private static int TakeNearestVoice(List<VoiceDistance> distances)
        {
            // The destination is read before TakeMin changes the pairing, so the same pairing
            // offers its next alternative the next time it is chosen.
            VoiceDistance min = FindMinDist(distances);
            int lead = min.LeadsTo();
            min.TakeMin();
            return lead;
        }

        private static List<Immutable.Voice> ToVoices(List<int> lead)
        {
            var outVal = new List<Immutable.Voice>();
            for(var i = 0; i < lead.Count; i++)
            {
                int voice = lead[i];
                // Each new voice is created with false as the second FromMidi argument; bass
                // voices are added separately by the caller.
                outVal.Add(Immutable.Voice.FromMidi(voice, false));
            }
            return outVal;
        }
        
        /// <summary>
        /// With excludeDuplicateLetters true, notes sharing a pitch class collapse to the first one
        /// seen, as rolling through chord tones needs; with false, only identical MIDI values
        /// collapse, as the distance table needs. Each note is paired with its pitch class and the
        /// pairs are sorted by pitch class.
        /// </summary>
        private static List<(int voice, int pitchClass)> VoicingByLetterOrder(List<int> voicing, bool excludeDuplicateLetters)
        {
            var dedupedVoicing = new List<int>(voicing.Count);
            if(excludeDuplicateLetters)
            {
                for(var i = 0; i < voicing.Count; i++)
                {
                    int voice = voicing[i];
                    var duplicate = -1;

                    for(var j = 0; j < dedupedVoicing.Count; j++)
                    {
                        if(dedupedVoicing[j] % 12 == voice % 12)
                        {
                            duplicate = j;
                            break;
                        }
                    }
                    if(duplicate == -1)
                    {
                        dedupedVoicing.Add(voice);
                    }
                }
            }
            else
            {
                for(var i = 0; i < voicing.Count; i++)
                {
                    int voice = voicing[i];
                    if(!dedupedVoicing.Contains(voice))
                    {
                        dedupedVoicing.Add(voice);
                    }
                }
            }

            var values = new List<(int voice, int pitchClass)>(dedupedVoicing.Count);
            for(var i = 0; i < dedupedVoicing.Count; i++)
            {
                int voice = dedupedVoicing[i];
                values.Add((voice, voice % 12));
            }
            values.Sort((x, y) => x.pitchClass - y.pitchClass);
            return values;
        }

        /// <summary>
        /// Checks only the first and last notes, which relies on ascending order.
        /// </summary>
        private static bool VoicingInRange(List<int> voicing, VoiceLeadRange range) =>
            voicing[0] >= range.Lower.Midi && Last(voicing) <= range.Upper.Midi;

        /// <summary>
        /// Each side needs at least one non-bass voice, because the first and last elements are
        /// read directly.
        /// </summary>
        public VoicingGeneratorResult Lead(Immutable.Voicing voicingFrom,
                                           Immutable.Voicing voicingTo,
                                           VoiceCount fixedVoices,
                                           VoiceLeadSetting voiceLead,
                                           VoiceLeadMode mode)
        {
            bool reverseDirection = voiceLead.ReverseDirection;
            VoiceLeadRange range = voiceLead.Range;
            IReadOnlyCollection<Immutable.Voice> bass = voicingTo.Bass;

            List<int> fromNoBass = MidiWithoutBass(voicingFrom);
            List<int> toNoBass = MidiWithoutBass(voicingTo);

            int fromHigh = Last(fromNoBass);
            int fromLow = fromNoBass[0];
            List<int> lead = CalculateVoiceLead(fromNoBass, toNoBass, range, fixedVoices);

            // The identity check comes after CalculateVoiceLead, so the nearest-note lead is
            // computed even when source and target are the same object.
            if(ReferenceEquals(voicingFrom, voicingTo)){
                return OnlyRollIntoRange(voicingTo, lead, range, bass);
            }
            
            //SIMILAR && OBLIQUE MODES:
            List<int> modeCheckedLead = RollVoicesIfNeeded(lead, mode, fromLow, fromHigh);

            //REVERSE VOICE LEAD DIRECTION:
            bool reversed = ReverseIfNeeded(range, reverseDirection, lead, mode, ref modeCheckedLead);

            // Range fitting runs after the mode and reversal rolls and may roll further; inRange
            // is measured on its output.
            modeCheckedLead = RollIntoRange(modeCheckedLead, range);

            bool inRange = VoicingInRange(modeCheckedLead, range);

            List<Immutable.Voice> newVoicingList = ToVoices(modeCheckedLead);
            // The target's bass voices go in front of the led upper voices.
            newVoicingList.InsertRange(0, bass);

            FixSpelling(voicingTo, newVoicingList);

            var newVoicing = new Immutable.Voicing(newVoicingList, voicingTo.Root, voicingTo.RootedChord);

            // The fourth argument, filteredLIL, is always false here.
            return new VoicingGeneratorResult(true, newVoicing, reversed, false, inRange);
        }
    }
}
