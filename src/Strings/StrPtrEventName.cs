/*
 * Holds an event label as up to three interned parts: a head, a content and an optional extra
 * info. It rebuilds the full text or its translation by joining these parts. The string
 * constructor splits an incoming label on the first " : " and then on the first '[' in the rest.
 * It interns the head with StrPtr.New and the other parts with StrPtr.NewCheckForParams, so
 * entries with parameters can be reused. Str and Translate join the parts back with the same
 * separators, translating each part on its own.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Strings
{
    public class StrPtrEventName : IStrPtr, IFormattable
    {
        /// <summary>
        /// Head is null when the label had no " : " separator. Str and Translate then return only
        /// the content, so extra info is not shown in that case.
        /// </summary>
        private readonly IStrPtr _head;
        private readonly IStrPtr _content;
        private readonly IStrPtr _extraInfo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrPtrEventName(IStrPtr head, IStrPtr content)
        {
            _head = head;
            _content = content;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrPtrEventName(IStrPtr head, IStrPtr content, IStrPtr extraInfo)
        {
            _head = head;
            _content = content;
            _extraInfo = extraInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrPtrEventName(string str)
        {
            // str must not be null. Example: "Alarm : Door open [Zone 2]" gives head "Alarm",
            // content "Door open" and extra info "[Zone 2]", which Str joins back into the same
            // text.
            if (str.IndexOf(" : ", StringComparison.Ordinal) != -1)
            {
                var indexSemicolon = str.IndexOf(" : ", StringComparison.Ordinal);
                var strHead = str.Substring(0, indexSemicolon);
                var strContent = str.Substring(indexSemicolon + 3);
                _head = StrPtr.New(strHead);

                int i = strContent.IndexOf('[');
                if (i == -1)
                {
                    _content = StrPtr.NewCheckForParams(strContent);
                    return;
                }
                if (i > 0)
                {
                    // The substring stops one character before '[' to drop the space that Str adds
                    // back between content and extra info.
                    _content = StrPtr.NewCheckForParams(strContent.Substring(0, i - 1));
                }
                else
                {
                    _content = CStr.Gen.Empty;
                }

                _extraInfo = StrPtr.NewCheckForParams(strContent.Substring(i));
                return;
            }

            _content = StrPtr.NewCheckForParams(str);
        }

        // ReSharper disable once InconsistentNaming
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Str;
        }

        public string Str
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Check if it has a head 
                if (_head != null)
                {
                    // Check if it has extra info
                    return _extraInfo == null ? 
                        _head.Str + " : " + _content.Str : 
                        _head.Str + " : " + _content.Str + " " + _extraInfo.Str;
                }
                // no head, content only
                return _content.Str;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Translate(string lang)
        {
            // Check if it has a head 
            if (_head != null)
            {
                // Check if it has extra info
                return _extraInfo == null ? 
                    _head.Translate(lang) + " : " + _content.Translate(lang) : 
                    _head.Translate(lang) + " : " + _content.Translate(lang) + " " + _extraInfo.Translate(lang);
            }
            // no head, content only
            return _content.Translate(lang);
        }
    }
}
