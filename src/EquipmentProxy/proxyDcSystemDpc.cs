/*
 * Runs one DC power system made of rectifiers driven through a DpcSystem controller, with optional
 * measurement nodes, and exposes it as an equipment with data, alarm, configuration and control
 * tables. The host builds the tables through the InitTable overrides and attaches the controller
 * with InitWithDpc; until then RefreshSlow only marks the system absent. Each RefreshSlow
 * refreshes the controller and the nodes, pushes configuration to node 0, sums the present
 * rectifiers into TheOutput, and reads bus voltage, battery current and temperature from node 0 or
 * from configured expressions. Every 30 seconds it re-integrates the battery current. It then runs
 * the mode state machine across Safe, Float, ACFailure, BatteryTest and Equalize, and writes the
 * relay vector to node 0, while the alarm predicates and data getters read the TheOutput,
 * TheBattery and counter fields that this cycle writes.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Dpc;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.Strings;
using ZalmeMex.TimeLib;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Platform;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    /// <summary>
    /// Keeps one DC system's state between refreshes: the attached controller, the registered
    /// nodes, the counts and averages from the last rectifier scan, the validity flags of the three
    /// main measurements, and the results of battery integration and battery tests.
    /// </summary>
    public class ProxyDcSystemDpc : ProxyDcSystemWithDcMode
    {
        /// <summary>
        /// Set by InitWithDpc. RefreshSlow treats null as an absent system, but Locate, SetOnOff
        /// and ClearLocateRectifiers dereference it with no check, so InitWithDpc must run before
        /// any of them.
        /// </summary>
        DpcSystem _dpcForDcSystem;

        /// <summary>
        /// The equipment passed to the constructor. RefreshSlow writes its Present flag each cycle:
        /// false while no controller is attached, true once one is.
        /// </summary>
        public DcSystem DcSystem;

        /// <summary>
        /// Percent of output power over the live and the nominal maximum power, recomputed on each
        /// refresh. Both read 100 when the live maximum power is zero.
        /// </summary>
        float _dcSystemLoad;
        float _dcSystemLoadNominal;

        /// <summary>
        /// Last vector read from the DC system relays with argument 8. It is copied to node 0 at
        /// the end of each RefreshSlow, but only while that node is registered.
        /// </summary>
        public uint RelayVector;
        public float RectNominalCurrentMax;
        /// <summary>
        /// Starts at one million, but every call to UpdateAndCalculateDcSystemVariables overwrites
        /// it, and RectNominalCurrentMax too.
        /// </summary>
        public float RectNominalCurrentMin = 1000000.0f;

        /// <summary>
        /// Mean rectifier output voltage over present rectifiers that have a controller proxy. A
        /// refresh with no such rectifier leaves the previous mean in place.
        /// </summary>
        float _averageOutputVoltage;
        /// <summary>
        /// Counters replaced as a set on each refresh from the scan of present rectifiers. The
        /// Previous pair keeps the counts from the refresh before, so comparing the two shows a
        /// change between consecutive cycles.
        /// </summary>
        uint _numberRectPresent = 0;
        uint _numberRectPresentPrevious = 0;
        uint _numberRectActive = 0;
        uint _numberRectActivePrevious = 0;
        uint _numberRectACFail = 0;
        uint _numberRectDCFail = 0;
        uint _numberRectRemoteOff = 0;
        uint _numberRectOvt = 0;
        uint _numberRectComFail = 0;
        uint _numberRectMinorAlarm = 0;
        uint _numberRectFanFail = 0;
        uint _numberRectInCurrentLimitation = 0;
        uint _numberRectInPowerLimitation = 0;
        /// <summary>
        /// Minimal rectifier count, which its setter bounds to 0..100. MissingRectifiersAlarm fires
        /// when fewer rectifiers are present, so the default of 0 leaves that part of the alarm
        /// off.
        /// </summary>
        public uint ConfMinimalNumberOfRectifiers = 0;
        /// <summary>
        /// AC phase limits, read and written only by the configuration getters and setters below.
        /// The setters pass bounds of 0–240 V for the low limit, 80–600 V for the high limit and
        /// 0–40 V for the hysteresis.
        /// </summary>
        float _phase123LowLimit = 180f;
        float _phase123HighLimit = 250f;
        float _phase123Hysteresis = 5f;
        float _averageACMainsVoltage;

        // For DC System Modelisation    

        // Nodes Ucc
        public Dictionary<uint, NodeExtensionAdio10Mcu> MyUccNodesMcus = new Dictionary<uint, NodeExtensionAdio10Mcu>();

        /// <summary>
        /// Expression evaluators bound to this equipment; elements 151 and 152 configure the bus
        /// voltage and temperature ones. When the expression is non-empty, or no node is
        /// registered, its float result replaces the node reading. A NaN result or an exception
        /// zeroes the value and marks it invalid.
        /// </summary>
        ExpressionEvalEqu _evalBusVoltage;
        ExpressionEvalEqu _evalBatCurrent;
        ExpressionEvalEqu _evalBatTemperature;
        /// <summary>
        /// Validity flags rebuilt on every refresh. BusVoltageIsValid gates leaving Safe and all
        /// Float actions, and it feeds the bus voltage sense-failure alarm.
        /// BatteryTemperatureIsValid suppresses both temperature alarms through
        /// BatteryTemperatureSenseError.
        /// </summary>
        public bool BatteryCurrentIsValid;
        public bool BusVoltageIsValid;
        public bool BatteryTemperatureIsValid;

        /// <summary>
        /// Minutes since the tick stamps of the last mains-failure start and end, refreshed each
        /// cycle. The end value must exceed OnlyAfterNoACfailMinutes before Float starts a periodic
        /// equalize, a periodic test or a scheduled test.
        /// </summary>
        float _minutesSinceLastAcFailBegin;
        float _minutesSinceLastAcFailEnd;

        /// <summary>
        /// Seeds every mode and event tick stamp with the current cached tick count, so
        /// elapsed-minute figures start near zero. The matching wall-clock times take the default
        /// DateTime, which the Days-since properties treat as never. The mode starts in Safe, so no
        /// regulation mode is chosen until a valid bus voltage is seen.
        /// </summary>
        public ProxyDcSystemDpc(DcSystem dcsystem)
            : base(dcsystem)
        {
            _tickstampLastModeChange = CompasStaticVars.CachedTickCount;
            _timeLastModeChange = CompasStaticVars.CachedNow;
            _tickstampLastMainsFailStart = CompasStaticVars.CachedTickCount;
            _timeLastMainsFailStart = new DateTime();
            _tickstampLastMainsFailEnd = CompasStaticVars.CachedTickCount;
            _timeLastMainsFailEnd = new DateTime();
            _tickstampLastBatTestStart = CompasStaticVars.CachedTickCount;
            _timeLastBatTestStart = new DateTime();
            _tickstampLastBatTestEnd = CompasStaticVars.CachedTickCount;
            _timeLastBatTestEnd = new DateTime();
            _tickstampLastEqualizeStart = CompasStaticVars.CachedTickCount;
            _timeLastEqualizeStart = new DateTime();
            _tickstampLastEqualizeEnd = CompasStaticVars.CachedTickCount;
            _timeLastEqualizeEnd = new DateTime();

            // Preset model that supplies every configuration default and the min/max bounds read
            // by InitTableConfig and by the setters.
            SysModel = DcSystemModel.DcSystem6X2600W;

            // Battery integration runs when this 30-second wait expires. RefreshSlow then replaces
            // it with a fresh wait.
            _waitTimeoutBatteryIntegration = new WaitForTicks(TimeSpan.FromSeconds(30));

            MyDCMode = SomeEnum.DCMode.Safe;
            DcSystem = dcsystem;
            _evalBusVoltage = new ExpressionEvalEqu(BindedEqu);
            _evalBatCurrent = new ExpressionEvalEqu(BindedEqu);
            _evalBatTemperature = new ExpressionEvalEqu(BindedEqu);
        }

        /// <summary>
        /// Attaches the rectifier controller and points it back at the DC system and this proxy,
        /// then initialises the DC system tables. Returns true in every case. Until it runs,
        /// RefreshSlow keeps the system marked absent.
        /// </summary>
        public bool InitWithDpc(DpcSystem dpcForDcSystem)
        {
            _dpcForDcSystem = dpcForDcSystem;

            _dpcForDcSystem.EquipmentSimpleLink = MyDcSystem;
            _dpcForDcSystem.ProxyDcSystemDpc = this;
            _dpcForDcSystem.ClearLocate();

            MyDcSystem.InitTableAll();
            return true;
        }


        #region Nodes Ucc Interface

        /// <summary>
        /// Add Ucc modules to the dc system. module number should be 1, 2, 3 ...
        /// If the module already exist, it is replaced. 
        /// The equipment simple link is ensured.
        /// The [ProxyDcSystemDpc] is updated. 
        /// The Dpc feature is initiated.
        /// The EV for this type of device are linked with the [BindedEqu] of this instance of [ProxyDcSystemDpc].
        /// </summary>
        /// <param name="number"></param>
        /// <param name="nd"></param>
        public void AddOrUpdateNodeUcc(uint number, NodeExtensionAdio10Mcu nd)
        {
            // Key 0 is the node RefreshSlow reads for bus voltage, battery current, temperature,
            // configuration sync and relays; node k serves battery strings 2k+1 and 2k+2. To
            // replace a node, its elements are unlinked first. GetDcLinkableElements looks the
            // node up in the dictionary, so the unlink must run while the old entry is still
            // present.
            if (MyUccNodesMcus.ContainsKey(number))
            {
                LinkableElements prevLe = GetDcLinkableElements(number);
                if (prevLe != null)
                {
                    prevLe.UnlinkWithEquipment(BindedEqu);
                }
                MyUccNodesMcus.Remove(number);
            }

            // After the removal above this test passes. The node gets the DC system link and its
            // DPC features before its elements are fetched and linked with this equipment, in that
            // order.
            if (!MyUccNodesMcus.ContainsKey(number))
            {
                nd.EquipmentSimpleLink = MyDcSystem;
                MyUccNodesMcus.Add(number, nd);
                nd.InitDpcFeatures();
                LinkableElements le = GetDcLinkableElements(number);
                if (le != null)
                {
                    le.LinkWithEquipment(BindedEqu);
                }
            }
        }

        /// <summary>
        /// Return the [LinkableElements] which have to receive events and variables from a distant device
        /// if this distant device is a 'Ucc'.
        /// The access is done through ['NodeExtension'] to the [Equipment]
        /// </summary>
        /// <param name="adio10Number"></param>
        /// <returns></returns>
        LinkableElements GetDcLinkableElements(uint adio10Number)
        {
            // Returns null for an unregistered node. For key n the component label takes n+1, and
            // the numeric arguments follow fixed strides: key 0 gives 1, 30, 201, 201, 201; key 1
            // gives 2, 40, 251, 251, 251; key 2 gives 3, 50, 301, 301, 301.
            if (MyUccNodesMcus.ContainsKey(adio10Number))
            {
                StrPtrWithParams swpExtCompenent = StrPtrWithParams.New(CStr.DcSyst.AdioX, adio10Number + 1);
                return MyUccNodesMcus[adio10Number].GetLinkableElementsForDcSystem(
                    MyDcSystem,
                    adio10Number + 1,
                    swpExtCompenent,
                    30 + 10 * adio10Number,
                    (adio10Number * 50 + 201),
                    (adio10Number * 50 + 201),
                    (adio10Number * 50 + 201));
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region refresh
        public override void InitTableDescription()
        {
            MyDcSystem.AddStandardEquipmentDescriptionReference(1, 2, "ECOR3048");
        }

        /// <summary>
        /// Days since the last battery test ended, or 0 while the end time is still
        /// DateTime.MinValue, which is what the constructor's new DateTime() gives. A 0 never
        /// exceeds a positive DaysPeriod, so no periodic test starts from this value until an end
        /// time is recorded.
        /// </summary>
        float DaysSinceLastBatteryTestEnd
        {
            get
            {
                if (_timeLastBatTestEnd == DateTime.MinValue)
                {
                    return 0.0f;
                }
                else
                {
                    return (float)(CompasStaticVars.CachedNow - _timeLastBatTestEnd).TotalDays;
                }
            }
        }

        /// <summary>
        /// Forwards to the controller with no null check, so the controller must already be
        /// attached.
        /// </summary>
        public void ClearLocateRectifiers()
        {
            _dpcForDcSystem.ClearLocate();
        }

        /// <summary>
        /// Rectifier ids missing from DicoOfRectifiers are ignored, and the caller gets no result.
        /// Known ids go to the controller, which must be attached.
        /// </summary>
        public void Locate(uint rectifierId)
        {
            if (!DicoOfRectifiers.ContainsKey(rectifierId))
            {
                return;
            }
            else
            {
                _dpcForDcSystem.Locate(rectifierId);
            }
        }

        /// <summary>
        /// Same guard as Locate. SetOff goes to the controller unchanged for known ids, and unknown
        /// ids are dropped without notice.
        /// </summary>
        public void SetOnOff(uint rectifierId, bool SetOff)
        {
            if (!DicoOfRectifiers.ContainsKey(rectifierId))
            {
                return;
            }
            else
            {
                _dpcForDcSystem.SetOnOff(rectifierId, SetOff);
            }
        }


        /// <summary>
        /// Registers the control commands. The save command only raises a flag and answers
        /// CommandExecuting. The write to node 0 happens in the next RefreshSlow, inside
        /// SynchronizeConfigWithMcuMaster, so with no node registered the request stays pending.
        /// </summary>
        public override void InitTableControl()
        {
            ECO_SaveConfigurationInMCU = new ElementControl(BindedEqu, 51, CStr.DcSyst.SaveConfigurationInMCU,
                CStr._site.Save, null, new ElementControl.AFunction(SaveConfigurationInMcuCommand),
                "Save configuration parameters in the ADIO microcontroller. If comp@s is not present, the system will be correctly managed.");
            // Makes the save command reachable through Modbus.
            ECO_SaveConfigurationInMCU.AccessibleFromModbus = true;

            ElementControl eco;
            eco = new ElementControl(BindedEqu, 21, CStr.Rect.LocateRectifierClear, CStr.Gen.Locate, null, new ElementControl.AFunction(ClearLocateCommand), "");
            eco.AccessibleFromModbus = true;


            eco = new ElementControl(BindedEqu, 21, CStr.Rect.LocateRectifierClear, CStr.Gen.Locate, null, new ElementControl.AFunction(ClearLocateCommandBis), "");
            eco.AccessibleFromModbus = true;
            MyDcSystem.AddStandardEquipmentControl();
        }





        /// <summary>
        /// Registers the data elements. Bus voltage, battery current and battery temperature are
        /// kept in fields because their data records are read later: UpdateCurrentIntegrationInfo
        /// uses the battery current record and ExitBatteryTestMode uses all three. This method must
        /// therefore run before either of them.
        /// </summary>
        public override void InitTableData()
        {
            #region general information
            ElementData eda;

            // The numeric form is the mode enum cast to int by GetDcModeObj; the text form comes
            // from DCModeToString.
            new ElementData(BindedEqu, 1, CStr.DcSyst.DCMode, CStr.Gen.General, null, SomeEnum.Unit.NoneNumber, GetDcModeStr,
                GetDcModeObj, RecordMode.DisabledByDefault, "The DC system can have 4 values: 'FLOAT', 'BOOST', 'BATTERY_TEST' or 'AC_FAILURE'");

            new ElementData(BindedEqu, 2, CStr.DcSyst.PreviousDCMode, CStr.Gen.General, null, SomeEnum.Unit.NoneNumber, GetPreviousDcModeStr,
                GetPreviousDcModeObj, RecordMode.DisabledByDefault, "The previous value of the DC Mode");

            // Recorded with MandatoryForBatTest, like battery current and temperature below.
            // ExitBatteryTestMode builds the discharge record from the stored history of these
            // three records.
            _edBusVoltage = new ElementData(BindedEqu, 11, CStr.DcSyst.BusVoltage, CStr.Gen.General, null, SomeEnum.Unit.Volt,
                GetBusVoltageStr, GetBusVoltageObj, RecordMode.MandatoryForBatTest,
                "The DC bus voltage in volt.") { DataType = CStr.DataTypes.Voltage60 };

            // Reports _dcSystemLoad, which divides output power by the live maximum power, not by
            // the nominal one.
            new ElementData(BindedEqu, 12, CStr.DcSyst.RatioDeliveredOnAvailablePower, CStr.Gen.General, null, SomeEnum.Unit.Percent,
                GetDcSystemLoadStr, GetDcSystemLoadObj, RecordMode.DisabledByDefault,
                "This is the ratio of the delivered power divided by the installed power, in %.");

            new ElementData(BindedEqu, 13, CStr.DcSyst.MinutesSinceLastACFailureBegin, CStr.Gen.General, null, SomeEnum.Unit.minute,
                GetMinutesSinceLastAcFailBeginStr, GetMinutesSinceLastAcFailBeginObj, RecordMode.DisabledByDefault,
                "The number of minute since the last AC Failure begin");

            new ElementData(BindedEqu, 14, CStr.DcSyst.MinutesSinceLastACFailureEnd, CStr.Gen.General, null, SomeEnum.Unit.minute,
                GetMinutesSinceLastAcFailEndStr, GetMinutesSinceLastAcFailEndObj, RecordMode.DisabledByDefault,
                "The number of minute since the last AC Failure end");
            #endregion

            #region Rectifier information
            new ElementData(BindedEqu, 21, CStr.DcSyst.RectifiersOutputPower, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.Watt,
                GetOutputPowerStr, GetOutputPowerObj, RecordMode.EnabledByDefault,
                "The sum of the delivered rectifier power");

            new ElementData(BindedEqu, 22, CStr.DcSyst.RectifiersOutputCurrent, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.Ampere,
                GetOutputCurrentStr, GetOutputCurrentObj, RecordMode.EnabledByDefault,
                "The sum of the delivered rectifier current");

            new ElementData(BindedEqu, 23, CStr.DcSyst.RectifiersOutputPowerMaxNominal, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.Watt,
                GetOutputPowerMaxNominalStr, GetOutputPowerMaxNominalObj, RecordMode.DisabledByDefault,
                "The sum of the deliverable rectifier nominal power.");

            new ElementData(BindedEqu, 24, CStr.DcSyst.RectifiersOutputCurrentMaxNominal, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.Ampere,
                GetOutputCurrentMaxNominalStr, GetOutputCurrentMaxNominalObj, RecordMode.DisabledByDefault,
                "The sum of the deliverable nominal rectifier current.");

            new ElementData(BindedEqu, 25, CStr.DcSyst.RectifiersOutputPowerMaxLive, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.Watt,
                GetOutputPowerMaxStr, GetOutputPowerMaxObj, RecordMode.DisabledByDefault,
                "The sum of the deliverable rectifier power, taking into account any rectifier power limitation due to temperature, manual defined limitation, etc.");

            new ElementData(BindedEqu, 26, CStr.DcSyst.RectifiersOutputCurrentMaxLive, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.Ampere,
                GetOutputCurrentMaxStr, GetOutputCurrentMaxObj, RecordMode.DisabledByDefault,
                "The sum of the deliverable rectifier current. If the system is in battery test, in battery current limitation or in temeperature derating, that value will be lower that the nominal.");

            // Published with the same Voltage60 data type as the bus voltage; the type is set
            // after construction instead of in an initializer.
            eda = new ElementData(BindedEqu, 27, CStr.DcSyst.AverageOutputVoltage, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.Volt,
                GetAverageOutputVoltageStr, GetAverageOutputVoltageObj, RecordMode.DisabledByDefault,
                CStr.DcSyst.AverageOutputVoltageHelp.Str);
            eda.DataType = CStr.DataTypes.Voltage60;

            new ElementData(BindedEqu, 32, CStr.DcSyst.NumberOfPresentRectifier, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.NoneNumber,
                GetNumberRectPresentStr, GetNumberRectPresentObj, RecordMode.DisabledByDefault,
                "The actual number of present rectifier in this dc system");

            // Counts present rectifiers that have a controller proxy. MainsFailureAlarm raises the
            // mains failure when this count is zero.
            new ElementData(BindedEqu, 34, CStr.DcSyst.NumberOfActiveRectifier, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.NoneNumber,
                GetNumberRectActiveStr, GetNumberRectActiveObj, RecordMode.DisabledByDefault,
                "The actual number of active rectifier in this dc system. An active rectifier is a rectifier which is present, DC OK, AC OK and not in remote off.");

            new ElementData(BindedEqu, 35, CStr.DcSyst.NumberOfACFailRectifier, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.NoneNumber,
                GetNumberRectACFailStr, GetNumberRectACFailObj, RecordMode.DisabledByDefault,
                "The actual number or rectifier in AC Failure.");

            new ElementData(BindedEqu, 36, CStr.DcSyst.NumberOfDCFailRectifier, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.NoneNumber,
                GetNumberRectDCFailStr, GetNumberRectDCFailObj, RecordMode.DisabledByDefault,
                "The actual number or rectifier with DC Failure.");

            new ElementData(BindedEqu, 37, CStr.DcSyst.NumberOfRemoteOffRectifier, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.NoneNumber,
                GetNumberRectRemoteOffStr, GetNumberRectRemoteOffObj, RecordMode.DisabledByDefault,
                "The actual number or rectifier in remote off.");

            new ElementData(BindedEqu, 38, CStr.DcSyst.NumberOfOverTemperatureRectifier, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.None,
                GetNumberRectOvtStr, GetNumberRectOvtObj, RecordMode.DisabledByDefault,
                "The actual number or rectifier in OVer Temperature.");

            new ElementData(BindedEqu, 39, CStr.DcSyst.NumberOfCommFailRectifier, CStr.DcSyst.Rectifiers, null,
                SomeEnum.Unit.NoneNumber, GetNumberRectComFailStr, GetNumberRectComFailObj, RecordMode.DisabledByDefault,
                CStr.DcSyst.NumberOfCommFailRectifierHelp.Str);
            # endregion

            // Mean of the AC input voltages reported by the rectifiers counted as active. A
            // refresh with none of them keeps the last mean.
            eda = new ElementData(BindedEqu, 44, CStr.DcSyst.AverageInputVoltage, CStr.DcSyst.Mains, null, SomeEnum.Unit.Volt,
                GetAverageACMainsVoltageStr, GetAverageACMainsVoltageObj, RecordMode.DisabledByDefault,
               CStr.DcSyst.AverageInputVoltageHelp.Str);

            #region load
            // Load figures are derived, not measured: rectifier output current minus battery
            // current, floored at zero, then multiplied by bus voltage.
            new ElementData(BindedEqu, 51, CStr.DcSyst.LoadPower, CStr.DcSyst.Load, null, SomeEnum.Unit.Watt,
                GetLoadPowerStr, GetLoadPowerObj, RecordMode.EnabledByDefault,
                "Estimation of the load power consumption");

            new ElementData(BindedEqu, 52, CStr.DcSyst.LoadCurrent, CStr.DcSyst.Load, null, SomeEnum.Unit.Ampere,
                GetLoadCurrentStr, GetLoadCurrentObj, RecordMode.EnabledByDefault,
                "Estimation of the load current consumption");
            #endregion
            #region Battery

            // Sign convention used across this class: positive battery current means charging.
            // BatteryOnDischarge and the battery test checks therefore compare against negated
            // thresholds.
            _edBatteryCurrent = new ElementData(BindedEqu, 61, CStr.DcSyst.BatteryInputCurrent, CStr.DcSyst.Battery, null, SomeEnum.Unit.Ampere,
                GetBatteryCurrentStr, GetBatteryCurrentObj, RecordMode.MandatoryForBatTest,
                "Measurement of the battery input current. A negative value means that the battery is discharging");

            new ElementData(BindedEqu, 62, CStr.DcSyst.BatteryInputPower, CStr.DcSyst.Battery, null, SomeEnum.Unit.Watt,
                GetBatteryPowerStr, GetBatteryPowerObj, RecordMode.EnabledByDefault,
                "Measurement of the battery input power. A negative value means that the battery is discharging");

            _edTempBat = new ElementData(BindedEqu, 71, CStr.DcSyst.BatteryTemperature, CStr.DcSyst.Battery, null, SomeEnum.Unit.DegreeCelcius,
                GetBatteryTemperatureStr, GetBatteryTemperatureObj, RecordMode.MandatoryForBatTest,
                "The battery temperature") { DataType = CStr.DataTypes.Temperature };

            // This element and the next two are fed by UpdateCurrentIntegrationInfo, which runs at
            // most once per 30-second wait, so they can lag the live current by up to that long.
            EdBatteryChargeCapacity = new ElementData(BindedEqu, 91, CStr.DcSyst.BatteryChargeCapacity, CStr.DcSyst.Battery, null, SomeEnum.Unit.Percent,
                GetBatteryRemainingCapacityStr, GetBatteryRemainingCapacityObj, RecordMode.DisabledByDefault,
                "The battery charge capacity, calculated by integration of the current.");

            EdCalculatedAutonomy = new ElementData(BindedEqu, 92, CStr.DcSyst.CalculatedAutonomy, CStr.DcSyst.Battery, null, SomeEnum.Unit.minute,
                GetCalculatedAutonomyStr, GetCalculatedAutonomyObj, RecordMode.DisabledByDefault,
                "Calculation of the remaining autonomy");

            EdBatteryCurrentIntegrationAh = new ElementData(BindedEqu, 94, CStr.DcSyst.BatteryCurrentIntegration, CStr.DcSyst.Battery, null, SomeEnum.Unit.AmpereHour,
                GetBatteryCurrentIntegrationAhStr, GetBatteryCurrentIntegrationAhObj, RecordMode.DisabledByDefault,
                "Actual value of the integration of the current, in Ampere * hour");
            #endregion
        }

        #region Alarms

        /// <summary>
        /// Registers the alarms. Several predicates read their own alarm's IsOn to apply
        /// hysteresis, and the rectifier failure predicates read other alarms. Each field must be
        /// assigned here before any predicate is evaluated.
        /// </summary>
        public override void InitTableAlarm()
        {
            Ea01DCBusExtraLow = new ElementAlarm(BindedEqu, 1, CStr.DcSyst.DCBusExtraLow, CStr.DcSyst.DCBus,
                SomeEnum.SeverityType.Major, 1, DCBusExtraLowAlarm, "The bus voltage is extra low ");

            Ea02DCBusLow = new ElementAlarm(BindedEqu, 2, CStr.DcSyst.DCBusLow, CStr.DcSyst.DCBus,
                SomeEnum.SeverityType.Minor, 2, DCBusLowAlarm, "The bus voltage is low");

            Ea03DcBusHigh = new ElementAlarm(BindedEqu, 3, CStr.DcSyst.DCBusHigh, CStr.DcSyst.DCBus,
                SomeEnum.SeverityType.Minor, 2, DCBusHighAlarm, "The bus voltage is high");

            Ea04DcBusExtraHigh = new ElementAlarm(BindedEqu, 4, CStr.DcSyst.DCBusExtraHigh, CStr.DcSyst.DCBus,
                SomeEnum.SeverityType.Major, 1, DCBusExtraHighAlarm, "The bus voltage is extra high");

            // While this alarm is on, RefreshSlow moves Float to Safe and will not leave Safe.
            Ea05BusVoltageSenseFailure = new ElementAlarm(BindedEqu, 5, CStr.DcSyst.DCBusVoltageSenseFailure, CStr.DcSyst.DCBus, null,
                SomeEnum.SeverityType.Major, 1, BusVoltageSenseFailureAlarm, "The DC bus voltage sense is defect or unconnected", 4);

            // Its predicate is true when no rectifier is active. RefreshSlow uses IsOn to enter
            // ACFailure mode and to leave it.
            Ea06MainsFailure = new ElementAlarm(BindedEqu, 6, CStr.DcSyst.MainsFailure, CStr.DcSyst.ACBus,
                SomeEnum.SeverityType.Minor, 4, MainsFailureAlarm, "All the phases are down");

            Ea10OneRectifierFailure = new ElementAlarm(BindedEqu, 10, CStr.DcSyst.OneRectifierFailure, CStr.DcSyst.Rectifiers, null,
                SomeEnum.SeverityType.Minor, 2, OneRectifierFailureAlarm, "One rectifier must be replaced", 5);

            Ea11MoreThanOneRectifierFailure = new ElementAlarm(BindedEqu, 11, CStr.DcSyst.MoreThanOneRectifierFailure, CStr.DcSyst.Rectifiers,
                SomeEnum.SeverityType.Major, 1, MoreThanOneRectifierFailureAlarm, "More than one rectifier must be replaced");

            // Fires when fewer rectifiers are present than ConfMinimalNumberOfRectifiers, or when
            // the communication-failure count is not zero.
            Ea12MissingRectifiers = new ElementAlarm(BindedEqu, 12, CStr.DcSyst.MissingRectifiersCommLost, CStr.DcSyst.Rectifiers,
                SomeEnum.SeverityType.Major, 1, MissingRectifiersAlarm, "There is not enough rectifier according to the minimal number of rectifier configuration element. It can also a problem of communication with some rectifiers");

            Ea13BatteryLastTestFailed = new ElementAlarm(BindedEqu, 13, CStr.DcSyst.BatteryLastTestFailed, CStr.DcSyst.Battery,
                SomeEnum.SeverityType.Minor, 3, BatteryLastTestFailedAlarm, "The last battery test did not succeed. Maybe the battery should be replaced.");

            Ea14BatteryOnDischarge = new ElementAlarm(BindedEqu, 14, CStr.DcSyst.BatteryOnDischarge, CStr.DcSyst.Battery,
            SomeEnum.SeverityType.Minor, 3, BatteryOnDischarge, "The battery is discharging. This means that the load is too high for the installed rectifiers. This alarm is inactive when the system in AC Failure or during a battery test.");

            // The three temperature alarms read TheBattery.Temperature and the TempHigh, TempLow
            // and TempHysteresis settings. High and low both stay off while the sensor is judged
            // faulty.
            Ea18BatteryTemperatureHigh = new ElementAlarm(BindedEqu, 18, CStr.DcSyst.BatteryTemperatureTooHigh,
                           CStr.DcSyst.Battery,
                           SomeEnum.SeverityType.Minor,
                           3, BatteryTemperatureHighAlarm,
                           "The temperature of the battery is too high.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.");
            Ea18BatteryTemperatureHigh.Fixing = "Check battery temperature";

            Ea19BatteryTemperatureLow = new ElementAlarm(BindedEqu, 19, CStr.DcSyst.BatteryTemperatureTooLow,
                           CStr.DcSyst.Battery,
                           SomeEnum.SeverityType.Minor,
                           3, BatteryTemperatureLowAlarm,
                           "The temperature of the battery is too low.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.");
            Ea19BatteryTemperatureLow.Fixing = "Check battery temperature";

            Ea20BatteryTemperatureSensorFailure = new ElementAlarm(BindedEqu, 20, CStr.DcSyst.BatteryTemperatureSensorFail,
                           CStr.DcSyst.Battery,
                           SomeEnum.SeverityType.Minor,
                           3, BatteryTemperatureSenseError,
                           "The battery temperature sensor (NTC) is not working properly.");
            Ea20BatteryTemperatureSensorFailure.Fixing = "Check battery sensor";
        }

        /// <summary>
        /// Latches with hysteresis: it rises above TempHigh, then holds while the temperature stays
        /// above TempHigh minus TempHysteresis. With 40 °C and 5 °C it turns on above 40, stays on
        /// at 36 and clears at 35. A sensor fault forces false before any comparison.
        /// </summary>
        bool BatteryTemperatureHighAlarm()
        {
            if (BatteryTemperatureSenseError())
                return false;

            if (TheBattery.Temperature > SysModel.MyConfigBattery.TempHigh)
                return true;

            if (Ea18BatteryTemperatureHigh.IsOn &&
                TheBattery.Temperature > (SysModel.MyConfigBattery.TempHigh - SysModel.MyConfigBattery.TempHysteresis))
                return true;

            return false;
        }

        /// <summary>
        /// Mirror of the high alarm: it rises below TempLow, then holds while the temperature stays
        /// below TempLow plus TempHysteresis. With 0 °C and 5 °C it turns on below 0, stays on at 4
        /// and clears at 5.
        /// </summary>
        public bool BatteryTemperatureLowAlarm()
        {
            if (BatteryTemperatureSenseError())
                return false;

            if (TheBattery.Temperature < SysModel.MyConfigBattery.TempLow)
                return true;

            if (Ea19BatteryTemperatureLow.IsOn &&
                TheBattery.Temperature < (SysModel.MyConfigBattery.TempLow + SysModel.MyConfigBattery.TempHysteresis))
                return true;

            return false;
        }

        /// <summary>
        /// Either condition alone counts as a fault. BatteryTemperatureIsValid is false after a NaN
        /// or a failing expression evaluation, and any reading at or below -38 °C is also treated
        /// as a fault.
        /// </summary>
        public bool BatteryTemperatureSenseError()
        {
            if (BatteryTemperatureIsValid == false)
                return true;

            if (TheBattery.Temperature <= -38.0f)
                return true;

            return false;
        }

        #endregion

        #region Config
        /// <summary>
        /// Registers the configuration elements. Each range is built from the model's min, max and
        /// default values, and the matching setter passes the same min and max to its parse call,
        /// so changing a bound in the model affects both.
        /// </summary>
        public override void InitTableConfig()
        {
            _ecDCBusVotageAt25 = new ElementConfig(BindedEqu, 1, CStr.DcSyst.DCBusFloatVoltageat25DegC, CStr.DcSyst.BusVoltage, null, SomeEnum.Unit.Volt,
                new ElementConfig.MyGetDelegate(GetDcBusFloatVoltageAt25), new ElementConfig.MySetDelegate(SetDcBusFloatVoltageAt25),
                "The floating dc bus voltage of the system at 25 Celsius degree",
                SomeFunctions.Range(SysModel.MyConfigVbusMin.Float25, SysModel.MyConfigVbusMax.Float25, SysModel.MyConfigVbus.Float25));

            _ecDCBusVoltageExtraLow = new ElementConfig(BindedEqu, 2, CStr.DcSyst.DCBusVoltageExtraLow, CStr.DcSyst.BusVoltage,
                CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetDcBusVoltageExtraLow), new ElementConfig.MySetDelegate(SetDcBusVoltageExtraLow),
                "The bus voltage under which the alarm 'DC Bus Voltage Extra Low' is set.",
                SomeFunctions.Range(SysModel.MyConfigVbusMin.ExtraLow, SysModel.MyConfigVbusMax.ExtraLow, SysModel.MyConfigVbus.ExtraLow));

            _ecDCBusVoltageExtraLowHyst = new ElementConfig(BindedEqu, 3, CStr.DcSyst.DCBusVoltageExtraLowHysteresis, CStr.DcSyst.BusVoltage,
                CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetDcBusVoltageExtraLowHyst), new ElementConfig.MySetDelegate(SetDcBusVoltageExtraLowHyst),
                "The voltage hysteresis on the alarm 'DC Bus Voltage Extra Low'.",
                SomeFunctions.Range(SysModel.MyConfigVbusMin.ExtraLowHyst, SysModel.MyConfigVbusMax.ExtraLowHyst, SysModel.MyConfigVbus.ExtraLowHyst));

            _ecDCBusVoltageLow = new ElementConfig(BindedEqu, 4, CStr.DcSyst.DCBusVoltageLow, CStr.DcSyst.BusVoltage,
                CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetDcBusVoltageLow), new ElementConfig.MySetDelegate(SetDcBusVoltageLow),
                "The bus voltage under which the alarm 'DC Bus Voltage Low' is set.",
                SomeFunctions.Range(SysModel.MyConfigVbusMin.Low, SysModel.MyConfigVbusMax.Low, SysModel.MyConfigVbus.Low));

            _ecDCBusVoltageLowHyst = new ElementConfig(BindedEqu, 5, CStr.DcSyst.DCBusVoltageLowHysteresis, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
                SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetDcBusVoltageLowHyst), new ElementConfig.MySetDelegate(SetDcBusVoltageLowHyst),
                "The voltage hysteresis on the alarm 'DC Bus Voltage Low",
                SomeFunctions.Range(SysModel.MyConfigVbusMin.LowHyst, SysModel.MyConfigVbusMax.LowHyst, SysModel.MyConfigVbus.LowHyst));

            _ecDCBusVoltageHigh = new ElementConfig(BindedEqu, 6, CStr.DcSyst.DCBusVoltageHigh, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
                SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetDcBusVoltageHigh), new ElementConfig.MySetDelegate(SetDcBusVoltageHigh),
                "The bus voltage over which the alarm 'DC Bus Voltage High' is set.",
                SomeFunctions.Range(SysModel.MyConfigVbusMin.High, SysModel.MyConfigVbusMax.High, SysModel.MyConfigVbus.High));

            _ecDCBusVoltageHighHyst = new ElementConfig(BindedEqu, 7, CStr.DcSyst.DCBusVoltageHighHysteresis, CStr.DcSyst.BusVoltage,
                CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetDcBusVoltageHighHyst), new ElementConfig.MySetDelegate(SetDcBusVoltageHighHyst),
                "The voltage hysteresis on the alarm 'DC Bus Voltage High",
                SomeFunctions.Range(SysModel.MyConfigVbusMin.HighHyst, SysModel.MyConfigVbusMax.HighHyst, SysModel.MyConfigVbus.HighHyst));

            _ecDCBusVoltageExtraHigh = new ElementConfig(BindedEqu, 8, CStr.DcSyst.DCBusVoltageExtraHigh, CStr.DcSyst.BusVoltage,
                CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetDcBusVoltageExtraHigh), new ElementConfig.MySetDelegate(SetDcBusVoltageExtraHigh),
                "The bus voltage over which the alarm 'DC Bus Voltage Extra High' is set.",
                SomeFunctions.Range(SysModel.MyConfigVbusMin.ExtraHigh, SysModel.MyConfigVbusMax.ExtraHigh, SysModel.MyConfigVbus.ExtraHigh));

            _ecDCBusVoltageExtraHighHyst = new ElementConfig(BindedEqu, 9, CStr.DcSyst.DCBusVoltageExtraHighHysteresis, CStr.DcSyst.BusVoltage,
                CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetDcBusVoltageExtraHighHyst), new ElementConfig.MySetDelegate(SetDcBusVoltageExtraHighHyst),
                "The voltage hysteresis on the alarm 'DC Bus Voltage Extra High",
                SomeFunctions.Range(SysModel.MyConfigVbusMin.ExtraHighHyst, SysModel.MyConfigVbusMax.ExtraHighHyst, SysModel.MyConfigVbus.ExtraHighHyst));

            _ecTemperatureCompensationSlope = new ElementConfig(BindedEqu, 21, CStr.DcSyst.TemperatureCompensationSlope, CStr.DcSyst.TemperatureCompensation,
                null, SomeEnum.Unit.mVbyDegreeC, new ElementConfig.MyGetDelegate(GetTempCompensationSlope), new ElementConfig.MySetDelegate(SetTempCompensationSlope), "The slope of the battery temperature compensation in mv/degree. For a 48V system, -72mV/degree is often used.",
                SomeFunctions.Range(SysModel.MyConfigTempCompensationMin.Slope, SysModel.MyConfigTempCompensationMax.Slope, SysModel.MyConfigTempCompensation.Slope));

            _ecMaximumPositiveTemperatureCompensation = new ElementConfig(BindedEqu, 22, CStr.DcSyst.MaximumPositiveTemperatureCompensation, CStr.DcSyst.TemperatureCompensation,
                null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetMaxPositiveTempCompensation), new ElementConfig.MySetDelegate(SetMaxPositiveTempCompensation), "The maximal allowed positive compensation.",
                SomeFunctions.Range(SysModel.MyConfigTempCompensationMin.MaxPositiveTempCompensation, SysModel.MyConfigTempCompensationMax.MaxPositiveTempCompensation, SysModel.MyConfigTempCompensation.MaxPositiveTempCompensation));

            _ecMaximumNegativeTemperatureCompensation = new ElementConfig(BindedEqu, 23, CStr.DcSyst.MaximumNegativeTemperatureCompensation, CStr.DcSyst.TemperatureCompensation,
                null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetMaxNegativeTempCompensation), new ElementConfig.MySetDelegate(SetMaxNegativeTempCompensation), "The maximal allowed negative compensation.",
                SomeFunctions.Range(SysModel.MyConfigTempCompensationMin.MaxNegativeTempCompensation, SysModel.MyConfigTempCompensationMax.MaxNegativeTempCompensation, SysModel.MyConfigTempCompensation.MaxNegativeTempCompensation));

            // Boolean element tagged with LicInfo.Battery. Its list of choices comes from
            // ArraysOfChoices.Boolean.
            ElementConfig ec = new ElementConfig(BindedEqu, 24, CStr.DcSyst.EnableTemperatureCompensationInFloatMode, CStr.DcSyst.TemperatureCompensation,
                null, SomeEnum.Unit.NoneBool, new ElementConfig.MyGetDelegate(GetEnableTempCompensationInFloatMode), new ElementConfig.MySetDelegate(SetEnableTempCompensationInFloatMode), "",
                SomeFunctions.Range(true, false, true), LicInfo.Battery);
            ec.GetArrayOfChoices = new ElementConfig.GetArrayOfAvailableArguments(ArraysOfChoices.Boolean);


            // Not kept in a field. Its getter reports how many strings exist, and its setter can
            // only add strings, up to 4.
            new ElementConfig(BindedEqu, 30, CStr.DcSyst.NumberOfBatteryString, CStr.DcSyst.Battery, null, SomeEnum.Unit.None,
                new ElementConfig.MyGetDelegate(GetNumberOfBatteryString), new ElementConfig.MySetDelegate(SetNumberOfBatteryString),
                "This is the number of battery string you want to monitor. If you have a battery, it must be set to at least 1. If not, the battery features like the battery temperature compensation won't be enabled. You are able to specify current limitation globally at the dc system level, and string by string at the battery level.",
                SomeFunctions.Range(0, 4, 1));

            _ecBatteryChargeCurrentLimit = new ElementConfig(BindedEqu, 31, CStr.DcSyst.BatteryChargeCurrentLimit, CStr.DcSyst.Battery, null, SomeEnum.Unit.Ampere,
                new ElementConfig.MyGetDelegate(GetBatteryChargeCurrentLimit), new ElementConfig.MySetDelegate(SetBatteryChargeCurrentLimit), "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10. This limitation applies to the sum of the battery current strings. It is also possible to specify a limitation by string in the Battery Equipment",
                SomeFunctions.Range(SysModel.MyConfigBatteryMin.ChLim1, SysModel.MyConfigBatteryMax.ChLim1, SysModel.MyConfigBattery.ChLim1));

            // Reads as the capacity summed over all strings, but can be written only when exactly
            // one string exists; see SetTotalBatteryCapacityIfOnlyOne.
            _ecBatteryStringCapacity = new ElementConfig(BindedEqu, 32, CStr.DcSyst.BatteryStringCapacity, CStr.DcSyst.Battery, null, SomeEnum.Unit.AmpereHour,
                new ElementConfig.MyGetDelegate(GetBatteryStringCapacity), new ElementConfig.MySetDelegate(SetBatteryStringCapacity), "The battery capacity in Ah.",
                SomeFunctions.Range(SysModel.MyConfigBatteryMin.Capacity, SysModel.MyConfigBatteryMax.Capacity, SysModel.MyConfigBattery.Capacity));

            _ecBatteryTemperatureLow = new ElementConfig(BindedEqu, 33, CStr.DcSyst.BatteryTemperatureLow, CStr.DcSyst.Battery, null, SomeEnum.Unit.DegreeCelcius,
                new ElementConfig.MyGetDelegate(GetBatteryTemperatureLow), new ElementConfig.MySetDelegate(SetBatteryTemperatureLow), "The temperature under which the alarm 'Battery Temperature Too Low' must be set.",
                SomeFunctions.Range(SysModel.MyConfigBatteryMin.TempLow, SysModel.MyConfigBatteryMax.TempLow, SysModel.MyConfigBattery.TempLow));

            _ecBatteryTemperatureHigh = new ElementConfig(BindedEqu, 34, CStr.DcSyst.BatteryTemperatureHigh, CStr.DcSyst.Battery, null, SomeEnum.Unit.DegreeCelcius,
                new ElementConfig.MyGetDelegate(GetBatteryTemperatureHigh), new ElementConfig.MySetDelegate(SetBatteryTemperatureHigh), "The temperature over which the alarm 'Battery Temperature Too High' must be set.",
                SomeFunctions.Range(SysModel.MyConfigBatteryMin.TempHigh, SysModel.MyConfigBatteryMax.TempHigh, SysModel.MyConfigBattery.TempHigh));

            _ecBatteryTemperatureHysteresis = new ElementConfig(BindedEqu, 35, CStr.DcSyst.BatteryTemperatureHysteresis, CStr.DcSyst.Battery, null, SomeEnum.Unit.DegreeCelcius,
                new ElementConfig.MyGetDelegate(GetBatteryTemperatureHysteresis), new ElementConfig.MySetDelegate(SetBatteryTemperatureHysteresis), "The hysteresis on the 'Battery Temperature Too High' and 'Battery Temperature Too Low' alarms.",
                SomeFunctions.Range(SysModel.MyConfigBatteryMin.TempHysteresis, SysModel.MyConfigBatteryMax.TempHysteresis, SysModel.MyConfigBattery.TempHysteresis));

            _ecMinimalCurrentForDischargingAlarm = new ElementConfig(BindedEqu, 36, CStr.DcSyst.MinimalCurrentForDischargingAlarm, CStr.DcSyst.Battery, null, SomeEnum.Unit.Ampere,
                new ElementConfig.MyGetDelegate(GetMinimalCurrentForDischargingAlarm), new ElementConfig.MySetDelegate(SetMinimalCurrentForDischargingAlarm), "The minimal discharging current to set the 'Battery On Discharge' alarm.",
                SomeFunctions.Range(SysModel.MyConfigBatteryMin.IsDischargingCurrent, SysModel.MyConfigBatteryMax.IsDischargingCurrent, SysModel.MyConfigBattery.IsDischargingCurrent));

            _ecCurrentHysteresisForDischargingAlarm = new ElementConfig(BindedEqu, 37, CStr.DcSyst.CurrentHysteresisForDischargingAlarm, CStr.DcSyst.Battery, null, SomeEnum.Unit.Ampere,
                new ElementConfig.MyGetDelegate(GetCurrentHysteresisForDischargingAlarm), new ElementConfig.MySetDelegate(SetCurrentHysteresisForDischargingAlarm), "The hysteresis on the 'Battery On Discharge' alarm.",
                SomeFunctions.Range(SysModel.MyConfigBatteryMin.IsDischargingCurrentHyst, SysModel.MyConfigBatteryMax.IsDischargingCurrentHyst, SysModel.MyConfigBattery.IsDischargingCurrentHyst));

            // The range bounds 1 and 2 match the limits SetPeukertNumber passes to its parse call.
            new ElementConfig(BindedEqu, 38, CStr.DcSyst.PeukertNumber, CStr.DcSyst.Battery, null, SomeEnum.Unit.None, new ElementConfig.MyGetDelegate(GetPeukertNumber),
                new ElementConfig.MySetDelegate(SetPeukertNumber), "The Peukert number relates to the internal resistance of a battery and provides an indication of the expected capacity. The ideal number is 1. This value can be calculated with the formula: (log(t2)-log(t1))/(log(i1)-log(i2)) where tx is the autonomy in hours at a constant discharge current of ix Amps. Often, we use t1 = 1h and t2 = 10h",
                SomeFunctions.Range(1, 2, SysModel.MyConfigBattery.PeukertNumber));

            _ecMinimalNumberOfPresentRectifiers = new ElementConfig(BindedEqu, 91, CStr.DcSyst.MinimalNumberOfPresentRectifiers, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.None,
                new ElementConfig.MyGetDelegate(GetMinimalNumberOfRectifiers), new ElementConfig.MySetDelegate(SetMinimalNumberOfRectifiers), "The minimal number of rectifier which must be present. If there is less present rectifiers, the alarm 'Missing Rectifiers' is set.",
                SomeFunctions.Range(0, 100, 0));

            new ElementConfig(BindedEqu, 141, CStr.DcSyst.ACVoltageLow, CStr.DcSyst.Mains, null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetACVoltageLow), new ElementConfig.MySetDelegate(SetACVoltageLow),
                "The AC voltage under which the alarm AC Low is set.");

            new ElementConfig(BindedEqu, 142, CStr.DcSyst.ACVoltageHigh, CStr.DcSyst.Mains, null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetACVoltageHigh), new ElementConfig.MySetDelegate(SetACVoltageHigh),
                "The AC voltage over which the alarm AC High is set.");

            new ElementConfig(BindedEqu, 143, CStr.DcSyst.ACVoltageHysteris, CStr.DcSyst.Mains, null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetACVoltageHysteresis), new ElementConfig.MySetDelegate(SetACVoltageHysteresis),
                "The AC voltage hysteresis on alarms AC High and AC Low.");

            // Pointer elements bind the evaluators directly. A non-empty expression makes
            // UpdateAndCalculateDcSystemVariables take the bus voltage or battery temperature from
            // it instead of from node 0.
            new ElementConfig(BindedEqu, 151, CStr.DcSyst.BusVoltageVariablePointer, CStr.DcSyst.AlternateRegulationPointerSettings, null, SomeEnum.Unit.None, _evalBusVoltage,
                "PLC Pointer to variable related to Bus Voltage");
            new ElementConfig(BindedEqu, 152, CStr.DcSyst.BatteryTemperatureVariablePointer, CStr.DcSyst.AlternateRegulationPointerSettings, null, SomeEnum.Unit.None, _evalBatTemperature,
                "PLC Pointer to variable related to Battery Temperature");

            MyDcSystem.AddStandardEquipmentConfig();
        }

        ElementConfig _ecDCBusVotageAt25;
        ElementConfig _ecDCBusVoltageExtraLow;
        ElementConfig _ecDCBusVoltageExtraLowHyst;
        ElementConfig _ecDCBusVoltageLow;
        ElementConfig _ecDCBusVoltageLowHyst;
        ElementConfig _ecDCBusVoltageHigh;
        ElementConfig _ecDCBusVoltageHighHyst;
        ElementConfig _ecDCBusVoltageExtraHigh;
        ElementConfig _ecDCBusVoltageExtraHighHyst;
        ElementConfig _ecTemperatureCompensationSlope;
        ElementConfig _ecMaximumPositiveTemperatureCompensation;
        ElementConfig _ecMaximumNegativeTemperatureCompensation;
        ElementConfig _ecMinimalNumberOfPresentRectifiers;

        ElementConfig _ecBatteryChargeCurrentLimit;
        ElementConfig _ecBatteryStringCapacity;
        ElementConfig _ecBatteryTemperatureLow;
        ElementConfig _ecBatteryTemperatureHigh;
        ElementConfig _ecBatteryTemperatureHysteresis;
        ElementConfig _ecMinimalCurrentForDischargingAlarm;
        ElementConfig _ecCurrentHysteresisForDischargingAlarm;
        #endregion


        private WaitForTicks _waitTimeoutBatteryIntegration;
        /// <summary>
        /// Replaces the wait rather than resetting it, so the next 30-second period starts from
        /// now.
        /// </summary>
        void ResetWaitTimeoutBatteryIntegration()
        {
            _waitTimeoutBatteryIntegration = new WaitForTicks(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// Created on first use and kept afterwards. Creating it reads the battery current data
        /// record, which InitTableData creates.
        /// </summary>
        ElementBatteryCurrentAnalyser _tempEBatCurAnalyser;
        /// <summary>
        /// Recomputes discharged charge, remaining capacity and autonomy from the battery current
        /// history since startTime. The analyser gets the total string capacity, the Peukert
        /// number, the maximum depth of discharge, and the minute span covered since the record's
        /// last shift.
        /// </summary>
        public override void UpdateCurrentIntegrationInfo(DateTime startTime)
        {
            if (_tempEBatCurAnalyser == null)
            {
                _tempEBatCurAnalyser = new ElementBatteryCurrentAnalyser(_edBatteryCurrent.TheElementDataRecord, 10);
            }
            float minutesSpanPrevious = _edBatteryCurrent.TheElementDataRecord.GetMinuteEquivalentOfLastSecondsSincLastShift();
            _tempEBatCurAnalyser.Refresh(startTime, GetTotalBatteryCapacity(), SysModel.MyConfigBattery.PeukertNumber,
                SysModel.MyConfigBattery.MaxDepthOfDischarge, minutesSpanPrevious);
            CompasMonitoringGlobals.Debug.DebugStringsBattery.AddString(_tempEBatCurAnalyser.GetSummary());
            // The analyser reports ampere-minutes, and dividing by 60 gives ampere-hours: 1200
            // A·min becomes 20 Ah.
            _actualBatteryCurrentIntegrationAMinutes = _tempEBatCurAnalyser.DischargedAminutes;
            _actualBatteryCurrentIntegrationAh = _actualBatteryCurrentIntegrationAMinutes / 60;

            _batteryRemainingCapacity = _tempEBatCurAnalyser.RemainingCapacity;
            // Autonomy is evaluated at the load current from the last refresh, not at the
            // rectifier output current.
            _calculatedMinutesAutonomy = _tempEBatCurAnalyser.GetAutonomyInMinutesAt(TheOutput.CurrentLoad);
        }


        #region Manage Battery Test

        /// <summary>
        /// Raised by the save command and cleared right after node 0 is told to save, so each
        /// command leads to at most one save write.
        /// </summary>
        bool _NeedSaveConfigInUccAdio = false;
        /// <summary>
        /// This parameter indicates if the configuration in the MCU is synchronized
        /// with the comp@s configuration. On the first refresh of comp@s, the comp@s configuration
        /// is sent to the MCU.
        /// At any time, if comp@s or the MCU get a default, the configuration is uploaded from comp@s (the master)
        /// to the MCU.
        /// This configuration will be used, even when comp@s isn't plugged. (If the MCU have been saved in flash previously.)
        /// </summary>
        bool _allConfigIsSavedInMcu = false;

        // For Boost and Equalize Modelisation


        public DcSystemModel SysModel;
        /// <summary>
        /// Shared output and battery figures. UpdateAndCalculateDcSystemVariables writes them, and
        /// the alarm predicates, the mode logic and the data getters read them.
        /// </summary>
        public ProxyDcSystemCordex.Output TheOutput;
        public ProxyDcSystemCordex.Battery TheBattery;


        /// <summary>
        /// Integration and battery test results. The Last values follow the test in progress and
        /// move into the Previous values when ExitBatteryTestMode runs.
        /// </summary>
        float _actualBatteryCurrentIntegrationAMinutes;
        float _actualBatteryCurrentIntegrationAh;
        float _lastBatTestDischargedCapacity;
        float _lastBatTestDischargedCapacityAh;
        float _lastBatTestFinalVoltage;
        float _previousBatTestDischargedCapacity;
        float _previousBatTestDischargedCapacityAh;
        float _previousBatTestFinalVoltage;

        /// <summary>
        /// Remaining capacity in percent and autonomy in minutes, both copied from the analyser at
        /// the last integration.
        /// </summary>
        float _batteryRemainingCapacity;
        float _calculatedMinutesAutonomy;
        #endregion

        #region Control




        public ElementControl EcoBackToFloat;
        public ElementControl EcoStartBattTest;
        public ElementControl EcoForceBattTest;
        public ElementControl EcoStartBoostMode;
        public ElementControl EcoLocatePhase;
        ElementControl ECO_SaveConfigurationInMCU;
        #endregion

        #region Variables
        ElementData _edBusVoltage;  // V
        ElementData _edBatteryCurrent;  // A
        ElementData _edTempBat;
        ElementData EdBatteryChargeCapacity;
        ElementData EdCalculatedAutonomy;
        ElementData EdBatteryCurrentIntegrationAh;
        #endregion

        #region Alarms



        public ElementAlarm Ea01DCBusExtraLow;
        public ElementAlarm Ea02DCBusLow;
        public ElementAlarm Ea03DcBusHigh;
        public ElementAlarm Ea04DcBusExtraHigh;
        public ElementAlarm Ea05BusVoltageSenseFailure;

        public ElementAlarm Ea06MainsFailure;
        public ElementAlarm Ea07PartialMainsFailure;
        public ElementAlarm Ea08MainsLow;
        public ElementAlarm Ea09MainsHigh;

        public ElementAlarm Ea10OneRectifierFailure;
        public ElementAlarm Ea11MoreThanOneRectifierFailure;
        public ElementAlarm Ea12MissingRectifiers;

        public ElementAlarm Ea13BatteryLastTestFailed;
        public ElementAlarm Ea14BatteryOnDischarge;
        public ElementAlarm Ea15HighStringFloatCurrent;
        public ElementAlarm Ea16BatterySmartCapacityLow;

        public ElementAlarm Ea17LvdOpened;
        public ElementAlarm Ea18BatteryTemperatureHigh;
        public ElementAlarm Ea19BatteryTemperatureLow;
        public ElementAlarm Ea20BatteryTemperatureSensorFailure;
        #endregion

        /// <summary>
        /// Writes only when exactly one battery string exists, and expects it under key 1. The
        /// float is truncated to uint, so 100.7 becomes 100. Any exception, such as a missing key
        /// 1, yields false.
        /// </summary>
        bool SetTotalBatteryCapacityIfOnlyOne(float capacity)
        {
            try
            {
                if (MyDcSystem.DicoOfBattery.Count == 1)
                {
                    MyDcSystem.DicoOfBattery[1].ProxyBs.Capacity = (uint)capacity;

                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        #region Refresh
        /// <summary>
        /// Counts and sums are built in local variables and committed to the fields after the scan.
        /// The method then derives power, load and the load ratio, updates string currents from
        /// node shunts, reads bus voltage, battery current and temperature, and refreshes the
        /// minutes since mains events.
        /// </summary>
        void UpdateAndCalculateDcSystemVariables()
        {
            #region Temporary variables
            uint numberRectPresent = 0;
            uint numberRectActive = 0;
            uint numberRectACFail = 0;
            uint numberRectDCFail = 0;
            uint numberRectRemoteOff = 0;
            uint numberRectOvt = 0;
            uint numberRectComFail = 0;
            uint numberRectMinorAlarm = 0;
            uint numberRectFanFail = 0;
            uint numberRectInCurrentLimitation = 0;
            uint numberRectInPowerLimitation = 0;
            float totalOfRectifierCurrentOutput = 0;
            float currPhase0 = 0;
            float currPhase1 = 0;
            float currPhase2 = 0;
            float currPhase3 = 0;
            float powerMax = 0;
            float currentMax = 0;
            float minRectifierInstalledNomianlCurrent = float.MaxValue;
            float maxRectifierInstalledNomianlCurrent = 0f;
            float powerMaxNominal = 0;
            float currentMaxNominal = 0;
            float currentMaxNominalOnlyActive = 0;
            float aveOutputVolt = 0;
            uint aveOutputVoltCount = 0;
            float aveInputVolt = 0;
            uint aveInputVoltCount = 0;
            #endregion

            // A present rectifier without a controller proxy counts as present only: it adds
            // nothing to the limits, current, averages or status counters.
            foreach (var rectifier in DicoOfRectifiers.Values)
            {
                if (rectifier.Present)
                {
                    numberRectPresent += 1;
                    if (rectifier.ProxyRectifierDpc != null)
                    {
                        numberRectActive += 1;
                        currentMax += rectifier.ProxyRectifierDpc.OutputCurrentMax;
                        powerMax += rectifier.ProxyRectifierDpc.OutputPowerMax;
                        totalOfRectifierCurrentOutput += rectifier.ProxyRectifierDpc.OutputCurrent;
                        currentMaxNominal += rectifier.ProxyRectifierDpc.OutputCurrentMaxNominal;
                        powerMaxNominal += rectifier.ProxyRectifierDpc.OutputPowerMaxNominal;
                    }

                    if (rectifier.ProxyRectifierDpc == null)
                    {
                        continue;
                    }

                    if (rectifier.ProxyRectifierDpc.InAlarm)
                    {
                        numberRectMinorAlarm += 1;
                    }

                    if (rectifier.ProxyRectifierDpc.MyDpcRectifier.StatusOnOff)
                    {
                        numberRectRemoteOff += 1;
                    }

                    if (rectifier.ProxyRectifierDpc.MyDpcRectifier.StatusTempLimitPower)
                    {
                        numberRectOvt += 1;
                    }

                    if (rectifier.ProxyRectifierDpc.MyDpcRectifier.StatusModulePowerLimit)
                    {
                        numberRectInPowerLimitation += 1;
                    }

                    if (rectifier.ProxyRectifierDpc.MyDpcRectifier.AlarmFanFailure)
                    {
                        numberRectFanFail += 1;
                    }

                    // The averages include every present rectifier with a proxy, whatever its
                    // alarm or on/off status.
                    aveOutputVolt += rectifier.ProxyRectifierDpc.OutputVoltage;
                    aveOutputVoltCount += 1;

                    aveInputVolt += rectifier.ProxyRectifierDpc.ACInputVoltage;
                    aveInputVoltCount += 1;

                }
            }

            // The limits overwrite TheOutput outright, so with no active rectifier all of them are
            // zero.
            TheOutput.PowerMax = powerMax;
            TheOutput.PowerMaxNominal = powerMaxNominal;
            TheOutput.CurrentMax = currentMax;
            TheOutput.CurrentMaxNominal = currentMaxNominal;
            TheOutput.CurrentMaxNominalOnlyActive = currentMaxNominalOnlyActive;

            // A negative summed rectifier current is floored at zero before it feeds power and
            // load.
            if (totalOfRectifierCurrentOutput < 0)
            {
                TheOutput.Current = 0;
            }
            else
            {
                TheOutput.Current = totalOfRectifierCurrentOutput;
            }
            TheOutput.CurrentPhase0 = currPhase0;
            TheOutput.CurrentPhase1 = currPhase1;
            TheOutput.CurrentPhase2 = currPhase2;
            TheOutput.CurrentPhase3 = currPhase3;

            // Power can be positive if in Boost or ACFail modes
            TheOutput.Power = TheOutput.Voltage * TheOutput.Current;
            TheOutput.PowerPhase0 = TheOutput.Voltage * TheOutput.CurrentPhase0;
            TheOutput.PowerPhase1 = TheOutput.Voltage * TheOutput.CurrentPhase1;
            TheOutput.PowerPhase2 = TheOutput.Voltage * TheOutput.CurrentPhase2;
            TheOutput.PowerPhase3 = TheOutput.Voltage * TheOutput.CurrentPhase3;

            //Battery power must be calculated before system load power as it is useful for it
            TheBattery.Power = TheOutput.Voltage * TheBattery.Current;

            // Load current is rectifier current minus battery current, floored at zero. 50 A out
            // with 10 A charging gives 40 A; 0 A out with -5 A discharging gives 5 A.
            float load = TheOutput.Current - TheBattery.Current;
            if (load < 0)
                load = 0;
            TheOutput.CurrentLoad = load;
            TheOutput.PowerLoad = TheOutput.Voltage * TheOutput.CurrentLoad;

            // Load ratio in percent: 2140 W out of a live maximum of 15600 W gives about 13.7.
            // With a live maximum of zero, both ratios read 100.
            if (TheOutput.PowerMax != 0)
            {
                _dcSystemLoad = TheOutput.Power * 100 / TheOutput.PowerMax;
                _dcSystemLoadNominal = TheOutput.Power * 100 / TheOutput.PowerMaxNominal;
            }
            else
            {
                _dcSystemLoad = 100;
                _dcSystemLoadNominal = 100;
            }

            // The previous counts are saved before the new ones replace them.
            _numberRectPresentPrevious = _numberRectPresent;
            _numberRectActivePrevious = _numberRectActive;
            _numberRectPresent = numberRectPresent;
            _numberRectActive = numberRectActive;
            _numberRectACFail = numberRectACFail;
            _numberRectDCFail = numberRectDCFail;
            _numberRectRemoteOff = numberRectRemoteOff;
            _numberRectOvt = numberRectOvt;
            _numberRectComFail = numberRectComFail;
            _numberRectMinorAlarm = numberRectMinorAlarm;
            _numberRectFanFail = numberRectFanFail;
            _numberRectInCurrentLimitation = numberRectInCurrentLimitation;
            _numberRectInPowerLimitation = numberRectInPowerLimitation;
            RectNominalCurrentMin = minRectifierInstalledNomianlCurrent;
            RectNominalCurrentMax = maxRectifierInstalledNomianlCurrent;
            // An average is updated only when at least one rectifier contributed, which avoids
            // dividing by zero and keeps the last average.
            if (aveOutputVoltCount > 0)
            {
                _averageOutputVoltage = aveOutputVolt / aveOutputVoltCount;
            }

            if (aveInputVoltCount > 0)
            {
                _averageACMainsVoltage = aveInputVolt / aveInputVoltCount;
            }

            //Update the current of battery strings
            uint adio10Number;
            foreach (uint batteryNumber in MyDcSystem.DicoOfBattery.Keys)
            {
                // Maps battery string numbers to measurement nodes and shunts, two strings a
                // node: 1 and 2 go to node 0, 3 and 4 to node 1. Even numbers read shunt 2 and
                // odd numbers read shunt 1. A string whose node is not registered keeps the
                // current it last had.
                adio10Number = (batteryNumber - 1) / 2;
                if (MyUccNodesMcus.ContainsKey(adio10Number))
                {
                    MyDcSystem.DicoOfBattery[batteryNumber].ProxyBs.Current = batteryNumber % 2 == 0 ? MyUccNodesMcus[adio10Number].OdShunt2.Value : MyUccNodesMcus[adio10Number].OdShunt1.Value;
                }
            }

            /*Update with UCC measurement*/
            if (string.IsNullOrEmpty(_evalBusVoltage.Expression) && MyUccNodesMcus.Count > 0)
            {
                // Node 0 supplies the bus voltage when no expression is set. The value is copied
                // in either case, but it counts as valid only if that input was updated less than
                // 2000 ms ago.
                TheOutput.Voltage = MyUccNodesMcus[0].OdVoltageX[0].Value;
                if (MyUccNodesMcus[0].OdVoltageX[0].TimeSinceLastUpdateMs < 2000)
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
                // On the expression path, a NaN or an exception sets the voltage to 0 and marks it
                // invalid, which raises the sense-failure alarm through BusVoltageIsValid.
                try
                {
                    var voltage = _evalBusVoltage.GetFloatFromEval();
                    if (!float.IsNaN(voltage))
                    {
                        TheOutput.Voltage = voltage;
                        BusVoltageIsValid = true;
                    }
                    else
                    {
                        TheOutput.Voltage = 0;
                        BusVoltageIsValid = false;
                    }
                }
                catch
                {
                    TheOutput.Voltage = 0;
                    BusVoltageIsValid = false;
                }
            }

            // The total battery current comes from shunt 1 of node 0 alone, apart from the
            // per-string currents above. Without node 0 it is 0 and flagged invalid.
            float batteryCurrent = 0;
            if (MyUccNodesMcus.ContainsKey(0))
            {
                batteryCurrent = MyUccNodesMcus[0].OdShunt1.Value; // A
                BatteryCurrentIsValid = true;
            }
            else
            {
                BatteryCurrentIsValid = false;
            }
            TheBattery.Current = batteryCurrent; // A

            // Uses the same selection as the bus voltage, but the node temperature is flagged
            // valid with no freshness check.
            if (string.IsNullOrEmpty(_evalBatTemperature.Expression) && MyUccNodesMcus.Count > 0)
            {
                TheBattery.Temperature = MyUccNodesMcus[0].OdTemp1.Value;
                BatteryTemperatureIsValid = true;
            }
            else
            {
                try
                {
                    var batteryTemperature = _evalBatTemperature.GetFloatFromEval();
                    if (!float.IsNaN(batteryTemperature))
                    {
                        TheBattery.Temperature = batteryTemperature;
                        BatteryTemperatureIsValid = true;
                    }
                    else
                    {
                        TheBattery.Temperature = 0;
                        BatteryTemperatureIsValid = false;
                    }
                }
                catch
                {
                    TheBattery.Temperature = 0;
                    BatteryTemperatureIsValid = false;
                }

            }
            // Tick differences are turned into minutes by dividing by 60000: 5400000 ticks give 90
            // minutes.
            _minutesSinceLastAcFailBegin = (CompasStaticVars.CachedTickCount - _tickstampLastMainsFailStart) / (1000.0f * 60);
            _minutesSinceLastAcFailEnd = (CompasStaticVars.CachedTickCount - _tickstampLastMainsFailEnd) / (1000.0f * 60);
        }

        /// <summary>
        /// Pushes five configuration values to node 0 and stores in _allConfigIsSavedInMcu whether
        /// every check returned true. It returns early when no node is registered or node 0 has no
        /// DPC features; a pending save request then stays pending.
        /// </summary>
        private void SynchronizeConfigWithMcuMaster()
        {
            if (MyUccNodesMcus.Count == 0)
                return;

            // Only node 0 receives configuration. Other nodes are refreshed but never
            // synchronised.
            NodeExtensionAdio10Mcu master = MyUccNodesMcus[0];
            if (master.DpcFeatures == null)
                return;

            bool allConfigIsReadByMcu = true;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(SysModel.MyConfigVbus.Float25, master.DpcFeatures.CoConfVbusFloat25))
            {
                allConfigIsReadByMcu = false;
            }
            if (!CanOpenNode.CheckAndUpdateIfNecessary(SysModel.MyConfigTempCompensation.Slope, master.DpcFeatures.CoConfTempCompensationSlope))
            {
                allConfigIsReadByMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(SysModel.MyConfigTempCompensation.MaxPositiveTempCompensation, master.DpcFeatures.CoConfTempCompensationMaxPositiveTempCompensation))
            {
                allConfigIsReadByMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(SysModel.MyConfigTempCompensation.MaxNegativeTempCompensation, master.DpcFeatures.CoConfTempCompensationMaxNegativeTempCompensation))
            {
                allConfigIsReadByMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(SysModel.MyConfigBattery.ChLim1, master.DpcFeatures.CoConfBatIChargeLim))
            {
                allConfigIsReadByMcu = false;
            }

            _allConfigIsSavedInMcu = allConfigIsReadByMcu;
            // The save request is sent whether or not all the checks above passed, and it is
            // cleared right after.
            if (_NeedSaveConfigInUccAdio)
            {
                master.DpcFeatures.CoSaveConfig.Write(1);
                _NeedSaveConfigInUccAdio = false;
            }
        }

        /// <summary>
        /// Sums capacity over all battery strings, giving 0 when none exist.
        /// </summary>
        float GetTotalBatteryCapacity()
        {
            float cap = 0;
            foreach (BatteryString bs in MyDcSystem.DicoOfBattery.Values)
            {
                cap += bs.ProxyBs.Capacity;
            }
            return cap;
        }

        /// <summary>
        /// This is the main cyclic function for the top instance of DCSystemDpc.
        /// </summary>
        public override void RefreshSlow()
        {
            // Without a controller the system is reported absent and nothing else in the cycle
            // runs, so modes, figures and alarm inputs keep their last values.
            if (_dpcForDcSystem == null)
            {
                DcSystem.Present = false;
                return;
            }
            _dpcForDcSystem.RefreshSlow();
            DcSystem.Present = true;

            // SetVoltageMppt gets the float voltage every cycle. The plain voltage set point is
            // sent only when no node is registered.
            _dpcForDcSystem.SetVoltageMppt(SysModel.MyConfigVbus.Float25);
            if (MyUccNodesMcus.Values.Count == 0)
            {
                // No Ucc, set the initial voltage
                _dpcForDcSystem.SetVoltage(SysModel.MyConfigVbus.Float25);
            }
            else
            {
                // Nodes are refreshed before the configuration sync and before
                // UpdateAndCalculateDcSystemVariables reads their values.
                foreach (var managedUcc in MyUccNodesMcus.Values)
                {
                    managedUcc.RefreshSlow();
                }

                //Check the possibility to update the config through MCU               
                SynchronizeConfigWithMcuMaster();

            }

            //All Devices are refreshed with actions are performed
            UpdateAndCalculateDcSystemVariables();

            //Update the integration if no current integration is in progress
            if (_waitTimeoutBatteryIntegration.TimeIsUp)
            {
                // During a battery test, charge is integrated from the test start; otherwise from
                // 1 January 1900, which takes in the whole stored history.
                ResetWaitTimeoutBatteryIntegration();
                if (MyDCMode == SomeEnum.DCMode.BatteryTest)
                {
                    UpdateCurrentIntegrationInfo(_timeLastBatTestStart);
                }
                else
                {
                    DateTime startTime = new DateTime(1900, 1, 1);
                    UpdateCurrentIntegrationInfo(startTime);
                }
            }

            /*In the Alarm Ac Mains Failure, it starts as soon as it find an alarm of 
             * failure of the AC Bus. This is important, when comp@s initially starts.
             * 
             * There is a modelisation at the end of this code.*/
            if (Ea06MainsFailure.IsOn && MyDCMode != SomeEnum.DCMode.ACFailure)
            {
                // Mains failure takes priority over every other mode, including a running battery
                // test or equalize; their branches below are skipped in that cycle.
                ChangeDcMode(SomeEnum.DCMode.ACFailure);
            }
            else if (MyDCMode == SomeEnum.DCMode.ACFailure)
            {
                // Once the mains failure alarm clears, ACFailure goes straight to Float, whatever
                // the mode before the failure.
                if (!Ea06MainsFailure.IsOn) // out of mains failure state
                {
                    ChangeDcMode(SomeEnum.DCMode.Float);
                }
                else
                {
                    // Modelisation it is time to cross the threshold to start equalize
                    if (BusVoltageIsValid)
                    {
                        if (SysModel.MyConfigBoost.EnableAutoEqualize)
                        {
                            // Arming happens at most once per set flag. The flag is raised when
                            // the bus voltage drops below ArmingLowVoltage, and the Float branch
                            // uses it to start Equalize once the voltage reaches
                            // ActivationThresholdVoltage.
                            if (TheOutput.Voltage < SysModel.MyConfigBoost.ArmingLowVoltage && !ArmedThresholdLowVoltageForEqualize)
                            {
                                ArmedThresholdLowVoltageForEqualize = true;
                                CompasMonitoringGlobals.Debug.DebugStringsRegulation.AddString("Triggered Low Voltage To Start Equalize");
                                CompasMonitoringGlobals.Debug.DebugStrings.AddString("Triggered Low Voltage To Start Equalize");
                            }

                        }
                    }
                }
            }
            else if (MyDCMode == SomeEnum.DCMode.BatteryTest)
            {
                // Updated on every cycle of the test, so the values are current when
                // ExitBatteryTestMode runs. A remaining capacity of 72 % gives 28 discharged.
                _lastBatTestDischargedCapacity = 100 - _batteryRemainingCapacity;
                _lastBatTestDischargedCapacityAh = _actualBatteryCurrentIntegrationAh;

                // The first matching check decides, in this order: timeout, bus voltage below
                // EndVoltage, low load, success, rectifier AC failure. With TimeOutInMinutes at
                // 120, the timeout trips past 7200 s. The low-load check waits 300 s, then fails
                // the test if battery current is above minus DischargeCurrentMin: with 5 A, a
                // reading of -3 A fails it. Success needs the discharged percent at or above
                // DischargeRatioCapacity, such as 28 against 25.
                if (TimeSinceLastModeChangeInSeconds() > (SysModel.MyConfigTestBat.TimeOutInMinutes * 60))
                {
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedTimeout, true);
                }
                else if (TheOutput.Voltage < SysModel.MyConfigTestBat.EndVoltage)
                {
                    // When the expression path has failed, the voltage is 0, which ends the test
                    // as FailedVbusTooLow against any positive EndVoltage.
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedVbusTooLow, true);
                }
                else if ((TimeSinceLastModeChangeInSeconds() > 300f) && (TheBattery.Current > (-SysModel.MyConfigTestBat.DischargeCurrentMin)))
                {
                    // Battery test must last at least five minutes
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedLoadTooLow, true);
                }
                else if (_lastBatTestDischargedCapacity >= SysModel.MyConfigTestBat.DischargeRatioCapacity)
                {
                    // Logs the discharged percent against the required ratio before exiting, for
                    // example 28>=25.
                    CompasMonitoringGlobals.Debug.DebugStringsRegulation.AddString(string.Format("Batt Test Success: Discharged Bat Cap: {0}>={1}", _lastBatTestDischargedCapacity, SysModel.MyConfigTestBat.DischargeRatioCapacity));
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.Success, true);
                }
                else if (_numberRectACFail >= 1)
                {
                    // Uses the rectifier AC-fail count from the last refresh.
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedACFailure, true);
                }
                else if (BusVoltageIsValid)
                {
                    // Modelisation it is time to cross the threshold to start equalize
                    if (SysModel.MyConfigBoost.EnableAutoEqualize)
                    {
                        if (TheOutput.Voltage < SysModel.MyConfigBoost.ArmingLowVoltage && !ArmedThresholdLowVoltageForEqualize)
                        {
                            ArmedThresholdLowVoltageForEqualize = true;
                            CompasMonitoringGlobals.Debug.DebugStringsRegulation.AddString("Triggered Low Voltage To Start Equalize");
                            CompasMonitoringGlobals.Debug.DebugStrings.AddString("Triggered Low Voltage To Start Equalize");
                        }

                    }
                }
            }
            else if (MyDCMode == SomeEnum.DCMode.Float && !Ea05BusVoltageSenseFailure.IsOn)
            {
                // Float acts only with a valid bus voltage; otherwise it is kept unchanged. The
                // order of precedence is armed equalize, then periodic equalize, then periodic
                // battery test, then scheduled battery test.
                if (BusVoltageIsValid)
                {
                    // Modelisation: Triggering of Equalization:
                    if (SysModel.MyConfigBoost.EnableAutoEqualize && ArmedThresholdLowVoltageForEqualize
                     && TheOutput.Voltage >= SysModel.MyConfigBoost.ActivationThresholdVoltage)
                    {
                        CompasMonitoringGlobals.Debug.DebugStrings.AddString("Starting Equalize Mode because Armed and over voltage Threshold");
                        ChangeDcMode(SomeEnum.DCMode.Equalize);
                    }
                    else if (SysModel.MyConfigBoost.EnablePeriodicEqualize
                          && DaysSinceLastEqualiseEnd > SysModel.MyConfigBoost.PeriodicEqualizeIntervalInDays)
                    {
                        // Periodic starts, like the scheduled test, also wait until the last mains
                        // failure ended more than OnlyAfterNoACfailMinutes ago.
                        if (_minutesSinceLastAcFailEnd > SysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes)
                        {
                            CompasMonitoringGlobals.Debug.DebugStrings.AddString("Starting Equalize Mode because periodic equalize enabled");
                            ChangeDcMode(SomeEnum.DCMode.Equalize);
                        }
                    }
                    else if (SysModel.MyConfigTestBat.DaysPeriod != 0 &&
                        DaysSinceLastBatteryTestEnd > SysModel.MyConfigTestBat.DaysPeriod)
                    {
                        if (_minutesSinceLastAcFailEnd > SysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes)
                        {
                            CompasMonitoringGlobals.Debug.DebugStrings.AddString("Periodic battery test");
                            ChangeDcMode(SomeEnum.DCMode.BatteryTest);
                        }

                    }
                    else if (SysModel.MyConfigTestBat.MustStartScheduledBatteryTestThisMinute)
                    {
                        if (_minutesSinceLastAcFailEnd > SysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes)
                        {
                            // A test that ended less than 2 minutes ago blocks a new scheduled
                            // start, even while the schedule still reports the current minute.
                            if ((CompasStaticVars.CachedNow - _timeLastBatTestEnd).TotalMinutes > 2)
                            {
                                CompasMonitoringGlobals.Debug.DebugStrings.AddString("Scheduled Battery Test is starting");
                                MyDcSystem.AddEvent(new ElementEvent(0, CStr.DcSyst.ScheduledBatteryTestIsStarting,
                                                                  CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.SeverityType.None,
                                                                  SomeEnum.EventType.Information));
                                ChangeDcMode(SomeEnum.DCMode.BatteryTest);
                            }
                        }
                    }
                }
            }
            else if (MyDCMode == SomeEnum.DCMode.Equalize)
            {
                // Minutes spent in Equalize since the last mode change. With MinimalTimeInEqualize
                // 60 and TerminationTime 480, at 90 minutes the two remainders are -30 and 390. No
                // ending is considered until the minimum time has passed, and until then the
                // reported remaining time is the maximum-time figure.
                float equalizeCurrentDurationMinute = (CompasStaticVars.CachedTickCount - _tickstampLastModeChange) / (1000f * 60);
                float equalizeRemainingTimeFromMinimalTime = SysModel.MyConfigBoost.MinimalTimeInEqualize - equalizeCurrentDurationMinute;
                float equalizeRemainingTimeFromMaxTime = SysModel.MyConfigBoost.TerminationTime - equalizeCurrentDurationMinute;
                float equalizeRemnaingtime = equalizeRemainingTimeFromMaxTime;

                if (equalizeRemainingTimeFromMinimalTime < 0)
                {
                    if (equalizeRemainingTimeFromMaxTime <= 0)
                    {
                        CompasMonitoringGlobals.Debug.DebugStrings.AddString("Dc system Equalize mode ending because Duration achieved.");
                        ChangeDcMode(SomeEnum.DCMode.Float);
                    }
                    else if (SysModel.MyConfigBoost.EnableBatteryCurrentTerminatedEqualize)
                    {
                        // The crossing is recorded once, when battery current first drops below
                        // TerminationCurrentThreshold after the minimum time.
                        if (!_crossedEqualizeCurrentThresold && TheBattery.Current < SysModel.MyConfigBoost.TerminationCurrentThreshold)
                        {
                            _crossedEqualizeCurrentThresold = true;
                            _tickEquCrossedCurrentThresold = CompasStaticVars.CachedTickCount;
                        }

                        if (_crossedEqualizeCurrentThresold)
                        {
                            // During the first 5 minutes after the crossing, current back above
                            // the threshold restarts the timer; after that only elapsed time
                            // counts. With TimeAfterTerminationCurrentThreshold at 30, Equalize
                            // ends 30 minutes after the last restart, and that remainder replaces
                            // the reported time when it is smaller.
                            float elapsed = (CompasStaticVars.CachedTickCount - _tickEquCrossedCurrentThresold) / (1000f * 60);
                            float terminationRemainingTimeFromCrossingCurrentThreshold = SysModel.MyConfigBoost.TimeAfterTerminationCurrentThreshold - elapsed;
                            if ((elapsed < 5) && (TheBattery.Current > SysModel.MyConfigBoost.TerminationCurrentThreshold))
                            {
                                _tickEquCrossedCurrentThresold = CompasStaticVars.CachedTickCount;
                            }
                            else if (terminationRemainingTimeFromCrossingCurrentThreshold <= 0)
                            {
                                CompasMonitoringGlobals.Debug.DebugStrings.AddString("Dc system Equalize mode ending because Battery Current Terminated Threshold and duration");
                                ChangeDcMode(SomeEnum.DCMode.Float);
                            }
                            if (terminationRemainingTimeFromCrossingCurrentThreshold < equalizeRemnaingtime)
                            {
                                equalizeRemnaingtime = terminationRemainingTimeFromCrossingCurrentThreshold;
                            }
                        }
                    }
                }
                // Published remaining time: with 390 minutes left by the maximum and 12 left after
                // the crossing, 12 is reported.
                _equalizeRemainingTime = equalizeRemnaingtime;
            }
            else if ((MyDCMode == SomeEnum.DCMode.Safe) && BusVoltageIsValid && (!Ea05BusVoltageSenseFailure.IsOn))
            {
                // Safe is left for Float only with a valid bus voltage and no sense-failure alarm;
                // otherwise Safe persists.
                ChangeDcMode(SomeEnum.DCMode.Float);
            }
            
            else if (MyDCMode != SomeEnum.DCMode.Safe)
            {
                // Reached by Float while the sense-failure alarm is on, or by any mode with no
                // branch above. Both fall back to Safe.
                ChangeDcMode(SomeEnum.DCMode.Safe);
            }

            // The relay vector is read and written only while node 0 exists; otherwise RelayVector
            // keeps its old value.
            if (MyUccNodesMcus.ContainsKey(0))
            {
                RelayVector = MyDcSystem.GetRelayVector(8);
                MyUccNodesMcus[0].DCAlarmRelay = RelayVector;
            }
        }

        /// <summary>
        /// The tick difference divided by 1000: 305000 gives 305 seconds, which is past the
        /// 300-second minimum used by the low-load battery test check.
        /// </summary>
        public float TimeSinceLastModeChangeInSeconds()
        {
            int delta = CompasStaticVars.CachedTickCount - _tickstampLastModeChange;
            return delta / 1000.0f;
        }
        /// <summary>
        /// Same rule as DaysSinceLastBatteryTestEnd: 0 until an equalize end time replaces the
        /// default DateTime, so a positive PeriodicEqualizeIntervalInDays is not exceeded before
        /// then.
        /// </summary>
        float DaysSinceLastEqualiseEnd
        {
            get
            {
                if (_timeLastEqualizeEnd == DateTime.MinValue)
                {
                    return 0.0f;
                }
                else
                {
                    return (float)(CompasStaticVars.CachedNow - _timeLastEqualizeEnd).TotalDays;
                }
            }
        }
        #endregion

        #region Alarm

        /// <summary>
        /// Return boolean corresponding to the state of the alarm ExtraLow of the DC Bus.
        /// </summary>
        /// <returns></returns>
        bool DCBusExtraLowAlarm()
        {
            // Raised below ExtraLow; once on, the threshold rises by the hysteresis. With 44 V and
            // 1 V it sets below 44 and clears at 45. DCBusLowAlarm follows the same pattern with
            // Low and LowHyst.
            float threshold = SysModel.MyConfigVbus.ExtraLow;
            if (Ea01DCBusExtraLow.IsOn)
            {
                threshold += SysModel.MyConfigVbus.ExtraLowHyst;
            }
            return TheOutput.Voltage < threshold;
        }

        bool DCBusLowAlarm()
        {
            float threshold = SysModel.MyConfigVbus.Low;
            if (Ea02DCBusLow.IsOn)
            {
                threshold += SysModel.MyConfigVbus.LowHyst;
            }
            return TheOutput.Voltage < threshold;
        }

        bool DCBusHighAlarm()
        {
            // Over-voltage mirror: while on, the threshold drops by the hysteresis, so 56 V with 1
            // V sets above 56 and clears at 55. DCBusExtraHighAlarm follows the same pattern.
            float threshold = SysModel.MyConfigVbus.High;
            if (Ea03DcBusHigh.IsOn)
            {
                threshold -= SysModel.MyConfigVbus.HighHyst;
            }
            return TheOutput.Voltage > threshold;
        }

        bool DCBusExtraHighAlarm()
        {
            float threshold = SysModel.MyConfigVbus.ExtraHigh;
            if (Ea04DcBusExtraHigh.IsOn)
            {
                threshold -= SysModel.MyConfigVbus.ExtraHighHyst;
            }
            return TheOutput.Voltage > threshold;
        }

        /// <summary>
        /// Any one of three conditions is enough: an invalid reading, below 10 V, or above 59.5 V.
        /// </summary>
        bool BusVoltageSenseFailureAlarm()
        {
            return ((BusVoltageIsValid == false) || (TheOutput.Voltage < 10f)
                || (TheOutput.Voltage > 59.5));
        }

        /// <summary>
        /// DC System is in AC Failure when no rectifier is active.
        /// </summary>
        /// <returns></returns>
        bool MainsFailureAlarm()
        {
            // True when no present rectifier has a controller proxy, including when no rectifier
            // is present.
            return (_numberRectActive == 0);
        }

        bool OneRectifierFailureAlarm()
        {
            // Stays off while mains failure or the multiple-failure live value is true, so when
            // more than one rectifier has failed only the multiple-failure alarm is raised.
            return (_numberRectDCFail > 0) && (Ea06MainsFailure.MyAlarmLiveState.AlarmValue() == false) && (Ea11MoreThanOneRectifierFailure.MyAlarmLiveState.AlarmValue() == false);
        }

        bool MoreThanOneRectifierFailureAlarm()
        {
            return ((_numberRectDCFail > 1) && (Ea06MainsFailure.MyAlarmLiveState.AlarmValue() == false));
        }

        bool MissingRectifiersAlarm()
        {
            return _numberRectPresent < ConfMinimalNumberOfRectifiers || _numberRectComFail != 0;
        }

        /// <summary>
        /// On for every test state other than Success, NotTestedSinceLastPowerUp, OnGoing and
        /// FailedCanceled. Each other failure state passed to ExitBatteryTestMode raises it.
        /// </summary>
        bool BatteryLastTestFailedAlarm()
        {
            return (_myBatteryTestState != SomeEnum.BatteryTestState.Success && _myBatteryTestState != SomeEnum.BatteryTestState.NotTestedSinceLastPowerUp &&
                    _myBatteryTestState != SomeEnum.BatteryTestState.OnGoing && _myBatteryTestState != SomeEnum.BatteryTestState.FailedCanceled);
        }

        bool BatteryOnDischarge()
        {
            // Discharge is a negative current. With IsDischargingCurrent 2 A and hysteresis 1 A it
            // sets below -2 A and, once on, clears at -1 A or above.
            float threshold = -SysModel.MyConfigBattery.IsDischargingCurrent;
            if (Ea14BatteryOnDischarge.IsOn)
            {
                threshold += SysModel.MyConfigBattery.IsDischargingCurrentHyst;
            }
            return TheBattery.Current < threshold;
        }
        #endregion

        /// <summary>
        /// Getters format with two decimals in the configured number format. Setters pass the
        /// model's min and max to TryParseAndWriteFloat, which writes the field by reference, and
        /// TrySet turns its result into a SetValueCode.
        /// </summary>
        string GetDcBusFloatVoltageAt25()
        {
            return SysModel.MyConfigVbus.Float25.ToString("F2", CompasStaticVars.TheNumberFormat);	//volt
        }

        SomeEnum.SetValueCode SetDcBusFloatVoltageAt25(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.Float25,
                SysModel.MyConfigVbusMin.Float25, SysModel.MyConfigVbusMax.Float25));
        }

        string GetDcBusVoltageExtraLow()
        {
            return SysModel.MyConfigVbus.ExtraLow.ToString("F2", CompasStaticVars.TheNumberFormat);	//volt
        }

        SomeEnum.SetValueCode SetDcBusVoltageExtraLow(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.ExtraLow,
                SysModel.MyConfigVbusMin.ExtraLow, SysModel.MyConfigVbusMax.ExtraLow));
        }

        string GetDcBusVoltageExtraLowHyst()
        {
            return SysModel.MyConfigVbus.ExtraLowHyst.ToString("F2", CompasStaticVars.TheNumberFormat);	//volt
        }

        SomeEnum.SetValueCode SetDcBusVoltageExtraLowHyst(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.ExtraLowHyst,
                SysModel.MyConfigVbusMin.ExtraLowHyst, SysModel.MyConfigVbusMax.ExtraLowHyst));
        }

        string GetDcBusVoltageLow()
        {
            return SysModel.MyConfigVbus.Low.ToString("F2", CompasStaticVars.TheNumberFormat);	//volt
        }

        SomeEnum.SetValueCode SetDcBusVoltageLow(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.Low,
                SysModel.MyConfigVbusMin.Low, SysModel.MyConfigVbusMax.Low));
        }

        string GetDcBusVoltageLowHyst()
        {
            return SysModel.MyConfigVbus.LowHyst.ToString("F2", CompasStaticVars.TheNumberFormat);	//volt
        }

        SomeEnum.SetValueCode SetDcBusVoltageLowHyst(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.LowHyst,
                SysModel.MyConfigVbusMin.LowHyst, SysModel.MyConfigVbusMax.LowHyst));
        }

        string GetDcBusVoltageHigh()
        {
            return SysModel.MyConfigVbus.High.ToString("F2", CompasStaticVars.TheNumberFormat);	//volt
        }

        SomeEnum.SetValueCode SetDcBusVoltageHigh(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.High,
                                     SysModel.MyConfigVbusMin.High, SysModel.MyConfigVbusMax.High));
        }

        string GetDcBusVoltageHighHyst()
        {
            return SysModel.MyConfigVbus.HighHyst.ToString("F2", CompasStaticVars.TheNumberFormat);	//volt
        }

        SomeEnum.SetValueCode SetDcBusVoltageHighHyst(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.HighHyst,
                SysModel.MyConfigVbusMin.HighHyst, SysModel.MyConfigVbusMax.HighHyst));
        }

        string GetDcBusVoltageExtraHigh()
        {
            return SysModel.MyConfigVbus.ExtraHigh.ToString("F2", CompasStaticVars.TheNumberFormat);	//volt
        }

        SomeEnum.SetValueCode SetDcBusVoltageExtraHigh(string value)
        {
            return
                TrySet(
                    SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.ExtraHigh,
                    SysModel.MyConfigVbusMin.ExtraHigh, SysModel.MyConfigVbusMax.ExtraHigh));
        }

        string GetDcBusVoltageExtraHighHyst()
        {
            return SysModel.MyConfigVbus.ExtraHighHyst.ToString("F2", CompasStaticVars.TheNumberFormat);	//volt
        }

        SomeEnum.SetValueCode SetDcBusVoltageExtraHighHyst(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.ExtraHighHyst,
                SysModel.MyConfigVbusMin.ExtraHighHyst,
                SysModel.MyConfigVbusMax.ExtraHighHyst));
        }

        string GetTempCompensationSlope()
        {
            return SysModel.MyConfigTempCompensation.Slope.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// The slope is parsed with TryParseAndWriteInt and a true flag, unlike the float-valued
        /// settings around it.
        /// </summary>
        SomeEnum.SetValueCode SetTempCompensationSlope(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteInt(value, ref SysModel.MyConfigTempCompensation.Slope, true,
                SysModel.MyConfigTempCompensationMin.Slope, SysModel.MyConfigTempCompensationMax.Slope));
        }

        string GetMaxPositiveTempCompensation()
        {
            return SysModel.MyConfigTempCompensation.MaxPositiveTempCompensation.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        SomeEnum.SetValueCode SetMaxPositiveTempCompensation(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigTempCompensation.MaxPositiveTempCompensation,
                SysModel.MyConfigTempCompensationMin.MaxPositiveTempCompensation,
                SysModel.MyConfigTempCompensationMax.MaxPositiveTempCompensation));
        }

        string GetMaxNegativeTempCompensation()
        {
            return SysModel.MyConfigTempCompensation.MaxNegativeTempCompensation.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        SomeEnum.SetValueCode SetMaxNegativeTempCompensation(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigTempCompensation.MaxNegativeTempCompensation,
                SysModel.MyConfigTempCompensationMin.MaxNegativeTempCompensation,
                SysModel.MyConfigTempCompensationMax.MaxNegativeTempCompensation));
        }

        string GetEnableTempCompensationInFloatMode()
        {
            return SysModel.MyConfigTempCompensation.EnableInFloatMode.ToString(CompasStaticVars.TheCultureInfo);
        }

        SomeEnum.SetValueCode SetEnableTempCompensationInFloatMode(string value)
        {

            return TrySet(
                SomeFunctions.TryParseAndWriteBoolean(value, ref SysModel.MyConfigTempCompensation.EnableInFloatMode));
        }

        /// <summary>
        /// Reports how many strings exist, not a stored setting.
        /// </summary>
        string GetNumberOfBatteryString()
        {
            return MyDcSystem.DicoOfBattery.Count.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Adds strings one at a time under number Count + 1 until the count reaches the request.
        /// Asking for fewer than exist removes nothing and answers BadArgument; 0 adds nothing and
        /// is accepted only when no string exists.
        /// </summary>
        SomeEnum.SetValueCode SetNumberOfBatteryString(string value)
        {
            uint arg = 0;
            if (SomeFunctions.TryParseAndWriteUInt(value, ref arg, 0, 4))
            {
                while (arg > 0 & arg > MyDcSystem.DicoOfBattery.Count)
                {
                    BatteryString bs = BatteryString.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, MyDcSystem, (uint)(MyDcSystem.DicoOfBattery.Count + 1), 0, false);
                }
                return arg < MyDcSystem.DicoOfBattery.Count ? SomeEnum.SetValueCode.BadArgument : SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        string GetBatteryChargeCurrentLimit()
        {
            return SysModel.MyConfigBattery.ChLim1.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        SomeEnum.SetValueCode SetBatteryChargeCurrentLimit(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.ChLim1,
                SysModel.MyConfigBatteryMin.ChLim1,
                SysModel.MyConfigBatteryMax.ChLim1));
        }

        /// <summary>
        /// Reads the total over all strings, while the setter succeeds only with exactly one
        /// string.
        /// </summary>
        string GetBatteryStringCapacity()
        {
            float cap = GetTotalBatteryCapacity();
            return cap.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// The value is first bounded by the model's capacity min and max, then stored only if
        /// exactly one string exists; otherwise TrySet receives false.
        /// </summary>
        SomeEnum.SetValueCode SetBatteryStringCapacity(string value)
        {
            float val = 0;
            if (SomeFunctions.TryParseAndWriteFloat(value, ref val, SysModel.MyConfigBatteryMin.Capacity, SysModel.MyConfigBatteryMax.Capacity))
            {
                return TrySet(SetTotalBatteryCapacityIfOnlyOne(val));
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        string GetBatteryTemperatureLow()
        {
            return SysModel.MyConfigBattery.TempLow.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        SomeEnum.SetValueCode SetBatteryTemperatureLow(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.TempLow,
                SysModel.MyConfigBatteryMin.TempLow, SysModel.MyConfigBatteryMax.TempLow));
        }

        string GetBatteryTemperatureHigh()
        {
            return SysModel.MyConfigBattery.TempHigh.ToString("F1", CompasStaticVars.TheNumberFormat);	//C  
        }

        SomeEnum.SetValueCode SetBatteryTemperatureHigh(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.TempHigh,
                SysModel.MyConfigBatteryMin.TempHigh, SysModel.MyConfigBatteryMax.TempHigh));
        }

        string GetBatteryTemperatureHysteresis()
        {
            return SysModel.MyConfigBattery.TempHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat);	//C  
        }

        SomeEnum.SetValueCode SetBatteryTemperatureHysteresis(string value)
        {
            return TrySet(
                SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.TempHysteresis,
                SysModel.MyConfigBatteryMin.TempHysteresis, SysModel.MyConfigBatteryMax.TempHysteresis));
        }

        string GetMinimalCurrentForDischargingAlarm()
        {
            return SysModel.MyConfigBattery.IsDischargingCurrent.ToString(CompasStaticVars.TheNumberFormat);
        }

        SomeEnum.SetValueCode SetMinimalCurrentForDischargingAlarm(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.IsDischargingCurrent,
                SysModel.MyConfigBatteryMin.IsDischargingCurrent, SysModel.MyConfigBatteryMax.IsDischargingCurrent));
        }

        string GetCurrentHysteresisForDischargingAlarm()
        {
            return SysModel.MyConfigBattery.IsDischargingCurrentHyst.ToString(CompasStaticVars.TheNumberFormat);
        }

        SomeEnum.SetValueCode SetCurrentHysteresisForDischargingAlarm(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.IsDischargingCurrentHyst,
                SysModel.MyConfigBatteryMin.IsDischargingCurrentHyst, SysModel.MyConfigBatteryMax.IsDischargingCurrentHyst));
        }

        string GetPeukertNumber()
        {
            return SysModel.MyConfigBattery.PeukertNumber.ToString(CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// The bounds 1 and 2 match the range given to the configuration element.
        /// </summary>
        SomeEnum.SetValueCode SetPeukertNumber(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.PeukertNumber,
                1,
                2));
        }

        string GetMinimalNumberOfRectifiers()
        {
            return ConfMinimalNumberOfRectifiers.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Writes straight into ConfMinimalNumberOfRectifiers, bounded to 0..100.
        /// </summary>
        SomeEnum.SetValueCode SetMinimalNumberOfRectifiers(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref ConfMinimalNumberOfRectifiers,
                0,
                100));
        }

        string GetACVoltageLow()
        {
            return _phase123LowLimit.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        SomeEnum.SetValueCode SetACVoltageLow(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref _phase123LowLimit, 0.0f, 240.0f));
        }

        string GetACVoltageHigh()
        {
            return _phase123HighLimit.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        SomeEnum.SetValueCode SetACVoltageHigh(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref _phase123HighLimit, 80.0f, 600.0f));
        }

        string GetACVoltageHysteresis()
        {
            return _phase123Hysteresis.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        SomeEnum.SetValueCode SetACVoltageHysteresis(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref _phase123Hysteresis, 0.0f, 40.0f));
        }

        /// <summary>
        /// Only records the request; SynchronizeConfigWithMcuMaster performs the save on node 0.
        /// </summary>
        SomeEnum.SetValueCode SaveConfigurationInMcuCommand(string a)
        {
            _NeedSaveConfigInUccAdio = true;
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        SomeEnum.SetValueCode ClearLocateCommand(string a)
        {
            ClearLocateRectifiers();
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        SomeEnum.SetValueCode ClearLocateCommandBis(string a)
        {
            ClearLocateRectifiers();
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        string GetDcModeStr()
        {
            return SomeEnum.DCModeToString(MyDCMode);
        }

        /// <summary>
        /// The mode as its integer enum value.
        /// </summary>
        object GetDcModeObj()
        {
            return (int)MyDCMode;
        }

        string GetPreviousDcModeStr()
        {
            return SomeEnum.DCModeToString(MyPreviousDCMode);
        }

        object GetPreviousDcModeObj()
        {
            return (int)MyPreviousDCMode;
        }

        /// <summary>
        /// Data getters: the Str form uses the configured number format, with F1 or F2 where given,
        /// and the Obj form returns the raw value boxed. A bus voltage of 53.456 reads as 53.46.
        /// </summary>
        string GetBusVoltageStr()
        {
            return TheOutput.Voltage.ToString("F2", CompasStaticVars.TheNumberFormat); // in V
        }

        object GetBusVoltageObj()
        {
            return TheOutput.Voltage;
        }

        string GetDcSystemLoadStr()
        {
            return _dcSystemLoad.ToString("F2", CompasStaticVars.TheNumberFormat); // in %
        }

        object GetDcSystemLoadObj()
        {
            return _dcSystemLoad;
        }

        /// <summary>
        /// Values from the last refresh. They grow from near 0 after construction, because the tick
        /// stamps start at the construction tick.
        /// </summary>
        string GetMinutesSinceLastAcFailBeginStr()
        {
            return _minutesSinceLastAcFailBegin.ToString("F2", CompasStaticVars.TheNumberFormat); // in minute
        }

        object GetMinutesSinceLastAcFailBeginObj()
        {
            return _minutesSinceLastAcFailBegin;
        }

        string GetMinutesSinceLastAcFailEndStr()
        {
            return _minutesSinceLastAcFailEnd.ToString("F2", CompasStaticVars.TheNumberFormat); // in minute
        }

        object GetMinutesSinceLastAcFailEndObj()
        {
            return _minutesSinceLastAcFailEnd;
        }

        string GetOutputPowerStr()
        {
            return TheOutput.Power.ToString("F1", CompasStaticVars.TheNumberFormat); // in W
        }

        object GetOutputPowerObj()
        {
            return TheOutput.Power;
        }

        string GetOutputCurrentStr()
        {
            return TheOutput.Current.ToString("F1", CompasStaticVars.TheNumberFormat); // in A
        }

        object GetOutputCurrentObj()
        {
            return TheOutput.Current;
        }

        string GetOutputPowerMaxNominalStr()
        {
            return TheOutput.PowerMaxNominal.ToString("F1", CompasStaticVars.TheNumberFormat); // in W
        }

        object GetOutputPowerMaxNominalObj()
        {
            return TheOutput.PowerMaxNominal;
        }

        string GetOutputCurrentMaxNominalStr()
        {
            return TheOutput.CurrentMaxNominal.ToString("F1", CompasStaticVars.TheNumberFormat); // in A
        }

        object GetOutputCurrentMaxNominalObj()
        {
            return TheOutput.CurrentMaxNominal;
        }

        string GetOutputPowerMaxStr()
        {
            return TheOutput.PowerMax.ToString("F1", CompasStaticVars.TheNumberFormat); // in W
        }

        object GetOutputPowerMaxObj()
        {
            return TheOutput.PowerMax;
        }

        string GetOutputCurrentMaxStr()
        {
            return TheOutput.CurrentMax.ToString("F1", CompasStaticVars.TheNumberFormat); // in A
        }

        object GetOutputCurrentMaxObj()
        {
            return TheOutput.CurrentMax;
        }

        string GetAverageOutputVoltageStr()
        {
            return _averageOutputVoltage.ToString("F1", CompasStaticVars.TheNumberFormat); // in V
        }

        object GetAverageOutputVoltageObj()
        {
            return _averageOutputVoltage;
        }

        /// <summary>
        /// Counters are formatted with the culture info and no fixed decimal format.
        /// </summary>
        string GetNumberRectPresentStr()
        {
            return _numberRectPresent.ToString(CompasStaticVars.TheCultureInfo);
        }

        object GetNumberRectPresentObj()
        {
            return _numberRectPresent;
        }

        string GetNumberRectActiveStr()
        {
            return _numberRectActive.ToString(CompasStaticVars.TheCultureInfo);
        }

        object GetNumberRectActiveObj()
        {
            return _numberRectActive;
        }

        string GetNumberRectACFailStr()
        {
            return _numberRectACFail.ToString(CompasStaticVars.TheCultureInfo);
        }

        object GetNumberRectACFailObj()
        {
            return _numberRectACFail;
        }

        string GetNumberRectDCFailStr()
        {
            return _numberRectDCFail.ToString(CompasStaticVars.TheCultureInfo);
        }

        object GetNumberRectDCFailObj()
        {
            return _numberRectDCFail;
        }

        string GetNumberRectRemoteOffStr()
        {
            return _numberRectRemoteOff.ToString(CompasStaticVars.TheCultureInfo);
        }

        object GetNumberRectRemoteOffObj()
        {
            return _numberRectRemoteOff;
        }

        string GetNumberRectOvtStr()
        {
            return _numberRectOvt.ToString(CompasStaticVars.TheCultureInfo);
        }

        object GetNumberRectOvtObj()
        {
            return _numberRectOvt;
        }

        string GetNumberRectComFailStr()
        {
            return _numberRectComFail.ToString(CompasStaticVars.TheCultureInfo);
        }

        object GetNumberRectComFailObj()
        {
            return _numberRectComFail;
        }

        string GetAverageACMainsVoltageStr()
        {
            return _averageACMainsVoltage.ToString("F1", CompasStaticVars.TheNumberFormat); // V
        }

        object GetAverageACMainsVoltageObj()
        {
            return _averageACMainsVoltage;
        }

        string GetLoadPowerStr()
        {
            return TheOutput.PowerLoad.ToString("F1", CompasStaticVars.TheNumberFormat); // W
        }

        object GetLoadPowerObj()
        {
            return TheOutput.PowerLoad;
        }

        string GetLoadCurrentStr()
        {
            return TheOutput.CurrentLoad.ToString("F1", CompasStaticVars.TheNumberFormat); // A
        }

        object GetLoadCurrentObj()
        {
            return TheOutput.CurrentLoad;
        }

        string GetBatteryCurrentStr()
        {
            return TheBattery.Current.ToString("F1", CompasStaticVars.TheNumberFormat); // A
        }

        object GetBatteryCurrentObj()
        {
            return TheBattery.Current;
        }

        string GetBatteryPowerStr()
        {
            return TheBattery.Power.ToString("F1", CompasStaticVars.TheNumberFormat); // W
        }

        object GetBatteryPowerObj()
        {
            return TheBattery.Power;
        }

        string GetBatteryTemperatureStr()
        {
            return TheBattery.Temperature.ToString("F1", CompasStaticVars.TheNumberFormat); // in Celsius
        }

        object GetBatteryTemperatureObj()
        {
            return TheBattery.Temperature;
        }

        /// <summary>
        /// Percent, as the analyser gave it at the last integration.
        /// </summary>
        string GetBatteryRemainingCapacityStr()
        {
            return _batteryRemainingCapacity.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        object GetBatteryRemainingCapacityObj()
        {
            return _batteryRemainingCapacity;
        }

        string GetCalculatedAutonomyStr()
        {
            return _calculatedMinutesAutonomy.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        object GetCalculatedAutonomyObj()
        {
            return _calculatedMinutesAutonomy;
        }

        string GetBatteryCurrentIntegrationAhStr()
        {
            return _actualBatteryCurrentIntegrationAh.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        object GetBatteryCurrentIntegrationAhObj()
        {
            return _actualBatteryCurrentIntegrationAh;
        }
        #endregion

        /// <summary>
        /// Ends a battery test with the given state. Does nothing unless the mode is BatteryTest;
        /// with decideToChangeOfMode true the mode becomes Float, so a repeated call is then
        /// ignored.
        /// </summary>
        public override void ExitBatteryTestMode(SomeEnum.BatteryTestState btstate, bool decideToChangeOfMode)
        {
            if (MyDCMode != SomeEnum.DCMode.BatteryTest)
            {
                return;
            }
            _myBatteryTestState = btstate;


            if (decideToChangeOfMode)
            {
                ChangeDcMode(SomeEnum.DCMode.Float);
            }

            // Builds the discharge record from the current, voltage and temperature histories
            // since the test start and saves it as CSV under the system id. Any failure is logged
            // to the exception debug list, and the state and mode change already made stay in
            // place.
            try
            {
                ElementBatteryDischargingRecord eb;
                eb = new ElementBatteryDischargingRecord(_edBatteryCurrent.TheElementDataRecord, _edBusVoltage.TheElementDataRecord,
                    _edTempBat.TheElementDataRecord, _timeLastBatTestStart);

                // The discharged values written during this test move into the Previous fields.
                // For the final voltage, the earlier test's value moves to Previous first, and
                // then the current bus voltage becomes the Last final voltage.
                _previousBatTestDischargedCapacity = _lastBatTestDischargedCapacity;
                _previousBatTestDischargedCapacityAh = _lastBatTestDischargedCapacityAh;
                _previousBatTestFinalVoltage = _lastBatTestFinalVoltage;
                _lastBatTestFinalVoltage = TheOutput.Voltage;

                eb.SaveAsCSV(MyDcSystem.Id);

            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
            }
        }
    }
}
