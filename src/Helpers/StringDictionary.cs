/*
 * Maps each position of a string array to its string by uint key; reading a key that was never set
 * returns null instead of throwing.
 */
using System.Collections.Generic;
using System.Windows.Forms;


namespace ZalmeMex.Helpers
{
    public class StringDictionary
    {
        private Dictionary<uint, string> _innerDictionary;

        public StringDictionary(string[] value)
        {

            _innerDictionary = new Dictionary<uint, string>();
            // The keys are the array positions, so {"a","b"} gives 0 → "a" and 1 → "b". A null
            // array throws at Length.
            for (uint i = 0; i < value.Length; i++)
            {
                _innerDictionary.Add(i, value[i]);
            }
        }

        public string this[uint index]
        {
            get
            {
                if (_innerDictionary.ContainsKey(index))
                {
                    return _innerDictionary[index];
                }
                return null;
            }
            set
            {
                // Adds or overwrites, so an index past the original array's length can be set too.
                _innerDictionary[index] = value;
            }
        }

    }

}
