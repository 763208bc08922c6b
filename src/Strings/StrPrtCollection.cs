using System;
namespace ZalmeMex.Strings
{
    public class StrPrtCollection : System.Collections.ObjectModel.KeyedCollection<String, StrPtr>
    {
        protected override string GetKeyForItem(StrPtr item)
        {
            return item.Str;
        }
    }
}
