/*
 * Server reply with a vibe number, a subscribed flag and nested share data; Newtonsoft.Json builds
 * it through the marked constructor.
 */
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    public class VibeDTO
    {
        public ShareDTO shared { get; }
        public int vibe { get; }
        public bool subscribed { get; }

        [JsonConstructor]
        public VibeDTO(ShareDTO shared, int vibe, bool subscribed)
        {
            this.shared = shared;
            this.vibe = vibe;
            this.subscribed = subscribed;
        }
    }
}
