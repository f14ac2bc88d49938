/*
 * Arpeggiator pattern that plays held notes in a stored permuted index order, optionally cut to or
 * repeated up to Length steps. GenerateSequence keeps only indexes that exist among the notes,
 * takes up to the requested length, then pads by repeating the start of the result. Default builds
 * a random ordering of 0 through 11 with Length 0. ShuffleIndexes reorders the array in place, and
 * Equals and Serialize then see the new order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
    public class Shuffle : IArpeggiatorAlgorithm, IEquatable<Shuffle>, ISerializable
    {
        /// <summary>
        /// The copy constructor copies this array. ShuffleIndexes reorders it in place.
        /// </summary>
        [JsonProperty] private int[] Indexes { get; }

        /// <summary>
        /// 0 means take every note that survives the filter. Otherwise it is the step count, plus
        /// one when bass is included.
        /// </summary>
        [JsonProperty]
        public int Length { get; set; }

        public int Version => 1;

        [JsonConstructor]
        protected Shuffle(int[] indexes, int length)
        {
            Indexes = indexes;
            Length = length;
        }

        public Shuffle(Shuffle other) : this(other.Indexes.ToArray(), other.Length)
        { }

        public IEnumerable<int> GenerateSequence(IReadOnlyList<int> midi, bool includeBass)
        {
            // Empty input is returned as is.
            if (midi.Count == 0) return midi;
            // With notes [60,64,67], indexes starting 2,0,5,1, Length 5 and no bass, the filter
            // keeps 2,0,1, which gives [67,60,64]. Padding then brings it to 5 steps.
            var length = includeBass ? Length + 1 : Length;
            
            var newList = Indexes
                .Where(i => i < midi.Count)
                .Take(Length == 0 ? midi.Count : length)
                .Select(i => midi[i])
                .ToList();
            
            // Each pass appends at most the shortfall, taken from the front. In the example,
            // Take(2) adds 67,60 to give [67,60,64,67,60]. With Length 0 and no bass, length is 0
            // and nothing is padded.
            while (newList.Count < length)
                newList.AddRange(newList.Take(length - newList.Count).ToList());

            return newList;
        }

        public bool Equals(Shuffle other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            
            return Length == other.Length && Indexes.SequenceEqual(other.Indexes);
        }
        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Indexes);
            writer.Write(Length);
        }
        
        public static Shuffle Default()
        {
            var array = new[] {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11};
            array.Shuffle();
            return new Shuffle(array, 0);
        }
        public static Shuffle Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new Shuffle(reader.ReadIntArray(), reader.ReadInt());
            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((Shuffle) obj);
        }

        /// <summary>
        /// Uses only Length, which equal instances always share, so it agrees with Equals.
        /// </summary>
        public override int GetHashCode() => Length;

        public void ShuffleIndexes() => Indexes.Shuffle();
    }
}
