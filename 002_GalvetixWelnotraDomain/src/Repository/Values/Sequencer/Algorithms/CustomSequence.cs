/*
 * Arpeggiator pattern built from an editable list of indexes into the held notes, where two
 * special index values stand for the bass note and a rest. GenerateSequence maps each index to a
 * MIDI value. Add, Move, RemoveAt, SetAt and ShuffleIndexes change the list in place, so every
 * holder of this instance sees the change. Only the copy constructor makes an independent list.
 * Serialize writes just the index array, which Deserialize reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
    public sealed class CustomSequence : IArpeggiatorAlgorithm, IEquatable<CustomSequence>, ISerializable
    {
        /// <summary>
        /// Value exposes this same list read-only, so edits made through the mutating methods show
        /// through it.
        /// </summary>
        private List<int> Indexes { get; }
        
        public IReadOnlyList<int> Value => Indexes;

        public int Version => 1;

        /// <summary>
        /// Takes the given list without copying it. Default and Deserialize pass freshly built
        /// lists.
        /// </summary>
        private CustomSequence(List<int> indexes) => Indexes = indexes;
        public CustomSequence(CustomSequence other) : this(other.Indexes.ToList())
        { }

        public IEnumerable<int> GenerateSequence(IReadOnlyList<int> midi, bool includeBass)
        {
            // The input is copied into a snapshot for the deferred query. Indexes itself is read
            // only when the result is enumerated, so edits made before enumeration change the
            // output.
            var copy = midi.ToList();
            if (copy.Count == 0) return copy;

            // Indexes at or beyond the note count are dropped before mapping. With notes
            // [60,64,67] and indexes [0,1,2,3] and no bass, 3 is dropped and the result is
            // 60,64,67. With bass included, 0 becomes copy[1]=64, 1 becomes copy[2]=67, and 2 is
            // clamped to copy[2]=67.
            return Indexes
                .Where(i => i < copy.Count)
                .Where(i => includeBass || i != (int) IndexSpecialCase.Bass)
                .Select(i =>
                {
                    switch (i)
                    {
                        case (int) IndexSpecialCase.Bass when copy.Count > 0:
                            return copy[0];
                        case (int) IndexSpecialCase.Rest:
                            // A rest is emitted as int.MinValue so it keeps its step in the
                            // output.
                            return int.MinValue;
                        default:
                            // Including bass shifts ordinary indexes up by one, past copy[0].
                            // Math.Min clamps the shifted index to the last note.
                            return copy.Count > 0
                                ? copy[Math.Min(copy.Count - 1, includeBass ? i + 1 : i)]
                                : int.MinValue;
                    }
                });
        }

        public bool Equals(CustomSequence other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            
            return Indexes.SequenceEqual(other.Indexes);
        }
        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Indexes.ToArray());
        }
        
        /// <summary>
        /// Appends one index, 0 unless given.
        /// </summary>
        public void Add(int value = 0) => Indexes.Add(value);
        /// <summary>
        /// Plays notes 0 through 11 in ascending order.
        /// </summary>
        public static CustomSequence Default() => new CustomSequence(Enumerable.Range(0, 12).ToList());
        public static CustomSequence Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new CustomSequence(reader.ReadIntArray().ToList());
            throw new UnsupportedVersionException();
        }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((CustomSequence) obj);
        }
        /// <summary>
        /// Uses only the count. Equal sequences always have equal counts, so this agrees with
        /// Equals, but the hash changes whenever the list grows or shrinks.
        /// </summary>
        public override int GetHashCode() => Indexes.Count;
        
        /// <summary>
        /// b refers to the list after removal. For example, [x,y,z] with Move(0,2) becomes [y,z,x].
        /// </summary>
        public void Move(int a, int b)
        {
            var aValue = Indexes[a];
            Indexes.RemoveAt(a);
            Indexes.Insert(b, aValue);
        }
        public void RemoveAt(int i) => Indexes.RemoveAt(i);
        public void SetAt(int i, int value) => Indexes[i] = value;
        public void ShuffleIndexes() => Indexes.Shuffle();
    }
}
