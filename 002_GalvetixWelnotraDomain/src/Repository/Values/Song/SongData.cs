using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Values.Song
{
    /// <summary>
    /// A song as sent to and from the song tool: its cymatic slots in play order, the options
    /// worked out for each, and the grid resolution (an index into the subdivision table).
    /// </summary>
    public class SongData
    {
        [JsonProperty("type")] public int Type { get; set; } = NetworkDataTypes.SongData;
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("cymatics")] public List<CymaticData> Cymatics { get; set; } = new List<CymaticData>();
        [JsonProperty("cymaticOptions")] public List<CymaticOptionsData> CymaticOptions { get; set; }
        [JsonProperty("gridResolution")] public int GridResolution { get; set; }

        /// <summary>
        /// A new song with one blank four-beat slot, on a one-beat grid.
        /// </summary>
        public static SongData Default() => new SongData
        {
            Id = Guid.NewGuid().ToString(),
            Name = "Song",
            Cymatics = new List<CymaticData> { CymaticData.Build(string.Empty, 4) },
            GridResolution = 5
        };

        /// <summary>
        /// A deep copy, made through the song's JSON.
        /// </summary>
        public SongData Clone() => JsonConvert.DeserializeObject<SongData>(JsonConvert.SerializeObject(this));
    }
}
