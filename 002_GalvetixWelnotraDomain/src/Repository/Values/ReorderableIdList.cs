/*
 * Wraps a private list of ids that callers add to, insert into, remove from and reorder. The list
 * compares, hashes and serializes by its contents in order. Duplicates are not refused, so Remove
 * and Move act on the first match only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// An ordered list of ids whose order the user can change.
    /// </summary>
    public class ReorderableIdList<T> : IDList<T> where T : Id
    {
        private readonly List<T> _ids;

        public T this[int index] => _ids[index];
        public int Count => _ids.Count;
        public int Version => 1;

        public ReorderableIdList() : this(Enumerable.Empty<T>()) { }

        public ReorderableIdList(IEnumerable<T> ids)
        {
            _ids = ids.ToList();
        }

        public int IndexOf(T id) => _ids.IndexOf(id);
        public bool Contains(T id) => _ids.Contains(id);
        public void Add(T id) => _ids.Add(id);
        public void Insert(int index, T id) => _ids.Insert(index, id);
        public bool Remove(T id) => _ids.Remove(id);

        /// <summary>
        /// Takes id out and puts it back at index, counted in the list without it.
        /// </summary>
        public void Move(T id, int index)
        {
            // Example: in [a, b, c], Move(a, 2) first removes a to get [b, c], then inserts at 2,
            // giving [b, c, a]. The index is counted after the removal, so the largest valid index
            // is Count - 1. If id is absent, Remove does nothing and id is inserted anyway.
            _ids.Remove(id);
            _ids.Insert(index, id);
        }

        public IEnumerator<T> GetEnumerator() => _ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Equals(IDList<T> other) => other != null && this.SequenceEqual(other);
        public override bool Equals(object obj) => obj is IDList<T> other && Equals(other);
        public override int GetHashCode() => _ids.Count;

        public void Serialize(IStreamWriter writer) => writer.WriteListSerializable(_ids);

        public static ReorderableIdList<T> Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new ReorderableIdList<T>(reader.ReadListSerializable<T>());
            throw new UnsupportedVersionException();
        }
    }
}
