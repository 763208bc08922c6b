/*
 * Keeps the most recent values in a fixed-size ring, overwriting the oldest once full, and hands
 * them out oldest first. _head is the next slot to write and _count the number of valid slots;
 * together they locate the oldest entry as (_head - _count + Capacity) % Capacity. Pushes, clears,
 * snapshots and capacity changes all take one private lock.
 */
using System;

namespace ZalmeMex.Collections
{
    public class CircularArray<T>
    {
        #region Private Data

        private readonly object _lock;

        private T[] _buffer;


        private int _head;

        private int _count;

        #endregion

        #region Constructors

        public CircularArray(int capacity)
        {
            _lock = new object();
            _buffer = new T[capacity];
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Converts a circular array to a new array, while keeping the items order.
        /// </summary>
        public T[] GetArraySnapshot()
        {
            lock (_lock)
            {
                var array = new T[_count];

                // FIFO, _head is 1 after last push, to compute index of fist
                var first = (_head - _count + Capacity) % Capacity;

                // With capacity 4 after six pushes, _head is 2 and _count is 4, so first is 2 and
                // slots 2, 3, 0, 1 are copied in that order.
                for (var i = 0; i < _count; i++)
                {
                    array[i] = _buffer[(first + i) % Capacity];
                }

                return array;
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                Array.Clear(_buffer, 0, _buffer.Length);
                _head = 0;
                _count = 0;
            }
        }

        public void Push(T value)
        {
            lock (_lock)
            {
                _buffer[_head] = value;
                _head = (_head + 1) % _buffer.Length;
                // Once full, _count stays at capacity and the write above has replaced the oldest
                // value.
                if (_count < _buffer.Length)
                    ++_count;
            }
        }

        public int Capacity
        {
            get { return _buffer.Length; }
        }


        public int Count
        {
            get { return _count; }
        }


        public bool IsFull
        {
            get { return _count == Capacity; }
        }

        public void ChangeCapacity(int newCapacity, bool keepEntries)
        {
            if (newCapacity <= 0)
            {
                throw new ArgumentException("New capacity must be greater than zero.", nameof(newCapacity));
            }

            lock (_lock)
            {
                var newBuffer = new T[newCapacity];

                // keepCount will be min(Count, newCapacity)
                var keepCount = 0;
                if (keepEntries)
                {
                    keepCount = Math.Min(_count, newCapacity);

                    // Calculate the starting index for copying entries
                    var oldestEntryIndex = (_head - _count + Capacity) % Capacity;

                    // Copies starting from the oldest entry, so when shrinking, the oldest
                    // keepCount entries survive: a full ring A,B,C,D resized to 2 keeps A,B.
                    for (var i = 0; i < keepCount; i++)
                    {
                        newBuffer[i] = _buffer[(oldestEntryIndex + i) % Capacity];
                    }
                }

                // Update the buffer and the state
                _buffer = newBuffer;
                _count = keepCount;
                // When the new buffer is full this wraps to 0, so the next push overwrites the
                // oldest kept entry.
                _head = keepCount % newCapacity; // New index for next push
            }
        }

        #endregion
    }
}
