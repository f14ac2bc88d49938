/*
 * Keeps a private List copy and exposes only reads, Find and FindAll. The implicit conversion lets
 * a List be passed where this type is expected, and it copies that list on each conversion.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Galvetix.Welnotra.Utils.ReadOnly
{
    /// <summary>
    /// A fixed list: it copies its items when made, so later changes to the source don't show.
    /// </summary>
    public class ReadOnlyList<T> : IReadOnlyList<T>
    {
        public static readonly ReadOnlyList<T> Empty = new ReadOnlyList<T>(Array.Empty<T>());

        private readonly List<T> _items;

        public ReadOnlyList(IEnumerable<T> items)
        {
            _items = new List<T>(items);
        }

        public static implicit operator ReadOnlyList<T>(List<T> items) => new ReadOnlyList<T>(items);

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public T Find(Predicate<T> predicate) => _items.Find(predicate);

        /// <summary>
        /// FindAll returns a new list, so changes to the result leave this one as it was.
        /// </summary>
        public List<T> FindAll(Predicate<T> predicate) => _items.FindAll(predicate);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
