/*
 * Exposes four holding registers, eight bytes, as an unsigned 64-bit value through a get/set
 * delegate pair; the word count is fixed in the constructor rather than passed in.
 */
namespace ZalmeMex.Features.ModbusMaster
{
    using ZalmeMex.Entry;
    using ZalmeMex.Features.Strings;

    public class ModbusHoldingRegEntUlong : ModbusUShortRegEntry
    {
        private SomeDelegatesBytesToUlong.UlongDelegate OnGetSetDelegate;

        
        public ModbusHoldingRegEntUlong(ModbusTable modbusTable, ushort aRegisterAddress, SomeDelegatesBytesToUlong.UlongDelegate anOnGetSet)
            : base(modbusTable, aRegisterAddress, 4)
        {
            OnGetSetDelegate = anOnGetSet;
        }

        public ulong Value
        {
            get {
                // Without a get delegate the value reads as 0, and GetString then shows "0", since
                // it checks no entry state.
                if (OnGetSetDelegate.GetDelegate != null) {
                    return OnGetSetDelegate.GetDelegate(RawValue);
                }
                return 0;
            }

        }


        public override uint ModbusKey
        {
            get
            {
                // This uses the same 4xxxx key scheme as the other holding entries, so address 5
                // gives 40005.
                return 40000u + RegisterAddress;
            }
        }


        public override string GetString
        {
            get
            {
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
    }
}
