/*
 * Registers one descriptor per equipment type in a static list and lets callers find a descriptor,
 * or build an equipment, by its tag or short name. Each static Info field is created in
 * declaration order after ListOfEquStdInfo, and its constructor appends it to that list. So the
 * list keeps the order of the fields below, and every lookup returns the first match in that
 * order. A descriptor holds display, tag and SNMP names, a relative SNMP OID, a factory delegate,
 * and flags for config persistence, dashboard display and Modbus ids. A fixed subset of types is
 * treated as held by the energy system, both as descriptors and as short-name prefixes.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.Equipments
{
    public class EquStdInfo
    {
        /// <summary>
        /// This initializer value, and the one on Shortname, are always replaced, because the only
        /// constructor assigns SNMPName and Shortname from its arguments.
        /// </summary>
        public readonly string SNMPName ="undefined";
        public readonly string Shortname = "none";
        public readonly string TagName;
        public readonly string DisplayName;
        public readonly UInt32 SNMPRelOid;
        /// <summary>
        /// Builds or fetches the equipment for this type. It is null for InfoEmulator, and it is
        /// not readonly, so it can be replaced after registration.
        /// </summary>
        public GetEquip GetEquipment;
        /// <summary>
        /// Only inverters and rectifiers below set this to false.
        /// </summary>
        public bool MustSaveAndLoadConfig = true;
        /// <summary>
        /// Whether the dashboard shows the equipments of this type (as in the newer EquStdInfo: all but the
        /// energy system, batteries, loads, emulators, converters, inverters and rectifiers).
        /// </summary>
        public bool DisplayInDashboard = true;
        /// <summary>
        /// The first Modbus id of this type's equipments and how many get one (0: none), as in the newer
        /// EquStdInfo.
        /// </summary>
        public byte ModbusFirstId;
        /// <summary>
        /// Types that never call WithModbus keep ModbusEquMax at 0. For example, InfoDCSystem
        /// stores first id 1 and a count of 4.
        /// </summary>
        public byte ModbusEquMax;

        /// <summary>
        /// Sets the Modbus id range and returns this, so it can be chained after an initializer.
        /// </summary>
        public EquStdInfo WithModbus(byte firstId, byte equMax)
        {
            ModbusFirstId = firstId;
            ModbusEquMax = equMax;
            return this;
        }
        
        /// <summary>
        /// Matches each type's CreateOrGetFromDeviceInventory method. GetTypedEquipmentOfType
        /// passes its arguments through unchanged.
        /// </summary>
        public delegate Equipment GetEquip(Monitoring.CompasGlobals compasGlobals, Equipment parent, uint id, uint equUid);
        /// <summary>
        /// This must stay declared above the Info fields. Static initializers run in text order,
        /// and the constructor's Add on a list not yet created would throw a
        /// NullReferenceException.
        /// </summary>
        public static List<EquStdInfo> ListOfEquStdInfo = new List<EquStdInfo>();

        private static List<string> _tagNames=null;

        /// <summary>
        /// Built lazily on the first read from the tags in list order, then cached, so descriptors
        /// added after that read never appear. The tag "emulator" occurs twice, for
        /// InfoNodeEmulator and InfoEmulator.
        /// </summary>
        public static List<string> TagNames 
        {
            get
            {
                if (_tagNames == null)
                {
                    _tagNames = new List<string>();
                    foreach (EquStdInfo esi in ListOfEquStdInfo)
                        _tagNames.Add(esi.TagName);
                }
                return _tagNames;
            }
        }


        /// <summary>
        /// Linear scan by exact, case-sensitive tag. It returns null, without calling any factory,
        /// when nothing matches. For "emulator" the first match, InfoNodeEmulator, wins, so
        /// InfoEmulator's null factory is not reached through this method.
        /// </summary>
        public static Equipment GetTypedEquipmentOfType(Monitoring.CompasGlobals compasGlobals, string tag, Equipment parent, uint id, uint equUid)
        {
            foreach (EquStdInfo esi in ListOfEquStdInfo)
                if (esi.TagName == tag)
                    return esi.GetEquipment(compasGlobals, parent, id, equUid);
            return null;
        }

        /// <summary>
        /// Same first-match scan as GetTypedEquipmentOfType, but returns the descriptor itself, or
        /// null.
        /// </summary>
        public static EquStdInfo GetEquStdInfoOfType(string tag)
        {
            foreach (EquStdInfo esi in ListOfEquStdInfo)
                if (esi.TagName == tag)
                    return esi;
            return null;
        }


        /// <summary>
        /// Adding itself to the given list is the last step, so each descriptor is registered as
        /// soon as it is constructed.
        /// </summary>
        public EquStdInfo(List<EquStdInfo> listOfEquStdInfo,
            string displayName,
            string tagName,
            string snmpName,
            uint snmpRelOid, string shortName, GetEquip getEquip)
        {
            DisplayName = displayName;
            TagName = tagName;
            SNMPName = snmpName;
            Shortname = shortName;
            SNMPRelOid = snmpRelOid;
            GetEquipment = getEquip;

            listOfEquStdInfo.Add(this);
        }

        /// <summary>
        /// Site takes Modbus id 100 for one equipment, and sensors and actuators start at 101 with
        /// ten. The other ranges below start at 1, 11, 21, 41, 51 and 91, with four equipments each
        /// except the energy system's one.
        /// </summary>
        public static EquStdInfo InfoSite =
            new EquStdInfo(ListOfEquStdInfo, "Site", "site", "s", 0, "s", Site.CreateOrGetFromDeviceInventory).WithModbus(100, 1);
        /// <summary>
        /// The object initializer runs before WithModbus, which returns the same instance, so the
        /// field gets both settings.
        /// </summary>
        public static EquStdInfo InfoEnergySystem =
            new EquStdInfo(ListOfEquStdInfo, "Energy System", "energy_system", "es", 20, "es", EnergySystem.CreateOrGetFromDeviceInventory) { DisplayInDashboard = false }.WithModbus(91, 1);
        public static EquStdInfo InfoDCSystem =
            new EquStdInfo(ListOfEquStdInfo, "DC System", "dc_system", "dc", 20, "dc", DcSystem.CreateOrGetFromDeviceInventory).WithModbus(1, 4);
        public static EquStdInfo InfoDCSystemConverter =
            new EquStdInfo(ListOfEquStdInfo, "DC System Converter", "dc_system_conv", "dcdc", 23, "dcdc", DCSystemConverter.CreateOrGetFromDeviceInventory).WithModbus(21, 4);
        public static EquStdInfo InfoSensorsAndActuators =
            new EquStdInfo(ListOfEquStdInfo, "Sensors And Actuators", "sensors_actuators", "sa", 21, "sa", SensorsAndActuators.CreateOrGetFromDeviceInventory).WithModbus(101, 10);
        public static EquStdInfo InfoRemoteSite =
            new EquStdInfo(ListOfEquStdInfo, "Remote Site", "remote_site", "rs", 21, "rs", RemoteSite.CreateOrGetFromDeviceInventory);
        public static EquStdInfo InfoBattery =
            new EquStdInfo(ListOfEquStdInfo, "Battery", "battery", "bat", 21, "bat", BatteryString.CreateOrGetFromDeviceInventory) { DisplayInDashboard = false };
        /// <summary>
        /// Shares the tag "emulator" with InfoEmulator but has the short name "ne". Because it is
        /// registered earlier, tag lookups find this one.
        /// </summary>
        public static EquStdInfo InfoNodeEmulator =
            new EquStdInfo(ListOfEquStdInfo, "Emulator", "emulator", "ne", 999, "ne", EquipmentNodeEmulator.CreateOrGetFromDeviceInventory) { DisplayInDashboard = false };
       public static EquStdInfo InfoConverter =
            new EquStdInfo(ListOfEquStdInfo, "Converter", "converter", "co", 22, "co", Converter.CreateOrGetFromDeviceInventory) { DisplayInDashboard = false };
        public static EquStdInfo InfoInverter =
            new EquStdInfo(ListOfEquStdInfo, "Inverter", "inverter", "inv", 20, "inv", Inverter.CreateOrGetFromDeviceInventory) { MustSaveAndLoadConfig = false, DisplayInDashboard = false };
        public static EquStdInfo InfoRectifier =
            new EquStdInfo(ListOfEquStdInfo, "Rectifier", "rectifier", "re", 20, "re", Rectifier.CreateOrGetFromDeviceInventory) { MustSaveAndLoadConfig = false, DisplayInDashboard = false };
        public static EquStdInfo InfoInverterSystem =
            new EquStdInfo(ListOfEquStdInfo, "Inverter System", "inverter_system", "invs", 25, "invs", InverterSystem.CreateOrGetFromDeviceInventory).WithModbus(11, 4);

        public static EquStdInfo InfoRemotePowerFeedingSystem =
            new EquStdInfo(ListOfEquStdInfo, "Remote Power Feeding System", "remote_power_feeding_system", "rem_feed_syst", 28, "rpfs", RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory);

        public static EquStdInfo InfoUpConverterSystem =
            new EquStdInfo(ListOfEquStdInfo, "Up Converter System", "up_converter_system", "upconvs", 20, "upconvs", UpConverterSystem.CreateOrGetFromDeviceInventory);

        public static EquStdInfo InfoLoggerSystem =
            new EquStdInfo(ListOfEquStdInfo, "Logger System", "logger_system", "log", 2, "log", LoggerSystem.CreateOrGetFromDeviceInventory);
        public static EquStdInfo InfoLoad =
            new EquStdInfo(ListOfEquStdInfo, "Load", "load", "Load", 22, "load", Load.CreateOrGetFromDeviceInventory) { DisplayInDashboard = false };
        public static EquStdInfo InfoRemoDcSystem =
            new EquStdInfo(ListOfEquStdInfo, "Remote DC System", "remote_dc_system", "RemDcSys", 27, "rdcs", RemoteDcSystem.CreateOrGetFromDeviceInventory);
        public static EquStdInfo InfoWindPowerSystem =
            new EquStdInfo(ListOfEquStdInfo, "Wind Power System", "wind_power_system", "WindPowSys", 31, "wps", WindPowerSystem.CreateOrGetFromDeviceInventory);
        public static EquStdInfo InfoSolarPowerSystem =
            new EquStdInfo(ListOfEquStdInfo, "Solar Power System", "solar_power_system", "SolarPowSys", 32, "sps", SolarPowerSystem.CreateOrGetFromDeviceInventory).WithModbus(41, 4);
        public static EquStdInfo InfoFuelCellSystem =
            new EquStdInfo(ListOfEquStdInfo, "Fuel Cell System", "fuel_cell_system", "FuellCellSys", 33, "fcs", FuelCellSystem.CreateOrGetFromDeviceInventory);
        public static EquStdInfo InfoEvseSystem =
            new EquStdInfo(ListOfEquStdInfo, "EVSE System", "evse_system", "EvseSys", 21, "evses", EvseSystem.CreateOrGetFromDeviceInventory);
        public static EquStdInfo InfoEvseGroup =
            new EquStdInfo(ListOfEquStdInfo, "EVSE Group", "evse_group", "EvseG", 21, "evseg", EvseGroup.CreateOrGetFromDeviceInventory);
        public static EquStdInfo InfoEvse =
            new EquStdInfo(ListOfEquStdInfo, "EVSE", "evse", "Evse", 37, "evse", EvseEqu.CreateOrGetFromDeviceInventory);
        public static EquStdInfo InfoEnergyMeter =
            new EquStdInfo(ListOfEquStdInfo, "Energy Meter", "energy_meter", "EnergyMeter", 30, "em", EnergyMeterEqu.CreateOrGetFromDeviceInventory).WithModbus(51, 4);

        /// <summary>
        /// Has no factory, so calling GetEquipment on it directly throws a NullReferenceException.
        /// It can still be found by the short name "emul".
        /// </summary>
        public static EquStdInfo InfoEmulator =
            new EquStdInfo(ListOfEquStdInfo, "Emulator", "emulator", "emulate", 0, "emul", null) { DisplayInDashboard = false };

        /// <summary>
        /// The equipments an energy system holds (EnergySystem: DC systems, DC converter systems, inverter systems).
        /// </summary>
        public static List<EquStdInfo> GetListOfEquStdInfoUnderEnergySystem()
        {
            // Builds a new list on every call, so callers can change it without touching
            // ListOfEquStdInfo.
            return new List<EquStdInfo>() { InfoDCSystem, InfoDCSystemConverter, InfoInverterSystem };
        }

        /// <summary>
        /// Yields "dc", "dcdc" and "invs" in that order, with the list's capacity preset to their
        /// count.
        /// </summary>
        public static List<string> GetListOfShortNamesUnderEnergySystem()
        {
            var listOfEquStdInfoUnderEnergySystem = GetListOfEquStdInfoUnderEnergySystem();
            var listOfShortNamesUnderEnergySystem = new List<string>(listOfEquStdInfoUnderEnergySystem.Count);

            foreach (var equStdInfo in listOfEquStdInfoUnderEnergySystem)
            {
                listOfShortNamesUnderEnergySystem.Add(equStdInfo.Shortname);
            }
            return listOfShortNamesUnderEnergySystem;
        }

        /// <summary>
        /// Exact match on Shortname, first in registration order, or null. Unlike tags, the short
        /// names of the fields above are all distinct.
        /// </summary>
        public static EquStdInfo GetEquStdInfoOfShortName(string shortName)
        {
            foreach (EquStdInfo equInfo in ListOfEquStdInfo)
            {
                if (equInfo.Shortname == shortName)
                {
                    return equInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// A short path (PLC expressions: "dc1", "invs1") that starts with the short name of an equipment the
        /// energy system holds.
        /// </summary>
        public static bool ShortPathIsUnderEnergySystem(string shortPath)
        {
            // Prefix match in list order. "dcdc2" already matches "dc" and returns true, while
            // "inv1" matches none of "dc", "dcdc" and "invs" and returns false. A null shortPath
            // throws a NullReferenceException.
            foreach (EquStdInfo esi in GetListOfEquStdInfoUnderEnergySystem())
            {
                if (shortPath.StartsWith(esi.Shortname)) return true;
            }
            return false;
        }
    }
}
