using System;
using System.Linq;

namespace ZalmeMex.Features.CanOpen
{
    /// <summary>
    /// Configuration of an appendix: parent string and node id
    /// </summary>
    public class SaConfig
    {
        /// <summary>
        /// NodeId of appendix
        /// </summary>
        public uint NodeId;
        /// <summary>
        /// The string with the parent
        /// </summary>
        public string ParentString;

        /// <summary>
        /// Creates a SaConfig from a string like "parent(nodeId)"
        /// </summary>
        /// <param name="input">The string</param>
        /// <returns>The SaConfig, or null if the string could not be parsed</returns>
        public static SaConfig GetSaConfigFromInput(string input)
        {
            var toret = new SaConfig();
            // The instance is returned only if parsing succeeded. Otherwise the caller gets null,
            // not a half-filled object.
            return toret.LoadFromString(input) ? toret : null;
        }

        //loads from the same string as returned by GetString
        private bool LoadFromString(string thestring)
        {
            if (string.IsNullOrEmpty(thestring))
                return false;
            try
            {
                // If there is no '(' then IndexOf returns -1 and Substring throws. The catch below
                // turns that into false.
                var a = thestring.Substring(0, thestring.IndexOf('('));
                // The node id is the text between the first '(' and the first ')'. For example,
                // "main(12)" gives "12". If ')' comes before '(' the length is negative and
                // Substring throws.
                var b = thestring.Substring(thestring.IndexOf('(') + 1, thestring.IndexOf(')') - thestring.IndexOf('(') - 1);
                // uint.Parse uses the current culture and rejects empty, negative or overflowing
                // text. It throws in each case and the call returns false.
                var c = uint.Parse(b);
                // The fields are assigned only after every step succeeded, so a failed parse
                // leaves the object unchanged.
                NodeId = c; ParentString = a; return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Gets from the object itself the string "parent(nodeId)"
        /// </summary>
        /// <returns></returns>
        public string GetString()
        {
            // This is the reverse of LoadFromString, so "main" with node 12 gives "main(12)". A
            // parent that contains '(' or ')' does not round-trip.
            return ParentString + "(" + (NodeId) + ")";
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SaConfig()
        {
            ParentString = "";
        }

    }
}
