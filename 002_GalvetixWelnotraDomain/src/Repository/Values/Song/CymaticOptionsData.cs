/*
 * Holds one slot's options as a read-only record filled by the JSON constructor, with each JSON
 * name set by the property's attribute. Nothing here checks or computes values; it only carries
 * them and compares them. Equality checks every field, and checks the three lists element by
 * element in order. Two options with the same items in a different order therefore differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Values.Song
{
    /// <summary>
    /// What the song tool may offer for one slot: its colour and prefix, the voice count, and the
    /// scale, chord and voicing notes to choose from.
    /// </summary>
    public class CymaticOptionsData : IEquatable<CymaticOptionsData>
    {
        [JsonProperty("version")] public int Version { get; }
        [JsonProperty("id")] public string Id { get; }
        [JsonProperty("cymaticId")] public string CymaticId { get; }
        [JsonProperty("duration")] public double Duration { get; }
        [JsonProperty("color")] public string Color { get; }
        [JsonProperty("prefix")] public string Prefix { get; }
        [JsonProperty("voiceCount")] public int VoiceCount { get; }
        [JsonProperty("blank")] public bool Blank { get; }
        [JsonProperty("scaleOptions")] public List<IntervalData> ScaleOptions { get; }
        [JsonProperty("chordOptions")] public List<IntervalData> ChordOptions { get; }
        [JsonProperty("voicingOptions")] public List<int> VoicingOptions { get; }

        [JsonConstructor]
        public CymaticOptionsData(int version, string id, string cymaticId, double duration, string color, string prefix,
            int voiceCount, bool blank, List<IntervalData> scaleOptions, List<IntervalData> chordOptions, List<int> voicingOptions)
        {
            Version = version;
            Id = id;
            CymaticId = cymaticId;
            Duration = duration;
            Color = color;
            Prefix = prefix;
            VoiceCount = voiceCount;
            Blank = blank;
            ScaleOptions = scaleOptions;
            ChordOptions = chordOptions;
            VoicingOptions = voicingOptions;
        }

        /// <summary>
        /// Duration uses double.Equals, which, unlike ==, counts NaN as equal to NaN. SequenceEqual
        /// throws ArgumentNullException if either list is null.
        /// </summary>
        public bool Equals(CymaticOptionsData other) =>
            other != null && Version == other.Version && Id == other.Id && CymaticId == other.CymaticId &&
            Duration.Equals(other.Duration) && Color == other.Color && Prefix == other.Prefix &&
            VoiceCount == other.VoiceCount && Blank == other.Blank && ScaleOptions.SequenceEqual(other.ScaleOptions) &&
            ChordOptions.SequenceEqual(other.ChordOptions) && VoicingOptions.SequenceEqual(other.VoicingOptions);

        public override bool Equals(object obj) => obj is CymaticOptionsData other && Equals(other);
        /// <summary>
        /// Hashes the id alone, with a null id treated as empty so that hashing does not throw.
        /// Equal objects share an id and therefore share a hash.
        /// </summary>
        public override int GetHashCode() => (Id ?? string.Empty).GetHashCode();
    }
}
