/*
 * Keeps string pointers in a collection looked up by their I18 key, and places each new item so
 * keys stay in ascending ordinal order.
 */
namespace ZalmeMex.Features.Strings
{
    using System;
    using System.Collections.ObjectModel;

    public class StrPrtCollectionByI18 : KeyedCollection<string, StrPtr>
    {
        protected override string GetKeyForItem(StrPtr item)
        {
            return item.I18;
        }


        protected override void InsertItem(int index, StrPtr item)
        {
            // A null item is dropped without error rather than added.
            if (item == null) return;
            var indexToInsert = index;
            for (int i = 0; i < Count; i++)
            {

                var strPt = this[i];
                // Example: with keys "a" and "c", adding "b" stops at i = 1 and goes before "c";
                // the caller's index is used only when no key is greater.
                if (String.CompareOrdinal(item.I18, strPt.I18) < 0)
                {
                    indexToInsert = i;
                    break;
                }
            }
            
            base.InsertItem(indexToInsert, item);
        }
    }
}
