/*
 * Exposes a battery string to the rest of the program as a proxy that publishes the string's
 * state, measurements, free-text details and alarms as numbered table elements. A smart battery
 * (BMS) device can be attached afterwards. RefreshSlow then copies its valid voltage, current and
 * cell temperature readings into the proxy's own entries and works out a summary state. The static
 * helpers link a newly found serial or Ethernet Modbus device to matching site equipment, creating
 * that equipment or a proxy when needed, and register standard BMS elements and alarms on a given
 * equipment. A separate helper forces a device's link removal when the link belongs to an energy
 * system.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Abstractions;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using static ZalmeMex.Entry.EntryDelegates;
using ZalmeMex.Features.Ethernet.DevModbus;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Inventory;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// Pairs one BatteryString with its measurement, alarm and description entries. Instances come
    /// only from BindWithBatteryString, because the constructor is private.
    /// </summary>
    public class ProxyBatteryStringNg : ProxyEquipment, IProxyBattery
    {
        /// <summary>
        /// Summary state shown as element 1 of the data table. UpdateState chooses it from the BMS
        /// alarms, the local breaker alarm and the equipment's alarm severity.
        /// </summary>
        public enum BatState
        {
            Unknown = 0,
            Ok = 1,
            Warning = 2,
            Error = 3,
            Disconnected = 4
        }

        /// <summary>
        /// Gives every BatState value its display string. EntBatState is built over this table, so
        /// any new enum member needs an entry here too.
        /// </summary>
        public static readonly Dictionary<BatState, IStrPtr> DicoBatState = new Dictionary<BatState, IStrPtr>()
        {
            {BatState.Unknown, CStrGeneric.Unknown},
            {BatState.Disconnected, CStrGeneric.Disconnected},
            {BatState.Error, CStrGeneric.Error},
            {BatState.Warning, CStrGeneric.Warning},
            {BatState.Ok, CStrGeneric.Ok}
        };

        /// <summary>
        /// Starts at Unknown and changes only when UpdateState runs, which happens on each
        /// RefreshSlow.
        /// </summary>
        public readonly EntStringEnum<BatState> EntBatState;

        /// <summary>
        /// Free-text fields that all start as empty strings. InitTableDescription publishes them as
        /// description elements 1 to 5.
        /// </summary>
        private EntStringCf _batteryId;
        private EntStringCf _manufacturer;
        private EntStringCf _model;
        private EntStringCf _dateCode;
        private EntStringCf _comments;

        /// <summary>
        /// Kept so other code can reach the voltage data element. It is only set once InitTableData
        /// has run.
        /// </summary>
        public ElementData EdBatVoltage;
        /// <summary>
        /// Kept because MidpointUnbalanceAlarm reads its IsOn flag to apply hysteresis, so
        /// InitTableAlarm must have run before that alarm is evaluated.
        /// </summary>
        public ElementAlarm EaBatteryMidpointUnbalance;

        /// <summary>
        /// The proxy's own measurement entries. Voltage, current and temperature can be overwritten
        /// from the smart battery in RefreshSlow; the midpoint voltage is never fed there and
        /// relies on whatever is assigned through its property.
        /// </summary>
        private IEntryFloatR _entVoltage;
        private IEntryFloatR _entCurrent;
        private IEntryFloatR _entTemperature;
        private IEntryFloatR _entVoltageMidpoint;
        /// <summary>
        /// Both start as false. They raise an alarm only while their entry state is Valid and their
        /// value is true.
        /// </summary>
        private IEntryBoolR _entFuseOpen;
        private IEntryBoolR _entBreakerOpen;

        /// <summary>
        /// Stays null until an integration helper assigns a device. While it is null, RefreshSlow
        /// leaves the measurements untouched and UpdateState skips the BMS alarm checks.
        /// </summary>
        private ISmartBattery _smartBattery;

        /// <summary>
        /// Neither value is set in the constructor. While either is null, the midpoint unbalance
        /// alarm never raises.
        /// </summary>
        private EntFloatCf _midpointUnbalanceThreshold;
        private EntFloatCf _midpointUnbalanceHysteresis;

        public ISmartBattery SmartBattery
        {
            get { return _smartBattery; }
            set { _smartBattery = value; }
        }

        public EntFloatCf MidpointUnbalanceThreshold
        {
            get { return _midpointUnbalanceThreshold; }
            set { _midpointUnbalanceThreshold = value; }
        }

        public EntFloatCf MidpointUnbalanceHysteresis
        {
            get { return _midpointUnbalanceHysteresis; }
            set { _midpointUnbalanceHysteresis = value; }
        }

        /// <summary>
        /// Reports the bound equipment's id rather than keeping an id of its own.
        /// </summary>
        public uint Id
        {
            get { return BindedEqu.Id; }
        }

        /// <summary>
        /// Builds every entry before linking itself to the string. That way the string already
        /// holds a fully built proxy when its tables are created.
        /// </summary>
        private ProxyBatteryStringNg(BatteryString bs)
            : base(bs)
        {
            EntBatState = new EntStringEnum<BatState>(BatState.Unknown, DicoBatState);
            _batteryId = new EntStringCf("");
            _manufacturer = new EntStringCf("");
            _model = new EntStringCf("");
            _dateCode = new EntStringCf("");
            _comments = new EntStringCf("");

            // The name and format text given to each reading are passed straight to the entry; no
            // owner object is given (null).
            _entVoltage = new EntFloatR(null, "BatVolt", "F2");
            _entCurrent = new EntFloatR(null, "Current", "F1");
            _entTemperature = new EntFloatR(null, "BatTemp", "F1");
            _entVoltageMidpoint = new EntFloatR(null, "BatVoltMidpoint", "F2");

            _entFuseOpen = new EntBoolR(false);
            _entBreakerOpen = new EntBoolR(false);

            // Set before InitTableAll so that anything reached during table creation through
            // bs.ProxyBat finds this instance rather than a previous one or null.
            bs.ProxyBat = this;

            // Table creation is triggered here, so creating a proxy also registers its elements on
            // the string.
            bs.InitTableAll();
        }

        /// <summary>
        /// Periodic update. It pulls BMS readings into the proxy's entries first, then recomputes
        /// the summary state from current alarms.
        /// </summary>
        public override void RefreshSlow()
        {
            if (SmartBattery != null)
            {
                // A smart entry that is missing or not Valid is skipped, so the proxy keeps its
                // previous reading instead of taking a stale or unset one.
                if (SmartBattery.EntSmartBatVoltage != null && SmartBattery.EntSmartBatVoltage.Valid)
                {
                    EntVoltage.UpdateFrom(SmartBattery.EntSmartBatVoltage);
                }

                if (SmartBattery.EntSmartCurrent != null && SmartBattery.EntSmartCurrent.Valid)
                {
                    EntCurrent.UpdateFrom(SmartBattery.EntSmartCurrent);
                }

                if (SmartBattery.EntSmartTemperatureCell != null && SmartBattery.EntSmartTemperatureCell.Valid)
                {
                    EntTemperature.UpdateFrom(SmartBattery.EntSmartTemperatureCell);
                }
            }

            // Runs whether or not a smart battery is attached, so the state also follows the local
            // breaker alarm and the equipment severity.
            UpdateState();
        }

        /// <summary>
        /// Checks causes in strict priority and returns on the first match. BMS communication
        /// failure gives Unknown; a BMS tripped breaker or the local breaker alarm gives
        /// Disconnected; Critical or Major severity gives Error; Minor or Warning gives Warning;
        /// anything else gives Ok.
        /// </summary>
        private void UpdateState()
        {
            //1) BatteryBMS.Alarms.GlobalCommunicationFailure = True
            //2) BatteryBMS.Alarms.GlobalTrippedBreaker = True
            if (SmartBattery != null && SmartBattery.BmsAlarms != null)
            {
                var alarms = SmartBattery.BmsAlarms;
                if (alarms.EntGlobalCommunicationFailure != null && alarms.EntGlobalCommunicationFailure.Value)
                {
                    EntBatState.Value = BatState.Unknown; //Unknown because we have no more information
                    return;
                }
                if (alarms.EntGlobalTrippedBreaker != null && alarms.EntGlobalTrippedBreaker.Value)
                {
                    EntBatState.Value = BatState.Disconnected;
                    return;
                }
            }

            // Checked before the severity switch, so an open breaker shows as Disconnected
            // whatever severity the equipment reports.
            if (BreakerAlarm())
            {
                EntBatState.Value = BatState.Disconnected;
                return;
            }

            // Any severity not listed here, including none at all, falls through to Ok.
            switch (BindedEqu.MyAlarmSeverityType)
            {
                case SomeEnum.SeverityType.Critical:
                case SomeEnum.SeverityType.Major:
                    EntBatState.Value = BatState.Error;
                    return;
                case SomeEnum.SeverityType.Minor:
                case SomeEnum.SeverityType.Warning:
                    EntBatState.Value = BatState.Warning;
                    return;
            }

            EntBatState.Value = BatState.Ok;
        }

        /// <summary>
        /// The only way to create a proxy. The constructor also stores the new proxy in bs.ProxyBat
        /// and builds the string's tables.
        /// </summary>
        public static ProxyBatteryStringNg BindWithBatteryString(BatteryString bs)
        {
            return new ProxyBatteryStringNg(bs);
        }

        /// <summary>
        /// Element ids 1 to 5 are fixed, one per free-text field, under the Information group.
        /// </summary>
        public override void InitTableDescription()
        {
            new ElementDescription(BindedEqu, 1, CStrGeneric.BatteryId, CStrGeneric.Information, null, _batteryId,
                "A free text zone to store the Battery Id");
            new ElementDescription(BindedEqu, 2, CStrGeneric.Manufacturer, CStrGeneric.Information, null, _manufacturer,
                "A free text zone to store the Battery Manufacturer");
            new ElementDescription(BindedEqu, 3, CStrGeneric.Model, CStrGeneric.Information, null, _model,
                "A free text zone to store the Battery Model");
            new ElementDescription(BindedEqu, 4, CStrGeneric.DateCode, CStrGeneric.Information, null, _dateCode,
                "A free text zone to store the Battery Date Code");
            new ElementDescription(BindedEqu, 5, CStrGeneric.Comments, CStrGeneric.Information, null, _comments,
                "A free text zone to store comments on the Battery");
        }

        /// <summary>
        /// Data ids here are 1, 5, 6, 11 and 21. The state is not recorded by default, while all
        /// four measurements are.
        /// </summary>
        public override void InitTableData()
        {
            new ElementData(BindedEqu, 1, CStrGeneric.State, CStrGeneric.Global, null, Unit.NoneString, EntBatState,
                RecordMode.DisabledByDefault);

            // The entry is read at this moment, so replacing EntVoltage through its setter after
            // table creation leaves this element bound to the old entry.
            EdBatVoltage = new ElementData(BindedEqu, 5, CStrGeneric.Voltage, CStrGeneric.Measurements, null,
                Unit.Volt, EntVoltage, RecordMode.EnabledByDefault);
            new ElementData(BindedEqu, 6, CStrGeneric.Current, CStrGeneric.Measurements, null, Unit.Ampere, EntCurrent, RecordMode.EnabledByDefault);
            new ElementData(BindedEqu, 11, CStrGeneric.Temperature, CStrGeneric.Measurements, null, Unit.DegreeCelsius,
                EntTemperature, RecordMode.EnabledByDefault);
            new ElementData(BindedEqu, 21, CStrGeneric.MidpointVoltage, CStrGeneric.Measurements, null, Unit.Volt,
                EntVoltageMidpoint, RecordMode.EnabledByDefault);
        }

        /// <summary>
        /// Breaker and fuse alarms are Minor and read the bool entries through the methods below.
        /// The midpoint alarm reuses id 21 in the Measurements group, matching the midpoint data
        /// element.
        /// </summary>
        public override void InitTableAlarm()
        {
            new ElementAlarm(BindedEqu, 1, CStrGeneric.Breaker, CStrGeneric.Protection, null, SomeEnum.SeverityType.Minor, 0, BreakerAlarm, "");
            new ElementAlarm(BindedEqu, 2, CStrGeneric.Fuse, CStrGeneric.Protection, null, SomeEnum.SeverityType.Minor, 0, FuseAlarm, "");

            EaBatteryMidpointUnbalance = new ElementAlarm(BindedEqu, 21, CStrGeneric.MidpointUnbalance, CStrGeneric.Measurements, null,
                SomeEnum.SeverityType.Minor, 0, MidpointUnbalanceAlarm, "");
        }

        /// <summary>
        /// True only for a non-null entry whose state is Valid and whose value is true, so an
        /// invalid reading never raises the alarm. UpdateState also calls this method directly.
        /// </summary>
        public bool BreakerAlarm()
        {
            return (EntBreakerOpen != null && EntBreakerOpen.EntState == EEntState.Valid && EntBreakerOpen.Value);
        }

        /// <summary>
        /// Same rule as BreakerAlarm, applied to the fuse entry. It only feeds the alarm table and
        /// does not take part in UpdateState.
        /// </summary>
        public bool FuseAlarm()
        {
            return (EntFuseOpen != null && EntFuseOpen.EntState == EEntState.Valid && EntFuseOpen.Value);
        }

        /// <summary>
        /// Compares the midpoint voltage with half the string voltage and applies hysteresis. Once
        /// raised, the alarm stays on until the gap falls to the threshold minus the hysteresis or
        /// below.
        /// </summary>
        private bool MidpointUnbalanceAlarm()
        {
            // With no configured limits there is nothing to compare against, so the alarm stays
            // off.
            if(null == MidpointUnbalanceThreshold || null == MidpointUnbalanceHysteresis)
            {
                return false;
            }
            
            // Both readings must be Valid; otherwise the alarm reports off rather than judging on
            // stale or unset values.
            if(EEntState.Valid != EntVoltage.EntState || 
                EEntState.Valid != EntVoltageMidpoint.EntState)
            {
                return false;
            }

            // For example, 54 V across the string and 25.5 V at the midpoint give |27 - 25.5| =
            // 1.5.
            var diff = Math.Abs(EntVoltage.Value / 2f - EntVoltageMidpoint.Value);

            // With a threshold of 1.0, the 1.5 gap from the example raises the alarm no matter
            // what its previous state was.
            if(diff > MidpointUnbalanceThreshold.Value)
            {
                return true;
            }

            // With a threshold of 1.0 and a hysteresis of 0.3, a gap of 0.8 keeps an alarm that is
            // already on, but does not raise one that is off; the alarm clears once the gap is 0.7
            // or less.
            if(EaBatteryMidpointUnbalance.IsOn && 
                diff > MidpointUnbalanceThreshold.Value - MidpointUnbalanceHysteresis.Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Registers BMS data elements (ids 34 to 63) and alarms (ids 100 to 121) on any equipment,
        /// one element per smart-battery entry that exists. Entries that are null are skipped, so a
        /// partial BMS yields a partial table.
        /// </summary>
        public static void CreateStandardSmartBatElements31To70(Equipment equ, ISmartBattery smartBat)
        {
            // Without a smart battery nothing is registered and the call does nothing.
            if (smartBat == null)
                return;

            //34-40 are Measurements and Requierements
            if (smartBat.EntSmartBusVoltage != null)
                new ElementData(equ, 34, CStrGeneric.BusVoltage, CStrGeneric.BMS, CStrGeneric.Measurements,
                    Unit.Volt, smartBat.EntSmartBusVoltage, RecordMode.DisabledByDefault);
            if (smartBat.EntSmartBatVoltage != null)
            {
                var ed = new ElementData(equ, 35, CStrGeneric.Voltage, CStrGeneric.BMS, CStrGeneric.Measurements,
                    Unit.Volt, smartBat.EntSmartBatVoltage, RecordMode.EnabledByDefault);
                // Voltage, current and state of charge are the only BMS elements recorded and
                // shown on the dashboard by default; all other BMS data is unrecorded by default.
                ed.InDashboardDefault = true;
            }
            if (smartBat.EntSmartCurrent != null)
            {
                var ed = new ElementData(equ, 36, CStrGeneric.Current, CStrGeneric.BMS, CStrGeneric.Measurements,
                    Unit.Ampere, smartBat.EntSmartCurrent, RecordMode.EnabledByDefault);
                ed.InDashboardDefault = true;
            }

            if (smartBat.EntSmartTemperatureCell != null)
                new ElementData(equ, 41, CStrGeneric.Cells, CStrGeneric.BMS, CStrGeneric.Temperature,
                    Unit.DegreeCelsius,  smartBat.EntSmartTemperatureCell, RecordMode.DisabledByDefault);
            if (smartBat.EntSmartTemperatureInternal != null)
                new ElementData(equ, 42, CStrGeneric.Internal, CStrGeneric.BMS, CStrGeneric.Temperature,
                    Unit.DegreeCelsius, smartBat.EntSmartTemperatureInternal, RecordMode.DisabledByDefault);

            //51-60 are Status of the battery (float)
            if (smartBat.EntSmartSoh != null)
                new ElementData(equ, 51, CStrGeneric.StateOfHealth, CStrGeneric.BMS, CStrGeneric.Capacity,
                    Unit.Percent, smartBat.EntSmartSoh, RecordMode.DisabledByDefault);
            if (smartBat.EntSmartSoc != null)
            {
                var ed = new ElementData(equ, 52, CStrGeneric.StateOfCharge, CStrGeneric.BMS, CStrGeneric.Capacity,
                    Unit.Percent, smartBat.EntSmartSoc, RecordMode.EnabledByDefault);
                ed.InDashboardDefault = true;
            }
            if (smartBat.EntSmartRemainingCapacityAh != null)
                new ElementData(equ, 53, CStrGeneric.Remaining, CStrGeneric.BMS, CStrGeneric.Capacity,
                    Unit.AmpereHour, smartBat.EntSmartRemainingCapacityAh, RecordMode.DisabledByDefault);
            if (smartBat.EntSmartNominalCapacityAh != null)
                new ElementData(equ, 54, CStrGeneric.Nominal, CStrGeneric.BMS, CStrGeneric.Capacity,
                    Unit.AmpereHour, smartBat.EntSmartNominalCapacityAh, RecordMode.DisabledByDefault);
            //61-64 Requirement for charging
            if (smartBat.EntSmartMaxChargeCurrent != null)
                new ElementData(equ, 61, InternalStr.New("Max charge Current"), CStrGeneric.BMS, CStrGeneric.Requirement,
                    Unit.Ampere, smartBat.EntSmartMaxChargeCurrent, RecordMode.DisabledByDefault);
            if (smartBat.EntSmartMaxDisChargeCurrent != null)
                new ElementData(equ, 62, InternalStr.New("Max discharge Current"), CStrGeneric.BMS, CStrGeneric.Requirement,
                    Unit.Ampere, smartBat.EntSmartMaxDisChargeCurrent, RecordMode.DisabledByDefault);
            if (smartBat.EntSmartRequestedChargeVoltage != null)
                new ElementData(equ, 63, InternalStr.New("Charge voltage"), CStrGeneric.BMS, CStrGeneric.Requirement, 
                    Unit.Volt, smartBat.EntSmartRequestedChargeVoltage, RecordMode.DisabledByDefault);

            // Each alarm reads its flag through a lambda when the alarm is evaluated, so it
            // follows the current value rather than the value seen at registration.
            if (smartBat.BmsAlarms != null)
            {
                var alarms = smartBat.BmsAlarms;
                if (alarms.EntGlobalCommunicationFailure != null)
                    new ElementAlarm(equ, 100, CStrGeneric.CommunicationFailure, CStrGeneric.BMS, CStrGeneric.Global, SomeEnum.SeverityType.Major, 
                        () => alarms.EntGlobalCommunicationFailure.Value, ahelp: CStrGeneral.Empty);
                if (alarms.EntGlobalTrippedBreaker != null)
                    new ElementAlarm(equ, 101, CStrGeneric.TrippedBreaker, CStrGeneric.BMS, CStrGeneric.Global, SomeEnum.SeverityType.Major,
                        () => alarms.EntGlobalTrippedBreaker.Value, ahelp: CStrGeneral.Empty);
                if (alarms.EntGlobalShortCircuit != null)
                    new ElementAlarm(equ, 102, CStrGeneric.ShortCircuit, CStrGeneric.BMS, CStrGeneric.Global, SomeEnum.SeverityType.Major,
                        () => alarms.EntGlobalShortCircuit.Value, ahelp: CStrGeneral.Empty);
                if (alarms.EntGlobalChargeBlocked != null)
                    new ElementAlarm(equ, 103, CStrGeneric.ChargingBlocked, CStrGeneric.BMS, CStrGeneric.Global, SomeEnum.SeverityType.Major,
                        () => alarms.EntGlobalChargeBlocked.Value, ahelp: CStrGeneral.Empty);
                if (alarms.EntGlobalDischargeBlocked != null)
                    new ElementAlarm(equ, 104, CStrGeneric.DischargingBlocked, CStrGeneric.BMS, CStrGeneric.Global, SomeEnum.SeverityType.Major,
                        () => alarms.EntGlobalDischargeBlocked.Value, ahelp: CStrGeneral.Empty);
                if (alarms.EntGlobalAntiTheftDeviceTriggered != null)
                    new ElementAlarm(equ, 105, InternalStr.New("Anti Theft Device Triggered"), CStrGeneric.BMS, CStrGeneric.Global, SomeEnum.SeverityType.Warning,
                        () => alarms.EntGlobalAntiTheftDeviceTriggered.Value, ahelp: CStrGeneral.Empty);
                // Charge Stopped is only Info severity, and the anti-theft and contactor alarms
                // are Warning. With the severity mapping in UpdateState, Info does not move the
                // string out of Ok, while Warning gives the Warning state.
                if (alarms.EntChargeStopped != null)
                    new ElementAlarm(equ, 106, InternalStr.New("Charge Stopped"), CStrGeneric.BMS, CStrGeneric.Global, SomeEnum.SeverityType.Info,
                        () => alarms.EntChargeStopped.Value, ahelp: CStrGeneral.Empty);
                if (alarms.EntContactorOpen != null)
                    new ElementAlarm(equ, 107, InternalStr.New("Contactor Open"), CStrGeneric.BMS, CStrGeneric.Global, SomeEnum.SeverityType.Warning,
                        () => alarms.EntContactorOpen.Value, ahelp: CStrGeneral.Empty);

                    // Voltage and temperature alarms use separate id blocks (110 and 115) and
                    // share the TooLow and TooHigh labels, told apart by their group.
                    if (alarms.EntVoltageTooLow != null)
                        new ElementAlarm(equ, 110, CStrGeneric.TooLow, CStrGeneric.BMS, CStrGeneric.Voltage, SomeEnum.SeverityType.Major,
                            () => alarms.EntVoltageTooLow.Value, ahelp: CStrGeneral.Empty);
                    if (alarms.EntVoltageTooHigh != null)
                        new ElementAlarm(equ, 111, CStrGeneric.TooHigh, CStrGeneric.BMS, CStrGeneric.Voltage, SomeEnum.SeverityType.Major,
                            () => alarms.EntVoltageTooHigh.Value, ahelp: CStrGeneral.Empty);

                    if (alarms.EntTemperatureTooLow != null)
                        new ElementAlarm(equ, 115, CStrGeneric.TooLow, CStrGeneric.BMS, CStrGeneric.Temperature, SomeEnum.SeverityType.Major,
                            () => alarms.EntTemperatureTooLow.Value, ahelp: CStrGeneral.Empty);
                    if (alarms.EntTemperatureTooHigh != null)
                        new ElementAlarm(equ, 116, CStrGeneric.TooHigh, CStrGeneric.BMS, CStrGeneric.Temperature, SomeEnum.SeverityType.Major,
                            () => alarms.EntTemperatureTooHigh.Value, ahelp: CStrGeneral.Empty);

                    if (alarms.EntOverCurrentCharge != null)
                        new ElementAlarm(equ, 120, CStrGeneric.Charge, CStrGeneric.BMS, CStrGeneric.Overcurrent, SomeEnum.SeverityType.Major,
                            () => alarms.EntOverCurrentCharge.Value, ahelp: CStrGeneral.Empty);
                    // Discharge overcurrent is registered as Warning, while charge overcurrent is
                    // Major.
                    if (alarms.EntOverCurrentDischarge != null)
                        new ElementAlarm(equ, 121, CStrGeneric.Discharge, CStrGeneric.BMS, CStrGeneric.Overcurrent, SomeEnum.SeverityType.Warning,
                            () => alarms.EntOverCurrentDischarge.Value, ahelp: CStrGeneral.Empty);
            }
        }

        /// <summary>
        /// Public setters let other code replace the measurement entries. Data elements built
        /// earlier keep the entry they were given.
        /// </summary>
        public IEntryFloatR EntVoltage
        {
            get { return _entVoltage; }
            set { _entVoltage = value; }
        }

        public IEntryFloatR EntCurrent
        {
            get { return _entCurrent; }
            set { _entCurrent = value; }
        }

        public IEntryFloatR EntTemperature
        {
            get { return _entTemperature; }
            set { _entTemperature = value; }
        }

        public IEntryFloatR EntVoltageMidpoint
        {
            get { return _entVoltageMidpoint; }
            set { _entVoltageMidpoint = value; }
        }

        /// <summary>
        /// The fuse and breaker entries can be replaced so that a real input drives the alarms;
        /// until then they hold the false defaults from the constructor.
        /// </summary>
        public IEntryBoolR EntFuseOpen
        {
            get { return _entFuseOpen; }
            set { _entFuseOpen = value; }
        }

        public IEntryBoolR EntBreakerOpen
        {
            get { return _entBreakerOpen; }
            set { _entBreakerOpen = value; }
        }

        /// <summary>
        /// Returns false for any device that is neither a serial nor an Ethernet Modbus device. It
        /// also returns false when a path or short path is given but no branch below links the
        /// device. On success, exactly one of the two device variables is non-null, and every
        /// branch checks which one to use.
        /// </summary>
        public static bool HelperTryToIntegrateInSite(IDevice device, DeviceInventory inventoryMgr)
        {
            string extraInfo = null;

            string path = null;
            // The serial and Ethernet devices keep their link info in different objects, so the
            // equipment path and extra info are read from whichever type matched.
            var smartBat = device as SerialModbusDevice;
            EthernetModbusDevice smartBatEth = null;
            if (smartBat != null)
            {
                extraInfo = smartBat.InfoRs485.LinkedEquExtraInfo;
                path = smartBat.InfoRs485.EquPath;
            }
            else
            {
                smartBatEth = device as EthernetModbusDevice;
                if (smartBatEth != null)
                {
                    extraInfo = smartBatEth.DeviceInfoEth.LinkedEquExtraInfo;
                    path = smartBatEth.DeviceInfoEth.EquPath;
                }
            }

            // When both the path and the extra info are null, the device goes to the final branch
            // and is linked to a new or existing sensors and actuators equipment.
            if (smartBat != null || smartBatEth != null)
            {
                if (extraInfo != null || path != null)
                {
                    // Lookup by full path comes first; the extra info is then tried as a short
                    // path only when the full path finds nothing.
                    var equ = inventoryMgr.Site.GetEquipment(path);
                    if (equ == null)
                    {
                        equ = inventoryMgr.GetEquipmentFromShortPath(extraInfo);
                    }
                    if (equ != null)
                    {
                        // An existing battery string gets the device linked and attached as its
                        // proxy's SmartBattery. This relies on that string already holding a proxy
                        // in ProxyBat.
                        if (equ is BatteryString)
                        {
                            if (smartBat != null)
                            {
                                smartBat.LinkWithEquipment((BatteryString)equ);
                            }
                            else
                            {
                                smartBatEth.LinkWithEquipment((BatteryString)equ);
                            }
                            // The cast with as yields null if the device does not implement
                            // ISmartBattery, which leaves the proxy without smart readings.
                            if (smartBat != null)
                            {
                                ((BatteryString)equ).ProxyBat.SmartBattery = smartBat as ISmartBattery;
                                smartBat.CreateTables();
                            }
                            else
                            {
                                ((BatteryString)equ).ProxyBat.SmartBattery = smartBatEth as ISmartBattery;
                                smartBatEth.CreateTables();
                            }
                            return true;
                        }
                    }
                    // Reached when no equipment was found or the one found is not a battery
                    // string. The path text then decides what kind of equipment to get or create.
                    if (path != null)
                    {
                        // The substring test is ordinal and therefore case-sensitive; a path
                        // containing "sensors" links the device to whatever equipment the path
                        // yields.
                        if (path.IndexOf("sensors", StringComparison.Ordinal) != -1)
                        {
                            var equ2 = inventoryMgr.GetNewOrExistingEquipmentByPath(path);
                            if (equ2 != null)
                            {
                                if (smartBat != null)
                                {
                                    smartBat.LinkWithEquipment(equ2);
                                    smartBat.CreateTables();
                                }
                                else
                                {
                                    smartBatEth.LinkWithEquipment(equ2);
                                    smartBatEth.CreateTables();
                                }
                                return true;
                            }
                        }
                        else if (path.IndexOf("battery", StringComparison.Ordinal) != -1 && path.IndexOf("dc_system", StringComparison.Ordinal) == -1)
                        {
                            // Taken for paths that contain "battery" but not "dc_system". A new
                            // proxy is bound only when the equipment is a BatteryString; other
                            // equipment is still linked, just without a proxy.
                            var equ2 = inventoryMgr.GetNewOrExistingEquipmentByPath(path);
                            var bat = equ2 as BatteryString;
                            if (equ2 != null)
                            {
                                if (smartBat != null)
                                {
                                    // Binding here replaces the string's ProxyBat with a fresh
                                    // proxy, whose entries start empty, before the device is
                                    // linked.
                                    if (bat != null)
                                    {
                                        var proxBat = BindWithBatteryString(bat);
                                        proxBat.SmartBattery = smartBat as ISmartBattery;
                                    }
                                    smartBat.LinkWithEquipment(equ2);
                                    smartBat.CreateTables();
                                }
                                else
                                {
                                    if (bat != null)
                                    {
                                        var proxBat = BindWithBatteryString(bat);
                                        proxBat.SmartBattery = smartBatEth as ISmartBattery;
                                    }
                                    smartBatEth.LinkWithEquipment(equ2);
                                    smartBatEth.CreateTables();
                                }
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // Picks an id that is still free among the site's sensors and actuators, so
                    // the equipment created here does not collide with existing ones.
                    uint id = Equipment.GetFreeTypedEquipmentIDInCollection<SensorsAndActuators>(
                        inventoryMgr.Site
                            .DicoOfSensorsAndActuators);
                    var sensorsAndActuators = SensorsAndActuators.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, inventoryMgr.Site, id, 0);
                    if (smartBat != null)
                    {
                        smartBat.LinkWithEquipment(sensorsAndActuators);
                        smartBat.CreateTables();
                    }
                    else
                    {
                        smartBatEth.LinkWithEquipment(sensorsAndActuators);
                        smartBatEth.CreateTables();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Forces removal only when the device's link has an EnergySystem as its parent equipment;
        /// any other link, or no link, is left as it is.
        /// </summary>
        public static void ManageRemoval(SerialModbusDevice smartBat)
        {
            if (smartBat.EquipmentSimpleLink != null)
            {
                if (smartBat.EquipmentSimpleLink.ParentEquipment is EnergySystem)
                {
                    smartBat.EquipmentSimpleLink.ForceRemoval();
                }
            }
        }

        /// <summary>
        /// Does the same job as the serial overload, for Ethernet devices.
        /// </summary>
        public static void ManageRemoval(EthernetModbusDevice smartBat)
        {
            if (smartBat.EquipmentSimpleLink != null)
            {
                if (smartBat.EquipmentSimpleLink.ParentEquipment is EnergySystem)
                {
                    smartBat.EquipmentSimpleLink.ForceRemoval();
                }
            }
        }
    }
}
