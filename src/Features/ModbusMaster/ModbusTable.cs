/*
 * Base for a block of consecutive Modbus registers polled from one device; it owns the byte buffer
 * that entries decode, the refresh timing and the success and error counters. The constructors
 * check the size, allocate two bytes per register and add the table to the device's
 * RegisterTables. A completed read calls UpdateUShort, which repacks the words high byte first
 * into Bytes and marks the table valid, while a failed read calls RequestError. NeedRefresh
 * compares LastUpdateTime with RefreshMs, and AppendDebug dumps the counters and words.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Time;
using ZalmeMex.Helpers;
using System.Text;

namespace ZalmeMex.Features.ModbusMaster
{
  public abstract class ModbusTable : CountObject, IRefresh
  {
    /// <summary>
    /// Follows the current buffer, which UpdateUShort replaces with one sized by the last response,
    /// so it may differ from the size given to the constructor.
    /// </summary>
    public int Size {get{ return Bytes.Length/2;}}
    public  byte ModbusErrorCode;
    public  ushort StartAddress;
    public  IModbusDevice ModbusDevice;
    public  byte DeviceAddress ;
    public ModbusTable(IModbusDevice modbusMyModbusDevice,ushort startAddress, uint size,uint refreshMs)
    {
      AllowChangeRefreshSpeed = true;
      // Uses the device's own DeviceAddress, whereas the other constructor takes an explicit one.
      InitModbusTable(modbusMyModbusDevice, startAddress, size, refreshMs,modbusMyModbusDevice.DeviceAddress);
    }

    public ModbusTable(IModbusDevice modbusMyModbusDevice, ushort startAddress, uint size, uint refreshMs, byte deviceAddress)
    {
          AllowChangeRefreshSpeed = true;
      InitModbusTable(modbusMyModbusDevice, startAddress, size, refreshMs,deviceAddress);
    }

      private void InitModbusTable(IModbusDevice modbusMyModbusDevice, ushort startAddress, uint size, uint refreshMs, byte deviceAddress) {
      // 125 registers is the most a single Modbus read-registers request can return, and the
      // exception is thrown before the table joins any device list.
      if (size > 125)
      {
        throw new Exception("Size is too big");
      }
      StartAddress = startAddress;
      ModbusDevice = modbusMyModbusDevice;
      Bytes = new byte[size*2];
      RefreshMs = refreshMs;
      ModbusDevice.RegisterTables.Add(this);
      // The offset is 86,400,000 ms, one day.
      LastUpdateTime = Time.TimeMgr.CachedTickCount - 24*60*60*1000;//let the first refresh be immediate
      DeviceAddress = deviceAddress;
    }

    

    public int ErrorCounter;
    public int UpdateCounter;
    public bool FailedReadCanBeNormal;// Set to true if a device regularly does not respond and that should not be counted as an error

      public abstract string TableType { get; }
    /// <summary>
    /// Packs each word high byte first, so 0x1234 becomes 12 34. It also clears ModbusErrorCode and
    /// counts a success.
    /// </summary>
    public void UpdateUShort(ushort[] ushorts) {
      LastUpdateTime = Time.TimeMgr.CachedTickCount;
      var byteArray = new byte[ushorts.Length*2];
      for (int i = 0; i < ushorts.Length; i++) {
        byteArray[i*2] = (byte)(ushorts[i]>>8);
        byteArray[i*2+1] = (byte)(ushorts[i] );
      }
      Bytes = byteArray;
      Valid = true;
      ModbusErrorCode = 0;
      UpdateCounter++;
    }

    /// <summary>
    /// Bytes and Valid are left as they were, so entries keep decoding the last data received.
    /// </summary>
    public void RequestError(byte errorCode) {
        ErrorCounter++;
        ModbusErrorCode = errorCode;
    }

    public enum EDataValidatorMode
    { None, Sma};

    public EDataValidatorMode DataValidatorMode;
    public byte[] Bytes;
    public uint RefreshMs;
    private ushort[] GetDatasAsUShorts()  {
      ushort[] ret = new ushort[Bytes.Length/2];
      for (int i = 0; i < ret.Length; i++)
      {
        // This inverts the packing in UpdateUShort, so the bytes 12 34 give 0x1234.
        ret[i] = (ushort)(Bytes[i * 2] * 256 + Bytes[i * 2 + 1]);
      }
      return ret;
    }
    public bool AllowChangeRefreshSpeed;
    private int _lastUpdateTime;
    public int LastUpdateTime {
      get {
        return _lastUpdateTime;
      }
      set {
          _lastUpdateTime = value;
      }
    }

    public uint TimeMsSinceLastUpdate
    {
        get { return Time.TimeMgr.TimeMsSinceTick(LastUpdateTime); }
    }
    public bool NeedRefresh()
    {
        // Measured from LastUpdateTime, which both UpdateUShort and an entry's Update set.
        return Time.TimeMgr.CachedTimeIsUp(LastUpdateTime, (int)RefreshMs);
    }

    private bool _valid;

    public bool Valid {
      get {
        return _valid;
      }
      set {
        _valid = value;
      }
    }
    
    public  void AppendDebug(StringBuilder strb)
    {
      strb.Append(TableType + " at Offset:" + StartAddress + " Size:" + Size + "\r\n");
      float errorRatio = 0;
      // Guards the division when neither counter has moved; 3 errors against 97 updates give
      // 3.000%.
      if (UpdateCounter + ErrorCounter>0)
      {
        errorRatio=(float)(ErrorCounter*100)/(UpdateCounter + ErrorCounter);
      }
      strb.Append("Update Counter: " + UpdateCounter + " Error Counter: " + ErrorCounter + "   Error Ratio:"+errorRatio.ToString("F3")+"%\r\n");
      ushort[] tenc =GetDatasAsUShorts();
        for (int i = 0; i < tenc.Length; i++) {
          // Each register is printed as its five-digit address, its decimal value padded to ten
          // and its hex value padded to ten, so start 100 holding 4660 gives "00100  4660
          // 1234".
          strb.Append((StartAddress+i).ToString("00000")+"  "+tenc[i].ToString().PadRight(10) + tenc[i].ToString("X").PadRight(10) + "\r\n");
        }
    }
}
}
