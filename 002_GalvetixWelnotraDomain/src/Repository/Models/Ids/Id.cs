/*
 * Base type for string-valued identifiers: it wraps one string and builds ordering, equality,
 * hashing and serialization solely on it. Serialize writes only Value, and the protected
 * Deserialize reads it back as a string for derived types to wrap. Implicit conversions let an id
 * stand where a string or a Guid is expected.
 */
using System;
using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public abstract class Id : IEquatable<Id>, IComparable<Id>, ISerializable
    {
        /// <summary>
        /// Marked for Json.NET so the get-only value is written out and, through the
        /// JsonConstructor, read back in.
        /// </summary>
        [JsonProperty]
        public string Value { get; }

        public int Version => 1;
        
        [JsonConstructor]
        protected Id(string value)
        {
            Value = value;
        }

        public int CompareTo(Id other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            if (other == null)
            {
                return 1;
            }

            // Ordinal comparison orders by character code, independent of culture; a null Value
            // sorts before any non-null one.
            return string.Compare(Value, other.Value, StringComparison.Ordinal);
        }

        public bool Equals(Id other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Value.Equals(other.Value);
        }
        
        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Value);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact-type check keeps ids of different derived types that hold the same string
            // from comparing equal here.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Id) obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        public static implicit operator string(Id id)
        {
            return id.Value;
        }
        
        public static implicit operator Guid(Id id)
        {
            // Guid.Parse throws FormatException when Value is not a GUID string.
            return Guid.Parse(id.Value);
        }

        public override string ToString()
        {
            return Value;
        }

        protected static string Deserialize(IStreamReader reader)
        {
            return reader.ReadString();
        }
    }
}
