/*
 * Keeps a process-wide registry of strings keyed by an i18 identifier, each holding an English
 * text. New hands back the already registered instance for a known key instead of creating
 * another, recording the repeat in DuplicatedStrings when checkDuplicate is set, and also
 * remembers strings whose text contains a "{0}" placeholder. Str, Translate, ValueString, Obj and
 * ToString all return the English text, whatever language is asked for.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using ZalmeMex.Entry;


namespace ZalmeMex.Features.Strings
{
    /// <summary>
    /// Indexes items by their I18 identifier, so Contains and the indexer in New look strings up by
    /// that key.
    /// </summary>
    public class StrPrtI18Collection : KeyedCollection<string, StrPtrI18>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetKeyForItem(StrPtrI18 item)
        {
            return item.I18;
        }
    }


    public class StrPtrI18 : IStrPtr, IFormattable, IEntry
    {
        private readonly string _i18;

        public string I18
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _i18;
            }
        }

        #region LANGUAGES
        public static string[] LangArray;
        public static string[] LanguageArray;
        #endregion

        private static readonly StrPrtI18Collection AllStringsWithTranslation;
        private static readonly List<StrPtrI18> AllParametricStrings;
        public static readonly List<string> DuplicatedStrings;
        string _strEn;


        /// <summary>
        /// The entity state is always Valid, and UsageCounter changes only through
        /// IncrementUsageCounter.
        /// </summary>
        public EEntState EntState { get { return EEntState.Valid; } }
        public void IncrementUsageCounter() { ++UsageCounter; }
        public UInt32 UsageCounter { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private StrPtrI18(string i18, string strEn)
        {
            _i18 = i18;
            _strEn = strEn;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static StrPtrI18()
        {
            AllStringsWithTranslation = new StrPrtI18Collection();
            AllParametricStrings = new List<StrPtrI18>();
            DuplicatedStrings = new List<string>();
        }

        /// <summary>
        /// Registers the string with duplicate tracking turned on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StrPtrI18 New(string i18, string strEn)
        {
            return New(i18, strEn, true);
        }

        public string Str
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _strEn;
            }
        }

        /// <summary>
        /// The lang argument is ignored, and the English text is returned for any language.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Translate(string lang)
        {
            return _strEn;
        }

        public string ValueString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Str;
            }
        }

        public object Obj
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Str;
            }
        }

        /// <summary>
        /// A null key returns null. The lookup and the add run under one lock on the collection, so
        /// concurrent calls with the same key share a single instance. For a key that already
        /// exists, strEn is ignored. For a new key, strEn must not be null, because it is searched
        /// for "{0}".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StrPtrI18 New(string stri18, string strEn, bool checkDuplicate)
        {
            if (stri18 == null)
                return null;
            StrPtrI18 newStr;
            lock (AllStringsWithTranslation)
            {
                if (AllStringsWithTranslation.Contains(stri18))
                {
                    if (checkDuplicate)
                        if (!DuplicatedStrings.Contains(stri18))
                            DuplicatedStrings.Add(stri18);
                    return AllStringsWithTranslation[stri18];
                }
                newStr = new StrPtrI18(stri18, strEn);
                AllStringsWithTranslation.Add(newStr);
                // Only "{0}" is checked, so a text that uses only "{1}" is not recorded as
                // parametric.
                if (strEn.IndexOf("{0}", StringComparison.Ordinal) != -1)
                    AllParametricStrings.Add(newStr);
            }
            return newStr;
        }

        #region IFormattable Members

        /// <summary>
        /// The format and the provider are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return _strEn;
        }

        #endregion
    }
}
