/*
 * Fixed-size ring buffer. Push overwrites the oldest slot once every slot has been used, and Get
 * reads values back by age counted from the newest. GetArrayCopy returns the whole contents in age
 * order.
 */
namespace ZalmeMex.Helpers
{
    public class CircularArray<T>
    {
        #region Private Members

        private readonly T[] _baseArray;

        /// <summary>
        /// Next slot to write, from 0 to length; it only wraps to 0 at the next Push.
        /// </summary>
        private int _head;
        private bool _isFilled;

        #endregion

        /// <summary>
        /// Create a new instance
        /// </summary>
        public CircularArray(int length)
        {
            _baseArray = new T[length];
        }

        public T[] GetArrayCopy()
        {
            var copy = new T[_baseArray.Length];
            // Starts at the next write slot, so the copy runs from oldest to newest; before the
            // buffer fills, unwritten default slots come first.
            var offset = _head;
            for (var i = 0; i < _baseArray.Length; i++)
            {
                offset = offset % _baseArray.Length;
                copy[i] = _baseArray[offset];
                offset++;
            }
            return copy;
        }

        public T[] BaseArray
        {
            get { return _baseArray; }
        }

        public bool IsFilled
        {
            get { return _isFilled; }
        }

        public void Push(T value)
        {
            if (!_isFilled && _head == _baseArray.Length -1)
            {
                _isFilled = true;
            }
            _head = _head%_baseArray.Length;
            _baseArray[_head] = value;
            _head++;            
        }

        public T Get(int indexBackFromHead)
        {
            // 0 is the newest value; with length 4 and _head 1, Get(2) gives -2, which wraps to
            // slot 2. The valid range is 0 to length-1.
            var index = (_head - indexBackFromHead) - 1;
            index = index < 0 ? index + _baseArray.Length : index;
            index = index % _baseArray.Length;
            return _baseArray[index];
        }

    }
}
