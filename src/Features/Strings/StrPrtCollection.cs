/*
 * Keeps StrPtr items keyed by their Str text, in ordinal order as they are inserted.
 */
using System.Collections.ObjectModel;

namespace ZalmeMex.Features.Strings
{
    public class StrPrtCollection : KeyedCollection<string, StrPtr>
    {
        
        protected override string GetKeyForItem(StrPtr item)
        {
            return item.Str;
        }

        protected override void InsertItem(int index, StrPtr item)
        {
            // Null items are dropped instead of being inserted.
            if (item == null) return;
            var newIndex = index;
            // Inserting "b" into "a","c" stops at i = 1, so "b" lands before "c"; if no text sorts
            // after it, the caller's index is kept, which for Add is the end.
            for (int i = 0; i < Count; i++)
            {
                var current = this[i];
                if (string.CompareOrdinal(item.Str, current.Str) < 0)
                {
                    newIndex = i;
                    break;
                }
            }
            base.InsertItem(newIndex, item);
        }
    }
}
