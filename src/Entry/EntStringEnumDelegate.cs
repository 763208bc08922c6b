/*
 * Read-only enumerated text value whose current T comes from a delegate on each read and is mapped
 * to text through a dictionary, as in EntStringEnum. Validity comes from an optional delegate and
 * is Valid without one; while it is not Valid, ValueString and ValueIStr return the not-available
 * marker. Numeric ids are the keys converted with Convert.ToInt32.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
    public class EntStringEnumDelegate<T> : IEntryEnum<T>,
                                            IEntEnumDico where T : IConvertible
    {
        public delegate T ReadValueDelegate();

        public delegate EEntState ReadEntstateDelegate();

        readonly EntBoolDelegate.ReadEntstateDelegate _getEntState;

        EntStringEnumDelegate<T>.ReadValueDelegate _getValue;
        protected Dictionary<T, IStrPtr> MappingDictionary;

        public EntStringEnumDelegate(EntStringEnumDelegate<T>.ReadValueDelegate getValue,
                                     Dictionary<T,
                                     IStrPtr> mappingDictionary)
        {
            _getValue = getValue;
            MappingDictionary = mappingDictionary;
        }

        public EntStringEnumDelegate(EntStringEnumDelegate<T>.ReadValueDelegate getValue,
                                     Dictionary<T,
                                     IStrPtr> mappingDictionary,
                                     EntBoolDelegate.ReadEntstateDelegate delState)
        {
            _getValue = getValue;
            MappingDictionary = mappingDictionary;
            _getEntState = delState;
        }

        public T Value
        {
            // No value is stored, so every read calls the delegate.
            get { return _getValue(); }
        }

        public EEntState EntState
        {
            get
            {
                if (_getEntState != null)
                {
                    return _getEntState();
                }
                return EEntState.Valid;
            }
        }

        public object Obj
        {
            // Boxes the numeric id of whatever value the delegate returns at this moment.
            get { return Convert.ToInt32(Value); }
        }

        public Dictionary<int, string> GetEnumDico()
        {
            // Builds a new dictionary on each call. Two keys with the same numeric id make Add
            // throw an ArgumentException.
            var rez = new Dictionary<int, string>();
            foreach (KeyValuePair<T, IStrPtr> pair in MappingDictionary)
            {
                rez.Add(Convert.ToInt32(pair.Key),
                        pair.Value.Str);
            }
            return rez;
        }

        public string ValueString
        {
            get
            {
                if (EntState != EEntState.Valid)
                {
                    return EntryHelper.NotAvailable;
                }
                // The delegate is called twice when the value is mapped, once for the lookup test
                // and once for the indexer. An unmapped value shows as "Error".
                return MappingDictionary.ContainsKey(Value) ? MappingDictionary[Value].Str : "Error";
            }
        }

        public IStrPtr ValueIStr
        {
            get
            {
                if (EntState != EEntState.Valid)
                {
                    return EntryHelper.NotAvailablePtr;
                }
                // Pointer form of ValueString, using the shared error pointer for an unmapped
                // value.
                return MappingDictionary.ContainsKey(Value) ? MappingDictionary[Value] : CStrGeneric.Error;
            }
        }
    }
}
