using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galvetix.Welnotra.Domain.DataStructs
{
}
