/*
 * Holds the structural characters of JSON syntax as constants that other code can refer to by
 * name.
 */
using System;

namespace ZalmeMex.CustLibs.jsonCF
{
    public abstract class JsonTokens
    {
        //tokens
        public const Char StartObjectLiteralCharacter = '{';
        public const Char EndObjectLiteralCharacter = '}';
        public const Char StartArrayCharacter = '[';
        public const Char EndArrayCharacter = ']';
        public const Char StringDelimiter = '\"';
        public const Char ElementSeparator = ',';
        public const Char PairSeparator = ':';

        /// <summary>
        /// Protected so only subclasses can construct it.
        /// </summary>
        protected JsonTokens()
        {
        }
    }
}
