/*
 * Holds the domain's shared music lookup tables as static readonly fields of one static partial
 * class. It covers chords, degrees, intervals, inversions, letters, pitches, qualities, scales and
 * solfege. No method is declared here, so callers read the fields directly and every consumer
 * shares the same instances. Because the fields are static readonly, they can be set only by a
 * field initializer or a static constructor of Data, which the runtime runs once before Data is
 * first used. If that initialization throws, every later access to any member of Data throws
 * TypeInitializationException. The const alias blocks are private compile-time constants, so they
 * add no runtime state.
 */
using System;
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Utils.ReadOnly;

namespace Galvetix.Welnotra.Domain.DataStructs {
    public static partial class Data {
        #region Chord
        /// <summary>
        /// Exposed as IReadOnlyList, so through this field callers get only Count and the indexer,
        /// with valid indexes from 0 to Count - 1. The reference can never be reassigned once Data
        /// is initialized.
        /// </summary>
        public static readonly IReadOnlyList<Chord> AdditionalChords;
        /// <summary>
        /// A second Chord list of the same type as AdditionalChords but a separate field, so a
        /// chord found in one is not implied to be in the other. Code that needs both must read
        /// both.
        /// </summary>
        public static readonly IReadOnlyList<Chord> FilteredChords;
        /// <summary>
        /// Maps each ChordType to a string. Reading with the indexer throws KeyNotFoundException
        /// for a ChordType that has no entry, so use TryGetValue where a type may be absent.
        /// </summary>
        public static readonly IReadOnlyDictionary<ChordType, string> ChordNames;
        /// <summary>
        /// Declared internal rather than public, so it is visible only inside this assembly. The
        /// values are ScaleIndex arrays. IReadOnlyDictionary blocks adding or replacing keys but
        /// not writing into an array element, so assigning into a returned array changes it for
        /// every later reader.
        /// </summary>
        internal static readonly IReadOnlyDictionary<ChordType, ScaleIndex[]> KnownChords;
        #endregion
        #region Degree
        /// <summary>
        /// Maps a Degree to an int. It follows the same absent-key rule as the other dictionaries
        /// here: the indexer throws KeyNotFoundException, while TryGetValue returns false and
        /// leaves the out value at its default.
        /// </summary>
        public static readonly IReadOnlyDictionary<Degree, int> DegreeValue;
        /// <summary>
        /// Runs in the opposite direction to DegreeValue, from int to Degree. Nothing in the types
        /// ties its keys to DegreeValue's values, so a round trip from Degree to int and back to
        /// Degree holds only as far as the two tables' contents agree.
        /// </summary>
        public static readonly IReadOnlyDictionary<int, Degree> HarmonicDegrees;
        /// <summary>
        /// A second int-to-Degree table with the same key type as HarmonicDegrees. The same int may
        /// map to different Degree values in the two, so each lookup must choose deliberately which
        /// table it reads.
        /// </summary>
        public static readonly IReadOnlyDictionary<int, Degree> EnharmonicDegrees;
        #endregion
        #region Interval
        /// <summary>
        /// Maps an Interval to an int. Any Interval without an entry throws KeyNotFoundException
        /// when read with the indexer.
        /// </summary>
        public static readonly IReadOnlyDictionary<Interval, int> Intervals;
        /// <summary>
        /// Has the same key and value types as Intervals, so passing one table where the other is
        /// meant still compiles. Only the resulting numbers differ, and the compiler will not catch
        /// the mix-up.
        /// </summary>
        public static readonly IReadOnlyDictionary<Interval, int> IntervalOffsets;
        /// <summary>
        /// Private const aliases for Interval members, all declared in one statement. Const values
        /// are substituted at compile time, so renaming or removing an Interval member breaks
        /// compilation here rather than failing at run time.
        /// </summary>
        const Interval root = Interval.root, m2 = Interval.m2, M2 = Interval.M2, A2 = Interval.A2,
                       m3 = Interval.m3, M3 = Interval.M3, A3 = Interval.A3, d4 = Interval.d4,
                       P4 = Interval.P4, A4 = Interval.A4, d5 = Interval.d5, P5 = Interval.P5,
                       A5 = Interval.A5, m6 = Interval.m6, M6 = Interval.M6, A6 = Interval.A6,
                       d7 = Interval.d7, m7 = Interval.m7, M7 = Interval.M7, P8 = Interval.P8,
                       m9 = Interval.m9, M9 = Interval.M9, A9 = Interval.A9, m10 = Interval.m10,
                       M10 = Interval.M10, d11 = Interval.d11, P11 = Interval.P11, A11 = Interval.A11,
                       d12 = Interval.d12, P12 = Interval.P12, A12 = Interval.A12, m13 = Interval.m13,
                       M13 = Interval.M13, A13 = Interval.A13, d14 = Interval.d14, m14 = Interval.m14,
                       M14 = Interval.M14, P15 = Interval.P15;
        #endregion
        #region Inversion
        /// <summary>
        /// Maps each Inversion to an int array. The array elements can be overwritten by any caller
        /// that receives them, affecting all later readers. The type also allows an empty array, so
        /// code reading a first element should check Length.
        /// </summary>
        public static readonly IReadOnlyDictionary<Inversion, int[]> Inversions;
        /// <summary>
        /// Maps each Inversion to a string, kept separate from Inversions. An Inversion can have an
        /// entry in one table and not the other, so check each on its own.
        /// </summary>
        public static readonly IReadOnlyDictionary<Inversion, string> InversionNames;
        #endregion
        #region Letter
        /// <summary>
        /// Declared as a mutable List, not IReadOnlyList. readonly fixes only the reference, so any
        /// caller can Add, Remove, Insert or reorder items, and every other user of Data sees the
        /// change. List does no synchronization of its own between threads that edit and read it.
        /// </summary>
        public static readonly List<Letter> LetterSpelling;
        /// <summary>
        /// Maps a Letter to another Letter. A result can itself be looked up again, and nothing in
        /// the type stops chains or cycles. Code that follows the mapping repeatedly needs its own
        /// stopping rule.
        /// </summary>
        public static readonly IReadOnlyDictionary<Letter, Letter> LetterSpellingMapping;
        /// <summary>
        /// A two-level lookup. The outer dictionary is read-only, but each value is a plain
        /// Dictionary&lt;int, Letter&gt; that callers can change, which alters the shared data.
        /// Either level can miss, so check the Letter first and then the int, for example with
        /// TryGetValue at each step.
        /// </summary>
        public static readonly IReadOnlyDictionary<Letter, Dictionary<int, Letter>> Spellings;
        /// <summary>
        /// A mutable Dictionary, unlike most maps here. Callers can add or overwrite entries: the
        /// indexer setter replaces an existing value silently, while Add throws ArgumentException
        /// for a key already present. Reading with the indexer throws KeyNotFoundException for a
        /// missing Letter.
        /// </summary>
        public static readonly Dictionary<Letter, int> LetterMidiValue;
        /// <summary>
        /// Another mutable List of Letter. Its element order is whatever order was added, and
        /// callers can change it. Code that relies on a position in this list depends on nobody
        /// having reordered it.
        /// </summary>
        public static readonly List<Letter> Letters;
        /// <summary>
        /// A mutable List of Letter. Contains and IndexOf on a List scan the whole list, taking
        /// linear time. Any caller can add or remove entries, and that changes the answer for
        /// everyone.
        /// </summary>
        public static readonly List<Letter> BlackKeys;
        /// <summary>
        /// Letter-to-Letter map with the same shape as LetterSpellingMapping and CommonPitches.
        /// Because all three share a type, passing the wrong one compiles, so name the intended
        /// table explicitly at each use.
        /// </summary>
        public static readonly IReadOnlyDictionary<Letter, Letter> CommonEquivalentLetters;
        /// <summary>
        /// A further Letter-to-Letter table, distinct from CommonEquivalentLetters. A Letter may be
        /// a key in one and not the other, and the same key may give different results.
        /// </summary>
        public static readonly IReadOnlyDictionary<Letter, Letter> CommonPitches;
        /// <summary>
        /// Maps a Letter to a string. Lookups for Letters with no entry throw with the indexer and
        /// return false with TryGetValue.
        /// </summary>
        public static readonly IReadOnlyDictionary<Letter, string> LetterNames;
        /// <summary>
        /// A second Letter-to-string table, separate from LetterNames. A Letter may have an entry
        /// in one and not the other, and the two strings for the same Letter may differ.
        /// </summary>
        public static readonly IReadOnlyDictionary<Letter, string> LetterDisplayNames;
        /// <summary>
        /// Private const aliases for Letter members. They share Data's member scope with the
        /// Interval and QualityType aliases, so each name must be unique across all three blocks.
        /// For example, a Letter alias A and a const of another enum also called A in Data would
        /// not compile.
        /// </summary>
        const Letter C = Letter.C, Cs = Letter.Cs, Db = Letter.Db, D = Letter.D, Ds = Letter.Ds, Eb = Letter.Eb,
                     E = Letter.E, Es = Letter.Es, Fb = Letter.Fb, F = Letter.F, Fs = Letter.Fs, Gb = Letter.Gb,
                     G = Letter.G, Gs = Letter.Gs, Ab = Letter.Ab, A = Letter.A, As = Letter.As, Bb = Letter.Bb,
                     B = Letter.B, Bs = Letter.Bs, Cb = Letter.Cb,
                     Css = Letter.Css, Dss = Letter.Dss, Ess = Letter.Ess, Fss = Letter.Fss, Gss = Letter.Gss,
                     Ass = Letter.Ass, Bss = Letter.Bss,
                     Cbb = Letter.Cbb, Dbb = Letter.Dbb, Ebb = Letter.Ebb, Fbb = Letter.Fbb, Gbb = Letter.Gbb,
                     Abb = Letter.Abb, Bbb = Letter.Bbb;
        #endregion
        #region Pitch
        /// <summary>
        /// Maps each Degree to an array of Letter. The array elements can be overwritten through
        /// any reference a caller obtains, changing the shared table. The type also permits arrays
        /// of any length, including zero.
        /// </summary>
        public static readonly IReadOnlyDictionary<Degree, Letter[]> Pitches;
        #endregion
        #region Quality
        /// <summary>
        /// Maps each QualityType to an Interval array. It is public, unlike KnownChords, so code
        /// outside the assembly can read it and write into its arrays.
        /// </summary>
        public static readonly IReadOnlyDictionary<QualityType, Interval[]> KnownQualities;
        /// <summary>
        /// Private const aliases for QualityType members, declared in one statement. Their names
        /// must not repeat the Interval aliases in the same scope: QualityType.vm2 is aliased as
        /// vm2, and an alias named m2 would collide with the Interval constant m2. A new
        /// QualityType member needs an alias here only if code in Data refers to it by the short
        /// name.
        /// </summary>
        const QualityType monad = QualityType.monad,
                          vm2 = QualityType.vm2, vM2 = QualityType.vM2, vA2 = QualityType.vA2, vm3 = QualityType.vm3,
                          vM3 = QualityType.vM3, vP4 = QualityType.vP4, vA4 = QualityType.vA4, vd5 = QualityType.vd5,
                          vP5 = QualityType.vP5, vA5 = QualityType.vA5, vd7 = QualityType.vd7, vm6 = QualityType.vm6,
                          vM6 = QualityType.vM6, vA6 = QualityType.vA6, vm7 = QualityType.vm7, vM7 = QualityType.vM7,
                          vP8 = QualityType.vP8, vm9 = QualityType.vm9, vM9 = QualityType.vM9, vA9 = QualityType.vA9,
                          vm10 = QualityType.vm10, vM10 = QualityType.vM10, vP11 = QualityType.vP11, vA11 = QualityType.vA11,
                          vd12 = QualityType.vd12, vP12 = QualityType.vP12, vA12 = QualityType.vA12, vm13 = QualityType.vm13,
                          vM13 = QualityType.vM13, vA13 = QualityType.vA13, vd14 = QualityType.vd14, vm14 = QualityType.vm14,
                          vM14 = QualityType.vM14, vP15 = QualityType.vP15, major = QualityType.major, minor = QualityType.minor,
                          dim = QualityType.dim, aug = QualityType.aug, majb5 = QualityType.majb5, sus4 = QualityType.sus4,
                          sus2 = QualityType.sus2, maj7 = QualityType.maj7, min7 = QualityType.min7, dom7 = QualityType.dom7,
                          m7b5 = QualityType.m7b5, dim7 = QualityType.dim7, maj7sharp5 = QualityType.maj7sharp5,
                          dom7sharp5 = QualityType.dom7sharp5, maj7b5 = QualityType.maj7b5, dom7b5 = QualityType.dom7b5,
                          minmaj7 = QualityType.minmaj7, dimmaj7 = QualityType.dimmaj7, minor7sharp5 = QualityType.minor7sharp5,
                          min6 = QualityType.min6, maj6 = QualityType.maj6, add9 = QualityType.add9, maj79 = QualityType.maj79,
                          m79 = QualityType.m79, m7b9 = QualityType.m7b9, m7b5b9 = QualityType.m7b5b9, minmaj79 = QualityType.minmaj79,
                          maj7sharp5sharp9 = QualityType.maj7sharp5sharp9, sevensus4 = QualityType.sevensus4,
                          maj7sharp9 = QualityType.maj7sharp9, dom7b9 = QualityType.dom7b9, dom7sharp9 = QualityType.dom7sharp9,
                          dom79 = QualityType.dom79, dom7sharp5sharp9 = QualityType.dom7sharp5sharp9, dom7b5b9 = QualityType.dom7b5b9,
                          dom7b5sharp9 = QualityType.dom7b5sharp9, maj7sharp59 = QualityType.maj7sharp59,
                          maj7b59 = QualityType.maj7b59, dom7sharp59 = QualityType.dom7sharp59, dom7sharp5b9 = QualityType.dom7sharp5b9,
                          dim711 = QualityType.dim711, m7b59 = QualityType.m7b59, m7b511 = QualityType.m7b511,
                          dim79 = QualityType.dim79, dim7b9 = QualityType.dim7b9, dimmaj79 = QualityType.dimmaj79,
                          sevensus49 = QualityType.sevensus49, sevensus4b9 = QualityType.sevensus4b9, m791113 = QualityType.m791113,
                          m11 = QualityType.m11, m711 = QualityType.m711, minmaj711 = QualityType.minmaj711, m69 = QualityType.m69,
                          maj7sharp11 = QualityType.maj7sharp11, maj7sharp5sharp11 = QualityType.maj7sharp5sharp11,
                          dom7sharp5sharp11 = QualityType.dom7sharp5sharp11, dom7sharp11 = QualityType.dom7sharp11,
                          dom7b13 = QualityType.dom7b13, dom713 = QualityType.dom713, dom7b913 = QualityType.dom7b913,
                          dom7sharp913 = QualityType.dom7sharp913, dom7b9b13 = QualityType.dom7b9b13,
                          dom7sharp9b13 = QualityType.dom7sharp9b13, dom7913 = QualityType.dom7913, dom79b13 = QualityType.dom79b13,
                          sevensus413 = QualityType.sevensus413, sevensus4b13 = QualityType.sevensus4b13,
                          sevensus4913 = QualityType.sevensus4913, sevensus4b913 = QualityType.sevensus4b913,
                          sevensus4s4harp913 = QualityType.sevensus4s4harp913, sevensus49b13 = QualityType.sevensus49b13,
                          sevensus4sharp9b13 = QualityType.sevensus4sharp9b13, dim7b13 = QualityType.dim7b13,
                          m7b5b13 = QualityType.m7b5b13, maj7sharp513 = QualityType.maj7sharp513, maj7sharp5913 = QualityType.maj7sharp5913,
                          maj7b5913 = QualityType.maj7b5913, maj7b513 = QualityType.maj7b513, maj713 = QualityType.maj713,
                          m713 = QualityType.m713, minmaj713 = QualityType.minmaj713, dom7b5b13 = QualityType.dom7b5b13,
                          dom711 = QualityType.dom711, maj711 = QualityType.maj711, maj7sharp511 = QualityType.maj7sharp511,
                          m7sharp11 = QualityType.m7sharp11, m7b11 = QualityType.m7b11, minmaj7sharp11 = QualityType.minmaj7sharp11,
                          m7b510 = QualityType.m7b510, maj7913 = QualityType.maj7913, m7913 = QualityType.m7913,
                          m7b59b13 = QualityType.m7b59b13, dim79b13 = QualityType.dim79b13, minmaj7913 = QualityType.minmaj7913,
                          dom7b5b9b13 = QualityType.dom7b5b9b13, min7b9b13 = QualityType.min7b9b13, min79b13 = QualityType.min79b13,
                          m7b5b9b13 = QualityType.m7b5b9b13, dim7b9b13 = QualityType.dim7b9b13, minmaj79b13 = QualityType.minmaj79b13,
                          m7b913 = QualityType.m7b913, m7b5b913 = QualityType.m7b5b913, maj7sharp913 = QualityType.maj7sharp913,
                          maj7sharp5sharp913 = QualityType.maj7sharp5sharp913, maj7911 = QualityType.maj7911, m7911 = QualityType.m7911,
                          m7b911 = QualityType.m7b911, maj79sharp11 = QualityType.maj79sharp11, dom7911 = QualityType.dom7911, 
                          m7b5b911 = QualityType.m7b5b911, dom7b911 = QualityType.dom7b911, m7b5911 = QualityType.m7b5911,
                          dim7911 = QualityType.dim7911, minmaj7911 = QualityType.minmaj7911, maj7sharp59sharp11 = QualityType.maj7sharp59sharp11,
                          dom79sharp11 = QualityType.dom79sharp11, dom7sharp59sharp11 = QualityType.dom7sharp59sharp11,
                          m71113 = QualityType.m71113, maj7sharp1113 = QualityType.maj7sharp1113, m7b511b13 = QualityType.m7b511b13,
                          dom7sharp1113 = QualityType.dom7sharp1113, minmaj71113 = QualityType.minmaj71113, dim711b13 = QualityType.dim711b13,
                          dom7sharp5sharp1113 = QualityType.dom7sharp5sharp1113, maj79sharp1113 = QualityType.maj79sharp1113,
                          m7b5911b13 = QualityType.m7b5911b13, dom79sharp1113 = QualityType.dom79sharp1113,
                          dim7911b13 = QualityType.dim7911b13, minmaj791113 = QualityType.minmaj791113, fiveadd9 = QualityType.fiveadd9,
                          fiveaddb9 = QualityType.fiveaddb9, b5add9 = QualityType.b5add9, b5addb9 = QualityType.b5addb9,
                          five = QualityType.five, sharp5add9 = QualityType.sharp5add9, b5 = QualityType.b5,
                          maj7sharp5911 = QualityType.maj7sharp5911, m79sharp11 = QualityType.m79sharp11,
                          maj7sharp9sharp11 = QualityType.maj7sharp9sharp11, m7b9b11 = QualityType.m7b9b11,
                          minmaj79sharp11 = QualityType.minmaj79sharp11, maj7sharp5sharp9sharp11 = QualityType.maj7sharp5sharp9sharp11,
                          dim7b911 = QualityType.dim7b911, m7b5b9b11 = QualityType.m7b5b9b11, minsharp5 = QualityType.minsharp5,
                          m711b13 = QualityType.m711b13, maj71113 = QualityType.maj71113, dom71113 = QualityType.dom71113, 
                          dom711b13 = QualityType.dom711b13, dim7b11b13 = QualityType.dim7b11b13, maj7sharp51113 = QualityType.maj7sharp51113,
                          minmaj711b13 = QualityType.minmaj711b13, m7b51113 = QualityType.m7b51113, m7b11b13 = QualityType.m7b11b13,
                          minmaj7sharp1113 = QualityType.minmaj7sharp1113, maj7sharp5sharp1113 = QualityType.maj7sharp5sharp1113,
                          m7sharp1113 = QualityType.m7sharp1113, m7b5b11b13 = QualityType.m7b5b11b13, maj791113 = QualityType.maj791113,
                          m7b91113 = QualityType.m7b91113, dom791113 = QualityType.dom791113, m7911b13 = QualityType.m7911b13,
                          m7b5b911b13 = QualityType.m7b5b911b13, dom7b911b13 = QualityType.dom7b911b13,
                          dim7b9b11b13 = QualityType.dim7b9b11b13, dom7911b13 = QualityType.dom7911b13,
                          maj7sharp591113 = QualityType.maj7sharp591113, maj7sharp59sharp1113 = QualityType.maj7sharp59sharp1113,
                          minmaj7911b13 = QualityType.minmaj7911b13, m79sharp1113 = QualityType.m79sharp1113,
                          m7b591113 = QualityType.m7b591113, m7b5b91113 = QualityType.m7b5b91113, m7b9b11b13 = QualityType.m7b9b11b13,
                          minmaj79sharp1113 = QualityType.minmaj79sharp1113, m7b5b9b11b13 = QualityType.m7b5b9b11b13,
                          maj7sharp5sharp9sharp1113 = QualityType.maj7sharp5sharp9sharp1113, maj7sharp9sharp1113 = QualityType.maj7sharp9sharp1113,
                          dim7b911b13 = QualityType.dim7b911b13, dimb6 = QualityType.dimb6, majb6 = QualityType.majb6,
                          majb5b6 = QualityType.majb5b6, triadlydian = QualityType.triadlydian,
                          triadphrygian = QualityType.triadphrygian, triadlocrian1 = QualityType.triadlocrian1, triadlocrian2 = QualityType.triadlocrian2,
                          triadaugsus2 = QualityType.triadaugsus2, b5sus2 = QualityType.b5sus2, triadsharp5sharp4 = QualityType.triadsharp5sharp4,
                          triadsharp5sus4 = QualityType.triadsharp5sus4, dom7sus2 = QualityType.dom7sus2, dom7sus4 = QualityType.dom7sus4,
                          maj7sus4 = QualityType.maj7sus4, maj7sus2 = QualityType.maj7sus2, min7no3 = QualityType.min7no3,
                          dom7b2 = QualityType.dom7b2, minb6 = QualityType.minb6, aug6 = QualityType.aug6,
                          rootsharp457 = QualityType.rootsharp457, root4b5b7 = QualityType.root4b5b7,
                          rootsharp45b7 = QualityType.rootsharp45b7, root4b5dim7 = QualityType.root4b5dim7,
                          maj7no3 = QualityType.maj7no3, rootsharp4sharp57 = QualityType.rootsharp4sharp57,
                          root4sharp57 = QualityType.root4sharp57, majb5dim7 = QualityType.majb5dim7,
                          rootsharp4sharp5b7 = QualityType.rootsharp4sharp5b7, root5b7 = QualityType.root5b7,
                          root2b5dim7 = QualityType.root2b5dim7, rootb2b5b7 = QualityType.rootb2b5b7, m7b5no3 = QualityType.m7b5no3,
                          dim7no3 = QualityType.dim7no3, maj7sharp5sus2 = QualityType.maj7sharp5sus2,
                          dom7sharp5sus2 = QualityType.dom7sharp5sus2, root2b5b7 = QualityType.root2b5b7, rootb2b5dim7 = QualityType.rootb2b5dim7,
                          minmaj7sharp5 = QualityType.minmaj7sharp5, majadd9 = QualityType.majadd9, minadd9 = QualityType.minadd9,
                          dimadd9 = QualityType.dimadd9, dimaddb9 = QualityType.dimaddb9, minaddb9 = QualityType.minaddb9,
                          majb9 = QualityType.majb9, augb9 = QualityType.augb9, aug9 = QualityType.aug9, majb5b9 = QualityType.majb5b9,
                          majsharp9 = QualityType.majsharp9, augsharp9 = QualityType.augsharp9, min7b13 = QualityType.min7b13,
                          root27 = QualityType.root27, rootb27 = QualityType.rootb27, rootb2b7 = QualityType.rootb2b7,
                          root2b7 = QualityType.root2b7, root2bb7 = QualityType.root2bb7, rootb2bb7 = QualityType.rootb2bb7,
                          rootsharp2bb7 = QualityType.rootsharp2bb7, rootsharp2b7 = QualityType.rootsharp2b7, rootsharp27 = QualityType.rootsharp27,
                          root26 = QualityType.root26, rootb26 = QualityType.rootb26, rootb2b6 = QualityType.rootb2b6, root2b6 = QualityType.root2b6,
                          rootsharp2sharp6 = QualityType.rootsharp2sharp6, rootsharp2b6 = QualityType.rootsharp2b6, rootsharp26 = QualityType.rootsharp26,
                          root24 = QualityType.root24, rootb24 = QualityType.rootb24, rootsharp24 = QualityType.rootsharp24,
                          rootsharp2sharp4 = QualityType.rootsharp2sharp4, root2sharp4 = QualityType.root2sharp4, rootb2sharp4 = QualityType.rootb2sharp4,
                          rootb2b4 = QualityType.rootb2b4, root23 = QualityType.root23, rootb23 = QualityType.rootb23, root2sharp3 = QualityType.root2sharp3,
                          rootsharp2sharp3 = QualityType.rootsharp2sharp3, rootb2sharp3 = QualityType.rootb2sharp3, rootb2b3 = QualityType.rootb2b3,
                          root2b3 = QualityType.root2b3, rootsharp25 = QualityType.rootsharp25, rootb45 = QualityType.rootb45,
                          rootsharp2sharp5 = QualityType.rootsharp2sharp5, rootb4b5 = QualityType.rootb4b5, rootsharp5sharp9 = QualityType.rootsharp5sharp9,
                          root5sharp9 = QualityType.root5sharp9, dim6 = QualityType.dim6, dim7b11 = QualityType.dim7b11,
                          m7b5b11 = QualityType.m7b5b11, minmaj7b13 = QualityType.minmaj7b13, maj7b13 = QualityType.maj7b13,
                          dim7b9b11 = QualityType.dim7b9b11, maj711b13 = QualityType.maj711b13, maj79b13 = QualityType.maj79b13,
                          maj7911b13 = QualityType.maj7911b13, rootb4b5bb7 = QualityType.rootb4b5bb7, rootb4b5b7 = QualityType.rootb4b5b7,
                          rootb45bb7 = QualityType.rootb45bb7, m7b911b13 = QualityType.m7b911b13, rootsharp23 = QualityType.rootsharp23,
                          maj7sus49 = QualityType.maj7sus49, rootsharp4579 = QualityType.rootsharp4579,
                          root45b7b9 = QualityType.root45b7b9, root45b79 = QualityType.root45b79, rootb4b5bb7b9 = QualityType.rootb4b5bb7b9,
                          root4b5bb79 = QualityType.root4b5bb79, rootsharp45b79 = QualityType.rootsharp45b79, rootsharp4sharp579 = QualityType.rootsharp4sharp579,
                          rootsharp4sharp5b79 = QualityType.rootsharp4sharp5b79, rootsus4sharp579 = QualityType.rootsus4sharp579,
                          rootsharp457sharp9 = QualityType.rootsharp457sharp9, rootsharp4sharp57sharp9 = QualityType.rootsharp4sharp57sharp9,
                          rootb45b7b9 = QualityType.rootb45b7b9, root4b5bb7b9 = QualityType.root4b5bb7b9, rootb4b5b7b9 = QualityType.rootb4b5b7b9,
                          sevensus4b5 = QualityType.sevensus4b5, root5b79 = QualityType.root5b79, root579 = QualityType.root579,
                          root4b5bb7 = QualityType.root4b5bb7, maj7sus413 = QualityType.maj7sus413, rootsharp45713 = QualityType.rootsharp45713,
                          root4b5b7b13 = QualityType.root4b5b7b13, rootb4b5bb7b13 = QualityType.rootb4b5bb7b13, rootsharp45b713 = QualityType.rootsharp45b713,
                          maj7sus4b13 = QualityType.maj7sus4b13, maj7sharp4sharp513 = QualityType.maj7sharp4sharp513, maj7sus4sharp513 = QualityType.maj7sus4sharp513,
                          root4b5bb7b13 = QualityType.root4b5bb7b13, root4b5b713 = QualityType.root4b5b713, rootb45b7b13 = QualityType.rootb45b7b13, 
                          rootb4b5b7b13 = QualityType.rootb4b5b7b13, maj69 = QualityType.maj69, m6b9 = QualityType.m6b9, m6b5b9 = QualityType.m6b5b9, 
                          dimb6b9 = QualityType.dimb6b9, mb6b9 = QualityType.mb6b9, mb69 = QualityType.mb69, maj6b9 = QualityType.maj6b9, 
                          majb69 = QualityType.majb69, majb6b9 = QualityType.majb6b9, majsharp569 = QualityType.majsharp569, majsharp56b9 = QualityType.majsharp56b9,
                          dimb69 = QualityType.dimb69, maj6sharp9 = QualityType.maj6sharp9, majsharp56sharp9 = QualityType.majsharp56sharp9, dim69 = QualityType.dim69,
                          root37 = QualityType.root37, rootb3b7 = QualityType.rootb3b7, root3b7 = QualityType.root3b7, rootb3bb7 = QualityType.rootb3bb7, rootb37 = QualityType.rootb37,
                          qionian = QualityType.qionian, qaionian = QualityType.qaionian, qdorian = QualityType.qdorian,
                          qphrygian = QualityType.qphrygian, qaphrygian = QualityType.qaphrygian,
                          qlydian = QualityType.qlydian, qmixolydian = QualityType.qmixolydian, qamixolydian = QualityType.qamixolydian,
                          qaeolian = QualityType.qaeolian, qaaeolian = QualityType.qaaeolian, qlocrian = QualityType.qlocrian,
                          qalocrian = QualityType.qalocrian, qharmonicminor = QualityType.qharmonicminor, qlocriannat6 = QualityType.qlocriannat6,
                          qioniansharp5 = QualityType.qioniansharp5, qdoriansharp4 = QualityType.qdoriansharp4,
                          qmixolydianb9b13 = QualityType.qmixolydianb9b13, qlydiansharp2 = QualityType.qlydiansharp2,
                          qlocriandim7b4 = QualityType.qlocriandim7b4, qaharmonicminor = QualityType.qaharmonicminor,
                          qalocriannat6 = QualityType.qalocriannat6, qaioniansharp5 = QualityType.qaioniansharp5,
                          qadoriansharp4 = QualityType.qadoriansharp4, qamixolydianb9b13 = QualityType.qamixolydianb9b13,
                          qalydiansharp2 = QualityType.qalydiansharp2, qalocriandim7b4 = QualityType.qalocriandim7b4,
                          qmelodicminor = QualityType.qmelodicminor, qdorianb2 = QualityType.qdorianb2,
                          qlydiansharp5 = QualityType.qlydiansharp5, qlydianb7 = QualityType.qlydianb7,
                          qmixolydianb13 = QualityType.qmixolydianb13, qlocriannat9 = QualityType.qlocriannat9,
                          qaltered = QualityType.qaltered, qadorianb2 = QualityType.qadorianb2, qalydiansharp5 = QualityType.qalydiansharp5,
                          qamixolydianb13 = QualityType.qamixolydianb13, qaaltered = QualityType.qaaltered,
                          qharmonicmajor = QualityType.qharmonicmajor, qdorianb5 = QualityType.qdorianb5, qphyrgianb4 = QualityType.qphyrgianb4,
                          qlydianb3 = QualityType.qlydianb3, qmixolydianb9 = QualityType.qmixolydianb9, qlydianaugsharp2 = QualityType.qlydianaugsharp2,
                          qlocrianbb7 = QualityType.qlocrianbb7, qaharmonicmajor = QualityType.qaharmonicmajor, qadorianb5 = QualityType.qadorianb5,
                          qaphyrgianb4 = QualityType.qaphyrgianb4, qalydianb3 = QualityType.qalydianb3, qamixolydianb9 = QualityType.qamixolydianb9,
                          qalydianaugsharp2 = QualityType.qalydianaugsharp2, qalocrianbb7 = QualityType.qalocrianbb7, qsymdim = QualityType.qsymdim,
                          qsymdom = QualityType.qsymdom, qwholetone = QualityType.qwholetone, qlydianb7sharp9 = QualityType.qlydianb7sharp9,
                          qmixolydianb9sharp9b13 = QualityType.qmixolydianb9sharp9b13, qmixolydiansharp9 = QualityType.qmixolydiansharp9,
                          qmixolydiansharp9b13 = QualityType.qmixolydiansharp9b13, maj713no3 = QualityType.maj713no3, seven13no3 = QualityType.seven13no3,
                          sevenno3 = QualityType.sevenno3, m7b513 = QualityType.m7b513, maj7sharp5no3 = QualityType.maj7sharp5no3,
                          m79no3 = QualityType.m79no3, m7b9no3 = QualityType.m7b9no3, m713no3 = QualityType.m713no3, 
                          rootsharp257 = QualityType.rootsharp257, vd4 = QualityType.vd4, vd11 = QualityType.vd11, dim7b13no3 = QualityType.dim7b13no3,
                          m7b13no3 = QualityType.m7b13no3, m7b5b9no3 = QualityType.m7b5b9no3, m7b5b11no3 = QualityType.m7b5b11no3,
                          m7b5b13no3 = QualityType.m7b5b13no3, rootb5b6b9 = QualityType.rootb5b6b9, m7b5b9d11no3 = QualityType.m7b5b9d11no3,
                          m7b5b9d11b13 = QualityType.m7b5b9d11b13, m7b5d11b13no3 = QualityType.m7b5d11b13no3,
                          m7b5b9b13no3 = QualityType.m7b5b9b13no3, rootb5b6 = QualityType.rootb5b6, maj7b13no3 = QualityType.maj7b13no3,
                          sevenb91113 = QualityType.sevenb91113, rootsharp2sharp57 = QualityType.rootsharp2sharp57, rootb36 = QualityType.rootb36,
                          maj7sharp59no3 = QualityType.maj7sharp59no3, m7b5b9b11b13no3 = QualityType.m7b5b9b11b13no3,
                          m7b5b11b13no3 = QualityType.m7b5b11b13no3, m7b5913 = QualityType.m7b5913, technicallynotadom7 = QualityType.technicallynotadom7,
                          rootsharp45b7sharp9 = QualityType.rootsharp45b7sharp9, dom7sharp9sharp11 = QualityType.dom7sharp9sharp11,
                          dom7sharp9sharp1113 = QualityType.dom7sharp9sharp1113, qalydianb7sharp9 = QualityType.qalydianb7sharp9,
                          technicallynotam7 = QualityType.technicallynotam7, sevensus4sharp9 = QualityType.sevensus4sharp9,
                          dom7sharp911 = QualityType.dom7sharp911, dom7sharp91113 = QualityType.dom7sharp91113, dom7sharp9no3 = QualityType.dom7sharp9no3,
                          dom7sharp911b13 = QualityType.dom7sharp911b13, qamixolydiansharp9 = QualityType.qamixolydiansharp9,
                          qamixolydiansharp9b13 = QualityType.qamixolydiansharp9b13, majb6sharp9 = QualityType.majb6sharp9,
                          root4579 = QualityType.root4579, rootsharp4sharp5b7wholetone = QualityType.rootsharp4sharp5b7wholetone,
                          dom7sharp5sharp11wholetone = QualityType.dom7sharp5sharp11wholetone, dom7sharp59sharp11wholetone = QualityType.dom7sharp59sharp11wholetone,
                          dom7sharp5wholetone = QualityType.dom7sharp5wholetone, dom7sharp59wholetone = QualityType.dom7sharp59wholetone,
                          root3b56b9 = QualityType.root3b56b9, root3b5612 = QualityType.root3b5612, rootb3b55b9 = QualityType.rootb3b55b9,
                          rootb3b55 = QualityType.rootb3b55, root3b56 = QualityType.root3b56, rootb2b56 = QualityType.rootb2b56, 
                          qsymdomno7 = QualityType.qsymdomno7;
        #endregion
        #region Scale
        /// <summary>
        /// Maps each Scale to a string. Reading with the indexer throws KeyNotFoundException for a
        /// Scale without an entry.
        /// </summary>
        public static readonly IReadOnlyDictionary<Scale, string> ScaleNames;
        /// <summary>
        /// Each Scale maps to an array of delegates rather than stored AvoidInterval values. A
        /// caller gets the values only by invoking each delegate with a bool, and the delegate body
        /// runs on every call, so this table caches nothing. For a scale with seven delegates, one
        /// full read for a given flag makes seven invocations. Calling with true and then false
        /// makes fourteen, and the two sets may differ.
        /// </summary>
        public static readonly IReadOnlyDictionary<Scale, Func<bool, AvoidInterval>[]> Scales;

