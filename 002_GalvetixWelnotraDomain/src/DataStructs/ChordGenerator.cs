/*
 * Builds a chord catalogue from every combination of sizes 1 to 12 drawn from the thirteen scale
 * indices 0 to 12. Combinations whose Display text repeats an earlier one are dropped, and each
 * remaining one is labelled with a ChordType and sorted by type, then by note count. FindChordType
 * is the shared classifier. GenerateAll uses it to label chords, and SevenNoteScaleFilter uses it
 * to pass any recognised shape before applying interval-offset rules to the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.FunctionalExtensions;
using Galvetix.Welnotra.Utils.Permutations;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class ChordGenerator
    {
        /// <summary>
        /// The result is deferred, so nothing is generated until it is enumerated, and each
        /// enumeration repeats the whole generation.
        /// </summary>
        public static IEnumerable<Chord> GenerateAll()
        {
           var notes = new[]{0,1,2,3,4,5,6,7,8,9,10,11,12}.Select(i => (ScaleIndex)(Convert.ToByte(i))).ToArray();
                
           return Combinations.CombinationsRosettaWoRecursion(notes, 1)
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 2))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 3))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 4))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 5))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 6))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 7))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 8))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 9))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 10))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 11))
               .Concat(Combinations.CombinationsRosettaWoRecursion(notes, 12))
               .DistinctBy(x => x.Display())
               .Select(x => new Chord(FindChordType(x),x))
               .OrderBy(x => x.Type)
               .ThenBy(x => x.Value.Length);
        }
        
        /// <summary>
        /// Any single index and any known chord shape pass. Other shapes are turned into interval
        /// offsets and rejected if they hold 8, 10, 12, 14 or 15, or both members of a pair seven
        /// apart (2/9, 4/11, 6/13).
        /// </summary>
        public static bool SevenNoteScaleFilter(ScaleIndex[] indexes){
            if(indexes.Length == 1){
                return true;
            }
            var type = ChordGenerator.FindChordType(indexes);
            if(type != ChordType.Custom){
                return true;
            }
            // Each ScaleIndex selects an ionian scale entry, which is invoked with true, and its
            // Interval is looked up in Data.IntervalOffsets.
            var offsets = indexes.Select(i => Data.IntervalOffsets[Data.Scales[Scale.ionian][(int)(uint)i](true).Interval]).ToArray();
            if(offsets.Contains(8) || offsets.Contains(10) || offsets.Contains(12) || offsets.Contains(14) || offsets.Contains(15)){
                return false;
            }
            if(offsets.Contains(2) && offsets.Contains(9)){
                return false;
            }
            if(offsets.Contains(4) && offsets.Contains(11)){
                return false;
            }
            if(offsets.Contains(6) && offsets.Contains(13)){
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Matches only an exact ordered sequence in Data.KnownChords, because SequenceEqual
        /// compares position by position, so the same indices in another order fall back to Custom.
        /// </summary>
        public static ChordType FindChordType(ScaleIndex[] scaleIndices)
        {
            return Data.KeyOf(Data.KnownChords, s => Enumerable.SequenceEqual(s, scaleIndices))
                       .Return(result => result.IsSuccess ? result.Value : ChordType.Custom);
        }
    }
}
