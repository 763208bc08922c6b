/*
 * Describes one product with its name, hardware and software references, descriptions, product
 * type and optional LSS device type. Each constructor funnels into Init, which can also register
 * the new instance in a caller-owned list. The software reference is later compared, with revision
 * letters stripped, against the software strings that devices report. From the product type the
 * class can build a throwaway emulated equipment tree under a fake site, a display text and an
 * ETSI path. The same type, text and path are also written as attributes of an XML element that is
 * left open for the caller.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Models
{
    public class PellaNor
    {
        /// <summary>
        /// Values drive the branches in GetFakeEquipment, ProductTypeToString and GetEtsiLevel.
        /// ConverterCordex, T2sInverterSystem and T2sInverter have no text in ProductTypeToString,
        /// and ConverterCordex has no ETSI path.
        /// </summary>
        public enum ProductType
        {
            MCU, Sys, Rectifier, RectifierCordex, RectifierNoCan, General,
            McuupConverterSystem, MCURemoteSite, MCURemotePowerFeedingSystem,ConverterCordex,UccDcSystem,
            T2sInverterSystem, T2sInverter
        };

        public List<PellaNorOtherHwVersion> listOtherHwVersions = new List<PellaNorOtherHwVersion>();

        public string Name = "";
        public string HardwareReference = "";
        /// <summary>
        /// Set only through Init. The SoftwareReference property has no setter.
        /// </summary>
        private string softwareReference = "";
        public string ShortDescription = "";
        public string LongDescription = "";
        public ProductType MyProductType = ProductType.MCU;
        /// <summary>
        /// Stays null when the constructor without an LssDev argument is used.
        /// </summary>
        public LssDev PointerToLssDeviceType;

        public string NameWithUnderScore
        {
            // Only spaces are replaced, so "Power Unit" gives "Power_Unit" and other characters
            // are kept.
            get { return Name.Replace(' ', '_'); }
        }

        /// <summary>
        /// Fist Three character of Software Reference should only be updated if really needed
        /// </summary>
        public string SoftwareReference
        {
            get
            {
                return softwareReference;
            }
        }

        /// <summary>
        /// Give software reference without revsion characters
        /// </summary>
        public string SoftwareReferenceNoRevision
        {
            // Every uppercase "X" is removed wherever it appears, not only at the end. For
            // example, "1234XX" gives "1234" and "12X4X" gives "124".
            get { return SoftwareReference.Replace("X", ""); }
        }

        /// <summary>
        /// True when this product is one of the given ones.
        /// </summary>
        public bool IsIn(params PellaNor[] products)
        {
            // PellaNor does not override Equals here, so IndexOf finds a product only by
            // reference. An empty argument list gives false.
            return Array.IndexOf(products, this) != -1;
        }

        /// <summary>
        /// check if deviceSoftware  correspond to this definition, rev is not checked
        /// </summary>
        /// <param name="deviceSoftware"></param>
        /// <returns></returns>
        public bool SoftwareIsMatching(string deviceSoftware)
        {
            if (deviceSoftware == null) { return false; };
            // A product whose software reference is not known (empty) matches no device, else every
            // device would start with it.
            if (SoftwareReferenceNoRevision.Length == 0) { return false; }
            // This is a plain prefix test with culture-sensitive StartsWith. With the reference
            // "1234XX", the prefix is "1234", so "1234AB" matches and "123" does not.
            return deviceSoftware.StartsWith(SoftwareReferenceNoRevision);
        }

        /// <summary>
        /// check if deviceSoftware wording and versionning correspond to this definition and optionnaly deviceSoftware2 if compatibility
        /// </summary>
        /// <param name="deviceSoftware"></param>
        /// <param name="deviceSoftware2"></param>
        /// <returns>false if none of this is matching definition</returns>
        public bool SoftwareIsMatching(string deviceSoftware, string deviceSoftware2)
        {
            // An empty reference rejects both strings. Either argument may be null, and a null
            // argument is skipped rather than failing.
            if (SoftwareReferenceNoRevision.Length == 0) { return false; }
            if (deviceSoftware != null && deviceSoftware.StartsWith(SoftwareReferenceNoRevision)) { return true; };
            // The second string is checked only when the first did not match, so either one
            // matching is enough.
            if (deviceSoftware2 != null && deviceSoftware2.StartsWith(SoftwareReferenceNoRevision)) { return true; };
            return false;
        }

        public string MyProductTypeString
        {
            get
            {
                return ProductTypeToString(MyProductType);
            }
        }

        /// <summary>
        /// new product, automatically add it in the list given as parameter
        /// </summary>
        /// <param name="alist"></param>
        /// <param name="name"></param>
        /// <param name="hardwareReference"></param>
        /// <param name="softwareReference"></param>
        /// <param name="shortDescription"></param>
        /// <param name="longDescription"></param>
        public PellaNor(List<PellaNor> alist, ProductType myProductType, string name, string hardwareReference, string softRef, string shortDescription, string longDescription)
        {
            // Passes null as the LssDev, so PointerToLssDeviceType stays null.
            Init(alist, myProductType, name, hardwareReference, softRef, shortDescription, longDescription,null);
        }

        /// <summary>
        /// new product, automatically add it in the list given as parameter
        /// </summary>
        /// <param name="alist"></param>
        /// <param name="name"></param>
        /// <param name="hardwareReference"></param>
        /// <param name="softwareReference"></param>
        /// <param name="shortDescription"></param>
        /// <param name="longDescription"></param>
        public PellaNor(List<PellaNor> alist, ProductType myProductType, string name, string hardwareReference, string softRef, string shortDescription, string longDescription, LssDev lssdev)
        {
            Init(alist, myProductType, name, hardwareReference, softRef, shortDescription, longDescription, lssdev);
        }
        /// <summary>
        /// Init is public and can be called again on an existing instance. Each call overwrites
        /// every field and appends the instance to alist again, so the list can hold duplicates. A
        /// null list skips registration.
        /// </summary>
        public void Init(List<PellaNor> alist, ProductType myProductType, string name, string hardwareReference, string softRef, string shortDescription, string longDescription, LssDev lssdev)
        {
            Name = name;
            HardwareReference = hardwareReference;
            softwareReference = softRef;
            ShortDescription = shortDescription;
            LongDescription = longDescription;
            this.MyProductType = myProductType;
            if (alist != null) { alist.Add(this); }
            this.PointerToLssDeviceType = lssdev;
        }

        /// <summary>
        /// Builds a fresh CompasGlobals and fake site on every call, then walks the type checks in
        /// order and returns the topmost equipment for this product. It returns the site only for
        /// the name "COMPAS" and returns null otherwise. For example, General with any other name
        /// gives null.
        /// </summary>
        public Equipment GetFakeEquipment()
        {
            CompasGlobals compasGlobals = new CompasGlobals(null);
            Site fakesite = Site.CreateOrGetFake(compasGlobals, null, 99, 0);
            // The site is stored in compasGlobals before any branch creates equipment under it.
            compasGlobals.Site = fakesite;

            if (MyProductType == ProductType.MCU)
            {
                CanOpen.Nodes.NodeMcu fakeMcu = new CanOpen.Nodes.NodeMcu(compasGlobals, null, Inventory.DeviceInfoCanOpenNode.DevDefault(101, false));
                // Gives the emulated node this product's software reference, hardware reference
                // and name.
                fakeMcu.TheObjDictStdIxdefenEntry.EmulateInfo(this.SoftwareReference, this.HardwareReference, this.Name);

                //if this device type use bms, create bms
                Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                // The energy system returned by the call above is not kept. The DC system is
                // attached to fakesite.EnergySystem1 instead.
                ZalmeMex.Equipments.DcSystem dconbms = Equipments.DcSystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite.EnergySystem1, 1, 0);
                // The node is attached before InitConfig and InitTableAll run, so both see it.
                dconbms.NotifyNewIDevice(fakeMcu);
                dconbms.ProxyDCSystemCar.InitConfig();
                dconbms.InitTableAll(); // definition for configuration table equipment

                return dconbms;
            }

            if (MyProductType == ProductType.Sys)
            {
                CanOpen.Nodes.CanOpenNode fakeSys = new CanOpen.Nodes.CanOpenNode(compasGlobals, null, Inventory.DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(115));

                fakeSys.TheObjDictStdIxdefenEntry.EmulateInfo(this.SoftwareReference, this.HardwareReference, this.Name);

                object sys = fakeSys.GetNodeExtensionFullObject(null);

                //if this device type use sensor and actuator, create sensor and actuator
                ZalmeMex.Equipments.SensorsAndActuators sensorsandactuators = Equipments.SensorsAndActuators.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                // The "as" cast passes null if the node extension object is not a CanOpenNode.
                sensorsandactuators.NotifyNewIDevice(sys as CanOpen.Nodes.CanOpenNode);
                return sensorsandactuators;
            }
            if (MyProductType == ProductType.UccDcSystem)
            {
                // Uses the same emulated node setup as Sys, but attaches the node to a DC system
                // under an energy system instead of to sensors and actuators.
                CanOpen.Nodes.CanOpenNode fakeSys = new CanOpen.Nodes.CanOpenNode(compasGlobals, null, Inventory.DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(115));

                fakeSys.TheObjDictStdIxdefenEntry.EmulateInfo(this.SoftwareReference, this.HardwareReference, this.Name);

                object sys = fakeSys.GetNodeExtensionFullObject(null);

                Equipments.EnergySystem energySystem = Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);

                //if this device type use bms, create bms
                ZalmeMex.Equipments.DcSystem dc = Equipments.DcSystem.CreateOrGetFromDeviceInventory(compasGlobals, energySystem, 1, 0);
                dc.NotifyNewIDevice(sys as CanOpen.Nodes.CanOpenNode);

                return dc;
            }
            // Both rectifier variants share the same DC system, its separate default MCU node and
            // the rectifier setup.
            if ((MyProductType == ProductType.Rectifier) || (MyProductType == ProductType.RectifierNoCan))
            {
                Rectifier fakeRectifier = null;
                CanOpen.Nodes.NodeRectifierCar fakeCarRectifier = null;

                //real dc system
                Equipments.EnergySystem energySystem = Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                ZalmeMex.Equipments.DcSystem dc = Equipments.DcSystem.CreateOrGetFromDeviceInventory(compasGlobals, energySystem, 1, 0);
                dc.NotifyNewIDevice(new CanOpen.Nodes.NodeMcu(compasGlobals, null, Inventory.DeviceInfoCanOpenNode.DevDefault(999, false)));

                fakeRectifier = Rectifier.CreateOrGetFromDeviceInventory(compasGlobals, dc, 1, 0);
                fakeRectifier.CheckProxyCar();

                // Only the CAN variant gets an emulated rectifier node carrying this product's
                // references. For RectifierNoCan the rectifier has no node.
                if (MyProductType == ProductType.Rectifier)
                {
                    fakeCarRectifier = new CanOpen.Nodes.NodeRectifierCar(compasGlobals, null, Inventory.DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(1));
                    fakeCarRectifier.TheObjDictStdIxdefenEntry.EmulateInfo(this.SoftwareReference, this.HardwareReference, this.Name);
                    fakeRectifier.NotifyNewIDevice(fakeCarRectifier);
                }
                return fakeRectifier;
            }

            if (MyProductType == ProductType.RectifierCordex)
            {
                Rectifier fakeRectifier = null;
                CanOpen.Nodes.NodeRectifierCordex fakeRectifierCordex = null;

                //real dc system
                Equipments.EnergySystem energySystem = Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                ZalmeMex.Equipments.DcSystem dc = Equipments.DcSystem.CreateOrGetFromDeviceInventory(compasGlobals, energySystem, 1, 0);
                dc.CheckProxyCordex();

                fakeRectifier = Rectifier.CreateOrGetFromDeviceInventory(compasGlobals, dc, 1, 0);

                // Unlike the CAN rectifier branch, the Cordex node is built from LssCordex device
                // info marked as emulated. This product's references are not applied to it.
                Inventory.DeviceInfoCanOpenNode di = LssDevs.LssCordex.GetRandomDeviceInfo(0, 1, 0x24);
                di.Emulated = true;
                fakeRectifierCordex = new CanOpen.Nodes.NodeRectifierCordex(compasGlobals, null, di);

                fakeRectifier.NotifyNewIDevice(fakeRectifierCordex);
                return fakeRectifier;
            }

            if (MyProductType == ProductType.ConverterCordex)
            {
                Converter fakeConverter = null;
                CanOpen.Nodes.NodeConverterCordex fakeConverterCordex = null;

                //real dc system
                Equipments.EnergySystem energySystem = Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                // The converter hangs under a DCSystemConverter rather than a DcSystem.
                Equipments.DCSystemConverter dc = Equipments.DCSystemConverter.CreateOrGetFromDeviceInventory(compasGlobals, energySystem, 1, 0);

                fakeConverter = Converter.CreateOrGetFromDeviceInventory(compasGlobals, dc, 1, 0);

                Inventory.DeviceInfoCanOpenNode di = LssDevs.LssCordex.GetRandomDeviceInfo(0, 1, 0x24);
                di.Emulated = true;
                fakeConverterCordex = new CanOpen.Nodes.NodeConverterCordex(compasGlobals, null, di);
                
                fakeConverter.NotifyNewIDevice(fakeConverterCordex);
                return fakeConverter;
            }

            // This name check comes after the first six type branches but before the remote and
            // T2S ones. A product named "COMPAS" of those later types therefore returns the site.
            if (Name == "COMPAS")
            {
                return fakesite;
            }

            else if (MyProductType == ProductType.McuupConverterSystem)
            {
                Equipments.EnergySystem energySystem = Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                // The remote power feeding system is attached to fakesite.EnergySystem1, not to
                // the energySystem local created just above.
                Equipments.RemotePowerFeedingSystem remotepowerfeedingsystem = Equipments.RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite.EnergySystem1, 1, 0);
                Equipments.UpConverterSystem fakeUPConverterSystem = Equipments.UpConverterSystem.CreateOrGetFromDeviceInventory(compasGlobals, remotepowerfeedingsystem, 1, 0);

                // The emulated central starts with an empty node dictionary. Its node becomes the
                // proxy's central master before InitTableAll runs.
                Features.Emulation.Nodes.EmulatedCentral pmmdevice = new Features.Emulation.Nodes.EmulatedCentral(compasGlobals, null, new Dictionary<Emulation.ListOfNodesKey, Features.Emulation.Nodes.EmulatedNode>(), 100);
                fakeUPConverterSystem.ProxyTyped.MyCoNodeCentralMaster = pmmdevice.MyNode;

                fakeUPConverterSystem.InitTableAll();
                return fakeUPConverterSystem;
            }

            else if (MyProductType == ProductType.MCURemotePowerFeedingSystem)
            {
                Equipments.EnergySystem energySystem = Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                // Here the local energy system is used directly as the parent, unlike the
                // up-converter branch.
                Equipments.RemotePowerFeedingSystem fakeRemotePowerFeedingSystem = Equipments.RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(compasGlobals, energySystem, 1, 0);
                fakeRemotePowerFeedingSystem.InitTableAll();
                return fakeRemotePowerFeedingSystem;
            }

            else if (MyProductType == ProductType.MCURemoteSite)
            {
                //monitoring unit lvl 1
                Equipments.EnergySystem energySystem = Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                Equipments.RemotePowerFeedingSystem remotepowerfeedingsystem = Equipments.RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(compasGlobals, energySystem, 1, 0);

                Equipments.RemoteSite fakeRemoteSite = Equipments.RemoteSite.CreateOrGetFromDeviceInventory(compasGlobals, remotepowerfeedingsystem, 1, 0);
                // The remote monitoring flag is set before InitTableAll builds the tables.
                fakeRemoteSite.ProxyRS.RemoteMonitoringAvailable = true;
                fakeRemoteSite.InitTableAll();
                return fakeRemoteSite;
            }


            else if (MyProductType == ProductType.T2sInverterSystem)
            {
                Equipments.EnergySystem energySystem = Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                Equipments.InverterSystem ivsystem = Equipments.InverterSystem.CreateOrGetFromDeviceInventory(compasGlobals, energySystem, 1, 0);

                // The T2S node gets emulated LssT2S device info, not this product's references,
                // and is attached to the inverter system that is returned.
                Inventory.DeviceInfoCanOpenNode di = LssDevs.LssT2S.GetRandomDeviceInfo(0, 1, 3);
                di.Emulated = true;
                CanOpen.Nodes.NodeT2S fakeNodeT2S = new CanOpen.Nodes.NodeT2S(compasGlobals, null, di);

                ivsystem.NotifyNewIDevice(fakeNodeT2S);

                return ivsystem;
            }

            else if (MyProductType == ProductType.T2sInverter)
            {
                Equipments.EnergySystem energySystem = Equipments.EnergySystem.CreateOrGetFromDeviceInventory(compasGlobals, fakesite, 1, 0);
                Equipments.InverterSystem ivsystem = Equipments.InverterSystem.CreateOrGetFromDeviceInventory(compasGlobals, energySystem, 1, 0);

                Inventory.DeviceInfoCanOpenNode di = LssDevs.LssT2S.GetRandomDeviceInfo(0, 1, 3);
                di.Emulated = true;
                CanOpen.Nodes.NodeT2S fakeNodeT2S = new CanOpen.Nodes.NodeT2S(compasGlobals, null, di);

                Equipments.Inverter invL1 = Equipments.Inverter.CreateOrGetFromDeviceInventory(compasGlobals, ivsystem, 1, 0);

                // Slot 0 must hold a module before InitInverter receives it. The branch returns
                // the inverter, not the inverter system.
                fakeNodeT2S.T2SModule[0] = new CanOpen.Nodes.T2SInverterModule( fakeNodeT2S,1);
                invL1.CheckProxyInverterT2S();
                invL1.ProxyInverterT2s.InitInverter(fakeNodeT2S.T2SModule[0]);

                return invL1;
            }

            return null;
        }

        /// <summary>
        /// All three rectifier types share the text "Rectifier". ConverterCordex, T2sInverterSystem
        /// and T2sInverter fall through to "Missing information".
        /// </summary>
        public string ProductTypeToString(ProductType aProductType)
        {
            if (aProductType == ProductType.MCU) { return "Monitoring Control Unit"; }

            if (aProductType == ProductType.Rectifier) { return "Rectifier"; }
            if (aProductType == ProductType.RectifierNoCan) { return "Rectifier"; }
            if (aProductType == ProductType.RectifierCordex) { return "Rectifier"; }


            if (aProductType == ProductType.Sys) { return "System Extension"; }

            if (aProductType == ProductType.General) { return "General for all Comp@s"; }

            if (aProductType == ProductType.McuupConverterSystem) { return "Monitoring For Remote (About Up Converter System)"; }
            if (aProductType == ProductType.MCURemotePowerFeedingSystem) { return "Monitoring For Remote (About Remote Power Feeding System)"; }
            if (aProductType == ProductType.MCURemoteSite) { return "Monitoring For Remote (About Remote Site)"; }
            if (aProductType == ProductType.UccDcSystem) { return "ADIO use as controller for Cordex (UCC)"; }
            return "Missing information";
        }

        /// <summary>
        /// Writes the start tag and its attributes but never closes it. The caller must add any
        /// child content and call WriteEndElement. "product_type" can be "Missing information" and
        /// "etsi_level" can be empty.
        /// </summary>
        public void WriteXmlKeepOpenElement(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("mitra_manual");
            xmlWriter.WriteAttributeString("name", this.Name);
            xmlWriter.WriteAttributeString("hardware_12NC", this.HardwareReference);
            xmlWriter.WriteAttributeString("product_type", ProductTypeToString(this.MyProductType));
            xmlWriter.WriteAttributeString("descr", this.ShortDescription);
            xmlWriter.WriteAttributeString("descr_long", this.LongDescription);
            xmlWriter.WriteAttributeString("etsi_level", this.GetEtsiLevel());
            // The "s" format gives a sortable local time such as 2000-01-31T13:45:00, with no time
            // zone.
            xmlWriter.WriteAttributeString("datetime", DateTime.Now.ToString("s"));
        }

        /// <summary>
        /// Maps the product type to its place in the site hierarchy. All rectifier types share one
        /// path, and ConverterCordex falls through to an empty string.
        /// </summary>
        public string GetEtsiLevel()
        {
            if (MyProductType == ProductType.General) { return "/site/"; }
            if (MyProductType == ProductType.MCU) { return "/site/energy_system/dc_system"; }
            if (MyProductType == ProductType.UccDcSystem) { return "/site/energy_system/dc_system";}
            if (MyProductType == ProductType.Rectifier) { return "/site/energy_system/dc_system/rectifier"; }
            if (MyProductType == ProductType.RectifierNoCan) { return "/site/energy_system/dc_system/rectifier"; }
            if (MyProductType == ProductType.RectifierCordex) { return "/site/energy_system/dc_system/rectifier"; }

            if (MyProductType == ProductType.Sys) { return "/site/sensors_and_actuators"; }

            if (MyProductType == ProductType.McuupConverterSystem) { return "/site/energy_system/remote_power_feeding_system/up_converter_system"; }
            if (MyProductType == ProductType.MCURemotePowerFeedingSystem) { return "/site/energy_system/remote_power_feeding_system"; }
            if (MyProductType == ProductType.MCURemoteSite) { return "/site/energy_system/remote_power_feeding_system/remote_site"; }

            if (MyProductType == ProductType.T2sInverterSystem) { return "/site/energy_system/inverter_system"; }
            if (MyProductType == ProductType.T2sInverter) { return "/site/energy_system/inverter_system/inverter"; }
            return "";
        }
    }
}
