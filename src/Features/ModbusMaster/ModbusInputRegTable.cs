/*
 * Holds a block of input registers for a device and creates the typed entries that read from it.
 * Each constructor lets ModbusTable allocate the buffer and join the device's RegisterTables, then
 * adds the table to InputRegisterTables as well. The second constructor targets an explicit device
 * address instead of the device's own.
 */
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.ModbusMaster
{
    public class ModbusInputRegTable : ModbusTable 
  {
      public override string TableType
      {
          get { return "Input Registers"; }
      }

      public ModbusInputRegTable(IModbusDevice modbusMyModbusDevice, ushort startAddress, uint size, uint refreshMs)
        : base(modbusMyModbusDevice, startAddress, size, refreshMs) {
            ModbusDevice.InputRegisterTables.Add(this);
      }
    public ModbusInputRegTable(IModbusDevice modbusMyModbusDevice, ushort startAddress, uint size, uint refreshMs,byte deviceAddres)
            : base(modbusMyModbusDevice, startAddress, size, refreshMs,deviceAddres) {
            ModbusDevice.InputRegisterTables.Add(this);
      }

      /// <summary>
      /// The factories only construct entries with this table as owner, and none of these entry
      /// types writes to the device.
      /// </summary>
      public ModbusInputRegEntUint RegisterEntryUint(ushort address, byte size, SomeDelegatesBytesToUint.UintDelegate delEntUintDelegate)
      {
          return new ModbusInputRegEntUint(this, address, size, delEntUintDelegate);
      }

      public ModbusInputRegEntFloat RegisterEntryFloat(ushort address,byte size, SomeDelegatesBytesToFloat.FloatDelegate delFloat)
      {
          return new ModbusInputRegEntFloat(this, address, size, delFloat);
      }

      public ModbusInputRegEntText RegisterEntryText(ushort address,byte size, Encoding encoding)
      {
          return new ModbusInputRegEntText(this, address, size, encoding);
      }
  }
}
