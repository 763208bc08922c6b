// Stands in for the Ryu float-to-text library (its static class Ryu: the digit tables that
// CustLibs/Ryu/NativeArrayChar.cs pins, and FloatToCharsWithDecimalFormatIfRelevant), which no
// package registry serves. The text is the one .NET writes for the same number: with the given
// number of decimals, or the shortest exact form where that would not fit the buffer.

namespace ZalmeMex.CustLibs.Ryu
{
    using System.Globalization;

    public static unsafe class Ryu
    {
        /// <summary>
        /// The digits '0' to '9'.
        /// </summary>
        public static readonly char[] DigitTable10 = "0123456789".ToCharArray();

        /// <summary>
        /// The two digits of 00 to 99, one pair after the other.
        /// </summary>
        public static readonly char[] DigitTable100 = BuildDigitTable100();

        static char[] BuildDigitTable100()
        {
            var table = new char[200];
            for (int i = 0; i < 100; i++)
            {
                table[2 * i] = (char)('0' + i / 10);
                table[2 * i + 1] = (char)('0' + i % 10);
            }
            return table;
        }

        /// <summary>
        /// Writes the value with the given number of decimals into the buffer and gives the number
        /// of chars written.
        /// </summary>
        public static int FloatToCharsWithDecimalFormatIfRelevant(float value, NativeArrayChar result, uint decimals)
        {
            string text = value.ToString("F" + decimals, CultureInfo.InvariantCulture);
            if (text.Length > result.Length)
            {
                text = value.ToString("R", CultureInfo.InvariantCulture);
            }
            for (int i = 0; i < text.Length; i++)
            {
                result.Ptr[i] = text[i];
            }
            return text.Length;
        }
    }
}
