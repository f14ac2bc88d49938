using System;
using System.Linq;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.StateManagement.CellStructure.Interface;

namespace Galvetix.Welnotra.StateManagement.CellStructure
{
    public static class CellExtensions
    {
        /// <summary>
        /// A cell of f applied to this cell's value, recomputed whenever that value changes.
        /// </summary>
        public static Cell<TResult> Map<TResult, T>(this Cell<T> cell, Func<T, TResult> f,
            Func<TResult, TResult, bool> equals = null)
        {
            // f runs once here and again each time the source changes. The source's Children keeps
            // the new cell until the cell is disposed.
            return new DerivedCell<TResult>(cell.Tree, () => f(cell.Value), equals, cell);
        }

        public static Cell<TResult> Join<T1, T2, TResult>(this Cell<T1> a, Cell<T2> b,
            Func<T1, T2, TResult> f, Func<TResult, TResult, bool> equals = null)
        {
            // The result belongs to a's tree. Its rank is above both sources, so it is recomputed
            // after both within one change.
            return new DerivedCell<TResult>(a.Tree, () => f(a.Value, b.Value), equals, a, b);
        }

        public static Cell<TResult> Join<T1, T2, T3, TResult>(this Cell<T1> a, Cell<T2> b, Cell<T3> c,
            Func<T1, T2, T3, TResult> f, Func<TResult, TResult, bool> equals = null)
        {
            return new DerivedCell<TResult>(a.Tree, () => f(a.Value, b.Value, c.Value), equals, a, b, c);
        }

        public static Cell<TResult> Join<T1, T2, T3, T4, TResult>(this Cell<T1> a, Cell<T2> b, Cell<T3> c,
            Cell<T4> d, Func<T1, T2, T3, T4, TResult> f, Func<TResult, TResult, bool> equals = null)
        {
            return new DerivedCell<TResult>(a.Tree, () => f(a.Value, b.Value, c.Value, d.Value), equals,
                a, b, c, d);
        }

        /// <summary>
        /// Update joins a transaction that is already running, or runs in a transaction of its own.
        /// </summary>
        public static void Toggle(this CellSink<bool> sink) => sink.Update(!sink.Value);

        public static void ToggleTransaction(this CellSink<bool> sink) => sink.UpdateTransaction(!sink.Value);

        /// <summary>
        /// Calls the action once after each transaction in which any of the streams changed.
        /// Disposing the returned stream ends that.
        /// </summary>
        public static Stream SubscribeAll(Action action, bool callNow, params IStream[] streams)
        {
            // A stream that is not a Stream makes Cast throw. An empty argument list throws at
            // sources[0].
            var sources = streams.Cast<Stream>().ToArray();
            // The merged stream ranks above all the given streams, so a single subscriber call
            // covers any number of them changing.
            var merged = new MergedStream(sources[0].Tree, sources);
            merged.Subscribe(action, callNow);
            return merged;
        }

        private class DerivedCell<T> : Cell<T>
        {
            private readonly Func<T> _compute;

            public DerivedCell(CellTree tree, Func<T> compute, Func<T, T, bool> equals, params Stream[] sources)
                : base(tree, equals, sources)
            {
                _compute = compute;
                // This uses Init rather than Set, so the first computed value counts as no change
                // and notifies nobody.
                Init(compute());
            }

            /// <summary>
            /// Set compares the result with the last value. An equal result stops the change at
            /// this cell.
            /// </summary>
            internal override bool Recompute() => Set(_compute());
        }

        private class MergedStream : Stream
        {
            public MergedStream(CellTree tree, Stream[] sources) : base(tree, sources) { }

            /// <summary>
            /// This stream has no value to compare, so every recompute counts as a change. That
            /// puts it on the changed list whenever any source changes.
            /// </summary>
            internal override bool Recompute() => true;
        }
    }
}
