/*
 * Voice-leads one voicing into the next by moving each upper voice of the source the shortest way
 * onto a pitch with one of the target's letters. GenerateDistances builds one row per distinct
 * target letter. Each row holds upward and downward semitone distances from every distinct source
 * voice. Lead sorts the rows and takes the nearest move from each row in turn; a taken or rejected
 * move is pushed an octave further by TakeMin. The chosen voices are then rolled to suit the mode,
 * reverted or rolled the other way when that leaves the range, respelled, and given back the
 * target's bass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Utils.MathE;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal
{
	internal class FasterVoiceLead : IVoiceLead
	{
		/// <summary>
		/// One candidate move from a source voice toward a target letter: Above and Below are the
		/// semitones needed going up or down, and the smaller one decides the move.
		/// </summary>
		private class VoiceDistance
		{
			public Voice From { get; set; }
			public Voice To { get; set; }
			public int Above { get; set; }
			public int Below { get; set; }

			/// <summary>
			/// Moves From up by Above only when that is strictly shorter, otherwise down by Below,
			/// so a tie goes down; the pitch then passes through Voice.ClampMidi.
			/// </summary>
			public int LeadsTo()
			{
				if (Above < Below)
				{
					return Voice.ClampMidi(From.Midi + Above);
				}

				return Voice.ClampMidi(From.Midi - Below);
			}

			public int MinValue()
			{
				return Math.Min(Above, Below);
			}

			/// <summary>
			/// Retires the current direction by adding an octave to it, with the same tie rule as
			/// LeadsTo: with Above 4 and Below 8, Above becomes 16, so the next LeadsTo goes down
			/// 8.
			/// </summary>
			public void TakeMin()
			{
				if (Above < Below)
				{
					Above += 12;
				}
				else
				{
					Below += 12;
				}
			}

			public override string ToString()
			{
				return string.Format("from: {0} to: {1} above: {2} below: {3}", From, To?.Letter.Name(), Above, Below);
			}
		}

		/// <summary>
		/// Puts first the row holding the single shortest move of any source voice.
		/// </summary>
		private class VoiceDistanceListComparer : IComparer<List<VoiceDistance>>
		{
			public int Compare(List<VoiceDistance> x, List<VoiceDistance> y)
			{
				int xMin = MinVoiceDistance(x);
				int yMin = MinVoiceDistance(y);

				return xMin - yMin;
			}

			private static int MinVoiceDistance(IReadOnlyList<VoiceDistance> voiceDistances)
			{
				int min = int.MaxValue;
				for (int i = 0; i < voiceDistances.Count; i++)
				{
					int min2 = voiceDistances[i].MinValue();
					if (min2 < min)
					{
						min = min2;
					}
				}

				return min;
			}
		}

		private static readonly VoiceDistanceListComparer _comparer = new VoiceDistanceListComparer();

		public VoicingGeneratorResult Lead(Voicing voicingFrom, Voicing voicingTo, VoiceCount fixedVoices, VoiceLeadSetting voiceLead, VoiceLeadMode mode)
		{
			bool reverseDirection = voiceLead.ReverseDirection;
			var range = voiceLead.Range;

			// remove bass note
			IReadOnlyCollection<Voice> toBass = voicingTo.Bass;
			var fromNoBass = voicingFrom.WithoutBass;
			var toNoBass = voicingTo.WithoutBass;

			// A zero voice count means as many voices as the target has above its bass.
			int voices = (int)fixedVoices == 0 ? toNoBass.Count : fixedVoices.Value;
			
			// Index 0 and the last entry serve as the lowest and highest source voices in
			// RollVoicesIfNeeded.
			Voice fromHigh = fromNoBass.Last();
			Voice fromLow = fromNoBass[0];

			// generate distances
			List<List<VoiceDistance>> distances = GenerateDistances(fromNoBass, toNoBass);

			// Pruning by range happens up front only when the source already sits in range;
			// otherwise the first pass may pick pitches outside it, and range is enforced from the
			// second pass on.
			bool voicingStartedIn = VoicingInRange(fromNoBass.Value, range);

			if (voicingStartedIn)
			{
				// exclude voices outside of range
				ExcludeVoicesOutsideRange(distances, range);
			}

			distances.Sort(_comparer);

			var lead = new List<Voice>();
			bool rolled = false;
			int iterationsWithoutSortOrExclusion = 0;

			while (lead.Count < voices)
			{
				// step 2 change voice
				if (iterationsWithoutSortOrExclusion >= distances.Count)
				{
					rolled = true;
				}

				if (rolled)
				{
					rolled = false;
					iterationsWithoutSortOrExclusion = 0;

					ExcludeUsedVoicesAndOutsideRange(distances, lead, range);

					distances.Sort(_comparer);
				}

				// step 1 get min dist
				Voice to = TakeNearestVoice(distances[iterationsWithoutSortOrExclusion]);

				lead.Add(to);

				iterationsWithoutSortOrExclusion++;
			}

			// RollVoicesIfNeeded and VoicingInRange read lead[0] and Last() as the outer voices,
			// so the lead is sorted first.
			lead.Sort();

			var rolledLead = RollVoicesIfNeeded(lead, mode, fromLow, fromHigh);

			bool reversed = ReverseIfNeeded(range, reverseDirection, lead, mode, ref rolledLead);

			// Checked before the bass is put back, so only the upper voices count toward the
			// range.
			bool insideRange = VoicingInRange(rolledLead, range);

			// convert back to bass notes
			rolledLead.InsertRange(0, toBass);

			// Voices built from MIDI numbers take their letters from the target voicing's
			// spelling.
			FixSpelling(voicingTo, rolledLead);

			var voicing = new Voicing(rolledLead, voicingTo.Root, voicingTo.RootedChord);

			return new VoicingGeneratorResult(true, voicing, reversed, false, insideRange);
		}

		private static void ExcludeUsedVoicesAndOutsideRange(List<List<VoiceDistance>> distances, List<Voice> lead, VoiceLeadRange range)
		{
			for (int i = 0; i < distances.Count; i++)
			{
				List<VoiceDistance> voiceDistances = distances[i];
				for (int j = 0; j < voiceDistances.Count; j++)
				{
					VoiceDistance voiceDistance = voiceDistances[j];
					int leadsTo = voiceDistance.LeadsTo();

					bool alreadyUsed = false;
					for (int k = 0; k < lead.Count; k++)
					{
						if (lead[k].Midi == leadsTo)
						{
							alreadyUsed = true;
							break;
						}
					}
					
					// An offending entry gets one TakeMin per call, so its next LeadsTo is the
					// other direction or an octave further.
					if (alreadyUsed || leadsTo < range.Lower.Midi || leadsTo > range.Upper.Midi)
					{
						voiceDistance.TakeMin();
					}
				}
			}
		}

		private static void ExcludeVoicesOutsideRange(List<List<VoiceDistance>> distances, VoiceLeadRange range)
		{
			ExcludeUsedVoicesAndOutsideRange(distances, new List<Voice>(), range);
		}

		private static VoiceDistance FindMinDist(IEnumerable<VoiceDistance> distances)
		{
			// Ties keep the later entry, since a is kept only when strictly smaller.
			VoiceDistance FindMin(VoiceDistance a, VoiceDistance b) => a.MinValue() < b.MinValue() ? a : b;

			return distances.Aggregate(FindMin);
		}

		private static void FixSpelling(Voicing original, List<Voice> lead)
		{
			for (int i = 0; i < lead.Count; i++)
			{
				var leadVoice = lead[i];

				// Letters match by LetterMidiValue, so the target's spelling replaces the lead's
				// letter while the lead's octave and Bass flag stay.
				bool Predicate(Voice ogVoice) => Data.LetterMidiValue[ogVoice.Letter] == Data.LetterMidiValue[leadVoice.Letter];

				var originalVoice = original.Find(Predicate);

				lead[i] = new Voice(originalVoice.Letter, leadVoice.Octave, leadVoice.Bass);
			}
		}

		private static List<List<VoiceDistance>> GenerateDistances(Voicing from, Voicing to)
		{
			var fromByLetterOrder = VoicingByLetterOrder(from);

			return VoicingByLetterOrder(to).Select(GenerateRow).ToList();

			List<VoiceDistance> GenerateRow((Voice, int) tvm)
			{
				return fromByLetterOrder.Select(fvm =>
				{
					// With letter values 4 apart going up, Above is 4 and Below 8; going down,
					// Above is 8 and Below 4. Equal letters give Above 12 and Below 0, so that
					// voice stays put.
					int distance = tvm.Item2 - fvm.Item2;
					int dist = Math.Abs(distance);
					int upperDist = 12 - dist;
					var isAbove = distance > 0;

					return new VoiceDistance
					{
						From = fvm.Voice,
						To = tvm.Item1,
						Above = isAbove ? dist : upperDist,
						Below = isAbove ? upperDist : dist
					};
				})
				.ToList();
			}
		}

		private static bool ReverseIfNeeded(VoiceLeadRange range, bool reverse, List<Voice> lead, VoiceLeadMode mode, ref List<Voice> rolledLead)
		{
			bool reversed = false;
			if (!VoicingInRange(rolledLead, range))
			{
				// Without permission to reverse, the roll is dropped and the sorted, unrolled lead
				// is used.
				if (!reverse)
				{
					rolledLead = lead;
				}
				else
				{
					reversed = true;
					// Rolls against the mode's direction. BestChoice keeps the lead unchanged yet
					// still reports reversed, and any other mode throws.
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

		private static List<Voice> RollDirection(IEnumerable<Voice> voices, int dir)
		{
			var lead = new List<Voice>(voices);

			// The chord's distinct letters, in ascending letter value, are the ladder each voice
			// steps along.
			var distinctLetters = lead.Select(v => v.Letter)
									  .Distinct()
									  .OrderBy(l => Data.LetterMidiValue[l])
									  .ToList();

			for (int j = 0; j < lead.Count; j++)
			{
				var v = lead[j];
				int index = distinctLetters.IndexOf(v.Letter);
				int newIndex = MathE.Wrap(index + dir, 0, distinctLetters.Count - 1);
				// When Wrap returns something other than index + dir, the step went past an end of
				// the ladder, so the octave moves by dir as well.
				int octaveAdjust = newIndex != index + dir ? dir : 0;
				lead[j] = new Voice(distinctLetters[newIndex], v.Octave + octaveAdjust);
			}

			return lead;
		}

		private static List<Voice> RollDown(IEnumerable<Voice> voices)
		{
			return RollDirection(voices, -1);
		}

		private static List<Voice> RollUp(IEnumerable<Voice> voices)
		{
			return RollDirection(voices, 1);
		}

		private static List<Voice> RollVoicesIfNeeded(List<Voice> lead, VoiceLeadMode mode, Voice fromLow, Voice fromHigh)
		{
			var result = lead;

			switch (mode)
			{
				case VoiceLeadMode.SimilarUp:
				{
					// Similar modes roll up when either outer voice fails to rise strictly above
					// the source's; the oblique modes accept an equal pitch. BestChoice is not
					// rolled here.
					if (lead[0].Midi <= fromLow.Midi || lead.Last().Midi <= fromHigh.Midi)
					{
						result = RollUp(lead);
					}

					break;
				}
				case VoiceLeadMode.ObliqueUp:
				{
					if (lead[0].Midi < fromLow.Midi || lead.Last().Midi < fromHigh.Midi)
					{
						result = RollUp(lead);
					}

					break;
				}
				case VoiceLeadMode.SimilarDown:
				{
					if (lead[0].Midi >= fromLow.Midi || lead.Last().Midi >= fromHigh.Midi)
					{
						result = RollDown(lead);
					}

					break;
				}
				case VoiceLeadMode.ObliqueDown:
				{
					if (lead[0].Midi > fromLow.Midi || lead.Last().Midi > fromHigh.Midi)
					{
						result = RollDown(lead);
					}

					break;
				}
			}

			return result;
		}

		private static Voice TakeNearestVoice(IEnumerable<VoiceDistance> distances)
		{
			VoiceDistance closestVoiceDistance = FindMinDist(distances);
			var to = Voice.FromMidi(closestVoiceDistance.LeadsTo(), false);
			// Retiring the taken direction stops the same move being picked again in a later pass.
			closestVoiceDistance.TakeMin();
			return to;
		}

		private static List<(Voice Voice, int Midi)> VoicingByLetterOrder(Voicing voicing)
		{
			return voicing.Distinct().Select(v => (Voice: v, Midi: Data.LetterMidiValue[v.Letter])).OrderBy(vm => vm.Midi).ToList();
		}

		/// <summary>
		/// Only the two outer voices are compared, so the list must already be sorted.
		/// </summary>
		private static bool VoicingInRange(IReadOnlyList<Voice> rolledLead, VoiceLeadRange range)
		{
			return !(rolledLead[0].Midi < range.Lower.Midi || rolledLead.Last().Midi > range.Upper.Midi);
		}
	}
}
