/*
 * Describes each equipment type as a static descriptor holding its tag, short name, display name,
 * SNMP naming, Modbus range and optional factory, and finds types by tag or short name. The
 * private constructor adds each descriptor to a shared list under a lock, so the static fields
 * fill the list in declaration order. Lookups return the first match in that order. Custom types
 * are made at run time from a tag or display name, get an id counted from 101 and join the same
 * list. GetTypedEquipmentOfType finds the descriptor for a tag and calls its factory, or builds a
 * generic equipment when there is none.
 */
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;
using System;
using System.Collections.Generic;

namespace ZalmeMex.EquipmentBase
{
    public class EquStdInfo
    {
        public readonly string SnmpBaseOidName;
        public readonly string Shortname;
        public readonly string TagName;
        public readonly IStrPtr DisplayName;
        public readonly uint SNMPRelOid;
        private readonly GetEquip _getEquipment;
        /// <summary>
        /// Both flags are set to true by the constructor; several static entries turn them off
        /// through an object initializer, which runs after the constructor.
        /// </summary>
        public bool MustSaveAndLoadConfig;
        public bool DisplayInDashboard;
        /// <summary>
        /// Both stay 0 unless WithModbus is called.
        /// </summary>
        public byte ModbusFirstId;
        public byte ModbusEquMax;
        /// <summary>
        /// Returns this so it can be chained after the constructor or after an object initializer,
        /// as InfoEnergySystem does.
        /// </summary>
        public EquStdInfo WithModbus(byte firstId, byte equMax)
        {
            ModbusFirstId = firstId;
            ModbusEquMax = equMax;
            return this;
        }

        /// <summary>
        /// Factory signature for a type's equipment; a null factory makes GetTypedEquipmentOfType
        /// fall back to EquipmentGeneric.
        /// </summary>
        private delegate Equipment GetEquip(CompasGlobals compasGlobals, Equipment parent, uint id, uint equUid);

        // THE LIST OF EQUIPMENTS STANDARD INFORMATIONS
        private static readonly List<EquStdInfo> ListOfEquStdInfo = new List<EquStdInfo>();

        /// <summary>
        /// Filled once on the first read of TagNames and not rebuilt, so descriptors added
        /// afterwards by GetCustomType do not appear in it.
        /// </summary>
        private static List<string> _tagNames;

        /// <summary>
        /// Last id handed to a custom tag; it is incremented before use, so the first custom tag
        /// gets 101 and the next 102.
        /// </summary>
        private static uint _lastCustomUid = 100;
        /// <summary>
        /// Maps tag names to type ids; within this class only GetCustomType adds to it, and
        /// GetUniqueEquTypeId reads it.
        /// </summary>
        public static readonly Dictionary<string, uint> EquTagUniqueIds = new Dictionary<string, uint>();

