/*
 * Holds the reserved words as registered instances. Each static field builds a keyword that adds
 * itself to ListOfSTKeyword, and GetKeywordOfType searches that list, which is how STIdentifier
 * rejects keywords as names.
 */
using System.Collections.Generic;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    /// <summary>
    /// The reserved words of the language that the interpreter knows.
    /// </summary>
    public class STKeyword
    {
        /// <summary>
        /// Declared above the keyword fields so that it exists when their initializers run in
        /// textual order. Placed below them, each keyword would get null and register nothing.
        /// </summary>
        public static List<STKeyword> ListOfSTKeyword = new List<STKeyword>();
        public readonly string TagName;

        public STKeyword(List<STKeyword> listOfSTKeyword, string tagName)
        {
            TagName = tagName;
            if (listOfSTKeyword != null)
                listOfSTKeyword.Add(this);
        }

        /// <summary>
        /// The keyword written by this word, or null when it is none.
        /// </summary>
        public static STKeyword GetKeywordOfType(string tag)
        {
            // Exact, case-sensitive match: "var" is not a keyword.
            foreach (var keyword in ListOfSTKeyword)
            {
                if (keyword.TagName == tag)
                    return keyword;
            }
            return null;
        }

        public static STKeyword FunctionBlock = new STKeyword(ListOfSTKeyword, "FUNCTION_BLOCK");
        public static STKeyword EndFunctionBlock = new STKeyword(ListOfSTKeyword, "END_FUNCTION_BLOCK");
        public static STKeyword VarBlock = new STKeyword(ListOfSTKeyword, "VAR");
        public static STKeyword VarInputBlock = new STKeyword(ListOfSTKeyword, "VAR_INPUT");
        public static STKeyword VarOutputBlock = new STKeyword(ListOfSTKeyword, "VAR_OUTPUT");
        public static STKeyword EndVarBlock = new STKeyword(ListOfSTKeyword, "END_VAR");
    }
}
