/*
 * Exposes a span of holding registers as an unsigned integer, using a get/set delegate pair to
 * convert between the RawValue bytes and the number. It can write a new value to the device, or
 * set the cached value locally through Update.
 */
namespace ZalmeMex.Features.ModbusMaster
{
    using ZalmeMex.Entry;
    using ZalmeMex.Features.Strings;

    public class ModbusHoldingRegEntUint : ModbusUShortRegEntry
    {
        private readonly SomeDelegatesBytesToUint.UintDelegate _onGetSetDelegate;
        public ModbusHoldingRegEntUint(ModbusTable modbusTable, ushort aRegisterAddress, byte numWords, SomeDelegatesBytesToUint.UintDelegate anOnGetSet)
            : base(modbusTable, aRegisterAddress, numWords)
        {
            _onGetSetDelegate = anOnGetSet;
        }

        /// <summary>
        /// Encodes v with the set delegate and writes it at this entry's address to the table's
        /// DeviceAddress. The result is false when the encoded bytes are null, empty or of odd
        /// length, and otherwise whatever the driver returns.
        /// </summary>
        public bool WriteNewValue(IModbusDriver driver, uint v)
        {
            return ModbusHoldingRegTable.WriteMultipleRegistersFromBytes(driver, ModbusTable.DeviceAddress, RegisterAddress, _onGetSetDelegate.SetDelegate(v));
        }

        public uint Value
        {
            get {
                // Without a get delegate the value reads as 0.
                if (_onGetSetDelegate.GetDelegate != null) {
                    return _onGetSetDelegate.GetDelegate(RawValue);
                }
                return 0;
            }
        }

        public override uint ModbusKey
        {
            get
            {
                return 40000u + RegisterAddress;
            }
        }


        public override string GetString
        {
            get
            {
                // Any nonzero EntState shows the not-available text; ToString below formats
                // without this check.
                if (EntState!=0)
                {
                    return EntryHelper.NotAvailable;
                }
                return Value.ToString(StringMgr.TheNumberFormat);
            }
        }
        public override object GetObject
        {
            get
            {
                return this.Value;
            }
        }
        public override string ToString()
        {
            return Value.ToString(StringMgr.TheNumberFormat);
        }

        /// <summary>
        /// Sets the cached bytes and marks the table fresh and valid without sending anything to
        /// the device. The new LastUpdateTime is what NeedRefresh measures from.
        /// </summary>
        public void Update(uint avalue)
        {
            RawValue = _onGetSetDelegate.SetDelegate(avalue);
            ModbusTable.LastUpdateTime = Time.TimeMgr.CachedTickCount;
            ModbusTable.Valid = true;
        }
    }
}
