/*
 * String setting that holds a list of integers written as comma-separated numbers and dash ranges,
 * such as "1,3-5". SetFromString parses the text with RecalculateMapping. Only when every part
 * parses within the configured bounds does it store the text, replace the number list and pass the
 * new list to the change callback. On any failure nothing changes and BadArgument is returned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
    public class EntStringCfWithRangeOfIntWithTrigger : EntString,
                                                        IEntryW
    {
        readonly Int32 _minRange;

        readonly Int32 _maxRange;

        readonly OnChangeListOfNumber _onChange;

        /// <summary>
        /// Replaced as a whole on each successful parse, never edited in place. It stays null until
        /// some text parses.
        /// </summary>
        List<Int32> _numberInTheList;

        /// <summary>
        /// Builds a read-only wrapper over the current list on each read, so callers can't change
        /// it; a later successful parse swaps in a new list.
        /// </summary>
        public ReadOnlyCollection<Int32> ListOfNumbers => _numberInTheList.AsReadOnly();

        public EntStringCfWithRangeOfIntWithTrigger(string value,
                                                    Int32 minRange,
                                                    Int32 maxRange,
                                                    OnChangeListOfNumber onChange) : base(value)
        {
            _minRange = minRange;
            _maxRange = maxRange;
            _onChange = onChange;
            // The starting text is parsed here too, so a valid initial value also fills the list
            // and raises the callback if one is given.
            SetFromString(value);
        }

        public SomeEnum.SetValueCode SetFromString(string value)
        {
            if (RecalculateMapping(value,
                                   _minRange,
                                   _maxRange,
                                   ref _numberInTheList))
            {
                Value = value;
                // The callback runs even when the new text equals the old one.
                if (_onChange != null)
                {
                    _onChange(ListOfNumbers);
                }
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// Builds the list in a local copy and writes it to numberInTheList only after every part
        /// succeeds, so a bad part leaves the previous list untouched.
        /// </summary>
        static bool RecalculateMapping(string rangeOfdata,
                                       int minRange,
                                       int maxRange,
                                       ref List<Int32> numberInTheList)
        {
            String[] array = rangeOfdata.Split(',');
            int count = array.Length;
            // Capacity is set to the size of the whole range, so maxRange must be at least
            // minRange - 1; a negative capacity throws.
            var list = new List<Int32> {Capacity = maxRange - minRange + 1};
            for (int i = 0; i < count; i++)
            {
                int val = 0;
                int idxDash = array[i].IndexOf('-');
                // A dash at index 0 is not treated as a range separator, so "-3" is parsed as a
                // single number and passes only if minRange allows negatives.
                if (idxDash > 0)
                {
                    int val2 = 0;
                    if (array[i].Substring(0,
                                           idxDash)
                        .TryParseAndWriteInt(ref val,
                                             true,
                                             minRange,
                                             maxRange) &&
                        array[i].Substring(idxDash + 1)
                          .TryParseAndWriteInt(ref val2,
                                               true,
                                               minRange,
                                               maxRange))
                    {
                        // The start must be strictly below the end. "3-5" adds 3, 4 and 5, while
                        // "4-4" or "5-3" fails the whole string.
                        if (val < val2)
                        {
                            while (val <= val2)
                            {
                                list.Add(val);
                                val++;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Values are neither deduplicated nor sorted, so "1,1-2" yields 1, 1, 2.
                    if (array[i]
                        .TryParseAndWriteInt(ref val,
                                             true,
                                             minRange,
                                             maxRange))
                    {
                        list.Add(val);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            numberInTheList = list;
            return true;
        }
    }
}
