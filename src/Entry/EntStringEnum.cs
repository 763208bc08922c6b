/*
 * Enumerated value shown as text. A dictionary maps each value of T to an interned text pointer,
 * and the members read that mapping in both directions. T values are turned into integers with
 * Convert.ToInt32, giving the numeric ids used by Obj, ObjInt, GetEnumDico and the Init methods.
 * Validity comes from an optional delegate and counts as Valid when none is given; while it is not
 * Valid, the text members return the not-available marker instead of the mapping.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
    public class EntStringEnum<T> : IEntryEnum<T>,
                                    IEntEnumDico where T : IConvertible
    {
        /// <summary>
        /// Holds the caller's dictionary by reference rather than a copy, so later changes to it
        /// show up here.
        /// </summary>
        protected Dictionary<T, IStrPtr> MappingDictionary;

        public delegate EEntState ReadEntstateDelegate();

        readonly EntBoolDelegate.ReadEntstateDelegate _getEntState;

        T _value;

        public EntStringEnum(T value,
                             Dictionary<T,
                             IStrPtr> mappingDictionary)
        {
            Value = value;
            MappingDictionary = mappingDictionary;
        }

        public EntStringEnum(T value,
                             Dictionary<T,
                             IStrPtr> mappingDictionary,
                             EntBoolDelegate.ReadEntstateDelegate delState)
        {
            Value = value;
            MappingDictionary = mappingDictionary;
            _getEntState = delState;
        }

        public T Value
        {
            get => this._value;
            set => this._value = value;
        }

        /// <summary>
        /// Read-only here. With a delegate, its result is used on every read; without one, the
        /// state is always Valid.
        /// </summary>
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
            // For an enum T this is its underlying number, so a member declared as 2 boxes as 2.
            get { return Convert.ToInt32(Value); }
        }

        /// <summary>
        /// Builds a new id-to-text dictionary on each call. If two keys convert to the same
        /// integer, Add throws an ArgumentException.
        /// </summary>
        public Dictionary<int, string> GetEnumDico()
        {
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
                // A value with no entry in the mapping shows as "Error" rather than throwing.
                return MappingDictionary.ContainsKey(Value) ? MappingDictionary[Value].Str : "Error";
            }
        }

        public IStrPtr ValueStringPtr
        {
            get
            {
                if (EntState != EEntState.Valid)
                {
                    return EntryHelper.NotAvailablePtr;
                }
                // Same lookup as ValueString but returns the text pointer, with a shared error
                // pointer for unmapped values.
                return MappingDictionary.ContainsKey(Value) ? MappingDictionary[Value] : CStrGeneric.Error;
            }
        }

        public int ObjInt
        {
            get { return Convert.ToInt32(Value); }
        }

        /// <summary>
        /// Linear search by numeric id that takes the first key whose id equals id. On no match,
        /// Value is left as it was and false is returned.
        /// </summary>
        public bool InitFromId(int id)
        {
            foreach (T k in MappingDictionary.Keys)
            {
                int val = Convert.ToInt32(k);
                if (val == id)
                {
                    Value = k;
                    return true;
                }
            }
            return false;
        }

        public SomeEnum.SetValueCode InitFromStateNumString(string value)
        {
            try
            {
                int val = 0;
                // The number is accepted over the whole int range, so only the mapping decides
                // whether it is known. For example, "7" fails when no key converts to 7.
                if (value.TryParseAndWriteInt(ref val,
                                              true,
                                              int.MinValue,
                                              int.MaxValue))
                {
                    foreach (KeyValuePair<T, IStrPtr> pair in MappingDictionary)
                    {
                        if (val == Convert.ToInt32(pair.Key))
                        {
                            Value = pair.Key;
                            return SomeEnum.SetValueCode.Ok;
                        }
                    }
                }
                return SomeEnum.SetValueCode.BadArgument;
            }
            catch
            {
                // Any exception from parsing or conversion is also reported as BadArgument.
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        public SomeEnum.SetValueCode InitFromString(string value)
        {
            try
            {
                // Compares the text exactly and case-sensitively with each mapped text and takes
                // the first match in dictionary order.
                foreach (KeyValuePair<T, IStrPtr> pair in MappingDictionary)
                {
                    if (value == pair.Value.Str)
                    {
                        Value = pair.Key;
                        return SomeEnum.SetValueCode.Ok;
                    }
                }
                return SomeEnum.SetValueCode.BadArgument;
            }
            catch
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }
    }
}
