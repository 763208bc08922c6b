/*
 * Finds where a byte pattern first occurs in an array by comparing it at each start index; the
 * shorter overloads pass count 0, which means search to the end.
 */
namespace ZalmeMex.Collections
{
    /// <summary>
    /// Extension methods specific to arrays.
    /// </summary>
    public static class ArrayExtension
    {
        public static int GetIndexOf(this byte[] inList, byte[] find, int from, int count)
        {
            var j = find.Length;

            if (count == 0)
            {
                count = inList.Length - from;
            }

            // Last start with room for the whole pattern: length 10, pattern 3, from 2, count 0
            // gives count 8 and max 7, so starts 2 through 7 are tried.
            var max = from + count - j;
            for (var i = from; i <= max; i++)
            {
                int k;
                for (k = 0; k < j && inList[i + k] == find[k]; k++) ;
                if (k == j)
                    return i;
            }
            return -1;
        }

        public static int GetIndexOf(this byte[] inList, byte[] find, int from)
        {
            return GetIndexOf(inList, find, from, 0);
        }

        /// <summary>
        /// Searches the whole array.
        /// </summary>
        public static int GetIndexOf(this byte[] inList, byte[] find)
        {
            return GetIndexOf(inList, find, 0, 0);
        }
    }
}
