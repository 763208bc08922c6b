/*
 * Turns the raw bytes of an input register span into a string according to the encoding picked at
 * construction. It either decodes them as UTF-8 or ASCII in stored or reversed byte order, or
 * reads them as a number formatted as a dotted version. Value does the work on each read, and
 * GetString, GetObject and ToString all return it.
 */
namespace ZalmeMex.Features.ModbusMaster
{
    using System;
    using static ZalmeMex.Elements.SomeEnum;
    using ZalmeMex.Entry;

    public class ModbusInputRegEntText : ModbusUShortRegEntry, IEntryString, IEntry
    {
        private readonly Encoding _encodageType;
        public ModbusInputRegEntText(ModbusTable modbusTable, ushort aRegisterAddress, byte numWords,Encoding aencodageType) : base(modbusTable, aRegisterAddress, numWords)
        {
            _encodageType = aencodageType;
        }

        public override uint ModbusKey
        {
            get
            {
                return 30000u + RegisterAddress;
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
                        // Unlike the holding-register text entry, the text cases here strip only
                        // trailing NULs and then whitespace, so a NUL inside the text is kept.
                        // Each case has its own block so that str can be declared in each one.
                        case Encoding.UTF8r:
                            {
                                var str = System.Text.Encoding.UTF8.GetString(RawValue, 0, RawValue.Length);
                                return str.TrimEnd(new[] { (char)0 }).Trim();
                            }
                        case Encoding.UTF8:
                            // Reversing the copied array reverses the whole byte order: 41 42 43
                            // 00 becomes 00 43 42 41, which decodes to a leading NUL followed by
                            // "CBA". That NUL survives because only trailing ones are trimmed.
                            tempBytes = new Byte[RawValue.Length];
                            Array.Copy(RawValue, tempBytes, RawValue.Length);
                            Array.Reverse(tempBytes);
                            {
                                var str = System.Text.Encoding.UTF8.GetString(tempBytes, 0, RawValue.Length);
                                return str.TrimEnd(new[] { (char)0 }).Trim();
                            }
                        case Encoding.ASCIIr:
                            {
                                var str = System.Text.Encoding.ASCII.GetString(RawValue, 0, RawValue.Length);
                                return str.TrimEnd(new[] { (char)0 }).Trim();
                            }
                        case Encoding.ASCII:
                            tempBytes = new Byte[RawValue.Length];
                            Array.Copy(RawValue, tempBytes, RawValue.Length);
                            Array.Reverse(tempBytes);
                            {
                                var str = System.Text.Encoding.ASCII.GetString(tempBytes, 0, RawValue.Length);
                                return str.TrimEnd(new[] { (char)0 }).Trim();
                            }
                        // Always reads through UintNothingFromUint, whatever the length, and needs
                        // at least five digits. 12345 gives "1.2.345", digits after the fifth are
                        // dropped, and 1234 gives "0.0.000".
                        case Encoding.SchneiderVersionAsUShortXYTTT:
                            var vers = SomeDelegatesBytesToUint.UintNothingFromUint.GetDelegate(RawValue);
                            retval = vers.ToString();
                            if (retval.Length < 5)
                            {
                                return "0.0.000";
                            }
                            return retval.Substring(0, 1) + "." + retval.Substring(1, 1) + "." + retval.Substring(2, 3);
                        // Encodings handled only by the holding-register text entry, such as
                        // Version_XXYYT, land here and yield this text instead of an exception.
                        default:
                            return "Wrong encodage selected";
                    }

            }
        }

        #region IEntryString Members

        public override string GetString { get { return Value; } }

        #endregion

        #region IEntry Members

        public override object GetObject {get{return Value;}}

        #endregion

        public override string ToString()
        {
            return Value;
        }


    }
}
