/*
 * Base for devices reached over Ethernet; it holds their connection info, entry collection,
 * equipment link and refresh scheduling. The constructor gets a device index through the manager
 * and wraps the serial, software and reference getters in string entries.
 * RefreshDataRunOnThreadPool queues RefreshData on the thread pool and uses the Busy flag to skip
 * a new refresh while one is still running. Availability and the communication alarm come from
 * CommunicationFailure, which checks emulation mode, then whether equipment is linked, then
 * DeviceIsNotResponding; subclasses may override IsAvailable.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Entry;
using ZalmeMex.Features.Ethernet.DevModbus;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Threads;
using System.Threading;

#endregion

namespace ZalmeMex.Features.Ethernet
{
    public abstract class EthernetDevice : CountObject,
        IDeviceWithSerialAndSoft,
        IDevice,
        IManageMyIntegration
    {
        #region READ-ONLY FIELDS

        public readonly DeviceInfoEth DeviceInfoEth;

        /// <summary>
        /// Exposed through CollectionOfLinkable; nothing here adds to it.
        /// </summary>
        private readonly List<LinkableElements> _collectionOfLinkable;

        #endregion

        /// <summary>
        /// Keyed entries; the Entries property copies them into a dictionary by key string.
        /// </summary>
        public CollectionIEntry<IEntryK> Datas;

        /// <summary>
        /// Entry wrappers around the abstract getters, created in the constructor and exposed as
        /// SerialNumber, SoftwareVersion and SysDefaultReference.
        /// </summary>
        protected EntStringDelegate entGetSerial;
        protected EntStringDelegate entGetSoftware;
        protected EntStringDelegate entGetDevReferenceName;

        protected EthDevMgr EthDevMgr;

        /// <summary>
        /// Set through EquipmentSimpleLink, whose setter also updates the device info.
        /// </summary>
        private Equipment _equipmentSimpleLink;

        #region Abstract Methods

        public abstract string GetSerial();
        public abstract string GetSoftware();
        public abstract string GetExtraInfo();
        public abstract string GetDevReferenceName();

        public abstract void RefreshSlow();
        public abstract void RefreshData();

        /// <returns>boolean value -> true if success</returns>
        public abstract bool TryToIntegrateInSite(DeviceInventory inventoryMgr);

        public abstract bool ManageRemoval();

        #endregion

        #region Property

        public List<LinkableElements> CollectionOfLinkable
        {
            get { return _collectionOfLinkable; }
        }

        public virtual Dictionary<string, IEntry> Entries
        {
            get
            {
                // A new dictionary is built on every read; if two entries share a key string, the
                // later one in Datas wins.
                var entries = new Dictionary<string, IEntry>();
                foreach (IEntryK entry in Datas)
                {
                    entries[entry.Key.Str] = entry;
                }
                return entries;
            }
        }


        public IEntryString SerialNumber
        {
            get { return entGetSerial; }
        }

        public IEntryString SoftwareVersion
        {
            get { return entGetSoftware; }
        }

        public IEntryString SysDefaultReference
        {
            get { return entGetDevReferenceName; }
        }

        public CircularLog Logger
        {
            get { return EthDevMgr.Logger; }
        }

        #endregion

        protected EthernetDevice(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
        {
            _collectionOfLinkable = new List<LinkableElements>();
            Datas = new CollectionIEntry<IEntryK>();

            // The manager must not be null here, and the index is assigned before the device info
            // is stored.
            ethDevMgr.CompasGlobals.Devices.AssignDeviceIndex(deviceInfoEth);

            DeviceInfoEth = deviceInfoEth;
            EthDevMgr = ethDevMgr;

            // Only delegates to the overrides are created here and none of them runs yet, so
            // subclass fields that their own constructors set later are not touched.
            entGetSerial = new EntStringDelegate(GetSerial);
            entGetSoftware = new EntStringDelegate(GetSoftware);
            entGetDevReferenceName = new EntStringDelegate(GetDevReferenceName);
            DeviceIsNotResponding = false;
        }

        public virtual void ForceDisconnection()
        {
        }


        #region IDevice Members

        public uint IdForSorting
        {
            // Uses the index on the device info, which the constructor passed to
            // AssignDeviceIndex.
            get { return Info.Index; }
        }

        public DeviceInfo Info
        {
            get { return DeviceInfoEth; }
        }


        /// <summary>
        /// not busy = device can be reused to perform a new task
        /// </summary>
        private bool _busy;

        public bool Busy
        {
            get { return _busy; }
            private set { _busy = value; }
        }

        public void RefreshDataRunOnThreadPool()
        {
            // If the previous refresh is still running, this call logs a notice and returns, so a
            // slow RefreshData skips cycles instead of piling up work items.
            if (Busy)
            {
                Logger.Notice("Device " + DeviceInfoEth.IpAddress + ":" + DeviceInfoEth.Port + " is still busy");

                return;
            }
            // Busy is set before queueing, so a call that arrives in the meantime sees it.
            Busy = true;
            CompasThreads.ThreadPoolQueueUserWorkItem(new WaitCallback(args => RunSynchronous()),
                                               "RefreshData_" + DeviceInfoEth.IpAddress + ":" + DeviceInfoEth.Port);
        }

        private void RunSynchronous()
        {
            try
            {
                RefreshData();
            }
            catch (Exception e)
            {
                // Exceptions from RefreshData are logged, not rethrown, so Busy is cleared after
                // either outcome and the next call can queue again.
                Logger.Exception(e);
            }
            Busy = false;
        }


        #endregion

        public Equipment EquipmentSimpleLink
        {
            get { return _equipmentSimpleLink; }
            set
            {
                _equipmentSimpleLink = value;

                // Setting null clears the link but leaves EquPath and LinkedEquExtraInfo as they
                // were.
                if (_equipmentSimpleLink != null)
                {
                    DeviceInfoEth.EquPath = _equipmentSimpleLink.GetAbsolutePath();
                    DeviceInfoEth.LinkedEquExtraInfo = _equipmentSimpleLink.GetEquShortPathWithoutSite();
                }
            }
        }

        public virtual bool IsAvailable
        {
            get { return !CommunicationFailure(); }
        }

        /// <summary>
        /// Order matters: emulation mode and an unlinked device both report no failure before
        /// DeviceIsNotResponding is read, so under the base IsAvailable an unlinked device counts
        /// as available.
        /// </summary>
        public bool CommunicationFailure()
        {
            //In EMU mode device must always be available
            if (PlatformMgr.IsEmulationMode)
            {
                return false;
            }
            if (EquipmentSimpleLink == null) //A ignorer
            {
                return false;
            }
            return DeviceIsNotResponding;
        }

        public bool DeviceIsNotResponding { get; set; }

        public DevStatus DevStatus
        {
            get
            {
                // Only two states come out: Ok when available and Absent otherwise.
                return IsAvailable ? DevStatus.Ok : DevStatus.Absent;
            }
        }

        public bool EqualTo(IDevice idev)
        {
            // Devices match on IP address alone, so two devices at one address on different ports
            // count as equal.
            return idev is EthernetDevice && (idev as EthernetDevice).DeviceInfoEth.IpAddress == DeviceInfoEth.IpAddress;
        }

        public virtual ElementAlarm AddGenericAlarmCommunicationFailure(Equipment equ,
                                                                                    uint alarmId)
        {
            // The condition is evaluated through a delegate on each check; EthernetModbusDevice
            // overrides this method with a connection test.
            ElementAlarm eleAlarm = new ElementAlarm(equ,
                                                     alarmId,
                                                     CStrGeneric.CommunicationFailure,
                                                     CStrGeneric.Inventory,
                                                     CStrGeneric.Global,
                                                     SeverityType.Major,
                                                     delegate { return !IsAvailable; },
                                                     CStrGeneric.CommunicationFailure);
            return eleAlarm;
        }

        public bool ManageRemovalDefaultSimpleBindedEqu()
        {
            // Order: disconnect first, then unregister a Modbus device from its driver, then force
            // removal of the linked equipment if there is one; the result is always true.
            ForceDisconnection();
            EthernetModbusDevice mbDevice = this as EthernetModbusDevice;
            if (mbDevice != null) mbDevice.UnRegisterFromAllDrivers();
            if (EquipmentSimpleLink != null)
            {
                EquipmentSimpleLink.ForceRemoval();
            }
            return true;
        }

        public virtual LicInfo RequiredLicence()
        {
            // Each device reports this same license unless a subclass overrides the method.
            return LicInfo.EquipmentPackGardera;
        }
    }
}
