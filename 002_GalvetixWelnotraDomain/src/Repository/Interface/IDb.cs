/*
 * Holds a repository in a ThreadSafe wrapper, with promise-based commit and rollback and a change
 * event passing the database.
 */
using System; using Galvetix.Welnotra.Utils.Threading;
using RSG;

namespace Galvetix.Welnotra.Domain.Repository.Interface
{
    public interface IDb<T> : IDisposable where T : IRepository
    {
        ThreadSafe<T> Repository { get; }

        event Action<IDb<T>> ChangedEvent;

        IPromise Commit();

        IPromise Rollback();
    }
}
