/*
 * Holds a block of holding registers for a device and builds the typed entries that read from it,
 * while the static helpers turn an entry's encoded bytes into register words and send them to the
 * device. Each constructor lets ModbusTable set up the byte buffer and join the device's
 * RegisterTables, then adds the table to HoldingRegisterTables too, so it sits in both lists.
 */
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.ModbusMaster
{
    public class ModbusHoldingRegTable : ModbusTable 
  {
    public ModbusHoldingRegTable(IModbusDevice modbusMyModbusDevice, ushort startAddress, uint size, uint refreshMs) 
        : base(modbusMyModbusDevice, startAddress, size, refreshMs) {
      ModbusDevice.HoldingRegisterTables.Add(this);
    }

      public ModbusHoldingRegTable(IModbusDevice modbusMyModbusDevice, ushort startAddress, uint size, uint refreshMs, byte deviceAddress) 
          : base(modbusMyModbusDevice, startAddress, size, refreshMs,deviceAddress) {
          ModbusDevice.HoldingRegisterTables.Add(this);
          
      }

      public ModbusHoldingRegEntUint RegisterEntryUint(ushort address, byte size, SomeDelegatesBytesToUint.UintDelegate delEntUintDelegate)
      {
          // Each factory only calls the entry's constructor, handing it this table as owner.
          return new ModbusHoldingRegEntUint(this, address, size, delEntUintDelegate);
      }

      public ModbusHoldingRegEntUlong RegisterEntryUlong(ushort address, SomeDelegatesBytesToUlong.UlongDelegate delEntUlongDelegate)
      {
          return new ModbusHoldingRegEntUlong(this, address, delEntUlongDelegate);
      }

      public ModbusHoldingRegEntFloat RegisterEntryFloat(ushort address,byte size, SomeDelegatesBytesToFloat.FloatDelegate delFloat)
      {
          return new ModbusHoldingRegEntFloat(this, address, size, delFloat);
      }

      /// <summary>
      /// An IEEE 754 single of two registers, high word first, as the energy meters hold their
      /// measures.
      /// </summary>
      public ModbusHoldingRegEntFloat RegisterEntryFloat(ushort address, byte size)
      {
          // On a little-endian host BitConverter expects the least significant byte first, so
          // reversing the four bytes makes value[0] the most significant. The setter reverses the
          // output of GetBytes the same way.
          return RegisterEntryFloat(address, size, new SomeDelegatesBytesToFloat.FloatDelegate(
              value => System.BitConverter.ToSingle(new[] { value[3], value[2], value[1], value[0] }, 0),
              value =>
              {
                  byte[] b = System.BitConverter.GetBytes(value);
                  return new[] { b[3], b[2], b[1], b[0] };
              }));
      }

      public ModbusHoldingRegEntText RegisterEntryText(ushort address,byte size, Encoding encoding)
      {
          return new ModbusHoldingRegEntText(this, address, size, encoding);
      }

      public static ushort[] ByteArrayToUshortArray(byte[] bytes)
      {
          // Reads pairs from the end of the array backwards, taking the last byte of each pair as
          // the high byte, so {01, 02, 03, 04} gives {0x0403, 0x0201}. With an odd length the
          // first byte is left out.
          var retvals = new ushort[bytes.Length / 2];
          var retIndex=0;
          int byteIndex=bytes.Length-1;
          for (int i = 0; i < retvals.Length; i++)
          {
              retvals[retIndex] = (ushort)(bytes[byteIndex] << 8 | bytes[byteIndex - 1]);
              byteIndex -= 2;
              retIndex ++;
          }
          return retvals;
      }
      public static bool WriteMultipleRegistersFromBytes(IModbusDriver driver, byte deviceAddress, ushort startAddress, byte[] data)
      {
          // Empty or odd-length data cannot fill whole registers, so nothing is sent and false is
          // returned.
          if (data == null || data.Length == 0 || data.Length % 2 != 0) {
              return false;
          }
          var ushorts = ByteArrayToUshortArray(data);
          // One word goes out as a single-register write; more go out as one multiple-register
          // write starting at startAddress.
          if (ushorts.Length == 1) {
              return driver.WriteSingleRegister(deviceAddress, startAddress, ushorts[0]);
          }
          return driver.WriteMultipleRegisters(deviceAddress, startAddress, ushorts);
      }

      public override string TableType
      {
          get { return "Holding Registers"; }
      }
  }
}
