/*
 * Manages one RS485 serial bus per SerialMgr instance. SerialMgrShared holds what all buses share:
 * the registry of managers, one device collection and the device-creation delegates. A
 * configuration string picks the bus mode: LOGGER starts a frame logger, MODBUS_RTU_SLAVE runs a
 * Modbus slave on the port, and any other text is parsed as TYPE(address[,extra]) entries that
 * create, keep or remove devices on this bus. Strings that arrive before OnAllFeaturesStarted are
 * held, and are applied only after the saved devices have been recreated. The feature thread calls
 * SerialMasterProcess on each cycle to reopen the port and drive Modbus refreshes, and every tenth
 * cycle it refreshes this bus's devices. BindCfFrom exposes port, baud rate, parity and the
 * configuration string as config elements, and RegisterContent serves one debug page listing the
 * Modbus devices of all buses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.IO.Ports;
using ZalmeMex.Elements;
using ZalmeMex.Features.Inventory;
using System.Xml.Serialization;
using ZalmeMex.Entry;
using ZalmeMex.Modbus;
using ZalmeMex.Modbus;
using ZalmeMex.Modbus.Device;
using ZalmeMex.Features.Threads;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;



namespace ZalmeMex.Features.SerialBus
{
  /// <summary>
  /// Reached from every bus manager through CompasGlobals.SerialMgrShared; each SerialMgr filters
  /// the shared device collection by its own DriverId instead of keeping a list of its own.
  /// </summary>
  public class SerialMgrShared
  {
    public CompasGlobals CompasGlobals;
    public readonly List<SerialMgr> ListOfSerialMgrs = new List<SerialMgr>();
    public readonly List<Features.ModbusMaster.IModbusDriver> OtherModbusDrivers = new List<ModbusMaster.IModbusDriver>(); // For PC Emulator Mode

    public ZalmeMex.Collections.DeviceCollection<SerialDevice> DicoRs485SerialDevice = new ZalmeMex.Collections.DeviceCollection<SerialDevice>();

    // Pattern for creating devices 
    /// <returns>null if there is no matching</returns>
    public delegate SerialDevice GetSerialDeviceIfMatch(DeviceInfoRs485 info, CompasGlobals compasGlobals);

    /// <summary>
    /// Tried in insertion order by CreateDeviceIfMatch; the same lock guards adding and iterating,
    /// so a delegate added from another thread cannot break the loop.
    /// </summary>
    readonly List<GetSerialDeviceIfMatch> _listOfCreationDelegates = new List<GetSerialDeviceIfMatch>();

    public void AddDeviceCreationDelegate(GetSerialDeviceIfMatch getSerialDeviceIfMatch)
    {
      lock (_listOfCreationDelegates)
      {
        _listOfCreationDelegates.Add(getSerialDeviceIfMatch);
      }
    }

    public SerialMgrShared(CompasGlobals compasGlobals)
    {
      CompasGlobals = compasGlobals;
      // The default delegate is added first, so it is consulted before any later one; a later
      // delegate only gets a chance when every earlier one returned null.
      AddDeviceCreationDelegate(SerialDevCoreTypes.CreateIfMatchDefault);
    }


    /// <summary>
    /// Create a serial device if a creation delegate matches
    /// </summary>
    public SerialDevice CreateDeviceIfMatch(DeviceInfoRs485 info)
    {
      lock (_listOfCreationDelegates)
      {
        // The first non-null result wins; a null overall means no delegate recognised info, which
        // TryCreateEquipmentFromDevInfo logs as unsupported.
        foreach (var @delegate in _listOfCreationDelegates)
        {
          SerialDevice serialDevice = @delegate(info, CompasGlobals);
          if (serialDevice != null) { return serialDevice; }
        }
      }

      return null;
    }
  }


  /// <summary>
  /// To communicate Modbus nad Serial devices (RS485)
  /// </summary>
  public class SerialMgr : CompasFeatureWithThread, IGenerateContent
  {
    /// <summary>
    /// While null, OnChangeSerial does nothing, SerialMasterProcess skips the port reinit and
    /// PortNotAvailable reports false.
    /// </summary>
    public LowLevelSerialDriver SerialDriver = null;

    public ModbusSerialDriver ModbusSerialDriver; // Add other master types here !!!

    public ModbusSerialSlave ModbusSerialSlave; // Add other master types here !!!
    public EntStringCfWithTrigger EntComPortNameOrPath;


    public EntUintCfWithOnChange EntBaudRate;

    // http://msdn.microsoft.com/en-us/library/system.io.ports.parity(v=vs.80).aspx
    public enum ESerialMode
    {
      Master, // Register to communication stakc
      Slave, // Do not register, to MODBUS over Serial Port
      Logger // To print in log all frames
    }

    /// <summary>
    /// Passed to EntParity as the enum-to-text map covering all five Parity values.
    /// </summary>
    public static Dictionary<Parity, IStrPtr> DicoParities = new Dictionary<Parity, IStrPtr>() { { Parity.None, InternalStr.New("None") }, { Parity.Even, InternalStr.New("Even") }, { Parity.Odd, InternalStr.New("Odd") }, { Parity.Mark, InternalStr.New("Mark") }, { Parity.Space, InternalStr.New("Space") } };

    public EntStringEnumCf<Parity> EntParity;

    private uint _id;
    /// <summary>
    /// False until OnAllFeaturesStarted has recreated saved devices; until then
    /// UpdateRs485Configuration only stores its argument in _initConfigString.
    /// </summary>
    private bool _readyForConfigString = false;

    /// <summary>
    /// Counts thread cycles; every tenth value triggers the slower device refresh in
    /// SerialMasterProcess.
    /// </summary>
    private int _countSerialMaster;

    private SerialLogger _serialLogger;

    private string _initConfigString;

    /// <summary>
    /// The manager of RS485 bus id (1: the controller's own port, COM6 as its driver names it;
    /// from 11: the USB adapters, whose port is configured), polled every 50 ms, at 9600 baud and
    /// no parity until configured.
    /// </summary>
    public SerialMgr(CompasGlobals compasGlobals, uint id)
      : base(compasGlobals, GetFeatureName(id), null, 50, ThreadPriority.Normal)
    {
      _id = id;
      InitLogger("serial_" + id, 1000);
      // Each setting change calls OnChangeSerial; only bus 1 gets a default port name, so other
      // buses start with an empty path and raise no port alarm.
      EntComPortNameOrPath = new EntStringCfWithTrigger(id == 1 ? "COM6" : "", OnChangeSerial);
      // Allowed baud range is 1200 to 1000000.
      EntBaudRate = new EntUintCfWithOnChange(9600, 1200, 1000000, OnChangeSerial);
      EntParity = new EntStringEnumCf<Parity>(Parity.None, DicoParities, OnChangeSerial);
    }

    public override string FeatureDescription()
    {
      return "Abstraction layer for communication with serial RS485 devices";
    }

    public static string GetFeatureName(uint id)
    {
      return "Serial " + id + " Master Process";
    }
    /// <summary>
    /// Starts as Master, the first enum value, until a configuration string selects Slave or
    /// Logger; GetConfigString reads it to choose its output form.
    /// </summary>
    private SerialMgr.ESerialMode SerialMode;

    /// <returns>returns false if not matching</returns>
    private bool TryCreateEquipmentFromDevInfo(DeviceInfoRs485 serialDevInfo)
    {
      // On success the device is handed to CompasGlobals.Devices.Manage; callers only see true or
      // false, and a failure is logged with the requested type.
      SerialDevice newSerialDevice = CompasGlobals.SerialMgrShared.CreateDeviceIfMatch(serialDevInfo);

      if (newSerialDevice != null)
      {
        CompasGlobals.Devices.Manage(newSerialDevice);
        return true;
      }

      CompasGlobals.LogMgr.Logger.Error("Unsupported Serial Device type :" + serialDevInfo.Type);
      return false;
    }


    #region Public Properties

    /// <summary>
    /// All buses share this one collection, so every loop over it here filters on
    /// InfoRs485.DriverId.
    /// </summary>
    public ZalmeMex.Collections.DeviceCollection<SerialDevice> DicoRs485SerialDevice
    {
      get { return CompasGlobals.SerialMgrShared.DicoRs485SerialDevice; }
    }


    public Byte DriverId
    {
      // Zero-based bus index: id 1 gives 0, id 11 gives 10.
      get { return (Byte)(_id - 1); }
    }
    #endregion
    #region private functions

    protected override void InitFeature()
    {
      Logger.Notice("Register SerialMgr Driver " + DriverId);
      // Registering here makes this bus visible to GetModbusSerialEntries; StopFeature removes it
      // again.
      CompasGlobals.SerialMgrShared.ListOfSerialMgrs.Add(this);
    }

    protected override void OnAllFeaturesStarted()
    {
      DeviceInfoRs485 devInfoRs485;
      var listDevInfo = CompasGlobals.Devices.DevicesInfoSaved;
      // Only saved RS485 entries whose DriverId matches this bus are recreated; other device kinds
      // and other buses are skipped.
      foreach (DeviceInfo devInfo in listDevInfo)
      {
        devInfoRs485 = devInfo as DeviceInfoRs485;
        if (devInfoRs485 != null)
        {
          if (devInfoRs485.DriverId == (_id - 1)) // -1 because the IDs start at 1 in the UI.
          {
            TryCreateEquipmentFromDevInfo(devInfoRs485);
          }
        }
      }

      // Set only after saved devices exist, so the buffered string is matched against them instead
      // of duplicating them; a null buffer is ignored by UpdateRs485Configuration.
      _readyForConfigString = true;
      UpdateRs485Configuration(this._initConfigString);
    }

    private void OnChangeSerial()
    {
      if (SerialDriver != null) SerialDriver.UpdateConfig(this);
    }


    #region Overrided threadComp functions

    public override void ThreadFunction()
    {
      SerialMasterProcess();
    }

    protected override void StopFeature()
    {
      // Clearing MustRun asks the slave's Listen loop to end; the thread is not joined here.
      if (ModbusSerialSlave != null) ModbusSerialSlave.MustRun = false;

      if (CompasGlobals.SerialMgrShared.ListOfSerialMgrs.Contains(this))
      {
        Logger.Notice("Unregister SerialMgr Driver " + DriverId);
        CompasGlobals.SerialMgrShared.ListOfSerialMgrs.Remove(this);
      }
    }
    #endregion

    private void SerialMasterProcess()
    {
      // Si le port n'existe pas et requis : quitter
      if (SerialDriver != null)
      {
        // If the port cannot be reopened, the whole cycle, Modbus refreshes and device updates
        // included, is skipped and retried on the next cycle.
        bool success = SerialDriver.TryReinitIfRequired();
        if (!success) return;
      }

      // Runs on every cycle, so Modbus polling is paced by the thread period and not by the
      // counter below.
      if (ModbusSerialDriver != null) ModbusSerialDriver.AskNecessaryRefreshs();

      _countSerialMaster++;
      if (_countSerialMaster % 10 == 0) // Called each 50ms * 10 -> 0.5sec
      {
        // Call RefreshDataCalledEverySecond for all devices
        foreach (SerialDevice serDev in DicoRs485SerialDevice.ItemsCopyCached)
        {
          // Only devices whose DriverId equals this bus are refreshed.
          if (serDev.InfoRs485.DriverId == DriverId)
            serDev.RefreshDataCalledEverySecond();
        }

        // This block-protocol driver is global; when it exists, each bus reaching its tenth cycle
        // runs its GetFirstAddressForAll pass.
        if (ZalmeMex.Devices.Rs485.Gemprox.GemplusBlockProtocolOverSerial.IsGemplusBlockProtocolDriverCreated())
          ZalmeMex.Devices.Rs485.Gemprox.GemplusBlockProtocolOverSerial.GetGemplusBlockProtocolDriver(this).GetFirstAddressForAll();
      }
    }

    #endregion
    #region Public functions
    /* Managed the UI Configuration
     * LOGGER
     * MODBUS_RTU_SLAVE
     * DEV_TYPE(adr)
     * 
     * */
    public string GetConfigString()
    {
      try
      {
        // Slave and Logger modes return just the keyword UpdateRs485Configuration recognises, so
        // reading the value and writing it back keeps the mode.
        if (SerialMode == ESerialMode.Slave) return "MODBUS_RTU_SLAVE";
        if (SerialMode == ESerialMode.Logger) return "LOGGER";

        string config = "";
        foreach (SerialDevice serDev in DicoRs485SerialDevice.ItemsCopyCached)
        {
          if (serDev.InfoRs485.DriverId == DriverId)
          {
            if (config.Length > 0) config += ";";
            // SAM-driver devices with a subtype are left out; UpdateRs485Configuration keeps
            // SAM-driver devices even when the string omits them.
            if ((serDev.InfoRs485.SubType == null) || (!serDev.InfoRs485.IsSamDriver())) 
              config += serDev.InfoRs485.ToConfigString();
          }
        }
        return config;
      }
      catch (Exception ex)
      {
        Logger.Exception(ex);
        return "ERROR";
      }
    }

    public bool UpdateRs485Configuration(String newconfig)
    {
      // Null means nothing to apply and counts as success.
      if (newconfig == null) return true;

      if (!this._readyForConfigString)
      {
        // Only the latest string received before start-up is kept; OnAllFeaturesStarted applies
        // it.
        this._initConfigString = newconfig;
        return true;
      }

      // Spaces are removed everywhere, so "IEM3150( 1 )" and "IEM3150(1)" are equal.
      newconfig = newconfig.Replace(" ", "");
      // ** Destroy Modbus Slave if configuration is changed before recreating ***
      if (ModbusSerialSlave != null)
      {
        // Any running slave is stopped on each new string; reselecting MODBUS_RTU_SLAVE then
        // creates a fresh slave and thread.
        ModbusSerialSlave.MustRun = false;
        ModbusSerialSlave = null;
      }
      // ** Logger section ***
      if (newconfig == "LOGGER")
      {
        // An existing logger is kept when LOGGER is set again, and the device list is left as it
        // is.
        if (this._serialLogger == null)
        {
          this._serialLogger = new SerialLogger(this);
          this._serialLogger.Start();
        }
        SerialMode = ESerialMode.Logger;
        return true;
      }
      else
      {
        // Leaving LOGGER mode stops and drops the logger before another mode is set up.
        if (this._serialLogger != null)
        {
          this._serialLogger.Stop();
          this._serialLogger = null;
        }
      }

      // ** Slave Section **
      LowLevelSerialDriver serial;
      Thread threadSlave;

      if (newconfig == "MODBUS_RTU_SLAVE")
      {
        SerialMode = ESerialMode.Slave;

        // The slave listens on the native port of this bus's serial driver, which is created if
        // needed; returning here leaves the device list untouched.
        serial = LowLevelSerialDriver.CreateOrGetSerialMaster(this);
        ModbusSerialSlave = ModbusSerialSlave.Create(CompasGlobals, serial.NativeSerialPort, Logger);
        threadSlave = CompasThreads.CreateThread(new ThreadStart(ModbusSerialSlave.Listen), "ModbusSerialSlave.Listen");
        threadSlave.Start();
        return true;
      }

      SerialMode = ESerialMode.Master;

      // Master mode: for example "IEM3150(1);XYZ(5,abc)" yields address 1 with no extra info and
      // address 5 with extra "abc"; entries without '(' are skipped.
      string[] devicesConfigStrings = newconfig.Split(';');

      // Addresses named in the new string; devices on this bus at any other address are removed
      // afterwards.
      List<byte> devInfoRs485List = new List<byte>();
      bool creationFailed = false;

      try
      {
        for (int i = 0; (i < devicesConfigStrings.Length); i++)
        {
          int firstBraceIndex = devicesConfigStrings[i].IndexOf('(');
          if (firstBraceIndex != -1)
          {
            string type = devicesConfigStrings[i].Substring(0, firstBraceIndex); // METSEACM or SAPASDG
            string content = devicesConfigStrings[i].Substring(devicesConfigStrings[i].IndexOf('(') + 1);
            // Text after the first ')' is ignored; with no ')' IndexOf gives -1, Substring throws,
            // and the catch returns false.
            content = content.Substring(0, content.IndexOf(')'));

            string[] args = content.Split(',');
            // The address must parse as a byte, 0 to 255; anything else throws into the catch.
            byte rs485Address = byte.Parse(args[0]);
            string extraInfo = null;
            if (args.Length > 1) extraInfo = args[1];

            DeviceInfoRs485 devInfoRs485 = null;
            // An existing device is matched by bus and address only, so a different TYPE at the
            // same address keeps the old device and only updates its extra info.
            foreach (SerialDevice serDev in DicoRs485SerialDevice.ItemsCopyCached)
              if ((serDev.InfoRs485.Rs485Address == rs485Address) && (serDev.InfoRs485.DriverId == DriverId))
              {
                devInfoRs485 = serDev.InfoRs485;
                break;
              }

            if (devInfoRs485 == null)
            {
              devInfoRs485 = new DeviceInfoRs485(DriverId, rs485Address, type, "");
              devInfoRs485.LinkedEquExtraInfo = extraInfo;
              if (!TryCreateEquipmentFromDevInfo(devInfoRs485))
              {
                // A failed creation does not stop the loop; its address is still listed, and the
                // method returns false at the end.
                creationFailed = true;
              }
            }
            else
            {
              devInfoRs485.LinkedEquExtraInfo = extraInfo;
            }

            devInfoRs485List.Add(rs485Address);
          }
        }


        // Remove unused Devices
        var devicesToRemove = new List<SerialDevice>();

        foreach (SerialDevice serDev in DicoRs485SerialDevice.ItemsCopyCached)
        {
          if (serDev.InfoRs485.DriverId == DriverId)
          {
            // SAM-driver devices stay even when absent from the string, matching GetConfigString,
            // which may omit them.
            if ((!serDev.InfoRs485.IsSamDriver()) && (!(devInfoRs485List.Contains(serDev.InfoRs485.Rs485Address))))
            {
              devicesToRemove.Add(serDev);
            }
          }
        }

        // Removals are collected first and applied after the loop over the shared collection; each
        // device leaves its drivers before it is dropped from CompasGlobals.Devices.
        foreach (var serialDevice in devicesToRemove)
        {
          if (serialDevice.InfoRs485.DriverId == DriverId)
          {
            serialDevice.UnRegisterFromAllDrivers();
            CompasGlobals.Devices.Remove(serialDevice);
          }
        }
        return !creationFailed;
      }
      catch (Exception ex)
      {
        // An exception part-way keeps devices created for earlier entries and skips the removal
        // step.
        CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
        return false;
      }
    }

    public void BindCf201To210(Equipment bindedEqu)
    {
      // Uses ids 200 (alarm), 204 (port path), 205 (baud), 206 (parity) and 210 (configuration
      // string).
      BindCfFrom(bindedEqu, 200);
    }

    public void BindCfFrom(Equipment bindedEqu, uint cfStartId)
    {
      // Port Name Binding
      IStrPtr pageName = CStrSite.Rs485Bus;

      // USB buses get their own page: DriverId 10 (bus id 11) gets suffix 1, DriverId 11 gets
      // suffix 2.
      if (DriverId >= 10)
      {
        pageName = InternalStr.New("USB to " + CStrSite.Rs485Bus.Str + " " + (DriverId - 9));
      }

      // The port path is editable only in PC or emulator mode or on USB buses; otherwise the port
      // keeps its constructor default.
      if ((PlatformMgr.CompasMode == CompasMode.Pc) || (PlatformMgr.CompasMode == CompasMode.PcEmulator) || (DriverId >= 10))
      {
        new ElementConfig(
           bindedEqu, cfStartId + 4,
           InternalStr.New("Port Path"), CStrGeneric.Inventory, pageName.Str, Unit.NoneString, this.EntComPortNameOrPath,
           "/dev/ttyUSBX on Linux. COMX on windows");
      }

      new ElementConfig(bindedEqu, cfStartId + 5,
        CStrGeneric.BaudRate, CStrGeneric.Inventory, pageName.Str, Unit.NoneNumber, EntBaudRate,
        "Baudrate for RS485 : 9600,19200,38400,57600,115200,230400,1000000");

      new ElementConfig(bindedEqu, cfStartId + 6,
        CStrGeneric.Parity, CStrGeneric.Inventory, pageName.Str, Unit.NoneString, EntParity,
        "Parity for RS485 : None,Odd,Even,Mark,Space");

      // Reads go through GetConfigString and writes through SetConfigString, so an edit goes
      // straight into UpdateRs485Configuration.
      new ElementConfig(bindedEqu, cfStartId + 10, CStrSite.ExtensionsConfiguration,
        CStrGeneric.Inventory, pageName.Str, Unit.None,
        GetConfigString, SetConfigString,
        "The configuration string for RS485 Extensions. For enabling modbus RTU, set MODBUS_RTU_SLAVE. This mode do no allow monitoring and control of other devices.", "IEM3150(1)");

      // To have RS485 Connex port alarm
      if ((DriverId >= 10))
      {
        // Only USB buses get this failure alarm, raised while PortNotAvailable returns true.
        new ElementAlarm(bindedEqu, cfStartId, CStrGeneric.Failure, CStrGeneric.Inventory, pageName.Str, SomeEnum.SeverityType.Major, 0,
          PortNotAvailable, // enable the alarm when function return true
          "");
      }
    }

    public bool PortNotAvailable()
    {
      // An unconfigured port or a missing driver never raises the alarm; only a configured port
      // that the driver reports unavailable does.
      if (string.IsNullOrEmpty(EntComPortNameOrPath.Value)) return false;
      // EntComPortNameOrPath -> "/dev/ttyUSBX on Linux. COMX on windows"

      if (SerialDriver == null)   return false;
      return !SerialDriver.SerialPortIsAvailable;
    }

    public void BindAl6(Equipment bindedEqu)
    {
      // Nothing More
    }

    #endregion

    #region Generate Content Stuff

    public void RegisterContent()
    {
      // Only the manager with DriverId 0 registers the route, so there is one page, and that page
      // lists every registered manager.
      if (DriverId == 0)
        AddRoute(HttpRoute.Get("", "modbus_serial_entries.txt"), GetModbusSerialEntries);
    }

    private void GetModbusSerialEntries(HttpReq httpreq)
    {
      StringBuilder builder = new StringBuilder();

      // Managers without a ModbusSerialDriver get no heading, only the trailing blank lines.
      foreach (ZalmeMex.Features.SerialBus.SerialMgr serialMgr in CompasGlobals.SerialMgrShared.ListOfSerialMgrs)
      {
        if (serialMgr.ModbusSerialDriver != null)
        {
          builder.Append("#### Modbus Serial Entries for DriverId " + serialMgr.DriverId + " #####" + "\r\n");
          if (serialMgr.ModbusSerialDriver.ListModbusDevices.Count == 0)
          {
            builder.Append("No Device" + "\r\n");
          }
          else
          {
            foreach (ZalmeMex.Features.ModbusMaster.IModbusDevice device in serialMgr.ModbusSerialDriver.ListModbusDevices.ToArray())
            {
              builder.Append("\r\n\r\nDriver " + serialMgr.DriverId + " Device Address: " + device.DeviceAddress + "\r\n");
              // Each device appends its own debug text below an address line.
              device.AppendDebugInfo(builder);
            }
          }
        }

        builder.Append("\r\n\r\n");
      }

      foreach (ZalmeMex.Features.ModbusMaster.IModbusDriver ModbusDriver in CompasGlobals.SerialMgrShared.OtherModbusDrivers)
      {
        builder.Append("#### Modbus Serial Entries for DriverId " + ModbusDriver.GetTypeOfCommunication() + " #####" + "\r\n");
        if (ModbusDriver.ListModbusDevices.Count == 0)
        {
          builder.Append("No Device" + "\r\n");
        }
        else
        {
          foreach (ZalmeMex.Features.ModbusMaster.IModbusDevice device in ModbusDriver.ListModbusDevices.ToArray())
          {
            builder.Append("\r\n\r\nDriver " + ModbusDriver.GetTypeOfCommunication() + " Device Address: " + device.DeviceAddress + "\r\n");
            device.AppendDebugInfo(builder);
          }
        }
      }

      // CAN channel 0 node 111 is listed only when it exists and implements IModbusDriver.
      if (CompasGlobals.CANChannels[0].DicoCanOpenNode.ContainsKey(111))
      {
        ZalmeMex.Features.ModbusMaster.IModbusDriver ne = CompasGlobals.CANChannels[0].DicoCanOpenNode[111] as ZalmeMex.Features.ModbusMaster.IModbusDriver;
        if (ne != null)
        {
          builder.Append("#### Modbus Over SAM Serial Entries #####" + "\r\n");

          if (ne.ListModbusDevices.Count == 0)
          {
            builder.Append("No Device" + "\r\n");
          }
          else
          {
            foreach (ZalmeMex.Features.ModbusMaster.IModbusDevice device in ne.ListModbusDevices.ToArray())
            {
              builder.Append("\r\n\r\nDevice Address: " + device.DeviceAddress + "\r\n");
              device.AppendDebugInfo(builder);
            }
          }
        }
      }

      httpreq.TheResponse.ContentStrb = builder;
    }

    #endregion

    private SomeEnum.SetValueCode SetConfigString(string value)
    {
      // Any false from UpdateRs485Configuration, whether from parsing or from device creation, is
      // reported as BadArgument.
      return UpdateRs485Configuration(value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument;
    }
  }
}
