/*
 * Holds one shared item as exchanged with the server as JSON and, when built, turns its serialized
 * data string into a local entry picked by the numeric data type. The JSON constructor stores
 * every field, deserializes data for type codes 0 to 2 and stamps the resulting entry with the
 * server id. The copy constructor runs through that same constructor with copied lists. Equality
 * compares every field plus the entry, while hashing uses only the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;
using Galvetix.Welnotra.Domain.Repository.Models;

#nullable enable

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    public class ShareDTO : IEquatable<ShareDTO>
    {
        /// <summary>
        /// Numeric codes for dataType that choose which model is built from data;
        /// SharedItemWithLocal maps local entries back to these same codes.
        /// </summary>
        [JsonIgnore] public const   int SnapshotType = 0;
        [JsonIgnore] public const   int BankType     = 1;
        [JsonIgnore] public const   int ThemeType    = 2;
        [JsonIgnore] public const   int PatternType  = 3;

        public string _id { get; }
        public string owner { get; }
        public DateTime date { get; }
        public string title { get; set; }
        public string description { get; set; }
        public List<int> vibes { get; }
        public int totalVibes { get; set; }
        public int dataType { get; }
        public string data { get; set; }
        public List<string> versions { get; }
        public List<TagDTO> tags { get; }
        /// <summary>
        /// The @ prefix lets the C# keyword serve as the property name, so the JSON property is
        /// simply public.
        /// </summary>
        public bool @public { get; set; }

        /// <summary>
        /// Built once from data in the constructor and never reassigned, so later changes to data
        /// or dataType do not update it; JsonIgnore keeps it out of serialized output.
        /// </summary>
        [JsonIgnore] [CanBeNull] public IShareableEntry ShareableEntry { get; }

        /// <summary>
        /// Newtonsoft matches JSON properties to these parameters by name, so the parameter names
        /// must stay aligned with the property names.
        /// </summary>
        [JsonConstructor]
        public ShareDTO(string _id, string owner, DateTime date, List<int> vibes, int dataType, List<string> versions, List<TagDTO> tags, string title, string description, int totalVibes, string data, bool @public)
        {
            this._id = _id;
            this.owner = owner;
            this.date = date;
            this.vibes = vibes;
            this.dataType = dataType;
            this.versions = versions;
            this.tags = tags;
            this.title = title;
            this.description = description;
            this.totalVibes = totalVibes;
            this.data = data;
            this.@public = @public;

            // Only codes 0, 1 and 2 produce an entry; for PatternType (3) or any other value
            // ShareableEntry stays null.
            switch (dataType)
            {
                case ShareDTO.SnapshotType:
                    ShareableEntry = Serializer.DeserializeServer<Snapshot>(data);
                    break;
                case ShareDTO.BankType:
                    ShareableEntry = Serializer.DeserializeServer<BankTemplate>(data);
                    break;
                case ShareDTO.ThemeType:
                    ShareableEntry = Serializer.DeserializeServer<Theme>(data);
                    break;
            }

            // Links the entry to its server record; a share with _id "abc" and dataType 2 yields a
            // Theme whose RemoteId is "abc".
            if (ShareableEntry != null)
            {
                ShareableEntry.RemoteId = _id;
            }
        }

        /// <summary>
        /// ToList gives the copy its own lists, so adding or removing items on it leaves the source
        /// untouched, though the TagDTO objects are shared; data is deserialized again, giving the
        /// copy a separate entry.
        /// </summary>
        public ShareDTO(ShareDTO other) : this(
            other._id,
            other.owner,
            other.date,
            other.vibes.ToList(),
            other.dataType,
            other.versions.ToList(),
            other.tags.ToList(),
            other.title,
            other.description,
            other.totalVibes,
            other.data,
            other.@public)
        {
        }

        public bool Equals(ShareDTO other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Lists are compared element by element in order, so the same vibes in a different
            // order make two shares unequal; the entry goes through the static Equals, which
            // accepts either side being null.
            return _id == other._id
                   && owner == other.owner
                   && date.Equals(other.date)
                   && title == other.title
                   && description == other.description
                   && vibes.SequenceEqual(other.vibes)
                   && totalVibes == other.totalVibes
                   && dataType == other.dataType
                   && data == other.data
                   && versions.SequenceEqual(other.versions)
                   && tags.SequenceEqual(other.tags)
                   && @public == other.@public
                   && Equals(ShareableEntry, other.ShareableEntry);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            
            // Requiring the exact runtime type keeps a subclass instance from counting as equal to
            // a plain ShareDTO.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ShareDTO)obj);
        }

        /// <summary>
        /// Hashing only the id stays consistent with Equals, because two equal shares must have the
        /// same _id.
        /// </summary>
        public override int GetHashCode() => _id.GetHashCode();
    }
}
