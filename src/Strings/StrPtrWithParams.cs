/*
 * Pairs a StrPtr template with an array of parameter strings and fills in the template on demand.
 * Every created instance is kept in a shared static list, so an equal template-and-parameters pair
 * is reused. New looks up or adds entries under a lock on that list, and GetIfMatch searches it by
 * the filled-in text. Str and Translate run string.Format over the template or its translation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Strings
{
    public class StrPtrWithParams : IStrPtr, IFormattable
    {
        /// <summary>
        /// Shared registry guarded by locking on the list itself. Entries are never removed, and
        /// lookups scan it linearly.
        /// </summary>
        private static readonly List<StrPtrWithParams> List;
        private readonly StrPtr _strPtr;
        public string[] Parameters;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrPtrWithParams(StrPtr strPtr, string[] parameters)
        {
            _strPtr = strPtr;
            Parameters = parameters;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StrPtrWithParams GetIfMatch(string str)
        {
            lock (List)
            {
                // Each entry is compared by its formatted Str, so a lookup formats every template
                // in the list until one equals str.
                foreach (var strPtrWithParam in List)
                {
                    if (strPtrWithParam.Str == str)
                    {
                        return strPtrWithParam;
                    }
                }
                
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StrPtrWithParams New(StrPtr strPtr, string[] parameters)
        {
            lock (List)
            {
                foreach (var strPtrWithParam in List)
                {
                    // Templates match by reference, which works because StrPtr.New interns one
                    // instance per text. The parameters must then match element by element with
                    // ordinal string equality.
                    if (strPtrWithParam._strPtr == strPtr && strPtrWithParam.Parameters.Length == parameters.Length)
                    {
                        var equals = true;
                        for (int i = 0; i < strPtrWithParam.Parameters.Length; i++)
                        {
                            if (strPtrWithParam.Parameters[i] != parameters[i])
                            {
                                equals = false;
                            }
                        }
                        if (equals)
                        {
                            return strPtrWithParam;
                        }
                    }
                }

                var r = new StrPtrWithParams(strPtr, parameters);
                List.Add(r);
                return r;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StrPtrWithParams New(StrPtr strPtr, uint param)
        {
            // Numbers are formatted with the invariant culture, so the same value always yields
            // the same parameter string for matching.
            return New(strPtr, new string[] { param.ToString(CultureInfo.InvariantCulture) });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StrPtrWithParams New(StrPtr strPtr, uint param0, uint param1)
        {
            return New(strPtr, new string[] { param0.ToString(CultureInfo.InvariantCulture), param1.ToString(CultureInfo.InvariantCulture) });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StrPtrWithParams New(StrPtr strPtr, int param)
        {
            return New(strPtr, new string[] { param.ToString(CultureInfo.InvariantCulture) });
        }


        public string Str
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (Parameters != null)
                {
                    return string.Format(_strPtr.Str, Parameters);
                }
                return _strPtr.Str;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        // ReSharper disable once InconsistentNaming
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Translate(string lang)
        {
            if (Parameters != null)
            {
                // The translated template gets the same parameters. Example: "Zone {0}" with {"2"}
                // gives "Zone 2". A placeholder index beyond the Parameters length makes
                // string.Format throw FormatException.
                return string.Format(_strPtr.Translate(lang), Parameters);
            }
            return _strPtr.Translate(lang);
        }

        static StrPtrWithParams()
        {
            List = new List<StrPtrWithParams>();
        }
    }
}
