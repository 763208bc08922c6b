/*
 * Lists the blank characters as registered instances. Each one adds itself to ListOfSTNonPrintChar
 * through its constructor, so GetNonPrintCharOfType can find it by its text.
 */
using System.Collections.Generic;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    /// <summary>
    /// The characters that are not printed: space, tabulation, line feed, carriage return.
    /// </summary>
    public class STNonPrintChar
    {
        /// <summary>
        /// Must stay above the four fields, whose initializers run in textual order and add to it.
        /// </summary>
        public static List<STNonPrintChar> ListOfSTNonPrintChar = new List<STNonPrintChar>();
        public readonly string TagName;

        public STNonPrintChar(List<STNonPrintChar> listOfSTNonPrintChar, string tagName)
        {
            TagName = tagName;
            if (listOfSTNonPrintChar != null)
                listOfSTNonPrintChar.Add(this);
        }

        /// <summary>
        /// Matches the whole text exactly: " " finds Space, but a run of two spaces finds nothing.
        /// </summary>
        public static STNonPrintChar GetNonPrintCharOfType(string tag)
        {
            foreach (var nonPrintChar in ListOfSTNonPrintChar)
            {
                if (nonPrintChar.TagName == tag)
                    return nonPrintChar;
            }
            return null;
        }

        public static STNonPrintChar Space = new STNonPrintChar(ListOfSTNonPrintChar, " ");
        public static STNonPrintChar Tabulation = new STNonPrintChar(ListOfSTNonPrintChar, "\t");
        public static STNonPrintChar LineFeed = new STNonPrintChar(ListOfSTNonPrintChar, "\n");
        public static STNonPrintChar CarriageReturn = new STNonPrintChar(ListOfSTNonPrintChar, "\r");
    }
}
