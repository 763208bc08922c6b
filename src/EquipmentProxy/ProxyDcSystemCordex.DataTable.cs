/*
 * Describes the data elements of a ProxyDcSystemCordex equipment: DC mode, bus and rectifier
 * output values, rectifier counts by state, mains phase voltages, load, battery measurements and
 * battery test results, equalize status and one asset value. InitTableData creates one ElementData
 * per Pid value and gives each the bound equipment, its id, a name and group, a unit, a pair of
 * getter methods and a record mode. Some of these instances are kept in fields of the class so
 * other members can use them directly. The method ends by setting the equipment's summary and
 * dashboard id lists. Those lists refer to ids created earlier in the same method.
 */
using ZalmeMex;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
using CStr = ZalmeMex.Strings.CStr;

public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
{
  /// <summary>
  /// This method defines all the tables, and all the element descriptions.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public override void InitTableData()
  {
    // Every ElementData below takes its arguments in the same order: BindedEqu, the Pid value cast
    // to uint, the display name, the group name, a null argument, the unit, the getter for the
    // formatted string, the getter for the value, the record mode and a help text. The getters are
    // passed as method groups, so each name must match a method of this class with a fitting
    // signature or the file does not compile. This instance is not assigned anywhere here. Its
    // only tie to the equipment in this code is the BindedEqu argument.
    new
      ElementData(BindedEqu
        , (uint)Pid.DCMode
        , CStr.DcSyst.DCMode, CStr.Gen.General
        , null
        , SomeEnum.Unit.NoneNumber
        , GetDcModeString, GetDcModeValue
        , RecordMode.DisabledByDefault
        , "The DC system can have 4 values: 'FLOAT', 'BOOST', 'BATTERY_TEST' or 'AC_FAILURE'")
        ;
    // PreviousDCMode sits in the same General group as DCMode but has its own getter pair rather
    // than reusing the DCMode getters.
    new
      ElementData(BindedEqu
        , (uint)Pid.PreviousDCMode
        , CStr.DcSyst.PreviousDCMode, CStr.Gen.General
        , null
        , SomeEnum.Unit.NoneNumber
        , GetPreviousDcModeString, GetPreviousDcModeValue
        , RecordMode.DisabledByDefault
        , "The previous value of the DC Mode")
        ;
    // Kept in _edBusVoltage so other members of the class can use this element without a lookup by
    // id. It is one of three elements here marked MandatoryForBatTest, along with battery current
    // and battery temperature. The object initializer sets DataType only after the constructor has
    // returned, so the constructor still sees the default DataType. Its value comes from the
    // GetOutputVoltage getter pair.
    _edBusVoltage =
    new
      ElementData(BindedEqu
        , (uint)Pid.BusVoltage
        , CStr.DcSyst.BusVoltage, CStr.Gen.General
        , null
        , SomeEnum.Unit.Volt
        , GetOutputVoltageString, GetOutputVoltageValue
        , RecordMode.MandatoryForBatTest
        , "The DC bus voltage in volt.")
        { DataType = CStr.DataTypes.Voltage60 }
        ;
    // Uses Unit.Percent and the GetDcSystemLoad getter pair. It is one of the ids listed in the
    // summary at the end of the method.
    new
      ElementData(BindedEqu
        , (uint)Pid.RatioDeliveredOnAvailablePower
        , CStr.DcSyst.RatioDeliveredOnAvailablePower, CStr.Gen.General
        , null
        , SomeEnum.Unit.Percent
        , GetDcSystemLoadString, GetDcSystemLoadValue
        , RecordMode.DisabledByDefault
        , "This is the ratio of the delivered power divided by the installed power, in %.")
        ;
    // The two "minutes since AC failure" elements share Unit.minute and the General group but have
    // separate getter pairs, one for the begin and one for the end of the last failure.
    new
      ElementData(BindedEqu
        , (uint)Pid.MinutesSinceLastACFailureBegin
        , CStr.DcSyst.MinutesSinceLastACFailureBegin, CStr.Gen.General
        , null
        , SomeEnum.Unit.minute
        , GetMinutesSinceLastAcFailBeginString, GetMinutesSinceLastAcFailBeginValue
        , RecordMode.DisabledByDefault
        , "The number of minute since the last AC Failure begin")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.MinutesSinceLastACFailureEnd
        , CStr.DcSyst.MinutesSinceLastACFailureEnd, CStr.Gen.General
        , null
        , SomeEnum.Unit.minute
        , GetMinutesSinceLastAcFailEndString, GetMinutesSinceLastAcFailEndValue
        , RecordMode.DisabledByDefault
        , "The number of minute since the last AC Failure end")
        ;
    // RectifiersOutputPower and RectifiersOutputCurrent are EnabledByDefault. So are LoadPower,
    // LoadCurrent and BatteryInputPower further down. Apart from the three MandatoryForBatTest
    // elements and the asset element at the end, every other element here is DisabledByDefault.
    new
      ElementData(BindedEqu
        , (uint)Pid.RectifiersOutputPower
        , CStr.DcSyst.RectifiersOutputPower, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.Watt
        , GetOutputPowerString, GetOutputPowerValue
        , RecordMode.EnabledByDefault
        , "The sum of the delivered rectifier power")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.RectifiersOutputCurrent
        , CStr.DcSyst.RectifiersOutputCurrent, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.Ampere
        , GetOutputCurrentString, GetOutputCurrentValue
        , RecordMode.EnabledByDefault
        , "The sum of the delivered rectifier current")
        ;
    // Four maximum values follow in the Rectifiers group. The nominal pair uses the
    // GetPowerMaxNominal and GetCurrentMaxNominal getters, and the live pair uses GetPowerMax and
    // GetCurrentMax. The signatures match, so swapping one pair for the other still compiles and
    // quietly reports the wrong kind of maximum.
    new
      ElementData(BindedEqu
        , (uint)Pid.RectifiersOutputPowerMaxNominal
        , CStr.DcSyst.RectifiersOutputPowerMaxNominal, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.Watt
        , GetPowerMaxNominalString, GetPowerMaxNominalValue
        , RecordMode.DisabledByDefault
        , "The sum of the deliverable rectifier nominal power.")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.RectifiersOutputCurrentMaxNominal
        , CStr.DcSyst.RectifiersOutputCurrentMaxNominal, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.Ampere
        , GetCurrentMaxNominalString, GetCurrentMaxNominalValue
        , RecordMode.DisabledByDefault
        , "The sum of the deliverable nominal rectifier current.")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.RectifiersOutputPowerMaxLive
        , CStr.DcSyst.RectifiersOutputPowerMaxLive, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.Watt
        , GetPowerMaxString, GetPowerMaxValue
        , RecordMode.DisabledByDefault
        , "The sum of the deliverable rectifier power, taking into account any rectifier power limitation due to temperature, manual defined limitation, etc.")
        ;
    // The live current element is bound to the GetCurrentMax getters, not the Nominal ones used
    // two elements earlier.
    new
      ElementData(BindedEqu
        , (uint)Pid.RectifiersOutputCurrentMaxLive
        , CStr.DcSyst.RectifiersOutputCurrentMaxLive, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.Ampere
        , GetCurrentMaxString, GetCurrentMaxValue
        , RecordMode.DisabledByDefault
        , "The sum of the deliverable rectifier current. If the system is in battery test, in battery current limitation or in temeperature derating, that value will be lower that the nominal.")
        ;
    // Takes its help text from CStr.DcSyst.AverageOutputVoltageHelp.Str rather than a literal, and
    // sets the same Voltage60 DataType as the bus voltage element.
    new
      ElementData(BindedEqu
        , (uint)Pid.AverageOutputVoltage
        , CStr.DcSyst.AverageOutputVoltage, CStr.DcSyst.RectifierOutput
        , null
        , SomeEnum.Unit.Volt
        , GetAverageOutputVoltageString, GetAverageOutputVoltageValue
        , RecordMode.DisabledByDefault
        , CStr.DcSyst.AverageOutputVoltageHelp.Str)
        { DataType = CStr.DataTypes.Voltage60 }
        ;
    // The rectifier count elements from here through the communication failure count all sit in
    // the Rectifiers group, and each one has its own getter pair.
    new
      ElementData(BindedEqu
        , (uint)Pid.NumberOfPresentRectifier
        , CStr.DcSyst.NumberOfPresentRectifier, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.NoneNumber
        , GetNumberRectPresentString, GetNumberRectPresentValue
        , RecordMode.DisabledByDefault
        , "The actual number of present rectifier in this dc system")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.NumberOfActiveRectifier
        , CStr.DcSyst.NumberOfActiveRectifier, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.NoneNumber
        , GetNumberRectActiveString, GetNumberRectActiveValue
        , RecordMode.DisabledByDefault
        , "The actual number of active rectifier in this dc system. An active rectifier is a rectifier which is present, DC OK, AC OK and not in remote off.")
        ;
    // The AC failure, DC failure, remote off and over temperature counts are separate elements,
    // each with its own Pid value.
    new
      ElementData(BindedEqu
        , (uint)Pid.NumberOfACFailRectifier
        , CStr.DcSyst.NumberOfACFailRectifier, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.NoneNumber
        , GetNumberRectACFailString, GetNumberRectACFailValue
        , RecordMode.DisabledByDefault
        , "The actual number or rectifier in AC Failure.")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.NumberOfDCFailRectifier
        , CStr.DcSyst.NumberOfDCFailRectifier, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.NoneNumber
        , GetNumberRectDCFailString, GetNumberRectDCFailValue
        , RecordMode.DisabledByDefault
        , "The actual number or rectifier with DC Failure.")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.NumberOfRemoteOffRectifier
        , CStr.DcSyst.NumberOfRemoteOffRectifier, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.NoneNumber
        , GetNumberRectRemoteOffString, GetNumberRectRemoteOffValue
        , RecordMode.DisabledByDefault
        , "The actual number or rectifier in remote off.")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.NumberOfOverTemperatureRectifier
        , CStr.DcSyst.NumberOfOverTemperatureRectifier, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.None
        , GetNumberRectOvtString, GetNumberRectOvtValue
        , RecordMode.DisabledByDefault
        , "The actual number or rectifier in OVer Temperature.")
        ;
    // Unlike the counts before it, the help text here comes from
    // CStr.DcSyst.NumberOfCommFailRectifierHelp.Str.
    new
      ElementData(BindedEqu
        , (uint)Pid.NumberOfCommFailRectifier
        , CStr.DcSyst.NumberOfCommFailRectifier, CStr.DcSyst.Rectifiers
        , null
        , SomeEnum.Unit.NoneNumber
        , GetNumberRectComFailString, GetNumberRectComFailValue
        , RecordMode.DisabledByDefault
        , CStr.DcSyst.NumberOfCommFailRectifierHelp.Str)
        ;
    // The three phase names come from one template, MainsPhaseXVoltage, which StrPtrWithParams.New
    // pairs with the phase number 1, 2 or 3. Each phase still has its own Pid value and getter
    // pair, so renumbering a phase means changing the Pid, the parameter and the getters together.
    new
      ElementData(BindedEqu
        , (uint)Pid.MainsPhase1Voltage
        , StrPtrWithParams.New(CStr.DcSyst.MainsPhaseXVoltage, 1), CStr.DcSyst.Mains
        , null
        , SomeEnum.Unit.Volt
        , GetPhase1VoltageString, GetPhase1VoltageValue
        , RecordMode.DisabledByDefault
        , "The voltage on AC phase 1")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.MainsPhase2Voltage
        , StrPtrWithParams.New(CStr.DcSyst.MainsPhaseXVoltage, 2), CStr.DcSyst.Mains
        , null
        , SomeEnum.Unit.Volt
        , GetPhase2VoltageString, GetPhase2VoltageValue
        , RecordMode.DisabledByDefault
        , "The voltage on AC phase 2")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.MainsPhase3Voltage
        , StrPtrWithParams.New(CStr.DcSyst.MainsPhaseXVoltage, 3), CStr.DcSyst.Mains
        , null
        , SomeEnum.Unit.Volt
        , GetPhase3VoltageString, GetPhase3VoltageValue
        , RecordMode.DisabledByDefault
        , "The voltage on AC phase 3")
        ;
    // Placed in the Mains group with the phase voltages, with its help text taken from
    // CStr.DcSyst.AverageInputVoltageHelp.Str.
    new
      ElementData(BindedEqu
        , (uint)Pid.AverageInputVoltage
        , CStr.DcSyst.AverageInputVoltage, CStr.DcSyst.Mains
        , null
        , SomeEnum.Unit.Volt
        , GetAverageACMainsVoltageString, GetAverageACMainsVoltageValue
        , RecordMode.DisabledByDefault
        , CStr.DcSyst.AverageInputVoltageHelp.Str)
        ;
    // The two load elements form the Load group, and both are EnabledByDefault.
    new
      ElementData(BindedEqu
        , (uint)Pid.LoadPower
        , CStr.DcSyst.LoadPower, CStr.DcSyst.Load
        , null
        , SomeEnum.Unit.Watt
        , GetPowerLoadString, GetPowerLoadValue
        , RecordMode.EnabledByDefault
        , "Estimation of the load power consumption")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.LoadCurrent
        , CStr.DcSyst.LoadCurrent, CStr.DcSyst.Load
        , null
        , SomeEnum.Unit.Ampere
        , GetCurrentLoadString, GetCurrentLoadValue
        , RecordMode.EnabledByDefault
        , "Estimation of the load current consumption")
        ;
    // Kept in _edBatteryCurrent and marked MandatoryForBatTest. Unlike the bus voltage and
    // temperature elements, it sets no DataType.
    _edBatteryCurrent =
    new
      ElementData(BindedEqu
        , (uint)Pid.BatteryInputCurrent
        , CStr.DcSyst.BatteryInputCurrent, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.Ampere
        , GetBatteryCurrentString, GetBatteryCurrentValue
        , RecordMode.MandatoryForBatTest
        , "Measurement of the battery input current. A negative value means that the battery is discharging")
        ;
    // Battery power is EnabledByDefault. Battery current just above is MandatoryForBatTest
    // instead.
    new
      ElementData(BindedEqu
        , (uint)Pid.BatteryInputPower
        , CStr.DcSyst.BatteryInputPower, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.Watt
        , GetBatteryPowerString, GetBatteryPowerValue
        , RecordMode.EnabledByDefault
        , "Measurement of the battery input power. A negative value means that the battery is discharging")
        ;
    // Kept in _edTempBat and marked MandatoryForBatTest. Its DataType is set to
    // CStr.DataTypes.Temperature by the object initializer after construction.
    _edTempBat =
    new
      ElementData(BindedEqu
        , (uint)Pid.BatteryTemperature
        , CStr.DcSyst.BatteryTemperature, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.DegreeCelcius
        , GetBatteryTemperatureString, GetBatteryTemperatureValue
        , RecordMode.MandatoryForBatTest
        , "The battery temperature")
        { DataType = CStr.DataTypes.Temperature }
        ;
    // The help text is two string literals joined with +. C# folds these into one constant string
    // at compile time, so the split is only for layout.
    new
      ElementData(BindedEqu
        , (uint)Pid.BatteryTestState
        , CStr.DcSyst.BatteryTestState, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.NoneNumber
        , GetBatteryTestStateString, GetBatteryTestStateValue
        , RecordMode.DisabledByDefault
        , "This is about the result of the last battery test. 9 values are possible : " +
          "NEVER_TESTED, SUCCESS, ON_GOING, FAILED_TIMEOUT, FAILED_VBUS_TOO_LOW, FAILED_LOAD_TOO_LOW, FAILED_AC_FAILURE, FAILED_CANCELED, FAILED_LVD_OPENED")
        ;
    // The three elements for the last battery test report the same test in three units: percent of
    // capacity, ampere hour and volt.
    new
      ElementData(BindedEqu
        , (uint)Pid.BatteryTestDischargedCapacityRatio
        , CStr.DcSyst.BatteryTestDischargedCapacityRatio, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.Percent
        , GetLastBatTestDischargedCapacityString, GetLastBatTestDischargedCapacityValue
        , RecordMode.DisabledByDefault
        , "This is the battery capacity, in percent, discharged during the last battery test. This value is updated at the end of the battery test.")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.BatteryTestDischargedCapacity
        , CStr.DcSyst.BatteryTestDischargedCapacity, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.AmpereHour
        , GetLastBatTestDischargedCapacityAhString, GetLastBatTestDischargedCapacityAhValue
        , RecordMode.DisabledByDefault
        , "This is the battery capacity, in ampere hour, discharged during the last battery test. This value is updated at the end of the battery test.")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.BatteryTestFinalVoltage
        , CStr.DcSyst.BatteryTestFinalVoltage, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.Volt
        , GetLastBatTestFinalVoltageString, GetLastBatTestFinalVoltageValue
        , RecordMode.DisabledByDefault
        , "This is the bus voltage at the end of the last battery test. This value is updated at the end of the battery test.")
        ;
    // Holds the result of the test before the last one, with a getter pair separate from the
    // BatteryTestState getters.
    new
      ElementData(BindedEqu
        , (uint)Pid.PreviousBatteryTestState
        , CStr.DcSyst.PreviousBatteryTestState, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.NoneNumber
        , GetPreviousBatteryTestStateString, GetPreviousBatteryTestStateValue
        , RecordMode.DisabledByDefault
        , "The result of the previous battery test")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.DaysSinceLastTestBattery
        , CStr.DcSyst.DaysSinceLastTestBattery, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.day
        , GetDaysSinceLastBatteryTestEndString, GetDaysSinceLastBatteryTestEndValue
        , RecordMode.DisabledByDefault
        , "The number of hour since the last battery test ended. 0 means never or running.")
        ;
    // Uses Unit.DateTimeUnixGrid, the only use of that unit in this method.
    new
      ElementData(BindedEqu
        , (uint)Pid.NextScheduledBatteryTest
        , CStr.DcSyst.NextScheduledBatteryTest, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.DateTimeUnixGrid
        , GetNextScheduledBatteryTestString, GetNextScheduledBatteryTestValue
        , RecordMode.DisabledByDefault
        , "The date and time of the next time the scheduled battery test will run")
        ;
    // Assigned to EdBatteryChargeCapacity, like the next two elements, so the reference outlives
    // this method on the instance.
    EdBatteryChargeCapacity =
    new
      ElementData(BindedEqu
        , (uint)Pid.BatteryChargeCapacity
        , CStr.DcSyst.BatteryChargeCapacity, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.Percent
        , GetBatteryRemainingCapacityString, GetBatteryRemainingCapacityValue
        , RecordMode.DisabledByDefault
        , "The battery charge capacity, calculated by integration of the current.")
        ;
    // Kept in EdCalculatedAutonomy. The value is expressed in Unit.minute.
    EdCalculatedAutonomy =
    new
      ElementData(BindedEqu
        , (uint)Pid.CalculatedAutonomy
        , CStr.DcSyst.CalculatedAutonomy, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.minute
        , GetCalculatedMinutesAutonomyString, GetCalculatedMinutesAutonomyValue
        , RecordMode.DisabledByDefault
        , "Calculation of the remaining autonomy")
        ;
    // Kept in EdBatteryCurrentIntegrationAh. Its display name is
    // CStr.DcSyst.BatteryCurrentIntegration, while its Pid value ends in Ah, to match the
    // AmpereHour unit.
    EdBatteryCurrentIntegrationAh =
    new
      ElementData(BindedEqu
        , (uint)Pid.BatteryCurrentIntegrationAh
        , CStr.DcSyst.BatteryCurrentIntegration, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.AmpereHour
        , GetActualBatteryCurrentIntegrationAhString, GetActualBatteryCurrentIntegrationAhValue
        , RecordMode.DisabledByDefault
        , "Actual value of the integration of the current, in Ampere * hour")
        ;
    // The two equalize elements, state and remaining time, both sit in the Battery group.
    new
      ElementData(BindedEqu
        , (uint)Pid.EqualizeLiveStatus
        , CStr.DcSyst.EqualizeLiveStatus, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.NoneNumber
        , GetEqualizeStateString, GetEqualizeStateValue
        , RecordMode.DisabledByDefault
        , "General status of the Equalize Feature")
        ;
    new
      ElementData(BindedEqu
        , (uint)Pid.EqualizeRemainingTime
        , CStr.DcSyst.EqualizeRemainingTime, CStr.DcSyst.Battery
        , null
        , SomeEnum.Unit.minute
        , GetEqualizeRemainingTimeString, GetEqualizeRemainingTimeValue
        , RecordMode.DisabledByDefault
        , "Remaining time in equalize mode")
        ;
    // Uses a different constructor form from the others. It passes false where the others pass a
    // RecordMode, and adds LicInfo.Asset as an extra last argument. It is the only element in the
    // AssetData group, and the reference is kept in EdEfficiencyOptimizedNumberOfRectifier.
    EdEfficiencyOptimizedNumberOfRectifier =
    new
      ElementData(BindedEqu
        , (uint)Pid.EfficiencyOptimizedNumberOfRectifier
        , CStr.DcSyst.EfficiencyOptimizedNumberOfRectifier, CStr.DcSyst.AssetData
        , null
        , SomeEnum.Unit.NoneNumber
        , GetNumberRectEfficiencyOptimisedString, GetNumberRectEfficiencyOptimisedValue
        , false
        , "The optimal number of ON rectifier for Efficiency Optimization "
        , LicInfo.Asset)
        ;
    // Every id in this summary list is created earlier in this method. Removing an element above
    // without removing its id here leaves the list naming an id that has no element.
    BindedEqu.DataIdsToDisplayInSummary =
      new ListOfIds() {
        (uint)Pid.DCMode
      , (uint)Pid.BusVoltage
      , (uint)Pid.RatioDeliveredOnAvailablePower
      , (uint)Pid.RectifiersOutputPower
      , (uint)Pid.RectifiersOutputCurrent
      , (uint)Pid.NumberOfPresentRectifier
      , (uint)Pid.LoadPower
      , (uint)Pid.LoadCurrent
      , (uint)Pid.BatteryInputCurrent
      , (uint)Pid.BatteryInputPower
      , (uint)Pid.BatteryTemperature
      , (uint)Pid.BatteryTestState
      }
    ;
    // The dashboard list holds two ids that are also in the summary list. Both name elements that
    // are not DisabledByDefault: bus voltage is MandatoryForBatTest and rectifier output power is
    // EnabledByDefault.
    BindedEqu.DataRecordIdsToDisplayInDashboard =
      new ListOfIds() {
        (uint)Pid.BusVoltage
      , (uint)Pid.RectifiersOutputPower
      }
    ;
  }
}
}
