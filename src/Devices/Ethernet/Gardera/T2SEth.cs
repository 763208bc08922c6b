/*
 * Polls an inverter system over SNMP v1 (read community "public", one OID per request) and maps
 * the readings onto an inventory InverterSystem. The constructor builds the fixed entries:
 * software and serial, phase count, one DC input group, alarm count, 40 alarm table rows and 32
 * module rows. RefreshData polls the entries and, once the phase count is valid, creates the
 * per-phase AC output and input groups. RefreshSlow polls only the alarm rows up to the reported
 * count, rebuilds the lists of active alarm ids and registers each newly seen module address as an
 * inverter. TryToIntegrateInSite links the device to an InverterSystem and creates alarm elements
 * whose predicates read SystemAlarmIdActive. It must run before RefreshSlow, because inverters are
 * created under the inverterSystem field it sets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZalmeMex.Abstractions;
using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen.Gardera;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    /// <summary>
    /// Implements IInverterSystemDevice from per-phase AC output groups, per-phase AC input groups
    /// and a single DC input group; the three "global" properties return null.
    /// </summary>
    public class T2SEth : EthernetSnmpDevice, IInverterSystemDevice
    {
        /// <summary>
        /// Device-info Type value matched by CreateIfMatchDefault; it is also the reference name
        /// returned by GetDevReferenceName.
        /// </summary>
        public const string TypeIdentifier = "T2S";

        #region Private fields

        /// <summary>
        /// Base period in milliseconds. Nested groups and enabled alarm rows use 10 × refSpeedDef,
        /// so 10 × 1000 = 10000 ms between reads.
        /// </summary>
        private int refSpeedDef = 1000;

        #endregion

        #region  fields for snmp value

        public EntryStringSNMP EntInfoSoftVersion;
        public EntryStringSNMP EntInfoSerial;
        public EntryIntSNMP EntPhaseConfigured;

        /// <summary>
        /// Stays empty until InitPhases adds one output group per configured phase; AcOutputs is
        /// built from this list.
        /// </summary>
        public List<TsiOutputGroupSnmp> EntAcPhases = new List<TsiOutputGroupSnmp>();
        public List<TsiAcGroupSnmp> EntAcGroups = new List<TsiAcGroupSnmp>();
        public List<TsiAlarmSnmp> EntAlarms = new List<TsiAlarmSnmp>();
        public EntryIntSNMP EntNumberOfAlarm;
        public TsiDcSnmp EntDcSnmp;


        /// <summary>
        /// Module rows keyed by the address each row reports. RefreshSlow adds an address once, so
        /// if two rows report the same address the first row seen is kept.
        /// </summary>
        public Dictionary<uint, TsiModule> DicoModules = new Dictionary<uint, TsiModule>();
        /// <summary>
        /// Fixed table of 32 module rows with SNMP indexes 1 to 32, created in the constructor.
        /// </summary>
        public List<TsiModule> SnmpModules = new List<TsiModule>();
        /// <summary>
        /// Ids of active alarms whose source is 0 or above 32. RefreshAlarmsLists replaces the
        /// whole list, and every alarm predicate and list getter reads it.
        /// </summary>
        public List<uint> SystemAlarmIdActive = new List<uint>();
        /// <summary>
        /// Per-source alarm ids: slot src-1 holds the ids for sources 1 to 32. The elements of this
        /// first array stay null until RefreshAlarmsLists assigns a fully built array.
        /// </summary>
        public List<uint>[] InvertersArrayAlarmIdActive = new List<uint>[32];
        /// <summary>
        /// Alarm indexes covered by dedicated alarm elements. Ids missing from this list make
        /// GetSpecificAlarmActive return true.
        /// </summary>
        readonly List<uint> _managedAlarmIds = new List<uint>();

        private ProxyInverterSystemGeneric proxyInverterSystem;
        private InverterSystem inverterSystem;
        /// <summary>
        /// Catch-all alarm created in InitAlarmsOldStyle for system alarm ids that have no
        /// dedicated element.
        /// </summary>
        public ElementAlarm SpecificAlarm;

        #endregion

        /// <summary>
        /// Factory: create an instance of T2SEth
        /// </summary>
        /// <param name="deviceInfoEth">Parameter to setup the ethernet device</param>
        /// <param name="ethDevMgr">the ethernet device manager</param>
        /// <returns></returns>
        public static EthernetDevice CreateIfMatchDefault(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
        {
            // Any other device type gets null, so no instance is created for it.
            if (deviceInfoEth.Type == TypeIdentifier)
            {
                return new T2SEth(deviceInfoEth, ethDevMgr);
            }
            return null;
        }

        public override string GetDevReferenceName()
        {
            return TypeIdentifier;
        }
        /// <summary>
        /// construct with parameters: copy device info, create local or link fields
        /// </summary>
        /// <param name="deviceInfoEth"></param>
        /// <param name="ethDevMgr"></param>
        public T2SEth(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
            : base(deviceInfoEth, ethDevMgr)
        {

            // Fixes the protocol settings: SNMP v1, read community "public", and one OID per get
            // request.
            EntReadCommunity.Value = "public";
            SnmpVersion = ESnmpVersion.V1;
            MaxGetInOneRequest = 1;

            EntInfoSoftVersion = new EntryStringSNMP(this, "T2sSoftVersion", "1.3.6.1.4.1.12551.4.1.8.1.0");//Software version code
            EntInfoSerial = new EntryStringSNMP(this, "T2sSerial", "1.3.6.1.4.1.12551.4.1.8.2.0");//Serial number

            EntPhaseConfigured = new EntryIntSNMP(this, "PhaseConfigured", "1.3.6.1.4.1.12551.4.1.2.1.0"); //Number of phase configured

            // A single DC input group with SNMP index 1.
            EntDcSnmp = new TsiDcSnmp(this, 1);

            // Active-alarm count; RefreshSlow uses it to decide which of the 40 alarm rows are
            // polled.
            EntNumberOfAlarm = new EntryIntSNMP(this, "NumberAlarm", "1.3.6.1.4.1.12551.4.1.5.3.0");//Number of active alarms

            // Builds 40 alarm rows with indexes 1 to 40. Each starts with RefreshTimems 0 until
            // RefreshSlow enables the rows that fall within the alarm count.
            for (int i = 0; i < 40; i++) //there can be only 40 alarms in the T2S
            {
                EntAlarms.Add(new TsiAlarmSnmp(this, (uint)(i + 1)));
            }

            // Builds 32 module rows with indexes 1 to 32. RefreshSlow reads each row's ModAddress.
            for (int i = 0; i < 32; i++) //there can be up to 32 modules
            {
                SnmpModules.Add(new TsiModule(this, (uint)(i + 1)));
            }

            InitProxy();
        }

        /// <summary>
        /// Creates one output group and one AC input group per configured phase, with indexes 1 to
        /// N. For example, a value of 3 gives phases 1, 2 and 3 and groups 1, 2 and 3. RefreshData
        /// calls it only while AcOutputs is empty and the phase count is valid. With a value of 0
        /// nothing is created, so that check still passes on later refreshes.
        /// </summary>
        public void InitPhases()
        {
            for (int i = 0; i < EntPhaseConfigured.Value; i++)
            {
                EntAcPhases.Add(new TsiOutputGroupSnmp(this, (uint)(i + 1)));
            }

            for (int j = 0; j < EntPhaseConfigured.Value; j++)
            {
                EntAcGroups.Add(new TsiAcGroupSnmp(this, (uint)(j + 1)));
            }
        }

        /// <summary>
        /// Returns null; only per-phase output groups are built.
        /// </summary>
        public IAcOutputGroup AcOutputGlobal
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Converts EntAcPhases to the generic interface list on each access; RefreshData uses its
        /// Count to decide whether phases still need creating.
        /// </summary>
        public List<IAcOutputGroup> AcOutputs
        {
            get
            {
                return AcOutputGroup.GetGenericList(EntAcPhases);
            }
        }

        /// <summary>
        /// Returns null; only per-phase input groups are built.
        /// </summary>
        public IAcInputGroup AcInputsGlobal
        {
            get
            {
                return null;
            }
        }

        public List<IAcInputGroup> AcInputs
        {
            get
            {
                // Converts EntAcGroups on each access, so the list grows once InitPhases has run.
                return AcInputGroup.GetGenericList(EntAcGroups);
            }
        }


        public IDcInputGroup DcInputsGlobal
        {
            // Returns null; the single DC group is exposed through DcInputs.
            get { return null; }
        }

        public List<IDcInputGroup> DcInputs
        {
            get
            {
                // Returns a new one-element list around EntDcSnmp on each call.
                return new List<IDcInputGroup> { EntDcSnmp };
            }
        }

        private void InitProxy()
        {
        }


        public override string GetSerial()
        {
            // Returns the last polled serial entry value.
            return EntInfoSerial.Value;
        }

        public override string GetSoftware()
        {
            return EntInfoSoftVersion.Value;
        }

        public override string GetExtraInfo()
        {
            return "T2S-Eth";
        }

        /// <summary>
        /// Slow cycle in three steps: enable or disable alarm rows, rebuild the active alarm lists,
        /// then register new modules.
        /// </summary>
        public override void RefreshSlow()
        {
            // Runs only when the alarm count is valid. With a count of 3, rows 1 to 3 are polled
            // every 10 s; rows 4 to 40 are marked invalid and their refresh is set to 0.
            if (EntNumberOfAlarm.Valid)
            {
                foreach (TsiAlarmSnmp alarms in EntAlarms)
                    alarms.EnableIfIndexInRange((uint)EntNumberOfAlarm.Value);
            }

            // Runs after the enabling step, so rows just marked invalid drop out of the lists in
            // this same pass.
            RefreshAlarmsLists();

            foreach (TsiModule mod in SnmpModules)
            {
                // The address entry's value is cast to uint; rows reporting address 0 are skipped.
                uint address = (uint)mod.ModAddress.Value;
                if (address != 0)
                {
                    // Each new address is stored, then an inverter with that address is created or
                    // fetched under inverterSystem. That field is null until TryToIntegrateInSite
                    // has run.
                    if (!DicoModules.ContainsKey(address))
                    {
                        DicoModules.Add(address, mod);
                        Inverter.CreateOrGetFromDeviceInventory(EthDevMgr.CompasGlobals, inverterSystem, address, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Builds fresh lists, then swaps in the references once they are complete, rather than
        /// changing the current lists in place. Only AlarmSource validity is checked; AlarmId is
        /// read as it stands.
        /// </summary>
        void RefreshAlarmsLists()
        {
            List<uint>[] alarmList = new List<uint>[32];
            List<uint> sysAlList = new List<uint>();
            for (int i = 0; i < 32; i++)
            {
                alarmList[i] = new List<uint>();
            }
            foreach (T2SEth.TsiAlarmSnmp tsi in EntAlarms)
            {
                if (tsi.AlarmSource.Valid)
                {
                    uint src = (uint)tsi.AlarmSource.Value;
                    uint alid = (uint)tsi.AlarmId.Value;

                    // Skips rows whose id equals ushort.MaxValue (65535) or whose source equals
                    // byte.MaxValue (255).
                    if (alid != ushort.MaxValue && src != byte.MaxValue)
                    {
                        // Source 0 or above 32 goes to the system list, and sources 1 to 32 go to
                        // slot src-1. For example, source 5 with id 229 lands in alarmList[4]. The
                        // Contains checks remove duplicate ids within each list.
                        if (src == 0 || src > 32)
                        {
                            //global alarms (src=0) but just in case
                            if (!sysAlList.Contains(alid))
                                sysAlList.Add(alid);
                        }
                        else
                        {
                            if (!alarmList[src - 1].Contains(alid))
                                alarmList[src - 1].Add(alid);
                        }
                    }
                    
                }
            }
            // Replaces both lists, so ids no longer reported disappear at once.
            SystemAlarmIdActive = sysAlList;
            InvertersArrayAlarmIdActive = alarmList;
        }

        /// <summary>
        /// Helper fonction to add T2SAlarm to the inventory for a device
        /// </summary>
        /// <param name="alid"></param>
        /// <param name="equ"></param>
        /// <param name="t2SAlarm"></param>
        /// <param name="name"></param>
        /// <param name="group"></param>
        /// <param name="sevType"></param>
        /// <param name="seveLevel"></param>
        /// <param name="help"></param>
        public void AddT2SAlarms(uint alid, Equipment equ, T2SAlarm[] t2SAlarm, string name, IStrPtr group, SeverityType sevType, int seveLevel, string help)
        {
            new ElementAlarm(equ, alid, InternalStr.New(name), group, sevType, seveLevel,
                () =>
                {
                    foreach (T2SAlarm talarm in t2SAlarm)
                    {
                        if (SystemAlarmIdActive.Contains(talarm.AlarmIndex))
                            return true;
                    }
                    return false;
                }
                , help);

            foreach (T2SAlarm s in t2SAlarm)
            {
                if (!_managedAlarmIds.Contains(s.AlarmIndex))
                    _managedAlarmIds.Add(s.AlarmIndex);
            }
        }


        /// <summary>
        /// Single-description variant: the name, severity, level and help come from the
        /// description, and the element is active only while its one AlarmIndex is in the system
        /// list.
        /// </summary>
        private void AddT2SAlarm(uint alid, Equipment equ, T2SAlarm t2SAlarm, IStrPtr group)
        {
            new ElementAlarm(equ, alid, InternalStr.New(t2SAlarm.StringId), group, t2SAlarm.SeverityType, t2SAlarm.SeverityLevel,
               () =>
               {
                   return SystemAlarmIdActive.Contains(t2SAlarm.AlarmIndex);
               }
               , t2SAlarm.Help);

            if (!_managedAlarmIds.Contains(t2SAlarm.AlarmIndex))
                _managedAlarmIds.Add(t2SAlarm.AlarmIndex);
        }

        /// <summary>
        /// Polls all SNMP entries first, so EntPhaseConfigured can become valid before the phase
        /// check below.
        /// </summary>
        public override void RefreshData()
        {


            RefreshSnmpEntries();

            // Phase groups are created lazily, only once the phase count has been read and none
            // exist yet.
            if (AcOutputs.Count == 0 && EntPhaseConfigured.Valid)
            {
                InitPhases();
            }
        }
        #region IManageMyIntegration
        /// <summary>
        /// Reuses the equipment at the configured path if it is an InverterSystem; otherwise it
        /// takes a new InverterSystem from the inventory. EquipmentSimpleLink must be set before
        /// InitAlarmsOldStyle, which reads it. The method always returns true.
        /// </summary>
        public override bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {


            //Equipments
            Equipment sys = inventoryMgr.GetNewOrExistingEquipmentByPath(DeviceInfoEth.EquPath);
            if (sys is InverterSystem)
            {
                inverterSystem = sys as InverterSystem;
            }
            else
            {
                inverterSystem = inventoryMgr.GetNewInverterSystem();
            }
            EquipmentSimpleLink = inverterSystem;

            // Binds the generic proxy to the chosen InverterSystem and this device.
            proxyInverterSystem = ProxyInverterSystemGeneric.BindWithGenericInverterSystem(inverterSystem, this);

            InitAlarmsOldStyle();

            AddGenericAlarmCommunicationFailure(inverterSystem, 1);

            return true;
        }
        /// <summary>
        /// Registers alarm and data elements on the linked equipment. Element ids 161, 162, 194 and
        /// 195 group several descriptions; 82 and 227 to 235 each map one description; 255 is the
        /// catch-all; 701 and 702 are text data.
        /// </summary>
        public void InitAlarmsOldStyle()
        {
            Equipment eq = EquipmentSimpleLink;


            AddT2SAlarms(161, eq, new T2SAlarm[] { T2SAlarmDescriptions.Al161VacInTooLow, T2SAlarmDescriptions.Al165VacInTooLow, T2SAlarmDescriptions.Al179VacInTooLow }, "Vac In Too Low", CStrGeneric.ACInputs, SeverityType.Minor, 4, "");
            AddT2SAlarms(162, eq, new T2SAlarm[] { T2SAlarmDescriptions.Al162VacInTooHigh, T2SAlarmDescriptions.Al166VacInTooHigh, T2SAlarmDescriptions.Al180VacInTooHigh }, "Vac In Too High", CStrGeneric.ACInputs, SeverityType.Minor, 4, "");
            AddT2SAlarms(194, eq, new T2SAlarm[] { T2SAlarmDescriptions.Al194VdcInTooLow, T2SAlarmDescriptions.Al202VdcInTooLow, T2SAlarmDescriptions.Al203VdcInTooLow, T2SAlarmDescriptions.Al210VdcInTooLow }, "Vdc In Too Low", CStrGeneric.DCInputs, SeverityType.Minor, 4, "");
            AddT2SAlarms(195, eq, new T2SAlarm[] { T2SAlarmDescriptions.Al195VdcInTooHigh, T2SAlarmDescriptions.Al204VdcInTooHigh, T2SAlarmDescriptions.Al211VdcInTooHigh }, "Vdc In Too High", CStrGeneric.DCInputs, SeverityType.Minor, 4, "");


            AddT2SAlarm(227, eq, T2SAlarmDescriptions.Al227DigIn1Failure, CStrGeneric.DigitalInput);
            AddT2SAlarm(228, eq, T2SAlarmDescriptions.Al228DigIn2Failure, CStrGeneric.DigitalInput);

            AddT2SAlarm(229, eq, T2SAlarmDescriptions.Al229RedundancyLost, CStrGeneric.InverterSystem);
            AddT2SAlarm(230, eq, T2SAlarmDescriptions.Al230RedundancyPlus1Lost, CStrGeneric.InverterSystem);
            AddT2SAlarm(82, eq, T2SAlarmDescriptions.Al82RemoteOff, CStrGeneric.InverterSystem);
            AddT2SAlarm(231, eq, T2SAlarmDescriptions.Al231SystSaturated, CStrGeneric.InverterSystem);
            AddT2SAlarm(232, eq, T2SAlarmDescriptions.Al232MainSourceLost, CStrGeneric.ACInputs);
            AddT2SAlarm(233, eq, T2SAlarmDescriptions.Al233SecondarySourceLost, CStrGeneric.DCInputs);
            AddT2SAlarm(235, eq, T2SAlarmDescriptions.Al235T2SFailure, CStrGeneric.InverterSystem);

            // Severity Major; active whenever a system alarm id has no dedicated element
            // registered before it.
            SpecificAlarm = new ElementAlarm(eq, 255, CStrGeneric.SpecificAlarm, SeverityType.Major, 0, () => GetSpecificAlarmActive(), "Specific manufacturer alarm.  Please contact your reseller")
            {
                Fixing = "Contact your reseller, and give him the alarm id (Data > Error List)",
            };

            // The two data elements take consecutive ids (701 and 702) and are not recorded by
            // default. The id list shows every active system id, and the name list shows only ids
            // found in the description table.
            uint alId = 701;
            ElementData eltAllIds = new ElementData(eq, alId, CStrGeneric.AlarmIdList, CStrGeneric.ErrorList, null, Unit.NoneString, () => { return GetSpecificAlarmList(); }, () => { return 0; }, RecordMode.DisabledByDefault, "List of active manufacturer specific alarms", LicInfo.Basic);
            // InDashboard puts the active alarm names on the dashboard.
            ElementData eltActiveAlarms = new ElementData(eq, alId + 1, CStrGeneric.AlarmNameList, CStrGeneric.ErrorList, null, Unit.NoneString, () => { return GetSpecificAlarmNamesList(); }, () => { return 0; }, RecordMode.DisabledByDefault, "List of active manufacturer specific alarms", LicInfo.Basic)
            {
                InDashboard = true
            };

        }

        /// <summary>
        /// Checks only system-level ids. For example, active {229, 40} with 229 managed and 40 not
        /// managed returns true.
        /// </summary>
        private bool GetSpecificAlarmActive()
        {
            foreach (uint alid in SystemAlarmIdActive)
            {
                if (!_managedAlarmIds.Contains(alid))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Joins every active system id, managed or not, with ", " using invariant-culture
        /// formatting. For example, [229, 40] gives "229, 40", and an empty list gives "".
        /// </summary>
        private string GetSpecificAlarmList()
        {
            string list = "";
            for (int i = 0; i < SystemAlarmIdActive.Count; i++)
            {
                list += SystemAlarmIdActive[i].ToString(CultureInfo.InvariantCulture);
                if (i != SystemAlarmIdActive.Count - 1)
                    list += ", ";
            }
            return list;
        }

        /// <summary>
        /// Lists names only for ids present in DicoAlarms and skips others. The separator is added
        /// only before a following name, so skipped ids leave no stray comma.
        /// </summary>
        private string GetSpecificAlarmNamesList()
        {
            string list = "";
            for (int i = 0; i < SystemAlarmIdActive.Count; i++)
            {
                uint alid = SystemAlarmIdActive[i];
                if (T2SAlarmDescriptions.DicoAlarms.ContainsKey(alid))
                {
                    if (list.Length > 0)
                        list += ", ";
                    list += T2SAlarmDescriptions.DicoAlarms[alid].StringId;
                }
            }
            return list;
        }

        #endregion

        #region ISynchronizeMgr
        public override bool ManageRemoval()
        {
            // Forces removal of the linked equipment set by TryToIntegrateInSite, and always
            // reports success.
            EquipmentSimpleLink.ForceRemoval();

            return true;
        }


        #endregion ISynchronizeMgr


        #region Fonctions to pull out the information of the equipment
        /// <summary>
        /// DC input group for one index. Voltage, current and power entries are named
        /// "Dc{index}Vin", "Dc{index}Iin" and "Dc{index}PowerIn", with the index appended to each
        /// OID. They use the DivideBy10, DivideBy100 and no-conversion converters and refresh every
        /// 10 × refSpeedDef ms.
        /// </summary>
        public class TsiDcSnmp : DcInputGroup
        {
            readonly T2SEth _t2SEth;

            readonly uint _index;

            public TsiDcSnmp(T2SEth t2SEth, uint snmpIndex)
            {
                this._t2SEth = t2SEth;
                this._index = snmpIndex;

                DcInputVoltage = new EntryFloatSnmp(this._t2SEth, "Dc" + _index + "Vin", "1.3.6.1.4.1.12551.4.1.4.2.1.2." + snmpIndex, EntryFloatSnmp.FloatToIntDivideBy10)
                {
                    RefreshTimems = 10 * this._t2SEth.refSpeedDef
                };

                DcInputCurrent = new EntryFloatSnmp(this._t2SEth, "Dc" + _index + "Iin", "1.3.6.1.4.1.12551.4.1.4.2.1.3." + snmpIndex, EntryFloatSnmp.FloatToIntDivideBy100)
                {
                    RefreshTimems = 10 * this._t2SEth.refSpeedDef
                };

                DcInputPowerW = new EntryFloatSnmp(this._t2SEth, "Dc" + _index + "PowerIn", "1.3.6.1.4.1.12551.4.1.4.2.1.4." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * this._t2SEth.refSpeedDef, FormatString = "F1"
                };
            }
        }


        /// <summary>
        /// Per-phase AC input group. Voltage, current, W power and VA power use OID columns 2 to 5
        /// with the index as suffix. Current uses the DivideBy100 converter and the rest use no
        /// conversion, all at 10 × refSpeedDef ms.
        /// </summary>
        public class TsiAcGroupSnmp : AcInputGroup
        {
            T2SEth _t2sEth;
            uint _index;

            public TsiAcGroupSnmp(T2SEth t2sEth, uint snmpIndex)
            {
                _t2sEth = t2sEth;
                _index = snmpIndex;

                AcInputVoltage = new EntryFloatSnmp(_t2sEth, "Group" + _index + "Vin", "1.3.6.1.4.1.12551.4.1.3.2.1.2." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                AcInputCurrent = new EntryFloatSnmp(_t2sEth, "Group" + _index + "Ii", "1.3.6.1.4.1.12551.4.1.3.2.1.3." + snmpIndex, EntryFloatSnmp.FloatToIntDivideBy100)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                AcInputPowerW = new EntryFloatSnmp(_t2sEth, "Group" + _index + "PinACW", "1.3.6.1.4.1.12551.4.1.3.2.1.4." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {

                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                AcInputPowerVA = new EntryFloatSnmp(_t2sEth, "Group" + _index + "PinACVA", "1.3.6.1.4.1.12551.4.1.3.2.1.5." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };
            }
        }


        /// <summary>
        /// One module-table row. Eight int entries use columns 2, 6, 13, 14, 15, 28, 29 and 30 with
        /// the row index as suffix. No refresh period is set here. RefreshSlow reads ModAddress.
        /// </summary>
        public class TsiModule
        {
            T2SEth _t2sEth;
            uint _index;
            public EntryIntSNMP ModSeen;
            public EntryIntSNMP ModAddress;
            public EntryIntSNMP ModStatus;
            public EntryIntSNMP ModDcStatus;
            public EntryIntSNMP ModAcInStatus;
            public EntryIntSNMP ModTemperature;
            public EntryIntSNMP ModSoftware;
            public EntryIntSNMP ModSerial;

            public TsiModule(T2SEth t2sEth, uint snmpIndex)
            {
                _t2sEth = t2sEth;
                _index = snmpIndex;

                ModSeen = new EntryIntSNMP(_t2sEth, "Mod" + snmpIndex + "Seen", "1.3.6.1.4.1.12551.4.1.1.1.1.2." + snmpIndex);
                ModAddress = new EntryIntSNMP(_t2sEth, "Mod" + snmpIndex + "Address", "1.3.6.1.4.1.12551.4.1.1.1.1.6." + snmpIndex);
                ModStatus = new EntryIntSNMP(_t2sEth, "Mod" + snmpIndex + "Status", "1.3.6.1.4.1.12551.4.1.1.1.1.13." + snmpIndex);
                ModDcStatus = new EntryIntSNMP(_t2sEth, "Mod" + snmpIndex + "DcInStatus", "1.3.6.1.4.1.12551.4.1.1.1.1.14." + snmpIndex);
                ModAcInStatus = new EntryIntSNMP(_t2sEth, "Mod" + snmpIndex + "AcInStatus", "1.3.6.1.4.1.12551.4.1.1.1.1.15." + snmpIndex);
                ModTemperature = new EntryIntSNMP(_t2sEth, "Mod" + snmpIndex + "Temperature", "1.3.6.1.4.1.12551.4.1.1.1.1.28." + snmpIndex);
                ModSoftware = new EntryIntSNMP(_t2sEth, "Mod" + snmpIndex + "Software", "1.3.6.1.4.1.12551.4.1.1.1.1.29." + snmpIndex);
                ModSerial = new EntryIntSNMP(_t2sEth, "Mod" + snmpIndex + "Serial", "1.3.6.1.4.1.12551.4.1.1.1.1.30." + snmpIndex);
            }
        }




        /// <summary>
        /// One alarm-table row with id at column 2 and source at column 4. Both start with
        /// RefreshTimems 0, the value EnableIfIndexInRange also sets when it invalidates a row.
        /// </summary>
        public class TsiAlarmSnmp
        {
            T2SEth _t2sEth;
            uint _index;
            public EntryIntSNMP AlarmId;
            public EntryIntSNMP AlarmSource;

            public TsiAlarmSnmp(T2SEth t2sEth, uint snmpIndex)
            {
                _t2sEth = t2sEth;
                _index = snmpIndex;

                AlarmId = new EntryIntSNMP(_t2sEth, "Al" + _index + "Id", "1.3.6.1.4.1.12551.4.1.5.4.1.2." + snmpIndex)
                {
                    RefreshTimems = 0
                };
                AlarmSource = new EntryIntSNMP(_t2sEth, "Al" + _index + "Source", "1.3.6.1.4.1.12551.4.1.5.4.1.4." + snmpIndex)
                {
                    RefreshTimems = 0
                };
            }

            /// <summary>
            /// With a count of 5, row 3 is polled every 10 × refSpeedDef ms, while row 7 is marked
            /// invalid and set to 0. RefreshAlarmsLists then ignores the invalid row.
            /// </summary>
            public void EnableIfIndexInRange(uint totAlarm)
            {
                if (_index <= totAlarm)
                {
                    AlarmId.RefreshTimems = 10 * _t2sEth.refSpeedDef;
                    AlarmSource.RefreshTimems = 10 * _t2sEth.refSpeedDef;
                }
                else
                {
                    AlarmId.Valid = false;
                    AlarmId.RefreshTimems = 0;
                    AlarmSource.Valid = false;
                    AlarmSource.RefreshTimems = 0;
                }
            }
        }



        /// <summary>
        /// Per-phase AC output group. Its entries use OID columns 2 to 22 of the phase table with
        /// the phase index as suffix, and each refreshes every 10 × refSpeedDef ms.
        /// </summary>
        public class TsiOutputGroupSnmp : AcOutputGroup
        {
            T2SEth _t2sEth;
            uint _index;

            public EntryIntSNMP AvailablePowerRatioW;
            public EntryIntSNMP AvailablePowerRatioVA;
            public EntryIntSNMP InstalledPowerRatioW;
            public EntryIntSNMP InstalledPowerRatioVA;

            public EntryIntSNMP PinDc;
            public EntryIntSNMP PinAcW;
            public EntryIntSNMP PinAcVA;


            public EntryIntSNMP ModCfg;
            public EntryIntSNMP ModRed;
            public EntryIntSNMP ModSeen;
            public EntryIntSNMP ModOk;
            public EntryIntSNMP ModMo;
            public EntryIntSNMP ModKo;
            public EntryIntSNMP ModNT;

            public TsiOutputGroupSnmp(T2SEth t2sEth, uint snmpIndex)
            {
                _t2sEth = t2sEth;
                _index = snmpIndex;

                AvailablePowerRatioW = new EntryIntSNMP(_t2sEth, "Phase" + _index + "AvPowRatioW", "1.3.6.1.4.1.12551.4.1.2.2.1.2." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                AvailablePowerRatioVA = new EntryIntSNMP(_t2sEth, "Phase" + _index + "AvPowRatioVA", "1.3.6.1.4.1.12551.4.1.2.2.1.3." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                InstalledPowerRatioW = new EntryIntSNMP(_t2sEth, "Phase" + _index + "InstPowRatioW", "1.3.6.1.4.1.12551.4.1.2.2.1.4." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                InstalledPowerRatioVA = new EntryIntSNMP(_t2sEth, "Phase" + _index + "InstPowRatioVA", "1.3.6.1.4.1.12551.4.1.2.2.1.5." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };


                // Voltage uses no conversion, current uses the DivideBy100 converter, and
                // frequency uses the DivideBy10 converter.
                AcOutputVoltage = new EntryFloatSnmp(_t2sEth, "Phase" + _index + "Vout", "1.3.6.1.4.1.12551.4.1.2.2.1.6." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };
                AcOutputCurrent = new EntryFloatSnmp(_t2sEth, "Phase" + _index + "Iout", "1.3.6.1.4.1.12551.4.1.2.2.1.7." + snmpIndex, EntryFloatSnmp.FloatToIntDivideBy100)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                AcOutputFrequency = new EntryFloatSnmp(_t2sEth, "Phase" + _index + "Freq", "1.3.6.1.4.1.12551.4.1.2.2.1.8." + snmpIndex, EntryFloatSnmp.FloatToIntDivideBy10)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                //PinDC - -Pin_DC total DC input power
                PinDc = new EntryIntSNMP(_t2sEth, "Phase" + _index + "PinDc", "1.3.6.1.4.1.12551.4.1.2.2.1.9." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                //Pin_AC - AC input power
                PinAcW = new EntryIntSNMP(_t2sEth, "Phase" + _index + "PinACW", "1.3.6.1.4.1.12551.4.1.2.2.1.10." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                PinAcVA = new EntryIntSNMP(_t2sEth, "Phase" + _index + "PinACVA", "1.3.6.1.4.1.12551.4.1.2.2.1.11." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };
                //Pout_AC - Total AC output power in WATT
                AcOutputPowerW = new EntryFloatSnmp(_t2sEth, "Phase" + _index + "PoutACW", "1.3.6.1.4.1.12551.4.1.2.2.1.12." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                //<Pout_AC> - Total AC output power in VA
                AcOutputPowerVA = new EntryFloatSnmp(_t2sEth, "Phase" + _index + "PoutACVA", "1.3.6.1.4.1.12551.4.1.2.2.1.13." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };

                //Pmax - Available Power in WATT 
                AvailablePowerW = new EntryFloatSnmp(_t2sEth, "Phase" + _index + "AvPowW", "1.3.6.1.4.1.12551.4.1.2.2.1.14." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef,
                    FormatString = "F0"
                };

                //Pmax - Available Power in VA
                AvailablePowerVA = new EntryFloatSnmp(_t2sEth, "Phase" + _index + "AvPowVA", "1.3.6.1.4.1.12551.4.1.2.2.1.15." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef,
                    FormatString = "F0"
                };

                //PMax - Installed Power in WATT 
                InstalledPowerW = new EntryFloatSnmp(_t2sEth, "Phase" + _index + "InstPowW", "1.3.6.1.4.1.12551.4.1.2.2.1.16." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef,
                    FormatString = "F0"
                };

                //PMax - Installed Power in VA
                InstalledPowerVA = new EntryFloatSnmp(_t2sEth, "Phase" + _index + "InstPowVA", "1.3.6.1.4.1.12551.4.1.2.2.1.17." + snmpIndex, EntryFloatSnmp.FloatToIntNoConversion)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef,
                    FormatString = "F0"
                };

                // Module counters for the phase use columns 18 to 22 as the last five entries of
                // the row.
                ModCfg = new EntryIntSNMP(_t2sEth, "Phase" + _index + "ModCfg", "1.3.6.1.4.1.12551.4.1.2.2.1.18." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };
                ModRed = new EntryIntSNMP(_t2sEth, "Phase" + _index + "ModRed", "1.3.6.1.4.1.12551.4.1.2.2.1.19." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };
                ModSeen = new EntryIntSNMP(_t2sEth, "Phase" + _index + "ModSeen", "1.3.6.1.4.1.12551.4.1.2.2.1.20." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };
                ModOk = new EntryIntSNMP(_t2sEth, "Phase" + _index + "ModOk", "1.3.6.1.4.1.12551.4.1.2.2.1.21." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };
                ModNT = new EntryIntSNMP(_t2sEth, "Phase" + _index + "ModNT", "1.3.6.1.4.1.12551.4.1.2.2.1.22." + snmpIndex)
                {
                    RefreshTimems = 10 * _t2sEth.refSpeedDef
                };
            }
        }


        #endregion
    }
}
