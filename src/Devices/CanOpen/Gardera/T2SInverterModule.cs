/*
 * Models one inverter module behind a T2S CANopen node and exposes its live readings,
 * descriptions, alarms and commands to an Equipment. The constructor builds one object-dictionary
 * entry per live value under index 0x2100 + id and adds each to this collection, and it also
 * creates the per-module configuration keys. The AddTo*Table methods then wrap those entries in
 * ElementData, ElementDescription, ElementAlarm and control elements bound to the given Equipment.
 * Alarm state is not read from the module's own entries but from the node's shared per-module
 * array of active alarm ids, and commands go out by writing into row id - 1 of the node's shared
 * action table. An id from 1 to 32 is needed before any table method is called, since all of them
 * go through the node and the entries set up in the constructor.
 */
using System.Collections.Generic;
using System.Globalization;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanOpen.OdEntries;
using static ZalmeMex.Entry.EntryDelegates;
using ZalmeMex.Features.Strings;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using ZalmeMex.Features.License;
using ZalmeMex.CStr;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Devices.CanOpen.Gardera
{
    /// <summary>
    /// One inverter module of a NodeT2S: as an OdEntCollection it holds the module's
    /// object-dictionary entries, and its methods publish those entries and the module's alarms and
    /// commands to an Equipment.
    /// </summary>
    public class T2SInverterModule : OdEntCollection
    {
        /// <summary>
        /// Per-module configuration keys created by the constructor; each key's name carries the
        /// module id, so several modules on the same node get distinct keys.
        /// </summary>
        public struct ConfigurExtT2SInverter
        {
            public EntUintCfK Address;
            public EntUintCfK PhaseNumber;
            public EntUintCfK AcGroup;
            public EntUintCfK DCGroup;
        }
        /// <summary>
        /// Always a fresh struct from the constructor, but its fields stay null when the id is
        /// outside 1..32, because the constructor returns before creating them.
        /// </summary>
        public ConfigurExtT2SInverter Config;
        /// <summary>
        /// Owning node; it supplies the entry context, the shared alarm-id array and the shared
        /// action table that the commands write to. It is set only when the id is in range.
        /// </summary>
        readonly NodeT2S _nodeT2S;
        /// <summary>
        /// Object-dictionary index shared by all of this module's entries, 0x2100 + id (id 3 gives
        /// 0x2103); it stays 0 when the id is out of range.
        /// </summary>
        readonly ushort _index;
        /// <summary>
        /// The module id as passed to the constructor, kept even when it is out of range; minus
        /// one, it is the module's row in the node's per-module arrays (address 1 is row 0).
        /// </summary>
        readonly uint _inverterAddress;

        /// <summary>
        /// Live entries, each read from a sub-index of _index; the constructor assigns a subset of
        /// the fields below, and only the assigned ones are added to the collection and to the
        /// tables.
        /// </summary>
        public OdEntUInt OdLiveModule01EStatusACOut;
        public OdEntUInt OdLiveModule01EStatusACIn;
        public OdEntUInt OdLiveModule01EStatusDCIn;
        public OdEntUInt OdLiveModule01BAddress;
        public OdEntUInt OdLiveModule01BLoadPosition;
        public OdEntUInt OdLiveModule01BLoadRatioW;
        public OdEntUInt OdLiveModule01BLoadRatioVa;
        public OdEntUInt OdLiveModule01ISerialNumber;
        public OdEntFloat OdLiveModule01WVout;
        public OdEntFloat OdLiveModule01WIout;
        public OdEntUInt OdLiveModule01WPoutW;
        public OdEntUInt OdLiveModule01WPoutVa;

        public OdEntFloat OdLiveModule01WVinAC;
        public OdEntFloat OdLiveModule01WIinAC;
        public OdEntUInt OdLiveModule01WPinAcw;
        public OdEntUInt OdLiveModule01WPinAcva;
        public OdEntFloat OdLiveModule01WacInFreq;

        public OdEntFloat OdLiveModule01WVinDC;
        public OdEntFloat OdLiveModule01WIinDC;
        public OdEntUInt OdLiveModule01WPinDC;

        public OdEntUInt OdLiveModule01WTemperature;
        public OdEntUInt OdLiveModule01WSoftVersion;
        public OdEntUInt OdLiveModule01LBusErrorCnt;
        public OdEntUInt OdLiveModule01BPhaseNumber;
        public OdEntUInt OdLiveModule01BStatusMod;
        public OdEntUInt OdLiveModule01BStatusAc;

        public OdEntUInt OdLiveModule01BStatusDC;
        public OdEntUInt OdLiveModule01BGroupAc;
        public OdEntUInt OdLiveModule01BGroupDC;
        public OdEntUInt OdLiveModule01BRestrained;

        public OdEntFloat OdLiveModule01WVinNominalFreqAC;
        public OdEntUInt OdLiveModule01WPoutNominalW;
        public OdEntUInt OdLiveModule01WPoutNominalVa;
        public OdEntFloat OdLiveModule01WVinNominalAC;
        public OdEntFloat OdLiveModule01WVinNominalDC;

        public OdEntUInt OdLiveModule01BNoEpc;
        public OdEntUInt OdLiveModule01BDummy1;

        /// <summary>
        /// Catch-all alarm created by AddToAlarmTable; it is null until that method runs.
        /// </summary>
        public Elements.ElementAlarm SpecificAlarm;

        public List<int> T2SInverterActiveSpecificAlarms;
        /// <summary>
        /// Alarm indexes that already have their own dedicated alarm. AddT2SAlarm and AddT2SAlarms
        /// fill it without duplicates, and the SpecificAlarm predicate reads it to find ids not
        /// covered by any of them.
        /// </summary>
        readonly List<uint> _managedAlarmIds;

        /// <summary>
        /// Builds the module's configuration keys and live entries for a module id; ids outside
        /// 1..32 produce an object with only Config, _managedAlarmIds and _inverterAddress set.
        /// </summary>
        public T2SInverterModule(NodeT2S nodeT2S, ushort id)
        {
            Config = new ConfigurExtT2SInverter();
            _managedAlarmIds = new List<uint>();

            // Stored before the range check, so the description table and the action-table row
            // still see the raw id.
            _inverterAddress = id;
            // Out-of-range ids stop here: no index, no node and no entries are set, and nothing is
            // added to the collection.
            if (id < 1 || id > 32) return;
            // Sub-indices below are all read under this one index, so modules 1..32 occupy indexes
            // 0x2101 to 0x2120.
            _index = (ushort)(0x2100 + id);
            _nodeT2S = nodeT2S;

            // The key name is built with the invariant culture so it does not depend on the
            // machine locale; id 3 gives "ModuleAddress3", and the PhaseNumber, AcGroup and
            // DCGroup keys follow the same pattern.
            Config.Address = new EntUintCfK(_nodeT2S, "ModuleAddress" + id.ToString(CultureInfo.InvariantCulture),
                                           0, 0, 32);
            Config.PhaseNumber = new EntUintCfK(_nodeT2S, "ModulePhaseNumber" + id.ToString(CultureInfo.InvariantCulture),
                                           0, 0, 8);
            Config.AcGroup = new EntUintCfK(_nodeT2S, "ModuleACGroup" + id.ToString(CultureInfo.InvariantCulture),
                                           0, 0, 4);
            Config.DCGroup = new EntUintCfK(_nodeT2S, "ModuleDCGroup" + id.ToString(CultureInfo.InvariantCulture),
                                           0, 0, 8);

            // Prefix for every entry name of this module, for example "Mod3StatusAcOut" for id 3.
            string inverterIndex = "Mod" + id;

            // The three status entries are one unit of size at sub-indices 0x01 to 0x03 and carry
            // the smallest timeout value used in this constructor, 15000, against 20000 for most
            // measurements and 30000 for slowly changing values.
            OdLiveModule01EStatusACOut = new OdEntUInt(_nodeT2S, inverterIndex + "StatusAcOut", _index,
                                                        idx: 0x01, size: 0x01, timeout: 15000);
            Add(OdLiveModule01EStatusACOut);
            OdLiveModule01EStatusACIn = new OdEntUInt(_nodeT2S, inverterIndex + "StatusAcIn", _index,
                                                      idx: 0x02, size: 0x01, timeout: 15000);
            Add(OdLiveModule01EStatusACIn);
            OdLiveModule01EStatusDCIn = new OdEntUInt(_nodeT2S, inverterIndex + "StatusDcIn", _index,
                                                      idx: 0x03, size: 0x01, timeout: 15000);
            Add(OdLiveModule01EStatusDCIn);
            // Each entry is created and then added at once; an entry that is never passed to Add
            // is not part of this collection.
            OdLiveModule01BAddress = new OdEntUInt(_nodeT2S, inverterIndex + "Address", _index,
                                                      idx: 0x04, size: 0x01, timeout: 20000);
            Add(OdLiveModule01BAddress);
            OdLiveModule01BLoadPosition = new OdEntUInt(_nodeT2S, inverterIndex + "LoadPos", _index,
                                                      idx: 0x05, size: 0x01, timeout: 20000);
            Add(OdLiveModule01BLoadPosition);
            OdLiveModule01BLoadRatioW = new OdEntUInt(_nodeT2S, inverterIndex + "LoadRatioW", _index,
                                                      idx: 0x06, size: 0x01, timeout: 20000);
            Add(OdLiveModule01BLoadRatioW);
            OdLiveModule01BLoadRatioVa = new OdEntUInt(_nodeT2S, inverterIndex + "LoadRatioVa", _index,
                                                      idx: 0x07, size: 0x01, timeout: 20000);
            Add(OdLiveModule01BLoadRatioVa);
            // The serial number is the only entry created with size 0x04; it gets the long 30000
            // timeout like the other identity values.
            OdLiveModule01ISerialNumber = new OdEntUInt(_nodeT2S, inverterIndex + "SN", _index,
                                                      idx: 0x08, size: 0x04, timeout: 30000);
            Add(OdLiveModule01ISerialNumber);
            // Voltage, current and frequency entries are OdEntFloat of size 0x02 and pass
            // SomeDelegates.FloatDivideBy10FromUint16 as the conversion from the raw value,
            // whereas the power entries stay OdEntUInt with no delegate.
            OdLiveModule01WVout = new OdEntFloat(_nodeT2S, inverterIndex + "Vout", _index,
                                                      idx: 0x09, size: 0x02, timeout: 20000, floatDelegate: SomeDelegates.FloatDivideBy10FromUint16);
            Add(OdLiveModule01WVout);
            OdLiveModule01WIout = new OdEntFloat(_nodeT2S, inverterIndex + "Iout", _index,
                                                      idx: 0x0A, size: 0x02, timeout: 20000, floatDelegate: SomeDelegates.FloatDivideBy10FromUint16);
            Add(OdLiveModule01WIout);
            OdLiveModule01WPoutW = new OdEntUInt(_nodeT2S, inverterIndex + "PoutW", _index,
                                                      idx: 0x0B, size: 0x02, timeout: 20000);
            Add(OdLiveModule01WPoutW);
            OdLiveModule01WPoutVa = new OdEntUInt(_nodeT2S, inverterIndex + "PoutVA", _index,
                                                      idx: 0x0C, size: 0x02, timeout: 20000);
            Add(OdLiveModule01WPoutVa);

            OdLiveModule01WVinAC = new OdEntFloat(_nodeT2S, inverterIndex + "VInAc", _index,
                                                      idx: 0x0D, size: 0x02, timeout: 20000, floatDelegate: SomeDelegates.FloatDivideBy10FromUint16);
            Add(OdLiveModule01WVinAC);
            OdLiveModule01WIinAC = new OdEntFloat(_nodeT2S, inverterIndex + "IInAc", _index,
                                                      idx: 0x0E, size: 0x02, timeout: 20000, floatDelegate: SomeDelegates.FloatDivideBy10FromUint16);
            Add(OdLiveModule01WIinAC);
            OdLiveModule01WPinAcw = new OdEntUInt(_nodeT2S, inverterIndex + "PInAcW", _index,
                                                      idx: 0x0F, size: 0x02, timeout: 20000);
            Add(OdLiveModule01WPinAcw);
            OdLiveModule01WPinAcva = new OdEntUInt(_nodeT2S, inverterIndex + "PInAcVA", _index,
                                                      idx: 0x10, size: 0x02, timeout: 20000);
            Add(OdLiveModule01WPinAcva);
            OdLiveModule01WacInFreq = new OdEntFloat(_nodeT2S, inverterIndex + "InFreq", _index,
                                                      idx: 0x11, size: 0x02, timeout: 20000, floatDelegate: SomeDelegates.FloatDivideBy10FromUint16);
            Add(OdLiveModule01WacInFreq);

            // The DC input block continues the sub-index run at 0x12 to 0x14, right after the AC
            // input frequency at 0x11.
            OdLiveModule01WVinDC = new OdEntFloat(_nodeT2S, inverterIndex + "VInDc", _index,
                                                      idx: 0x12, size: 0x02, timeout: 20000, floatDelegate: SomeDelegates.FloatDivideBy10FromUint16);
            Add(OdLiveModule01WVinDC);
            OdLiveModule01WIinDC = new OdEntFloat(_nodeT2S, inverterIndex + "IInDc", _index,
                                                      idx: 0x13, size: 0x02, timeout: 20000, floatDelegate: SomeDelegates.FloatDivideBy10FromUint16);
            Add(OdLiveModule01WIinDC);
            OdLiveModule01WPinDC = new OdEntUInt(_nodeT2S, inverterIndex + "WInDc", _index,
                                                      idx: 0x14, size: 0x02, timeout: 20000);
            Add(OdLiveModule01WPinDC);

            // Temperature is stored as an unsigned raw value; AddToDataTable subtracts 273 to
            // display it in degrees Celsius.
            OdLiveModule01WTemperature = new OdEntUInt(_nodeT2S, inverterIndex + "Temp", _index,
                                                      idx: 0x15, size: 0x02, timeout: 30000);
            Add(OdLiveModule01WTemperature);
            OdLiveModule01WSoftVersion = new OdEntUInt(_nodeT2S, inverterIndex + "SoftVersion", _index,
                                                      idx: 0x16, size: 0x02, timeout: 30000);
            Add(OdLiveModule01WSoftVersion);

            // Sub-index 0x17 is skipped here, and the status and group entries sit at 0x18, 0x19,
            // 0x1D and 0x1E.
            OdLiveModule01BPhaseNumber = new OdEntUInt(_nodeT2S, inverterIndex + "PhaseNum", _index,
                                                      idx: 0x18, size: 0x01, timeout: 30000);
            Add(OdLiveModule01BPhaseNumber);

            OdLiveModule01BStatusMod = new OdEntUInt(_nodeT2S, inverterIndex + "StatusMod", _index,
                                                      idx: 0x19, size: 0x01, timeout: 30000);
            Add(OdLiveModule01BStatusMod);

            // The AC and DC group entries are also paired with the group-setting controls in
            // AddToControlTable and feed the description table.
            OdLiveModule01BGroupAc = new OdEntUInt(_nodeT2S, inverterIndex + "GroupAc", _index,
                                                      idx: 0x1D, size: 0x01, timeout: 30000);
            Add(OdLiveModule01BGroupAc);
            OdLiveModule01BGroupDC = new OdEntUInt(_nodeT2S, inverterIndex + "GroupDc", _index,
                                                      idx: 0x1E, size: 0x01, timeout: 30000);
            Add(OdLiveModule01BGroupDC);
        }

        /// <summary>
        /// Add all the t2s inverter module data entries to the equipment data table.
        /// Also adds the list of active manufacturer specific alarm ids
        /// and the name of each of these alarms (not only the ids).
        /// </summary>
        public void AddToDataTable(Equipment bindedEqu)
        {
            // Module status text maps raw 0x00 to "Running" and 0x53 to "Manually off"; any other
            // raw value reads "Unknown", while the numeric getter still returns the raw value.
            new ElementData(bindedEqu, 0x01, CStrGeneric.Status, CStrGeneric.Converter, null, Unit.NoneNumber,
                            () => OdLiveModule01BStatusMod.Value == 0x00 ? "Running" : OdLiveModule01BStatusMod.Value == 0x53 ? "Manually off" : "Unknown",
                            () => OdLiveModule01BStatusMod.Value,
                            RecordMode.DisabledByDefault,
                            "Module Status");
            // The status texts for AC output, AC input and DC input are produced by static
            // converters on NodeT2S, so their wording follows the node's definitions.
            new ElementData(bindedEqu, 0x02, CStrGeneric.Status, CStrGeneric.ACOutput, null, Unit.NoneNumber,
                            () => NodeT2S.EStateAcOutToString(OdLiveModule01EStatusACOut.Value),
                            () => OdLiveModule01EStatusACOut.Value,
                            RecordMode.DisabledByDefault,
                            "Module AC output status");
            new ElementData(bindedEqu, 0x03, CStrGeneric.Status, CStrGeneric.ACInput, null, Unit.NoneNumber,
                            () => NodeT2S.EStateAcInToString(OdLiveModule01EStatusACIn.Value),
                            () => OdLiveModule01EStatusACIn.Value,
                            RecordMode.DisabledByDefault,
                            "Module AC input status");
            new ElementData(bindedEqu, 0x04, CStrGeneric.Status, CStrGeneric.DCInput, null, Unit.NoneNumber,
                            () => NodeT2S.EStateDcInToString(OdLiveModule01EStatusDCIn.Value),
                            () => OdLiveModule01EStatusDCIn.Value,
                            RecordMode.DisabledByDefault,
                            "Module DC input status");
            // When the entry is not Valid, both getters report 0. When it is valid, the value
            // minus 273 is shown with one decimal, so a raw 298 reads "25.0" and its numeric value
            // is 25.
            new ElementData(bindedEqu, 0x05, CStrGeneric.Temperature, CStrGeneric.Converter, null, Unit.DegreeCelsius,
                            () => OdLiveModule01WTemperature.Valid ? ((decimal)(OdLiveModule01WTemperature.Value - 273)).ToString("F1", StringMgr.TheNumberFormat) : 0.ToString("F1", StringMgr.TheNumberFormat),
                            () => OdLiveModule01WTemperature.Valid ? OdLiveModule01WTemperature.Value - 273: 0,
                            RecordMode.DisabledByDefault,
                            "Temperature");
            // Entries passed directly, with no getter lambdas, use ElementData's own formatting of
            // the OdEnt value.
            new ElementData(bindedEqu, 0x0B, CStrGeneric.Voltage, CStrGeneric.ACOutput, null, Unit.Volt, OdLiveModule01WVout,
                            RecordMode.DisabledByDefault,
                            "Output voltage in volts");
            // Output current and output active power are the only data elements recorded by
            // default; all others use RecordMode.DisabledByDefault.
            new ElementData(bindedEqu, 0x0C, CStrGeneric.Current, CStrGeneric.ACOutput, null, Unit.Ampere, OdLiveModule01WIout,
                            RecordMode.EnabledByDefault,
                            "Output current in amperes");
            new ElementData(bindedEqu, 0x0D, CStrGeneric.ActivePower, CStrGeneric.ACOutput, null, Unit.Watt, OdLiveModule01WPoutW,
                            RecordMode.EnabledByDefault,
                            "Output power in watts");
            new ElementData(bindedEqu, 0x0E, CStrGeneric.ApparentPower, CStrGeneric.ACOutput, null, Unit.VotAmpere,
                            OdLiveModule01WPoutVa, RecordMode.DisabledByDefault,
                            "Output apparent power in VA");
            // Load position is formatted with StringMgr.TheCultureInfo, not the invariant culture
            // used for the alarm-id list below.
            new ElementData(bindedEqu, 0x10, CStrInverter.LoadPositionRegardingInputPowerSource, CStrGeneric.ACOutput, null, Unit.NoneNumber,
                            () => OdLiveModule01BLoadPosition.Value.ToString(StringMgr.TheCultureInfo),
                            () => OdLiveModule01BLoadPosition.Value,
                            RecordMode.DisabledByDefault,
                            "Position of the load regarding input power sources");
            // Both loading ratios are published in percent straight from their single-unit raw
            // entries.
            new ElementData(bindedEqu, 0x11, CStrInverter.LoadingRatioW, CStrGeneric.ACOutput, null, Unit.Percent,
                            OdLiveModule01BLoadRatioW, RecordMode.DisabledByDefault,
                            "Loading ratio regarding power un watts");
            new ElementData(bindedEqu, 0x12, CStrInverter.LoadingRatioVA, CStrGeneric.ACOutput, null, Unit.Percent,
                            OdLiveModule01BLoadRatioVa, RecordMode.DisabledByDefault,
                            "Loading ratio regarding power un watts");

            // AC input data ids start at 0x15 and DC input ids at 0x1F, leaving gaps after the
            // output group at 0x10 to 0x12.
            new ElementData(bindedEqu, 0x15, CStrGeneric.Voltage, CStrGeneric.ACInput, null, Unit.Volt,
                            OdLiveModule01WVinAC, RecordMode.DisabledByDefault,
                            "AC input voltage");
            new ElementData(bindedEqu, 0x16, CStrGeneric.Current, CStrGeneric.ACInput, null, Unit.Ampere,
                            OdLiveModule01WIinAC, RecordMode.DisabledByDefault,
                            "AC input current");
            new ElementData(bindedEqu, 0x17, CStrGeneric.ActivePower, CStrGeneric.ACInput, null, Unit.Watt,
                            OdLiveModule01WPinAcw, RecordMode.DisabledByDefault,
                            "AC input power in watts");
            new ElementData(bindedEqu, 0x18, CStrGeneric.ApparentPower, CStrGeneric.ACInput, null, Unit.VotAmpere, OdLiveModule01WPinAcva, RecordMode.DisabledByDefault,
                            "AC apparent input power in VA");
            new ElementData(bindedEqu, 0x19, CStrGeneric.Frequency, CStrGeneric.ACInput, null, Unit.Hertz, OdLiveModule01WacInFreq, RecordMode.DisabledByDefault,
                            "AC Input Frequency");
            new ElementData(bindedEqu, 0x1F, CStrGeneric.Voltage, CStrGeneric.DCInput, null, Unit.Volt,
                            OdLiveModule01WVinDC, RecordMode.DisabledByDefault,
                            "DC input voltage");
            new ElementData(bindedEqu, 0x20, CStrGeneric.Current, CStrGeneric.DCInput, null, Unit.Ampere,
                            OdLiveModule01WIinDC, RecordMode.DisabledByDefault,
                            "DC input current");
            new ElementData(bindedEqu, 0x21, CStrGeneric.Power, CStrGeneric.DCInput, null, Unit.Watt,
                            OdLiveModule01WPinDC, RecordMode.DisabledByDefault,
                            "DC input power");

            // The text getter joins the module's active alarm ids with ", ", so active ids 3 and
            // 17 give "3, 17"; the numeric getter is fixed at 0.
            new ElementData(bindedEqu, 0x65, CStrGeneric.SpecificIdAlarms, CStrGeneric.ErrorList, null, Unit.None,
                            () =>
                                {
                                    // An empty string is returned when the list is null or empty.
                                    string ret = "";
                                    // ActiveAlarmIds is a property read from the node's shared
                                    // array, so it is re-read on each access inside the loop.
                                    if (ActiveAlarmIds != null)
                                        for (int i = 0; i < ActiveAlarmIds.Count; i++)
                                        {
                                            ret += ActiveAlarmIds[i].ToString(CultureInfo.InvariantCulture);
                                            // A separator is added after every id except the last,
                                            // so the list never ends with a comma.
                                            if (i != ActiveAlarmIds.Count - 1)
                                                ret += ", ";
                                        }
                                    return ret;
                                }
                            ,
                            () => 0,
                            RecordMode.DisabledByDefault,
                            "List of active manufacturer specific alarms");
            // Same alarm list as 0x65 but shown as alarm names; ids missing from
            // T2SAlarmDescriptions.DicoAlarms are left out rather than shown as numbers.
            new ElementData(bindedEqu, 0x66, CStrGeneric.AlarmNameList, CStrGeneric.ErrorList, null, Unit.None,
                            () =>
                            {
                                string ret = "";
                                if (ActiveAlarmIds != null)
                                    for (int i = 0; i < ActiveAlarmIds.Count; i++)
                                    {
                                        var el = ActiveAlarmIds[i];
                                        // Only known ids contribute a name; an unknown id between
                                        // two known ones leaves no gap in the output.
                                        if (T2SAlarmDescriptions.DicoAlarms.ContainsKey(el))
                                        {
                                            // The separator is added before a name and only once
                                            // text already exists, so skipped unknown ids never
                                            // produce a leading or doubled comma.
                                            if (ret.Length > 0)
                                                ret += ", ";
                                            ret += T2SAlarmDescriptions.DicoAlarms[el].StringId;
                                        }
                                    }
                                return ret;
                            }
                            ,
                            () => 0,
                            RecordMode.DisabledByDefault,
                            "List of active manufacturer specific alarms");
        }

        /// <summary>
        /// Add all the NodeT2S inverter module description entries to the equipment description table
        /// </summary>
        public void AddToDescriptionTable(Equipment equ)
        {
            //add the information in the description table
            new ElementDescription(equ, 0x05, CStrGeneric.SerialNumber, CStrGeneric.ProductInfo,
                                    null, () => OdLiveModule01ISerialNumber.Value.ToString(StringMgr.TheCultureInfo), null,
                                    "Serial Number");
            // Serial number and firmware version are read from their live entries each time the
            // description is rendered.
            new ElementDescription(equ, 0x06, CStrGeneric.FirmwareVersion, CStrGeneric.ProductInfo,
                                    null, () => OdLiveModule01WSoftVersion.Value.ToString(StringMgr.TheCultureInfo), null,
                                    "Software Revision");
            // The module address description reports the constructor id, not the address entry
            // read from the module.
            new ElementDescription(equ, 0x0B, CStrGeneric.Id, CStrGeneric.Converter, null, () => _inverterAddress.ToString(StringMgr.TheCultureInfo), null, "Module Address");
            // The phase, AC group and DC group descriptions read the same entries that the
            // set-phase and set-group controls are paired with.
            new ElementDescription(equ, 0x15, CStrGeneric.Phase, CStrGeneric.ACOutput, null, () => OdLiveModule01BPhaseNumber.Value.ToString(StringMgr.TheCultureInfo), null, "Inverter module AC output group");
            new ElementDescription(equ, 0x16, CStrGeneric.Group, CStrGeneric.ACInput, null, () => OdLiveModule01BGroupAc.Value.ToString(StringMgr.TheCultureInfo), null, "Inverter module AC input group");
            new ElementDescription(equ, 0x17, CStrGeneric.DCBus, CStrGeneric.DCInput, null, () => OdLiveModule01BGroupDC.Value.ToString(StringMgr.TheCultureInfo), null, "Inverter module DC input group");
        }

        ///<summary>
        /// Return the t2s inverter module current active alarm ids in the active inverter alarm id list.
        ///</summary>
        public List<uint> ActiveAlarmIds { get { return _nodeT2S.InvertersArrayAlarmIdActive[_inverterAddress - 1]; } }

        ///<summary>
        /// Add a t2s inverter module alarm to the equipment alarm table.
        ///</summary>
        public void AddT2SAlarm(uint alid, Equipment equ, T2SAlarm t2SAlarm, string group)
        {
            // The alarm's active predicate is evaluated later against the node's current alarm-id
            // list, so it turns on whenever that list holds this alarm's AlarmIndex.
            new ElementAlarm(equ, alid, InternalStr.New(t2SAlarm.StringId), InternalStr.New(group), t2SAlarm.SeverityType,
                             t2SAlarm.SeverityLevel, () => ActiveAlarmIds.Contains(t2SAlarm.AlarmIndex),
                             t2SAlarm.Help);
            // Recording the index keeps the SpecificAlarm catch-all from also firing for an id
            // that already has its own alarm; the check prevents duplicates if the same alarm is
            // registered twice.
            if (!_managedAlarmIds.Contains(t2SAlarm.AlarmIndex))
                _managedAlarmIds.Add(t2SAlarm.AlarmIndex);
        }

        ///<summary>
        /// Add all the t2s inverter module alarms to the equipment alarm table.
        ///</summary>
        public void AddToAlarmTable(Equipment equ)
        {
            // The alid passed here is the equipment alarm id, which is distinct from the
            // T2SAlarm's own AlarmIndex used to test activity.
            AddT2SAlarm(0x22, equ, T2SAlarmDescriptions.Al34TempTooHigh, "General");
            AddT2SAlarm(0x53, equ, T2SAlarmDescriptions.Al83ManuallyOff, "General");
            AddT2SAlarm(0x65, equ, T2SAlarmDescriptions.Al01FanFailure, "General");
            // Several module alarm ids are folded into one equipment alarm, here 0xa1, which is
            // active if any of the listed alarms is active; all four groups use Minor severity,
            // level 4 and an empty help text.
            AddT2SAlarms(0xa1, equ,
                         new[]
                             {
                                 T2SAlarmDescriptions.Al161VacInTooLow, T2SAlarmDescriptions.Al165VacInTooLow,
                                 T2SAlarmDescriptions.Al179VacInTooLow
                             }, CStrGeneric.VoltageTooLow.Str, CStrGeneric.ACInput.Str,
                         SeverityType.Minor, 4, "");
            AddT2SAlarms(0xa2, equ,
                         new[]
                             {
                                 T2SAlarmDescriptions.Al162VacInTooHigh, T2SAlarmDescriptions.Al166VacInTooHigh,
                                 T2SAlarmDescriptions.Al180VacInTooHigh
                             }, CStrGeneric.VoltageTooHigh.Str, CStrGeneric.ACInput.Str,
                         SeverityType.Minor, 4, "");
            // The DC low-voltage group is the largest, with four module alarms behind one
            // equipment alarm.
            AddT2SAlarms(0xc2, equ,
                         new[]
                             {
                                 T2SAlarmDescriptions.Al194VdcInTooLow, T2SAlarmDescriptions.Al202VdcInTooLow, T2SAlarmDescriptions.Al203VdcInTooLow,
                                 T2SAlarmDescriptions.Al210VdcInTooLow
                             }
                         , CStrGeneric.VoltageTooLow.Str, CStrGeneric.DCInput.Str,
                         SeverityType.Minor, 4, "");
            AddT2SAlarms(0xc3, equ,
                         new[]
                             {
                                 T2SAlarmDescriptions.Al195VdcInTooHigh, T2SAlarmDescriptions.Al204VdcInTooHigh, T2SAlarmDescriptions.Al211VdcInTooHigh
                             }
                         , CStrGeneric.VoltageTooHigh.Str, CStrGeneric.DCInput.Str,
                         SeverityType.Minor, 4, "");
            // The catch-all alarm 0xFF is active when the module reports any id not in
            // _managedAlarmIds. Because the predicate reads that list at evaluation time, ids
            // registered by later AddT2SAlarm calls are excluded as well. Example: if active ids
            // are the index of Al34TempTooHigh and an id with no dedicated alarm, both 0x22 and
            // 0xFF are active.
            SpecificAlarm = new ElementAlarm(equ, 0xFF, CStrGeneric.SpecificAlarm, SeverityType.Major, 0,
                                    () => { return (ActiveAlarmIds.Exists(el => !_managedAlarmIds.Contains(el))); },
                                    "Specific manufacturer alarm.  Please contact your reseller"){Fixing = "Contact your reseller, and give him the alarm id (Data > Error List)"};
        }

        /// <summary>
        /// Helper function for adding multiple alarms with the same ALID to the equipment alarm table.
        /// Usefull in case of a COMPAS alarm corresponding to several t2s inverter module alarms.
        /// </summary>
        public void AddT2SAlarms(uint alid, Equipment equ, T2SAlarm[] t2SAlarm, string name, string group, SeverityType sevType, int seveLevel, string help)
        {
            // The predicate walks the captured array on each evaluation and returns true at the
            // first active member, so one active module alarm is enough to raise the combined
            // alarm.
            new ElementAlarm(equ, alid, InternalStr.New(name), InternalStr.New(group), sevType, seveLevel, () =>
                {
                    foreach (var al in t2SAlarm)
                    {
                        if (ActiveAlarmIds.Contains(al.AlarmIndex))
                            return true;
                    }
                    return false;
                }
                             , help);
            // Every member of the group is recorded as managed, so none of them also triggers the
            // SpecificAlarm catch-all.
            foreach (var al in t2SAlarm)
            {
                if (!_managedAlarmIds.Contains(al.AlarmIndex))
                    _managedAlarmIds.Add(al.AlarmIndex);
            }
        }

        /// <summary>
        /// Add all the t2s inverter module configuration controls to the equipment configuration table.
        /// </summary>
        public void AddToConfigTable(Equipment equ)
        {
        }

        /// <summary>
        /// Add all the t2s inverter module controls to the equipment control table.
        /// </summary>
        public void AddToControlTable(Equipment equ)
        {
            // The four command controls ignore their argument and only call an Action method,
            // which writes a command code to column 4 of this module's action-table row.
            equ.ElementControl(0x01, CStrGeneric.Blink, CStrGeneric.Converter, null, a =>
                                                                         {
                                                                             ActionLocate();
                                                                             // CommandExecuting is returned as soon as the table
                                                                             // value is set, without waiting for any reply from
                                                                             // the module.
                                                                             return SetValueCode.CommandExecuting;
                                                                         }
                               , "Locate the inverter module.");
            equ.ElementControl(0x0B, CStrGeneric.TurnOn, CStrGeneric.Converter ,null,a =>
                                                                          {
                                                                              ActionSetOn();
                                                                              return SetValueCode.CommandExecuting;
                                                                          }
                               , "Turn on the inverter module.");
            equ.ElementControl(0x0C, CStrGeneric.TurnOff, CStrGeneric.Converter, null, a =>
                                                                           {
                                                                               ActionSetOff();
                                                                               return SetValueCode.CommandExecuting;
                                                                           }
                               , "Turn off the inverter module.");
            equ.ElementControl(0x0F, CStrGeneric.ResetFanLifeElapsedAlarm, CStrGeneric.Converter, null, a =>
                                                                          {
                                                                              ActionFanHasBeenReplaced();
                                                                              return SetValueCode.CommandExecuting;
                                                                          }
                               , "Reset the Fan Life Elapsed alarm.");
            // The group and phase controls accept only 0 to 8, the id control 0 to 32.
            equ.ElementControl(0x15, CStrGeneric.SetConverterAcGroup, CStrGeneric.Converter, null, value =>
                                               {
                                                   // Each setting control parses the incoming value
                                                   // within its range; on failure it returns
                                                   // BadArgument and writes nothing to the action
                                                   // table.
                                                   uint val = 0;
                                                   if (!SomeFunctions.TryParseAndWriteUInt(value, ref val, 0, 8)) 
                                                       return SetValueCode.BadArgument;
                                                   // Column 2 of the module's action-table row receives
                                                   // the AC group; the DC group goes to column 3, the
                                                   // phase to column 1 and the id to column 0.
                                                   _nodeT2S.OdLiveModule01WActionsTable[_inverterAddress-1,2].Value = val;
                                                   return SetValueCode.CommandExecuting;
                                               }, 
                                               "Modify ...", OdLiveModule01BGroupAc);
            equ.ElementControl(0x16, CStrGeneric.SetConverterDcGroup, CStrGeneric.Converter, null, value =>
                                               {
                                                   uint val = 0;
                                                   if (!SomeFunctions.TryParseAndWriteUInt(value, ref val, 0, 8)) 
                                                       return SetValueCode.BadArgument;
                                                   _nodeT2S.OdLiveModule01WActionsTable[_inverterAddress-1, 3].Value = val;
                                                   return SetValueCode.CommandExecuting;
                                               }, 
                                               "Modify ...", OdLiveModule01BGroupDC);
            equ.ElementControl(0x17, CStrGeneric.SetConverterAcPhase, CStrGeneric.Converter, null, value =>
                                               {
                                                   uint val = 0;
                                                   if (!SomeFunctions.TryParseAndWriteUInt(value, ref val, 0, 8))
                                                       return SetValueCode.BadArgument;
                                                   _nodeT2S.OdLiveModule01WActionsTable[_inverterAddress-1, 1].Value = val;
                                                   return SetValueCode.CommandExecuting;
                                               }, 
                                               "Modify ...", OdLiveModule01BPhaseNumber);
            // The id control is paired with a delegate returning the constructor id rather than
            // with a live entry.
            equ.ElementControl(0x1F, CStrGeneric.SetId, CStrGeneric.Converter, null, value =>
                                               {
                                                   uint val = 0;
                                                   if (!SomeFunctions.TryParseAndWriteUInt(value, ref val, 0, 32))
                                                       return SetValueCode.BadArgument;
                                                   // The new id is written to column 0 of the row
                                                   // chosen by the current id; _inverterAddress itself
                                                   // is readonly and keeps its constructor value.
                                                   _nodeT2S.OdLiveModule01WActionsTable[_inverterAddress-1, 0].Value = val;
                                                   return SetValueCode.CommandExecuting;
                                               }, 
                                               "Modify ...", new EntUintDelegate(() => _inverterAddress));
            
        }

        ///<summary>
        /// Request a 'turn on' an inverter module via the NodeT2S.
        ///</summary>
        public void ActionSetOn()
        {
            // The turn-on request is code 0x01 in column 4. The other actions use 0x02 (off), 0x04
            // (locate) and 0x08 (fan replaced) in the same cell, so the code is the only thing
            // that selects the command.
            _nodeT2S.OdLiveModule01WActionsTable[_inverterAddress - 1, 4].Value = 0x01;
        }

        ///<summary>
        /// Request a 'turn off' an inverter module via the NodeT2S.
        ///</summary>
        public void ActionSetOff()
        {
            // The turn-off request writes code 0x02 to the same column 4 cell that the other
            // commands use.
            _nodeT2S.OdLiveModule01WActionsTable[_inverterAddress - 1, 4].Value = 0x02;
        }

        ///<summary>
        /// Request a 'locate' an inverter module via the NodeT2S.
        ///</summary>
        public void ActionLocate()
        {
            // The locate request writes code 0x04 to column 4 of this module's row.
            _nodeT2S.OdLiveModule01WActionsTable[_inverterAddress - 1, 4].Value = 0x04;
        }

        ///<summary>
        /// Acknowledge the 'fan life elapsed' for an inverter module via the NodeT2S.
        ///</summary>
        public void ActionFanHasBeenReplaced()
        {
            // The fan-replaced acknowledgement writes code 0x08 to column 4 of this module's row.
            _nodeT2S.OdLiveModule01WActionsTable[_inverterAddress - 1, 4].Value = 0x08;
        }
    }
}
