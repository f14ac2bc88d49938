using System;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Utils.Serialization;
using Galvetix.Welnotra.Utils.Threading;
using RSG;

namespace Galvetix.Welnotra.Domain.Repository.Database
{
    /// <summary>
    /// A db kept in memory: Commit keeps the repository's serialized form, Rollback brings that
    /// form back as the repository.
    /// </summary>
    public class MemoryDb<T> : IDb<T> where T : IRepository
    {
        private readonly object _lock = new object();
        private byte[] _committed;

        public ThreadSafe<T> Repository { get; }

        public event Action<IDb<T>> ChangedEvent;

        public MemoryDb(T repository)
        {
            Repository = new ThreadSafe<T>(repository);
            _committed = Serializer.Serialize(repository);
        }

        public IPromise Commit()
        {
            try
            {
                lock (_lock)
                {
                    var data = Serializer.Serialize(Repository.Value);
                    Store(data);
                    _committed = data;
                }
            }
            catch (Exception e)
            {
                return Promise.Rejected(e);
            }

            ChangedEvent?.Invoke(this);
            return Promise.Resolved();
        }

        public IPromise Rollback()
        {
            try
            {
                lock (_lock) Repository.Value = Serializer.Deserialize<T>(_committed);
            }
            catch (Exception e)
            {
                return Promise.Rejected(e);
            }

            ChangedEvent?.Invoke(this);
            return Promise.Resolved();
        }

        /// <summary>
        /// Keeps a committed form; the memory db needs nothing beyond the copy it holds.
        /// </summary>
        protected virtual void Store(byte[] data)
        {
        }

        public void Dispose()
        {
        }
    }
}