        /// <summary>
        /// Static initializers run in textual order, so ListOfEquStdInfo must stay declared above
        /// these fields or it would still be null when the constructor adds to it. InfoSite and
        /// InfoTrain share the tag "site", and InfoNodeEmulator and InfoEmulator share "emulator".
        /// Tag lookups and GetDictionnaryOfShortName therefore resolve those tags to the earlier
        /// entry.
        /// </summary>
        public static readonly EquStdInfo InfoSite = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Site,
            "site", "siteV1", 0, "s", Site.CreateOrGetFromDeviceInventory).WithModbus(100, 1);
        public static readonly EquStdInfo InfoTrain = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Train,
            "site", "trainV1", 1, "t", Site.CreateOrGetFromDeviceInventory).WithModbus(100, 1);
        public static readonly EquStdInfo InfoLoggerSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.LoggerSystem,
            "logger_system", "log", 2, "log", LoggerSystem.CreateOrGetFromDeviceInventory) { DisplayInDashboard = true };
        public static readonly EquStdInfo InfoEnergySystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.EnergySystem,
            "energy_system", "es", 20, "es", EnergySystem.CreateOrGetFromDeviceInventory) { DisplayInDashboard = false }.WithModbus(91, 1);
        public static readonly EquStdInfo InfoDCSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.DCSystem,
            "dc_system", "DcSys", 20, "dc", DcSystem.CreateOrGetFromDeviceInventory).WithModbus(1, 4);
        public static readonly EquStdInfo InfoDCSystemConverter = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.DcConverterSystem,
            "dc_system_conv", "DcConvSys", 23, "dcdc", DCSystemConverter.CreateOrGetFromDeviceInventory).WithModbus(21, 4);
        public static readonly EquStdInfo InfoSensorsAndActuators = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.SensorsAndActuators,
            "sensors_actuators", "sa", 21, "sa", SensorsAndActuators.CreateOrGetFromDeviceInventory).WithModbus(101, 10);
        public static readonly EquStdInfo InfoRemoteSite = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.RemoteSite,
            "remote_site", "RemS", 21, "rs", RemoteSite.CreateOrGetFromDeviceInventory);
        public static readonly EquStdInfo InfoBattery = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Battery,
            "battery", "Bat", 21, "bat", BatteryString.CreateOrGetFromDeviceInventory) { DisplayInDashboard = false };
        public static readonly EquStdInfo InfoLoad = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Load,
            "load", "Load", 22, "load", Load.CreateOrGetFromDeviceInventory) { DisplayInDashboard = false };
        public static readonly EquStdInfo InfoNodeEmulator = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Emulator,
            "emulator", "node", 999, "ne", EquipmentNodeEmulator.CreateOrGetFromDeviceInventory) { DisplayInDashboard = false };
        public static readonly EquStdInfo InfoConverter = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Converter,
            "converter", "Conv", 22, "co", Converter.CreateOrGetFromDeviceInventory) { MustSaveAndLoadConfig = false, DisplayInDashboard = false };
        public static readonly EquStdInfo InfoInverter = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Inverter,
            "inverter", "Inv", 20, "inv", Inverter.CreateOrGetFromDeviceInventory) { MustSaveAndLoadConfig = false, DisplayInDashboard = false };
        public static readonly EquStdInfo InfoRectifier = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Rectifier,
            "rectifier", "Rect", 20, "re", Rectifier.CreateOrGetFromDeviceInventory) { MustSaveAndLoadConfig = false, DisplayInDashboard = false };
        public static readonly EquStdInfo InfoConverterSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.ConverterSystem,
            "converter_system", "ConvSys", 24, "convs", ConverterSystem.CreateOrGetFromDeviceInventory).WithModbus(31, 4);
        public static readonly EquStdInfo InfoInverterSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.InverterSystem,
            "inverter_system", "InvSys", 25, "invs", InverterSystem.CreateOrGetFromDeviceInventory).WithModbus(11, 4);
        public static readonly EquStdInfo InfoRemoDcSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.RemoteDcSystem,
            "remote_dc_system", "RemDcSys", 27, "rdcs", RemoteDcSystem.CreateOrGetFromDeviceInventory);
        public static readonly EquStdInfo InfoRemotePowerFeedingSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.RemotePowerFeedingSystem,
            "remote_power_feeding_system", "Rpfs", 28, "rpfs", RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory);
        public static readonly EquStdInfo InfoEnergyMeter = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.EnergyMeter,
            "energy_meter", "EnergyMeter", 30, "em", EnergyMeterEqu.CreateOrGetFromDeviceInventory).WithModbus(51, 4);
        public static readonly EquStdInfo InfoUpConverterSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.UpConverterSystem,
            "up_converter_system", "UpConvSys", 20, "upconvs", UpConverterSystem.CreateOrGetFromDeviceInventory);
        /// <summary>
        /// Tag lookups stop at InfoNodeEmulator, which has the same tag, so this entry is reached
        /// by its short name "emul" and its null factory is not used by GetTypedEquipmentOfType.
        /// </summary>
        public static readonly EquStdInfo InfoEmulator = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Emulator,
            "emulator", "emulate", 0, "emul", null) { DisplayInDashboard = false };
        public static readonly EquStdInfo InfoAirConditioningSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.AirConditioningSystem,
            "air_conditioning_system", "AirCondSys", 26, "aircs", AirConditioningSystem.CreateOrGetFromDeviceInventory);
        public static readonly EquStdInfo InfoWindPowerSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.WindPowerSystem,
            "wind_power_system", "WindPowSys", 31, "wps", WindPowerSystem.CreateOrGetFromDeviceInventory);
        public static readonly EquStdInfo InfoSolarPowerSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.SolarPowerSystem,
            "solar_power_system", "SolarPowSys", 32, "sps", SolarPowerSystem.CreateOrGetFromDeviceInventory).WithModbus(41, 4);
        public static readonly EquStdInfo InfoFuelCellSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.FuelCellSystem,
            "fuel_cell_system", "FuellCellSys", 33, "fcs", FuelCellSystem.CreateOrGetFromDeviceInventory);
        public static readonly EquStdInfo InfoAcUpsSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.AcUpsSystem,
            "ac_ups_system", "AcUpsSys", 34, "upss", AcUpSystem.CreateOrGetFromDeviceInventory);
        public static readonly EquStdInfo InfoDieselBackupGeneratorSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.DieselBackupGeneratorSystem,
            "diesel_backup_generator_system", "DieselBackGenSys", 35, "dbgs", DieselBackupGeneratorSystem.CreateOrGetFromDeviceInventory);
        public static readonly EquStdInfo InfoAcDistributionPowerSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.AcDistributionPowerSystem,
            "ac_distribution_power_system", "AcDistriSys", 36, "acdis", AcDistributionPowerSystem.CreateOrGetFromDeviceInventory);
        public static readonly EquStdInfo InfoEvseSystem = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.EvseSystem,
            "evse_system", "EvseSys", 21, "evses", EvseSystem.CreateOrGetFromDeviceInventory) { DisplayInDashboard = true };
        public static readonly EquStdInfo InfoEvseGroup = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.EvseGroup,
            "evse_group", "EvseG", 21, "evseg", EvseGroup.CreateOrGetFromDeviceInventory) { DisplayInDashboard = true };
        public static readonly EquStdInfo InfoEvse = new EquStdInfo(ListOfEquStdInfo, CStrGeneric.Evse,
            "evse", "Evse", 37, "evse", EvseEqu.CreateOrGetFromDeviceInventory);

        /// <summary>
        /// Falls back to 1000 when TagName has no id, as with any tag GetCustomType has not
        /// registered.
        /// </summary>
        public uint GetUniqueEquTypeId()
        {
            return (EquTagUniqueIds.ContainsKey(TagName) ? EquTagUniqueIds[TagName] : 1000);
        }

        private static EquStdInfo GetCustomType(List<EquStdInfo> listOfEquStdInfo, IStrPtr displayName)
        {
            // Example: display name "Heat Pump" gives tag "heat_pump"; only spaces are replaced
            // and other characters stay.
            var tagName = displayName.Str.ToLower().Replace(" ", "_");


            // A tag already present keeps its first id and uses no counter value. A new descriptor
            // is still built and registered below on each call, but tag lookups keep returning the
            // earliest one.
            lock (EquTagUniqueIds)
            {
                if (!EquTagUniqueIds.ContainsKey(tagName))
                {
                    _lastCustomUid++;
                    EquTagUniqueIds.Add(tagName, _lastCustomUid);
                }
            }
            // Tag, SNMP base name and short name all equal the tag, the relative OID is 1000 and
            // there is no factory. GetTypedEquipmentOfType therefore builds EquipmentGeneric for
            // such a type, unless an earlier descriptor has the same tag.
            var newInfo = new EquStdInfo(
                                    listOfEquStdInfo, displayName,
                                    tagName, tagName, 1000, tagName, null);

            return newInfo;
        }

        /// <summary>
        /// Every descriptor, static or custom, passes through here and is added to the list it is
        /// given. Both flags default to true until an object initializer changes them.
        /// </summary>
        private EquStdInfo(List<EquStdInfo> listOfEquStdInfo, IStrPtr displayName,
                            string tagName, string snmpBaseOidName, uint snmpRelOid, string shortName, GetEquip getEquip)
        {
            MustSaveAndLoadConfig = true;
            DisplayInDashboard = true;
            DisplayName = displayName;
            TagName = tagName;
            SnmpBaseOidName = snmpBaseOidName;
            Shortname = shortName;
            SNMPRelOid = snmpRelOid;

            _getEquipment = getEquip;
            lock (listOfEquStdInfo) listOfEquStdInfo.Add(this);
        }

        public static List<string> TagNames
        {
            get
            {
                // Built on first access; the same list instance is returned afterwards, so a
                // caller that modifies it changes the cached copy.
                if (_tagNames == null)
                {
                    _tagNames = new List<string>();
                    lock (ListOfEquStdInfo)
                    foreach (EquStdInfo equInfo in ListOfEquStdInfo)
                    {
                        _tagNames.Add(equInfo.TagName);
                    }
                }
                return _tagNames;
            }
        }

        /// <summary>
        /// Scans in registration order and acts on the first descriptor whose tag equals tag
        /// exactly; returns null when none matches. The generic fallback receives 0 instead of
        /// equUid, and compasGlobals goes only to real factories.
        /// </summary>
        public static Equipment GetTypedEquipmentOfType(CompasGlobals compasGlobals,
                                                         string tag, Equipment parent, uint id, uint equUid)
        {
            lock (ListOfEquStdInfo)
            foreach (EquStdInfo equInfo in ListOfEquStdInfo)
            {
                if (equInfo.TagName == tag)
                {
                    if (equInfo._getEquipment == null)
                    {
                        return new EquipmentGeneric(parent, equInfo, id, 0);
                    }
                    return equInfo._getEquipment(compasGlobals, parent, id, equUid);
                }
            }
            return null;
        }

        /// <summary>
        /// First descriptor with exactly this tag in registration order, or null.
        /// </summary>
        public static EquStdInfo GetEquStdInfoOfType(string tag)
        {
            lock (ListOfEquStdInfo)
            foreach (EquStdInfo equInfo in ListOfEquStdInfo)
            {
                if (equInfo.TagName == tag)
                {
                    return equInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Short names are compared exactly, so "em" finds the energy meter and never the
        /// emulator's "emul".
        /// </summary>
        public static EquStdInfo GetEquStdInfoOfShortName(string shortName)
        {
            lock (ListOfEquStdInfo)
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
        /// Rebuilds a display name from an underscore tag and registers a custom type from it.
        /// Example: "heat_pump" gives "Heat Pump" and then the tag "heat_pump". "HVAC_unit" gives
        /// "HVAC Unit" and then the tag "hvac_unit", because GetCustomType lowercases.
        /// </summary>
        public static EquStdInfo GetNewEquCustomInfoWithTag(string tag)
        {
            var splitTag = tag.Split('_');
            var niceName = "";
            foreach (var s in splitTag)
            {
                if (niceName.Length > 0) niceName += " ";
                // An empty segment, as from "a__b", a leading or trailing underscore or an empty
                // tag, makes s[0] throw IndexOutOfRangeException.
                niceName += char.ToUpper(s[0]) + s.Substring(1);
            }
            return GetCustomType(ListOfEquStdInfo, InternalStr.New(niceName));
        }

        /// <summary>
        /// Builds a new list on each call, so callers may change it without touching the registry;
        /// it holds the seven types counted as under the energy system.
        /// </summary>
        public static List<EquStdInfo> GetListOfEquStdInfoUnderEnergySystem()
        {
            return new List<EquStdInfo>()
            {
                InfoDCSystem, InfoDCSystemConverter, InfoConverterSystem, InfoInverterSystem, 
                InfoSolarPowerSystem, InfoAirConditioningSystem, InfoEnergyMeter
            };

        }
        /// <summary>
        /// Short names in the same order: "dc", "dcdc", "convs", "invs", "sps", "aircs", "em".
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
        /// The first segment must be one of these short names followed by the equipment id: "dc1_"
        /// counts by "dc" and "dcdc1_" by "dcdc", but "emul1_", an emulator, does not count by
        /// "em".
        /// </summary>
        public static bool ShortPathIsUnderEnergySystem(string shortPath)
        {
            var shortNames = GetListOfShortNamesUnderEnergySystem();
            foreach (var shortname in shortNames)
            {
                // The length check keeps the digit test in range when shortPath equals a short
                // name, such as "dc", which yields false. Example: "dcdc1_" fails "dc" because its
                // third character 'd' is not a digit, then matches "dcdc".
                if (shortPath.StartsWith(shortname) && shortPath.Length > shortname.Length && char.IsDigit(shortPath[shortname.Length])) return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the first short name for each tag in registration order, so "site" maps to "s" and
        /// "emulator" to "ne". The result is a new dictionary on each call.
        /// </summary>
        public static IDictionary<string, string> GetDictionnaryOfShortName()
        {
            var dicoOfShortNames = new Dictionary<string, string>();
            lock (ListOfEquStdInfo)
            foreach (var equStdInfo in ListOfEquStdInfo)
            {
                if (!dicoOfShortNames.ContainsKey(equStdInfo.TagName)) dicoOfShortNames.Add(equStdInfo.TagName, equStdInfo.Shortname);
            }
            return dicoOfShortNames;
        }
    }
}
