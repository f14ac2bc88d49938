/*
 * Stores a grid of on/off cells, one row per voice and one column per MIDI channel, flattened into
 * a single bool array of Voices * Channels cells. The indexer maps a voice and a channel to a
 * cell. Serialization writes and reads every cell in that flat order with no length prefix.
 * Reading therefore depends on Voices and Channels being the same as when the data was written.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// Which of the 16 MIDI channels each voice is sent on, voices lowest first.
    /// </summary>
    public class VoiceChannelMatrix : IEquatable<VoiceChannelMatrix>, ISerializable
    {
        public const int Voices = VoiceCount.Max, Channels = 16;

        private readonly bool[] _cells;

        public bool this[int voice, int channel]
        {
            // The layout is row-major: cell = voice * 16 + channel, so voice 2, channel 3 is cell
            // 35. Channels count from 0, so index 0 is MIDI channel 1, as Default shows.
            get => _cells[voice * Channels + channel];
            set => _cells[voice * Channels + channel] = value;
        }

        public int Version => 1;

        private VoiceChannelMatrix(bool[] cells)
        {
            _cells = cells;
        }

        public VoiceChannelMatrix(VoiceChannelMatrix other) : this(other._cells.ToArray()) { }

        /// <summary>
        /// Every voice on channel 1.
        /// </summary>
        public static VoiceChannelMatrix Default() =>
            new VoiceChannelMatrix(Enumerable.Range(0, Voices * Channels).Select(i => i % Channels == 0).ToArray());

        public void FillAll(bool value)
        {
            for (var i = 0; i < _cells.Length; i++) _cells[i] = value;
        }

        public bool Equals(VoiceChannelMatrix other) => other != null && _cells.SequenceEqual(other._cells);
        public override bool Equals(object obj) => obj is VoiceChannelMatrix other && Equals(other);
        public override int GetHashCode() => _cells.Count(c => c);

        public void Serialize(IStreamWriter writer)
        {
            foreach (var cell in _cells) writer.Write(cell);
        }

        public static VoiceChannelMatrix Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new VoiceChannelMatrix(Enumerable.Range(0, Voices * Channels).Select(_ => reader.ReadBool()).ToArray());
            throw new UnsupportedVersionException();
        }
    }
}
