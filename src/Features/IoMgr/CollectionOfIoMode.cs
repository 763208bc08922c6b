/*
 * Keeps links keyed by their config string, so adding a link whose key already exists replaces the
 * earlier one instead of throwing as Dictionary.Add would. GetListOfKeys builds the selectable
 * choices in this order: the empty string, the default name, then every stored key.
 */
using System.Collections.Generic;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class CollectionOfIoMode<T> : Dictionary<string, IoModeLk<T>> where T : IEntry
    {
        private readonly string _defaultValue;

        public CollectionOfIoMode(string defaultValue)
        {
            _defaultValue = defaultValue;
        }

        public new void Add(IoModeLk<T> ioMode)
        {
            var key = ioMode.ToConfigString();
            if (ContainsKey(key)) Remove(key);
            base.Add(ioMode.ToConfigString(), ioMode);
        }

        public List<string> GetListOfKeys()
        {
            var var = new List<string>();
            //We prefer add "" instead of "Custom", because empty should mean that nothing is wired by wee should not change it
            var.Add("");
            var.Add(_defaultValue);
            foreach (var key in Keys) var.Add(key);
            return var;
        }

        public void CleanUpForRemovedEqu()
        {
            var listToRemove = new List<string>();
            // Keys are gathered first and removed afterwards because removing from a Dictionary
            // while enumerating it throws.
            foreach (var loKeyValue in this) 
                if (loKeyValue.Value.Equ != null) 
                    if (loKeyValue.Value.Equ.MustBeRemoved == true) 
                        listToRemove.Add(loKeyValue.Key);
            foreach (var key in listToRemove) Remove(key);
        }
    }
}
