using System;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Values.Song
{
    /// <summary>
    /// One slot of a song: its own id, the cymatic it plays (empty when blank) and its length in
    /// beats.
    /// </summary>
    public class CymaticData
    {
        [JsonProperty("version")] public int Version { get; }
        [JsonProperty("id")] public string Id { get; }
        [JsonProperty("cymaticId")] public string CymaticId { get; set; }
        [JsonProperty("duration")] public double Duration { get; set; }

        [JsonConstructor]
        public CymaticData(int version, string id, string cymaticId, double duration)
        {
            Version = version;
            Id = id;
            CymaticId = cymaticId;
            Duration = duration;
        }

        public static CymaticData Build(string cymaticId, double duration) =>
            new CymaticData(2, Guid.NewGuid().ToString(), cymaticId, duration);
    }
}
