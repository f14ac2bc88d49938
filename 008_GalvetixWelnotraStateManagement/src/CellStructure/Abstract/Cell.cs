using System;
using System.Collections.Generic;

namespace Galvetix.Welnotra.StateManagement.CellStructure.Abstract
{
    /// <summary>
    /// A stream that holds a value. A new value that the cell's equality finds equal to the old
    /// one is no change: the value is kept and nothing downstream hears of it.
    /// </summary>
    public abstract class Cell<T> : Stream
    {
        private readonly Func<T, T, bool> _equals;
        private T _value;
        private T _prevValue;
        private long _changedIn;

        public T Value => _value;

        /// <summary>
        /// The value before the latest transaction (or the one whose subscribers are being
        /// called), when this cell changed in it; otherwise the current value.
        /// </summary>
        public T PrevValue =>
            _changedIn == Tree.TransactionId || _changedIn == Tree.NotifyingId ? _prevValue : _value;

        protected Cell(CellTree tree, Func<T, T, bool> equals, params Stream[] sources)
            : base(tree, sources)
        {
            _equals = equals ?? EqualityComparer<T>.Default.Equals;
        }

        /// <summary>
        /// Sets the first value, which is no change.
        /// </summary>
        protected void Init(T value)
        {
            _value = value;
            _prevValue = value;
        }

        protected bool Set(T value)
        {
            if (_equals(_value, value))
            {
                return false;
            }

            if (_changedIn != Tree.TransactionId)
            {
                _changedIn = Tree.TransactionId;
                _prevValue = _value;
            }

            _value = value;
            return true;
        }
    }
}
