/*
 * Tests whether a string matches a SQL LIKE-style pattern, ignoring case. In the pattern, %
 * matches any run of characters, _ matches one character, [abc] or [a-z] matches one character
 * from a set, and [^...] matches one character outside it. A single pass over the string advances
 * patternPos as pattern elements are consumed. On entering a %, its pattern position is
 * remembered, together with the string index where its following element last started. A later
 * mismatch then rewinds both and resumes the search. After the string ends, the result is true
 * only if the pattern is used up or only % remain.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Helpers
{
    public static class SqlLikeStringUtilities
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SqlLike(string pattern, string str)
        {
            bool isMatch = true;

            bool isManyCharSearch = false;
            bool isOneCharSearch = false;
            bool isInList = false;
            bool isInListTest = false;
            bool isNotInListTest = false;

            int InManyCharSearchPosOnPattern = -1;
            // String index where that % last handed over to the pattern after it; a mismatch rewinds
            // the string to just past it, so "%ab" still matches "aab".
            int InManyCharSearchPosOnStr = -1;

            int patternPos = 0;
            bool isPosOutOfBound = false;

            // Holds the characters of the current bracket set, upper-cased like the string
            // characters they are compared with, which makes the set case-insensitive.
            List<char> patternLetterList = new List<char>();
            char patternLetter = '\0';

            for (int strPos = 0; strPos < str.Length; strPos++)
            {
                var strLetter = str[strPos];

                // Once the pattern is used up, a remaining character is a mismatch: it goes back to
                // the last % and the string to just past where that % stopped, or the match fails.
                isPosOutOfBound = patternPos >= pattern.Length;

                if (isPosOutOfBound == false)
                {
                    patternLetter = pattern[patternPos];

                    // Consecutive % are collapsed, so "%%a" behaves like "%a". patternLetter
                    // becomes the literal to search for, or '\0' when the pattern ends in %; a _ or
                    // [ after the % is no literal: the % takes nothing here and it is matched below.
                    if (isManyCharSearch == false && patternLetter == '%')
                    {
                        InManyCharSearchPosOnPattern = patternPos;
                        isManyCharSearch = true;

                        for (; patternPos < pattern.Length && pattern[patternPos] == '%'; patternPos++)
                        {
                        }

                        // The next char is the pattern we want to find.
                        if (patternPos >= pattern.Length)
                        {
                            patternLetter = '\0';
                        }
                        else
                        {
                            patternLetter = pattern[patternPos];
                            if (patternLetter == '_' || patternLetter == '[')
                            {
                                isManyCharSearch = false;
                                // Recording strPos here lets a failed _ or bracket rewind the
                                // string to strPos + 1, so the % absorbs one more character. For
                                // example, "%[0-9]" on "a1" fails on 'a', then restarts at '1' and
                                // matches.
                                InManyCharSearchPosOnStr = strPos;
                            }
                        }
                    }

                    // The _ consumes its pattern position now; the string character it matches is
                    // consumed by the isOneCharSearch branch below.
                    if (patternLetter == '_')
                    {
                        isOneCharSearch = true;
                        patternPos++;
                    }
                    else if (patternLetter == '[')
                    {
                        // The pattern must continue after the [, because this index and the ones
                        // below assume a closed bracket.
                        if (pattern[++patternPos] == '^') // Not in list
                        {
                            isNotInListTest = true;
                            patternPos++;
                        }
                        else
                        {
                            isInListTest = true;
                        }

                        patternLetterList.Clear();

                        // A range is recognized only when it fills the whole bracket, as in
                        // "[a-z]" with patternPos on 'a'. "[a-z0]" instead falls to the list
                        // branch and holds 'A', '-', 'Z' and '0'.
                        if (pattern[patternPos + 1] == '-' && pattern[patternPos + 3] == ']')
                        {
                            char charMin = char.ToUpper(pattern[patternPos]);
                            patternPos += 2;
                            char charMax = char.ToUpper(pattern[patternPos]);

                            // A reversed range such as [z-a] leaves the list empty, so [z-a]
                            // matches no character and [^z-a] matches any character.
                            if (charMin <= charMax)
                            {
                                for (char charIndex = charMin; charIndex <= charMax; charIndex++)
                                {
                                    patternLetterList.Add(charIndex);
                                }
                            }

                            patternPos++;
                        }
                        else
                        {
                            // The list is read up to the closing ]. patternPos stops on the ], and
                            // the increment below skips it.
                            while (patternPos < pattern.Length && pattern[patternPos] != ']')
                            {
                                patternLetterList.Add(char.ToUpper(pattern[patternPos]));
                                patternPos++;
                            }
                        }

                        // Removing ']'
                        patternPos++;
                    }
                }

                if (isManyCharSearch)
                {
                    // While a % searches for its literal, non-matching characters are absorbed.
                    // With a trailing %, patternLetter is '\0', so the rest of the string is
                    // absorbed. Example: "a%c" on "abc" absorbs 'b', then matches 'c' with
                    // patternPos reaching 3.
                    if (char.ToUpper(strLetter) == char.ToUpper(patternLetter))
                    {
                        isManyCharSearch = false;
                        InManyCharSearchPosOnStr = strPos;
                        patternPos++;
                    }
                }
                else if (isOneCharSearch)
                {
                    isOneCharSearch = false;
                }
                else if (isInListTest || isNotInListTest)
                {
                    bool isInPattern = patternLetterList.Contains(char.ToUpper(strLetter));

                    if ((isNotInListTest && isInPattern) || (isInListTest && !isInPattern))
                    {
                        // backtracking
                        if (InManyCharSearchPosOnPattern >= 0)
                        {
                            patternPos = InManyCharSearchPosOnPattern;
                            strPos = InManyCharSearchPosOnStr;
                        }
                        else
                        {
                            isMatch = false;
                            break;
                        }
                    }

                    // Both flags are cleared after every bracket test, including one that rewound
                    // to a %, so the next character starts from fresh pattern state.
                    isNotInListTest = isInListTest = false;
                }
                else if (isPosOutOfBound == false && char.ToUpper(strLetter) == char.ToUpper(patternLetter))
                {
                    patternPos++;
                }
                else
                {
                    // backtracking
                    if (InManyCharSearchPosOnPattern >= 0)
                    {
                        patternPos = InManyCharSearchPosOnPattern;
                        strPos = InManyCharSearchPosOnStr;
                    }
                    else
                    {
                        isMatch = false;
                        break;
                    }
                }
            }

            isPosOutOfBound = (patternPos >= pattern.Length);

            if (isMatch && isPosOutOfBound == false)
            {
                // Pattern left over after the string ends counts only if it is all %. With an
                // empty string, pattern "%" returns true and "_" returns false; "abc%%" matches
                // "abc".
                bool isPatternOnlyManyCharsUntilTheEnd = true;

                for (int patternIndex = patternPos; patternIndex < pattern.Length; patternIndex++)
                {
                    if (pattern[patternIndex] != '%')
                    {
                        isPatternOnlyManyCharsUntilTheEnd = false;
                        break;
                    }
                }

                if (isPatternOnlyManyCharsUntilTheEnd)
                {
                    isPosOutOfBound = true;
                }
            }

            if (isMatch)
            {
                // A mismatch that had no % to rewind to has already forced false, whatever remains
                // of the pattern.
                return isPosOutOfBound;
            }
            else
            {
                return false;
            }
        }
    }

}
