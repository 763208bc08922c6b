/*
 * Base for Ethernet devices that are polled through a Modbus driver obtained by IP address and
 * port. The constructor gets or creates that driver and sets up empty register tables and an entry
 * dictionary for subclasses to fill. Subclasses add register entries to a poll list, and callers
 * record request and reply times through ResetTickLastRequest and ResetTickLastReceveid; the
 * timing checks compare those ticks with the cached tick count. Availability here only means a
 * driver exists, while the communication alarm asks the driver whether it is connected.
 */
using System.Collections.Generic;
using ZalmeMex.Modbus.Device;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using System;
using ZalmeMex.CStr;

namespace ZalmeMex.Features.Ethernet.DevModbus
{
    public abstract class EthernetModbusDevice : EthernetDevice, IModbusDevice, IDevice
    {
        // shortcut to Modbus port.
        private readonly DeviceInfoEth _devInfoEth;

        /// <summary>
        /// List that store all the input register entries to poll.
        /// </summary>
        private readonly List<ModbusUShortRegEntry> _dicoModbusReadRegisters;
        /// <summary>
        /// These tables start empty and are filled by subclasses; the properties below expose them
        /// with private setters, and AppendDebugInfo dumps RegisterTables.
        /// </summary>
        private List<ModbusTable> _registersTables;
        private List<ModbusHoldingRegTable> _holdingRegistersTables;
        private List<ModbusInputRegTable> _inputRegistersTables;
        /// <summary>
        /// Entries keyed by a uint; AppendDebugInfo passes them with RegisterTables to the debug
        /// dump.
        /// </summary>
        private Dictionary<uint, ModbusUShortRegEntry> _allEntries;
        private bool _lastReadTimeOut;

        /// <summary>
        /// Cached tick counts, in milliseconds, of the last reply and the last request, which the
        /// timing checks below compare against.
        /// </summary>
        private int _tickLastReceveid;
        private int _tickLastRequest;

        private byte _deviceAddress;

        /// <summary>
        /// Obtained through GetOrCreate with this device's IP address and port, so devices at the
        /// same endpoint can end up with one driver.
        /// </summary>
        protected readonly EthernetModbusDriver EthernetModbusDriver;

        public List<ModbusTable> RegisterTables
        {
            get { return _registersTables; }
            private set { _registersTables = value; }
        }

        public List<ModbusHoldingRegTable> HoldingRegisterTables
        {
            get { return _holdingRegistersTables; }
            private set { _holdingRegistersTables = value; }
        }

        public List<ModbusInputRegTable> InputRegisterTables
        {
            get { return _inputRegistersTables; }
            private set { _inputRegistersTables = value; }
        }


        protected ModbusIpMaster ModbusMaster
        {
            get { return EthernetModbusDriver.ModbusMaster; }
        }


        #region Constructor -------------


