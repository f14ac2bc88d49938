using System;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// Octave offsets: one for the bass voices and one for each upper voice, lowest first.
    /// </summary>
    public class Spacing : IEquatable<Spacing>, ISerializable
    {
        private readonly int[] _voices;

        public int Bass { get; set; }
        public int this[int voice] => _voices[voice];
        public int Version => 1;

        public Spacing(int bass, int[] voices)
        {
            Bass = bass;
            _voices = voices;
        }

        public Spacing(Spacing other) : this(other.Bass, other._voices.ToArray()) { }

        /// <summary>
        /// No offsets, for as many upper voices as a voicing can have.
        /// </summary>
        public static Spacing Default() => new Spacing(0, new int[VoiceCount.Max]);

        public void Update(int voice, int offset) => _voices[voice] = offset;

        public bool Equals(Spacing other) => other != null && Bass == other.Bass && _voices.SequenceEqual(other._voices);
        public override bool Equals(object obj) => obj is Spacing other && Equals(other);
        public override int GetHashCode() => Bass;

        /// <summary>
        /// The bass offset, then the voice offsets up to the last non-zero one, e.g. "0 | 0 1 0 1".
        /// </summary>
        public override string ToString()
        {
            var used = _voices.Length;
            while (used > 1 && _voices[used - 1] == 0) used--;
            return $"{Bass} | {string.Join(" ", _voices.Take(used))}";
        }

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Bass);
            writer.Write(_voices);
        }

        public static Spacing Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new Spacing(reader.ReadInt(), reader.ReadIntArray());
            throw new UnsupportedVersionException();
        }
    }
}
