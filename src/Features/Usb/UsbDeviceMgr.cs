/*
 * Manages USB-attached devices: at startup it rebuilds devices from saved USB device info, then
 * applies a configuration string listing extensions as TYPE(device,equipmentPath,extra) separated
 * by semicolons. Device objects come from registered creation delegates, tried in order until one
 * returns a device. A config string that arrives before all features have started is held and
 * applied once startup finishes. When PlatformMgr.IsRunningOnCf is true, a scheduled discovery
 * creates the one-wire controller, and the feature's thread refreshes it on each run.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.OneWire;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using static ZalmeMex.Elements.SomeEnum;
using System.Threading;

namespace ZalmeMex.Features.Usb
{
    public class UsbDeviceMgr : CompasFeatureWithThread
    {
	    public override string FeatureDescription(){return "Management of USB connected devices";}
        public readonly DeviceCollection<UsbDevice> UsbDevices = new DeviceCollection<UsbDevice>();
        /// <summary>
        /// A creation delegate returns a device when it recognises the info, or null to let the
        /// next delegate try.
        /// </summary>
        public delegate UsbDevice GetUsbDeviceIfMatch(DeviceInfoUsb info, CompasGlobals compasGlobals);
        /// <summary>
        /// initConfigString holds the last string received while readyForConfigString is false;
        /// OnAllFeaturesStarted sets the flag and replays it.
        /// </summary>
        string initConfigString;
        bool readyForConfigString = false;
        public bool IsRunning;

        private readonly List<GetUsbDeviceIfMatch> _listOfCreationDelegates = new List<GetUsbDeviceIfMatch>();

        public UsbDeviceMgr(CompasGlobals compasGlobals) :
            base(compasGlobals, "USB Device Mgr", null, 5000, ThreadPriority.BelowNormal)
        {
        }

        /// <summary>
        /// This is the method allowing the registration of a delegate, to any external feature
        /// doing something with Equipement Managers
        /// </summary>
        /// <param name="getSerialDeviceIfMatch">The function registered for this delegate</param>
        public void AddDeviceCreationDelegate(GetUsbDeviceIfMatch getSerialDeviceIfMatch)
        {
            // The lock is shared with CreateDeviceIfMatch, so a delegate cannot be added while the
            // list is being walked.
            lock (_listOfCreationDelegates)
            {
                _listOfCreationDelegates.Add(getSerialDeviceIfMatch);
            }
        }
        
        protected override void InitFeature()
        {
            // To discover any device connexted to USB
            if (PlatformMgr.IsRunningOnCf)
                CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("OneWire Usb Discovery", DiscoverUsbDevice, 10000);
            IsRunning = true;
        }

        protected override void OnAllFeaturesStarted()
        {
            //now create objects from configuration
            foreach (DeviceInfo deviceInfo in CompasGlobals.Devices.DevicesInfoSaved)
            {
                // Only saved entries of the USB info type are recreated here; other kinds are
                // skipped.
                DeviceInfoUsb deviceInfoEth = deviceInfo as DeviceInfoUsb;
                if (deviceInfoEth != null)
                    TryCreateNewDevFromInfo(deviceInfoEth);
            }
            // The flag must be set before replaying, otherwise
            // UpdateUsbConfigurationListFromConfig would only store the string again; if nothing
            // arrived earlier, the held null returns Ok without change.
            readyForConfigString = true;
            UpdateUsbConfigurationListFromConfig(initConfigString);
        }

        protected override void StopFeature()
        {
            IsRunning = false;
        }

        private bool TryCreateNewDevFromInfo(DeviceInfoUsb deviceInfoEth)
        {
            UsbDevice usbDevice = CreateDeviceIfMatch(deviceInfoEth);
            if (usbDevice != null)
            {
                // ManageNewDevice is called only when a delegate produced a device; an unmatched
                // type is logged and reported as false.
                CompasGlobals.Devices.ManageNewDevice(usbDevice);
                return true;
            }
            CompasGlobals.LogMgr.Logger.Error("Unsupported Eth Device type :" + deviceInfoEth.Type);
            return false;
        }

        public UsbDevice CreateDeviceIfMatch(DeviceInfoUsb info)
        {
            lock (_listOfCreationDelegates)
            {
                // Delegates are called in registration order while the lock is held; the first
                // non-null result wins, and null means none matched.
                foreach (GetUsbDeviceIfMatch getSerialDeviceIfMatch in _listOfCreationDelegates)
                {
                    UsbDevice usbDevice = getSerialDeviceIfMatch(info, CompasGlobals);
                    if (usbDevice != null)
                        return usbDevice;
                }
            }
            return null;
        }

        /// <summary>
        /// Search if the 1Wire device is connected on USB
        /// </summary>
        private void DiscoverUsbDevice()
        {
            // The controller is created at most once; a zero ComId leaves it unset, so the next
            // scheduled run tries again.
            if (CompasGlobals.Devices.OneWireController == null)
            {
                int res = OneWireController.ControllerHardwareComId;
                if (res != 0)
                {
                    CompasGlobals.Devices.OneWireController = new OneWireController(res, CompasGlobals);
                    CompasGlobals.Devices.ManageNewDevice(CompasGlobals.Devices.OneWireController);
                }
            }
        }

        public override void ThreadFunction()
        {
            OneWireDevicesProcess();
        }

        /// <summary>
        /// Poll data on all 1W USB devices
        /// </summary>
        private void OneWireDevicesProcess()
        {
            // Polling does nothing until discovery has set the controller.
            if (CompasGlobals.Devices.OneWireController != null)
            {
                CompasGlobals.Devices.OneWireController.RefreshData();
            }
        }

        public void BindeCf230To234(Equipment bindedEqu)
        {
            // Config element 230 is registered only on Linux, in emulation mode or in Pc mode;
            // otherwise the method returns without adding it.
            if (!PlatformMgr.IsRunningOnLinux && !PlatformMgr.IsEmulationMode
                && PlatformMgr.CompasMode != CompasMode.Pc)
                return;
            // The element's getter and setter are the two methods below, so reading it rebuilds
            // the string from current devices and writing it runs the full add and remove pass.
            new ElementConfig(bindedEqu, 230, CStrSite.ExtensionsConfiguration, CStrGeneric.Inventory, CStrSite.Usb, Elements.Unit.None, GetUsbExtensionsConfigString, UpdateUsbConfigurationListFromConfig, "The configuration string for USB Extensions like interface with Victron, a list can be defined with semicolon separator", "VICTRON(ttyUSB0,es1_sps1)");
        }

        public string GetUsbExtensionsConfigString()
        {
            string r = "";
            // Entries are joined with ';' and no trailing separator; with no devices the result is
            // an empty string.
            foreach (UsbDevice dev in UsbDevices.ItemsCopyCached)
            {
                if (r.Length > 0)
                    r += ";";
                r += dev.InfoUsb.ToConfigString();
            }
            return r;
        }

        /// <summary>
        /// Update USB configuration and restart all associated modules
        /// </summary>
        /// <param name="newconfig">"VICTRON(ttyUSB0,es1_sps1)" </param>
        public SetValueCode UpdateUsbConfigurationListFromConfig(string newconfig)
        {
            // A null string is accepted and ignored, unlike an empty one, which ends up removing
            // every device in the loop below.
            if (newconfig == null)
                return SetValueCode.Ok;

            if (!readyForConfigString)
            {
                initConfigString = newconfig;
                return SetValueCode.Ok;
            }

            #region remove spaces
            // Spaces are stripped first, so "ABC( ttyUSB0 )" is handled as "ABC(ttyUSB0)".
            newconfig=newconfig.Replace(" " ,"");
            #endregion

            string[] configlist = newconfig.Split(';');
            List<string> listOfLoadedConfig = new List<string>();
            //discover new USB extensions
            try
            {
                for (uint i = 0; i < configlist.Length; i++)
                {
                    int pos1 = configlist[i].IndexOf('(');
                    // Entries without '(' are skipped and also not added to the kept list; an
                    // empty config splits into one empty entry, keeps nothing, and every device is
                    // removed below.
                    if (pos1 != -1)
                    {
                        int pos3 = configlist[i].IndexOf('(');

                        string type = configlist[i].Substring(0, pos1);
                        // For "ABC(ttyUSB0,eqA,x)": type is "ABC", device is cut at ')' to
                        // "ttyUSB0,eqA,x", then split into device "ttyUSB0", linkEquPath "eqA" and
                        // extraConfig "x", giving the key "ttyUSB0-ABC". A missing ')' makes
                        // Substring throw, which the catch turns into CommandError after earlier
                        // entries were already processed.
                        string device = configlist[i].Substring(pos3 + 1);
                        device = device.Substring(0, device.IndexOf(')'));
                        //device config can be devName
                        string linkEquPath = null;
                        string extraConfig = "";
                        string[] devAndLinkConfig = device.Split(','); // "deviceName,path to equipment,config for device"
                        if (devAndLinkConfig.Length > 1)
                        {
                            device = devAndLinkConfig[0];
                            if (devAndLinkConfig.Length > 1)
                                linkEquPath = devAndLinkConfig[1];
                        }
                        if (devAndLinkConfig.Length > 2)
                            extraConfig = devAndLinkConfig[2];

                        bool notfound = true;
                        foreach (UsbDevice usbDev in UsbDevices.ItemsCopyCached)
                        {
                            // A device is matched by path and type together, so the same path with
                            // a different type counts as a new device.
                            if (usbDev.InfoUsb.UsbDevPath + "-" + usbDev.InfoUsb.Type == device + "-" + type)
                            {
                                notfound = false;
                                break;
                            }
                        }
                        if (notfound)
                        {
                            // The equipment path is stored as LinkedEquExtraInfo on the new info;
                            // a failed creation is only logged, and the key is still added below,
                            // so nothing is removed for it.
                            DeviceInfoUsb info = new DeviceInfoUsb(device, type, "", extraConfig);
                            info.LinkedEquExtraInfo = linkEquPath;
                            TryCreateNewDevFromInfo(info);
                        }
                        listOfLoadedConfig.Add(device + "-" + type);
                    }
                }

                //discover removed extensions
                List<UsbDevice> removeUsb = new List<UsbDevice>();
                // Every current device whose path-type key is absent from the string is collected
                // first, then each is disconnected and removed from the global device list.
                foreach (UsbDevice usbDev in UsbDevices.ItemsCopyCached)
                {
                    if (!listOfLoadedConfig.Contains(usbDev.InfoUsb.UsbDevPath+ "-" + usbDev.InfoUsb.Type))
                        removeUsb.Add(usbDev);
                }
                foreach (UsbDevice usb in removeUsb)
                {
                    usb.ForceDisconnection();
                    CompasGlobals.Devices.RemoveDev(usb, "usb_mgr_updateConfiguration");
                }

                return SetValueCode.Ok;
            }
            catch (Exception ex)
            {
                // Any exception stops the pass before removals and is logged; devices created
                // before it stay in place.
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                return SetValueCode.CommandError;
            }   
        }
    }
}
