/*
 * Builds text from a StrPtr template plus arguments and caches one shared instance per
 * template-and-arguments combination. New scans a static list under a lock, returns an earlier
 * instance whose template matches and whose arguments give the same text, and otherwise creates,
 * registers and counts a new one. The text is formatted once in the constructor, GetIfMatch finds
 * an instance by that text, and Translate reformats with the translated template on each call.
 */
namespace ZalmeMex.Features.Strings
{
    using System;
    using System.Collections.Generic;
    using ZalmeMex.Entry;

    public class StrPtrWithParams : IStrPtr, IFormattable, IEntry
    {
        public EEntState EntState { get { return EEntState.Valid; } }

        public void IncrementUsageCounter()
        {
            
        }
        #region Fields --
        /// <summary>
        /// Shared by all instances and threads; every read and write takes a lock on the list
        /// itself, and entries are only added.
        /// </summary>
        private static readonly List<StrPtrWithParams> List = new List<StrPtrWithParams>(); 
        

        private readonly StrPtr _strPtr;
        private readonly object[] _parameters;
        /// <summary>
        /// Formatted once; the fields are readonly, so the cached text stays valid for the
        /// instance's lifetime.
        /// </summary>
        private readonly string _strCache;
        #endregion

        private StrPtrWithParams(StrPtr strPtr, object[] parameters)
        {
            _strPtr = strPtr;
            _parameters = parameters;
            if (_parameters != null)
            {
                // String.Format throws FormatException if the template uses an index beyond the
                // argument count.
                _strCache = String.Format(_strPtr.Str, _parameters);
            }
            else
            {
                _strCache = _strPtr.Str;
            }
        }

        public static StrPtrWithParams GetIfMatch(string str)
        {
            lock (List)
            {
                foreach (var item in List)
                {
                    // Ordinal string equality; the first match in insertion order wins.
                    if (item.Str == str)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        public static StrPtrWithParams New(StrPtr strPtr, object[] parameters)
        {
            lock (List)
            {
                foreach (var strPtrWithParams in List)
                {
                    // Both argument arrays must be non-null here, since their Length is read.
                    if ((strPtrWithParams._strPtr == strPtr) && (strPtrWithParams._parameters.Length == parameters.Length))
                    {
                        bool isOk = true;
                        for (int i = 0; i < strPtrWithParams._parameters.Length; i++)
                        {
                            // Arguments match by their ToString text, with null read as empty, so
                            // the int 5 and the string "5" reuse the same instance.
                            if ((strPtrWithParams._parameters[i] ?? string.Empty).ToString() != (parameters[i] ?? string.Empty).ToString())
                            {
                                isOk = false;
                            }
                        }
                        if (isOk)
                        {
                            return strPtrWithParams;
                        }
                    }

                }

                var strPt = new StrPtrWithParams(strPtr, parameters);
                // The template's usage counter goes up only when a new instance is created, not on
                // reuse.
                strPtr.IncrementUsageCounter();
                List.Add(strPt);
                return strPt;
            }
        }

        public static StrPtrWithParams New(StrPtr strPtr, uint param)
        {
            return New(strPtr, new object[] {param});
        }
        public static StrPtrWithParams New(StrPtr strPtr, uint param0, uint param1)
        {
            return New(strPtr, new object[] { param0, param1 });
        }
        public static StrPtrWithParams New(StrPtr strPtr, int param)
        {
            return New(strPtr, new object[] { param });
        } 
        public static StrPtrWithParams New(StrPtr strPtr, string param)
        {
            return New(strPtr, new object[] { param });
        }

        /// <summary>
        /// Formats directly, without caching or registering an instance.
        /// </summary>
        public static string GetFilledString(StrPtr strPtr, int param)
        { 
            return String.Format(strPtr.Str, param);
        }


        /// <summary>
        /// The text itself, where a plain string is asked for.
        /// </summary>
        public static implicit operator string(StrPtrWithParams strPtr)
        {
            return strPtr == null ? null : strPtr.Str;
        }

        public string Str { get { return _strCache; } }
        /// <summary>
        /// The format and provider are ignored; the cached text is always returned.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Str;
        }
        public string Translate(string lang)
        {
            if (_parameters != null)
            {
                // Same arguments applied to the translated template; the result is not cached.
                return String.Format(_strPtr.Translate(lang), _parameters);
            }
            
            return _strPtr.Translate(lang);
        }

        public string ValueString { get { return Str; } }
        public object Obj { get { return Str; } }
    }
}
