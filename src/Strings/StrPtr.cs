// StrPtr -- reduce memory usage by storing only one instance of each string "entry"
// in source code.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Strings
{
    /// <summary>
    /// One shared instance per text. Only instances obtained through New or NewCheckForParams are
    /// registered and receive translations from LoadDico.
    /// </summary>
    public class StrPtr : IStrPtr, IFormattable
    {
        /// <summary>
        /// Language array -- set when loading dictionary
        /// </summary>
        public static string[] LangArray = null;

        /// <summary>
        /// Language longer version
        /// </summary>
        public static string[] LanguageArray = null;

        /// <summary>
        /// Collection of all *String* to be kept here
        /// </summary>
        private static readonly StrPrtCollection AllStringsWithTranslation;

        /// <summary>
        /// String of *String*
        /// </summary>
        private readonly string _str;

        /// <summary>
        /// Translations from dictionary for this specific *String*
        /// </summary>
        public string[] Translations;

        static StrPtr()
        {
            AllStringsWithTranslation = new StrPrtCollection();
            DuplicatedStrings = new List<string>();
        }

        /// <summary>
        /// Texts requested more than once through NewCheckForParams, each listed once.
        /// </summary>
        public static List<string> DuplicatedStrings;

        #region CONSTRUCTION AND TRANSLATION

        /// <summary>
        /// Translate the string is there is a translation (if the lang is not EN and a translation has been loaded)
        /// </summary>
        /// <param name="str">String itself</param>
        /// <param name="lang">Language code</param>
        /// <returns>Translated text (might just be the str itself)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Translate(string str, string lang)
        {
            // Unregistered texts are returned unchanged.
            return AllStringsWithTranslation.Contains(str) ? 
                AllStringsWithTranslation[str].Translate(lang) : str;
        }

        /// <summary>
        /// When a new StrPtr is created, it should be set empty so that we avoid conflict with old strings
        /// </summary>
        /// <param name="str"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrPtr(string str)
        {
            _str = "";
            _str = str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return _str;
        }

        #endregion

        #region FACTORY

        /// <summary>
        /// Check if a string pointer with the same value already exists, and if not, create it
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StrPtr New(string str)
        {
             // Null maps to the shared empty entry instead of being registered.
             if (str == null)
             {
                return CStr.Gen.Empty;
             }
            // The lookup and the add happen under one lock, so two threads asking for the same
            // text get the same instance.
            lock (AllStringsWithTranslation)
            {
                if (AllStringsWithTranslation.Contains(str))
                {
                    return AllStringsWithTranslation[str];
                }
                // Not already existing, create it
                StrPtr strPtr = new StrPtr(str);
                AllStringsWithTranslation.Add(strPtr);
                return strPtr;
            }
        }

        /// <summary>
        /// Check if the string match an existing template, for instance contains '{' with digits and } chars.
        /// In such a case, the translation db does not contain the entry and will generate an array of parameters along with a link to the strPrt
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IStrPtr NewCheckForParams(string str)
        {
            if (str == null)
            {
                return CStr.Gen.Empty;
            }

            lock (AllStringsWithTranslation)
            {
                if (AllStringsWithTranslation.Contains(str))
                    // already there
                {
                    // A text requested again through this method is recorded once in
                    // DuplicatedStrings.
                    if (!DuplicatedStrings.Contains(str))
                    {
                        // not already in our list
                        DuplicatedStrings.Add(str);
                    }
                    return AllStringsWithTranslation[str];
                }
                // not already in our db
                var strParam = StrPtrWithParams.GetIfMatch(str);
                // A text equal to the formatted output of an existing parameterised entry returns
                // that entry. For example, "Zone 2" built from "Zone {0}" with "2" is translated
                // through its template instead of being registered as new text.
                if (strParam != null)
                {
                    // already a param with the same value, return it
                    return strParam;
                }
                // Not already existing, create it
                StrPtr strPtr = new StrPtr(str);
                AllStringsWithTranslation.Add(strPtr);

                return strPtr;
            }
        }

        /// <summary>
        /// Find or create, especially if the string has a matching template, for instance contains '{' with digits and } chars.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IStrPtr FindOrNull(string str)
        {
            // Performs the same lookups as NewCheckForParams, but never registers anything and
            // returns null when nothing matches.
            if (AllStringsWithTranslation.Contains(str))
                // already there
            {
                return AllStringsWithTranslation[str];
            }
            // not already in our db
            var strParam = StrPtrWithParams.GetIfMatch(str);
            if (strParam != null)
            {
                // already a param with the same value, return it
                return strParam;
            }

            return null;
        }

        #endregion


        #region STR


        /// <summary>
        /// Retrieve the string itself
        /// </summary>
        public string Str
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _str; }
        }


        /// <summary>
        /// Return the translated value of the *String*. If *String* is not translated to this language (not existing in the 
        /// dico file, then the original text is returned.
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Translate(string lang)
        {
            
            // Should return the "TEST" language dico item special exception
            if (lang == "TEST")
            {
                // Every entry reads "TEST" in this language, whatever its text.
                return "TEST";
            }

            // Check if it is not EN or not existing than we overright with what exists in the current .csv dico
            if (!(lang != "EN" && !String.IsNullOrEmpty(lang) && LangArray != null && LanguageArray != null))
            {
                // EN or null = Language not in the dico = English is the default - Do not try to convert
                return _str;
            }

            // Identify the language in the dico
            int langIndex = -1;
            // Language codes must match exactly, including case.
            for (int i = 0; i < LangArray.Length; i++)
            {
                if (LangArray[i] == lang)
                {
                    langIndex = i;
                    break;
                }
            }

            // Language not found, no transalation
            // .. or there are no translations available for this entry yet 
            if (langIndex == -1 || Translations == null)
            {
                // Reached for an unknown code or a string registered after LoadDico. An empty or
                // single-space translation also falls back to the original text below.
                return _str;
            }

            // Check if this entry has a translation and that the translation is not empty
            if (Translations[langIndex] != "" && Translations[langIndex] != " ")
            {
                // This entry has a translation return the translated version
                return Translations[langIndex];
            }

            // Or If the entry does not yet have a translation return the entry
            return _str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        // ReSharper disable once InconsistentNaming
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Format and provider are ignored, so this always gives the untranslated text.
            return Str;
        }
        #endregion


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IStrPtr ConvertBool(bool b)
        {
            return b ? CStr.Gen.True : CStr.Gen.False;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IStrPtr GetUpdatedIfDifferent(IStrPtr newStr, IStrPtr oldStr)
        {
            // Keeps oldStr when newStr is the same instance, is null or has empty text. Any other
            // newStr replaces oldStr, even when the texts are equal.
            if (newStr == oldStr || newStr == null || string.IsNullOrEmpty(newStr.Str))
            {
                // Same or cannot use new string
                return oldStr;
            }
            if (oldStr == null || newStr.Str == oldStr.Str)
            {
                return newStr;
            }

            return newStr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IStrPtr GetUpdatedIfDifferent(string newStr, IStrPtr oldStr)
        {
            // Null or empty text keeps oldStr. Equal text keeps the same instance, and different
            // text is interned through New.
            if (string.IsNullOrEmpty(newStr))
            {
                return oldStr;
            }
            if (oldStr == null || newStr != oldStr.Str)
            {
                return New(newStr);
            }

            return oldStr;
        }


        /// <summary>
        /// Reads every .csv file in the user translation folder. Each accepted file adds one
        /// language column, so LangArray, LanguageArray and every Translations array keep the same
        /// length, and index k means the same language in all three.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadDico(CompasGlobals cg)
        {
            CultureInfo cult = CStr.Rect.OutputCurrent;
            string pathDico = cg.GetFullPath(@"\user\translation");
            if (!Directory.Exists(pathDico))
            {
                return;
            }

            string[] fileArray = Directory.GetFiles(pathDico);
            // One more than the number of accepted files. It only advances when a file loads
            // without error, so the next file reuses a rejected file's column.
            int i = 1;
            foreach (string s in fileArray)
            {
                if (s.EndsWith(".csv"))
                {
                    bool ok = true;
                    try
                    {
                        // Load the file
                        using (var objReader = new StreamReader(s, Encoding.UTF8))
                        {
                            // The first accepted file starts new arrays of length one and discards
                            // any earlier load, so calling LoadDico again rebuilds all languages
                            // from scratch.
                            if (i == 1)
                            {
                                LanguageArray = new string[1];
                                LangArray = new string[1];
                                // Only entries already registered get a Translations array.
                                // Strings created after loading keep null, and Translate returns
                                // their original text.
                                for (int j = 0; j < AllStringsWithTranslation.Count; j++)
                                {
                                    StrPtr strPtr = AllStringsWithTranslation[j];
                                    strPtr.Translations = new string[1];
                                    strPtr.Translations[0] = "";
                                }
                            }
                            else
                            {
                                // Each later file grows every array by one slot and copies the
                                // existing columns. For example, on the third file each
                                // Translations array goes from length 2 to 3, with the new slot
                                // set to "".
                                string[] stringTemp = new string[i];

                                LangArray.CopyTo(stringTemp, 0);
                                LangArray = stringTemp;

                                stringTemp = new string[i];
                                LanguageArray.CopyTo(stringTemp, 0);
                                LanguageArray = stringTemp;

                                for (int j = 0; j < AllStringsWithTranslation.Count; j++)
                                {
                                    StrPtr strPtr = AllStringsWithTranslation[j];
                                    string[] stringTemp2 = new string[i];
                                    strPtr.Translations.CopyTo(stringTemp2, 0);
                                    strPtr.Translations = stringTemp2;
                                    strPtr.Translations[i - 1] = "";
                                }
                            }

                            string line = "";

                            // File to load contains as first line the language specs (like in example .csv file)
                            if ((line = objReader.ReadLine()) != null)
                            {
                                // A file must start with "#LANGUAGE;<name>" and then
                                // "#LANG;<code>". A missing or empty value rejects the file.
                                if (line.StartsWith("#LANGUAGE;"))
                                {
                                    LanguageArray[i - 1] = line.Substring(("#LANGUAGE;").Length);
                                    if (string.IsNullOrEmpty(LanguageArray[i - 1]))
                                    {
                                        ok = false;
                                    }
                                }
                                else
                                {
                                    ok = false;
                                }
                            }

                            if ((line = objReader.ReadLine()) != null && ok)
                            {
                                if (line.StartsWith("#LANG;"))
                                {
                                    LangArray[i - 1] = line.Substring(("#LANG;").Length);
                                    if (string.IsNullOrEmpty(LangArray[i - 1]))
                                    {
                                        ok = false;
                                    }
                                }
                                else
                                {
                                    ok = false;
                                }

                                // All other lines contains actual values up until the empty line
                                while ((line = objReader.ReadLine()) != null && ok)
                                {
                                    // Splits at the first ';' only, so a key cannot contain ';'
                                    // but a translation may. Lines without ';' are skipped.
                                    int matchPos = line.IndexOf(";", StringComparison.Ordinal);
                                    if (matchPos != -1)
                                    {
                                        string key = line.Substring(0, matchPos);
                                        if (key == "Description")
                                        {
                                            GC.KeepAlive(key);
                                        }

                                        string translation = line.Substring(matchPos + 1);

                                        // Keys that are not already registered are ignored, so a
                                        // dictionary never adds new entries.
                                        if (AllStringsWithTranslation.Contains(key))
                                        {
                                            var str = AllStringsWithTranslation[key];
                                            str.Translations[i - 1] = translation;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any read error rejects this file without stopping the remaining files.
                        ok = false;
                    }

                    if (ok)
                    {
                        i++;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendTranslationCsv(StringBuilder strB, string lang)
        {
            // Writes a CSV in the same format LoadDico reads, so the output can be edited and
            // placed in the translation folder.
            int langIndex = -1;

            if (LangArray != null)
            {
                for (int i = 0; i < LangArray.Length; i++)
                {
                    if (LangArray[i] == lang)
                    {
                        langIndex = i;
                        break;
                    }
                }
            }

            // An unknown language writes placeholder headers and leaves every translation column
            // empty.
            if (langIndex == -1 || LanguageArray[langIndex] == null)
            {
                strB.Append("#LANGUAGE;MYLANGUAGE\r\n");
                strB.Append("#LANG;MYLANG\r\n");
            }
            else
            {
                strB.Append("#LANGUAGE;" + LanguageArray[langIndex] + "\r\n");
                if (LangArray != null) strB.Append("#LANG;" + LangArray[langIndex] + "\r\n");
            }
            if (AllStringsWithTranslation != null)
            {
                for (int i = 0; i < AllStringsWithTranslation.Count; i++)
                {
                    strB.Append(AllStringsWithTranslation[i].Str + ";");
                    if (langIndex != -1)
                    {
                        // Entries without a translation export their original text, because
                        // Translate falls back to it.
                        strB.Append(AllStringsWithTranslation[i].Translate(lang));
                    }

                    strB.Append("\r\n");
                }
            }
        }
    }
}
