namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    /// <summary>
    /// Names given by the program (function blocks, variables).
    /// </summary>
    public static class STIdentifier
    {
        /// <summary>
        /// The word itself when it is an identifier (a letter or '_' then letters, digits or '_',
        /// and neither a keyword nor a data type), else "".
        /// </summary>
        public static string GetIdentifierOfType(string word)
        {
            if (string.IsNullOrEmpty(word))
                return "";
            if (!char.IsLetter(word[0]) && word[0] != '_')
                return "";
            foreach (char c in word)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return "";
            }
            if (STKeyword.GetKeywordOfType(word) != null || STDataType.GetDataTypeOfType(word) != null)
                return "";
            return word;
        }
    }
}
