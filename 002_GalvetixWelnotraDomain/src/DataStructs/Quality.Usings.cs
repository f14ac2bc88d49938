using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galvetix.Welnotra.Domain.DataStructs
{
}
