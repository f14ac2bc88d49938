using System;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;

namespace Galvetix.Welnotra.StateManagement.CellStructure
{
    /// <summary>
    /// A source cell: its value is set from outside.
    /// </summary>
    public class CellSink<T> : Cell<T>
    {
        public CellSink(CellTree tree, T initialValue, Func<T, T, bool> equals = null)
            : base(tree, equals)
        {
            Init(initialValue);
        }

        /// <summary>
        /// Sets the value in a transaction of its own, or in the one that is running.
        /// </summary>
        public void Update(T value)
        {
            Tree.Transact(() => UpdateTransaction(value));
        }

        /// <summary>
        /// Sets the value as part of the running transaction (one is opened if none runs).
        /// </summary>
        public void UpdateTransaction(T value)
        {
            Tree.Transact(() =>
            {
                if (Set(value))
                {
                    Tree.Changed(this);
                }
            });
        }

        internal override bool Recompute() => false;
    }
}
