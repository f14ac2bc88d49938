using System;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Values.Song
{
    /// <summary>
    /// An interval offered to the song tool: its size in semitones, its name and the MIDI note it
    /// gives.
    /// </summary>
    public class IntervalData : IEquatable<IntervalData>
    {
        [JsonProperty("semitones")] public int Semitones { get; }
        [JsonProperty("name")] public string Name { get; }
        [JsonProperty("midi")] public int Midi { get; }

        [JsonConstructor]
        public IntervalData(int semitones, string name, int midi)
        {
            Semitones = semitones;
            Name = name;
            Midi = midi;
        }

        public bool Equals(IntervalData other) =>
            other != null && Semitones == other.Semitones && Name == other.Name && Midi == other.Midi;

        public override bool Equals(object obj) => obj is IntervalData other && Equals(other);
        public override int GetHashCode() => Midi;
    }
}
