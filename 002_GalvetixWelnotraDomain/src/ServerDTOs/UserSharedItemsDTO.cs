using System.Collections.Generic;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    /// <summary>
    /// One user's shared items; owned is true when they are the signed-in user's own.
    /// </summary>
    public class UserSharedItemsDTO
    {
        public UniverseUserDTO user { get; }
        public List<ShareDTO> items { get; }
        public bool owned { get; }

        [JsonConstructor]
        public UserSharedItemsDTO(UniverseUserDTO user, List<ShareDTO> items, bool owned)
        {
            this.user = user;
            this.items = items;
            this.owned = owned;
        }
    }
}
