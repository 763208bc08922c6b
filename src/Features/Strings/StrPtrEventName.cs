/*
 * Builds an event name from up to three string parts (a head, a content and an optional extra
 * info) and renders them as "head : content extra". It can be made from ready parts or parsed back
 * from text in that same layout, with the parsed pieces registered through StrPtr.New and
 * StrPtr.NewCheckForParams. Str and Translate use one layout, translating each part on its own.
 */
using System;
using ZalmeMex.CStr;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.Strings
{
    public class StrPtrEventName : IStrPtr, IFormattable, IEntry
    {
        private readonly IStrPtr _head;
        private readonly IStrPtr _content;
        private readonly IStrPtr _extraInfo; // test result
        
        // ########################
        #region (IEntry Implementation)
        // ------------------------
        public EEntState EntState { get { return EEntState.Valid; } }
        /// <summary>
        /// Does nothing, so no usage is counted for the composed name or passed on to its parts.
        /// </summary>
        public void IncrementUsageCounter() { }

        public StrPtrEventName(IStrPtr head, IStrPtr content)
        {
            _head = head;
            _content = content;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="head">Print the head of the string (i.e phase name)</param>
        /// <param name="content">Print the main string of the string (i.e Header : {add{param}})</param>
        /// <param name="extraInfo">Print the extra info after the main string (i.e event 1 ? [1])</param>
        public StrPtrEventName(IStrPtr head, IStrPtr content, IStrPtr extraInfo)
        {
            _head = head;
            _content = content;
            _extraInfo = extraInfo;
        }

        /// <summary>Loads a string similar to what ToString will generate and return</summary>
        public StrPtrEventName(string str)
        {
            // Text before the first " : " becomes the head. Without that separator the head stays
            // null, and Str returns the content alone.
            if (str.IndexOf(" : ", StringComparison.Ordinal) != -1)
            {
                int iCut = str.IndexOf(" : ", StringComparison.Ordinal);
                string head = str.Substring(0, iCut);
                // Adding 3 skips the three characters of the " : " separator.
                string rest = str.Substring(iCut + 3);
                _head = StrPtr.New(head);
                // Example: "Phase1 : Overload [1]" gives head "Phase1" and rest "Overload [1]".
                // Here i = 9, so the content is "Overload", because i - 1 drops the space before
                // '[', and the extra info is "[1]".
                int i = rest.IndexOf('[');
                if (i == -1)
                {
                    _content = StrPtr.NewCheckForParams(rest);
                }
                else
                {
                    // When '[' is the first character of rest, the content is empty, and Str still
                    // writes " : " and a space before the extra info.
                    if (i > 0)
                        _content = StrPtr.NewCheckForParams(rest.Substring(0, i - 1));
                    else
                        _content = CStrApi.Empty;
                    
                    _extraInfo = StrPtr.NewCheckForParams(rest.Substring(i));
                }
            }
            else
            {
                _content = StrPtr.NewCheckForParams(str);
            }
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Str;
        }

        /// <summary>
        /// The text itself, where a plain string is asked for.
        /// </summary>
        public static implicit operator string(StrPtrEventName strPtr)
        {
            return strPtr == null ? null : strPtr.Str;
        }

        public string Str
        {
            get
            {
                // Expects _content to be non-null. The layout matches what the string constructor
                // parses, so parsed text renders back the same way.
                if (_head != null)
                {
                    if (_extraInfo == null)
                        return _head.Str + " : " + _content.Str;
                    
                    return _head.Str + " : " + _content.Str + " " + _extraInfo.Str;
                }

                return _content.Str;
            }
        }

        /// <summary>
        /// Only the parts are translated, so the " : " separator and the space stay the same in
        /// every language.
        /// </summary>
        public string Translate(string lang)
        {
            if (_head != null)
            {
                if (_extraInfo == null)
                    return _head.Translate(lang) + " : " + _content.Translate(lang);
                return _head.Translate(lang) + " : " + _content.Translate(lang) + " " + _extraInfo.Translate(lang);
            }

            return _content.Translate(lang);
        }

        // ------------------------
        #endregion
        // ########################
        
        
#region (IStrPtr implementation)

        public string ValueString {
            get
            {
                return Str;
            }
        }

        public object Obj {
            get { return Str; }
        }

#endregion
    }
}
