using System.Runtime.CompilerServices;

namespace ZalmeMex.Features.Debug
{
    /// <summary>
    /// Fixed-size ring buffer. Push overwrites the oldest slot once all slots are used.
    /// </summary>
    public class CircularArray<T>
    {

        readonly T[] _baseArray;

        // Variable which points to the head postion of the circular queue where the data will be added.
        int _head;

        // Variable to keep track whether array has been filled with data once.
        bool _isFilled;


        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CircularArray(int length)
        {
            _baseArray = new T[length];
        }


        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T[] GetArrayCopy()
        {
            T[] arrayCopy = new T[_baseArray.Length];

            // _head points at the oldest entry once the buffer has wrapped, so copying starts
            // there and yields the lines from oldest to newest; unused slots come out as default
            // values.
            int i = _head;

            for (int loop = 0; loop < _baseArray.Length; loop++)
            {
                // The head may equal the length right after a push, so it is wrapped before
                // indexing.
                i %= _baseArray.Length;
                arrayCopy[loop] = _baseArray[i];
                i++;
            }

            return arrayCopy;
        }

        public T[] BaseArray
        {
            // please keep the NoInlining to ease debugging
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _baseArray;
            }
        }

        public bool IsFilled
        {
            // please keep the NoInlining to ease debugging
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isFilled;
            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Push(T value)
        {
            // Set when the last slot is about to be written; for example with length 3 it becomes
            // true on the third push.
            if (!_isFilled && _head == _baseArray.Length - 1)
            {
                _isFilled = true;
            }

            // The head is wrapped lazily here, not after the increment, which is why it can equal
            // the array length between pushes.
            _head %= _baseArray.Length;

            _baseArray[_head] = value;

            _head++;
        }
    }
}
