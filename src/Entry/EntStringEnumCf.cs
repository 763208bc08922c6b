/*
 * Writable form of the enumerated text value. SetFromString turns text into a T through Convert,
 * runs the optional Precheck on it, stores it and raises OnChange. Text can name a value either by
 * its mapped text or by its numeric id, and ListOfChoices offers the mapped texts for selection.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
    public class EntStringEnumCf<T> : EntStringEnum<T>,
                                      IEntryW,
                                      IListOfChoice,
                                      IOnChange,
                                      IPreCheck<T>,
                                      IEntryConvertible<T> where T : IConvertible
    {
        public DelOnChange OnChange { get; set; }
        public DelPreCheck<T> Precheck { get; set; }

        public EntStringEnumCf(T value,
                               Dictionary<T, IStrPtr> mappingDictionary,
                               DelOnChange onchange) : base(value, mappingDictionary)
        {
            MappingDictionary = mappingDictionary;
            OnChange = onchange;
        }

        /// <summary>
        /// A setting with no change callback.
        /// </summary>
        public EntStringEnumCf(T value,
                               Dictionary<T, IStrPtr> mappingDictionary) : this(value, mappingDictionary, null)
        {
        }

        public bool Convert(string value,
                            ref T converted)
        {
            // Pairs are tried in dictionary order, and a key with id 2 and text "Auto" is found by
            // either "Auto" or "2". The first pair matching either form wins, so a text that
            // equals another key's id resolves to whichever pair comes first.
            foreach (KeyValuePair<T, IStrPtr> pair in MappingDictionary)
            {
                // The numeric id is the key converted to an integer, as EntStringEnum gives it.
                if (pair.Value.Str == value || System.Convert.ToInt32(pair.Key).ToString() == value)
                {
                    converted = pair.Key;
                    return true;
                }
            }
            return false;
        }

        public SomeEnum.SetValueCode SetFromString(string value)
        {
            try
            {
                // default(T) is only a placeholder and is never stored unless Convert finds a
                // match.
                T converted = default(T);
                if (Convert(value,
                            ref converted))
                {
                    if (Precheck != null)
                    {
                        // The check sees the converted value, not the text. A failing code is
                        // returned with Value unchanged.
                        SomeEnum.SetValueCode precheckRes = Precheck(converted);
                        if (!SomeEnum.SetValueSuccess(precheckRes))
                        {
                            return precheckRes;
                        }
                    }
                    Value = converted;
                    // OnChange runs on every accepted set, including one that stores the same
                    // value again.
                    if (OnChange != null)
                    {
                        OnChange();
                    }
                    return SomeEnum.SetValueCode.Ok;
                }
            }
            catch
            {
            }
            // Reached when no mapping matches or when Convert, Precheck or OnChange throws, since
            // all exceptions are swallowed. If OnChange threw, Value has already been changed.
            return SomeEnum.SetValueCode.BadArgument;
        }

        /// <summary>
        /// Returns the texts in the dictionary's enumeration order, rebuilt on every read.
        /// </summary>
        public List<string> ListOfChoices
        {
            get
            {
                var rez = new List<string>();
                foreach (IStrPtr value in MappingDictionary.Values)
                {
                    rez.Add(value.Str);
                }
                return rez;
            }
        }
    }
}
