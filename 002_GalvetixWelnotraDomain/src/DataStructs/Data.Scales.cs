/*
 * Music-theory helpers for the shared static Data class. They cover dictionary lookups that return
 * Result instead of throwing, shifting letters by degrees or intervals while counting octaves
 * crossed, matching a voicing's MIDI notes to chord-quality intervals, and a per-scale table of
 * intervals with avoid flags. Letter shifts first map a letter to its common equivalent, then step
 * through Letters, wrapping around and counting how many times 12 is passed. Each scale-table
 * entry is a function that takes the avoid flag, so the flag is applied only when
 * GetAvoidIntervals picks entries by chord position. The code reads the static tables Intervals,
 * Letters, CommonEquivalentLetters, CommonPitches, DegreeValue, Scales and ScaleGroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.FunctionalExtensions;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static partial class Data
    {
        /// <summary>
        /// Families of scales, used as keys when ScaleGroupContaining searches ScaleGroups; Other
        /// is the catch-all member.
        /// </summary>
        public enum ScaleGroup
        {
           ModesOfMajor,
           ModesOfHarmonicMinor,
           ModesOfMelodicMinor,
           ModesOfHarmonicMajor,
           Symmetrical,
           Other
        }

        /// <summary>
        /// Pairs a degree with a scale, as the elements searched by ScaleGroupContaining; the
        /// public mutable fields and Serializable attribute let serializers read and write it
        /// directly.
        /// </summary>
        [Serializable]
        public struct ScaleGroupItem
        {
           public Degree degree;
           public Scale scale;

           public ScaleGroupItem(Degree degree, Scale scale)
           {
              this.degree = degree;
              this.scale = scale;
           }
        }

        /// <summary>
        /// Gives the position of the first key matching the predicate in the Keys enumeration
        /// order. The index only lines up with another sequence that is enumerated the same way,
        /// such as Values of the same unmodified dictionary.
        /// </summary>
        public static Result<int> FindKeyIndex<TK, TV>(this IReadOnlyDictionary<TK, TV> dict, Predicate<TK> predicate)
        {
           // ToList copies the keys so List.FindIndex can be used; it returns -1 when nothing
           // matches, and that case becomes a failed Result.
           var index = dict.Keys.ToList().FindIndex(predicate);

           return index != -1
                 ? Result.Ok(index)
                 : Result.Fail<int>("No matching key for predicate");
        }

        /// <summary>
        /// Same as FindKeyIndex, but tests values; the returned index is a position in Values
        /// enumeration order, not a key.
        /// </summary>
        public static Result<int> FindValueIndex<TK, TV>(this IReadOnlyDictionary<TK, TV> dict, Predicate<TV> predicate)
        {
           var index = dict.Values.ToList().FindIndex(predicate);

           return index != -1
                 ? Result.Ok(index)
                 : Result.Fail<int>("No matching value for predicate");
        }

        /// <summary>
        /// Non-throwing lookup: a missing key gives a failed Result whose message includes the
        /// key's ToString text, instead of a KeyNotFoundException.
        /// </summary>
        public static Result<TV> GetValue<TK, TV>(this IReadOnlyDictionary<TK, TV> dict, TK key)
        {
           return dict.ContainsKey(key)
                 ? Result.Ok(dict[key])
                 : Result.Fail<TV>($"dict does not contain {key}");
        }

        /// <summary>
        /// Reverse lookup: returns the first key whose value satisfies the predicate, in Keys
        /// enumeration order. If several values match, only the first key found is returned.
        /// </summary>
        public static Result<TK> KeyOf<TK, TV>(this IReadOnlyDictionary<TK, TV> dict, Predicate<TV> predicate)
        {
           try
           {
              // First throws when nothing matches. The bare catch turns that, and any exception
              // raised inside the predicate, into the failure result.
              var key = dict.Keys.First(k => predicate(dict[k]));

              return Result.Ok(key);
           }
           catch
           {
              return Result.Fail<TK>("No matching key for predicate.");
           }
        }

        /// <summary>
        /// Picks the Interval whose semitone value equals to. When several intervals share that
        /// value, the direction from from decides between the first two matches.
        /// </summary>
        public static Interval Shift(this Interval from, int to)
        {
           // The semitone value of the starting interval; it is used only to choose between
           // matches with equal values.
           var fromValue = Data.Intervals[from];

           // Every interval whose value equals the target, in Intervals enumeration order.
           var matches = Intervals.Where(kv => kv.Value == to).ToArray();

           // With exactly one match it is returned. Otherwise the second match is taken when
           // moving up or staying level (fromValue <= to), and the first when moving down.
           // Example: from valued 4 and to = 6 with two intervals valued 6 gives the second one.
           // The target must be a value at least one interval maps to, because an empty matches
           // array cannot be indexed.
           return matches.Length != 1
                 ? matches[fromValue <= to ? 1 : 0].Key
                 : matches[0].Key;
        }

        /// <summary>
        /// Position of the letter's common equivalent in Letters, so enharmonic spellings share one
        /// index; List IndexOf gives -1 if the equivalent is not in Letters.
        /// </summary>
        public static int IndexOfCommonEquivalent(this Letter letter)
        {
           var equivalent = CommonEquivalentLetters[letter];

           return Letters.IndexOf(equivalent);
        }

        /// <summary>
        /// Shifts by the step count DegreeValue gives for the degree; the result wraps around
        /// Letters and records octaves crossed.
        /// </summary>
        public static ShiftedLetter ShiftByDegree(this Letter letter, Degree degree)
           => ShiftByIndex(letter, DegreeValue[degree]);

        /// <summary>
        /// Shifts by the interval's semitone value from Intervals, so intervals above an octave
        /// report OctavesCrossed of 1 or more.
        /// </summary>
        public static ShiftedLetter ShiftByInterval(this Letter letter, Interval interval)
           => ShiftByIndex(letter, Intervals[interval]);

        /// <summary>
        /// Shifts an already shifted letter again, keeping a running octave count. Example: a
        /// letter that has crossed 1 octave, shifted by an interval that crosses 1 more, gives
        /// OctavesCrossed 2.
        /// </summary>
        public static ShiftedLetter ShiftByInterval(this ShiftedLetter shifted, Interval interval)
        {
           var shiftedByInterval = ShiftByInterval(shifted.Letter, interval);

           // The inner shift starts from the bare letter and counts only its own crossings, so the
           // earlier count must be added here.
           var octavesCrossed = shifted.OctavesCrossed + shiftedByInterval.OctavesCrossed;

           return new ShiftedLetter(shiftedByInterval.Letter, octavesCrossed);
        }

        /// <summary>
        /// Direct table lookup; the indexer throws for a letter with no entry.
        /// </summary>
        public static Letter ToCommonEquivalent(this Letter letter)
            => CommonEquivalentLetters[letter];

        /// <summary>
        /// Maps through CommonPitches, a separate table from CommonEquivalentLetters; the two
        /// lookups can give different letters.
        /// </summary>
        public static Letter ToCommonPitch(this Letter letter)
            => CommonPitches[letter];

        /// <summary>
        /// Core of every shift: index arithmetic on Letters starting from the common-equivalent
        /// position.
        /// </summary>
        static ShiftedLetter ShiftByIndex(this Letter letter, int amount)
        {
           // The start position plus the step amount, which can go past the end of Letters; the
           // modulo on the next line brings it back into range.
           var index = IndexOfCommonEquivalent(letter) + amount;

           // Wraps into Letters. Example: start 10 plus amount 4 gives index 14, which selects
           // Letters[2] when Letters has 12 entries. The index must be non-negative for this
           // lookup.
           var newLetter = Letters[index % Letters.Count];

           // Octaves are counted per 12 steps of the unwrapped index: index 14 gives floor(14 /
           // 12) = 1, and index 11 gives 0.
           var octavesCrossed = (int)Math.Floor(index / 12d);

           return new ShiftedLetter(newLetter, octavesCrossed);
        }

        /// <summary>
        /// This maps each chord quality to its display suffix. The static constructor fills it.
        /// </summary>
        public static IReadOnlyDictionary<QualityType, string> KnownQualityNames { get; }

        /// <summary>
        /// Maps each note of the voicing to the quality interval with the same pitch class relative
        /// to offset. Notes that match no interval fall back to the quality's first interval, so
        /// the result always has one entry per voicing note.
        /// </summary>
        public static List<Interval> ResolveChordTones(this Voicing voicing, Quality quality, int offset)
        {
           // Semitone values of the quality's intervals, in the same order as quality.Value, so a
           // FindIndex position here indexes quality.Value directly.
           var resolvedValues = quality.Value.Select(i => Intervals[i]).ToList();

           return voicing.Select(v =>
           {
              // Pitch class of the note relative to offset. Example: Midi 67 with offset 60 gives
              // 7. A note below offset gives a negative remainder, which matches no interval and
              // takes the fallback.
              var raw = (v.Midi - offset) % 12;

              // Compares pitch classes, so an interval valued 19 also matches raw 7; the first
              // matching interval in quality order wins.
              var index = resolvedValues.FindIndex(x => x % 12 == raw);

              // A miss (-1) falls back to quality.Value[0], so quality must contain at least one
              // interval.
              return quality.Value[index > -1 ? index : 0];
           }).ToList();
        }

        /// <summary>
        /// Builds a fresh table from each scale to its intervals, listed in ascending order across
        /// two octaves. Each entry is made by V, which never marks an avoid, or by Avoid, which
        /// marks one only when the caller passes true. Add throws on a duplicate key, so each scale
        /// can appear only once.
        /// </summary>
        static Dictionary<Scale, Func<bool, AvoidInterval>[]> LoadScaleData()
        {
           var scales = new Dictionary<Scale, Func<bool, AvoidInterval>[]>();

           // Diatonic scales list 14 entries, root through the 14th. Array positions, not
           // semitones, are what GetAvoidIntervals indexes with chord values, so reordering or
           // inserting entries changes which interval a chord position selects.
           scales.Add(Scale.ionian, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               Avoid(P4),
               V(P5),
               V(M6),
               V(M7),
               V(P8),
               V(M9),
               V(M10),
               Avoid(P11),
               V(P12),
               V(M13),
               V(M14)
           });
           scales.Add(Scale.dorian, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               V(P4),
               V(P5),
               V(M6),
               V(m7),
               V(P8),
               V(M9),
               V(m10),
               V(P11),
               V(P12),
               V(M13),
               V(m14)
           });
           // The Avoid entries repeat in both octaves (m2 with m9, m6 with m13), so a chord
           // position in either octave gets the same treatment.
           scales.Add(Scale.phrygian, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(m2),
               V(m3),
               V(P4),
               V(P5),
               Avoid(m6),
               V(m7),
               V(P8),
               Avoid(m9),
               V(m10),
               V(P11),
               V(P12),
               Avoid(m13),
               V(m14)
           });
           scales.Add(Scale.lydian, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               V(A4),
               V(P5),
               V(M6),
               V(M7),
               V(P8),
               V(M9),
               V(M10),
               V(A11),
               V(P12),
               V(M13),
               V(M14)
           });
           scales.Add(Scale.mixolydian, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               V(P4),
               V(P5),
               V(M6),
               V(m7),
               V(P8),
               V(M9),
               V(M10),
               Avoid(P11),
               V(P12),
               V(M13),
               V(m14)
           });
           scales.Add(Scale.aeolian, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               V(P4),
               V(P5),
               Avoid(m6),
               V(m7),
               V(P8),
               V(M9),
               V(m10),
               V(P11),
               V(P12),
               Avoid(m13),
               V(m14)
           });
           scales.Add(Scale.locrian, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(m2),
               V(m3),
               V(P4),
               V(d5),
               V(m6),
               V(m7),
               V(P8),
               Avoid(m9),
               V(m10),
               V(P11),
               V(d12),
               V(m13),
               V(m14)
           });
           scales.Add(Scale.harmonicminor, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               V(P4),
               V(P5),
               Avoid(m6),
               V(M7),
               V(P8),
               V(M9),
               V(m10),
               V(P11),
               V(P12),
               Avoid(m13),
               V(M14)
           });
           scales.Add(Scale.locriannat6, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(m2),
               V(m3),
               V(P4),
               V(d5),
               Avoid(M6),
               V(m7),
               V(P8),
               Avoid(m9),
               V(m10),
               V(P11),
               V(d12),
               Avoid(M13),
               V(m14)
           });
           scales.Add(Scale.ioniansharp5, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               Avoid(P4),
               V(A5),
               Avoid(M6),
               V(M7),
               V(P8),
               V(M9),
               V(M10),
               Avoid(P11),
               V(A12),
               Avoid(M13),
               V(M14)
           });
           scales.Add(Scale.doriansharp4, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               Avoid(A4),
               V(P5),
               V(M6),
               V(m7),
               V(P8),
               V(M9),
               V(m10),
               Avoid(A11),
               V(P12),
               V(M13),
               V(m14)
           });
           scales.Add(Scale.mixolydianb9b13, new Func<bool, AvoidInterval>[] {
               V(root),
               V(m2),
               V(M3),
               Avoid(P4),
               V(P5),
               V(m6),
               V(m7),
               V(P8),
               V(m9),
               V(M10),
               Avoid(P11),
               V(P12),
               V(m13),
               V(m14)
           });
           scales.Add(Scale.lydiansharp2, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(A2),
               V(M3),
               V(A4),
               V(P5),
               V(M6),
               V(M7),
               V(P8),
               Avoid(A9),
               V(M10),
               V(A11),
               V(P12),
               V(M13),
               V(M14)
           });
           scales.Add(Scale.locriandim7b4, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(m2),
               V(m3),
               Avoid(d4),
               V(d5),
               V(m6),
               V(d7),
               V(P8),
               Avoid(m9),
               V(m10),
               Avoid(d11),
               V(A11),
               V(m13),
               V(d14)
           });
           scales.Add(Scale.melodicminor, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               V(P4),
               V(P5),
               V(M6),
               V(M7),
               V(P8),
               V(M9),
               V(m10),
               V(P11),
               V(P12),
               V(M13),
               V(M14)
           });
           scales.Add(Scale.dorianb2, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(m2),
               V(m3),
               V(P4),
               V(P5),
               V(M6),
               V(m7),
               V(P8),
               Avoid(m9),
               V(m10),
               V(P11),
               V(P12),
               V(M13),
               V(m14)
           });
           scales.Add(Scale.lydiansharp5, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               V(A4),
               V(A5),
               Avoid(M6),
               V(M7),
               V(P8),
               V(M9),
               V(M10),
               V(A11),
               V(A12),
               Avoid(M13),
               V(M14)
           });
           scales.Add(Scale.lydianb7, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               V(A4),
               V(P5),
               V(M6),
               V(m7),
               V(P8),
               V(M9),
               V(M10),
               V(A11),
               V(P12),
               V(M13),
               V(m14)
           });
           scales.Add(Scale.mixolydianb13, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               Avoid(P4),
               V(P5),
               V(m6),
               V(m7),
               V(P8),
               V(M9),
               V(M10),
               Avoid(P11),
               V(P12),
               V(m13),
               V(m14)
           });
           scales.Add(Scale.locriannat9, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               V(P4),
               V(d5),
               V(m6),
               V(m7),
               V(P8),
               V(M9),
               V(m10),
               V(P11),
               V(d12),
               V(m13),
               V(m14)
           });
           scales.Add(Scale.altered, new Func<bool, AvoidInterval>[] {
               V(root),
               V(m2),
               Avoid(m3),
               V(d4),
               V(d5),
               V(m6),
               V(m7),
               V(P8),
               V(m9),
               Avoid(m10),
               V(d11),
               V(d12),
               V(m13),
               V(m14)
           });
           scales.Add(Scale.harmonicmajor, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               Avoid(P4),
               V(P5),
               V(m6),
               V(M7),
               V(P8),
               V(M9),
               V(M10),
               Avoid(P11),
               V(P12),
               V(m13),
               V(M14)
           });
           scales.Add(Scale.dorianb5, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               V(P4),
               V(d5),
               Avoid(M6),
               V(m7),
               V(P8),
               V(M9),
               V(m10),
               V(P11),
               V(d12),
               Avoid(M13),
               V(m14)
           });
           scales.Add(Scale.phyrgianb4, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(m2),
               V(m3),
               Avoid(d4),
               V(P5),
               Avoid(m6),
               V(m7),
               V(P8),
               Avoid(m9),
               V(m10),
               Avoid(d11),
               V(P12),
               Avoid(m13),
               V(m14)
           });
           scales.Add(Scale.lydianb3, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               Avoid(A4),
               V(P5),
               V(M6),
               V(M7),
               V(P8),
               V(M9),
               V(m10),
               Avoid(A11),
               V(P12),
               V(M13),
               V(M14)
           });
           scales.Add(Scale.mixolydianb9, new Func<bool, AvoidInterval>[] {
               V(root),
               V(m2),
               V(M3),
               Avoid(P4),
               V(P5),
               V(M6),
               V(m7),
               V(P8),
               V(m9),
               V(M10),
               Avoid(P11),
               V(P12),
               V(M13),
               V(m14)
           });
           scales.Add(Scale.lydianaugsharp2, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(A2),
               V(M3),
               V(A4),
               V(A5),
               Avoid(M6),
               V(M7),
               V(P8),
               Avoid(A9),
               V(M10),
               V(A11),
               V(A12),
               Avoid(M13),
               V(M14)
           });
           scales.Add(Scale.locrianbb7, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(m2),
               V(m3),
               V(P4),
               V(d5),
               V(m6),
               V(d7),
               V(P8),
               Avoid(m9),
               V(m10),
               V(P11),
               V(d12),
               V(m13),
               V(d14)
           });
           // Eight-note symmetric scales have 16 entries, so their positions do not match the
           // diatonic 14-entry layout.
           scales.Add(Scale.symdim, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               V(P4),
               V(d5),
               V(m6),
               V(d7),
               V(M7),
               V(P8),
               V(M9),
               V(m10),
               V(P11),
               V(d12),
               V(m13),
               V(d14),
               V(M14)
           });
           scales.Add(Scale.symdom, new Func<bool, AvoidInterval>[] {
               V(root),
               V(m2),
               V(m3),
               V(M3),
               V(d5),
               V(P5),
               V(M6),
               V(m7),
               V(P8),
               V(m9),
               V(m10),
               V(M10),
               V(d12),
               V(P12),
               V(M13),
               V(m14)
           });
           // Six-note scales such as this one have only 12 entries; a chord position past the end
           // is clamped to the last entry by GetAvoidIntervals.
           scales.Add(Scale.wholetone, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               V(A4),
               V(A5),
               V(m7),
               V(P8),
               V(M9),
               V(M10),
               V(A11),
               V(A12),
               V(m14)
           });
           scales.Add(Scale.augmented, new Func<bool, AvoidInterval>[] {
               V(root),
               V(m3),
               V(M3),
               V(P5),
               V(A5),
               V(M7),
               V(P8),
               V(m10),
               V(M10),
               V(P12),
               V(A12),
               V(M14)
           });
           scales.Add(Scale.invAugmented, new Func<bool, AvoidInterval>[] {
               V(root),
               V(m2),
               V(M3),
               V(P4),
               V(m6),
               V(M6),
               V(P8),
               V(m9),
               V(M10),
               V(P11),
               V(m13),
               V(M13)
           });
           scales.Add(Scale.lydianb7sharp9, new Func<bool, AvoidInterval>[] {
               V(root),
               Avoid(A2),
               V(M3),
               V(A4),
               V(P5),
               V(M6),
               V(m7),
               V(P8),
               Avoid(A9),
               V(M10),
               V(A11),
               V(P12),
               V(M13),
               V(m14)
           });
           scales.Add(Scale.mixolydiansharp9, new Func<bool, AvoidInterval>[] {
               V(root),
               V(A2),
               V(M3),
               V(P4),
               V(P5),
               V(M6),
               V(m7),
               V(P8),
               V(A9),
               V(M10),
               V(P11),
               V(P12),
               V(M13),
               V(m14)
           });
           scales.Add(Scale.mixolydiansharp9b13, new Func<bool, AvoidInterval>[] {
               V(root),
               V(A2),
               V(M3),
               Avoid(P4),
               V(P5),
               V(m6),
               V(m7),
               V(P8),
               V(A9),
               V(M10),
               Avoid(P11),
               V(P12),
               V(m13),
               V(m14)
           });
           scales.Add(Scale.barryHarrisSixthDim, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(M3),
               V(P4),
               V(P5),
               V(m6),
               V(M6),
               V(M7),
               V(P8),
               V(M9),
               V(M10),
               V(P11),
               V(P12),
               V(m13),
               V(M13),
               V(M14)
           });
           scales.Add(Scale.hungarianMinor, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               V(A4),
               V(P5),
               V(m6),
               V(M7),
               V(P8),
               V(M9),
               V(m10),
               V(A11),
               V(P12),
               V(m13),
               V(M14)
           });
           scales.Add(Scale.messiaenMode3, new Func<bool, AvoidInterval>[] {
               V(root),
               V(M2),
               V(m3),
               V(M3),
               V(d5),
               V(P5),
               V(m6),
               V(m7),
               V(M7),
               V(P8),
               V(M9),
               V(m10),
               V(M10),
               V(d12),
               V(P12),
               V(m13),
               V(m14),
               V(M14)
           });
           // The chromatic table has 24 entries, one per semitone over two octaves, and none of
           // them can be marked as an avoid.
           scales.Add(Scale.chromatic, new Func<bool, AvoidInterval>[] {
               V(root),
               V(m2),
               V(M2),
               V(m3),
               V(M3),
               V(P4),
               V(d5),
               V(P5),
               V(m6),
               V(M6),
               V(m7),
               V(M7),
               V(P8),
               V(m9),
               V(M9),
               V(m10),
               V(M10),
               V(P11),
               V(d12),
               V(P12),
               V(m13),
               V(M13),
               V(m14),
               V(M14)
           });

           // The caller receives the whole table; nothing is cached here.
           return scales;
        }

        /// <summary>
        /// Returns a deferred entry whose avoid state follows the flag supplied at query time.
        /// </summary>
        static Func<bool, AvoidInterval> Avoid(Interval value)
        {
           return avoidEnabled => new AvoidInterval(avoidEnabled, value);
        }

        /// <summary>
        /// Returns a deferred entry that ignores the flag and always reports the interval as not
        /// avoided.
        /// </summary>
        static Func<bool, AvoidInterval> V(Interval value)
        {
           return _ => new AvoidInterval(false, value);
        }

        /// <summary>
        /// Finds the first group in ScaleGroups, in key enumeration order, that has any item with
        /// this scale.
        /// </summary>
        public static ScaleGroup ScaleGroupContaining(Scale scale)
        {
           var match = ScaleGroups.KeyOf(g => g.Any(x => x.scale == scale));

           // Reads Value without checking whether KeyOf succeeded, so what happens for a scale in
           // no group depends on Result's Value for a failure.
           return match.Value;
        }

        /// <summary>
        /// Turns a chord's position values into the scale's entries at those positions, and applies
        /// avoidEnabled to each one.
        /// </summary>
        public static IEnumerable<AvoidInterval> GetAvoidIntervals(this Scale scale, Chord chord, bool avoidEnabled)
        {
           // Each chord value is cast to uint and clamped to the last array index, so a position
           // beyond a short scale's table maps to its last entry. Example: value 15 on a 14-entry
           // scale gives index 13. Distinct drops repeated positions, so each entry appears at
           // most once.
           var indices = chord.Value.Select(v => Math.Min((uint)v, Scales[scale].Length - 1)).Distinct();

           // The entry functions run here, lazily on each enumeration, so the flag is applied only
           // when the caller iterates.
           return indices.Select(v => Scales[scale][v](avoidEnabled));
        }
    }
}
