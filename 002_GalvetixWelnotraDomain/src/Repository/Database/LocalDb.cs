using System;
using System.IO;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Utils.Serialization;
using RSG;

namespace Galvetix.Welnotra.Domain.Repository.Database
{
    /// <summary>
    /// A db kept in a file: Commit writes the repository there, as the Serializer writes it.
    /// </summary>
    public class LocalDb<T> : MemoryDb<T> where T : IRepository
    {
        private readonly string _path;

        private LocalDb(string path, T repository) : base(repository)
        {
            _path = path;
        }

        /// <summary>
        /// Reads the repository saved at path, or starts from fallback when there is no file. A
        /// file that cannot be read rejects the promise.
        /// </summary>
        public static IPromise<IDb<T>> Load(string path, T fallback)
        {
            try
            {
                var repository = File.Exists(path) ? Serializer.Deserialize<T>(File.ReadAllBytes(path)) : fallback;
                return Promise<IDb<T>>.Resolved(new LocalDb<T>(path, repository));
            }
            catch (Exception e)
            {
                return Promise<IDb<T>>.Rejected(e);
            }
        }

        protected override void Store(byte[] data) => File.WriteAllBytes(_path, data);
    }
}
