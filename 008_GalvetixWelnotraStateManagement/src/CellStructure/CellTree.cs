using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;

namespace Galvetix.Welnotra.StateManagement.CellStructure
{
    /// <summary>
    /// Runs the transactions of a set of cells. A change updates every derived cell at once, each
    /// after all of its sources, so values read inside a transaction are current; subscribers of
    /// the cells that changed are called once, when the outermost transaction ends.
    /// </summary>
    public class CellTree
    {
        private readonly SortedSet<Stream> _pending = new SortedSet<Stream>(
            Comparer<Stream>.Create((a, b) => a.Rank != b.Rank ? a.Rank.CompareTo(b.Rank) : a.Id.CompareTo(b.Id)));
        private readonly List<Stream> _changed = new List<Stream>();
        private readonly HashSet<Stream> _changedSet = new HashSet<Stream>();
        private int _depth;

        /// <summary>
        /// Counts the outermost transactions begun.
        /// </summary>
        internal long TransactionId { get; private set; }

        /// <summary>
        /// The transaction whose subscribers are being called, which a subscriber's own
        /// transaction does not end.
        /// </summary>
        internal long NotifyingId { get; private set; }

        /// <summary>
        /// Nested calls join the transaction that is running.
        /// </summary>
        public void Transact(Action action)
        {
            if (_depth++ == 0)
            {
                TransactionId++;
            }

            try
            {
                action();
            }
            finally
            {
                if (--_depth == 0)
                {
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Records that the source changed and brings everything derived from it up to date.
        /// </summary>
        internal void Changed(Stream source)
        {
            MarkChanged(source);
            _pending.UnionWith(source.Children);
            while (_pending.Count > 0)
            {
                var next = _pending.Min;
                _pending.Remove(next);
                if (!next.Disposed && next.Recompute())
                {
                    MarkChanged(next);
                    _pending.UnionWith(next.Children);
                }
            }
        }

        private void MarkChanged(Stream stream)
        {
            if (_changedSet.Add(stream))
            {
                _changed.Add(stream);
            }
        }

        private void NotifyChanged()
        {
            var changed = _changed.OrderBy(s => s.Rank).ThenBy(s => s.Id).ToList();
            _changed.Clear();
            _changedSet.Clear();
            var outer = NotifyingId;
            NotifyingId = TransactionId;
            try
            {
                foreach (var stream in changed)
                {
                    if (!stream.Disposed)
                    {
                        stream.Notify();
                    }
                }
            }
            finally
            {
                NotifyingId = outer;
            }
        }
    }
}
