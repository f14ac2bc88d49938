using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.StateManagement.CellStructure.Interface;

namespace Galvetix.Welnotra.StateManagement.CellStructure.Abstract
{
    /// <summary>
    /// A node of a CellTree. It knows the nodes derived from it, and is ranked above every node it
    /// derives from, so a change reaches each node after all of its sources are up to date.
    /// </summary>
    public abstract class Stream : IStream
    {
        private static long _nextId;

        private readonly List<Action> _subscribers = new List<Action>();
        private readonly Stream[] _sources;

        internal readonly List<Stream> Children = new List<Stream>();
        internal readonly long Id = ++_nextId;
        internal readonly int Rank;

        public CellTree Tree { get; }

        public bool Disposed { get; private set; }

        protected Stream(CellTree tree, params Stream[] sources)
        {
            Tree = tree;
            _sources = sources;
            Rank = sources.Length == 0 ? 0 : sources.Max(s => s.Rank) + 1;
            foreach (var source in sources)
            {
                source.Children.Add(this);
            }
        }

        public void Subscribe(Action action, bool callNow = false)
        {
            _subscribers.Add(action);
            if (callNow)
            {
                action();
            }
        }

        public void Unsubscribe(Action action)
        {
            _subscribers.Remove(action);
        }

        /// <summary>
        /// Calls the action once after each transaction in which this or any of the others
        /// changed. Disposing the returned stream ends that.
        /// </summary>
        public Stream SubscribeAll(Action action, bool callNow, params IStream[] others)
        {
            return CellExtensions.SubscribeAll(action, callNow, others.Prepend(this).ToArray());
        }

        /// <summary>
        /// Brings this node up to date with its sources; true when it changed.
        /// </summary>
        internal abstract bool Recompute();

        internal void Notify()
        {
            foreach (var subscriber in _subscribers.ToArray())
            {
                subscriber();
            }
        }

        public virtual void Dispose()
        {
            Disposed = true;
            _subscribers.Clear();
            foreach (var source in _sources)
            {
                source.Children.Remove(this);
            }
        }
    }
}
