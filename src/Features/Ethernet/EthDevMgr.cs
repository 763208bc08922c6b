/*
 * Runs the Ethernet device feature on its own polling thread, which refreshes each managed
 * Ethernet device on every pass. Devices are built by a chain of creation delegates, tried in
 * registration order. They come from saved device info once all features have started, and
 * afterwards from a semicolon-separated configuration string. That string is exposed as
 * configuration element 220 and can be written back in the same format. Applying a string removes
 * auto-managed devices that are no longer listed and creates the new ones. Manually inventoried
 * devices are left alone. The class also offers a firmware-upgrade control and two plain-text
 * debug routes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Ethernet.DevModbus;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Elements;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Ethernet
{
    public class EthDevMgr : CompasFeatureWithThread, IGenerateContent
    {
        /// <summary>
        /// Stays true, so each poll hands the refresh to the thread pool rather than refreshing
        /// inline.
        /// </summary>
        private static bool RunRefreshDataWithThreadPool = true;

        public DeviceCollection<EthernetDevice> EthernetDevices;
        public DeviceCollection<EthernetSnmpDevice> DicoSnmpDevice;

        public delegate EthernetDevice GetEthernetDeviceIfMatch(DeviceInfoEth info, EthDevMgr ethDevMgr);
        /// <summary>
        /// Ordered list of factories: the first one returning non-null wins. It is locked on every
        /// access, because delegates may be added from other threads.
        /// </summary>
        private readonly List<GetEthernetDeviceIfMatch> _listOfCreationDelegates;
        /// <summary>
        /// Stays false until OnAllFeaturesStarted. Until then configuration strings are only
        /// stored, not applied.
        /// </summary>
        private bool readyForConfigString;
        /// <summary>
        /// Latest configuration string received before the feature was ready. Only the last one is
        /// kept.
        /// </summary>
        private string initConfigString;
        public override string FeatureDescription()
        {
            return "Generic management of Ethernet devices";
        }

        public bool IsFakeForManual()
        {
            return CompasGlobals.CoreOptions.CreationMode == CoreFeaturesOptions.ECreationMode.FakeForManual;
        }

        /// <summary>
        /// Passes the thread name, priority and 1000 to the threaded base. It registers the core
        /// delegate first, so it is consulted before any delegate added later.
        /// </summary>
        public EthDevMgr(CompasGlobals compasGlobals) : base(compasGlobals, "Ethernet Device Polling", null, 1000,
            ThreadPriority.BelowNormal)
        {
            EthernetDevices = new DeviceCollection<EthernetDevice>();
            DicoSnmpDevice = new DeviceCollection<EthernetSnmpDevice>();
            _listOfCreationDelegates = new List<GetEthernetDeviceIfMatch>();
            InitLogger("ethernet", 1000);
            
            AddDeviceCreationDelegate(EthDevCoreTypes.CreateIfMatchDefault);
         
        }

        protected override void InitFeature()
        {
        }

        protected override void OnAllFeaturesStarted()
        {
            // Saved entries that are not DeviceInfoEth are skipped. An unmatched type is only
            // logged and does not stop the loop.
            foreach (var devInfo in CompasGlobals.Devices.DevicesInfoSaved)
            {
                var info = devInfo as DeviceInfoEth;
                if (info != null)
                {
                    TryCreateNewDevFromInfo(info);
                }
            }
            // The flag is set before the deferred string is replayed, so
            // UpdateEthernetConfigurationListFromConfig applies that string instead of storing it
            // again. A null string does nothing.
            readyForConfigString = true;
            UpdateEthernetConfigurationListFromConfig(initConfigString);
        }

        /// <summary>
        /// Returns false when no delegate recognizes the type. The caller uses this to report a
        /// failed configuration.
        /// </summary>
        private bool TryCreateNewDevFromInfo(DeviceInfoEth deviceInfoEth)
        {
            EthernetDevice device = CreateDeviceIfMatch(deviceInfoEth);
            if (device != null)
            {
                CompasGlobals.Devices.Manage(device);
                return true;
            }
            else
            {
                CompasGlobals.LogMgr.Logger.Error("Unsupported Eth Device type :" + deviceInfoEth.Type);
                return false;
            }
        }

        public override void ThreadFunction()
        {
            EthernetDevicesProcess();
        }

         private void EthernetDevicesProcess()
        {
            // Works on a cached copy, so devices added or removed during the pass do not disturb
            // the loop.
            EthernetDevice[] devices = EthernetDevices.ItemsCopyCached;
            foreach (EthernetDevice dev in devices)
            {
                // The try/catch is per device: an exception from one device is logged, and the
                // rest are still refreshed.
                try
                {
                    if (RunRefreshDataWithThreadPool)
                    {
                        dev.RefreshDataRunOnThreadPool();
                    }
                    else
                    {
                        dev.RefreshData();
                    }
                }
                catch (Exception e1)
                {
                    Logger.Exception(e1);
                }
            }
        }
        
        public void AddDeviceCreationDelegate(GetEthernetDeviceIfMatch getEthernetDeviceIfMatch)
        {
            lock (_listOfCreationDelegates)
            {
                _listOfCreationDelegates.Add(getEthernetDeviceIfMatch);
            }
        }

        public EthernetDevice CreateDeviceIfMatch(DeviceInfoEth info)
        {
            // The lock is held while the delegates run, so registration waits until a lookup
            // finishes.
            lock (_listOfCreationDelegates)
            {
                foreach (GetEthernetDeviceIfMatch creationDelegate in _listOfCreationDelegates)
                {
                    EthernetDevice device = creationDelegate(info, this);
                    if (device != null)
                        return device;
                }
            }

            return null;
        }


        /// <summary>
        /// Add or remove ethernet extensions from the configuration string. Maintain Types corresponding to others
        /// </summary>
        /// <param name="newConfig"></param>
        /// <returns></returns>
        public bool UpdateEthernetConfigurationListFromConfig(string newConfig)
        {
            // Null is accepted as "no change" and reports success.
            if (newConfig == null)
            {
                return true;
            }

            if (!readyForConfigString)
            {
                initConfigString = newConfig;
                return true;
            }

            //Supprimer les espaces intérieurs
            newConfig = newConfig.Replace(" ", "");
            //Décomposer
            var configurationEth = newConfig.Split(';');
            var readDevices = new List<string>();
            var configToCreate = new List<DeviceInfoEth>();
            bool saveConfig = false;

            try
            {

                //Itérer sur les devices de la config
                for (uint i = 0; i < configurationEth.Length; i++)
                {
                    int ff = configurationEth[i].IndexOf('(');
                    if (ff != -1)
                    {
                        string device = configurationEth[i].Substring(0, ff);
                        string parameters = configurationEth[i].Substring(configurationEth[i].IndexOf('(') + 1);
                        // If the closing ')' is missing, IndexOf returns -1 and Substring throws.
                        // The outer catch then returns false.
                        parameters = parameters.Substring(0, parameters.IndexOf(')'));
                        string specificType = null;
                        string name = "";
                        uint port = 0;

                        string[] oneParam = parameters.Split(',');
                        if (oneParam.Length >= 1)
                        {
                            parameters = oneParam[0];
                            string[] portStr = parameters.Split(':');
                            if (portStr.Length > 1)
                            {
                                parameters = portStr[0];
                                // The port stays 0 when there is no ':' part. Zero is later
                                // replaced by the type default.
                                SomeFunctions.TryParseAndWriteUInt(portStr[1], ref port);
                            }
                        
                            if (oneParam.Length > 1)
                            {
                                specificType = oneParam[1];
                            }
                        }

                        if (oneParam.Length > 2)
                        {
                            name = oneParam[2];
                        }

                        bool existing = false;
                        EthernetDevice[] devs = EthernetDevices.ItemsCopyCached;
                        foreach (EthernetDevice eth in devs)
                        {
                            string ipPlusDev = eth.DeviceInfoEth.IpAddress + "-" + eth.DeviceInfoEth.Type + "-" +
                                               eth.DeviceInfoEth.LinkedEquExtraInfo;

                            if (ipPlusDev == parameters + "-" + device + "-" + specificType)
                            {
                                existing = true;
                                break;
                            }
                        }

                        if (!existing)
                        {
                            uint portDefault = (uint)(device == "INVIEW_GW" ? 80 : 502);
                            port = port == 0 ? portDefault : port;
                            DeviceInfoEth entry = new DeviceInfoEth(parameters, port, device, "", name);
                            entry.LinkedEquExtraInfo = specificType;
                            configToCreate.Add(entry);
                        }

                        

                        // Every parsed entry, old or new, goes into the keep-list, so matching
                        // existing devices survive the deletion pass.
                        readDevices.Add(parameters + "-" + device + "-" + specificType);
                    }
                }

                //Itérer sur les devices créés. Ne pas toucher à ceux saisis manuellement, qui ont le flag spécific inventory.
                List<EthernetDevice> devToDelete = new List<EthernetDevice>();
                EthernetDevice[] devs2 = EthernetDevices.ItemsCopyCached;
                foreach (EthernetDevice eth in devs2)
                {
                    if (!readDevices.Contains(eth.DeviceInfoEth.IpAddress + "-" + eth.DeviceInfoEth.Type + "-" +
                                              eth.DeviceInfoEth.LinkedEquExtraInfo))
                    {
                        // Devices flagged SpecificInventory were entered manually and are never
                        // removed by a configuration string.
                        if (!eth.DeviceInfoEth.SpecificInventory)
                        {
                            devToDelete.Add(eth);
                        }
                    }
                }

                foreach (EthernetDevice eth in devToDelete)
                {
                    try
                    {
                        // A disconnection failure is logged and the device is still removed.
                        eth.ForceDisconnection();
                    }
                    catch (Exception eee)
                    {
                        Logger.Exception(eee);
                    }

                    CompasGlobals.Devices.Remove(eth);
                }

                // Creation runs after deletion, so a device whose key changed is torn down before
                // its replacement is built.
                foreach (DeviceInfoEth deviceInfo in configToCreate)
                {
                    if (!TryCreateNewDevFromInfo(deviceInfo))
                    {
                        saveConfig = true;
                    }
                }

                // False means at least one new entry had an unsupported type. Deletions and the
                // other creations have still been applied.
                return !saveConfig;
            }
            catch (Exception e)
            {
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// Retourne la liste des extensions Ethernet (Inview gateways, en autre), sous forme de chaîne de configuration
        /// </summary>
        /// <returns></returns>
        public string GetEthernetExtensionsConfigString()
        {
            // Produces the same semicolon-joined format the setter parses, from each device's
            // ToConfigString. It contains auto-managed devices only and is empty when there are
            // none.
            string propertyString = "";
            EthernetDevice[] devs2 = EthernetDevices.ItemsCopyCached;
            foreach (EthernetDevice eth in devs2)
            {
                //Si devices autogérés
                if (!eth.DeviceInfoEth.SpecificInventory)
                {
                    if (propertyString.Length > 0)
                    {
                        propertyString += ";";
                    }

                    propertyString += eth.DeviceInfoEth.ToConfigString();
                }
            }


            return propertyString;
        }

        public void BindeCf220To230(Equipment bindedEqu)
        {
            // Registers configuration element 220 with this getter/setter pair. Reads list the
            // current devices, and writes go through UpdateEthernetConfigurationListFromConfig.
            new ElementConfig(bindedEqu, 220, CStrSite.ExtensionsConfiguration, CStrGeneric.Inventory, CStrSite.Ethernet,
                              Unit.None, GetEthernetExtensionsConfigString, SetEthernetExtensionsConfigString, 
                              "The configuration string for Ethernet Extensions like the Inview Gateway, a list can be defined with semicolon separator",
                              "INVIEW_GW(10.200.200.1);INVIEW_GW(10.200.200.2);AXS(192.168.45.3)"
                );
        }

        public void BindCt220To229(Equipment bindedEqu)
        {
            var ctn =
                bindedEqu.ElementControl(220, CStrSite.UpgradeNodeFirmware, CStrGeneric.Inventory, CStrSite.Ethernet,
                                                    StartBootloadFromString,
                                                    "This control element is used to start the firmware upgrade of an ethernet device. " +
                                                    "You need to upload first the firmware in /user/firmware path. Then you need to write the ip address, followed by a coma, followed by the file name. " +
                                                    "Example : '10.250.251.1,ninja_ext.zip'.", InternalStr.New("ip_address,filename")
                    );
            ctn.RunInLowPriorityThread = false;//Can take a lot of time for bootloading, so must run asynchroneously
        }

        public SomeEnum.SetValueCode StartBootloadFromString(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value)) return SomeEnum.SetValueCode.BadArgument;

                // Exactly one comma is required. A file name containing a comma therefore yields
                // BadArgument.
                string[] elts = value.Split(',');
                if (elts.Length != 2) return SomeEnum.SetValueCode.BadArgument;
                var ipAddr = elts[0];
                var filename = elts[1];

                EthernetDevice foundDevice = null;

                // The first device with an exact IP string match is used. Port is not considered.
                foreach (EthernetDevice aDev in EthernetDevices)
                {
                    if (aDev.DeviceInfoEth.IpAddress == ipAddr)
                    {
                        foundDevice = aDev;
                        break;
                    }
                }

                // Both "no such IP" and "device cannot be upgraded" report InvalidData.
                if (foundDevice == null || !(foundDevice is ISupportEthernetBootloading)) return SomeEnum.SetValueCode.InvalidData;

                // CommandExecuting only means the background upgrade was started. The outcome is
                // not known here.
                if (((ISupportEthernetBootloading)foundDevice).StartSoftwareUpgradeInBackground(filename))
                    return SomeEnum.SetValueCode.CommandExecuting;
                else
                    return SomeEnum.SetValueCode.CommandError;
            }
            catch (Exception)
            {
                return SomeEnum.SetValueCode.InvalidData;
            }
        }

        public void RegisterContent()
        {
            // Both routes write plain text built from the live device collection on each request.
            AddRoute(HttpRoute.Get("", "modbus_ethernet_entries.txt"), GetModbusEthEntries);
            AddRoute(HttpRoute.Get("", "snmp_ethernet_entries.txt"), GetSnmpEthEntries);
        }

        void GetModbusEthEntries(HttpReq httpreq)
        {
            StringBuilder aBuilder = new StringBuilder();

            aBuilder.Append("#### Modbus Ethernet Entries #####\r\n");
            foreach (EthernetDevice aD in EthernetDevices)
            {
                aBuilder.Append("\r\n\r\nDevice Address: " + aD.DeviceInfoEth.IpAddress + ":" + aD.DeviceInfoEth.Port +
                                "\r\n");

                // Every device gets an address line, and only Modbus devices add their debug
                // detail.
                var de = aD as EthernetModbusDevice;
                if (de != null)
                    de.AppendDebugInfo(aBuilder);
            }

            httpreq.TheResponse.ContentStrb = aBuilder;
        }

        void GetSnmpEthEntries(HttpReq httpreq)
        {
            StringBuilder aBuilder = new StringBuilder();

            aBuilder.Append("#### SNMP Ethernet Entries #####\r\n");
            // The list walked is EthernetDevices, not DicoSnmpDevice. Only entries that are
            // EthernetSnmpDevice add detail.
            foreach (EthernetDevice aD in EthernetDevices)
            {
                aBuilder.Append("\r\n\r\nDevice Address: " + aD.DeviceInfoEth.IpAddress + ":" + aD.DeviceInfoEth.Port +
                                "\r\n");

                var de = aD as EthernetSnmpDevice;
                if (de != null)
                    de.AppendDebugInfo(aBuilder);
            }

            httpreq.TheResponse.ContentStrb = aBuilder;
        }

        SomeEnum.SetValueCode SetEthernetExtensionsConfigString(string value)
        {
            // Any false result maps to BadArgument, including a string that parsed but named an
            // unsupported type.
            return UpdateEthernetConfigurationListFromConfig(value)
                       ? SomeEnum.SetValueCode.Ok
                       : SomeEnum.SetValueCode.BadArgument;
        }


    }
}
