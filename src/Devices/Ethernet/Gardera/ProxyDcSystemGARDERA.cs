/*
 * Builds the element tables of a DC power system and, on each slow refresh, derives bus,
 * rectifier, load and battery values and steers the inverters' output voltage. The constructor
 * stores the ids of up to two inverter systems and one DC/DC converter system. RefreshSlow
 * resolves those ids to gateway objects through the parent EnergySystem, retrying on later calls
 * until each is found. A slow cycle then refreshes the MCU nodes in MyUccNodesMcus, recomputes the
 * DC variables, runs the standard slow refresh, regulates voltage once the first inverter gateway
 * is known, and updates the LVD elements. LVDs are registered separately through AddOrUpdateLvd
 * and kept in a dictionary keyed by id.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Models;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    using CStr = ZalmeMex.CStr.CStrDcSys;
    using ZalmeMex.Devices.CanOpen.Landatra.Dc;

    /// <summary>
    /// The constructor is private, so instances come only from BindWithDcSystem. The gateway fields
    /// start null and are filled lazily by RefreshSlow.
    /// </summary>
    public class ProxyDcSystemGardera : ProxyDcSystemWithAdio
    {

        #region Declarations

        /// <summary>
        /// Gateway of the first inverter system. Voltage regulation runs only once this is set, and
        /// its live set point is the base from which every regulation step is measured.
        /// </summary>
        private EthernetInviewGw _ethInviewGwInvSys1;
        /// <summary>
        /// Optional second inverter gateway. When set, its DC values are added to the totals, it
        /// receives the same voltage set point, and its presence changes how the first gateway's
        /// current and power are signed.
        /// </summary>
        private EthernetInviewGw _ethInviewGwInvSys2;
        /// <summary>
        /// Gateway of the DC/DC converter system, looked up in RefreshSlow only when _dcdcSystemId1
        /// is non-zero.
        /// </summary>
        private EthernetInviewGw _ethInviewGwDcDcSys1;

        /// <summary>
        /// Keys into the parent EnergySystem dictionaries. For the second inverter and the
        /// converter a value of 0 skips the lookup, while the first id is always looked up.
        /// </summary>
        private uint _inverterSystemId1;
        private uint _inverterSystemId2;
        private uint _dcdcSystemId1;

        /// <summary>
        /// LVD elements keyed by LvdInfo.Id. An id is added once, and later calls with the same id
        /// only update its data.
        /// </summary>
        private Dictionary<uint, LinkableLvd> LinkableLvds;

        /// <summary>
        /// Stays true until the first ManageLvds pass with a valid bus voltage, which then forces a
        /// latch refresh on every LVD once.
        /// </summary>
        bool _firstStart = true;
        #endregion

        #region Constructor

        /// <summary>
        /// Starts in Safe mode, in which RegulateVoltage holds the set point at the measured bus
        /// voltage when it is valid and above 42 V, and at 48 V otherwise. Empty expressions in the
        /// bus voltage and battery temperature evaluators make UpdateAndCalculateDcSystemVariables
        /// fall back to MCU node readings.
        /// </summary>
        private ProxyDcSystemGardera(DcSystem dcsystem, uint inverterSystemId1, uint inverterSystemId2, uint dcdcSystemId1) : base (dcsystem)
        {
            LinkableLvds = new Dictionary<uint, LinkableLvd>();

            DcSysModel = DcSystemModel.DcSystem6X2600W;

            MyDcMode = SomeEnum.DCMode.Safe;

            _inverterSystemId1 = inverterSystemId1;
            _inverterSystemId2 = inverterSystemId2;
            _dcdcSystemId1 = dcdcSystemId1;

            EvalBusVoltage = new ExpressionEvalEqu(BindedEqu);
            EvalBatCurrent = new ExpressionEvalEqu(BindedEqu);
            EvalBatTemperature = new ExpressionEvalEqu(BindedEqu);

            MyDcSystem.InitTableAll();

            // GARDERA7
            InitVodDCStd();

        }

        /// <summary>
        /// The only way to create this proxy, since the constructor is private.
        /// </summary>
        public static ProxyDcSystemGardera BindWithDcSystem(DcSystem dcSystem, uint inverterSystemId1, uint inverterSystemId2, uint dcdcSystemId1)
        {
            return new ProxyDcSystemGardera(dcSystem, inverterSystemId1, inverterSystemId2, dcdcSystemId1);
        }

        /// <summary>
        /// Adds the LVD on first sight of its id, building and linking its element collection, and
        /// then pushes the new info on every call, including the first.
        /// </summary>
        public void AddOrUpdateLvd(LvdInfo lvdInfo)
        {
            uint id = lvdInfo.Id;

            // Add if new lvd
            if (!LinkableLvds.ContainsKey(lvdInfo.Id))
            {
                #region Fill LinkableLvds

                LinkableLvds.Add(lvdInfo.Id, new LinkableLvd(lvdInfo.Id, BindedEqu));
                LinkableElements elements;
                // LVD 1 gets a fixed set of arguments. Any other id derives all five numeric
                // arguments from 100 + id * 5, so id 2 gives 110 for each and id 3 gives 115.
                if (id == 1)
                {
                    elements = LinkableLvds[lvdInfo.Id].InitAndGetCollection(null, 0, 17, 101, 10, 11, 0);
                }
                else
                {
                    elements = LinkableLvds[lvdInfo.Id].InitAndGetCollection(null, 100 + (id * 5), 100 + (id * 5), 100 + (id * 5),
                        100 + (id * 5), 100 + (id * 5), 0);
                }
                // Linking to the bound equipment happens only when the LVD is new, so repeated
                // updates do not link it again.
                elements.LinkWithEquipment(BindedEqu);

                #endregion
            }

            // Update element with the new data
            LinkableLvds[lvdInfo.Id].UpdateLvdInfo(lvdInfo);
        }
        #endregion

        #region exposed functions

        public override void InitTableDescription()
        {
            MyDcSystem.AddStandardEquipmentDescriptionReference(1u, 2u, "BMS");
        }

        /// <summary>
        /// Creates four control elements numbered 1 to 4, each reachable from Modbus. Each handler
        /// changes the mode through ChangeDcMode; three of them always report the command as
        /// executed.
        /// </summary>
        public override void InitTableControl()
        {
            EcoBackToFloat = new ElementControl(BindedEqu, 1, CStr.BackToFloat, CStr.DCMode, null,
                _ => { ChangeDcMode(SomeEnum.DCMode.Float); return SomeEnum.SetValueCode.CommandExecuted; },
                "The dc system must go back in floating mode.", false, null)
            {
                AccessibleFromModbus = true,
            };
            EcoStartBattTest = new ElementControl(BindedEqu, 2, CStr.StartBatteryTest, CStr.DCMode, null,
                _ =>
                {
                    // A normal test starts only when in Float mode and when more minutes have
                    // passed since the last AC failure ended than the configured minimum. With a
                    // minimum of 60, a reading of 45 cancels the command and leaves the mode
                    // unchanged. MinutesSinceLastAcFailEnd is recomputed at the end of each slow
                    // refresh.
                    if (MinutesSinceLastAcFailEnd > DcSysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes && MyDcMode == SomeEnum.DCMode.Float)
                    {
                        ChangeDcMode(SomeEnum.DCMode.BatteryTest);
                        return SomeEnum.SetValueCode.CommandExecuted;
                    }
                    return SomeEnum.SetValueCode.CommandCanceled;
                }, "The dc system must start a battery test. Il will be canceled if the system is not in float mode or if the number of minutes " +
                    "Since Last Ac Fail End is less than the configured minimum time without mains failure", false, null, LicInfo.Battery)
            {
                AccessibleFromModbus = true,
            };
            // Unlike element 2, this forces the BatteryTest mode without checking the current mode
            // or the time since the last AC failure.
            EcoForceBattTest = new ElementControl(BindedEqu, 3, CStr.ForceBatteryTest, CStr.DCMode, null,
                _ => { ChangeDcMode(SomeEnum.DCMode.BatteryTest); return SomeEnum.SetValueCode.CommandExecuted; },
                "The dc system must force a battery test.", false, null, LicInfo.Battery)
            {
                AccessibleFromModbus = true,
            };
            EcoStartBoostMode = new ElementControl(BindedEqu, 4, CStr.StartEqualizeMode, CStr.DCMode, null,
                _ => { ChangeDcMode(SomeEnum.DCMode.Equalize); return SomeEnum.SetValueCode.CommandExecuted; },
                "The dc system must go in equalize mode.", false, null, LicInfo.Battery)
            {
                AccessibleFromModbus = true,
            };
            // End of Ecos

            MyDcSystem.AddStandardEquipmentControl();
        }

        /// <summary>
        /// Registers the data elements. Ids 23, 24, 81, 82 and 84 are built inline, and the rest
        /// come from the base Bind helpers. Elements 23 and 24 read the nominal maxima that
        /// UpdateAndCalculateDcSystemVariables fills from the gateways' installed power.
        /// </summary>
        public override void InitTableData()
        {
            BindDa01DcMode();
            BindDa02PreviousDcMode();
            BindDa03SecondsSinceLastModeChange();

            BindDa11BusVoltage();
            BindaDa12RatioDeliveredOnAvailablePower();
            BindDa13MinutesSinceLastAcFailureBegin();
            BindaDa14MinutesSinceLastAcFailureEnd();

            BindDa21RectifiersOutputPower();
            BindaDa22RectifiersOutputCurrent();

            new ElementData(BindedEqu, 23, CStr.RectifiersOutputPowerMaxNominal, CStrEquipments.Rectifiers, // -> display name full
                null, SomeEnum.Unit.Watt, () => MyDcOutput.PowerMaxNominal.ToString("F1", StringMgr.TheNumberFormat),
                () => MyDcOutput.PowerMaxNominal, RecordMode.DisabledByDefault, "The sum of the deliverable rectifier nominal power.");
            new ElementData(BindedEqu, 24, CStr.RectifiersOutputCurrentMaxNominal, CStrEquipments.Rectifiers, // -> display name full
                null, SomeEnum.Unit.Ampere, () => MyDcOutput.CurrentMaxNominal.ToString("F1", StringMgr.TheNumberFormat),
                () => MyDcOutput.CurrentMaxNominal, RecordMode.DisabledByDefault, "The sum of the deliverable nominal rectifier current.");
            BindaDa32NumberOfPresentRectifier();
            BindDa34NumberOfActiveRectifier();
            BindDa35NumberOfACFailRectifier();
            BindDa36NumberOfDCFailRectifier();
            BindDa37NumberOfRemoteOffRectifier();
            BindDa38NumberOfOverTemperatureRectifier();
            BindaDa39NumberOfCommFailRectifier();

            BindDa44AverageInputVoltage();

            BindDa51LoadPower();
            BindDa52LoadCurrent();

            BindDa61BatteryInputCurrent();
            BindDa62BatteryInputPower();
            BindDa71BatteryTemperature();

            BindDa72BatteryTestState();

            BindDa73LastBatteryTestDischargedCapacityRatio();
            BindDa74LastBatteryTestDischargedCapacity();
            BindDa75LastBatteryTestFinalVoltage();
            BindDa76BatteryTestDuration();
            BindDa77PreviousBatteryTestDischargedCapacityRatio();
            BindDa78PreviousBatteryTestDischargedCapacity();
            BindDa79PreviousBatteryTestFinalVoltage();
            BindDa80PreviousBatteryTestDuration();

            new ElementData(BindedEqu, 81, CStr.PreviousBatteryTestState, CStrEquipments.Battery, CStr.BatteryTest, // name includes full parent name
                SomeEnum.Unit.NoneNumber, () => SomeEnum.BatteryTestStateToString(MyPreviousBatteryTestState).Str, () => (float)MyPreviousBatteryTestState,
                RecordMode.DisabledByDefault, "The result of the previous battery test");

            // The string getter shows two decimals, while the value getter returns the same number
            // unrounded.
            new ElementData(BindedEqu, 82, CStr.DaysSinceLastTestBattery, CStrEquipments.Battery, CStr.BatteryTest, // name includes full parent name
                SomeEnum.Unit.day, () => DaysSinceLastBatteryTestEnd.ToString("F2", StringMgr.TheCultureInfo), () => DaysSinceLastBatteryTestEnd,
                RecordMode.DisabledByDefault, "The number of hour since the last battery test ended. 0 means never or running.");

            // Only the string getter carries the schedule, and the numeric value is always 0.
            new ElementData(BindedEqu, 84, CStr.NextScheduledBatteryTest, CStrEquipments.Battery, CStr.BatteryTest, // name includes full parent name
                SomeEnum.Unit.DateAndTime, () => DcSysModel.MyConfigTestBat.GetNextScheduledBatteryTestString(), () => 0f,
                RecordMode.DisabledByDefault, "The date and time of the next time the scheduled battery test will run");

            BindDa91BatteryChargeCapacity();
            BindaDa92CalculatedAutonomy();
            BindDa94BatteryCurrentIntegration();
        }

        /// <summary>
        /// Registers the alarms. Ids 1 to 6 and 10 to 11 use base Bind helpers, some with
        /// conditions given here, while 12 to 14 and 18 to 20 are built inline.
        /// </summary>
        public override void InitTableAlarm()
        {
            // Even non standard can be into standard equipment alarm
            BindEa01DcBusExtraLow(StdAlarmDcBusExtraLow);
            BindEa02DcBusLow(StdAlarmDcBusLow);
            BindEa03DcBusHigh(StdAlarmDcBusHigh);
            BindEa04DcBusExtraHigh(StdAlarmDcBusExtraHigh);
            // Bus sense failure is raised when the reading is marked invalid or lies outside 10 to
            // 59.5 V.
            BindEa05DcBusVoltageSenseFailure(() => !BusVoltageIsValid || MyDcOutput.Voltage < 10f || MyDcOutput.Voltage > 59.5);
            // Mains failure is raised when no rectifier is active. NumberRectActive is the
            // CountOkAc sum taken from the gateways.
            BindEa06MainsFailure(() => NumberRectActive == 0);

            // Standard equipment alarm but non standard behavior
            Bind10OneRectifierFailure();
            BindEa11MoreThanOneRectifierFailure();

            // GARDERA7 specific
            Ea12MissingRectifiers = new ElementAlarm(BindedEqu, 12, CStr.MissingRectifiersCommLost, CStrEquipments.Rectifiers, SomeEnum.SeverityType.Major, 1,
                () => NumberRectPresent < ConfMinimalNumberOfRectifiers || NumberRectComFail != 0,
                "There is not enough rectifier according to the minimal number of rectifier configuration element. It can also a problem of communication with some rectifiers");
            // The alarm is raised for any test state other than Success, Never, OnGoing and
            // FailedCanceled.
            Ea13BatteryLastTestFailed = new ElementAlarm(BindedEqu, 13, CStr.BatteryLastTestFailed, CStrEquipments.Battery, CStr.BatteryTest, SomeEnum.SeverityType.Minor, 3,
                () => MyBatteryTestState != SomeEnum.BatteryTestState.Success && MyBatteryTestState != SomeEnum.BatteryTestState.Never && MyBatteryTestState != SomeEnum.BatteryTestState.OnGoing && MyBatteryTestState != SomeEnum.BatteryTestState.FailedCanceled,
                "The last battery test did not succeed. Maybe the battery should be replaced.");

            // Discharge alarm with hysteresis. The threshold is the negated discharging current,
            // and once the alarm is on, the threshold is raised by the hysteresis so the current
            // must recover further before it clears.
            Ea14BatteryOnDischarge = new ElementAlarm(BindedEqu, 14, CStr.BatteryOnDischarge, CStrEquipments.Battery, SomeEnum.SeverityType.Minor, 3,
                () =>
                {
                    float thr = -DcSysModel.MyConfigBattery.IsDischargingCurrent;
                    // Example: with a discharging current of 2 and a hysteresis of 0.5, the alarm
                    // turns on below -2 A. While on, it stays on below -1.5 A and clears at -1.5 A
                    // or above.
                    if (Ea14BatteryOnDischarge.IsOn)
                        thr = thr + DcSysModel.MyConfigBattery.IsDischargingCurrentHyst;
                    return MyBattery.Current < thr;
                },
                "The battery is discharging. This means that the load is too high for the installed rectifiers. This alarm is inactive when the system in AC Failure or during a battery test.");

            Ea18BatteryTemperatureHigh = new ElementAlarm(BindedEqu, 18, CStr.BatteryTemperatureTooHigh, CStrEquipments.Battery, SomeEnum.SeverityType.Minor, 3,
                StdAlarmBatteryTemperatureHighAlarm, "The temperature of the battery is too high.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.");
            // Fixing text is set after construction because it is a property, not a constructor
            // argument.
            Ea18BatteryTemperatureHigh.Fixing = "Check battery temperature";
            Ea19BatteryTemperatureLow = new ElementAlarm(BindedEqu, 19, CStr.BatteryTemperatureTooLow, CStrEquipments.Battery, SomeEnum.SeverityType.Minor, 3,
                StdAlarmBatteryTemperatureLowAlarm, "The temperature of the battery is too low.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.");
            Ea19BatteryTemperatureLow.Fixing = "Check battery temperature";
            Ea20BatteryTemperatureSensorFailure = new ElementAlarm(BindedEqu, 20, CStr.BatteryTemperatureSensorFail, CStrEquipments.Battery, SomeEnum.SeverityType.Minor, 3,
                StdAlarmBatteryTemperatureSenseError, "The battery temperature sensor (NTC) is not working properly.");
            Ea20BatteryTemperatureSensorFailure.Fixing = "Check battery sensor";
        }

        /// <summary>
        /// Registers the configuration elements, mostly through base helpers, and then the standard
        /// equipment config.
        /// </summary>
        public override void InitTableConfig()
        {
            BindCf01DcBusVotageAt25();
            BindCf02DcBusVoltageExtraLow();
            BindCf03DcBusVoltageExtraLowHyst();
            BindCf04DcBusVoltageLow();
            BindCf05DcBusVoltageLowHyst();
            BindCf06DcBusVoltageHigh();
            BindCf07DcBusVoltageHighHyst();
            BindCf08DcBusVoltageExtraHigh();
            BindCf09DcBusVoltageExtraHighHyst();

            Ec21TemperatureCompensationSlope();
            Ec22MaximumPositiveTemperatureCompensation();
            Ec23MaximumNegativeTemperatureCompensation();
            // Elements 24 and 25 parse the text as a boolean and write it by reference into the
            // temperature compensation flags that RegulateVoltage reads. A parse result other than
            // success is passed through ProxyEquipment.TrySet.
            new ElementConfig(BindedEqu, 24, CStr.EnableTemperatureCompensationInFloatMode, CStrEquipments.Battery, CStr.TemperatureCompensation,
                SomeEnum.Unit.NoneBool, () => DcSysModel.MyConfigTempCompensation.EnableInFloatMode.ToString(StringMgr.TheCultureInfo),
                value => ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref DcSysModel.MyConfigTempCompensation.EnableInFloatMode)), "", SomeFunctions.Range(true, false, true), LicInfo.Battery)
            {
                GetArrayOfChoices = ArraysOfChoices.Boolean,
            };
            new ElementConfig(BindedEqu, 25, CStr.EnableTemperatureCompensationInEqualizeMode, CStrEquipments.Battery, CStr.TemperatureCompensation,
                SomeEnum.Unit.NoneBool, () => DcSysModel.MyConfigTempCompensation.EnableInEqualizeMode.ToString(StringMgr.TheCultureInfo),
                value => ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref DcSysModel.MyConfigTempCompensation.EnableInEqualizeMode)), "", SomeFunctions.Range(true, false, false), LicInfo.Battery)
            {
                GetArrayOfChoices = ArraysOfChoices.Boolean,
            };

            Ec30NumberOfBatteryString();
            Ec31BatteryChargeCurrentLimit();
            Ec32BatteryStringCapacity();
            Ec33BatteryTemperatureLow();
            Ec34BatteryTemperatureHigh();
            Ec35BatteryTemperatureHysteresis();
            Ec36MinimalCurrentForDischargingAlarm();
            Ec37CurrentHysteresisForDischargingAlarm();
            Ec38PeukertNumber();
            Ec39MaxDepthOfDischargeForAutonomyEstimation();

            Ec70BatteryTestEndVoltage();
            Ec71BatteryTestDischargeRatio();
            Ec72BatteryTestInterval();
            Ec73BatteryTestDischargeCurrent();
            Ec74BatteryTestMinimalDischargeCurrent();
            Ec75BatteryTestTimeOut();
            Ec76BatteryTestRequiredMinutesWithoutMainsFailure();
            Ec77BatteryTestScheduler();

            Ec91MinimalNumberOfPresentRectifiers();

            BindCf141AcVoltageLow();
            BindCf142AcVoltageHigh();
            BindCf143AcVoltageHysteris();

            BindCf151BusVoltageVariablePointer();
            BindCf152BatteryTemperatureVariablePointer();

            MyDcSystem.AddStandardEquipmentConfig();
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// Order matters. The MCU nodes are refreshed before the variables are computed from them,
        /// the standard refresh runs on the new values, regulation uses them, and the LVDs last see
        /// the updated bus voltage.
        /// </summary>
        public override void RefreshSlow() // GARDERA7
        {
            // Marks the DC system present on every slow cycle, whatever the gateway lookups find.
            MyDcSystem.Present = true;

            // On the call that first resolves this gateway, the method returns at once, so that
            // cycle skips the other lookups, the variable update, regulation and the LVDs. If the
            // gateway is never found, the remaining steps still run every cycle, but without
            // regulation.
            if (_ethInviewGwInvSys1 == null)
            {
                var energySystem = MyDcSystem.ParentEquipment as EnergySystem;
                if (energySystem != null && energySystem.DicoInverterSystems.ContainsKey(_inverterSystemId1))
                {
                    var inverterSystem1 = energySystem.DicoInverterSystems[_inverterSystemId1];
                    var prox = inverterSystem1.Proxy as ProxyInverterSystemInviewGw;
                    if (prox != null)
                    {
                        _ethInviewGwInvSys1 = prox.EthInviewGw;
                        return;
                    }
                }
            }

            // The second inverter and converter gateways are looked up only for non-zero ids. A
            // missing system or a proxy of another type leaves the field null, and the lookup is
            // tried again next cycle.
            if (_inverterSystemId2 > 0 && _ethInviewGwInvSys2 == null)
            {
                var energySystem = MyDcSystem.ParentEquipment as EnergySystem;
                if (energySystem != null && energySystem.DicoInverterSystems.ContainsKey(_inverterSystemId2))
                {
                    var inverterSystem2 = energySystem.DicoInverterSystems[_inverterSystemId2];
                    var prox = inverterSystem2.Proxy as ProxyInverterSystemInviewGw;
                    if (prox != null)
                    {
                        _ethInviewGwInvSys2 = prox.EthInviewGw;
                    }
                }
            }

            if (_dcdcSystemId1 > 0 && _ethInviewGwDcDcSys1 == null)
            {
                var energySystem = MyDcSystem.ParentEquipment as EnergySystem;
                if (energySystem != null && energySystem.DicoConverterSystems.ContainsKey(_dcdcSystemId1))
                {
                    var dcdcSystem1 = energySystem.DicoConverterSystems[_dcdcSystemId1];
                    var prox = dcdcSystem1.Proxy as ProxyDcSystemConverterInviewGw;
                    if (prox != null)
                    {
                        _ethInviewGwDcDcSys1 = prox.EthInviewGw;
                    }
                }
            }

            // Each MCU node refreshes before UpdateAndCalculateDcSystemVariables reads its shunt,
            // voltage and temperature values.
            if (MyUccNodesMcus.Values.Count != 0)
            {
                foreach (NodeExtensionAdio10Mcu mcu in MyUccNodesMcus.Values)
                {
                    mcu.RefreshSlow();
                }
            }

            UpdateAndCalculateDcSystemVariables();
            RefreshSlowStandard();
            if (_ethInviewGwInvSys1 != null)
            {
                // Regulation needs only the first gateway. The second one, if present, just
                // mirrors the set point.
                RegulateVoltage();
            }
            ManageLvds();
        }
        #endregion

        #region sub functions

        /// <summary>
        /// Does nothing while the bus voltage is invalid. In that case the LVDs keep their state
        /// and the first-start latch refresh is postponed.
        /// </summary>
        void ManageLvds()
        {
            if (!BusVoltageIsValid)
            {
                return;
            }

            foreach (LinkableLvd lnkLvd in LinkableLvds.Values)
            {
                // Each LVD receives the bus voltage and the DC mode every valid cycle.
                lnkLvd.UpdateWithVoltage(MyDcOutput.Voltage, MyDcMode);
            }
            // After the first valid voltages have been applied, every LVD gets a single forced
            // latch refresh.
            if (_firstStart)
            {
                foreach (LinkableLvd lnkLvd in LinkableLvds.Values)
                {
                    lnkLvd.ForceLatchRefresh();
                }
                _firstStart = false;
            }
        }

        /// <summary>
        /// Call counter. Only even counts pass the check below, so regulation acts on every second
        /// slow refresh.
        /// </summary>
        int _counterRegulation = 0;
        /// <summary>
        /// Battery temperature offset from 25 degrees last used for compensation. It follows rises
        /// only in steps of more than 1 degree but follows any fall.
        /// </summary>
        float _lastTempCompT = 0f;
        /// <summary>
        /// Computes two candidate set points, one from the bus voltage error and one from the
        /// battery current error, and keeps the lower. It then limits any rise to 2.5 V above the
        /// live set point and writes the result to both inverter gateways.
        /// </summary>
        void RegulateVoltage()// GARDERA7
        {
            _counterRegulation++;
            if (_counterRegulation % 2 > 0) return;

            // Not yet updated by slow
            float tempComp = DcSysModel.MyConfigVbus.Float25;
            // Equalize mode targets the equalize voltage instead of the float voltage at 25
            // degrees.
            if (MyDcMode == SomeEnum.DCMode.Equalize)
            {
                tempComp = DcSysModel.MyConfigBoost.EqualizeVoltage;
            }

            // Steps are applied to the inverters' current live set point, not to the measured bus
            // voltage.
            float currentSetPoint = _ethInviewGwInvSys1.SystemLiveSetPoint.Voltage;

            /////// VoltageRegulation
            float vRegulation = 60f;
            // Both paths start at 60 V. In the Safe, ACFailure or invalid-bus branch, the current
            // path stays at 60, so the voltage path wins the minimum.
            float vRegulationCurrent = 60f;
            // In Safe or ACFailure mode, or with an unusable bus reading below 5 V or marked
            // invalid, no stepping is done. The set point holds the present bus voltage when it is
            // valid and above 42 V, and 48 V otherwise.
            if (MyDcMode == SomeEnum.DCMode.Safe || MyDcMode == SomeEnum.DCMode.ACFailure || !BusVoltageIsValid || MyDcOutput.Voltage < 5)
            {
                if (BusVoltageIsValid && MyDcOutput.Voltage > 42)
                    vRegulation = MyDcOutput.Voltage;
                else
                    vRegulation = 48f;
            }
            else
            {
                float targetVoltage = tempComp;

                // Compensation applies only when the temperature sensor alarm is off and at least
                // one battery exists.
                if (!Ea20BatteryTemperatureSensorFailure.IsOn && MyDcSystem.DicoOfBattery.Count > 0)
                {
                    // Example of the band: with a stored offset of 5, a new offset of 5.8 keeps 5,
                    // 6.2 replaces it, and 4.9 replaces it at once.
                    float dT = MyBattery.Temperature - 25;
                    if (dT > _lastTempCompT + 1 || dT < _lastTempCompT)
                        _lastTempCompT = dT;
                    // Scales the offset by Slope / 1000. A slope of -72 with an offset of 5 gives
                    // -0.36.
                    dT = _lastTempCompT * (DcSysModel.MyConfigTempCompensation.Slope / 1000f);
                    // Positive corrections are capped at MaxPositiveTempCompensation and negative
                    // ones are floored at MaxNegativeTempCompensation. For example, -0.36 with a
                    // floor of -0.3 becomes -0.3.
                    if (dT >= 0)
                    {
    
                        if (dT > DcSysModel.MyConfigTempCompensation.MaxPositiveTempCompensation)
                        {
                            dT = DcSysModel.MyConfigTempCompensation.MaxPositiveTempCompensation;
                        }
                    }
                    else
                    {
                        if (dT < DcSysModel.MyConfigTempCompensation.MaxNegativeTempCompensation)
                        {
                            dT = DcSysModel.MyConfigTempCompensation.MaxNegativeTempCompensation;
                        }
                    }
                    // The correction is added only in Float or Equalize mode, and only when
                    // enabled for that mode, so BatteryTest and other modes use the uncompensated
                    // target.
                    if (MyDcMode == SomeEnum.DCMode.Float && DcSysModel.MyConfigTempCompensation.EnableInFloatMode)
                    {
                        targetVoltage += dT;
                    }
                    else if (MyDcMode == SomeEnum.DCMode.Equalize && DcSysModel.MyConfigTempCompensation.EnableInEqualizeMode)
                    {
                        targetVoltage += dT;
                    }
                }

                // With a bus reading below 20 V or above 120 V, the target is used directly
                // without stepping. The 2.5 V rise limit below still applies.
                if (MyDcOutput.Voltage < 20f || MyDcOutput.Voltage > 120f)
                {
                    vRegulation = targetVoltage;
                }
                else
                {
                    // A positive error means the bus is below target and the set point should
                    // rise, while a negative error means it should fall.
                    float dc = targetVoltage - MyDcOutput.Voltage;
                    float delta;
                    if (dc > 0)
                    {
                        // The step is 0.5 V for errors over 1 V and 0.4 V for errors between 0.1
                        // and 1 V. Errors of 0.1 V or less give no step, which acts as a dead band.
                        if (dc > 1)
                            delta = 0.5f;
                        else if (dc > 0.1f)
                            delta = 0.4f;
                        else
                            delta = 0f;

                        // The voltage path always moves relative to the inverters' live set point,
                        // not the measured bus, and is clamped to 40..60 V. Example: set point
                        // 53.9, target 54.5, bus 54.0 gives a 0.5 error, a step of 0.4 and 54.3.
                        if (currentSetPoint + delta < 60)
                            vRegulation = currentSetPoint + delta;
                        else
                            vRegulation = 60;
                    }
                    else
                    {
                        // Mirrors the rising case with a floor of 40 V. Example: set point 55,
                        // target 54 and bus 54.6 give an error of -0.6, a step of 0.4 and a result
                        // of 54.6.
                        if (dc < -1)
                            delta = 0.5f;
                        else if (dc < -0.1f)
                            delta = 0.4f;
                        else
                            delta = 0f;

                        if (currentSetPoint > 40 + delta)
                            vRegulation = currentSetPoint - delta;
                        else
                            vRegulation = 40;
                    }
                }

                /////// CurrentRegulation
                float currentThresh;
                // In BatteryTest the target battery current is the negated discharge current, so
                // the battery is pulled toward discharging at that rate. In every other mode the
                // target is the ChLim1 charge limit.
                if (MyDcMode == SomeEnum.DCMode.BatteryTest)
                {
                    currentThresh = -DcSysModel.MyConfigTestBat.DischargeCurrent;
                }
                else
                {
                    currentThresh = DcSysModel.MyConfigBattery.ChLim1;
                }
                // A positive di means the battery current is below target and the set point steps
                // up, while a negative di steps it down. Steps are 0.08 for errors over 2.5 A,
                // 0.049999997 for errors over 0.2 A, and none within 0.2 A, with limits of 60 and
                // 40 V.
                float di = currentThresh - MyBattery.Current;

                float delta1;
                if (di > 0)
                {
                    if (di > 2.5f)
                        delta1 = 0.08f;
                    else if (di > 0.2f)
                        delta1 = 0.049999997f;
                    else
                        delta1 = 0f;

                    if (currentSetPoint + delta1 < 60)
                        vRegulationCurrent = currentSetPoint + delta1;
                    else
                        vRegulationCurrent = 60;
                }
                else
                {
                    if (di < -2.5f)
                        delta1 = 0.08f;
                    else if (di < -0.2f)
                        delta1 = 0.049999997f;
                    else
                        delta1 = 0f;

                    // Example: ChLim1 10 and a battery current of 14 A give di -4, so a set point
                    // of 54 drops to 53.92.
                    if (currentSetPoint > 40 + delta1)
                        vRegulationCurrent = currentSetPoint - delta1;
                    else
                        vRegulationCurrent = 40;
                }
            }

            float newVoltage;
            // The lower candidate wins, so the charge current limit can hold the voltage below the
            // bus target. Example: voltage path 54.3 and current path 53.92 give 53.92.
            if (vRegulation <= vRegulationCurrent)
                newVoltage = vRegulation;
            else
                newVoltage = vRegulationCurrent;

            // Do not go to fast
            if (newVoltage > _ethInviewGwInvSys1.SystemLiveSetPoint.Voltage + 2.5f)
            {
                // Caps any rise at 2.5 V above the live set point. The 40 V floor is applied only
                // inside this capped case.
                newVoltage = _ethInviewGwInvSys1.SystemLiveSetPoint.Voltage + 2.5f;

                if (newVoltage < 40)
                    newVoltage = 40;
            }

            // Logs the chosen set point and both candidates on every regulating call.
            CompasGlobals.Debug.DebugStringsRegulation.AddString("newVoltage: " + newVoltage.ToString("F2") +
                                                             " - VRegV: " + vRegulation.ToString("F2") + " - VRegI: " + vRegulationCurrent.ToString("F2"));
            // This system does not have to rotate the inverters
            _ethInviewGwInvSys1.SystemLiveSetPoint.Voltage = newVoltage;
            // The second inverter system receives the same set point as the first.
            if (_ethInviewGwInvSys2 != null)
            {
                _ethInviewGwInvSys2.SystemLiveSetPoint.Voltage = newVoltage;
            }
        }

        /// <summary>
        /// Rectifier and load values are computed before this call reads the new bus voltage and
        /// battery current. The divisions and products here therefore use the values from the
        /// previous cycle, and with a stored voltage of 0 the float division gives infinity or NaN
        /// instead of throwing.
        /// </summary>
        void UpdateAndCalculateDcSystemVariables()
        {
            // These counters start at zero and are copied unchanged into the rectifier fault and
            // limitation counts below.
            uint nThrowNumberRectDcFail = 0, nThrowNumberRectRemoteOff = 0, nThrowNumberRectOvt = 0,
                nThrowNumberRectComFail = 0, nThrowNumberRectMinorAlarm = 0,
                nThrowNumberRectFanFail = 0, nThrowNumberRectInCurrentLimitation = 0, nThrowNumberRectInPowerLimitation = 0,
                nThrowAverageNumber = 0, nAverageInPutAcNumber = 0;
            // The minimum starts at float.MaxValue and the maximum at 0, and both are copied as
            // they are into RectNominalCurrentMin and RectNominalCurrentMax.
            float rectNominalCurrentMin = float.MaxValue, rectNominalCurrentMax = 0, sumAverageOutputVoltage = 0, sumAverageAcVoltage = 0;

            GarderaDcInVars dci;

            #region Rectifiers and bus voltage

            // Values from the first gateway are written only while its status is Ok. Otherwise the
            // fields keep whatever they held before.
            if (_ethInviewGwInvSys1 != null && _ethInviewGwInvSys1.DevStatus == EnumEquipmentStatus.Ok)
            {
                dci = _ethInviewGwInvSys1.DcInOutGroups[0].DcIn;

                MyDcOutput.PowerMax = dci.InstalledPowerInW;
                MyDcOutput.PowerMaxNominal = dci.InstalledPowerInW;
                MyDcOutput.CurrentMax = MyDcOutput.PowerMax / MyDcOutput.Voltage;
                MyDcOutput.CurrentMaxNominal = MyDcOutput.CurrentMax;
                MyDcOutput.CurrentMaxNominalOnlyActive = MyDcOutput.CurrentMax;
                // With a second gateway present, current and power are the negated inputs even
                // when that makes them negative. With only one gateway, a negative input becomes a
                // positive output and a positive input gives 0. For example, -80 A gives 80 A and
                // +5 A gives 0.
                if (_ethInviewGwInvSys2 != null) // its not enough to have inviewgw 2. It can be off
                {
                    MyDcOutput.Current = -dci.IinDc;
                    MyDcOutput.Power = -dci.PinDc;
                }
                else
                {
                    if (dci.IinDc < 0)
                    {
                        MyDcOutput.Current = -dci.IinDc;
                    }
                    else
                    {
                        MyDcOutput.Current = 0;
                    }
                    if (dci.PinDc < 0)
                    {
                        MyDcOutput.Power = -dci.PinDc;
                    }
                    else
                    {
                        MyDcOutput.Power = 0;
                    }
                }
                // Present and active counts come from the first DC input group, CountSeen and
                // CountOkAc.
                NumberRectPresent = _ethInviewGwInvSys1.DcInOutGroups[0].DcIn.CountSeen;
                NumberRectActive = _ethInviewGwInvSys1.DcInOutGroups[0].DcIn.CountOkAc;
            }
            if (_ethInviewGwInvSys2 != null && _ethInviewGwInvSys2.DevStatus == EnumEquipmentStatus.Ok)
            {
                dci = _ethInviewGwInvSys2.DcInOutGroups[0].DcIn;

                MyDcOutput.PowerMax += dci.InstalledPowerInW;
                MyDcOutput.PowerMaxNominal += dci.InstalledPowerInW;
                // This recomputes the combined maximum current from the summed installed power of
                // both systems.
                MyDcOutput.CurrentMax = MyDcOutput.PowerMax / MyDcOutput.Voltage;
                MyDcOutput.CurrentMaxNominal = MyDcOutput.CurrentMax;
                MyDcOutput.CurrentMaxNominalOnlyActive = MyDcOutput.CurrentMax;
                // The second gateway's negated input current and power are added without clamping.
                MyDcOutput.Current += -dci.IinDc;
                MyDcOutput.Power += -dci.PinDc;
                NumberRectPresent += _ethInviewGwInvSys2.DcInOutGroups[0].DcIn.CountSeen;
                NumberRectActive += _ethInviewGwInvSys2.DcInOutGroups[0].DcIn.CountOkAc;
            }
            #endregion

            // Updating variables

            // battery power
            MyBattery.Power = MyDcOutput.Voltage * MyBattery.Current;

            // Output power and current
            float loadCur = MyDcOutput.Current - MyBattery.Current;
            // Load current is the output current minus the battery current, floored at 0. With an
            // output of 80 A, a battery charging at 20 A gives 60 A, and a battery discharging at
            // -10 A gives 90 A.
            if (loadCur < 0) loadCur = 0; // Making sure result is not negative
            MyDcOutput.CurrentLoad = loadCur;
            MyDcOutput.PowerLoad = MyDcOutput.Voltage * MyDcOutput.CurrentLoad;

            // Load percentages are computed only when the maximum power exceeds 1 W in magnitude,
            // and are otherwise reported as 100. Example: 5200 W of 15600 W gives about 33.3.
            if (Math.Abs(MyDcOutput.PowerMax) > 1f)
            {
                DcSystemLoad = 100 * MyDcOutput.Power / MyDcOutput.PowerMax;
                DcSystemLoadNominal = 100 * MyDcOutput.Power / MyDcOutput.PowerMaxNominal;
            }
            else
            {
                DcSystemLoad = 100f;
                DcSystemLoadNominal = 100f;
            }

            // The previous counts are set equal to the current counts on every cycle.
            NumberRectPresentPrevious = NumberRectPresent;
            NumberRectActivePrevious = NumberRectActive;

            // Rectifiers that are present but not active are counted as AC-failed.
            NumberRectAcFail = NumberRectPresent - NumberRectActive;
            NumberRectDcFail = nThrowNumberRectDcFail;
            NumberRectRemoteOff = nThrowNumberRectRemoteOff;
            NumberRectOvt = nThrowNumberRectOvt;
            NumberRectComFail = nThrowNumberRectComFail;
            NumberRectMinorAlarm = nThrowNumberRectMinorAlarm;
            NumberRectFanFail = nThrowNumberRectFanFail;
            NumberRectInCurrentLimitation = nThrowNumberRectInCurrentLimitation;
            NumberRectInPowerLimitation = nThrowNumberRectInPowerLimitation;

            RectNominalCurrentMin = rectNominalCurrentMin;
            RectNominalCurrentMax = rectNominalCurrentMax;

            // Averages are updated only when at least one sample was counted. Otherwise the
            // previous average is kept.
            if (nThrowAverageNumber > 0)
            {
                AverageOutputVoltage = sumAverageOutputVoltage / nThrowAverageNumber;
            }
            if (nAverageInPutAcNumber > 0)
            {
                AverageAcMainsVoltage = sumAverageAcVoltage / nAverageInPutAcNumber;
            }

            // Battery current integration
            foreach (uint coord in MyDcSystem.DicoOfBattery.Keys)
            {
                // This maps battery coordinates to node ids in pairs: coordinates 1 and 2 go to
                // node 0, and 3 and 4 go to node 1. Odd coordinates read shunt 1 and even
                // coordinates read shunt 2.
                uint ucid = (coord - 1) / 2;
                // Batteries whose mapped node id has no entry in MyUccNodesMcus keep their
                // previous current.
                if (MyUccNodesMcus.ContainsKey(ucid))
                {
                    MyDcSystem.DicoOfBattery[coord].ProxyBs.Current = coord % 2 == 0 ? MyUccNodesMcus[ucid].OdShunt2.Value : MyUccNodesMcus[ucid].OdShunt1.Value;
                }
            }
            float busVoltage;
            // With no bus voltage expression and at least one node, the bus voltage comes from
            // node 0's first voltage channel. It is valid only if marked valid and updated within
            // the last 2000 ms.
            if (string.IsNullOrEmpty(EvalBusVoltage.Expression) && MyUccNodesMcus.Count > 0)
            {
                MyDcOutput.Voltage = MyUccNodesMcus[0].OdVoltageX[0].Value;
                if (MyUccNodesMcus[0].OdVoltageX[0].Valid && MyUccNodesMcus[0].OdVoltageX[0].TimeSinceLastUpdateMs < 2000)
                {
                    BusVoltageIsValid = true;
                }
                else
                {
                    BusVoltageIsValid = false;
                }
            }
            else
            {
                // Otherwise the expression is evaluated. A NaN result or any exception sets the
                // voltage to 0 and marks it invalid, so ManageLvds skips the next pass and
                // regulation uses the safe branch.
                try
                {
                    busVoltage = EvalBusVoltage.GetFloatFromEval();
                    if (!float.IsNaN(busVoltage))
                    {
                        MyDcOutput.Voltage = busVoltage;
                        BusVoltageIsValid = true;
                    }
                    else
                    {
                        MyDcOutput.Voltage = 0;
                        BusVoltageIsValid = false;
                    }
                }
                catch
                {
                    MyDcOutput.Voltage = 0;
                    BusVoltageIsValid = false;
                }
            }

            float batCurrent = 0;
            // Battery current always comes from node 0's first shunt, whatever the battery current
            // expression holds. Without node 0, it is 0 and marked invalid.
            if (MyUccNodesMcus.ContainsKey(0))
            {
                batCurrent = MyUccNodesMcus[0].OdShunt1.Value;
                BatteryCurrentIsValid = true;
            }
            else
            {
                BatteryCurrentIsValid = false;
            }
            MyBattery.Current = batCurrent;

            float batTemperature;
            // Same selection as the bus voltage, except that a node reading is always marked
            // valid, with no freshness check.
            if (string.IsNullOrEmpty(EvalBatTemperature.Expression) && MyUccNodesMcus.Count > 0)
            {
                MyBattery.Temperature = MyUccNodesMcus[0].OdTemp1.Value;
                BatteryTemperatureIsValid = true;
            }
            else
            {
                try
                {
                    batTemperature = EvalBatTemperature.GetFloatFromEval();
                    if (!float.IsNaN(batTemperature))
                    {
                        MyBattery.Temperature = batTemperature;
                        BatteryTemperatureIsValid = true;
                    }
                    else
                    {
                        MyBattery.Temperature = 0;
                        BatteryTemperatureIsValid = false;
                    }
                }
                catch
                {
                    MyBattery.Temperature = 0;
                    BatteryTemperatureIsValid = false;
                }
            }

            // Tick differences are divided by 60000, so the ticks are read as milliseconds. For
            // example, 90000 ticks give 1.5 minutes.
            MinutesSinceLastAcFailBegin = (TimeMgr.CachedTickCount - TickstampLastMainsFailStart) / 60000f;
            MinutesSinceLastAcFailEnd = (TimeMgr.CachedTickCount - TickstampLastMainsFailEnd) / 60000f;
        }
        #endregion
    }
}
