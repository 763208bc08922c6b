/*
 * Exposes a span of input registers as an unsigned number through a uint get/set delegate pair,
 * widening the result to ulong.
 */
namespace ZalmeMex.Features.ModbusMaster
{
  using ZalmeMex.Entry;

  public class ModbusInputRegEntUint : ModbusUShortRegEntry
    {
      private SomeDelegatesBytesToUint.UintDelegate OnGetSetDelegate;

      public ModbusInputRegEntUint(ModbusTable modbusTable, ushort aRegisterAddress, byte numWords, SomeDelegatesBytesToUint.UintDelegate anOnGetSet)
          : base(modbusTable, aRegisterAddress, numWords)
      {
          OnGetSetDelegate = anOnGetSet;
      }

      public override uint ModbusKey
      {
          get
          {
              // Address 100 gives the key 30100.
              return 30000u + RegisterAddress;
          }
      }

      public ulong Value
      {
          get {
              // Without a get delegate the value reads as 0.
              if (OnGetSetDelegate.GetDelegate != null) {
                  return OnGetSetDelegate.GetDelegate(RawValue);
              }
              return 0;
          }

      }

      public override string GetString
      {
          get
          {
              // Formats the number with the shared number format, whatever the entry's state.
              return Value.ToString(Strings.StringMgr.TheNumberFormat);
          }
      }


      #region IEntry Members

      public override object GetObject
      {
          get
          {
              return this.Value;
          }
      }
      public override string ToString()
      {
          return Value.ToString(Strings.StringMgr.TheNumberFormat);
      }

      #endregion
  }
}
