/*
 * Provides base classes for devices on an RS485 serial bus. SerialDevice keeps the device's bus
 * info, registers an index for it with the shared globals at construction, and links it to an
 * equipment. Linking records the equipment's paths in the bus info, and unlinking resets the
 * device through SetAsNew. SerialModbusDevice adds a Modbus driver, a dictionary of register
 * entries to poll, and tick counters for the last request and the last reply. The Reset methods
 * update those ticks, and availability, the equipment's Present flag and a generic communication
 * alarm are all derived from them.
 */
using System.Collections.Generic;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Entry;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.SerialBus
{
    public abstract class SerialDevice : CountObject, IDevice, IManageMyIntegration
    {
        protected readonly CompasGlobals CompasMonitoringGlobals;
        public readonly LinkableElements LinkableElements;
        /// <summary>
        /// Returned by CollectionOfLinkable; it starts empty, and nothing here adds to it.
        /// </summary>
        private readonly List<LinkableElements> _collectionOfLinkable;
        private Equipment _equipmentSimpleLink;

        /// <summary>
        /// Assigning the device index needs the bus info, so InfoRs485 is set before the globals
        /// are asked to index it.
        /// </summary>
        protected SerialDevice(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
        {
            LinkableElements = new LinkableElements();
            _collectionOfLinkable = new List<LinkableElements>();
            InfoRs485 = deviceInfo;
            CompasMonitoringGlobals = compasMonitoringGlobals;
            CompasMonitoringGlobals.Devices.AssignDeviceIndex(InfoRs485);
        }

        /// <summary>
        /// The setter runs first, so the bus info carries the equipment paths before
        /// EquipmentIsBinded and the linkable elements see the equipment.
        /// </summary>
        public void LinkWithEquipment(Equipment equipment)
        {
            EquipmentSimpleLink = equipment;
            EquipmentIsBinded();
            LinkableElements.LinkWithEquipment(equipment);
        }

        /// <summary>
        /// Hook for subclasses, called during LinkWithEquipment after EquipmentSimpleLink is set;
        /// it is empty here.
        /// </summary>
        public virtual void EquipmentIsBinded()
        {
        }

        /// <summary>
        /// Elements are unlinked while the equipment is still set; clearing the link afterwards
        /// runs SetAsNew.
        /// </summary>
        public void UnLinkWithEquipment()
        {
            LinkableElements.UnlinkWithEquipment(false);
            EquipmentSimpleLink = null;
        }

        public DeviceInfoRs485 InfoRs485 { get; private set; }

        public DeviceInfo Info
        {
            get { return InfoRs485; }
        }

        /// <summary>
        /// Builds a new empty dictionary on each read, so entries added to it are not kept.
        /// </summary>
        public Dictionary<string, IEntry> Entries
        {
			get { return new Dictionary<string, IEntry>(); }
        }

        public List<LinkableElements> CollectionOfLinkable
        {
            get { return _collectionOfLinkable; }
        }
        
        public void RefreshSlow()
        {
        }

        protected virtual void SetAsNew()
        {
        }

        /// <summary>
        /// Setting an equipment copies its absolute path and its short path without site into the
        /// bus info. Setting null keeps the old paths and calls SetAsNew instead.
        /// </summary>
        public Equipment EquipmentSimpleLink
        {
            get { return _equipmentSimpleLink; }
            set
            {
                _equipmentSimpleLink = value;

                if(_equipmentSimpleLink != null)
                {
                    InfoRs485.EquPath = _equipmentSimpleLink.GetAbsolutePath();

                    InfoRs485.LinkedEquExtraInfo = _equipmentSimpleLink.GetEquShortPathWithoutSite();
                }
                else
                {
                    SetAsNew();
                }
            }
        }

        /// <summary>
        /// Always true at this level; SerialModbusDevice ties it to communication failure.
        /// </summary>
        public virtual bool IsAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// Maps availability onto Ok or Absent.
        /// </summary>
        public SomeEnum.DevStatus DevStatus
        {
            get
            {
                return IsAvailable ? SomeEnum.DevStatus.Ok : SomeEnum.DevStatus.Absent;
            }
        }

        /// <summary>
        /// Reports no device as equal, including this one.
        /// </summary>
        public bool EqualTo(IDevice idev)
        {
            return false;
        }

        /// <summary>
        /// Rs485Address is a byte (0 to 255), so multiplying the driver id by 1000 keeps drivers
        /// apart. For example, driver 3 at address 17 sorts as 3017, before driver 4 at address 0
        /// (4000).
        /// </summary>
        public uint IdForSorting
        {
            get { return InfoRs485.DriverId*1000u + InfoRs485.Rs485Address; }
        }

        public virtual void RefreshDataCalledEverySecond()
        {
        }

        public virtual void CreateTables()
        {
        }

        /// <summary>
        /// Nothing to unregister at this level, so it reports success.
        /// </summary>
        public virtual bool UnRegisterFromAllDrivers()
        {
            return true;
        }
        public virtual bool LastReadTimeout()
        {
            return false;
        }

        /// <summary>
        /// Default licence for serial devices; subclasses can override it.
        /// </summary>
        public virtual LicInfo RequiredLicence()
        {
            return LicInfo.EquipmentPackGardera;
        }

        #region IManageMyIntegration Members

        /// <summary>
        /// Each concrete device decides how it joins the site inventory and how it is removed.
        /// </summary>
        public abstract bool TryToIntegrateInSite(DeviceInventory inventoryMgr);
        public abstract bool ManageRemoval();

        #endregion
    }

    /// <summary>
    /// Modbus variant of the serial device. ModbusDriver may stay null at construction until
    /// SetModbusDriverIfNot supplies one.
    /// </summary>
    public abstract class SerialModbusDevice : SerialDevice, IModbusDevice
    {
        public IModbusDriver ModbusDriver;
        private bool _lastReadTimeOut;
        private int _tickLastReceveid;
        /// <summary>
        /// Tick of the last request sent; together with _firstRequestSent it drives the
        /// request-timing checks.
        /// </summary>
        private int _tickLastRequest;
        private bool _firstRequestSent;

        public List<ModbusTable> RegisterTables { get; private set; }
        public List<ModbusHoldingRegTable> HoldingRegisterTables { get; private set; }
        public List<ModbusInputRegTable> InputRegisterTables { get; private set; }

        protected SerialModbusDevice(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
            : base(deviceInfo, compasMonitoringGlobals)
        {
            _tickLastReceveid = TimeMgr.CachedTickCount;
            // Set 60000 ms in the past so DeviceLastRequestMoreThan reports true at once for any
            // limit under 60000, such as 5000.
            _tickLastRequest = TimeMgr.CachedTickCount - 60000;
            // Sub types starting with SA get no driver here and are not registered; a null sub
            // type does get one.
            if(deviceInfo.SubType == null || !deviceInfo.SubType.StartsWith("SA"))
            {
                ModbusDriver = deviceInfo.GetModbusDriver(compasMonitoringGlobals);
            }

            AllEntries = new Dictionary<uint, ModbusUShortRegEntry>();
            RegisterTables = new List<ModbusTable>();
            HoldingRegisterTables = new List<ModbusHoldingRegTable>();
            InputRegisterTables = new List<ModbusInputRegTable>();
            // Registration is done after AllEntries and the table lists are created, so the device
            // handed to the driver already has them.
            if(deviceInfo.SubType == null || !deviceInfo.SubType.StartsWith("SA"))
            {
                if(ModbusDriver != null)
                {
                    ModbusDriver.AddModbusDeviceToDriver(this);
                }
            }
        }

        /// <summary>
        /// Only the first driver is kept and registered; later calls with another driver change
        /// nothing.
        /// </summary>
        public void SetModbusDriverIfNot(IModbusDriver modbusDriver)
        {
            if(ModbusDriver == null)
            {
                ModbusDriver = modbusDriver;
                ModbusDriver.AddModbusDeviceToDriver(this);
            }
        }

        public override bool LastReadTimeout()
        {
            return _lastReadTimeOut;
        }

        public override bool IsAvailable
        {
            get
            {
                return !CommunicationFailure();
            }
        }

        /// <summary>
        /// Copies availability into the linked equipment's Present flag and does nothing when no
        /// equipment is linked.
        /// </summary>
        protected void RefreshDataStdForSerialModbus()
        {
            if(EquipmentSimpleLink != null)
            {
                EquipmentSimpleLink.Present = IsAvailable;
            }
        }

        /// <summary>
        /// Adds an entry to the ones polled (AllEntries, by its register address: the SAM's read
        /// queue walks them) and hands it back, as EthernetModbusDevice does; an entry with address
        /// 0 and refresh time 0 is handed back without being polled, and one already there is not
        /// added twice.
        /// </summary>
        public ModbusUShortRegEntry AddModbusRegisterEntryToPoll(ModbusUShortRegEntry registerEntryToAdd)
        {
            // The returned object is always the argument. If address 40 is already polled, a
            // second entry for 40 is handed back but the dictionary keeps the first. An entry at
            // address 0 with a non-zero refresh time is still added.
            if (registerEntryToAdd.RegisterAddress == 0 && registerEntryToAdd.RefreshTimeMs == 0)
            {
                return registerEntryToAdd;
            }
            if (!AllEntries.ContainsKey(registerEntryToAdd.RegisterAddress))
            {
                AllEntries.Add(registerEntryToAdd.RegisterAddress, registerEntryToAdd);
            }
            return registerEntryToAdd;
        }

        #region IModbusDevice Members

        public Dictionary<uint /*ModbusAddress*/, ModbusUShortRegEntry> AllEntries { get; set; }

        public bool LastReadTimeOut
        {
            get { return _lastReadTimeOut; }
            set { _lastReadTimeOut = value; }
        }

        /// <summary>
        /// Removes the device from its driver when one is set, and returns true in both cases.
        /// </summary>
        public override bool UnRegisterFromAllDrivers()
        {
            if(ModbusDriver != null)
            {
                ModbusDriver.RemoveModbusDeviceFromDriver(this);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Writes go straight to the bus info, so IdForSorting changes with them.
        /// </summary>
        public byte DeviceAddress
        {
            get { return InfoRs485.Rs485Address; }
            set { InfoRs485.Rs485Address = value; }
        }

        public int TickLastReceveid
        {
            get { return _tickLastReceveid; }
        }

        public int TickLastRequest
        {
            get { return _tickLastRequest; }
        }

        /// <summary>
        /// Moves the reference point of DeviceIsNotRespondingSince and
        /// DurationSinceLastCommunication to the current cached tick.
        /// </summary>
        public void ResetTickLastReceveid()
        {
            _tickLastReceveid = TimeMgr.CachedTickCount;
        }

        /// <summary>
        /// Also sets _firstRequestSent, which stays true and lets CommunicationFailure report a
        /// failure from then on.
        /// </summary>
        public void ResetTickLastRequest()
        {
            _firstRequestSent = true;
            _tickLastRequest = TimeMgr.CachedTickCount;
        }

        /// <summary>
        /// Uses a strict comparison: with the last reply at tick 1000 and the cached tick at 5000,
        /// a limit of 4000 gives false and 3999 gives true.
        /// </summary>
        public bool DeviceIsNotRespondingSince(int timeInMs)
        {
            int a = TimeMgr.CachedTickCount - _tickLastReceveid;
            return (a > timeInMs);
        }

        public bool DeviceLastRequestMoreThan(int timeInMs)
        {
            int a = TimeMgr.CachedTickCount - _tickLastRequest;
            return (a > timeInMs);
        }

        public int DurationSinceLastCommunication
        {
            get
            {
                return TimeMgr.CachedTickCount - _tickLastReceveid;
            }
        }

        public void AppendDebugInfo(System.Text.StringBuilder strb)
        {
            ModbusDebugHelper.AppendDebugInfo(strb, AllEntries, RegisterTables);
        }

        /// <summary>
        /// Never a failure in emulation mode or while unlinked. Otherwise it is a failure only
        /// after the first request has been sent and more than 4000 ms have passed since the last
        /// reply, or since construction if no reply has come.
        /// </summary>
        public bool CommunicationFailure()
        {
            if(PlatformMgr.IsEmulationMode)
            {
                return false;
            }

            if(EquipmentSimpleLink == null)
            {
                return false;
            }

            return _firstRequestSent && DeviceIsNotRespondingSince(4000);
        }

        /// <summary>
        /// The alarm uses CommunicationFailure as its condition, so it follows the same rules,
        /// including staying off in emulation mode.
        /// </summary>
        public ElementAlarm AddGenericAlarmCommunicationFailure(Equipment equ, uint alarmId)
        {
            return new ElementAlarm(equ, alarmId, CStr.CStrGeneric.CommunicationFailure, CStr.CStrGeneric.Inventory,
                                    null, SomeEnum.SeverityType.Major, CommunicationFailure, CStr.CStrGeneric.CommunicationFailure);
        }

        /// <summary>
        /// All serial devices share the serial manager's logger.
        /// </summary>
        public CircularLog Logger
        {
            get { return CompasMonitoringGlobals.SerialMgr.Logger; }
        }

        #endregion
    }
}
