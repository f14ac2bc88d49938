using System;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    /// <summary>
    /// A tag that shared items and users can carry: its server id and its text.
    /// </summary>
    public class TagDTO : IEquatable<TagDTO>
    {
        public string _id { get; }
        public string value { get; }

        [JsonConstructor]
        public TagDTO(string _id, string value)
        {
            this._id = _id;
            this.value = value;
        }

        public bool Equals(TagDTO other) => other != null && _id == other._id && value == other.value;
        public override bool Equals(object obj) => obj is TagDTO other && Equals(other);
        public override int GetHashCode() => _id?.GetHashCode() ?? 0;
    }
}
