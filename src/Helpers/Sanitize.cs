using System;
using System.Text;
using System.Globalization;

namespace ZalmeMex.Helpers
{
    internal static class Sanitize
    {
        /// <summary>
        /// Makes the string value safe for including within JavaScript. Optionally includes
        /// double quotes around the value. This method performs both JavaScript and HTML encoding
        /// to make the resulting string safe for including as JavaScript in an HTML page.
        /// Replaces ', ", \, newlines, carriage returns, tabs, html-start (&lt;), html-end(&gt;).
        /// </summary>
        /// <param name="value">String to make safe.</param>
        /// <param name="addDoubleQuotes">Specifies to include double quotes around the string.</param>
        /// <returns>JavaScript safe string.</returns>
        public static string JavaScriptStringEncode(string value, bool addDoubleQuotes)
        {
            // Null and empty give the same result: an empty string, or "" when quotes are
            // requested.
            if (string.IsNullOrEmpty(value))
                return addDoubleQuotes ? @"""""" : string.Empty;

            int len = value.Length;
            bool needsEncode = false;
            char c;
            for (int i = 0; i < len; i++)
            {
                c = value[i];

                // A single scan decides whether any character needs escaping; if none does, the
                // input string is returned without building a new one.
                if (c < 32 || c == '\'' || c == '"' || c == '<' || c == '>' || c == '\\')
                {
                    needsEncode = true;
                    break;
                }
            }
            if (!needsEncode)
                return addDoubleQuotes ? "\"" + value + "\"" : value;
            var sb = new StringBuilder();
            if (addDoubleQuotes)
                sb.Append('"');

            for (int i = 0; i < len; i++)
            {
                c = value[i];

                if (c < 8 || c == 11 || (c >= 14 && c < 32) || c == '\'' || c == '<' || c == '>')
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "\\u{0:x4}", (int)c);
                    continue;
                }

                int ci = (int)c;
                // The characters left here are backspace, tab, newline, form feed, carriage
                // return, double quote and backslash, which get their short JSON escapes. Every
                // other character is copied as is.
                switch (ci)
                {
                    case 8:
                        sb.Append(@"\b");
                        break;
                    case 9:
                        sb.Append(@"\t");
                        break;
                    case 10:
                        sb.Append(@"\n");
                        break;
                    case 12:
                        sb.Append(@"\f");
                        break;
                    case 13:
                        sb.Append(@"\r");
                        break;
                    case 34:
                        sb.Append("\\\"");
                        break;
                    case 92:
                        sb.Append(@"\\");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            if (addDoubleQuotes)
                sb.Append('"');
            return sb.ToString();
        }
    }
}
