/*
 * Maps the "id" and "name" keys of a song list JSON entry to properties, both defaulting to an
 * empty string.
 */
using Newtonsoft.Json;
 
namespace Galvetix.Welnotra.Domain.Repository.Values.Song {
    public class SongListData {
        [JsonProperty("id")] public string Id { get; set; } = string.Empty;

        [JsonProperty("name")] public string Name { get; set; } = string.Empty;
    }
}
