/*
 * Polls a DC power-system controller of type CXCI or CXCM and feeds its readings into a site
 * DC-system proxy. The constructor creates the SNMP entries for bus, battery and rectifier-summary
 * values, registers trap OIDs, and builds 80 indexed alarms whose names and active states come
 * from SNMP table rows. RefreshData first refreshes the SNMP entries, then reads per-rectifier
 * details from an XML page over HTTP into DicoRectiers. TryToIntegrateInSite creates the proxy,
 * and UpdateDcSystemProxyVars copies the current entry values into it. UpdateDcSystemProxyVars
 * needs that proxy, so integration must succeed before it is called.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using ZalmeMex.Abstractions;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using static ZalmeMex.Entry.EntryDelegates;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;
using ZalmeMex.Helpers;
using Console = ZalmeMex.PrivenexConsole.PrivenexConsole;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanOpen.OdEntries;


namespace ZalmeMex.Devices.Ethernet.Telletia
{
    /// <summary>
    /// Acts as both the SNMP device and the integration point, through IManageMyIntegration, that
    /// binds the device to a DC system in the site inventory.
    /// </summary>
    public class EthernetSnmpDeviceCxcForDCSystem : EthernetSnmpDevice, IManageMyIntegration
    {
        #region Nested type: EntCXCRect

        /// <summary>
        /// Entry valueds specific to the Rectifiers connected to the CXC
        /// </summary>
        public class EntCxcRect : EntRectifer
        {
            /// <summary>
            /// Typed handles to the same objects that the constructor stores in the base
            /// SerialNumber, Model and DcOutputCurrent members, so writing Value here also changes
            /// what the base members expose.
            /// </summary>
            public EntString EntSerialNumber;
            public EntString EntModel;
            public EntFloatF1 EntDcOutputCurrent;


            /// <summary>
            /// Creates empty entries (empty strings, 0 current) and aliases them into the base
            /// members; a rectifier seen in the XML for the first time therefore starts from these
            /// defaults.
            /// </summary>
            public EntCxcRect()
            {
                EntSerialNumber = new EntString("");
                EntModel = new EntString("");
                EntDcOutputCurrent = new EntFloatF1(0f);
                SerialNumber = EntSerialNumber;
                Model = EntModel;
                DcOutputCurrent = EntDcOutputCurrent;
            }
        }

        #endregion

        /// <summary>
        /// Only these two type strings make CreateIfMatchDefault build this device; CXCM also
        /// selects the alternate XML path in RefreshWithHttpRequests.
        /// </summary>
        public const string TypeNameCXCI = "CXCI";
        public const string TypeNameCXCM = "CXCM";


        /// <summary>
        /// Dictionarry containing the information about the Rectifiers connected to the CXC
        /// </summary>
        public Dictionary<uint, EntCxcRect> DicoRectiers;

        /// <summary>
        /// Bus and battery scalar values read by SNMP; VBAT, VLOAD, IBAT and ILOAD all use the
        /// FloatToIntDivideBy100 conversion.
        /// </summary>
        public EntryFloatSnmp EntVBat;
        public EntryFloatSnmp EntVLoad;
        public EntryFloatSnmp EntIbat;
        public EntryFloatSnmp EntILoad;

        /// <summary>
        /// System major and minor alarm values, stored with IntToIntNoConversion; nothing else in
        /// this class reads them.
        /// </summary>
        public EntryIntSNMP EntSysMajorAlarm;
        public EntryIntSNMP EntSysMinorAlarm;

        /// <summary>
        /// Each name list pairs by position with the Active list that follows it, because every
        /// loop adds the name entry and then the active entry. The voltage pair also receives the
        /// battery, temperature, custom, misc and control rows, so it ends up holding 62 entries of
        /// each kind.
        /// </summary>
        public List<EntryStringSNMP> EntRectifierAlarmName = new List<EntryStringSNMP>();
        public List<EntryIntSNMP> EntRectifierAlarmActive = new List<EntryIntSNMP>();
        public List<EntryStringSNMP> EntDigAlarmName = new List<EntryStringSNMP>();
        public List<EntryIntSNMP> EntDigAlarmActive = new List<EntryIntSNMP>();
        public List<EntryStringSNMP> EntCurrAlarmName = new List<EntryStringSNMP>();
        public List<EntryIntSNMP> EntCurrAlarmActive = new List<EntryIntSNMP>();
        
        
        public List<EntryStringSNMP> EntVoltageAlarmName = new List<EntryStringSNMP>();
        public List<EntryIntSNMP> EntVoltageAlarmActive = new List<EntryIntSNMP>();
        
       
        public List<EntryStringSNMP> EntBattAlarmName = new List<EntryStringSNMP>();
        public List<EntryIntSNMP> EntBattAlarmActive = new List<EntryIntSNMP>();
        public List<EntryStringSNMP> SysCntrlName = new List<EntryStringSNMP>();
        public List<EntryIntSNMP> SysCntrlValue = new List<EntryIntSNMP>();

        /// <summary>
        /// Rectifier summary values read from consecutive rows 1 to 19 of a single SNMP table;
        /// UpdateDcSystemProxyVars uses some of them.
        /// </summary>
        public EntryFloatSnmp RectTotalRectifierCurrent;
        public EntryFloatSnmp RectAvgDCVoltage;
        public EntryFloatSnmp RectAvgACVoltage;
        public EntryIntSNMP RectNbrAcquiredRectifiers;
        public EntryIntSNMP RectNbrSourcingRectifiers;
        public EntryIntSNMP RectNbrFailedRectifiers;
        public EntryIntSNMP RectNbrMinorAlarmRectifiers;
        public EntryIntSNMP RectNbrComLostRectifiers;
        public EntryIntSNMP RectNbrACFailedRectifiers;
        public EntryIntSNMP RectNbrOutOfTolerance;
        public EntryIntSNMP RectNbrLockedOutRectifiers;
        public EntryIntSNMP RectNbrEqualizeRectifiers;
        public EntryIntSNMP RectNbrCurrentLimitRectifiers;
        public EntryIntSNMP RectNbrPowerLimitRectifiers;
        public EntryIntSNMP RectNbrFanFailedRectifiers;
        public EntryIntSNMP RectNbrPowerSavingRectifiers;
        public EntryFloatSnmp RectAvgACPhaseR;
        public EntryFloatSnmp RectAvgACPhaseS;
        public EntryFloatSnmp RectAvgACPhaseT;



        /// <summary>
        /// The only entries with an explicit refresh period: BAT_T refreshes every refSpeedDef
        /// (1000) and Autonomy every refSpeedDef * 10 (10000). All other entries keep the base
        /// default.
        /// </summary>
        public EntryFloatSnmp EntPsBatTemperature;
        public EntryFloatSnmp EntPsRemainBattTime;

        /// <summary>
        /// Base refresh period in milliseconds used by the constructor for the two battery entries;
        /// the constructor reads it after the field initializer has run, so changing it here
        /// changes both periods.
        /// </summary>
        private int refSpeedDef = 1000;
        /// <summary>
        /// Every alarm the constructor creates, keyed by the id given to ElementAlarm;
        /// AddToAlarmTableDcSystemRelated links all of them to an equipment.
        /// </summary>
        readonly IdKeyedCollectionOfElements<ElementAlarm> _tableAlarmDevice = new IdKeyedCollectionOfElements<ElementAlarm>();

        #region Factory and reference

        public override string GetDevReferenceName()
        {
            return DeviceInfoEth.Type;
        }

        /// <summary>
        /// Factory hook; returns null for any other type so the caller can try other device
        /// classes.
        /// </summary>
        public new static EthernetDevice CreateIfMatchDefault(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
        {
            if (deviceInfoEth.Type == EthernetSnmpDeviceCxcForDCSystem.TypeNameCXCI || deviceInfoEth.Type == EthernetSnmpDeviceCxcForDCSystem.TypeNameCXCM)
            {
                return new EthernetSnmpDeviceCxcForDCSystem(deviceInfoEth, ethDevMgr);
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Entry objects receive this device as their first argument and are created during
        /// construction, before InitProxy runs.
        /// </summary>
        public EthernetSnmpDeviceCxcForDCSystem(DeviceInfoEth devInfoSNMP, EthDevMgr ethDevMgr)
            : base(devInfoSNMP, ethDevMgr)
        {
            #region CXC Variables
            DicoRectiers = new Dictionary<uint, EntCxcRect>();

            // Each SNMP entry gets a key, a scalar OID ending in .0 and a value conversion.
            EntVBat = new EntryFloatSnmp(this, "VBAT", "1.3.6.1.4.1.7309.4.1.1.1.0", EntryFloatSnmp.FloatToIntDivideBy100);
            EntVLoad = new EntryFloatSnmp(this, "VLOAD", "1.3.6.1.4.1.7309.4.1.1.2.0", EntryFloatSnmp.FloatToIntDivideBy100);
            EntIbat = new EntryFloatSnmp(this, "IBAT", "1.3.6.1.4.1.7309.4.1.1.3.0", EntryFloatSnmp.FloatToIntDivideBy100);
            EntILoad = new EntryFloatSnmp(this, "ILOAD", "1.3.6.1.4.1.7309.4.1.1.4.0", EntryFloatSnmp.FloatToIntDivideBy100);

            EntSysMajorAlarm = new EntryIntSNMP(this, "MajorAlarm", "1.3.6.1.4.1.7309.4.1.1.5.0",EntryIntSNMP.IntToIntNoConversion);
            EntSysMinorAlarm = new EntryIntSNMP(this, "MinorAlarm", "1.3.6.1.4.1.7309.4.1.1.6.0", EntryIntSNMP.IntToIntNoConversion);

            // These two OIDs are rows 6 and 7 of a different table than the rectifier summary rows
            // that follow.
            EntPsBatTemperature = new EntryFloatSnmp(this, "BAT_T", "1.3.6.1.4.1.7309.4.1.6.2.2.1.3.6", EntryFloatSnmp.FloatToIntDivideBy100) { RefreshTimems = refSpeedDef };
            EntPsRemainBattTime = new EntryFloatSnmp(this, "Autonomy", "1.3.6.1.4.1.7309.4.1.6.2.2.1.3.7", EntryFloatSnmp.FloatToIntNoConversion) { RefreshTimems = refSpeedDef * 10 };

            // Rows 1 to 3 and 17 to 19 are floats; rows 4 to 16 are counts read with the
            // EntryIntSNMP default conversion.
            RectTotalRectifierCurrent = new EntryFloatSnmp(this, "TotRectCurr", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.1", EntryFloatSnmp.FloatToIntDivideBy100);
            RectAvgDCVoltage = new EntryFloatSnmp(this, "AvgDCVoltage", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.2", EntryFloatSnmp.FloatToIntDivideBy100);
            RectAvgACVoltage = new EntryFloatSnmp(this, "AvgAcVoltage", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.3", EntryFloatSnmp.FloatToIntDivideBy100);
            RectNbrAcquiredRectifiers = new EntryIntSNMP(this, "NbrAcquRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.4");
            RectNbrSourcingRectifiers = new EntryIntSNMP(this, "NbrSourcingRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.5");
            RectNbrFailedRectifiers = new EntryIntSNMP(this, "NbrFailRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.6");
            RectNbrMinorAlarmRectifiers = new EntryIntSNMP(this, "NbrMinAlRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.7");
            RectNbrComLostRectifiers = new EntryIntSNMP(this, "NbrComLostRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.8");
            RectNbrACFailedRectifiers = new EntryIntSNMP(this, "NbrACFailRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.9");
            RectNbrOutOfTolerance = new EntryIntSNMP(this, "NbrOutOfTolRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.10");
            RectNbrLockedOutRectifiers = new EntryIntSNMP(this, "NbrLockedOutRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.11");
            RectNbrEqualizeRectifiers = new EntryIntSNMP(this, "NbrEqualizeRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.12");
            RectNbrCurrentLimitRectifiers = new EntryIntSNMP(this, "NbrCurrentLimitRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.13");
            RectNbrPowerLimitRectifiers = new EntryIntSNMP(this, "NbrPowerLimitRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.14");
            RectNbrFanFailedRectifiers = new EntryIntSNMP(this, "NbrFanFailedRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.15");
            RectNbrPowerSavingRectifiers = new EntryIntSNMP(this, "NbrPowerSavingRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.16");
            RectAvgACPhaseR = new EntryFloatSnmp(this, "AvgACPhaseR", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.17", EntryFloatSnmp.FloatToIntNoConversion);
            RectAvgACPhaseS = new EntryFloatSnmp(this, "AvgACPhaseS", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.18", EntryFloatSnmp.FloatToIntNoConversion);
            RectAvgACPhaseT = new EntryFloatSnmp(this, "AvgACPhaseT", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.19", EntryFloatSnmp.FloatToIntNoConversion);
            #endregion
            #region SNMP Traps Oids
            // The trap OID objects are not stored in fields. Two have names; the other nine are
            // registered with an empty name, for trap numbers 3 to 11.
            new SNMPTrapOid(this, "dcPwrSysAlarmActiveTrap", "1.3.6.1.4.1.7309.4.1.3.0.1");
            new SNMPTrapOid(this, "dcPwrSysAlarmClearedTrap", "1.3.6.1.4.1.7309.4.1.3.0.2");
            new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.3");
            new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.4");
            new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.5");
            new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.6");
            new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.7");
            new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.8");
            new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.9");
            new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.10");
            new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.11");
            #endregion
            #region Rectifier alarms
            // Each alarm loop follows the same pattern: the name OID ends in column 4 and the
            // active OID in column 3 of the same table, indexed by i. Alarm ids here are 1 to 8.
            for (uint i = 1; i <= 8; i++)
            {
                var alname = new EntryStringSNMP(this, "RectAlName" + i, "1.3.6.1.4.1.7309.4.1.5.1.2.1.4." + i);
                this.EntRectifierAlarmName.Add(alname);
                EntryIntSNMP alactive = new EntryIntSNMP(this, "RectAltActive" + i, "1.3.6.1.4.1.7309.4.1.5.1.2.1.3." + i);
                EntRectifierAlarmActive.Add(alactive);
                // The alarm is raised while the active entry is non-zero. alactive and ea are
                // declared inside the loop, so each lambda captures its own iteration's objects
                // rather than the last ones created.
                var ea = new ElementAlarm(
                    LinkableElements,
                    i,
                    alname.Key, 
                    CStrGeneric.Converters,
                    SomeEnum.SeverityType.Warning,
                    0,
                    () => alactive.Value != 0,
                    "");
                _tableAlarmDevice.Add(ea);
                // When the name entry refreshes, the alarm's display name is replaced with the
                // result of StrPtr.GetUpdatedIfDifferent, so the label follows the name text read
                // from the device.
                alname.OnRefreshedUintDelegate = () => { ea.NamePtr = StrPtr.GetUpdatedIfDifferent(alname.ValueString, ea.NamePtr); };
            }
            #endregion
            #region Digital Alarms
            // The offset keeps ids unique across categories. For example, digital alarm i = 3 gets
            // id 20 + 3 = 23, and the full digital range is 21 to 28.
            uint offsetIndex = 20;
            for (uint i = 1; i <= 8; i++)
            {
                var alname = new EntryStringSNMP(this, "DigAlName" + i, "1.3.6.1.4.1.7309.4.1.5.2.2.1.4." + i);
                EntDigAlarmName.Add(alname);
                EntryIntSNMP alactive = new EntryIntSNMP(this, "DigAlActive" + i, "1.3.6.1.4.1.7309.4.1.5.2.2.1.3." + i);
                EntDigAlarmActive.Add(alactive);
                var ea = new ElementAlarm(
                    LinkableElements,
                    (uint)(offsetIndex + i),
                    alname.Key,
                    CStrGeneric.DigitalInput,
                    SomeEnum.SeverityType.Warning,
                    0,
                    () => alactive.Value != 0,
                    "");
                _tableAlarmDevice.Add(ea);
                alname.OnRefreshedUintDelegate = () => { ea.NamePtr = StrPtr.GetUpdatedIfDifferent(alname.ValueString, ea.NamePtr); };
            }
            #endregion
            #region Current Alarms
             // Current alarm ids are 31 and 32.
             offsetIndex = 30;
            for (uint i = 1; i <= 2; i++)
            {
                var alname = new EntryStringSNMP(this, "CurrAlName" + i, "1.3.6.1.4.1.7309.4.1.5.3.2.1.4." + i);
                EntCurrAlarmName.Add(alname);
                EntryIntSNMP alactive = new EntryIntSNMP(this, "CurrAlActive" + i, "1.3.6.1.4.1.7309.4.1.5.3.2.1.3." + i);
                EntCurrAlarmActive.Add(alactive);
                var ea = new ElementAlarm(
                LinkableElements,
                (uint)(offsetIndex + i),
                alname.Key,
                CStrGeneric.Current,
                SomeEnum.SeverityType.Warning,
                0,
                () => alactive.Value != 0,
                "");
                _tableAlarmDevice.Add(ea);
                alname.OnRefreshedUintDelegate = () => { ea.NamePtr = StrPtr.GetUpdatedIfDifferent(alname.ValueString, ea.NamePtr); };
            }
            #endregion
            #region Voltage Alarms

             // Voltage alarm ids are 41 to 51, which leaves 52 to 60 unused before the battery
             // block.
             offsetIndex = 40;
            for (uint i = 1; i <= 11; i++)
            {
                var alname = new EntryStringSNMP(this, "VoltAlName" + i, "1.3.6.1.4.1.7309.4.1.5.4.2.1.4." + i);
                this.EntVoltageAlarmName.Add(alname);
                EntryIntSNMP alactive = new EntryIntSNMP(this, "VoltAltActive" + i, "1.3.6.1.4.1.7309.4.1.5.4.2.1.3." + i);
                EntVoltageAlarmActive.Add(alactive);
                var ea = new ElementAlarm(
                LinkableElements,
                (uint)(offsetIndex + i),
                alname.Key,
                CStrGeneric.Voltage,
                SomeEnum.SeverityType.Warning,
                0,
                () => alactive.Value != 0,
                "");
                _tableAlarmDevice.Add(ea);
                alname.OnRefreshedUintDelegate = () => { ea.NamePtr = StrPtr.GetUpdatedIfDifferent(alname.ValueString, ea.NamePtr); };
            }
            #endregion
            #region SysBatt Alarms
             // Battery alarm ids are 61 to 66, and these entries are appended to the voltage name
             // and active lists.
             offsetIndex = 60;
            for (uint i = 1; i <= 6; i++)
            {
                var alname = new EntryStringSNMP(this, "SysBattAlName" + i, "1.3.6.1.4.1.7309.4.1.5.5.2.1.4." + i);
                this.EntVoltageAlarmName.Add(alname);
                EntryIntSNMP alactive = new EntryIntSNMP(this, "SysBattAlActive" + i, "1.3.6.1.4.1.7309.4.1.5.5.2.1.3." + i);
                EntVoltageAlarmActive.Add(alactive);
                var ea = new ElementAlarm(
                LinkableElements,
                (uint)(offsetIndex + i),
                alname.Key,
                CStrGeneric.Battery,
                SomeEnum.SeverityType.Warning,
                0,
                () => alactive.Value != 0,
                "");
                _tableAlarmDevice.Add(ea);
                alname.OnRefreshedUintDelegate = () => { ea.NamePtr = StrPtr.GetUpdatedIfDifferent(alname.ValueString, ea.NamePtr); };
            }
            #endregion
            #region System Temperature Alarms
             // Temperature alarm ids are 71 to 75.
             offsetIndex = 70;
            for (uint i = 1; i <= 5; i++)
            {
                var alname = new EntryStringSNMP(this, "SysTempAlName" + i, "1.3.6.1.4.1.7309.4.1.5.6.2.1.4." + i);
                this.EntVoltageAlarmName.Add(alname);
                EntryIntSNMP alactive = new EntryIntSNMP(this, "SysTempAlActive" + i, "1.3.6.1.4.1.7309.4.1.5.6.2.1.3." + i);
                EntVoltageAlarmActive.Add(alactive);
                var ea = new ElementAlarm(
                LinkableElements,
                (uint)(offsetIndex + i),
                alname.Key,
                CStrGeneric.Temperature,
                SomeEnum.SeverityType.Warning,
                0,
                () => alactive.Value != 0,
                "");
                _tableAlarmDevice.Add(ea);
                alname.OnRefreshedUintDelegate = () => { ea.NamePtr = StrPtr.GetUpdatedIfDifferent(alname.ValueString, ea.NamePtr); };
            }
            #endregion
            #region System Custom Alarms
             // Custom alarm ids are 81 to 100 (20 rows). The next offset is 110, so there is no
             // overlap.
             offsetIndex = 80;
            for (uint i = 1; i <= 20; i++)
            {
                var alname = new EntryStringSNMP(this, "SysCustomAlName" + i, "1.3.6.1.4.1.7309.4.1.5.7.2.1.4." + i);
                this.EntVoltageAlarmName.Add(alname);
                EntryIntSNMP alactive = new EntryIntSNMP(this, "SysCustomAlActive" + i, "1.3.6.1.4.1.7309.4.1.5.7.2.1.3." + i);
                EntVoltageAlarmActive.Add(alactive);
                var ea = new ElementAlarm(
                LinkableElements,
                (uint)(offsetIndex + i),
                alname.Key,
                CStrGeneric.Custom,
                SomeEnum.SeverityType.Warning,
                0,
                () => alactive.Value != 0,
                "");
                _tableAlarmDevice.Add(ea);
                alname.OnRefreshedUintDelegate = () => { ea.NamePtr = StrPtr.GetUpdatedIfDifferent(alname.ValueString, ea.NamePtr); };
            }
            #endregion
            #region System Misc Alarms
             // Misc alarm ids are 111 to 117.
             offsetIndex = 110;
            for (uint i = 1; i <= 7; i++)
            {
                var alname = new EntryStringSNMP(this, "SysMiscAlName" + i, "1.3.6.1.4.1.7309.4.1.5.8.2.1.4." + i);
                this.EntVoltageAlarmName.Add(alname);
                EntryIntSNMP alactive = new EntryIntSNMP(this, "SysMiscAlActive" + i, "1.3.6.1.4.1.7309.4.1.5.8.2.1.3." + i);
                EntVoltageAlarmActive.Add(alactive);
                var ea = new ElementAlarm(
                LinkableElements,
                (uint)(offsetIndex + i),
                alname.Key,
                CStrGeneric.Miscellaneous,
                SomeEnum.SeverityType.Warning,
                0,
                () => alactive.Value != 0,
                "");
                _tableAlarmDevice.Add(ea);
                alname.OnRefreshedUintDelegate = () => { ea.NamePtr = StrPtr.GetUpdatedIfDifferent(alname.ValueString, ea.NamePtr); };
            }
            #endregion
            #region System Control Alarms
             // Control alarm ids are 121 to 133, the highest id in the table.
             offsetIndex = 120;
            for (uint i = 1; i <= 13; i++)
            {
                var alname = new EntryStringSNMP(this, "SysCtrlAlName" + i, "1.3.6.1.4.1.7309.4.1.5.9.2.1.4." + i);
                this.EntVoltageAlarmName.Add(alname);
                EntryIntSNMP alactive = new EntryIntSNMP(this, "SysCtrlAlActive" + i, "1.3.6.1.4.1.7309.4.1.5.9.2.1.3." + i);
                EntVoltageAlarmActive.Add(alactive);
                var ea = new ElementAlarm(
                LinkableElements,
                (uint)(offsetIndex + i),
                alname.Key,
                CStrGeneric.Control,
                SomeEnum.SeverityType.Warning,
                0,
                () => alactive.Value != 0,
                "");
                _tableAlarmDevice.Add(ea);
                alname.OnRefreshedUintDelegate = () => { ea.NamePtr = StrPtr.GetUpdatedIfDifferent(alname.ValueString, ea.NamePtr); };
            }
            #endregion
            InitProxy();
        }

        private void InitProxy()
        {
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Method provided to the Proxy to be call when a DCSYSTEM_Rectifier is created linked to the CXC
        /// to add its specific alarm's into the proxy's alarm table
        ///  </summary>
        /// <param name="equ"></param>
        public void AddToAlarmTableDcSystemRelated(Equipment equ)
        {
            //Alarm's link to the proxy
            foreach (ElementAlarm elements in _tableAlarmDevice)
            {
                // Applies to every alarm in the table, whatever its category; calling this twice
                // with the same equipment links each alarm again.
                elements.LinkWithEquipment(equ);
            }
        }
        #endregion

        #region Device Proxy


        /// <summary>
        /// Set only by TryToIntegrateInSite when an energy system exists; until then it stays null.
        /// </summary>
        ProxyDcSystemRectCxc _proxy;

        /// <summary>
        /// When the inventory has no energy system, this returns false and leaves _proxy unset.
        /// Otherwise it asks for a new DC system and binds it to this device.
        /// </summary>
        public override bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {
            if (inventoryMgr.EnergySystem != null)
            {
                // A new DC system is requested on each successful call, so calling this more than
                // once creates and binds another one.
                DcSystem dcSystem = inventoryMgr.GetNewDCSystem();
                _proxy = ProxyDcSystemRectCxc.BindWithDcSystem(dcSystem, this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used when the device is removed
        /// i.e. site inventory has been done and the eqpt is not present anymore
        /// </summary>
        /// <returns>true if the Proxy can be deleted</returns>
        public override bool ManageRemoval()
        {
            // Always allows the proxy to be deleted, with no cleanup of _proxy or of the alarm
            // links.
            return true;
        }

        /// <summary>
        /// Serial, software and extra info are reported as empty strings for this device.
        /// </summary>
        public override string GetSerial()
        {
            return "";
        }
        public override string GetSoftware()
        {
            return "";
        }
        public override string GetExtraInfo()
        {
            return "";
        }

        public override void RefreshSlow()
        {

        }



        /// <summary>
        /// The SNMP refresh runs before the HTTP read; both run on every call, and the HTTP step
        /// blocks for up to its timeout.
        /// </summary>
        public override void RefreshData()
        {
            RefreshSnmpEntries();

            RefreshWithHttpRequests();
        }


        public void RefreshWithHttpRequests()
        {
            // CXCM serves the live data under /xml/livedata.xml?0, while CXCI serves it at
            // /livedata.xml?0.
            string devicePath = (DeviceInfoEth.Type == EthernetSnmpDeviceCxcForDCSystem.TypeNameCXCM) ? "/xml/livedata.xml?0" : "/livedata.xml?0";
            // Basic-auth GET with a 2000 timeout. Any status other than OK skips the whole update
            // and leaves DicoRectiers unchanged.
            var response = WebRequestSimple.GetSimpleBasicAuth("http://" + DeviceInfoEth.IpAddress + devicePath, "Admin", "<password>", 2000);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                try
                {
                    // Any exception from here on, such as malformed XML or a Rectifier node
                    // missing one of attributes A to G, is caught below; it stops processing of
                    // the remaining rows, but rows already applied stay applied.
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(response.Response);

                    // Each Rectifier node is one table row, and its attributes A to G are the
                    // columns: A serial, B output current, D module address, F module type.
                    var xnl = xmlDoc.DocumentElement.SelectNodes("/data/Rectifier");
                    for (int i = 0; i < xnl.Count; i++)
                    {
                        var f = xnl[i];
                        string strSerNbr = f.Attributes["A"].InnerText;
                        string strOutputCurrent = f.Attributes["B"].InnerText;
                        string strACbreakerOn = f.Attributes["C"].InnerText;
                        string strModuleAddr = f.Attributes["D"].InnerText;
                        string strModuleState = f.Attributes["E"].InnerText;
                        string strModuleType = f.Attributes["F"].InnerText;
                        var strModuleAlarms = f.Attributes["G"].InnerText;

                        // The first row must be a header whose A column is the text "Serial
                        // Number"; otherwise the response is ignored. With only a header row,
                        // nothing is written.
                        if (i == 0) //verification of the header validity
                        {
                            if (strSerNbr == "Serial Number")  //Serial number 'string' just a verification that this is the header line
                            {
                                continue;                           //its ok we can continue
                            }
                            else                                    // Not the header line !!!
                            {
                                break;                              //invalid we leave
                            }
                        }

                        uint moduleAddr = 0;
                        // Rows whose D column is not an unsigned integer are skipped silently. For
                        // example, D = "5" updates the entry for key 5.
                        if (SomeFunctions.TryParseAndWriteUInt(strModuleAddr, ref moduleAddr, 0, uint.MaxValue) == true)
                        {
                            // Entries are added the first time an address appears and are never
                            // removed, so a rectifier that disappears from the XML keeps its last
                            // values.
                            if (DicoRectiers.ContainsKey(moduleAddr) == false)
                            {
                                DicoRectiers.Add(moduleAddr, new EntCxcRect());
                            }
                            var ent = DicoRectiers[moduleAddr];
                            ent.EntModel.Value = strModuleType;
                            ent.EntSerialNumber.Value = strSerNbr;

                            // If B does not parse as a float, the previous output current is kept,
                            // while model and serial have already been overwritten.
                            float curr = 0;
                            if (SomeFunctions.TryParseAndWriteFloat(strOutputCurrent, ref curr, float.MinValue, float.MaxValue) == true)
                            {
                                ent.EntDcOutputCurrent.Value = curr;
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Logs and swallows the exception so the next RefreshData call tries again.
                    Logger.Exception(exp);
                }

            }
        }

        /// <summary>
        /// Requires a bound proxy; _proxy is null until TryToIntegrateInSite succeeds. Voltage must
        /// be updated before any power is computed, because all three power values use
        /// dcoutput.Voltage.
        /// </summary>
        public void UpdateDcSystemProxyVars()
        {
            var dcoutput = _proxy.MyDcOutput;
            var battery = _proxy.MyBattery;

              // DC Output
            dcoutput.Voltage.UpdateFrom(RectAvgDCVoltage);
            dcoutput.Current.UpdateFrom(RectTotalRectifierCurrent);
            // Output power is average DC voltage times total rectifier current; for example, 54.0
            // × 20.0 = 1080.
            dcoutput.Power.Value = dcoutput.Voltage.Value * dcoutput.Current.Value;

            // Load
            dcoutput.CurrentLoad.UpdateFrom(EntILoad);
            // Load power reuses the rectifier average voltage rather than EntVLoad; for example,
            // ILOAD 15.0 at 54.0 gives 810.
            dcoutput.PowerLoad.Value = dcoutput.CurrentLoad.Value * dcoutput.Voltage.Value;

            // Battery
            battery.Current.UpdateFrom(EntIbat);
            battery.Temperature.UpdateFrom(EntPsBatTemperature);
            // Battery power uses the same bus voltage, so it carries the sign of the battery
            // current; for example, -2.0 × 54.0 = -108.
            battery.Power.Value = battery.Current.Value * dcoutput.Voltage.Value;

            // DC API
            _proxy.CalculatedMinutesAutonomy.Value = EntPsRemainBattTime.Value;
            // The DC mode is set to Float on every call, whatever the device reports.
            _proxy.MyDcMode.Value = SomeEnum.DCMode.Float;

            // ACI API
            _proxy.Phase1Voltage.UpdateFrom(RectAvgACPhaseR);
            // Phases R, S and T map to proxy phases 1, 2 and 3 in that order.
            _proxy.Phase2Voltage.UpdateFrom(RectAvgACPhaseS);
            _proxy.Phase3Voltage.UpdateFrom(RectAvgACPhaseT);
            _proxy.AverageAcMainsVoltage.UpdateFrom(RectAvgACVoltage);


            // Rectifier
            _proxy.NumberRectPresent.UpdateFrom(RectNbrAcquiredRectifiers);
            // Present, active and absent counts come from the acquired, sourcing and
            // communication-lost rectifier counts; failed and other counts are not passed on.
            _proxy.NumberRectActive.UpdateFrom(RectNbrSourcingRectifiers);
            _proxy.NumberRectAbsent.UpdateFrom(RectNbrComLostRectifiers);
        }

        #endregion
    }
}
