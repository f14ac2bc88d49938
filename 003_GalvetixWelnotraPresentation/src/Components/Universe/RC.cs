using System.Collections;
using System.Threading;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Universe
{
    /// <summary>
    /// A copy on write concurrent structure.
    /// Alternative made because UniTask's AutoResetUniTaskCompletionSource sucks
    /// </summary>
    /// <typeparam name="T">The type to contain</typeparam>
    public class RC<T>
    {
        private T _data;
        private int _refs;

        public RC(T data)
        {
            _data = data;
        }

        /// <summary>
        /// Retreives a concurrent read only resource
        /// This method may be called by any thread, but should not be called by the writing thread
        /// </summary>
        public RCData<T> Read()
        {
            Interlocked.Increment(ref _refs);
            return new(this);
        }

        /// <summary>
        /// Waits until all other references are given up before changing the underlying value.
        /// This method should only be called by the writing thread.
        /// </summary>
        public IEnumerator Write(T data)
        {
            // The new value is stored only after every reader handed out by Read has been
            // disposed; a reader that is never disposed keeps this coroutine waiting.
            yield return new WaitWhile(() => _refs > 0);
            _data = data;
        }

        public class RCData<Td> : System.IDisposable
        {
            private readonly RC<Td> _parent;

            public Td Data => _parent._data;

            public RCData(RC<Td> parent)
            {
                _parent = parent;
            }

            public void Dispose()
            {
                // Each reader must be disposed exactly once, since every Dispose lowers the count
                // that Write waits on.
                Interlocked.Decrement(ref _parent._refs);
            }
            
            /// <summary>
            /// Lets a reader be used where a plain value is expected; the value is read at the
            /// moment of conversion.
            /// </summary>
            public static implicit operator Td(RCData<Td> data) => data.Data;
        }
    }
}
