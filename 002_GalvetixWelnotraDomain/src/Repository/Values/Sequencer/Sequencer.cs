/*
 * Holds the settings of a note sequencer (tempo, subdivision, tuplet, swing, timing deviation and
 * playback flags), plus two ordering algorithms owned by each instance. The constructor assigns
 * every value through the property setters, so clamped values stay clamped even when they come
 * from old streams. Algorithm maps Direction either to one of six static algorithm objects shared
 * by all sequencers or to this instance's own Shuffle or CustomSequence. Serialize writes the
 * version 10 layout, and Deserialize reads versions 1 to 10, filling fields missing from older
 * layouts with fixed values. SubdivisionValue and PPQN together turn the settings into pulse
 * counts.
 */
using System;
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.ReadOnly;
using Galvetix.Welnotra.Utils.Serialization;
using UnityEngine;
using SortOrder = Galvetix.Welnotra.Domain.DataStructs.SortOrder;

namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer {
    public class Sequencer : IEquatable<Sequencer>, ISerializable {
        public const int BlankMidi = int.MinValue;
        public const int BassMidi = -2;
        public const int MinBPM = 30;
        public const int MaxBPM = 450;
        /// <summary>
        /// The Swing setter clamps into 20..80; the named presets below all fall inside that range,
        /// with 50 as straight timing.
        /// </summary>
        public const int SwingMin = 20;
        public const int SwingMax = 80;
        public const int SwingTriplet = 67;
        public const int SwingGoldenRatio = 63;
        public const int SwingQuintuplet = 60;
        public const int SwingSeptuplet = 57;
        public const int SwingStraight = 50;

        /// <summary>
        /// Indexed by Subdivisions - 1, so meaningful Subdivisions run from 1 to 11; for example,
        /// the default of 8 picks index 7, which is 0.5.
        /// </summary>
        private static readonly ReadOnlyList<float> _subdivisionValues = new List<float>(new[]
            { 6f, 4f, 3f, 2f, 1.5f, 1f, 0.75f, 0.5f, 0.375f, 0.25f, 0.125f });

        /// <summary>
        /// These instances are static, so every sequencer whose Direction selects one of them gets
        /// the same object from Algorithm.
        /// </summary>
        private static readonly Chaos _chaos = new Chaos();
        private static readonly Ascending _ascending = new Ascending();
        private static readonly AscendingDescending _ascendingDescending = new AscendingDescending();
        private static readonly Descending _descending = new Descending();
        private static readonly DescendingAscending _descendingAscending = new DescendingAscending();
        private static readonly OrderedChaos _orderedChaos = new OrderedChaos();

        private int _bpm;
        private int _sequenceLength;
        private int _swing;
        private int _voiceCount;

        /// <summary>
        /// Properties are assigned through their setters, so BPM and Swing are clamped here;
        /// Shuffle and CustomSequence have no setter, so constructors are the only place they are
        /// assigned.
        /// </summary>
        public Sequencer(bool enabled,
            SortOrder direction,
            int bpm,
            int subdivisions,
            int deviation,
            bool loop,
            bool latch,
            int sustain,
            bool includeBass,
            bool dawSync,
            int ppqn,
            Tuplet tuplet,
            int swing,
            bool continuePlaying,
            Algorithms.Shuffle shuffle,
            CustomSequence customSequence) {
            Enabled = enabled;
            Direction = direction;
            // Out-of-range tempos are clamped: 500 becomes 450 and 10 becomes 30.
            BPM = bpm;
            Subdivisions = subdivisions;
            Deviation = deviation;
            Loop = loop;
            Latch = latch;
            Sustain = sustain;
            IncludeBass = includeBass;
            DAWSync = dawSync;
            PPQN = ppqn;
            Tuplet = tuplet;
            // Clamped to 20..80, so 90 is stored as 80.
            Swing = swing;
            ContinuePlaying = continuePlaying;
            Shuffle = shuffle;
            CustomSequence = customSequence;
        }


        /// <summary>
        ///     Clone
        /// </summary>
        public Sequencer(Sequencer other) : this(other.Enabled, other.Direction, other.BPM, other.Subdivisions,
            other.Deviation, other.Loop, other.Latch, other.Sustain, other.IncludeBass, other.DAWSync, other.PPQN, other.Tuplet,
            other.Swing, other.ContinuePlaying,
            new Algorithms.Shuffle(other.Shuffle), new CustomSequence(other.CustomSequence)) {
        }

        /// <summary>
        /// Looks up the base step length from the table, then scales it for tuplets.
        /// </summary>
        public float SubdivisionValue {
            get {
                var value = _subdivisionValues[Subdivisions - 1];
                if (Tuplet != Tuplet.None) {
                    // The float cast keeps the division fractional; with an integer Tuplet value
                    // of 3, a base of 0.5 becomes 0.5 * 2 / 3 ≈ 0.333, whereas integer 2 / 3 would
                    // give 0.
                    value *= (float) 2 / (int) Tuplet;
                }
                return value;
            }
        }

        /// <summary>
        /// Math.Round absorbs tuplet fractions: 0.5 * 24 gives 12 pulses, and 0.125 * 2 / 5 * 24 =
        /// 1.2 rounds to 1.
        /// </summary>
        public int PulsesPerBeat => (int) Math.Round(SubdivisionValue * PPQN);

        public bool Enabled { get; set; }
        public SortOrder Direction { get; set; }

        public int BPM {
            get => _bpm;
            set => _bpm = MathE.Clamp(value, MinBPM, MaxBPM);
        }

        public int Subdivisions { get; set; }
        public int Deviation { get; set; }
        public bool Loop { get; set; }
        public bool Latch { get; set; }
        public int Sustain { get; set; }
        public bool IncludeBass { get; set; }
        /// <summary>
        /// Assigned only in constructors; ShuffleActiveAlgorithm changes these objects in place
        /// rather than replacing them.
        /// </summary>
        public Algorithms.Shuffle Shuffle { get; }
        public CustomSequence CustomSequence { get; }
        public bool DAWSync { get; set; }
        public int PPQN { get; set; }
        public bool ContinuePlaying { get; set; }
        public Tuplet Tuplet { get; set; }

        public int Swing {
            get => _swing;
            set => _swing = MathE.Clamp(value, SwingMin, SwingMax);
        }

        /// <summary>
        /// Locked reuses the ascending order, and Shuffle and Sequence return this instance's own
        /// objects, so their ordering state is per sequencer; any other enum value throws.
        /// </summary>
        public IArpeggiatorAlgorithm Algorithm => Direction switch
        {
            SortOrder.Ascending => _ascending,
            SortOrder.Descending => _descending,
            SortOrder.Locked => _ascending,
            SortOrder.AscendingDescending => _ascendingDescending,
            SortOrder.DescendingAscending => _descendingAscending,
            SortOrder.Random => _chaos,
            SortOrder.Shuffle => Shuffle,
            SortOrder.Sequence => CustomSequence,
            SortOrder.OrderedChaos => _orderedChaos,
            _ => throw new ArgumentOutOfRangeException()
        };

        /// <summary>
        /// Matches the layout Serialize writes and the case 10 branch of Deserialize, so the field
        /// order and this number must change together.
        /// </summary>
        public int Version => 10;

        /// <summary>
        /// Compares every stored field, including the nested Shuffle and CustomSequence; other must
        /// not be null, because its members are read directly.
        /// </summary>
        public bool Equals(Sequencer other) {
            return Enabled == other.Enabled && 
                   Direction == other.Direction && 
                   BPM == other.BPM && 
                   Subdivisions == other.Subdivisions && 
                   Deviation == other.Deviation && 
                   Loop == other.Loop &&
                   Latch == other.Latch && 
                   Sustain == other.Sustain && 
                   IncludeBass == other.IncludeBass && 
                   DAWSync == other.DAWSync && 
                   PPQN == other.PPQN && 
                   Tuplet == other.Tuplet &&
                   Swing == other.Swing && 
                   ContinuePlaying == other.ContinuePlaying && 
                   Shuffle.Equals(other.Shuffle) && 
                   CustomSequence.Equals(other.CustomSequence);
        }

        /// <summary>
        /// The write order must match exactly the read order of case 10 in Deserialize; no version
        /// number is written here, because Deserialize receives it as a parameter.
        /// </summary>
        public void Serialize(IStreamWriter writer) {
            writer.Write(Enabled);
            writer.Write(Direction);
            writer.Write(BPM);
            writer.Write(Subdivisions);
            writer.Write(Deviation);
            writer.Write(Loop);
            writer.Write(Latch);
            writer.Write(Sustain);
            writer.Write(IncludeBass);
            writer.Write(DAWSync);
            writer.Write(PPQN);
            writer.Write(Tuplet);
            writer.Write(Swing);
            writer.Write(ContinuePlaying);
            writer.WriteSerializable(Shuffle);
            writer.WriteSerializable(CustomSequence);
        }

        /// <summary>
        /// nn is 60 * SubdivisionValue / bpm / PPQN, and Deviation / 1000 is divided by it, with
        /// the cast truncating; for example, bpm 120, value 0.5 and PPQN 24 give nn ≈ 0.0104, so a
        /// Deviation of 5 yields 0 and a Deviation of 50 yields 4.
        /// </summary>
        public int PulsesPerDeviation(int bpm) {
            var nn = 60f * SubdivisionValue / bpm / PPQN;
            return (int) (Deviation / 1000f / nn);
        }

        /// <summary>
        /// Produces 120 BPM, subdivision 8 (a value of 0.5), deviation 5, PPQN 24, no tuplet and
        /// straight swing, with the sequencer disabled.
        /// </summary>
        public static Sequencer Default() {
            return new Sequencer(false,
                SortOrder.AscendingDescending, 120, 8, 5, true, true, 0, false, false, 24, Tuplet.None, SwingStraight, true,
                Algorithms.Shuffle.Default(), Domain.Repository.Values.Sequencer.Algorithms.CustomSequence.Default());
        }

        public static Sequencer Deserialize(IStreamReader reader, int version) {
#pragma warning disable 162
            // C# evaluates arguments left to right, so within each case the reader calls consume
            // the stream in the order that version wrote it.
            switch (version) {
                case 10:
                    return new Sequencer(reader.ReadBool(), reader.ReadEnum<SortOrder>(), reader.ReadInt(),
                        reader.ReadInt(), reader.ReadInt(), reader.ReadBool(), reader.ReadBool(), reader.ReadInt(), reader.ReadBool(),
                        reader.ReadBool(), reader.ReadInt(), reader.ReadEnum<Tuplet>(),
                        reader.ReadInt(), reader.ReadBool(), reader.ReadSerializable<Algorithms.Shuffle>(),
                        reader.ReadSerializable<CustomSequence>());
                case 9:
                    // Version 9 streams carry a swing-enabled flag between tuplet and swing; V9
                    // uses straight swing when it is off.
                    return V9(reader.ReadBool(), reader.ReadEnum<SortOrder>(), reader.ReadInt(),
                        reader.ReadInt(), reader.ReadInt(), reader.ReadBool(), reader.ReadBool(), reader.ReadInt(), reader.ReadBool(),
                        reader.ReadBool(), reader.ReadInt(), reader.ReadEnum<Tuplet>(), reader.ReadBool(),
                        reader.ReadInt(), reader.ReadBool(), reader.ReadSerializable<Algorithms.Shuffle>(),
                        reader.ReadSerializable<CustomSequence>());
                // Version 8 has no swing field, so straight swing is used.
                case 8:
                    return new Sequencer(reader.ReadBool(), reader.ReadEnum<SortOrder>(), reader.ReadInt(),
                        reader.ReadInt(), reader.ReadInt(), reader.ReadBool(), reader.ReadBool(), reader.ReadInt(), reader.ReadBool(),
                        reader.ReadBool(), reader.ReadInt(), reader.ReadEnum<Tuplet>(), SwingStraight,
                        reader.ReadBool(), reader.ReadSerializable<Algorithms.Shuffle>(),
                        reader.ReadSerializable<CustomSequence>());
                // Version 7 also lacks the continue-playing flag, which defaults to true.
                case 7:
                    return new Sequencer(reader.ReadBool(), reader.ReadEnum<SortOrder>(), reader.ReadInt(),
                        reader.ReadInt(), reader.ReadInt(), reader.ReadBool(), reader.ReadBool(), reader.ReadInt(), reader.ReadBool(),
                        reader.ReadBool(), reader.ReadInt(), reader.ReadEnum<Tuplet>(), SwingStraight,
                        true, reader.ReadSerializable<Algorithms.Shuffle>(), reader.ReadSerializable<CustomSequence>());
                // Versions 6 and earlier store notes in an older encoding, which is converted to
                // Subdivisions, and they have no tuplet field.
                case 6:
                    return new Sequencer(reader.ReadBool(), reader.ReadEnum<SortOrder>(), reader.ReadInt(),
                        DeserializeNotesPriorToV7(reader), reader.ReadInt(), reader.ReadBool(), reader.ReadBool(),
                        reader.ReadInt(), reader.ReadBool(), reader.ReadBool(), reader.ReadInt(), Tuplet.None,
                        SwingStraight, true, reader.ReadSerializable<Algorithms.Shuffle>(),
                        reader.ReadSerializable<CustomSequence>());
                // Version 5 has no PPQN field, so 24 is used.
                case 5:
                    return new Sequencer(reader.ReadBool(), reader.ReadEnum<SortOrder>(), reader.ReadInt(),
                        DeserializeNotesPriorToV7(reader), reader.ReadInt(), reader.ReadBool(), reader.ReadBool(),
                        reader.ReadInt(), reader.ReadBool(), reader.ReadBool(), 24, Tuplet.None,
                        SwingStraight, true, reader.ReadSerializable<Algorithms.Shuffle>(),
                        reader.ReadSerializable<CustomSequence>());
                // Versions 2 and 4 share one layout, which lacks the DAW sync flag.
                case 2:
                case 4:
                    return new Sequencer(reader.ReadBool(), reader.ReadEnum<SortOrder>(), reader.ReadInt(),
                        DeserializeNotesPriorToV7(reader), reader.ReadInt(), reader.ReadBool(), reader.ReadBool(),
                        reader.ReadInt(), reader.ReadBool(), false, 24, Tuplet.None, SwingStraight,
                        true, reader.ReadSerializable<Algorithms.Shuffle>(), reader.ReadSerializable<CustomSequence>());
                // Version 3 carries a bool and an int after the bass flag, which must be read so
                // that the following fields line up; V3 does not keep them.
                case 3:
                    return V3(reader.ReadBool(), reader.ReadEnum<SortOrder>(), reader.ReadInt(),
                        DeserializeNotesPriorToV7(reader), reader.ReadInt(), reader.ReadBool(), reader.ReadBool(),
                        reader.ReadInt(), reader.ReadBool(), reader.ReadBool(), reader.ReadInt(),
                        reader.ReadSerializable<Algorithms.Shuffle>(), reader.ReadSerializable<CustomSequence>());
                // Version 1 has neither the bass flag nor DAW sync, so both are false.
                case 1:
                    return new Sequencer(reader.ReadBool(), reader.ReadEnum<SortOrder>(), reader.ReadInt(),
                        DeserializeNotesPriorToV7(reader), reader.ReadInt(), reader.ReadBool(), reader.ReadBool(), reader.ReadInt(),
                        false, false, 24, Tuplet.None, SwingStraight,
                        true, reader.ReadSerializable<Algorithms.Shuffle>(), reader.ReadSerializable<CustomSequence>());
            }

            // Any version without a case, including 0 or anything above 10, ends here.
            throw new UnsupportedVersionException();
#pragma warning restore 162
        }

        public override bool Equals(object obj) {
            // The type pattern fails for null and for other types, so those return false instead
            // of reaching the typed Equals.
            return obj is Sequencer other && Equals(other);
        }

        public override int GetHashCode() {
            // Hashes only a subset of the fields that Equals compares, so objects that compare
            // equal still hash equal.
            return HashCode.Combine(Enabled, Direction, BPM, Subdivisions, Deviation, Tuplet, Swing, PPQN);
        }

        /// <summary>
        /// Only the Shuffle and Sequence directions hold per-instance orderings to reshuffle; for
        /// all other directions this does nothing.
        /// </summary>
        public void ShuffleActiveAlgorithm() {
            if (Direction == SortOrder.Shuffle) {
                Shuffle.ShuffleIndexes();
            }
            else if (Direction == SortOrder.Sequence) {
                CustomSequence.ShuffleIndexes();
            }
        }

        /// <summary>
        /// Keeps the stored swing only when the version 9 flag is set.
        /// </summary>
        private static Sequencer V9(bool enabled, SortOrder direction, int bpm, int subdivisions, int deviation,
            bool loop, bool latch,
            int sustain, bool includeBass, bool dawSync, int ppqn, Tuplet tuplet, bool swingEnabled, int swing,
            bool continuePlaying, Algorithms.Shuffle shuffle,
            CustomSequence customSequence) {
            return new Sequencer(enabled, direction, bpm, subdivisions, deviation, loop, latch, sustain, includeBass, dawSync, 
                ppqn, tuplet, swingEnabled ? swing : SwingStraight, continuePlaying, shuffle, customSequence);
        }

        /// <summary>
        /// Inverts and rescales the old 0..17 value onto the subdivision range: an old 0 gives 11,
        /// and an old 6 gives 11 * 11 / 17 ≈ 7.1, which rounds to 7.
        /// </summary>
        private static int DeserializeNotesPriorToV7(IStreamReader reader) {
            return Mathf.RoundToInt((17 - reader.ReadInt()) / 17f * 11f);
        }

        /// <summary>
        /// mode and strum are accepted only so that the stream position stays right; DAW sync
        /// becomes false and PPQN becomes 24.
        /// </summary>
        private static Sequencer V3(bool enabled, SortOrder direction, int bpm, int notes, int deviation, bool loop,
            bool latch,
            int sustain, bool includeBass, bool mode, int strum, Algorithms.Shuffle shuffle,
            CustomSequence customSequence) {
            return new Sequencer(enabled, direction, bpm, notes, deviation, loop, latch, sustain, includeBass, false, 24, 
                Tuplet.None, SwingStraight, true, shuffle, customSequence);
        }
    }
}
