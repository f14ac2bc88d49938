/*
 * Carries one server reply as a type string and a data string, both set once by Newtonsoft.Json
 * through the marked constructor.
 */
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    public class ServerResponseDTO
    {
        public string type { get; }
        public string data { get; }
        
        [JsonConstructor]
        public ServerResponseDTO(string type, string data)
        {
            this.type = type;
            this.data = data;
        }
    }
}
