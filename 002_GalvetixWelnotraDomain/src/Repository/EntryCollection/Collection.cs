using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.EntryCollection
{
    /// <summary>
    /// The entries of one kind, in order, found by their ids.
    /// </summary>
    public class Collection<TId, TEntry> : IEnumerable<TEntry>, ISerializable, IEquatable<Collection<TId, TEntry>>
        where TId : Id where TEntry : IEntry
    {
        private readonly List<TEntry> _entries = new List<TEntry>();
        private readonly Dictionary<Id, TEntry> _byId = new Dictionary<Id, TEntry>();

        public int Count => _entries.Count;
        public int Version => 1;

        public IReadOnlyList<TEntry> Values => _entries;
        public IEnumerable<TId> Ids => _entries.Select(e => (TId)e.Id);

        public Collection() { }

        public Collection(IEnumerable<TEntry> entries)
        {
            AddRange(entries);
        }

        /// <summary>
        /// Throws KeyNotFoundException when no entry has the id.
        /// </summary>
        public TEntry this[TId id] => _byId[id];

        public TEntry this[int index] => _entries[index];

        /// <summary>
        /// The entry with the id, or null (default) when there is none.
        /// </summary>
        public TEntry Get(TId id) => id != null && _byId.TryGetValue(id, out var entry) ? entry : default;

        public bool Contains(Id id) => id != null && _byId.ContainsKey(id);

        public int IndexOf(TId id) => _entries.FindIndex(e => e.Id.Equals(id));

        /// <summary>
        /// Throws ArgumentException when an entry with the same id is already held.
        /// </summary>
        public void Add(TEntry entry) => Insert(_entries.Count, entry);

        public void AddRange(IEnumerable<TEntry> entries)
        {
            foreach (var entry in entries) Add(entry);
        }

        public void Insert(int index, TEntry entry)
        {
            _byId.Add(entry.Id, entry);
            _entries.Insert(index, entry);
        }

        public bool Remove(TId id)
        {
            if (!_byId.Remove(id, out var entry)) return false;
            _entries.Remove(entry);
            return true;
        }

        /// <summary>
        /// Takes the entry out and puts it back at index, counted without it.
        /// </summary>
        public void Move(TId id, int index)
        {
            var entry = _byId[id];
            _entries.Remove(entry);
            _entries.Insert(index, entry);
        }

        public void Clear()
        {
            _entries.Clear();
            _byId.Clear();
        }

        public IEnumerator<TEntry> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Equals(Collection<TId, TEntry> other) => other != null && _entries.SequenceEqual(other._entries);
        public override bool Equals(object obj) => obj is Collection<TId, TEntry> other && Equals(other);
        public override int GetHashCode() => _entries.Count;

        public void Serialize(IStreamWriter writer) => writer.WriteListSerializable(_entries);

        public static Collection<TId, TEntry> Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new Collection<TId, TEntry>(reader.ReadListSerializable<TEntry>());
            throw new UnsupportedVersionException();
        }
    }
}
