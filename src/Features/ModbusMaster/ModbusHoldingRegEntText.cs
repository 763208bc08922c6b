/*
 * Turns the raw bytes of a span of holding registers into a string. The encoding chosen at
 * construction decides how the bytes are ordered, decoded and trimmed, or, for the two version
 * formats, read as a number and split into dotted digit groups. Value does all the work, and
 * GetString, GetObject and ToString all return it, so every read decodes RawValue afresh.
 */
namespace ZalmeMex.Features.ModbusMaster
{
    using System;
    using static ZalmeMex.Elements.SomeEnum;
    using ZalmeMex.Entry;

    public class ModbusHoldingRegEntText : ModbusUShortRegEntry, IEntryString, IEntry
    {
        /// <summary>
        /// Set once in the constructor, it is the only input besides RawValue that decides the
        /// decoding.
        /// </summary>
        private readonly Encoding _encodageType;
        public ModbusHoldingRegEntText(ModbusTable modbusTable, ushort aRegisterAddress, byte numWords,Encoding aencodageType) : base(modbusTable, aRegisterAddress, numWords)
        {
            _encodageType = aencodageType;
        }

        public override uint ModbusKey
        {
            get
            {
                // Holding registers use the 4xxxx reference numbering, so register 12 gets the key
                // 40012.
                return 40000u + RegisterAddress;
            }
        }
        public string Value
        {
            get
            {
                byte[] tempBytes;
                string retval;
                    switch (_encodageType)
                    {
                        // Decodes the bytes in their stored order, removes every NUL wherever it
                        // occurs and then trims whitespace.
                        case Encoding.UTF8r:
                            return System.Text.Encoding.UTF8.GetString(RawValue, 0, RawValue.Length).Replace("\0",
                                                                                                             string.Empty).
                                Trim();
                        case Encoding.UTF8:
                            // The copy leaves RawValue untouched. Reversing the whole array also
                            // reverses character order, so the bytes 41 42 00 00 become 00 00 42
                            // 41 and decode to "BA" once the NULs are removed.
                            tempBytes = new Byte[RawValue.Length];
                            Array.Copy(RawValue, tempBytes, RawValue.Length);
                            Array.Reverse(tempBytes);
                            return System.Text.Encoding.UTF8.GetString(tempBytes, 0, RawValue.Length).Replace("\0",
                                                                                                              string.Empty).Trim();
                        case Encoding.ASCIIr:
                            return System.Text.Encoding.ASCII.GetString(RawValue, 0, RawValue.Length).Replace("\0", string.Empty).
                                Trim();
                        // Reverses like the UTF8 case but strips only leading NULs, so a NUL in
                        // the middle or at the end stays in the result, since Trim removes only
                        // whitespace.
                        case Encoding.GalrotecTecTag:
                            tempBytes = new Byte[RawValue.Length];
                            Array.Copy(RawValue, tempBytes, RawValue.Length);
                            Array.Reverse(tempBytes);
                            var retrw = System.Text.Encoding.UTF8.GetString(tempBytes, 0, RawValue.Length);
                            return retrw.TrimStart(new[] {(Char) 0}).Trim();
                        case Encoding.ASCII:
                            tempBytes = new Byte[RawValue.Length];
                            Array.Copy(RawValue, tempBytes, RawValue.Length);
                            Array.Reverse(tempBytes);
                            return System.Text.Encoding.ASCII.GetString(tempBytes, 0, RawValue.Length).Replace("\0",
                                                                                                              string.Empty).Trim();
                        // A single register goes through UintNothingFromUshort, and when RawValue
                        // holds four bytes the UintNothingFromUint result replaces it. Fewer than
                        // three digits come back unchanged; otherwise the first digit, the second
                        // digit and the rest are joined with dots, so 12345 gives "1.2.345" and 42
                        // gives "42".
                        case Encoding.SchneiderVersionAsUShortXYTTT:
                            var vers = SomeDelegatesBytesToUint.UintNothingFromUshort.GetDelegate(RawValue);
                            retval = vers.ToString();
                            if (RawValue.Length == 4)
                            {
                                uint vers2 = SomeDelegatesBytesToUint.UintNothingFromUint.GetDelegate(RawValue);
                                retval = vers2.ToString();
                            }

                            if (retval.Length < 3)
                            {
                                return retval;
                            }
                            return retval.Substring(0, 1) + "." + retval.Substring(1, 1) + "." + retval.Substring(2);
                        // The number is read the same way as in the case above, but at least five
                        // digits are needed. 12345 gives "12.34.5", digits after the fifth are
                        // dropped so 1234567 also gives "12.34.5", and 9999 falls back to
                        // "00.00.0".
                        case Encoding.Version_XXYYT:
                            var deltaVersion = SomeDelegatesBytesToUint.UintNothingFromUshort.GetDelegate(RawValue);
                            retval = deltaVersion.ToString();
                            if (RawValue.Length == 4)
                            {
                                uint deltaVersion2 = SomeDelegatesBytesToUint.UintNothingFromUint.GetDelegate(RawValue);
                                retval = deltaVersion2.ToString();
                            }
                            if (retval.Length < 5)
                            {
                                return "00.00.0";
                            }
                            return retval.Substring(0, 2) + "." + retval.Substring(2, 2) + "." + retval.Substring(4, 1);
                        default:
                            // An unknown encoding yields this text instead of throwing, so
                            // GetString and ToString show it as the value.
                            return "Wrong encodage selected";
                    }

            }
        }

        public override string GetString
        {
           get {
               return Value;
           }
        }

        public override object GetObject
        {
            get
            {
                return Value;
            }
        }


        public override string ToString()
        {
            return Value;
        }


    }
}