        /// <summary>
        /// Maps each ScaleGroup to an array of ScaleGroupItem. Item order within each array is what
        /// callers see when they enumerate, and any caller can overwrite elements.
        /// </summary>
        public static readonly IReadOnlyDictionary<ScaleGroup, ScaleGroupItem[]> ScaleGroups;

        /// <summary>
        /// Typed as the concrete ReadOnlyList from Galvetix.Welnotra.Utils.ReadOnly rather than an
        /// interface. Changing it to IReadOnlyList would alter the public signature that callers
        /// compile against.
        /// </summary>
        public static readonly ReadOnlyList<Scale> CommonScales;

        /// <summary>
        /// Same type as CommonScales but a separate list. Nothing here stops a Scale from appearing
        /// in both or in neither, so membership in one says nothing about the other.
        /// </summary>
        public static readonly ReadOnlyList<Scale> HarmonicMinorScales;
        #endregion
        #region Solfege
        /// <summary>
        /// Maps a Solfege to an int, with the same shape as DegreeValue but keyed by Solfege.
        /// </summary>
        public static readonly IReadOnlyDictionary<Solfege, int> SolfegeValue;
        /// <summary>
        /// Runs in the opposite direction, from int to Solfege. Agreement with SolfegeValue is not
        /// enforced by the types, so a round trip from Solfege to int and back to Solfege holds
        /// only where the contents match.
        /// </summary>
        public static readonly IReadOnlyDictionary<int, Solfege> HarmonicSolfege;
        /// <summary>
        /// A second int-to-Solfege table with the same key type as HarmonicSolfege. An int can map
        /// to different Solfege values in the two tables, so each lookup must pick one
        /// deliberately.
        /// </summary>
        public static readonly IReadOnlyDictionary<int, Solfege> EnharmonicSolfege;
        #endregion
    }
}
