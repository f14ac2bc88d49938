/*
 * Holds a quality as a QualityType plus an ordered array of Interval values, and defines its
 * equality and display name. A quality that is not Custom is named by its type alone, and matches
 * any quality of that same type. A Custom quality is compared and named by its interval sequence.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class Quality : IEquatable<Quality>
    {
        public QualityType Type { get; }

        public Interval[] Value { get; }

        /// <summary>
        /// Fixed at 1 for every instance; it does not depend on Type or Value.
        /// </summary>
        public int Version => 1;

        /// <summary>
        /// ToArray takes a snapshot of the sequence, so later changes to the source collection do
        /// not reach this quality; a null sequence throws ArgumentNullException.
        /// </summary>
        public Quality(QualityType type, IEnumerable<Interval> value)
        {
            this.Type = type;
            this.Value = value.ToArray();
        }

        public bool Equals(Quality other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two qualities with the same non-Custom type are equal even if their intervals
            // differ; in every other case, including different types, the interval arrays decide.
            if (this.Type != QualityType.Custom && this.Type == other.Type)
            {
                return true;
            }

            // The comparison is element by element and depends on order: root, M3, P5 does not
            // equal root, P5, M3.
            return this.Value.SequenceEqual(other.Value);
        }

        /// <summary>
        /// Returns the type's own name unless the type is Custom; a Custom name is built from the
        /// intervals instead.
        /// </summary>
        public string Name()
        {
            if (this.Type != QualityType.Custom)
            {
                return this.Type.Name();
            }

            StringBuilder name = new StringBuilder();

            // Each interval becomes one token, with an apostrophe between tokens; for example
            // root, m3, P5 gives "^'ß3'5". An empty array gives an empty string.
            for (int k = 0; k < this.Value.Length; k++)
            {
                if (k > 0)
                {
                    name.Append("'");
                }

                // Augmented intervals take a "♯" prefix and minor or diminished ones a "ß" prefix,
                // while d7, d12 and d14 take "ßß". An interval not listed adds no token, but its
                // separator is still written.
                switch (this.Value[k])
                {
                    case Interval.root: name.Append("^"); break;

                    case Interval.m2: name.Append("ß2"); break;
                    case Interval.M2: name.Append("2"); break;
                    case Interval.A2: name.Append("♯2"); break;

                    case Interval.m3: name.Append("ß3"); break;
                    case Interval.M3: name.Append("3"); break;
                    case Interval.A3: name.Append("♯3"); break;

                    case Interval.d4: name.Append("ß4"); break;
                    case Interval.P4: name.Append("4"); break;
                    case Interval.A4: name.Append("♯4"); break;

                    case Interval.d5: name.Append("ß5"); break;
                    case Interval.P5: name.Append("5"); break;
                    case Interval.A5: name.Append("♯5"); break;

                    case Interval.m6: name.Append("ß6"); break;
                    case Interval.M6: name.Append("6"); break;
                    case Interval.A6: name.Append("♯6"); break;

                    case Interval.d7: name.Append("ßß7"); break;
                    case Interval.m7: name.Append("ß7"); break;
                    case Interval.M7: name.Append("7"); break;

                    case Interval.P8: name.Append("8"); break;

                    case Interval.m9: name.Append("ß9"); break;
                    case Interval.M9: name.Append("9"); break;
                    case Interval.A9: name.Append("♯9"); break;

                    case Interval.m10: name.Append("ß10"); break;
                    case Interval.M10: name.Append("10"); break;

                    case Interval.d11: name.Append("ß11"); break;
                    case Interval.P11: name.Append("11"); break;
                    case Interval.A11: name.Append("♯11"); break;

                    case Interval.d12: name.Append("ßß12"); break;
                    case Interval.P12: name.Append("12"); break;
                    case Interval.A12: name.Append("♯12"); break;

                    case Interval.m13: name.Append("ß13"); break;
                    case Interval.M13: name.Append("13"); break;
                    case Interval.A13: name.Append("♯13"); break;

                    case Interval.d14: name.Append("ßß14"); break;
                    case Interval.m14: name.Append("ß14"); break;
                    case Interval.M14: name.Append("14"); break;

                    case Interval.P15: name.Append("15"); break;

                }
            }

            return name.ToString();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Only an object of exactly this runtime type can pass this check, so an instance of a
            // derived class never equals a plain Quality here.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((Quality)obj);
        }

        public override int GetHashCode()
        {
            // Equals treats named qualities of one type as equal whatever their intervals, and any
            // two qualities with equal intervals as equal whatever their types. Together these
            // leave neither the type nor the intervals safe to hash, so every quality shares one
            // hash code.
            return 0;
        }
    }
}
