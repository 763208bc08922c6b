/*
 * Parses software revisions (major, minor, letter) out of firmware file names and node revision
 * strings, orders a node's revision against a file's, and checks checksummed hex text lines;
 * BootloadTask pairs a target CAN id with a file. GetRevisionFromFileName cuts the revision part
 * out of a name and hands it to GetSWRevisionFromString, which reads either a fixed-position
 * two-character major or runs a recursive character parser, all results written through ref
 * parameters. CompareRevisionGlobal then orders two parsed revisions, treating a uint.MaxValue
 * major as -1.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Can.Bootloader
{
    public static class BootloaderHelper
    {
        /// <summary>
        /// Compares by ordinal character code and recursively strips matched first characters from
        /// both ref strings, so callers see the shortened strings afterwards. An empty node string
        /// against a non-empty file string gives 1 and the reverse gives -1; e.g. "b" vs "a" gives
        /// 1, while "ab" vs "ab" ends with both empty and returns 0.
        /// </summary>
        private static int CompareRevisionLetter(ref string nodeSWRevLetter, ref string fileSWRevLetter)
        {
            if (nodeSWRevLetter.Length <= 0)
            {
                if (fileSWRevLetter.Length > 0)
                    return 1;

                return 0;
            }

            if (fileSWRevLetter.Length <= 0)
                return -1;

            if (nodeSWRevLetter[0] > fileSWRevLetter[0])
                return 1;

            if (nodeSWRevLetter[0] < fileSWRevLetter[0])
                return -1;

            nodeSWRevLetter = nodeSWRevLetter.Substring(1);

            fileSWRevLetter = fileSWRevLetter.Substring(1);

            return BootloaderHelper.CompareRevisionLetter(ref nodeSWRevLetter, ref fileSWRevLetter);
        }

        /// <summary>
        /// Returns 1 when the node ranks above the file, 0 when equal and -1 otherwise, checking
        /// major, then minor, then letter; e.g. node 3.2 vs file 3.1 gives 1, node 3.1a vs file
        /// 3.1b gives -1. A uint.MaxValue major on either side, which the parsers write for "XX" or
        /// "00", returns -1 before anything is compared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CompareRevisionGlobal(uint nodeSWRevMajorNumber, uint nodeSWRevMinorNumber, string nodeSWRevLetter, uint fileSWRevMajorNumber, uint fileSWRevMinorNumber, string fileSWRevLetter)
        {
            if (fileSWRevMajorNumber == uint.MaxValue || nodeSWRevMajorNumber == uint.MaxValue) return -1;

            if (nodeSWRevMajorNumber > fileSWRevMajorNumber)
                return 1;

            if (nodeSWRevMajorNumber == fileSWRevMajorNumber)
            {
                if (nodeSWRevMinorNumber > fileSWRevMinorNumber)
                    return 1;

                if (nodeSWRevMinorNumber == fileSWRevMinorNumber)
                {
                    // If this call strips a common prefix through ref, the differing characters
                    // remain, so the second call sees the same ordering.
                    if (BootloaderHelper.CompareRevisionLetter(ref nodeSWRevLetter, ref fileSWRevLetter) > 0)
                        return 1;

                    if (BootloaderHelper.CompareRevisionLetter(ref nodeSWRevLetter, ref fileSWRevLetter) < 0)
                        return -1;

                    return 0;
                }

                return -1;
            }


            return -1;
        }

        /// <summary>
        /// SOFT/4004 .txt or .hex names carry a two-character major at positions 10-11 once
        /// underscores are removed, and only the major is written. Any other name must be longer
        /// than nine characters and end in ".acan", or be six or seven characters and end in
        /// ".hex"; otherwise FormatException is thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetRevisionFromFileName(string fileName, ref uint revMajorNumber, ref uint revMinorNumber, ref string revLetter)
        {
            if (fileName.EndsWith(@".txt", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(@".hex", StringComparison.OrdinalIgnoreCase))
            {
                if (fileName.StartsWith(@"SOFT", StringComparison.OrdinalIgnoreCase) || fileName.StartsWith(@"4004", StringComparison.OrdinalIgnoreCase))
                {
                    var fileName2 = fileName.Replace(@"_", @"");

                    if (fileName2.Length <= 12) return false;

                    var revXs = fileName2.Substring(10, 2);

                    if (revXs == @"XX" || revXs == @"00")
                    {
                        revMajorNumber = uint.MaxValue;
                        return true;
                    }
                    
                    return Elements.SomeFunctions.TryParseAndWriteUInt(revXs, ref revMajorNumber, 0U, 999U);
                }
            }

            string substring="";
            if (fileName.Length > 9)
            {
                // Searches backwards from the '.' of ".acan" over eight positions for '_' and
                // takes the text up to the extension; e.g. "node_12.3a.acan" yields "12.3a". With
                // no underscore in range the substring stays empty and parsing returns false.
                if (fileName.Substring(fileName.Length - 5, 5) == @".acan")
                {
                    for (int i = fileName.Length - 5; i > fileName.Length - 13; --i)
                    {
                        if (fileName[i] == '_')
                        {
                            substring = fileName.Substring(i + 1, fileName.Length - i - 6);
                            break;
                        }
                    }
                }
                else
                    throw new FormatException(@"Incorrect file name");
            }
            else
            {
                if (fileName.Length <= 7)
                {
                    if (fileName.Length > 5)
                    {
                        if (fileName.Substring(fileName.Length - 4, 4) == @".hex")
                        {
                            // Same backward search over four positions; e.g. "a_1.hex" yields "1".
                            for (int index = fileName.Length - 4; index > fileName.Length - 8; --index)
                            {
                                if (fileName[index] == '_')
                                {
                                    substring = fileName.Substring(index + 1, fileName.Length - index - 5);
                                    break;
                                }
                            }
                        }
                        else
                            throw new FormatException(@"Incorrect file name");
                    }
                    else
                        throw new FormatException(@"Incorrect file name");
                }
                else
                    throw new FormatException(@"Incorrect file name");
            }
            return BootloaderHelper.GetSWRevisionFromString(ref substring, ref revMajorNumber, ref revMinorNumber, ref revLetter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetSWRevisionFromString(ref string swRevString, ref uint revMajorNumber, ref uint revMinorNumber, ref string revLetter)
        {
            if (string.IsNullOrEmpty(swRevString))
            {
                return false;
            }

            // The recursive parser treats zero/empty outputs as "nothing parsed yet", so they must
            // be cleared before it starts.
            revMajorNumber = 0;
            revMinorNumber = 0;
            revLetter = @"";

            if (swRevString.StartsWith(@"SOFT", StringComparison.Ordinal))
            {
                var strRev = swRevString.Substring(12);
                if (strRev == @"XX" || strRev == @"00")
                {
                    revMajorNumber = uint.MaxValue;
                    return true;
                }
                
            	return Elements.SomeFunctions.TryParseAndWriteUInt(strRev, ref revMajorNumber, 0U, 999U);
            }

            return GetSWRevisionFromStringLoop(ref swRevString, ref revMajorNumber, ref revMinorNumber, ref revLetter);
		}

		/// <summary>
		/// Consumes one character per recursion. Leading non-digits are skipped, digits build the
		/// major until a minor or letter exists, '.' starts the minor, and letters are appended to
		/// revLetter; a digit after a letter or any other character returns false. Example:
		/// "V12.3a" gives major 12, minor 3, letter "a".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool GetSWRevisionFromStringLoop(ref string swRevString, ref uint revMajNumber, ref uint revMinNumber, ref string revLetter)
		{
			if (string.IsNullOrEmpty(swRevString))
				return true;

			// Leading non-digits other than '.' are skipped only while nothing has been parsed yet.
			if ((swRevString[0] < 48 || swRevString[0] > 57) && swRevString[0] != '.' && (revMajNumber == 0U && revMinNumber == 0U) && string.IsNullOrEmpty(revLetter))
			{
				swRevString = swRevString.Substring(1);

				return GetSWRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
			}

			uint digit = 0;
			if (swRevString[0] >= 48 && swRevString[0] <= 57 && (revMinNumber == 0U && string.IsNullOrEmpty(revLetter)))
			{

				Elements.SomeFunctions.TryParseAndWriteUInt(swRevString.Substring(0, 1), ref digit, 0U, uint.MaxValue);

				revMajNumber = revMajNumber * 10U;
				revMajNumber = revMajNumber + digit;
				swRevString = swRevString.Substring(1);
				return GetSWRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
			}

			if (swRevString[0] == '.')
			{
				if (swRevString.Length < 2) throw new FormatException("Sw String is smaller than 2");

				swRevString = swRevString.Substring(1);

				// Reads digits until the minor becomes nonzero, so ".05" gives 5; a non-digit
				// here, or a minor that stays zero as in ".0", throws.
				while (revMinNumber == 0 && !string.IsNullOrEmpty(swRevString))
				{
					if (swRevString[0] >= 48 && swRevString[0] <= 57)
					{
						Elements.SomeFunctions.TryParseAndWriteUInt(swRevString.Substring(0, 1), ref digit, 0U, uint.MaxValue);

						revMinNumber = revMinNumber * 10U;
						revMinNumber += digit;
						swRevString = swRevString.Substring(1);
					}
					else
						throw new Exception("Error while parsing");
				}

				if (revMinNumber == 0U)
					throw new Exception("Error while parsing");

				return GetSWRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
			}

			// Reached once the minor is nonzero, so later digits extend it; after ".1" a '2' makes
			// it 12.
			if (swRevString[0] >= 48 && swRevString[0] <= 57 && string.IsNullOrEmpty(revLetter))
			{
				Elements.SomeFunctions.TryParseAndWriteUInt(swRevString.Substring(0, 1), ref digit, 0U, uint.MaxValue);

				revMinNumber = revMinNumber * 10;
				revMinNumber = revMinNumber + digit;
				swRevString = swRevString.Substring(1);
				return GetSWRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
			}

			if ((swRevString[0] >= 65 && swRevString[0] <= 90) || (swRevString[0] >= 97 && swRevString[0] <= 122))
			{
				revLetter = revLetter + swRevString[0];
				swRevString = swRevString.Substring(1);
				return GetSWRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
			}

			return false;
		}


        /// <summary>
        /// Treats text after the first character as hex byte pairs, the last pair being the
        /// checksum. Example: ":0102FD" sums 1+2=3, and (256-3)%256=253=0xFD, so it is valid.
        /// Non-hex pairs make Convert.ToByte throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LineIsValid(string line)
        {
            int checkSum = 0;

            int i = 1;
            if (string.IsNullOrEmpty(line)) return false;

            while (i < line.Length - 2)
            {
                checkSum += Convert.ToByte(line.Substring(i, 2), 16);

                i += 2;
            }

            short lineCheckSum = Convert.ToByte(line.Substring(i, 2), 16);
            // Equals (256 - checkSum % 256) % 256, so a sum whose low byte is zero expects
            // checksum 0.
            checkSum = (checkSum / 256 * 256 - checkSum + 256) % 256;

            return (checkSum == lineCheckSum);
        }
    }

    public class BootloadTask
    {
        public byte BootloadCanId { get; set; }

        public string BootloadFile { get; set; }

        public BootloadTask(byte aCanId, string aFile)
        {
            BootloadCanId = aCanId;
            BootloadFile = aFile;
        }
    }
}
