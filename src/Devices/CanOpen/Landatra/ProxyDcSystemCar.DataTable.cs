/*
 * Builds the data table of a DC system proxy. The InitTableData override creates one ElementData
 * per exposed value, each tied to BindedEqu with a numeric id, a name, a group and subgroup, a
 * unit, a getter pair and a recording default. Which entries exist depends on ProxyOptions flags
 * and on McuModel, so the table changes with each device configuration. Some entries come from
 * Bind helper methods and others are built inline. A few are kept in fields or properties so later
 * steps, such as disabling entries for the MCU3048M6 at the end, can reach them. The method ends
 * by choosing which ids the equipment lists in its summary and dashboard.
 */
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.License;
using ZalmeMex.Features.ModbusAgent;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this override into its callers. It has no effect
        /// on what the method builds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void InitTableData()
        {
            // The body runs top to bottom in one pass with no loop back. Any member read later in
            // this method, such as those passed to SetDisabledIfNotNull for the MCU3048M6, must be
            // assigned above that point, so keep that order when inserting new bindings.
            BindDa01DcMode();
            BindDa02PreviousDcMode();
            BindDa03SecondsSinceLastModeChange();
            // Id 4 is kept in _edNimhBatteryMode and switched off at once. The object initializer
            // sets Disabled = true after the constructor has run, separately from
            // RecordMode.DisabledByDefault passed to the constructor. Its getter pair is
            // GetEdNimhBatteryMode for the value and GetDataMustBeInternal011 for the object form.
            this._edNimhBatteryMode = new ElementData(this.BindedEqu, 4u, CStrDcSys.NiMhChargeMode, CStrGeneral.System, null, SomeEnum.Unit.NoneNumber, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetEdNimhBatteryMode), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal011), RecordMode.DisabledByDefault, "")
            {
                Disabled = true
            };
            // Bus voltage and the delivered-on-available ratio are bound with no condition, like
            // the mode entries above, so they exist in every configuration.
            BindDa11BusVoltage();
            #region Bind Ratio
            BindaDa12RatioDeliveredOnAvailablePower();
            #endregion

            // Ids 13 and 14, the AC failure times, exist only in MCU mode. The same ModeWithMcu
            // flag also gates the AC fail count below and, together with other conditions, the
            // smart energy block and the sensor voltages 164 to 166.
            if (ProxyOptions.ModeWithMcu)
            {
                BindDa13MinutesSinceLastAcFailureBegin();
                BindaDa14MinutesSinceLastAcFailureEnd();
            }
            BindDa21RectifiersOutputPower();
            BindaDa22RectifiersOutputCurrent();
            // Ids 23 and 24 are totals of what the rectifiers could deliver, recorded off by
            // default. Each constructor takes a MyGetDelegate and a MyGetObjectDelegate as its
            // getter pair. The object is not kept, so any further setting must be made here, the
            // way other entries keep a local to set DataType or TheModbusConversion.
            new ElementData(this.BindedEqu, 23u, CStrDcSys.RectifiersOutputPowerMax, CStrEquipments.Rectifiers, null, SomeEnum.Unit.Watt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal021), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal022), RecordMode.DisabledByDefault, "The sum of the deliverable rectifier power");
            new ElementData(this.BindedEqu, 24u, CStrDcSys.RectifiersOutputCurrentMax, CStrEquipments.Rectifiers, null, SomeEnum.Unit.Ampere, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal023), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal024), RecordMode.DisabledByDefault, "The sum of the deliverable rectifier current");
            
            // With a rescue branch, the rectifier power and current entries are repeated for that
            // branch as ids 26 to 29 under RescueBranchRectifiers. The delivered values (26, 27)
            // are recorded by default and the maximum values (28, 29) are not. The branch's count
            // entries come later, in their own SupportRescueBranch block.
            if (ProxyOptions.SupportRescueBranch)
            {
                ElementData edt25RescueBranchRectifiersOutputPower = new ElementData(this.BindedEqu, 26u, CStrDcSys.RescueBranchRectifiersOutputPower, CStrDcSys.RescueBranchRectifiers, null, SomeEnum.Unit.Watt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal025), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal026), RecordMode.EnabledByDefault, "The sum of the delivered rectifier power");
                // Only the two power entries get a DataType (Watt). The current entries keep
                // whatever ElementData assigns by default.
                edt25RescueBranchRectifiersOutputPower.DataType = InternalDataTypes.Watt;

                new ElementData(this.BindedEqu, 27u, CStrDcSys.RescueBranchRectifiersOutputCurrent, CStrDcSys.RescueBranchRectifiers, null, SomeEnum.Unit.Ampere, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal027), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal028), RecordMode.EnabledByDefault, "The sum of the delivered rectifier current");

                ElementData edt29RescueBranchRectifiersOutputPowerMax = new ElementData(this.BindedEqu, 28u, CStrDcSys.DcRectifiersOutputPowerMax, CStrDcSys.RescueBranchRectifiers, null, SomeEnum.Unit.Watt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal029), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal030), RecordMode.DisabledByDefault, "The sum of the deliverable rectifier power");
                edt29RescueBranchRectifiersOutputPowerMax.DataType = InternalDataTypes.Watt;

                new ElementData(this.BindedEqu, 29u, CStrDcSys.DcRectifiersOutputCurrentMax, CStrDcSys.RescueBranchRectifiers, null, SomeEnum.Unit.Ampere, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal031), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal032), RecordMode.DisabledByDefault, "The sum of the deliverable rectifier current");
            }
            #region ShowAllRectifersNumbers
            if (ProxyOptions.ShowAllRectifersNumbers)
            {
                ElementData edNumberOfRectifierMax = new ElementData(this.BindedEqu, 31u, CStrDcSys.NumberOfRectifierMax, CStrEquipments.Rectifiers, CStrDcSys.Numbers, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal033), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal034), RecordMode.DisabledByDefault, "The maximum possible number of rectifier in this dc system");
                // Id 31, the maximum rectifier count, is given CastAsShort as its Modbus
                // conversion. Entries with no assignment keep the default conversion.
                edNumberOfRectifierMax.TheModbusConversion = ModbusConversion.CastAsShort;
            }
            #endregion

            #region
            #region NumberOfPresentRectifier
            BindaDa32NumberOfPresentRectifier();
            #endregion

            // ShowAllRectifersNumbers gates both the maximum count (31) and the absent count here.
            // The present, active, DC fail, remote off and over temperature counts are always
            // bound, and the AC fail count also needs ModeWithMcu.
            if (ProxyOptions.ShowAllRectifersNumbers)
            {
                BindDa33NumberOfAbsentRectifier();
            }
            #region NumberOfActiveRectifier
            BindDa34NumberOfActiveRectifier();
            #endregion

            #region NumberOfInputFailRectifier
            if (ProxyOptions.ModeWithMcu)
            {
                BindDa35NumberOfACFailRectifier();
            }
            #endregion

            #region NumberOfOutputFailRectifier
            BindDa36NumberOfDCFailRectifier();
            #endregion

            #region NumberOfRemoteOffRectifier
            BindDa37NumberOfRemoteOffRectifier();
            #endregion

            #region NumberOfOverTemperatureRectifier
            BindDa38NumberOfOverTemperatureRectifier();
            #endregion
            #endregion

            #region EdMainsPhase1Voltage
            // Mains phase voltages 41 to 43 are bound only for the eight MCU models listed. Any
            // other model gets none, including MCU0548M4 and Adio12Mcu, which get their own
            // entries further down. Supporting mains measurement on another model means extending
            // this condition.
            if (McuModel == PellaNors.MCU30125 || McuModel == PellaNors.MCU30110M6
                || McuModel == PellaNors.MCU3096
                || McuModel == PellaNors.MCU0024
                || McuModel == PellaNors.MCU0948M4
                || McuModel == PellaNors.MCU0948M4Ng
                || McuModel == PellaNors.MCU0948Dw
                || McuModel == PellaNors.MCU3048M6)
            {
                BindDa41MainsPhase1Voltage();
                BindDa42MainsPhase2Voltage();
                BindDa43MainsPhase3Voltage();
            }
            #endregion

            // Everything from load power through the LVD state (id 101) is created only when the
            // MCU manages the battery. With this flag off, EdBatteryTestState and the battery
            // helper bindings are skipped, and the disabling step at the end uses a null-tolerant
            // call for members set in this block.
            if (ProxyOptions.McuManageBattery)
            {
                // Load and battery input current and power are bound first in the battery block,
                // before the model-specific per-string entries.
                BindDa51LoadPower();
                BindDa52LoadCurrent();
                BindDa61BatteryInputCurrent();
                BindDa62BatteryInputPower();
                // The MCU3048M6 adds per-string current readings, ids 63 to 65 for strings 1 to 3,
                // and a shunt regulation voltage offset as id 67. The same model has four battery
                // and smart energy entries disabled at the end of the method.
                if (McuModel == PellaNors.MCU3048M6)
                {
                    // StrPtrWithParams.New pairs the BatteryStringXInputCurrent template with a
                    // string index. The three entries share one name pattern and differ only in
                    // the number passed: 1, 2 or 3.
                    new ElementData(this.BindedEqu, 63u, StrPtrWithParams.New(CStrDcSys.BatteryStringXInputCurrent, 1), CStrEquipments.Battery, null, SomeEnum.Unit.Ampere, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal063), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal064), RecordMode.EnabledByDefault, "Measurement of the battery 1 input current. A negative value means that the battery is discharging");
                    new ElementData(this.BindedEqu, 64u, StrPtrWithParams.New(CStrDcSys.BatteryStringXInputCurrent, 2), CStrEquipments.Battery, null, SomeEnum.Unit.Ampere, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal064b), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal064a), RecordMode.EnabledByDefault, "Measurement of the battery 2 input current. A negative value means that the battery is discharging");
                    new ElementData(this.BindedEqu, 65u, StrPtrWithParams.New(CStrDcSys.BatteryStringXInputCurrent, 3), CStrEquipments.Battery, null, SomeEnum.Unit.Ampere, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal065), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal066), RecordMode.EnabledByDefault, "Measurement of the battery 3 input current. A negative value means that the battery is discharging");

                    ElementData edVoltageOffsetForShuntRegulation = new ElementData(this.BindedEqu, 67u, CStrDcSys.VoltageOffsetForShuntRegulation, CStrEquipments.Battery, null, SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetEdVoltageOffsetForShuntRegulation), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal067), RecordMode.DisabledByDefault, "");
                    // Id 67 carries ModbusConversion.NotSupported instead of a cast, the same
                    // marking given to the clock-valued next scheduled test (84).
                    edVoltageOffsetForShuntRegulation.TheModbusConversion = ModbusConversion.NotSupported;
                }

                #region EdBatteryTemperature
                BindDa71BatteryTemperature();
                #endregion

                #region BatteryTest (start)
                #region BatteryTestState
                // The test state name defaults to the single-battery form. When the MCU manages
                // two strings with two LVDs and one shunt, id 72 is renamed as string 1's test
                // state and id 86 below supplies string 2's. The id itself stays 72.
                IStrPtr batteryTestStateName = CStrDcSys.BatteryTestState;
                if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
                {
                    batteryTestStateName = StrPtrWithParams.New(CStrDcSys.BatteryStringXTestState, 1);
                }

                // Id 72 is stored in EdBatteryTestState. Its value is a state code from 0 to 9 as
                // the description lists, for example 3 for a timeout, so it is cast to short for
                // Modbus. It is also given FctInitState, an ElementConfig.MySetDelegate bound to
                // InitDataMustBeInternal075, after construction.
                this.EdBatteryTestState = new ElementData(this.BindedEqu, 72u, batteryTestStateName, CStrEquipments.Battery, CStrDcSys.BatteryTest, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal072), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal073), RecordMode.DisabledByDefault, "This is about the result of the last battery test. 10 values are possible : 'Never Tested'(0), 'Success'(1), 'On Going'(2), 'Failed: Timeout'(3), 'Failed: Vbus Too Low'(4), 'Failed: Load Too Low'(5), 'Failed: Ac Failure'(6), 'Failed: Canceled' (7), 'Failed: Lvd Opened'(8), 'Failed: No Battery'(9)");
                this.EdBatteryTestState.TheModbusConversion = ModbusConversion.CastAsShort;
                this.EdBatteryTestState.FctInitState = new ElementConfig.MySetDelegate(this.InitDataMustBeInternal075);
                #endregion

                #region BatteryTestResult
                // The test result helpers bind the last test's and the previous test's discharged
                // capacity ratio, discharged capacity, final voltage and duration, in that order.
                // They sit between the current and previous test state entries.
                BindDa73LastBatteryTestDischargedCapacityRatio();
                BindDa74LastBatteryTestDischargedCapacity();
                BindDa75LastBatteryTestFinalVoltage();
                BindDa76BatteryTestDuration();
                BindDa77PreviousBatteryTestDischargedCapacityRatio();
                BindDa78PreviousBatteryTestDischargedCapacity();
                BindDa79PreviousBatteryTestFinalVoltage();
                BindDa80PreviousBatteryTestDuration();
                #endregion

                #region PreviousBatteryTestState
                // Same renaming rule as for id 72. With two strings, id 81 becomes string 1's
                // previous test state and id 87 is added for string 2.
                IStrPtr batteryTestState = CStrDcSys.PreviousBatteryTestState;
                if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
                {
                    batteryTestState = StrPtrWithParams.New(CStrDcSys.PreviousBatteryStringXTestState, 1);
                }
                // Id 81 is set up like id 72 but through an object initializer: CastAsShort for
                // the 0 to 9 state code, and FctInitState bound to InitDataMustBeInternal085 by
                // method group conversion.
                new ElementData(this.BindedEqu, 81u, batteryTestState, CStrEquipments.Battery, CStrDcSys.BatteryTest, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal081), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal082), RecordMode.DisabledByDefault, "The result of the previous battery test - 10 values are possible: 'Never Tested'(0), 'Success'(1), 'On Going'(2), 'Failed: Timeout'(3), 'Failed: Vbus Too Low'(4), 'Failed: Load Too Low'(5), 'Failed: Ac Failure'(6), 'Failed: Canceled', 'Failed: Lvd Opened'(8), 'Failed: No Battery'(9)")
                {
                    TheModbusConversion = ModbusConversion.CastAsShort,
                    FctInitState = InitDataMustBeInternal085
                };
                #endregion

                #region MinutesSinceLastTestBattery
                new ElementData(this.BindedEqu, 82u, CStrDcSys.MinutesSinceLastTestBattery, CStrEquipments.Battery, CStrDcSys.BatteryTest, SomeEnum.Unit.Minute, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal083), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal084), RecordMode.DisabledByDefault, "The number of minute since the end of last battery test");
                #endregion

                #region EdNextScheduledBatteryTest
                // Id 84 has the Clock unit, a date and time rather than a count, and is marked
                // NotSupported for Modbus conversion.
                ElementData edNextScheduledBatteryTest = new ElementData(this.BindedEqu, 84u, CStrDcSys.NextScheduledBatteryTest, CStrEquipments.Battery, CStrDcSys.BatteryTest, SomeEnum.Unit.Clock, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal085), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal086), RecordMode.DisabledByDefault, "The date and time of the next time the scheduled battery test will run");
                edNextScheduledBatteryTest.TheModbusConversion = ModbusConversion.NotSupported;
                #endregion

                // These are the second string's entries. Id 86 is string 2's current test state
                // and id 87 its previous test state. Each has its own getter pair and its own
                // FctInitState (InitDataMustBeInternal085b and 085c), so they are read and
                // initialised apart from string 1's ids 72 and 81.
                if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
                {
                    new ElementData(this.BindedEqu, 86u, StrPtrWithParams.New(CStrDcSys.BatteryStringXTestState, 2), CStrEquipments.Battery, CStrDcSys.BatteryTest, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal086b), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal086a), RecordMode.DisabledByDefault, "The result of the previous battery test - 10 values are possible: 'Never Tested'(0), 'Success'(1), 'On Going'(2), 'Failed: Timeout'(3), 'Failed: Vbus Too Low'(4), 'Failed: Load Too Low'(5), 'Failed: Ac Failure'(6), 'Failed: Canceled', 'Failed: Lvd Opened'(8), 'Failed: No Battery'(9)")
                    {
                        TheModbusConversion = ModbusConversion.CastAsShort,
                        FctInitState = InitDataMustBeInternal085b
                    };

                    new ElementData(this.BindedEqu, 87u, StrPtrWithParams.New(CStrDcSys.PreviousBatteryStringXTestState, 2), CStrEquipments.Battery, CStrDcSys.BatteryTest, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal087), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal088), RecordMode.DisabledByDefault, "The result of the previous battery test")
                    {
                        TheModbusConversion = ModbusConversion.CastAsShort,
                        FctInitState = InitDataMustBeInternal085c
                    };
                }
                    #endregion
                #region EdBatteryChargeCapacity
                // These three bindings must stay ahead of the MCU3048M6 step at the end, which
                // reads EdBatteryChargeCapacity, EdCalculatedAutonomy and
                // EdBatteryCurrentIntegrationAh.
                BindDa91BatteryChargeCapacity();
                #endregion
                #region EdCalculatedAutonomy
                BindaDa92CalculatedAutonomy();
                #endregion
                #region EdBatteryCurrentIntegrationAh
                #region BatteryCurrentIntegrationAh
                BindDa94BatteryCurrentIntegration();
                #endregion
                #endregion
                #region lvd
                // Id 101, the LVD state, closes the battery block and is recorded off by default.
                new ElementData(this.BindedEqu, 101u, CStrDcSys.LvdState, CStrDcSys.Lvd, null, SomeEnum.Unit.NoneNumber, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal091), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal092), RecordMode.DisabledByDefault, "Actual state of the LVD");
                #endregion
            }
            #region Relays
            {
                // The relay checks are cumulative. With NumberOfRelays = 3, ids 111, 112 and 113
                // are created and 114 is not. With 0 nothing is created, and any value above 4
                // still yields only four relay entries. Each relay state uses the AsEnergized
                // Modbus conversion.
                if (ProxyOptions.NumberOfRelays >= 1)
                {
                    ElementData edRelay1State = new ElementData(this.BindedEqu, 111u, CStrSensAct.Relay1State, CStrSensAct.Relays, CStrSensAct.Relay1, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal093), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal094), RecordMode.DisabledByDefault, "Actual state of the Relay 1");
                    edRelay1State.TheModbusConversion = ModbusConversion.AsEnergized;
                }
                if (ProxyOptions.NumberOfRelays >= 2)
                {
                    ElementData edRelay2State = new ElementData(this.BindedEqu, 112u, CStrSensAct.Relay2State, CStrSensAct.Relays, CStrSensAct.Relay2, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal095), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal096), RecordMode.DisabledByDefault, "Actual state of the Relay 2");
                    edRelay2State.TheModbusConversion = ModbusConversion.AsEnergized;
                }
                if (ProxyOptions.NumberOfRelays >= 3)
                {
                    ElementData edRelay3State = new ElementData(this.BindedEqu, 113u, CStrSensAct.Relay3State, CStrSensAct.Relays, CStrSensAct.Relay3, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal097), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal098), RecordMode.DisabledByDefault, "Actual state of the Relay 3");
                    edRelay3State.TheModbusConversion = ModbusConversion.AsEnergized;
                }
                if (ProxyOptions.NumberOfRelays >= 4)
                {
                    ElementData edRelay4State = new ElementData(this.BindedEqu, 114u, CStrSensAct.Relay4State, CStrSensAct.Relays, CStrSensAct.Relay4, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal099), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal100), RecordMode.DisabledByDefault, "Actual state of the Relay 4");
                    edRelay4State.TheModbusConversion = ModbusConversion.AsEnergized;
                }
            }
            #endregion
            #region SmartEnergy
            // Smart energy entries 121 to 125 need both MCU mode and AllowSmartEnergy. These
            // constructors take an extra LicInfo argument: Asset for the optimised rectifier
            // count, the rectifier model and the savings, and UnderDev for the two loss estimates.
            if (ProxyOptions.ModeWithMcu && ProxyOptions.AllowSmartEnergy)
            {
                #region EdEfficiencyOptimizedNumberOfRectifier
                // Stored in EdEfficiencyOptimizedNumberOfRectifier, which the MCU3048M6 step at
                // the end disables. When this block is skipped, the property is not assigned here.
                this.EdEfficiencyOptimizedNumberOfRectifier = new ElementData(this.BindedEqu, 121u, CStrDcSys.EfficiencyOptimizedNumberOfRectifier, CStrDcSys.SmartEnergy, null, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal105), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal106), RecordMode.DisabledByDefault, "The optimal number of ON rectifier for Efficiency Optimization ", LicInfo.Asset);
                #endregion
                // Both loss estimates are kept in fields (_edSystemLossWithoutOptimisation and
                // _edSystemLossWithOptimisation). The model and savings entries that follow are
                // not kept.
                this._edSystemLossWithoutOptimisation = new ElementData(this.BindedEqu, 122u, CStrDcSys.SystemLossWithoutOptimisation, CStrDcSys.SmartEnergy, null, SomeEnum.Unit.Watt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal107), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal108), RecordMode.DisabledByDefault, "Estimation of the losses without optimisation", LicInfo.UnderDev);
                this._edSystemLossWithOptimisation = new ElementData(this.BindedEqu, 123u, CStrDcSys.SystemLossWithOptimisation, CStrDcSys.SmartEnergy, null, SomeEnum.Unit.Watt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal109), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal110), RecordMode.DisabledByDefault, "Estimation of the losses with optimisation", LicInfo.UnderDev);
                #region RectifierModelUsedForCalculation
                new ElementData(this.BindedEqu, 124u, CStrDcSys.RectifierModelUsedForCalculation, CStrDcSys.SmartEnergy, null, SomeEnum.Unit.NoneNumber, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal111), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal112), RecordMode.DisabledByDefault, "The rectifier model used", LicInfo.Asset);
                #endregion
                
                new ElementData(this.BindedEqu, 125u, CStrDcSys.SmartEnergySavings, CStrDcSys.SmartEnergy, null, SomeEnum.Unit.Watt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal113), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal114), RecordMode.DisabledByDefault, "Estimation of the losses with optimisation", LicInfo.Asset);

            }
            #endregion

            #region RescueBranch
            // Rescue branch rectifier counts use ids 142 and 144 to 148, under
            // RescueBranchRectifiers with the Numbers subgroup, mirroring the main rectifier
            // counts. They are separate from the rescue branch power and current entries created
            // earlier under the same flag.
            if (ProxyOptions.SupportRescueBranch)
            {
                #region NumberOfPresentRescueBranchRectifier
                new ElementData(this.BindedEqu, 142u, CStrDcSys.NumberOfPresentRescueBranchRectifier, CStrDcSys.RescueBranchRectifiers, CStrDcSys.Numbers, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal124), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal125), RecordMode.DisabledByDefault, "The actual number of present DC-POWERED rectifier in this dc system");
                #endregion
                #region NumberOfActiveRescueBranchRectifier
                new ElementData(this.BindedEqu, 144u, CStrDcSys.NumberOfActiveRescueBranchRectifier, CStrDcSys.RescueBranchRectifiers, CStrDcSys.Numbers, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal126), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal127), RecordMode.DisabledByDefault, "The actual number of active DC-POWERED rectifier in this dc system. An active rectifier is a rectifier which is present, DC OK, AC OK and not in remote off.");
                #endregion
                #region NumberOfInputFailRescueBranchRectifier
                new ElementData(this.BindedEqu, 145u, CStrDcSys.NumberOfInputFailRescueBranchRectifier, CStrDcSys.RescueBranchRectifiers, CStrDcSys.Numbers, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal128), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal129), RecordMode.DisabledByDefault, "The actual number or DC-POWERED rectifier in AC Failure.");
                #endregion
                #region NumberOfOutputFailRescueBranchRectifier
                new ElementData(this.BindedEqu, 146u, CStrDcSys.NumberOfRescueBranchRectifier, CStrDcSys.RescueBranchRectifiers, CStrDcSys.Numbers, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal130), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal131), RecordMode.DisabledByDefault, "The actual number or DC-POWERED rectifier with DC Failure.");
                #endregion
                #region NumberOfRemoteOffRescueBranchRectifier
                new ElementData(this.BindedEqu, 147u, CStrDcSys.NumberOfRemoteOffRescueBranchRectifier, CStrDcSys.RescueBranchRectifiers, CStrDcSys.Numbers, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal132), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal133), RecordMode.DisabledByDefault, "The actual number or DC-POWERED rectifier in remote off.");
                #endregion
                #region NumberOfOverTemperatureRescueBranchRectifier
                new ElementData(this.BindedEqu, 148u, CStrDcSys.NumberOfOverTemperatureRescueBranchRectifier, CStrDcSys.RescueBranchRectifiers, CStrDcSys.Numbers, SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal134), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal135), RecordMode.DisabledByDefault, "The actual number or DC-POWERED rectifier in Over Temperature.");
                #endregion
            }
            #endregion

            #region EdAmbientTemperature
            // Id 151 is the second temperature sense. It is recorded by default and typed as
            // Temperature.
            if (ProxyOptions.McuHasAmbiantTemperature)
            {
                ElementData edAmbientTemperature = new ElementData(this.BindedEqu, 151u, CStrSensAct.AmbientTemperature, CStrSensAct.Sensors, CStrSensAct.Temperature, SomeEnum.Unit.Celsius, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal136), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal137), RecordMode.EnabledByDefault, "The ambiant temperature (second temperature sense)");
                edAmbientTemperature.DataType = InternalDataTypes.Temperature;
            }
            #endregion

            #region EdHumidity
            // Humidity (152) depends on the model, not on an option: only MCU0548M4 gets it.
            if (McuModel == PellaNors.MCU0548M4)
            {
                ElementData edHumidity = new ElementData(this.BindedEqu, 152u, CStrSensAct.RelativeHumidity, CStrSensAct.Sensors, CStrSensAct.HumiditySensor, SomeEnum.Unit.Percent, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal138), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal139), RecordMode.EnabledByDefault, "The relative humidity in the cabinet");
                edHumidity.DataType = InternalDataTypes.RelativeHumidity;
            }
            #endregion

            #region EdVoltage1 EdVoltage2 EdVoltage3
            {
                // Ids 161 to 163 have two layouts. HasV1V2V3 is tested first, so if both flags are
                // set the three generic sense voltages are used. HasV1V2For2BatStrings names 161
                // and 162 as the voltages of battery strings 1 and 2 and keeps 163 as sense 3.
                // With neither flag, no entry is made here, yet ids 164 to 166 below still use
                // subgroups VoltageX 4 to 6.
                if (ProxyOptions.HasV1V2V3)
                {
                    ElementData edVoltage1 = new ElementData(this.BindedEqu, 161u, StrPtrWithParams.New(CStrSensAct.VoltageX, 1), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 1), SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal141), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal142), RecordMode.EnabledByDefault, "The voltage measured by the sense 1. Can be used for battery symmetry measurement. Calculation can be done with the PLC");
                    edVoltage1.DataType = InternalDataTypes.Voltage60;
                    ElementData edVoltage2 = new ElementData(this.BindedEqu, 162u, StrPtrWithParams.New(CStrSensAct.VoltageX, 2), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 2), SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal143), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal144), RecordMode.EnabledByDefault, "The voltage measured by the sense 2. Can be used for battery symmetry measurement. Calculation can be done with the PLC");
                    edVoltage2.DataType = InternalDataTypes.Voltage60;
                    ElementData edVoltage3 = new ElementData(this.BindedEqu, 163u, StrPtrWithParams.New(CStrSensAct.VoltageX, 3), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 3), SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal145), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal146), RecordMode.EnabledByDefault, "The voltage measured by the sense 3. Can be used for battery symmetry measurement. Calculation can be done with the PLC");
                    edVoltage3.DataType = InternalDataTypes.Voltage60;
                }
                else if (ProxyOptions.HasV1V2For2BatStrings)
                {
                    // The subgroup stays VoltageX 1 and 2 while the name switches to the battery
                    // string form, so grouping matches the generic layout. The getters are the b/a
                    // variants rather than the 141/142 and 143/144 pairs.
                    ElementData edVoltage1 = new ElementData(this.BindedEqu, 161u, StrPtrWithParams.New(CStrSensAct.BatteryStringXVoltage, 1), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 1), SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal141b), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal141a), RecordMode.EnabledByDefault, "The voltage measured at battery string 1");
                    edVoltage1.DataType = InternalDataTypes.Voltage60;
                    ElementData edVoltage2 = new ElementData(this.BindedEqu, 162u, StrPtrWithParams.New(CStrSensAct.BatteryStringXVoltage, 2), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 2), SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal143b), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal143a), RecordMode.EnabledByDefault, "The voltage measured at battery string 2");
                    edVoltage2.DataType = InternalDataTypes.Voltage60;
                    ElementData edVoltage3 = new ElementData(this.BindedEqu, 163u, StrPtrWithParams.New(CStrSensAct.VoltageX, 3), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 3), SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal145b), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal145a), RecordMode.EnabledByDefault, "The voltage measured by the sense 3. Can be used freely");
                    edVoltage3.DataType = InternalDataTypes.Voltage60;
                }
            }
            #endregion

            #region EdInsulationVoltage EdVoltageSensor24V1 EdDischargeResistorFailureComputation
            {
                // Ids 164 to 166 need both ModeWithMcu and a non-null CalnoraOd on the MCU master
                // node. Their subgroups continue the VoltageX numbering at 4, 5 and 6, after the
                // three sense voltages.
                if (ProxyOptions.ModeWithMcu && MyNodeMcuMaster.CalnoraOd != null)
                {
                    // These three names are built with InternalStr.New from literal text, not from
                    // the CStr string tables used elsewhere in this method.
                    ElementData edInsulationVoltage = new ElementData(this.BindedEqu, 164u, InternalStr.New("Insulation Voltage"), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 4), SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal147), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal148), RecordMode.EnabledByDefault, "The diffenrential voltage measured bewteen the earth and the middle of the battery string");
                    edInsulationVoltage.DataType = InternalDataTypes.Voltage60;
                    ElementData edVoltageSensor24V1 = new ElementData(this.BindedEqu, 165u, InternalStr.New("Voltage Sensor 24V 1"), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 5), SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal149), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal150), RecordMode.EnabledByDefault, "The first 24V voltage measurement");
                    edVoltageSensor24V1.DataType = InternalDataTypes.Voltage60;
                    // Per its description, the MCU computes @(data163) - (@(data11) - 1.2) * 0.98
                    // so both inputs are taken at the same instant. For example, 30 V and 54 V
                    // give 30 - 52.8 * 0.98 = -21.744 V. The proxy only reports this result, and
                    // judging it is left to a PLC.
                    ElementData edDischargeResistorFailureComputation = new ElementData(this.BindedEqu, 166u, InternalStr.New("Discharge Resistor Failure Computation"), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 6), SomeEnum.Unit.Volt, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal151), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal152), RecordMode.EnabledByDefault, "This value is the result of @(data163)-(@(data11)-1.2)*0.98 which is directly computed inside the MCU since the values need to be actual when computed together. The result has to be evaluated inside a PLC.");
                    edDischargeResistorFailureComputation.DataType = InternalDataTypes.Voltage60;
                }
            }
            #endregion

            #region EdCounterDigin4
            if (ProxyOptions.McuHasCounter4)
            {
                // Id 204 exposes the pulse counter of digital input 4, named and subgrouped as
                // PulseCounterX 4. It is kept in _edCounterDigin4 and cast to short for Modbus.
                this._edCounterDigin4 = new ElementData(this.BindedEqu, 204u, StrPtrWithParams.New(CStrSensAct.PulseCounterX, 4), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.PulseCounterX, 4), SomeEnum.Unit.NbOfItem, new ZalmeMex.Entry.EntryDelegates.MyGetDelegate(this.GetDataMustBeInternal153), new ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate(this.GetDataMustBeInternal154), RecordMode.DisabledByDefault, "The counter value of the digital input 4.")
                {
                    TheModbusConversion = ModbusConversion.CastAsShort
                };
            }
            #endregion

            #region BatteryX
            // The Adio12Mcu gets four batteries built in a loop, each under the subgroup BatteryX
            // i+1, with three ids spaced by ten: LVD state 211+i, current 221+i, capacity 231+i.
            // For i = 2 that gives ids 213, 223 and 233, all named with index 3.
            if (McuModel == PellaNors.Adio12Mcu)
            {
                for (var ii = 0; ii < 4; ii++)
                {
                    // The anonymous delegate captures a variable, and a for loop's ii is one
                    // variable shared by every iteration. Without this copy, each delegate would
                    // read the value ii holds after the loop ends, which is 4. Because ii1 is
                    // declared inside the body, each iteration gets its own.
                    var ii1 = ii;
                    var nameStr = StrPtrWithParams.New(CStrDcSys.BatteryX, ii1 + 1);
                    // The value getter calls GetDataMustBeInternalOnBat with the battery index 0
                    // to 3, while all four batteries share GetDataMustBeInternal161 as their
                    // object getter.
                    new ElementData(this.BindedEqu, (uint)(211 + ii), StrPtrWithParams.New(CStrSensAct.BatteryLvdxState, 1 + ii), CStrEquipments.Battery, nameStr, SomeEnum.Unit.NoneNumber, delegate { return GetDataMustBeInternalOnBat(ii1); }, this.GetDataMustBeInternal161, RecordMode.DisabledByDefault, string.Empty);

                    // Current and capacity use the overload that takes an entry from
                    // MyNodeMcuMaster.CoOpNetBattCurr and CoOpNetBattCap instead of a getter pair.
                    // Indexing them with ii requires both to hold at least four elements, or the
                    // indexer throws partway through initialisation.
                    new ElementData(this.BindedEqu, (uint)(221 + ii), StrPtrWithParams.New(CStrSensAct.BatteryXCurrent, 1 + ii), CStrEquipments.Battery, nameStr, SomeEnum.Unit.Ampere, MyNodeMcuMaster.CoOpNetBattCurr[ii], RecordMode.EnabledByDefault, string.Empty);
                    new ElementData(this.BindedEqu, (uint)(231 + ii), StrPtrWithParams.New(CStrSensAct.BatteryXCapacity, 1 + ii), CStrEquipments.Battery, nameStr, SomeEnum.Unit.AmpereHour, MyNodeMcuMaster.CoOpNetBattCap[ii], RecordMode.EnabledByDefault, string.Empty);
                }
            }
            #endregion

            #region Disable some data
            // For the MCU3048M6, four entries are disabled after creation. SetDisabledIfNotNull
            // accepts a member whose block was skipped, for example
            // EdEfficiencyOptimizedNumberOfRectifier when AllowSmartEnergy is off. This step must
            // therefore stay after every block that may assign these members.
            if (McuModel == PellaNors.MCU3048M6)
            {
                ElementNameGroupSubgroup.SetDisabledIfNotNull(this.EdBatteryChargeCapacity, true);
                ElementNameGroupSubgroup.SetDisabledIfNotNull(this.EdCalculatedAutonomy, true);
                ElementNameGroupSubgroup.SetDisabledIfNotNull(EdBatteryCurrentIntegrationAh, true);
                ElementNameGroupSubgroup.SetDisabledIfNotNull(EdEfficiencyOptimizedNumberOfRectifier, true);
            }
            #endregion

            // The summary ids are the same for every configuration, so 51, 52, 61, 62, 71 and 72
            // refer to entries created only when McuManageBattery is set. Each call assigns a new
            // ListOfIds to the equipment.
            this.BindedEqu.DataIdsToDisplayInSummary = new EquipmentBase.ListOfIds() { 1u, 11u, 12u, 21u, 22u, 32u, 51u, 52u, 61u, 62u, 71u, 72u };
            // Only ids 11 and 21 are listed for dashboard records, a subset of the summary ids
            // above.
            this.BindedEqu.DataRecordIdsToDisplayInDashboard = new EquipmentBase.ListOfIds() { 11u, 21u };
        }
    }
}
