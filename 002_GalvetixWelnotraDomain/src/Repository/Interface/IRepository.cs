/*
 * A serializable repository that can produce a copy of itself through Clone.
 */
using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Interface
{
    public interface IRepository : ISerializable
    {
        IRepository Clone();
    }
}
