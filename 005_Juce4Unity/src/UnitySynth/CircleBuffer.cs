/*
 * Passes values from one producer thread to one consumer thread through a fixed array. Write spins
 * while the buffer is full, and Read spins while it is empty, giving up when a CancellationToken
 * is cancelled. Resize empties the buffer.
 */
using System;

namespace Juce4Unity.UnitySynth
{
    /// <summary>
    /// Single-reader, single-writer ring buffer that busy-waits; index and _writeLoop updates are made
    /// under a short lock. _writeLoop tells a full buffer apart from an empty one when both indexes are equal.
    /// </summary>
    public class CircleBuffer<T>
    {
        private T[] _buffer;
        private volatile int _readIndex;
        private volatile int _writeIndex;

        private volatile bool _writeLoop;
        private readonly object _sync = new object();

        public int Length => _buffer.Length;

        public CircleBuffer(int capacity)
        {
            _buffer = new T[capacity];
        }

        public void Resize(int newCapacity)
        {
            // Resizing discards every unread value: all slots are cleared, and both indexes and
            // the wrap flag are reset to empty.
            Array.Resize(ref _buffer, newCapacity);
            Array.Clear(_buffer, 0, _buffer.Length);
            _writeIndex = 0;
            _readIndex = 0;
            _writeLoop = false;
        }

        public void Write(T value)
        {
            WaitForReader();
            lock (_sync)
            {
                // With capacity 4, writing slot 3 moves the index to 4, which wraps to 0 and sets
                // _writeLoop; if the reader is still at 0, the buffer is now full.
                _buffer[_writeIndex++] = value;
                if (_writeIndex >= _buffer.Length)
                {
                    _writeLoop = true;
                    _writeIndex = 0;
                }
            }
        }

        public bool Read(out T value, CancellationToken cancellationToken = null)
        {
            if (!WaitForWriter(cancellationToken))
            {
                value = default;
                return false;
            }
            T result;
            lock (_sync)
            {
                result = _buffer[_readIndex++];
                if (_readIndex >= _buffer.Length)
                {
                    // The reader wrapping clears _writeLoop, so equal indexes mean empty again.
                    _readIndex = 0;
                    _writeLoop = false;
                }
            }
            value = result;
            return true;
        }

        private void WaitForReader()
        {
            // Spins without sleeping or yielding until the reader frees a slot.
            do
            {
                
            } while (_writeLoop && _writeIndex == _readIndex);
        }

        private bool WaitForWriter(CancellationToken cancellationToken)
        {
            do
            {
                // Checked before each test of the indexes, so a token that is already cancelled
                // returns false even when data is waiting.
                if (cancellationToken != null && cancellationToken.Cancel)
                {
                    return false;
                }
            } while (!_writeLoop && _readIndex == _writeIndex);

            return true;
        }
    }
}
