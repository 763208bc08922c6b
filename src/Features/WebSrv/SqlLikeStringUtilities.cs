using System;
using System.Collections.Generic;

namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// Provides a helper that allows testing a string to see if it matches
    /// a SQL LIKE expression.
    /// </summary>
    public static class SqlLikeStringUtilities
    {
        #region SqlLike(pattern, str)
        /// <summary>
        /// Tests a string against a given SQL LIKE clause pattern. If the string is a 
        /// match, it returns true. If not, it returns false. Matches are case-insensitive.
        /// </summary>
        /// <param name="pattern">The SQL LIKE clause to use as a pattern for comparison.</param>
        /// <param name="str">The string to compare.</param>
        /// <returns>Returns a boolean indicating if the string is a match.</returns>
        public static bool SqlLike(string pattern, string str)
        {
            // isMatch stays true until a mismatch occurs with no earlier '%' to fall back to.
            bool isMatch = true, isWildcardOn = false, isCharWildcardOn = 
                false, isCharListOn = false;
            bool isNotCharListOn = false, endOfPattern = false;
            // Index of the last '%' seen; a mismatch restarts the pattern from here, so
            // backtracking only goes back to the latest wildcard.
            int  lastWildcard = -1;
            // Index in str where that '%' last handed over to the pattern after it; a mismatch
            // restarts the string just past it, so "%ab" still matches "aab".
            int  lastWildcardStrIdx = -1;
            int  patIdx = 0;
            var  charList = new List<char>();
            char patternChar = '\0';

            for (int strIdx = 0; strIdx < str.Length; strIdx++)
            {
                char strChar = str[strIdx];
                // Once the pattern is used up, a remaining character is a mismatch: it goes back
                // to the last '%' and the string to just past where that '%' stopped, or the match
                // fails.
                endOfPattern = ( patIdx >= pattern.Length );
                if( !endOfPattern )
                {
                    patternChar = pattern[patIdx];

                    // Set the tracking variables for wildcard (%) processing
                    if (!isWildcardOn && patternChar == '%')
                    {
                        lastWildcard = patIdx;
                        isWildcardOn = true;
                        // Skipping a run of '%' makes "a%%b" behave like "a%b".
                        while (patIdx < pattern.Length && pattern[patIdx] == '%')
                        {
                            // Advance so that multiple %'s in a row don't make the
                            // tracking vars get confused.
                            patIdx++;
                        }
                        
                        if( patIdx >= pattern.Length )
                        {
                            // A '%' at the end of the pattern sets patternChar to '\0', so the
                            // wildcard stays on and takes the rest of the string.
                            patternChar = '\0';
                        }
                        else
                        {
                            patternChar = pattern[patIdx];
                            // A '_' or '[' after the '%' is no literal: the '%' takes nothing here
                            // and it is matched below.
                            if (patternChar == '_' || patternChar == '[')
                            {
                                isWildcardOn = false;
                                lastWildcardStrIdx = strIdx;
                            }
                        }
                    }

                    if (patternChar == '_')
                    {
                        // Single character match Wildcard on, meanining we should
                        // match any single character that comes along.
                        isCharWildcardOn = true;
                        // Advance the pattern
                        patIdx++;
                    }
                    else if (patternChar == '[')
                    {
                        // See if this is the [^abc] type syntax.
                        if (pattern[++patIdx] == '^')
                        {
                            isNotCharListOn = true;
                            // Move up so that the ^ is not construed as part of the char class.
                            patIdx++;
                        }
                        else
                        {
                            isCharListOn = true;
                        }
                        
                        // Reset the character list.
                        charList.Clear();
                        
                        // The following supports the [c1-c2] syntax where someone wants
                        // some range x of characters to be matched. Initialize -- if it is
                        // not this syntax, the below loop will clean up.
                        if (pattern[patIdx+1] == '-' && pattern[patIdx+3] == ']')
                        {
                            char startChar = Char.ToUpper(pattern[patIdx]);
                            patIdx += 2;
                            char endChar   = Char.ToUpper(pattern[patIdx]);
                                
                            // Make sure that the "range" as defined is even valid.
                            if (startChar <= endChar)
                            {
                                // The range is stored in upper case, e.g. "[a-c]" gives
                                // 'A','B','C', so it matches either case of the input.
                                for (char rangeChar = startChar; 
                                     rangeChar <= endChar; 
                                     rangeChar++)
                                {
                                    charList.Add(rangeChar);
                                }
                            }
                            
                            // Increment past the character list.
                            patIdx++;
                        }
                        
                        // Loop through the character list and add all characters in the
                        // given list.
                        while (patIdx < pattern.Length && pattern[patIdx] != ']')
                        {
                            // Add the character to the character list for matching later.
                            charList.Add(Char.ToUpper(pattern[patIdx]));
                            // The characters listed one by one are stored in upper case,
                            // so "[xyz]" matches either case of the input.
                            patIdx++;
                        }
                        
                        // Advance past the ] sign.
                        patIdx++;
                    }
                }

                // If the wild card processing is on, match any character until
                // the character following the wildcard is found.
                if (isWildcardOn)
                {
                    // The '%' keeps taking characters until the first one equal to the character
                    // after it; a later mismatch goes back to lastWildcard.
                    if (Char.ToUpper(strChar) == Char.ToUpper(patternChar)) 
                    {
                        isWildcardOn = false;
                        lastWildcardStrIdx = strIdx;
                        patIdx++;
                    }
                }
                else if (isCharWildcardOn)
                {
                    // '_' takes exactly one character of any value.
                    isCharWildcardOn = false;
                }
                
                // Only do the character list comparison if we are either doing 
                // character list [a-d] type stuff, or we are negating (i.e., [^aeiou])
                else if (isCharListOn || isNotCharListOn)
                {
                    bool isCharInList = charList.Contains(Char.ToUpper(strChar));
                    
                    if ((isNotCharListOn && isCharInList) ||
                        (isCharListOn && !isCharInList))
                    {
                        if (lastWildcard >= 0)
                        {
                            patIdx = lastWildcard;
                            strIdx = lastWildcardStrIdx;
                        }
                        else
                        {
                            isMatch = false;
                            break;
                        }
                    }
                    
                    // A set is tested against one character only, then switched off.
                    isNotCharListOn = isCharListOn = false;
                }
                // Do the char comparison
                else if (!endOfPattern && Char.ToUpper(strChar) == Char.ToUpper(patternChar))
                {
                    patIdx++;
                }
                // If this char did not match, fall back to the last wildcard if
                // there is one; otherwise we don't have a match.
                else if (lastWildcard >= 0)
                {
                    patIdx = lastWildcard;
                    strIdx = lastWildcardStrIdx;
                }
                else
                {
                    isMatch = false;
                    break;
                }

            }
            // After the whole string is read, the pattern must also be used up, or only '%' may be
            // left.
            endOfPattern = ( patIdx >= pattern.Length );
            // This handles the case where one or more wildcard chars were the
            // last things to be found in the pattern. Since we don't set an
            // equality check in that case, we have to explicitly check for them
            // here and not automatically return false. Example:
            // "Slippery" like "Sli%" will have patIndex = 4 (index of "%"), which
            // is wrong at the end of processing. Rather than just assume a match
            // again, we see if there are any nested wildcards left.
            if (isMatch && !endOfPattern) 
            {
                bool isWild = true;
                for( int p = patIdx; p < pattern.Length; p++)
                {
                    if( pattern[p] != '%') 
                    {
                        isWild = false;
                        break;
                    }
                }
                if( isWild )
                {
                    endOfPattern = true;
                }
            }
            
            // E.g. "Slippery" against "Sli%" matches, and "Sl" against "Sli" does not, because the
            // pattern is not used up.
            return( isMatch && endOfPattern );
        }
        #endregion
    }
}
