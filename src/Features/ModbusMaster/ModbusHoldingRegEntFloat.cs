/*
 * Shows a holding register (numWords registers from RegisterAddress) as a float: the delegate pair
 * turns the entry's bytes into a float when read and a float into bytes when written. Value feeds
 * GetString, GetObject and ObjFloat. WriteNewValue sends the encoded bytes to the device, while
 * Update only changes the local bytes and marks the table fresh and valid.
 */
namespace ZalmeMex.Features.ModbusMaster
{
    using ZalmeMex.Entry;

    /// <summary>
    /// A holding register shown as a float, formatted with two decimals by default.
    /// </summary>
    public class ModbusHoldingRegEntFloat : ModbusUShortRegEntry, IModbusRegEntFloat, IModbusUShortRegEntry, IEntryFloatR, IEntryFloat, IEntryK, IEntry, IKey, IRefresh
    {
        public SomeDelegatesBytesToFloat.FloatDelegate OnGetSetDelegate;
        public string FormatString;

        public ModbusHoldingRegEntFloat(ModbusTable modbusTable, ushort aRegisterAddress, byte numWords, SomeDelegatesBytesToFloat.FloatDelegate anOnGetSet)
            : base(modbusTable, aRegisterAddress, numWords)
        {
            FormatString = "F2";
            OnGetSetDelegate = anOnGetSet;
        }

        public override uint ModbusKey
        {
            // Holding register numbering, e.g. address 12 gives key 40012.
            get { return 40000u + RegisterAddress; }
        }

        public float Value
        {
            get
            {
                // With no get conversion, Value reads 0 whatever the bytes hold.
                if (OnGetSetDelegate.GetDelegate != null)
                {
                    return OnGetSetDelegate.GetDelegate(RawValue);
                }
                return 0;
            }
        }

        /// <summary>
        /// Encodes v with the set conversion and writes it to the device at this entry's address.
        /// </summary>
        public bool WriteNewValue(IModbusDriver driver, float v)
        {
            return ModbusHoldingRegTable.WriteMultipleRegistersFromBytes(driver, ModbusTable.DeviceAddress, RegisterAddress, OnGetSetDelegate.SetDelegate(v));
        }

        /// <summary>
        /// Sets the local copy only, as ModbusHoldingRegEntUint.Update does.
        /// </summary>
        public void Update(float avalue)
        {
            RawValue = OnGetSetDelegate.SetDelegate(avalue);
            // The table is stamped, not the entry, so every entry of this table reports the update
            // through LastUpdateTime and Valid.
            ModbusTable.LastUpdateTime = Time.TimeMgr.CachedTickCount;
            ModbusTable.Valid = true;
        }

        public void UpdateFrom(IEntryFloat f)
        {
            // A source whose state is not 0 leaves this entry's bytes unchanged.
            if (f.EntState != 0)
            {
                return;
            }
            Update(f.Value);
        }

        public override string GetString
        {
            // With "F2", 12.5 is written as "12.50" in StringMgr's number format.
            get { return Value.ToString(FormatString, Strings.StringMgr.TheNumberFormat); }
        }

        public override object GetObject
        {
            get { return Value; }
        }

        public float ObjFloat
        {
            get { return Value; }
        }
    }
}
