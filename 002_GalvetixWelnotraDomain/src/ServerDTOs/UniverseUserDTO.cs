using System.Collections.Generic;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    /// <summary>
    /// A user as the shared-items pages show them. vibes counts the user's items' vibes by kind;
    /// socials is a comma-separated list of links. The server may leave out the vibe counts and
    /// tags.
    /// </summary>
    public class UniverseUserDTO
    {
        public string _id { get; }
        public string name { get; }
        public string username { get; }
        public string description { get; }
        public string socials { get; }
        public int? totalVibes { get; }
        public List<int> vibes { get; }
        public List<TagDTO> tags { get; }

        [JsonConstructor]
        public UniverseUserDTO(string _id, string name, string username, string description, string socials,
            int? totalVibes, List<int> vibes, List<TagDTO> tags)
        {
            this._id = _id;
            this.name = name;
            this.username = username;
            this.description = description;
            this.socials = socials;
            this.totalVibes = totalVibes;
            this.vibes = vibes;
            this.tags = tags;
        }
    }
}
