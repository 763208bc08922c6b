/*
 * Static helpers for element values: range texts for display, bit and sign conversions, IPv4
 * address and netmask checks, and a family of TryParseAndWrite extension methods. Each of these
 * methods parses a text, checks it against bounds and writes the ref target only on success,
 * returning false instead of throwing. Most parsing uses the program's culture or number format
 * from CompasStaticVars. The exact date form and the IP checks use the invariant culture instead.
 */
using System.Collections.Generic;
using System;
using System.Net;
using System.Globalization;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Elements
{
    static internal class SomeFunctions
    {
        /// <summary>
        /// For example, true gives "True/False (True)", formatted in the program's culture.
        /// </summary>
        static public string TrueFalseRange(Boolean def)
        {
            return "True/False (" + def.ToString(CompasStaticVars.TheCultureInfo) + ")";
        }

        /// <summary>
        /// Three floats give "min/max (default)", so 0, 10 and 5 give "0/10 (5)". Other non-null
        /// values are joined through their own ToString, and a null among the three gives "".
        /// </summary>
        static public string Range(object min, object max, object defa)
        {
            if (defa is float && min is float && max is float)
            {
                return ((float)min).ToString(CompasStaticVars.TheNumberFormat) + "/" + ((float)max).ToString(CompasStaticVars.TheCultureInfo) + " (" + ((float)defa).ToString(CompasStaticVars.TheCultureInfo) + ")";
            }
            else if (min != null && max != null && defa != null)
            {
                return min + "/" + max + " (" + defa + ")";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// C# keeps only the low five bits of a shift count, so 1 &lt;&lt; 32 would be 1; bits
        /// outside 0..31 are therefore refused. Bit 31 still works for negative numbers, since the
        /// mask is then int.MinValue.
        /// </summary>
        static public bool GetBitOfInt(int theInt, int bitnumber)
        {
            if (bitnumber >= 0 && bitnumber < 32)
            {
                int mask = 1 << bitnumber;
                return (theInt & mask) == mask;
            }
            else
            {
                return false;
            }
        }

        static public int BoolToInt(bool a)
        {
            if (a)
                return 1;
            return 0;
        }

        /// <summary>
        /// For 0..65535 it reads the value as a signed 16-bit two's-complement number: 32767 stays
        /// 32767, 32768 gives -32768 and 65535 gives -1.
        /// </summary>
        static public int ConvertUint16ToInt(uint value)
        {
            if (value > 32767)
            {
                return (int)value - 65536;
            }
            else
            {
                return (int)value;
            }
        }

        /// <summary>
        /// Any non-zero value is true, not only 1.
        /// </summary>
        static public bool ByteToBool(this int value)
        {
            if (value == 0) return false;
            return true;
        }

        static public bool ByteToBool(this uint value)
        {
            if (value == 0) return false;
            return true;
        }

        /// <summary>
        /// An empty text is accepted, and null makes Parse throw, which gives false.
        /// IPAddress.Parse also takes IPv6 and short IPv4 forms such as "10.1".
        /// </summary>
        static public bool CheckIP(string anIP)
        {
            if (anIP == "") return true;  // empty IP is accepted.
            try
            {
                IPAddress a = IPAddress.Parse(anIP);
            }
            catch (System.Exception)
            { return false;}

            return true;
        }

        /// <summary>
        /// The newer network settings' check (Features.Network.NetworkConfig): a dotted IPv4 address
        /// of four decimal parts from 0 to 255. Unlike CheckIP, an empty text and the short forms are
        /// refused.
        /// </summary>
        static public bool CheckIp(string anIp)
        {
            if (anIp == null) return false;
            // The split must give exactly four parts, so "1.2.3" and "1.2.3.4.5" fail.
            string[] parts = anIp.Split('.');
            if (parts.Length != 4) return false;
            foreach (string part in parts)
            {
                byte b;
                // NumberStyles.None allows digits only, so signs, spaces and empty parts fail, and
                // byte's range rejects 256. Leading zeros pass, so "010" reads as 10.
                if (!byte.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out b)) return false;
            }
            return true;
        }

        /// <summary>
        /// An IPv4 network mask (CheckIp), whose set bits are contiguous from the highest one.
        /// </summary>
        static public bool CheckNetmask(string aMask)
        {
            // CheckIp has already made every part a 0..255 decimal, so byte.Parse below cannot
            // fail.
            if (!CheckIp(aMask)) return false;
            uint mask = 0;
            foreach (string part in aMask.Split('.'))
            {
                mask = (mask << 8) | byte.Parse(part, CultureInfo.InvariantCulture);
            }
            uint inverted = ~mask;
            return (inverted & (inverted + 1)) == 0;
        }

        /// <summary>
        /// Only digits and '-' pass the filter, so spaces, '+' and decimal points are refused
        /// before parsing. An empty text passes the filter but Parse throws, giving false, and a
        /// value outside Int32 overflows and also gives false. refToInt keeps its old value
        /// whenever the method returns false.
        /// </summary>
        static public bool TryParseAndWriteInt(this string astring, ref Int32 refToInt, Boolean allowSign, Int32 minvalue, Int32 maxvalue)
        {
            try
            {
                foreach (char ch in astring.ToCharArray())
                {
                    if (!(ch >= '0' && ch <= '9') && ch != '-')
                        return false;
                }

                Int32 parsed = 0;

                if (allowSign)
                    parsed = Int32.Parse(astring, System.Globalization.NumberStyles.AllowLeadingSign, CompasStaticVars.TheNumberFormat);
                else
                    parsed = Int32.Parse(astring, CompasStaticVars.TheNumberFormat);

                if (parsed >= minvalue && parsed <= maxvalue)
                {
                    refToInt = parsed;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            { return false;}
        }

        /// <summary>
        /// Only digits pass, so any sign is refused. "" and values above 4294967295 make Parse
        /// throw, which returns false. The target changes only when minvalue &lt;= value &lt;=
        /// maxvalue.
        /// </summary>
        static public bool TryParseAndWriteUInt(this string astring, ref UInt32 refToUInt, UInt32 minvalue, UInt32 maxvalue)
        {
            try
            {
                foreach (char ch in astring.ToCharArray())
                {
                    if (!(ch >= '0' && ch <= '9')) return false;
                }
                UInt32 parsed = UInt32.Parse(astring);
                if (parsed >= minvalue && parsed <= maxvalue)
                {
                    refToUInt = parsed;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            { return false;}
        }

        /// <summary>
        /// There is no character filter here. The default parse style accepts surrounding spaces
        /// and a leading '+', and negative values overflow and return false.
        /// </summary>
        /// <summary>
        /// The texts joined by semicolons ("a;b;c"); an empty list gives "".
        /// </summary>
        static public string ConcatListSemicolon(List<string> list)
        {
            return string.Join(";", list);
        }

        /// <summary>
        /// The forms without bounds: any value of the type is taken (a sign too, for an Int32).
        /// </summary>
        static public bool TryParseAndWriteInt(this string astring, ref Int32 refToInt)
        {
            return TryParseAndWriteInt(astring, ref refToInt, true, Int32.MinValue, Int32.MaxValue);
        }

        static public bool TryParseAndWriteUInt(this string astring, ref UInt32 refToUInt)
        {
            return TryParseAndWriteUInt(astring, ref refToUInt, UInt32.MinValue, UInt32.MaxValue);
        }

        static public bool TryParseAndWriteFloat(this string astring, ref float refToFloat)
        {
            // A text read as NaN fails both bound comparisons and gives false even here, and
            // infinities lie outside float's range and fail too.
            return TryParseAndWriteFloat(astring, ref refToFloat, float.MinValue, float.MaxValue);
        }

        static public bool TryParseAndWriteUShort(this string astring, ref UInt16 refToUInt, UInt16 minvalue, UInt16 maxvalue)
        {
            try
            {
                // There is no character filter here. The default parse style accepts surrounding
                // spaces and a leading sign, and a value above 65535 or below 0 overflows and
                // returns false.
                UInt16 parsed = UInt16.Parse(astring);
                if (parsed >= minvalue && parsed <= maxvalue)
                {
                    refToUInt = parsed;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            { return false;}
        }

        static public bool TryParseAndWriteUInt8(this string astring, ref Byte refToByte, Byte minvalue, Byte maxvalue)
        {
            try
            {
                // Works like the UShort form for one byte: "256" overflows and gives false, and
                // the bounds can narrow 0..255 further.
                Byte parsed = Byte.Parse(astring);
                if (parsed >= minvalue && parsed <= maxvalue)
                {
                    refToByte = parsed;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            { return false;}
        }

        /// <summary>
        /// The text must parse in the program's number format and lie within [minvalue, maxvalue];
        /// otherwise the method returns false and the target keeps its value.
        /// </summary>
        static public bool TryParseAndWriteFloat(this string astring, ref float refToFloat, float minvalue, float maxvalue)
        {
            try
            {
                float parsed = 0;
                parsed = float.Parse(astring, CompasStaticVars.TheNumberFormat);
                if (parsed >= minvalue && parsed <= maxvalue)
                {
                    refToFloat = parsed;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            { return false;}
        }

        static public bool TryParseAndWriteDateTime(this string astring, ref DateTime refToDateTime)
        {
            try
            {
                // The value is written only when the whole text reads as a date and time.
                DateTime parsed = DateTime.Parse(astring, CompasStaticVars.TheCultureInfo);
                refToDateTime = parsed;
                return true;
            }
            catch (System.Exception)
            { return false;}
        }

        /// <summary>
        /// Same as TryParseAndWriteDateTime(astring, ref refToDateTime) for a text in the exact
        /// format given (ex: "yyyyMMddTHHmmss"), read in the invariant culture.
        /// </summary>
        static public bool TryParseAndWriteDateTime(this string astring, ref DateTime refToDateTime, string format)
        {
            DateTime parsed;
            // The whole text must match the format exactly, so a missing or extra character fails
            // and the target is left unchanged.
            if (DateTime.TryParseExact(astring, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsed))
            {
                refToDateTime = parsed;
                return true;
            }
            return false;
        }

        static public bool TryParseAndWriteBoolean(this string astring, ref bool refToBool)
        {
            try
            {
                // The comparison ignores case, so "true", "True" and "TRUE" all count; null throws
                // inside the try and gives false.
                if (astring.ToUpper() == "TRUE")
                {
                    refToBool = true;
                    return true;
                }
                else if (astring.ToUpper() == "FALSE")
                {
                    refToBool = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            { return false;}
        }

        /// <summary>
        /// Warning maps to 2, Minor to 4, Major to 6 and Critical to 8; any other severity gives 0.
        /// </summary>
        static public int DefaultConvertSeverityTypeToLevel(SomeEnum.SeverityType asevtype)
        {
            if (asevtype == SomeEnum.SeverityType.Warning)
            {
                return 2;
            }
            else if (asevtype == SomeEnum.SeverityType.Minor)
            {
                return 4;
            }
            else if (asevtype == SomeEnum.SeverityType.Major)
            {
                return 6;
            }
            else if (asevtype == SomeEnum.SeverityType.Critical)
            {
                return 8;
            }
            else
            {
                return 0;
            }
        }

        static public int Convert4Chars(char a, char b, char c, char d)
        {
            // a is the lowest byte and d the highest: 'A','B','C','D' (0x41..0x44) give
            // 0x44434241, the four chars in little-endian order.
            return d * 256 * 256 * 256 + c * 256 * 256 + b * 256 + a;
        }

        /// <summary>
        /// Will return true ONLY if the searched path equals before of after ""/nn/". If part of a biggger number, will return false
        /// </summary>
        /// <param name="stringToSearch">A string to search. Must end with a / "x/"</param>
        static public bool CheckIfPathStartsWith(string searchedPathString, string stringToSearch)
        {
            // After a prefix match, the result depends on the next character. Searching "1/2" in
            // "1/2/5" meets '/' and gives true, while in "1/25" it meets '5' and gives false. An
            // exact match gives true, and a text that does not start with the searched one gives
            // false.
            if (searchedPathString.StartsWith(stringToSearch))
            {
                if (searchedPathString.Length == stringToSearch.Length)
                {
                    return true;
                }
                else if (searchedPathString.Length > stringToSearch.Length)
                {
                    char nextChar = searchedPathString[stringToSearch.Length];
                    if (nextChar < '0' || nextChar > '9') return true;
                }
            }
            return false;
        }
    }
}
