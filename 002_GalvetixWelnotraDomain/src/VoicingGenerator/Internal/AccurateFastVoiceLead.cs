/*
 * Finds the target chord voicing closest to a source voicing and then adjusts its register. Lead
 * strips bass voices from both voicings. CalculateVoiceLead picks MIDI notes with the target's
 * pitch classes and the lowest total movement. RollVoicesIfNeeded and ReverseIfNeeded shift every
 * voice one chord tone up or down to follow the mode, and RollIntoRange moves the result toward
 * the allowed range. HandleLIL can then roll it upward until no pair of notes, bass included,
 * breaks the lower interval limits, after which the target's bass returns in front and letters are
 * respelled to match the target.
 */
using MoreLinq.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Utils.MathE;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal
{
	public class AccurateFastVoiceLead : IVoiceLead
	{
		/// <summary>
		/// Every MIDI number from 0 to 126, since Enumerable.Range takes a start and a count of
		/// 127.
		/// </summary>
		private static readonly List<int> _allOptions = Enumerable.Range(0, 127).ToList();

		public VoicingGeneratorResult Lead(Voicing voicingFrom, Voicing voicingTo, VoiceCount fixedVoices, VoiceLeadSetting voiceLead, VoiceLeadMode mode)
		{
			var             reverseDirection  = voiceLead.ReverseDirection;
			VoiceLeadRange  range             = voiceLead.Range;
			Voice[]         bass              = voicingTo.Bass.ToArray();
			// Only non-bass MIDI numbers are kept; the first and last source entries then serve as
			// lowest and highest voice, so the source needs at least one non-bass voice.
			List<int>       fromMidi           = MidiWithoutBass(in voicingFrom);
			List<int>       toMidi            = MidiWithoutBass(in voicingTo);
			var             fromHigh          = Last(fromMidi);
			var             fromLow           = fromMidi[0];
			List<int>       lead              = CalculateVoiceLead(in fixedVoices, in fromMidi, toMidi);
			List<int>       rolledLead        = RollVoicesIfNeeded(in lead, mode, fromLow, fromHigh);
			// ReverseIfNeeded may replace rolledLead, and its return value becomes the Reversed
			// flag of the result.
			var             reversed          = ReverseIfNeeded(in range, reverseDirection, in lead, mode, ref rolledLead);

			rolledLead = RollIntoRange(in rolledLead, in range);

			bool  filteredLil = false;
			if (voiceLead.LowerIntervalLimits)
			{
				List<int> bass2 = bass.Select(b => b.Midi).ToList();
				// Bass notes take part in the interval check, but only the upper voices are moved.
				rolledLead = HandleLIL(reverseDirection, mode, in bass2,in rolledLead, out filteredLil);
			}

			// Measured after the interval handling, so upward rolls made there can leave the
			// result outside the range and this flag reports it.
			bool  insideRange = VoicingInRange(in rolledLead, in range);

			List<Voice> leadVoices = ToVoices(rolledLead);
			leadVoices.InsertRange(0, bass);

			// Spelling is fixed after the bass is inserted, so bass voices are respelled too.
			FixSpelling(in voicingTo, leadVoices);

			var v = new Voicing(leadVoices, voicingTo.Root, voicingTo.RootedChord);
			return new VoicingGeneratorResult(true, v, reversed, filteredLil, insideRange);
		}

		/// <summary>
		/// Tries permutations of the source voices; in each, voice v is led from permutation[v] to
		/// the nearest unused note whose pitch class is still free. A fixedVoices of 0 means one
		/// voice per target note. Example: from [60,64,67] to pitch classes 0, 5 and 9 in source
		/// order gives 60→60 (0), 64→65 (1) and 67→69 (2), so the total is 3 and the lead is
		/// [60,65,69].
		/// </summary>
		private static List<int> CalculateVoiceLead(in VoiceCount fixedVoices, in List<int> from, List<int> to)
		{
			int                       voiceCount = fixedVoices == 0 ? to.Count : fixedVoices.Value;
			var                       letterFilter = new List<int>();
			var                       fromFilter   = new List<int>();
			int                       bestDistance = int.MaxValue;
			var                       options      = new List<(int, List<int>)>();
			// Candidates are every MIDI number sharing a pitch class with some target note, in any
			// octave.
			List<int>                 toOptions    = _allOptions.Where(o => to.FindIndex(t => t % 12 == o % 12) > -1).ToList();
			// All source-to-candidate pairs, sorted by distance so that the first pair passing
			// Filter is the nearest allowed move.
			List<VoiceDistance>       allOptions   = @from.SelectMany(f => toOptions.Select(t => new VoiceDistance(f, t))).OrderBy(d => d.Distance).ToList();
			int                       permutations = 0;

			foreach (var permutation in from.Permutations())
			{
				letterFilter.Clear();
				fromFilter.Clear();
				// Stops after from.Count × to.Count + 1 permutations, because the counter is
				// checked before it is incremented.
				if (permutations > from.Count * to.Count)
				{
					break;
				}
				var  newLead   = new List<int>(voiceCount);
				int  totalDist = 0;

				var   nextFrom = 0;
				for (var v = 0; v < voiceCount; v++)
				{
					// Once every distinct target pitch class has been used, the letter filter is
					// cleared so that extra voices can double pitch classes.
					if (letterFilter.Count == to.Select(t => t % 12).Distinct().Count())
					{
						letterFilter.Clear();
					}

					// Source voices likewise become available again once each has been led.
					if (fromFilter.Count == from.Count)
					{
						fromFilter.Clear();
					}

					// Past the permutation's length, int.MinValue lets a voice start from any
					// unused source voice.
					int expectedFrom = nextFrom >= from.Count ? int.MinValue : permutation[nextFrom];

					var i = 0;
					for (; i < allOptions.Count; i++)
					{
						if (Filter(in letterFilter, in fromFilter, in newLead, allOptions[i], expectedFrom))
						{
							break;
						}
					}

					for (var j = i + 1; j < allOptions.Count; j++)
					{
						VoiceDistance  bestChoice   = allOptions[i];
						VoiceDistance  secondBest   = allOptions[j];
						if (Filter(in letterFilter, in fromFilter, in newLead, allOptions[j], expectedFrom) && secondBest.Distance < bestChoice.Distance && bestChoice.From != bestChoice.To)
						{
							i = j;
						}
					}

					var result = allOptions[i];
					newLead.Add(result.To);
					totalDist += result.Distance;
					letterFilter.Add(result.To % 12);
					fromFilter.Add(result.From);
					nextFrom++;
					// A partial lead already worse than the best complete one is abandoned early.
					if (totalDist > bestDistance)
					{
						break;
					}
				}

				permutations++;
				
				// Incomplete or worse leads are dropped and ties are kept. Because options can
				// still hold leads stored before a better total was found, the result is the first
				// stored lead whose total equals the final best.
				if (newLead.Count != voiceCount || totalDist > bestDistance)
				{
					continue;
				}

				if (totalDist < bestDistance)
				{
					bestDistance = totalDist;
				}

				// Sorted ascending so that later steps can read the first and last entries as
				// lowest and highest voice.
				newLead.Sort();
				options.Add((totalDist, newLead));
			}

			return options.First(o => o.Item1 == bestDistance).Item2;
		}

		/// <summary>
		/// Passes a pair only if it starts at the expected source voice (any voice for
		/// int.MinValue), targets an unused pitch class, starts from an unused source voice and
		/// lands on a note not already in the lead.
		/// </summary>
		private static bool Filter(in List<int> letterFilter, in List<int> fromFilter, in List<int> lead, in VoiceDistance distance, int expectedFrom)
		{
			return (expectedFrom == int.MinValue || distance.From == expectedFrom) &&
				   !letterFilter.Contains(distance.To % 12) && !fromFilter.Contains(distance.From) &&
				   !lead.Contains(distance.To);
		}

		/// <summary>
		/// Returns false when voice and any note in lead form a listed interval while either note
		/// lies below that interval's threshold. For example, 38 and 39 are one apart and 38 is
		/// below 40, so the pair fails. Distances 0 and 12 never fail, so comparing a note with
		/// itself is harmless.
		/// </summary>
		private static bool LILFilter(int voice, in List<int> lead)
		{
			for (var j = 0; j < lead.Count; j++)
			{
				var v        = lead[j];
				var distance = Math.Abs(voice - v);
				if ((v < 40 || voice < 40) && distance == 1 ||
					(v < 39 || voice < 39) && distance == 2 ||
					(v < 36 || voice < 36) && distance == 3 ||
					(v < 34 || voice < 34) && distance == 4 ||
					(v < 34 || voice < 34) && distance == 5 ||
					(v < 34 || voice < 34) && distance == 6 ||
					(v < 22 || voice < 22) && distance == 7 ||
					(v < 31 || voice < 31) && distance == 8 ||
					(v < 29 || voice < 29) && distance == 9 ||
					(v < 29 || voice < 29) && distance == 10 ||
					(v < 29 || voice < 29) && distance == 11 ||
					(v < 28 || voice < 28) && distance == 13 ||
					(v < 27 || voice < 27) && distance == 14 ||
					(v < 24 || voice < 24) && distance == 15 ||
					(v < 22 || voice < 22) && distance == 16)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Each voice takes the letter of the first original voice whose letter has the same
		/// Data.LetterMidiValue; voices with no match keep their own letter.
		/// </summary>
		private static void FixSpelling(in Voicing original, in List<Voice> lead)
		{
			for (var i = 0; i < lead.Count; i++)
			{
				var    voice        = lead[i];
				Letter newLetter    = lead[i].Letter;
				for (var j = 0; j < original.Count; j++)
				{
					Letter originalLetter = original[j].Letter;
					if (Data.LetterMidiValue[originalLetter] != Data.LetterMidiValue[voice.Letter])
						continue;

					newLetter = originalLetter;
					break;
				}
				lead[i].ChangeSpelling(newLetter);
			}
		}

		private static T Last<T>(List<T> list)
		{
			return list[^1];
		}

		private static List<int> MidiWithoutBass(in Voicing voicingFrom)
		{
			var l = new List<int>(voicingFrom.Count);
			for (var i = 0; i < voicingFrom.Count; i++)
			{
				Voice voice = voicingFrom[i];
				if (!voice.Bass)
					l.Add(voice.Midi);
			}

			return l;
		}

		/// <summary>
		/// Rolls the upper voices up one chord tone at a time until bass plus lead passes
		/// IsValidForLIL, and appliedLil reports whether any roll happened. If one did,
		/// reverseAllowed is set and the mode is similar motion, the lead is rolled up at least
		/// once more and then until it passes again.
		/// </summary>
		private static List<int> HandleLIL(bool reverseAllowed, VoiceLeadMode mode, in List<int> bass, in List<int> lead, out bool appliedLil)
		{
			appliedLil = false;
			List<int> newLead = new List<int>(lead);
			List<int> l = bass.Concat(newLead).ToList();
			while (!IsValidForLIL(in l))
			{
				appliedLil = true;
				newLead    = RollUp(in newLead);
				l          = bass.Concat(newLead).ToList();
			}

			if (appliedLil && reverseAllowed)
			{
				if (mode is VoiceLeadMode.SimilarDown or VoiceLeadMode.SimilarUp)
				{
					do
					{
						newLead = RollUp(in newLead);
						 l          = bass.Concat(newLead).ToList();
					} while (!IsValidForLIL(in l));
				}
			}

			return newLead;
		}

		/// <summary>
		/// Acts only when the mode roll left the voices out of range. Without reverse it falls back
		/// to the unrolled lead; with reverse it rolls the unrolled lead against the mode's
		/// direction and returns true. BestChoice keeps the unrolled lead but is still reported as
		/// reversed.
		/// </summary>
		private static bool ReverseIfNeeded(in VoiceLeadRange range, bool reverse, in List<int> lead, VoiceLeadMode mode, ref List<int> rolledLead)
		{
			var reversed = false;

			if (!VoicingInRange(in rolledLead, in range))
			{
				if (!reverse)
				{
					rolledLead = lead;
				}
				else
				{
					reversed = true;

					rolledLead = mode switch
					{
						VoiceLeadMode.BestChoice => lead,
						VoiceLeadMode.SimilarUp => RollDown(in lead),
						VoiceLeadMode.SimilarDown => RollUp(in lead),
						VoiceLeadMode.ObliqueUp => RollDown(in lead),
						VoiceLeadMode.ObliqueDown => RollUp(in lead),
						_ => throw new ArgumentOutOfRangeException()
					};
				}
			}

			return reversed;
		}

		/// <summary>
		/// Moves each voice to the next (dir 1) or previous (dir -1) of the chord's own pitch
		/// classes, ordered 0 to 11, and shifts the octave by dir when the index wraps. For C E G
		/// (0, 4, 7) rolled up, the E becomes G in the octave computed for the E, while the G wraps
		/// to C with one octave added. The result is not re-sorted.
		/// </summary>
		private static List<int> RollDirection(in List<int> voices, int dir)
		{
			var  roll        = new List<int>(voices);
			var  rootLetters = VoicingByLetterOrder(in voices, true);
			var  i           = 0;
			while (i < roll.Count)
			{
				var letterIdx    = rootLetters.FindIndex(io => io.Item2 == roll[i] % 12);
				var newLetterIdx = MathE.Wrap(letterIdx + dir, 0, rootLetters.Count - 1);
				var voiceOctaves = Voice.ClampMidiOctave(roll[i]) + 1;
				var extraOctave  = newLetterIdx != letterIdx + dir ? dir : 0; 
				var voiceOct     = (voiceOctaves + extraOctave) * 12;
				roll[i] = rootLetters[newLetterIdx].Item2 + voiceOct;
				i++;
			}

			return roll;
		}

		private static List<int> RollDown(in List<int> voices)
		{
			return RollDirection(in voices, -1);
		}

		/// <summary>
		/// Rolls the lead up while its low note is below the lower bound or its high note is below
		/// the upper bound, and down otherwise. It stops once the lead lies inside the range or
		/// spans all of it. iter counts changes of direction, with the first upward roll counting
		/// as one, and after four the lead is accepted as it is.
		/// </summary>
		private static List<int> RollIntoRange(in List<int> lead, in VoiceLeadRange range)
		{
			var  newLead = lead;
			var  inRange = false;
			int  upper   = range.Upper.Midi;
			int  lower   = range.Lower.Midi;
			var  iter    = 0;
			bool goUp    = false;
			do
			{
				int low = newLead[0];
				int high = newLead[lead.Count - 1];
				if (iter > 3 || (low <= lower && high >= upper) || (low >= lower && high <= upper))
				{
					inRange = true;
				}
				else if (low < lower || high < upper)
				{
					newLead = RollUp(in newLead);
					if (!goUp)
					{
						iter++;
					}
					goUp = true;
				}
				else if (low > lower || high > upper)
				{
					newLead = RollDown(in newLead);
					if (goUp)
					{
						iter++;
					}
					goUp = false;
				}
			} while (!inRange);

			return newLead;
		}

		private static List<int> RollUp(in List<int> voices)
		{
			return RollDirection(in voices, 1);
		}

		/// <summary>
		/// Rolls once when the lowest or highest target voice fails to move in the mode's direction
		/// relative to the matching source voice. Similar modes require a strict move, while
		/// oblique modes accept staying level; BestChoice leaves the lead unchanged.
		/// </summary>
		private static List<int> RollVoicesIfNeeded(in List<int> lead, VoiceLeadMode mode, int fromLow, int fromHigh)
		{
			var l = lead;
			switch (mode)
			{
				case VoiceLeadMode.SimilarUp:
					if (lead[0] <= fromLow || Last(lead) <= fromHigh)
						l = RollUp(in lead);
					break;
				case VoiceLeadMode.ObliqueUp:
					if (lead[0] < fromLow || Last(lead) < fromHigh)
						l = RollUp(in lead);
					break;
				case VoiceLeadMode.SimilarDown:
					if (lead[0] >= fromLow || Last(lead) >= fromHigh)
						l = RollDown(in lead);
					break;
				case VoiceLeadMode.ObliqueDown:
					if (lead[0] > fromLow || Last(lead) > fromHigh)
						l = RollDown(in lead);
					break;
			}

			return l;
		}

		private static List<Voice> ToVoices(in List<int> lead)
		{
			var l = new List<Voice>();
			for (var i = 0; i < lead.Count; i++)
			{
				l.Add(Voice.FromMidi(lead[i], false));
			}

			return l;
		}

		/// <summary>
		/// With excludeDuplicateLetters only the first note of each pitch class is kept; otherwise
		/// only exact duplicates are dropped. The (MIDI, pitch class) pairs come back sorted by
		/// pitch class.
		/// </summary>
		private static List<(int, int)> VoicingByLetterOrder(in List<int> voicing, bool excludeDuplicateLetters)
		{
			var midiValues = new List<int>(voicing.Count);

			for (var i = 0; i < voicing.Count; i++)
			{
				var v = voicing[i];
				// filter duplicate letters
				if (excludeDuplicateLetters)
				{
					var index = -1;
					for (var j = 0; j < midiValues.Count; j++)
					{
						if (midiValues[j] % 12 == v % 12)
						{
							index = j;
							break;
						}
					}
					if (index == -1)
						midiValues.Add(v);
				}
				else
				{
					if (!midiValues.Contains(v))
					{
						midiValues.Add(v);
					}
				}
			}

			var options = new List<(int, int)>(midiValues.Count);

			for (var i = 0; i < midiValues.Count; i++)
			{
				int m = midiValues[i];
				options.Add((m, m % 12));
			}

			options.Sort((x, y) => x.Item2 - y.Item2);
			return options;
		}

		private static bool VoicingInRange(in List<int> voicing, in VoiceLeadRange range)
		{
			// Treats the first and last entries as lowest and highest; both bounds are inclusive.
			return voicing[0] >= range.Lower.Midi && Last(voicing) <= range.Upper.Midi;
		}

		/// <summary>
		/// Fails if any note clashes under LILFilter with any other note in the list, bass
		/// included.
		/// </summary>
		private static bool IsValidForLIL(in List<int> voicingWithBass)
		{
			for (var i = 0; i < voicingWithBass.Count; i++)
			{
				if (!LILFilter(voicingWithBass[i], in voicingWithBass))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Pairs a source note with a candidate target note and stores the absolute semitone
		/// distance between them.
		/// </summary>
		private readonly struct VoiceDistance
		{
			public int  From     { get; }
			public int  To       { get; }
			public int  Distance { get; }

			public VoiceDistance(int from, int to)
			{
				From     = from;
				To       = to;
				Distance = Math.Abs(from - to);
			}
		}
	}
}
