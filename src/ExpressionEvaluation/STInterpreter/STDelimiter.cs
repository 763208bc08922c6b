/*
 * Keeps a fixed set of ST delimiter tokens (comma, semicolon and both parentheses) in a static
 * list and finds them by their text. Each static instance adds itself to ListOfSTDelimiter when it
 * is constructed. TagNames builds the list of tag strings on first access and caches it.
 */
using System.Collections.Generic;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    public class STDelimiter
    {
        /// <summary>
        /// Static initializers run in textual order, so this list exists before the four instances
        /// below register into it; declared after them, it would still be null and the constructor
        /// would skip registration.
        /// </summary>
        public static List<STDelimiter> ListOfSTDelimiter = new List<STDelimiter>();
        private static List<string> _tagNames = null;
        public readonly string TagName;

        public STDelimiter(List<STDelimiter> listOfSTDelimiter, string tagName)
        {
            TagName = tagName;

            if (listOfSTDelimiter != null)
            {
                listOfSTDelimiter.Add(this);
            }
        }


        /// <summary>
        /// Built once from the list as it is at first access; delimiters registered later never
        /// appear here.
        /// </summary>
        public static List<string> TagNames {
            get
            {
                if (_tagNames == null)
                {
                    _tagNames = new List<string>();
                    foreach (var delimiter in ListOfSTDelimiter)
                    {
                        _tagNames.Add(delimiter.TagName);
                    }
                }
                return _tagNames;
            }
        }

        /// <summary>
        /// Linear search by exact text; returns null when no delimiter matches.
        /// </summary>
        public static STDelimiter GetDelimiterOfType(string tag)
        {
            foreach (var delimiter in ListOfSTDelimiter)
            {
                if (delimiter.TagName == tag)
                {
                    return delimiter;
                }
            }
            return null;
        }

        public static STDelimiter Comma = new STDelimiter(ListOfSTDelimiter, ",");
        public static STDelimiter Semicolon = new STDelimiter(ListOfSTDelimiter, ";");
        public static STDelimiter OpenBracket = new STDelimiter(ListOfSTDelimiter, "(");
        public static STDelimiter CloseBrakcet = new STDelimiter(ListOfSTDelimiter, ")");
    }
}
