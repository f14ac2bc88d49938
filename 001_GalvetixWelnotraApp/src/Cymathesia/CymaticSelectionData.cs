/*
 * Two string fields, read and written by Newtonsoft.Json under the keys id and cymaticId.
 */
using Newtonsoft.Json;

namespace Galvetix.Welnotra.App.Cymathesia
{
    public class CymaticSelectionData
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("cymaticId")]
        public string CymaticId;
    }
}
