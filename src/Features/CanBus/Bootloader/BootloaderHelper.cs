/*
 * Helpers for deciding whether a firmware file should be bootloaded: extracting a revision from a
 * file name or revision string, comparing a node's revision with a file's, and checking a hex
 * record's checksum. GetRevisionFromFileName picks the revision text out of the name and hands it
 * to GetSwRevisionFromString. That method resolves SOFT forms itself and otherwise runs a
 * recursive character parser producing a major number, a minor number and a letter suffix. An
 * unknown revision is signalled by a major number of UInt32.MaxValue, which CompareRevisionGlobal
 * ranks as -1. Parsing failures come back either as false or as exceptions, depending on the case.
 */
using System;

namespace ZalmeMex.Features.CanBus.Bootloader
{
    public static class BootloaderHelper
    {
        /// <summary>
        /// Returns 1 when the node's revision is higher than the file's, 0 when equal, and -1 when
        /// lower or when either major is the unknown marker. Majors compare first, then minors,
        /// then the letter strings, so node 3.2b against file 3.2a gives 1.
        /// </summary>
        public static int CompareRevisionGlobal(uint nodeSwRevMajorNumber, uint nodeSwRevMinorNumber, string nodeSwRevLetter, uint fileSwRevMajorNumber, uint fileSwRevMinorNumber, string fileSwRevLetter)
        {
            if (fileSwRevMajorNumber == UInt32.MaxValue || nodeSwRevMajorNumber == UInt32.MaxValue)
            {
                return -1;
            }
            if (nodeSwRevMajorNumber > fileSwRevMajorNumber)
            {
                return 1;
            }
            if (nodeSwRevMajorNumber == fileSwRevMajorNumber)
            {
                if (nodeSwRevMinorNumber > fileSwRevMinorNumber)
                {
                    return 1;
                }
                if (nodeSwRevMinorNumber == fileSwRevMinorNumber)
                {
                    // CompareRevisionLetter strips the common prefix from both copies through ref,
                    // so the second call works on the remainder and yields the same sign, since
                    // the first differing character or the emptiness of one side is still there.
                    if (CompareRevisionLetter(ref nodeSwRevLetter, ref fileSwRevLetter) > 0)
                    {
                        return 1;
                    }
                    if (CompareRevisionLetter(ref nodeSwRevLetter, ref fileSwRevLetter) < 0)
                    {
                        return -1;
                    }
                    return 0;
                }
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Example file name: 4004.126.0044_22.acan
        /// Bootloaded file can have 3 different names: "SOFT_XXHHhh (B = 16)", ACAN files and BIN files
        /// </summary>
        /// <param name="fileName">Example file name: 4004.126.0044_22.acan
        /// Bootloaded file can have 3 different names: "SOFT_XXHHhh (B = 16)", ACAN files and BIN files</param>
        /// <param name="revMajorNumber">Consider revisions as a pair of integers x.y (x can be null and y can be a letter).
        /// revMajorNumber equals to x.</param>
        /// <param name="revMinorNumber">Consider revisions as a pair of integers x.y (x can be null and y can be a letter).
        /// revMinorNumber equals to y.</param>
        /// <param name="revLetter">last char of the version, can be used to version hotpatches</param>
        /// <returns></returns>
        public static bool GetRevisionFromFileName(string fileName, ref uint revMajorNumber, ref uint revMinorNumber, ref string revLetter)
        {
            // Names ending in .eafu, .txt or .hex (any case) that start with SOFT or 4004 take
            // their revision from two fixed characters; other names fall through to the suffix
            // rules below.
            if (fileName.EndsWith(".eafu", StringComparison.OrdinalIgnoreCase) ||
                fileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) ||
                fileName.EndsWith(".hex", StringComparison.OrdinalIgnoreCase))
            {
                //Check if it is a soft file
                if (fileName.StartsWith("SOFT", StringComparison.OrdinalIgnoreCase) || fileName.StartsWith("4004", StringComparison.OrdinalIgnoreCase))
                {
                    // With underscores removed, characters 10 and 11 are the revision, so
                    // SOFT_123456_07.eafu gives 07. XX, 00 or RD mark it unknown via
                    // UInt32.MaxValue; otherwise the two characters are parsed as the major number
                    // in the range 0 to 999, with minor and letter left as passed in.
                    string removedUnderScore = fileName.Replace("_", "");
                    if (removedUnderScore.Length <= 12)
                    {
                        return false;
                    }
                    string softRevString = removedUnderScore.Substring(10, 2);
                    if(softRevString == "XX" || softRevString == "00" || softRevString == "RD")
                    {
                        revMajorNumber = UInt32.MaxValue;
                        return true;
                    }
                    return ZalmeMex.Elements.SomeFunctions.TryParseAndWriteUInt(softRevString, ref revMajorNumber, 0, 999);
                }
            }

            //Fill string containing revision of file
            string revString = "";
            // Names longer than 9 characters must end in .acan (case-sensitive), and the revision
            // is the text after the last underscore found among the 8 characters ending at the
            // suffix's dot. For 4004.126.0044_22.acan (length 21), the search starts at the dot at
            // index 16, finds the underscore at 13 and takes 22; with no underscore the text stays
            // empty and false is returned.
            if (fileName.Length > 9) //bootload ACAN
            {
                if (fileName.Substring(fileName.Length - 5, 5) == ".acan")
                {
                    for (int i = fileName.Length - 5; i > fileName.Length - 13 && i >= 0; i--)
                    {
                        if (fileName[i] == '_')
                        {
                            revString = fileName.Substring(i + 1, fileName.Length - i - 6);
                            break;
                        }
                    }
                }
                else
                {
                    throw new FormatException("Incorrect file name");
                }
            }
            else if (fileName.Length > 7) //possibly bootload BIN
            {
                throw new FormatException("Incorrect file name");
            }
            else if (fileName.Length > 5) //bootload HEX
            {
                if (fileName.Substring(fileName.Length - 4, 4) == ".hex")
                {
                    for (int i = fileName.Length - 4; i > fileName.Length - 8 && i >= 0; i--)
                    {
                        if (fileName[i] == '_')
                        {
                            revString = fileName.Substring(i + 1, fileName.Length - i - 5);
                            break;
                        }
                    }
                }
                else
                {
                    throw new FormatException("Incorrect file name");
                }
            }
            else
            {
                throw new FormatException("Incorrect file name");
            }

            //Get revision
            return GetSwRevisionFromString(ref revString, ref revMajorNumber, ref revMinorNumber, ref revLetter);
        }

        /// <summary>
        /// Null or empty text returns false and leaves the outputs untouched; otherwise they are
        /// reset to 0, 0 and empty before parsing.
        /// </summary>
        public static bool GetSwRevisionFromString(ref string swRevString, ref uint revMajorNumber, ref uint revMinorNumber, ref string revLetter)
        {
            //Initialize variables
            if (String.IsNullOrEmpty(swRevString))
            {
                return false;
            }
            revMajorNumber = 0;
            revMinorNumber = 0;
            revLetter = "";
            //Manage SOFT expression if found in the string
            if (swRevString.StartsWith("SOFT", StringComparison.Ordinal))
            {
                // SOFT text keeps everything from index 12 on as the major number, and XX or 00
                // mark it unknown; text shorter than 12 characters makes Substring throw.
                string revString = swRevString.Substring(12);
                if (revString == "XX" || revString == "00")
                {
                    revMajorNumber = UInt32.MaxValue;
                    return true;
                }
                return ZalmeMex.Elements.SomeFunctions.TryParseAndWriteUInt(revString, ref revMajorNumber, 0, 999);
            }
            //Get revision from any string
            return GetSwRevisionFromStringLoop(ref swRevString, ref revMajorNumber, ref revMinorNumber, ref revLetter);
        }

        /// <summary>
        /// Checks an Intel HEX record: skipping the leading character, every hex byte pair before
        /// the last one is summed, and the two's complement of the sum modulo 256 must equal the
        /// final pair. For :0100000001FE the bytes sum to 2, and 256 - 2 is 254, which is FE, so
        /// the line is valid. Null or empty lines are invalid, and non-hex characters make Convert
        /// throw.
        /// </summary>
        public static bool LineIsValid(String line)
        {
            int sum = 0;
            int pos = 1;
            //Sum all bytes except the two last ones (lsb and msb)
            if (!String.IsNullOrEmpty(line))
            {
                while (pos < line.Length - 2)
                {
                    //Calculate each byte
                    sum += Convert.ToByte(line.Substring(pos, 2), 16);
                    pos += 2;
                }
            }
            else
            {
                return false;
            }
            //Make the 2'sComplement
            UInt16 sumMsb = Convert.ToByte(line.Substring(pos, 2), 16);
            // The outer modulo maps a sum that is already a multiple of 256 to 0 instead of 256.
            sum = (256 - sum % 256) % 256;
            return sum == sumMsb;
        }

        /// <summary>
        /// Compares letter strings character by character and consumes matching leading characters
        /// from both ref arguments. An empty string ranks above a non-empty one, so an empty node
        /// letter against file a gives 1, and a against ab also gives 1 once the common a is
        /// stripped.
        /// </summary>
        private static int CompareRevisionLetter(ref string nodeSwRevLetter, ref string fileSwRevLetter)
        {
            if (nodeSwRevLetter.Length > 0)
            {
                if (fileSwRevLetter.Length > 0)
                {
                    if (nodeSwRevLetter[0] > fileSwRevLetter[0])
                    {
                        return 1;
                    }
                    else if (nodeSwRevLetter[0] < fileSwRevLetter[0])
                    {
                        return -1;
                    }
                    else
                    {
                        nodeSwRevLetter = nodeSwRevLetter.Substring(1);
                        fileSwRevLetter = fileSwRevLetter.Substring(1);
                        return CompareRevisionLetter(ref nodeSwRevLetter, ref fileSwRevLetter);
                    }
                }
                return -1;
            }
            else if (fileSwRevLetter.Length > 0)
            {
                return 1;
            }

            return 0;
        }


        /// <summary>
        /// Recursive parser that consumes one character per call, or a run after a dot, and builds
        /// major, minor and letter. Characters that are neither digits nor dots are skipped until
        /// something has been parsed; digits before the dot build the major, the dot starts the
        /// minor, later digits extend the minor, and letters are appended to the suffix. So v12.34b
        /// gives 12, 34 and b.
        /// </summary>
        private static bool GetSwRevisionFromStringLoop(ref string swRevString, ref uint revMajNumber, ref uint revMinNumber, ref string revLetter)
        {
            if (String.IsNullOrEmpty(swRevString))
            {
                return true;
            }
            if ((swRevString[0] < '0' || swRevString[0] > '9') && swRevString[0] != '.' &&
                ((revMajNumber == 0 && revMinNumber == 0 && String.IsNullOrEmpty(revLetter))))
            {
                swRevString = swRevString.Substring(1);
                return GetSwRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
            }
            UInt32 number = 0;
            if (swRevString[0] >= '0' && swRevString[0] <= '9' && revMinNumber == 0 && String.IsNullOrEmpty(revLetter))
            {
                ZalmeMex.Elements.SomeFunctions.TryParseAndWriteUInt(swRevString.Substring(0, 1), ref number, 0, UInt32.MaxValue);
                revMajNumber *= 10;
                revMajNumber += number;
                swRevString = swRevString.Substring(1);
                return GetSwRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
            }
            // After the dot, digits are read until the minor becomes non-zero, so leading zeros
            // are absorbed and 1.05 gives minor 5. A dot ending the text, a minor of 0, or a
            // non-digit before a non-zero digit throws; a second dot after a non-zero minor is
            // just skipped, so 1.2.3 gives minor 23.
            if (swRevString[0] == '.')
            {
                if (swRevString.Length < 2)
                {
                    throw new FormatException("Sw String is smaller than 2");
                }
                swRevString = swRevString.Substring(1);
                while (revMinNumber == 0 && !String.IsNullOrEmpty(swRevString))
                {
                    if (swRevString[0] >= '0' && swRevString[0] <= '9')
                    {
                        ZalmeMex.Elements.SomeFunctions.TryParseAndWriteUInt(swRevString.Substring(0, 1), ref number, 0, UInt32.MaxValue);
                        revMinNumber *= 10;
                        revMinNumber += number;
                        swRevString = swRevString.Substring(1);
                    }
                    else
                    {
                        throw new Exception("Error while parsing");
                    }
                }
                if (revMinNumber == 0)
                {
                    throw new Exception("Error while parsing");
                }

                return GetSwRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
            }
            // A digit after the minor has started extends it; a digit once a letter has been read
            // falls through to false, as does any other character, so 1.2a3 returns false.
            if (swRevString[0] >= '0' && swRevString[0] <= '9' && String.IsNullOrEmpty(revLetter))
            {
                ZalmeMex.Elements.SomeFunctions.TryParseAndWriteUInt(swRevString.Substring(0, 1), ref number, 0, UInt32.MaxValue);
                revMinNumber *= 10;
                revMinNumber += number;
                swRevString = swRevString.Substring(1);
                return GetSwRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
            }
            if ((swRevString[0] >= 'A' && swRevString[0] <= 'Z') || (swRevString[0] >= 'a' && swRevString[0] <= 'z'))
            {
                revLetter += swRevString[0];
                swRevString = swRevString.Substring(1);
                return GetSwRevisionFromStringLoop(ref swRevString, ref revMajNumber, ref revMinNumber, ref revLetter);
            }
            return false;
        }
    }
}
