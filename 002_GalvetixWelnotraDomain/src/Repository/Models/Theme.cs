/*
 * Describes a colour theme: a name, a description and an array of exactly 12 colour strings, plus
 * a Default flag and an optional remote id. The constructor enforces the 12-colour rule, so every
 * deserialization branch and every copy fails with InvalidOperationException when the count
 * differs. Serialize writes the version 4 layout, and Deserialize also reads versions 1 to 3,
 * filling in values that older formats lacked. Clone keeps the id, while Duplicate creates a new
 * theme under a fresh Guid.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class Theme : IShareableEntry, IEquatable<Theme>
    {
        public ThemeId ThemeId { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The array itself is exposed, so callers can replace single colours in place even though
        /// the property is get-only.
        /// </summary>
        public string[] Colors { get; }
        public bool Default { get; }

        /// <summary>
        /// Reads straight from Colors, so an index outside 0 to 11 throws IndexOutOfRangeException.
        /// </summary>
        public string this[int index] => Colors[index];

        public ShareableId ShareableId => ThemeId;
        public Id Id => ThemeId;

        public int Version => 4;
        public string RemoteId { get; set; }

        [Obsolete("Vibe removed, this is only for deserialization.")]
        private Theme(ThemeId id, string remoteId, Vibe vibe, string name, string description, string[] colors,
            bool @default) : this(id, remoteId, name, description, colors, @default)
        {
        }

        /// <summary>
        /// All fields are assigned before the check; a null colours array makes Colors.Length throw
        /// NullReferenceException instead of the length error.
        /// </summary>
        public Theme(ThemeId id, string remoteId, string name, string description, string[] colors, bool @default)
        {
            ThemeId = id;
            RemoteId = remoteId;
            Name = name;
            Description = description;
            Colors = colors;
            Default = @default;

            if (Colors.Length != 12)
            {
                throw new InvalidOperationException("Colors must contain exactly 12 items");
            }
        }

        /// <summary>
        /// ToArray gives the copy its own array, so editing one theme's colours leaves the other
        /// untouched.
        /// </summary>
        public Theme(Theme other) : this(other.ThemeId, other.RemoteId, other.Name, other.Description,
            other.Colors.ToArray(),
            other.Default)
        {
        }
        
        public bool Equals(Theme other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Default and RemoteId are not compared, and the colours must match in the same order.
            return Equals(Id, other.Id)
                   && Name == other.Name
                   && Description == other.Description
                   && Colors.SequenceEqual(other.Colors);
        }

        public IShareableEntry Clone()
        {
            return new Theme(this);
        }

        public void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(ThemeId);
            writer.Write(RemoteId);
            writer.Write(Name);
            writer.Write(Description);
            writer.Write(Colors);
            writer.Write(Default);
        }

        public static Theme Deserialize(IStreamReader reader, int version)
        {
            if (version == 4)
            {
                // Reads fields in the order Serialize writes them; arguments evaluate left to
                // right.
                return new Theme(
                    reader.ReadSerializable<ThemeId>(),
                    reader.ReadString(),
                    reader.ReadString(),
                    reader.ReadString(),
                    reader.ReadStringArray(),
                    reader.ReadBool()
                );
            }

            // Version 3 placed a Vibe enum after the remote id; it is read to advance the stream
            // and dropped by the obsolete constructor.
            if (version == 3)
            {
                return new Theme(
                    reader.ReadSerializable<ThemeId>(),
                    reader.ReadString(),
                    reader.ReadEnum<Vibe>(),
                    reader.ReadString(),
                    reader.ReadString(),
                    reader.ReadStringArray(),
                    reader.ReadBool()
                );
            }

            // Version 2 stored no description, so it is set to an empty string.
            if (version == 2)
            {
                return new Theme(
                    reader.ReadSerializable<ThemeId>(),
                    reader.ReadString(),
                    reader.ReadEnum<Vibe>(),
                    reader.ReadString(),
                    string.Empty,
                    reader.ReadStringArray(),
                    reader.ReadBool()
                );
            }

            // Version 1 stored no remote id, vibe or description, so the remote id becomes null
            // and the description empty.
            if (version == 1)
            {
                return new Theme(
                    reader.ReadSerializable<ThemeId>(),
                    null,
                    reader.ReadString(),
                    string.Empty,
                    reader.ReadStringArray(),
                    reader.ReadBool()
                );
            }

            throw new UnsupportedVersionException();
        }

        /// <summary>
        /// The new Guid becomes the ThemeId, and Default is forced to false, so duplicating a
        /// default theme yields one that is not marked default; the remote id is kept.
        /// </summary>
        public static Theme Duplicate(Theme other)
        {
            return new Theme(
                Guid.NewGuid(),
                other.RemoteId,
                other.Name,
                other.Description,
                other.Colors.ToArray(),
                false
            );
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Theme) obj);
        }

        /// <summary>
        /// Hashes only Id, which Equals also compares, so equal themes hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
