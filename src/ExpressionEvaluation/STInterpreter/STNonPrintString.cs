/*
 * Sorts a whitespace token into one of two shared instances: EndOfLine or SpaceAndTabSequence.
 * Each character is classified with STNonPrintChar. Both instances are created once in the static
 * constructor and registered in ListOfSTNonPrintString. GetNonPrintStringOfType returns null for
 * any other token.
 */
using System.Collections.Generic;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    public class STNonPrintString
    {
        public static List<STNonPrintString> ListOfSTNonPrintString;
        public static STNonPrintString EndOfLine;
        public static STNonPrintString SpaceAndTabSequence;

        public STNonPrintString(List<STNonPrintString> listOfSTNonPrintString)
        {
            if (listOfSTNonPrintString != null)
            {
                listOfSTNonPrintString.Add(this);
            }
        }

        static STNonPrintString()
        {
            ListOfSTNonPrintString = new List<STNonPrintString>();
            EndOfLine = new STNonPrintString(ListOfSTNonPrintString);
            SpaceAndTabSequence = new STNonPrintString(ListOfSTNonPrintString);
        }

        public static STNonPrintString GetNonPrintStringOfType(string tag)
        {
            // Space and tab are tested first, so the empty string counts as a space-and-tab
            // sequence rather than nothing.
            if (IsSpaceAndTabSequence(tag))
                return SpaceAndTabSequence;

            if (IsEndOfLine(tag))
                return EndOfLine;

            return null;
        }

        /// <summary>
        /// Checks that the first character is a space or tab, then recurses on the rest and stops
        /// at the empty string. For example, " \t " takes four calls, and the depth grows with the
        /// length.
        /// </summary>
        private static bool IsSpaceAndTabSequence(string tag)
        {
            if (tag == "")
                return true;

            STNonPrintChar nonPrintChar = STNonPrintChar.GetNonPrintCharOfType(tag.Substring(0, 1));
            if ((nonPrintChar != STNonPrintChar.Space) && (nonPrintChar != STNonPrintChar.Tabulation))
                return false;

            return IsSpaceAndTabSequence(tag.Substring(1));
        }

        /// <summary>
        /// Accepts only "\n", "\n\r" or "\r\n". A lone "\r" is rejected.
        /// </summary>
        private static bool IsEndOfLine(string tag)
        {
            // Length decides the case; any length other than 1 or 2, including 0, returns false.
            switch (tag.Length)
            {
                case 1:
                    if (STNonPrintChar.GetNonPrintCharOfType(tag.Substring(0, 1)) != STNonPrintChar.LineFeed)
                        return false;
                    break;
                case 2:
                    STNonPrintChar firstChar = STNonPrintChar.GetNonPrintCharOfType(tag.Substring(0, 1));
                    STNonPrintChar secondChar = STNonPrintChar.GetNonPrintCharOfType(tag.Substring(1, 1));
                    if (!((firstChar == STNonPrintChar.LineFeed && secondChar == STNonPrintChar.CarriageReturn) ||
                          (firstChar == STNonPrintChar.CarriageReturn && secondChar == STNonPrintChar.LineFeed)))
                        return false;
                    break;
                default:
                    return false;
            }

            return true;
        }
    }
}
