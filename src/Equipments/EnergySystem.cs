using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.ModbusDevice;
using ZalmeMex.Monitoring;
using ZalmeMex.Registration;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// The energy system below a site ("/site/1/energy_system/1"): it holds the DC systems, the
    /// converter and inverter systems and the remote power feeding system of the site.
    /// </summary>
    public partial class EnergySystem : Equipment
    {
        public Dictionary<uint, DcSystem> DicoDCSystems;

        /// <summary>
        /// DicoDCSystems under the name the CSV export and the controller helper read it by.
        /// </summary>
        public Dictionary<uint, DcSystem> DicoDcSystems
        {
            get { return DicoDCSystems; }
        }
        public Dictionary<uint, DCSystemConverter> DicoConverterSystems;
        public Dictionary<uint, InverterSystem> DicoInverterSystems;
        public RemotePowerFeedingSystem MyRemotePowerFeedingSystem;

        public EnergySystem(Equipment parent, uint anID, uint equUid)
            : base(parent, EquStdInfo.InfoEnergySystem, anID, equUid)
        {
            DicoDCSystems = new Dictionary<uint, DcSystem>();
            DicoConverterSystems = new Dictionary<uint, DCSystemConverter>();
            DicoInverterSystems = new Dictionary<uint, InverterSystem>();
            DicoOfSensorsAndActuators = new Dictionary<uint, SensorsAndActuators>();
            new ZalmeMex.EquipmentProxy.ProxyEquipment(this);
            // The RS485 configuration ("PM9C(3);IEM3150(4)": type and address of each meter on the bus) that the inventory applies.
            new ElementConfig(this, 150, CStrGeneric.Rs485Configuration, CStrGeneric.Rs485Configuration, CStrGeneric.Rs485ModbusDevice, SomeEnum.Unit.None, () => CompasMonitoringGlobals.Devices.Rs485ExtensionsConfig,
                value => CompasMonitoringGlobals.Devices.UpdateRs485Configuration(value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument,
                "The list of connected RS485 node. The device need to be supported.", "", LicInfo.Metering);
        }

        public static EnergySystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            EnergySystem es = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoEnergySystem, anID, equUid) as EnergySystem;
            if (es == null)
                es = new EnergySystem(parent, anID, equUid);
            return es;
        }

        /// <summary>
        /// An RS485 Modbus meter that no equipment took (DeviceInventory.ManageUnlinkNodes hands it
        /// here): its elements are made and linked into this energy system. No file gives their ids
        /// here: each meter takes a block of 100 from 1000 by its RS485 address, above the energy
        /// meters' 101 to 203.
        /// </summary>
        public override bool NotifyNewIDevice(IDevice devNew)
        {
            Rs485ModbusDevice meter = devNew as Rs485ModbusDevice;
            if (meter == null)
                return false;
            meter.CreateTables(1000u + 100u * meter.Rs485Address);
            meter.LinkWithEquipment(this);
            return true;
        }

        /// <summary>
        /// A meter the inventory removes (taken out of the RS485 configuration): its elements leave this energy system.
        /// </summary>
        public override bool NotifyRemovalOfIDevice(IDevice devOld)
        {
            Rs485ModbusDevice meter = devOld as Rs485ModbusDevice;
            if (meter == null)
                return false;
            meter.UnLinkWithEquipment(this);
            return true;
        }

        public override void ExecuteOnSubEquipmentListChanged()
        {
            UpdateDicoOfType(ref DicoDCSystems);
            UpdateDicoOfType(ref DicoConverterSystems);
            UpdateDicoOfType(ref DicoInverterSystems);
            UpdateDicoOfType(ref DicoOfSensorsAndActuators);
        }
    }
}
