/*
 * Exposes a span of input registers as a float through a get/set delegate pair, formatting it for
 * display with FormatString and the shared number format.
 */
namespace ZalmeMex.Features.ModbusMaster
{
    using ZalmeMex.Entry;

    public class ModbusInputRegEntFloat : ModbusUShortRegEntry, IModbusRegEntFloat, IModbusUShortRegEntry, IEntryFloatR, IEntryFloat, IEntryK, IEntry, IKey, IRefresh
    {
        /// <summary>
        /// Being public, it can be replaced after construction; Value reads 0 when its get delegate
        /// is null.
        /// </summary>
        public SomeDelegatesBytesToFloat.FloatDelegate OnGetSetDelegate;
        /// <summary>
        /// Defaults to "F2", two decimals, so 3.14159 shows as 3.14, with the separator taken from
        /// StringMgr.TheNumberFormat.
        /// </summary>
        public string FormatString;
        public ModbusInputRegEntFloat(ModbusTable modbusTable, ushort aRegisterAddress, byte numWords, SomeDelegatesBytesToFloat.FloatDelegate anOnGetSet)
            : base(modbusTable, aRegisterAddress, numWords)
        {
            FormatString = "F2";
            OnGetSetDelegate = anOnGetSet;
        }
        public override uint ModbusKey
        {
            get
            {
                // Input registers use the 3xxxx reference numbering, so register 7 gets the key
                // 30007.
                return 30000u + RegisterAddress;
            }
        }

        public float Value
        {
            get
            {
                if (OnGetSetDelegate.GetDelegate != null) {
                    return OnGetSetDelegate.GetDelegate(RawValue);
                }
                return 0;
            }
        }

        public void Update(float avalue)
        {
            OnGetSetDelegate.SetDelegate(avalue);
        }

        #region IEntryFloat Members

        public void UpdateFrom(IEntryFloat f)
        {
            // A source entry with a nonzero EntState is ignored.
            if (f.EntState !=0){
                return;
            }
            OnGetSetDelegate.SetDelegate(f.Value);
        }

        #endregion

        #region IEntry Members

        public override string GetString
        {
            get
            {
                return Value.ToString(FormatString, Strings.StringMgr.TheNumberFormat);
            }
        }

        public override object GetObject {get{return Value;}}

        #endregion

        #region IEntryFloat Members

        public float ObjFloat {
            get {
                return Value;
            }
        }

        #endregion
    }
}
