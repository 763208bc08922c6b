/*
 * Base class for a device reached through Modbus RTU over RS-485. The constructor stores the
 * device info, gets a Modbus master through ModbusRtuSerialLight.CreateOrGetModbusMaster, opens
 * the serial port if it is not yet available, and assigns a typed id when the info has none.
 * Linking to equipment goes through LinkableElements and also records a single equipment
 * reference. The base reports itself available with status Ok and returns a new empty Entries
 * dictionary on each read. RefreshData and CreateTables are empty virtual hooks for subclasses.
 */
#region

using System.Collections.Generic;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Monitoring;

#endregion

namespace ZalmeMex.ModbusDevice
{
  public class Rs485ModbusDevice : IDevice
  {
    public bool LastReadTimeOut;
    protected readonly LinkableElements LinkableElements = new LinkableElements();
    public CompasGlobals CompasMonitoringGlobals;
    public ModbusRtuSerialLight MyModbusMaster;

    #region InfoRs485

    private DeviceInfoRs485 _infoRs485;

    /// <summary>
    /// Exposes the same object as InfoRs485 through the general device-info type.
    /// </summary>
    public DeviceInfo Info => InfoRs485;

    public DeviceInfoRs485 InfoRs485
    {
      get { return _infoRs485; }
      set { _infoRs485 = value; }
    }

    public byte Rs485Address => InfoRs485.Rs485Address;

    #endregion

    public Rs485ModbusDevice(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
    {
      InfoRs485 = deviceInfo;
      CompasMonitoringGlobals = compasMonitoringGlobals;
      MyModbusMaster = ModbusRtuSerialLight.CreateOrGetModbusMaster(CompasMonitoringGlobals);

      if (!MyModbusMaster.SerialPortIsAvailable)
        MyModbusMaster.InitPort();

      // An index of 0 means none has been assigned yet, so a new id is drawn from the device
      // registry using the type prefix.
      if (InfoRs485.Index == 0)
        InfoRs485.Index = CompasMonitoringGlobals.Devices.GetTypedUid(Info.TypePrefix);
    }

    /// <summary>
    /// Built from the bus address, e.g. address 5 gives "Rs485_5".
    /// </summary>
    public string Key => string.Concat("Rs485_", Rs485Address);

    public void LinkWithEquipment(Equipment equipment)
    {
      LinkableElements.LinkWithEquipment(equipment);
      EquipmentSimpleLink = equipment;
    }

    public void UnLinkWithEquipment(Equipment equipment)
    {
      LinkableElements.UnlinkWithEquipment(equipment);
      // Clears the recorded link whatever equipment was passed in.
      EquipmentSimpleLink = null;
    }

    /// <summary>
    /// A new empty dictionary is created on each access, so anything added to it is lost.
    /// </summary>
    public Dictionary<string, IEntry> Entries => new Dictionary<string, IEntry>();


    public void RefreshSlow()
    {
    }

    public void AutoCreateEquipmentTables(Equipment equipment)
    {
    }

    #region EquipmentSimpleLink

    private Equipment _equipmentSimpleLink;

    public Equipment EquipmentSimpleLink
    {
      get { return _equipmentSimpleLink; }
      set { _equipmentSimpleLink = value; }
    }

    public bool IsAvailable => true;

    public DevStatus DevStatus => DevStatus.Ok;

    /// <summary>
    /// The base class never reports equality with another device.
    /// </summary>
    public bool EqualTo(IDevice idev)
    {
      return false;
    }

    #endregion

    public virtual void RefreshData()
    {
    }

    // Summary:
    //     Initialize EquipmentDynamique Variables, obtain pointer to CANOpen communication mode
    public virtual void CreateTables(uint idOffset)
    {
    }
  }
}
