/*
 * Array helpers. ToArray copies a collection into a new array of its Count. Slice copies a run of
 * items, and the message parsers use it to cut the data bytes out of a frame.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.Modbus.Utility
{
    public static class CollectionUtility
    {
        public static T[] ToArray<T>(ICollection<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            var array = new T[collection.Count];
            collection.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// The size items from startIndex on.
        /// </summary>
        public static T[] Slice<T>(IList<T> collection, int startIndex, int size)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Example: for a 5-byte frame, Slice(frame, 3, 3) throws, since 3 + 3 > 5. A size of 0
            // at the end is allowed and gives an empty array.
            if (startIndex < 0 || size < 0 || startIndex + size > collection.Count)
            {
                throw new ArgumentOutOfRangeException("startIndex");
            }
            var result = new T[size];
            for (int i = 0; i < size; i++)
            {
                result[i] = collection[startIndex + i];
            }
            return result;
        }
    }
}