        protected EthernetModbusDevice(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
            : base(deviceInfoEth, ethDevMgr)
        {

            _dicoModbusReadRegisters = new List<ModbusUShortRegEntry>();
            _tickLastReceveid = TimeMgr.CachedTickCount;
            // Setting the request tick 60000 back makes DeviceLastRequestMoreThan true at once for
            // any limit under 60000: with a limit of 30000 the difference is 60000, which exceeds
            // it.
            _tickLastRequest = TimeMgr.CachedTickCount - 60000; // to give one shot request on integration;
            DeviceAddress = 1;
            _devInfoEth = deviceInfoEth;
            // A null manager gets a local 100-entry log named "test" instead of the manager's
            // logger.
            var logger = ethDevMgr == null ? new CircularLog("test", 100) : ethDevMgr.Logger;
            EthernetModbusDriver = EthernetModbusDriver.GetOrCreate(deviceInfoEth.IpAddress, deviceInfoEth.Port, logger);
            RegisterTables = new List<ModbusTable>();
            HoldingRegisterTables = new List<ModbusHoldingRegTable>();
            InputRegisterTables = new List<ModbusInputRegTable>();
            AllEntries = new Dictionary<uint, ModbusUShortRegEntry>();
        }


        public void ParseSpecificDeviceAddress()
        {
            if (!string.IsNullOrEmpty(_devInfoEth.SpecificExtraInfo))
            {
                uint candidate = 0;
                // The parser gets the bounds 1 and 255; DeviceAddress changes only when it reports
                // success, otherwise the default of 1 stays.
                if (SomeFunctions.TryParseAndWriteUInt(_devInfoEth.SpecificExtraInfo, ref candidate, 1, 255))
                {
                    DeviceAddress = (byte)candidate;
                }
            }
        }

        public void LinkWithEquipment(Equipment equipment)
        {
            // Goes through the base setter, which also copies the equipment's paths into the
            // device info.
            EquipmentSimpleLink = equipment;
        }

        public virtual void CreateTables()
        {
        }

        #endregion

        public override bool IsAvailable
        {
            // Overrides the base check: here availability only means a driver was obtained, not
            // that the device answers.
            get { return EthernetModbusDriver != null; }
        }

        public bool IsConnected
        {
            get { return EthernetModbusDriver != null && EthernetModbusDriver.IsConnected(); }
        }

        public override ElementAlarm AddGenericAlarmCommunicationFailure(Equipment equ, uint alarmId)
        {
            // The condition is passed as a delegate, so the alarm reads the driver's connection
            // state each time it evaluates rather than once here.
            ElementAlarm eleAlarm = new ElementAlarm(equ,
                                                     alarmId,
                                                     CStrGeneric.CommunicationFailure,
                                                     CStrGeneric.Inventory,
                                                     CStrGeneric.Global,
                                                     SeverityType.Major,
                                                     delegate { return !IsConnected; },
                                                     CStrGeneric.CommunicationFailure);
            return eleAlarm;
        }

        public Dictionary<uint, ModbusUShortRegEntry> AllEntries
        {
            get { return _allEntries; }
            set { _allEntries = value; }
        }

        public bool LastReadTimeOut
        {
            get { return _lastReadTimeOut; }
            set { _lastReadTimeOut = value; }
        }

        public int TickLastReceveid
        {
            get { return _tickLastReceveid; }
        }

        public int TickLastRequest
        {
            get { return _tickLastRequest; }
        }

        public void ResetTickLastReceveid()
        {
            _tickLastReceveid = TimeMgr.CachedTickCount;
        }

        public void ResetTickLastRequest()
        {
            _tickLastRequest = TimeMgr.CachedTickCount;
        }


        public bool DeviceIsNotRespondingSince(int timeInMs)
        {
            var nowTicks = TimeMgr.CachedTickCount;
            // Example: a last reply at tick 1000, now 6000 and a limit of 3000 give a gap of 5000,
            // which is larger, so true; a gap exactly equal to the limit gives false.
            int dif = nowTicks - _tickLastReceveid;
            return dif > timeInMs;
        }

        public bool DeviceLastRequestMoreThan(int timeInMs)
        {
            var nowTicks = TimeMgr.CachedTickCount;
            // The same strict comparison, against the last request tick instead of the last reply.
            int dif = nowTicks - _tickLastRequest;
            return dif > timeInMs;
        }

        public int DurationSinceLastCommunication
        {
            // Milliseconds since the last recorded reply, read from the same cached clock.
            get { return TimeMgr.CachedTickCount - _tickLastReceveid; }
        }

        public byte DeviceAddress
        {
            get { return _deviceAddress; }
            protected set { _deviceAddress = value; }
        }

        public ModbusUShortRegEntry AddModbusRegisterEntryToPoll(ModbusUShortRegEntry registerEntryToAdd)
        {
            // An entry with both address 0 and refresh time 0 is treated as unused: it comes back
            // unchanged and is not polled. If either value is nonzero, the entry is kept.
            if (registerEntryToAdd.RegisterAddress == 0 && registerEntryToAdd.RefreshTimeMs == 0)
            {
                return (registerEntryToAdd);
            }
            // The Contains check keeps each entry in the list once; the entry is returned either
            // way, so callers can use the result inline.
            if (!_dicoModbusReadRegisters.Contains(registerEntryToAdd))
            {
                _dicoModbusReadRegisters.Add(registerEntryToAdd);
            }
            return registerEntryToAdd;
        }

        public void RemoveModbusInputRegisterEntry(ModbusUShortRegEntry registeryEntryToDelete)
        {
            // Removing an entry that was never added does nothing.
            if (_dicoModbusReadRegisters.Contains(registeryEntryToDelete))
            {
                _dicoModbusReadRegisters.Remove(registeryEntryToDelete);
            }
        }

        public bool UnRegisterFromAllDrivers()
        {
            // Reports success in every case, even when there is no driver.
            if (EthernetModbusDriver != null) EthernetModbusDriver.RemoveModbusDeviceFromDriver(this);
            return true;
        }

        /// <summary>
        /// Debug function.
        /// Write all values
        /// </summary>
        public void AppendDebugInfo(System.Text.StringBuilder strb)
        {
            ModbusDebugHelper.AppendDebugInfo(strb, AllEntries, RegisterTables);
        }
    }
}
