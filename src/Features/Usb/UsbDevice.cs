/*
 * Base for USB-attached devices: it holds the device's USB info, asks the global device list for
 * an index when constructed, and tracks one linked equipment. Linking goes through
 * EquipmentSimpleLink, which copies the equipment's paths into the USB info, then runs the
 * EquipmentIsBinded hook and links LinkableElements. Unlinking reverses this and falls back to the
 * SetAsNew hook. Most interface members are fixed defaults that subclasses may override, and
 * availability alone decides DevStatus.
 */
using System.Collections.Generic;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using static ZalmeMex.Entry.EntryDelegates;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Usb
{
    public abstract class UsbDevice : CountObject, IDevice, IManageMyIntegration
    {
        protected readonly CompasGlobals CompasMonitoringGlobals;

        public readonly LinkableElements LinkableElements = new LinkableElements();
        private readonly List<LinkableElements> _collectionOfLinkable = new List<LinkableElements>();
        private Equipment _equipmentSimpleLink;

        protected UsbDevice(DeviceInfoUsb deviceInfo, CompasGlobals compasMonitoringGlobals)
        {
            // InfoUsb must be set before AssignDeviceIndex runs, since that call is given it;
            // IdForSorting later reads InfoUsb.Index.
            InfoUsb = deviceInfo;
            CompasMonitoringGlobals = compasMonitoringGlobals;
            CompasMonitoringGlobals.Devices.AssignDeviceIndex(InfoUsb);
        }

        public void LinkWithEquipment(Equipment equipment)
        {
            // Assigning through the property first copies the equipment's absolute path and short
            // path into InfoUsb, so the EquipmentIsBinded hook and the element linking after it
            // already see them.
            EquipmentSimpleLink = equipment;
            EquipmentIsBinded();
            LinkableElements.LinkWithEquipment(equipment);
        }

        public virtual void EquipmentIsBinded()
        {
        }

        public abstract bool TryToIntegrateInSite(DeviceInventory inventoryMgr);

        public abstract bool ManageRemoval();

        public void UnLinkWithEquipment()
        {
            // Elements are unlinked before the link is cleared; setting null then calls SetAsNew
            // instead of updating the stored paths.
            LinkableElements.UnlinkWithEquipment(false);
            EquipmentSimpleLink = null;
        }

        #region IDevice Members

        private DeviceInfoUsb _infoUsb;

        public DeviceInfoUsb InfoUsb
        {
            get { return _infoUsb; }
            private set { _infoUsb = value; }
        }

        public DeviceInfo Info
        {
            get { return InfoUsb; }
        }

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

        public Equipment EquipmentSimpleLink
        {
            get { return _equipmentSimpleLink; }
            set
            {
                _equipmentSimpleLink = value;
                // On null, EquPath and LinkedEquExtraInfo keep their previous values and only the
                // SetAsNew hook runs.
                if (_equipmentSimpleLink != null)
                {
                    InfoUsb.EquPath = _equipmentSimpleLink.GetAbsolutePath();
                    InfoUsb.LinkedEquExtraInfo = _equipmentSimpleLink.GetEquShortPathWithoutSite();
                }
                else
                {
                    SetAsNew();
                }
            }
        }

        public virtual bool IsAvailable
        {
            get { return true; }
        }

        public DevStatus DevStatus
        {
            // The base IsAvailable is always true, so a device reports Absent only when a subclass
            // overrides availability.
            get { return IsAvailable ? DevStatus.Ok : DevStatus.Absent; }
        }

        public bool EqualTo(IDevice idev) {return false;}

        public virtual bool UnRegisterFromAllDrivers()
        {
            return true;
        }

        public virtual bool LastReadTimeout()
        {
            return false;
        }

        public virtual void RefreshDataCalledEverySecond()
        {
        }

        public virtual void CreateTables()
        {
        }

        public uint IdForSorting { get { return InfoUsb.Index; } }

        public virtual License.LicInfo RequiredLicence()
        {
            return License.LicInfo.EquipmentPackGardera;
        }

        public void ForceDisconnection()
        {
        }

        #endregion

        /// <summary>
        /// An Alarm is created for a failure in the device setup or in a read action of any signal on this device
        /// </summary>
        public ElementAlarm AddGenericAlarmCommunicationFailure(Equipment equ, uint alarmId, EntryDelegates.ActivationRules actRules)
        {
            // The alarm uses the communication-failure text both as its label and as its last
            // argument, is filed under inventory with Major severity, and takes its activation
            // rules from the caller.
            return new ElementAlarm(equ, alarmId, CStr.CStrGeneric.CommunicationFailure, CStr.CStrGeneric.Inventory, null, SeverityType.Major, actRules, CStr.CStrGeneric.CommunicationFailure);
        }
    }
}
