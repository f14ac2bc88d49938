/*
 * Holds an ordered list of voices, at most one of them marked bass, with a root voice and a
 * rooted-chord flag. Every constructor path ends in Validate, so each instance, including those
 * built by WithoutBass and RemoveAt, has passed the length and ordering rules. Lookups read the
 * stored list directly, while the derived views filter it by the Bass flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.ReadOnly;
using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;
using JetBrains.Annotations;
using Galvetix.Welnotra.FunctionalExtensions;

namespace Galvetix.Welnotra.Domain.Repository.Values.Immutable
{
    public class Voicing
        : IEquatable<Voicing>
            , IReadOnlyCollection<Voice>
            , ISerializable
    {
        /// <summary>
        /// Min bounds the total count, while Max limits only non-bass voices and MaxBass the bass
        /// ones, so a valid voicing holds 1 to 13 voices.
        /// </summary>
        public const int Min = 1;
        public const int Max = 12;
        public const int MaxBass = 1;

        public Voice Root { get; set; }

        public bool RootedChord { get; }

        public ReadOnlyList<Voice> Value { get; }

        public Voice this[int i] => Value[i];

        /// <summary>
        /// Skips a leading bass voice: for bass 40 followed by 60 and 64, this yields 60.
        /// </summary>
        public Voice FirstVoice => Value[0].Bass ? Value[1] : Value[0];

        public Voicing WithoutBass
            => new Voicing(Value.Where(t => !t.Bass).ToList(), Root, RootedChord);

        public IReadOnlyCollection<Voice> Bass => Value.Where(t => t.Bass).ToList();

        public IReadOnlyCollection<int> MidiValues => Value.Select(t => t.Midi).ToList();

        public int Count => Value.Count;

        public int Version => 1;

        [JsonConstructor]
        public Voicing(ReadOnlyList<Voice> value, Voice root, bool rootedChord)
        {
            RootedChord = rootedChord;
            Root = root;
            Value = value;
            Validate();
        }

        public Voicing(IEnumerable<Voice> value, Voice root, bool rootedChord)
            : this(value.ToList(), root, rootedChord)
        {
        }

        /// <summary>
        /// Compares only the non-bass voices, position by position, and the root; bass voices and
        /// RootedChord do not affect equality.
        /// </summary>
        public bool Equals(Voicing other)
            => other != null && WithoutBass.SequenceEqual(other.WithoutBass) && Root.Equals(other.Root);

        [NotNull]
        public IEnumerator<Voice> GetEnumerator() => Value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Stream serialization is not offered here: writing throws InvalidOperationException and
        /// reading throws UnsupportedVersionException for any version.
        /// </summary>
        public void Serialize(IStreamWriter writer) => throw new InvalidOperationException();

        public static Voicing Deserialize(IStreamReader reader, int version)
            => throw new UnsupportedVersionException();

        public Voice Find(Predicate<Voice> predicate) => Value.Find(predicate);

        public List<Voice> FindAll(Predicate<Voice> predicate) => Value.FindAll(predicate);

        public Voice Last() => Value[Value.Count - 1];

        /// <summary>
        /// The result goes back through the constructor, so removing the only voice throws
        /// LengthOutOfRangeException, and an index outside the list removes nothing.
        /// </summary>
        public Voicing RemoveAt(int index) => new Voicing(Value.Where((_, i) => i != index), Root, RootedChord);

        /// <summary>
        /// Every ordering of the voices.
        /// </summary>
        public Voice[][] GeneratePermutations()
            => MoreLinq.Extensions.PermutationsExtension.Permutations(Value).Select(p => p.ToArray()).ToArray();

        public override string ToString() => Value.Display();

        private void Validate()
        {
            var nonBassCount = Value.Count(t => !t.Bass);
            var bassCount = Value.Count - nonBassCount;

            if (Value.Count < Min || nonBassCount > Max || bassCount > MaxBass)
                throw new LengthOutOfRangeException(nonBassCount, bassCount);

            // Reading Value[0] relies on the count check above having ensured at least one voice.
            var acc = Value[0];

            foreach (var value in Value.Skip(1))
            {
                // Each voice must be at least as high as the one just before it unless that one is
                // bass: 60, 64, 67 passes, 60, 55 throws, and bass 48 then 43 passes. The
                // exception's expected list puts bass voices first, then the others, each group
                // sorted.
                if (value.Midi < acc.Midi && !acc.Bass)
                    throw new VoiceOrderException(
                            Value.Where(v => v.Bass).OrderBy(F.Id).Concat(Value.Where(v => !v.Bass).OrderBy(F.Id)).ToList(),
                            Value);
                acc = value;
            }
        }

        public class LengthOutOfRangeException : Exception
        {
            public LengthOutOfRangeException(int notesLen, int bassLen) : base(
                    $"Voicing length must be in range [{Min}, {Max}] with up to {MaxBass} bass notes. " +
                    $"Current value: {notesLen} voices with {bassLen} bass notes")
            {
            }
        }

        public class VoiceOrderException : Exception
        {
            public VoiceOrderException(
                    [NotNull] IEnumerable<Voice> expected,
                    [NotNull] IEnumerable<Voice> actual)
                    : base($"Voicing must be in ascending order. " +
                           $"Expected: {expected.Display()} " +
                           $"Actual: {actual.Display()}")
            {
            }
        }
    }
}
