using System.Collections.Generic;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Optimization
{
    /// <summary>
    /// Class that can be use to optimize the current implementation of list.add(T.parse(s))
    /// </summary>
    public static class CsvOptimized
    {
        public delegate T ParseFunction<T>(string s);

        /// <summary>
        /// Uses the shared number format (CompasStaticVars) so parsing does not depend on the current
        /// culture.
        /// </summary>
        public static readonly ParseFunction<float> ParseFloatStd = s => float.Parse(s, CompasStaticVars.TheNumberFormat);

        public static readonly ParseFunction<int> ParseIntStd = s => int.Parse(s, CompasStaticVars.TheNumberFormat);

        /// <summary>
        /// This one parses with the current culture, unlike the float and int parsers.
        /// </summary>
        public static readonly ParseFunction<uint> ParseUintStd = uint.Parse;



        /// <summary>
        /// Return a list of values parsed from a csv string and parseFunction
        /// </summary>
        public static List<T> ParseCsvToList<T>(string csv, ParseFunction<T> f)
        {
            var result = new List<T>();
            // Null or empty input gives an empty list, but ";" gives two empty items, each passed
            // to f.
            if (string.IsNullOrEmpty(csv)) return result;

            int lastIndex = 0, index = csv.IndexOf(';');
            while (index != -1)
            {
                var x = csv.Substring(lastIndex, index - lastIndex);
                result.Add(f(x));
                lastIndex = index + 1;
                index = csv.IndexOf(';', lastIndex);
            }
            // The text after the last separator is always parsed, so a trailing ";" passes an
            // empty string to f. Example: "1;2" gives f("1") and f("2").
            result.Add(f(csv.Substring(lastIndex)));
            return result;
        }

        /// <summary>
        /// Feed the list as a list.add(f(x)) would do
        /// </summary>
        public static void ParseCsvAddToList<T>(string csv, ParseFunction<T> f, List<T> list)
        {
            // Values are appended to the existing list. If f throws, the items already parsed stay
            // in the list.
            if (string.IsNullOrEmpty(csv)) return;

            int lastIndex = 0, index = csv.IndexOf(';');
            while (index != -1)
            {
                var x = csv.Substring(lastIndex, index - lastIndex);
                list.Add(f(x));
                lastIndex = index + 1;
                index = csv.IndexOf(';', lastIndex);
            }
            list.Add(f(csv.Substring(lastIndex)));
            return;
        }
    }

}
