/*
 * Builds the table of data elements that this DC system proxy exposes for its bound equipment,
 * BindedEqu. InitTableData creates one ElementData per value. Each gets a numeric id, a label, a
 * group, an optional subgroup, a unit, a way to read the value, a record mode and a description
 * text. The value is read either through a string/value getter pair or through a content object.
 * ProxyOptions flags and McuModel decide which blocks run, so the set of ids differs between
 * configurations. A few elements are kept in fields or given FctInitState setters for use by other
 * members. After every block has run, four stored elements are disabled for MCU3048M6 and the
 * summary and dashboard id lists are replaced.
 */
using ZalmeMex.Models;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.ModbusAgent;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
  using CStr = ZalmeMex.Strings.CStr;

  public partial class ProxyDcSystemCar : ProxyDcSystem
  {
    /// <summary>
    /// NoInlining keeps the JIT from inlining this large override into its callers, so it always
    /// runs in its own stack frame and appears under its own name in stack traces.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void InitTableData()
    {
      #region [DC System VIRTUAL] (#655)
      // Element ids are only unique because every block below uses its own fixed numbers, so a new
      // element needs an id not used anywhere else in this method. Most constructions are not
      // stored, so whatever they contribute to the table comes from the constructor and
      // initializer alone. The mode codes in the description are plain text and do not drive the
      // value, which comes from GetDcModeValue.
      new ElementData(
        BindedEqu,      //Category
        (uint) 1,              //ElementId
        CStr.DcSyst.DCMode,  //Name 
        CStr.Gen.System,    //Group
        null,           //SubGroup
        SomeEnum.Unit.NoneNumber,  //UnitType
        GetDcModeString, GetDcModeValue, //GET
        RecordMode.DisabledByDefault,   //Record mode
        "The DC system can have 5 values: 'Float'(0), 'Equalize'(1), 'Battery Test'(2), 'Ac Failure'(3) or 'Safe'(5)");
      // Uses the same getter shape and description codes as id 1 but reads the previous mode. Keep
      // both descriptions in step if the set of mode codes changes.
      new ElementData(
        BindedEqu,      //Category
        2,              //ElementId
        CStr.DcSyst.PreviousDCMode,
        CStr.Gen.System,    //Group
        null,           //SubGroup
        SomeEnum.Unit.NoneNumber,  //UnitType
        GetPreviousDcModeString, GetPreviousDcModeValue, //GET
        RecordMode.DisabledByDefault,   //Record mode
        "The previous value of the DC Mode : 'Float'(0), 'Equalize'(1), 'Battery Test'(2), 'Ac Failure'(3) or 'Safe'(5)");
      // Kept in EdNimhBatteryMode so other members can reach it. The object initializer sets
      // Disabled = true after the constructor returns, so the element is still built with id 4 and
      // only flagged. The empty description is passed through unchanged.
      EdNimhBatteryMode =
      new ElementData(BindedEqu, //Category
        4,
        CStr.DcSyst.NiMHChargeMode, //Name
        CStr.Gen.System,//Group
        null,       //SubGroup
        SomeEnum.Unit.NoneNumber,  //UnitType
        GetNimhBatModeString, GetNimhBatModeValue, //GET
        RecordMode.DisabledByDefault,   //Record mode
        "") { Disabled = true };
      // The bus voltage element is kept in _edBusVoltage and is one of the MandatoryForBatTest
      // elements, together with 61 and 71 when the battery block runs. Id 11 is also named in the
      // description of id 166 and in both the summary and dashboard lists at the end, so
      // renumbering it means updating those too.
      _edBusVoltage =
      new ElementData(BindedEqu,        //Category
        11, //ElementId
        CStr.DcSyst.BusVoltage,  //Name
        CStr.DcSyst.DCBus,    //Group
        null,           //SubGroup
        SomeEnum.Unit.Volt,  //UnitType
        GetOutputVoltageString, GetOutputVoltageValue, //GET
        RecordMode.MandatoryForBatTest,   //Record mode
        "The DC bus voltage in volt.") { DataType = CStr.DataTypes.Voltage60 };

      // The percentage is delivered over installed power, as the description states. For example,
      // 1500 W delivered on 3000 W installed would give 50.
      new ElementData(
        BindedEqu,      //Category
        12,              //ElementId
        CStr.DcSyst.RatioDeliveredOnAvailablePower,  //Label
        CStr.Gen.System,    //Group
        null,
        SomeEnum.Unit.Percent,  //U
        GetDcSystemLoadString, GetDcSystemLoadValue, //GET
        RecordMode.DisabledByDefault,
        "This is the ratio of the delivered power divided by the installed power, in %.");

      // Ids 13 and 14 exist only in MCU mode. A configuration without ModeWithMcu never has them,
      // so anything reading them must handle their absence.
      if (ProxyOptions.ModeWithMcu)
      {
        new ElementData(BindedEqu,  //Category
          13,              //ElementId
          CStr.DcSyst.MinutesSinceLastACFailureBegin,  //Label
          CStr.DcSyst.ACBus,    //Group
          null,           //SubGroup
          SomeEnum.Unit.minute,  //U
          GetMinutesSinceLastAcFailBeginString, GetMinutesSinceLastAcFailBeginValue,//GET
          RecordMode.DisabledByDefault,
          "The number of minute since the last AC Failure begin");
        // Mirrors id 13 for the end of the AC failure. Both share the ACBus group with the phase
        // voltages 41 to 43.
        new ElementData(BindedEqu,  //Category
          14,              //ElementId
          CStr.DcSyst.MinutesSinceLastACFailureEnd,  //Label
          CStr.DcSyst.ACBus,    //Group
          null,           //SubGroup
          SomeEnum.Unit.minute,  //U
          GetMinutesSinceLastAcFailEndString, GetMinutesSinceLastAcFailEndValue,//GET
          RecordMode.DisabledByDefault,
          "The number of minute since the last AC Failure end");
      }
      #endregion [DC System VIRTUAL] (#655) //2317, 2369

      #region The rectifiers sub-group VIRTUAL //2317, 2369
      // The rectifier group's output values are EnabledByDefault, unlike most system values above.
      // Id 21 is also one of the two dashboard ids set at the end.
      new ElementData(
        BindedEqu,      //Category
        21,              //ElementId
        CStr.DcSyst.RectifiersOutputPower,  //Label
        CStr.DcSyst.Rectifiers,    //Group
        null,           //SubGroup
        SomeEnum.Unit.Watt,  //U
        GetOutputPowerString, GetOutputPowerValue, //GET
        RecordMode.EnabledByDefault,
        "The sum of the delivered rectifier power") { DataType = CStr.DataTypes.Watt };

      // The current counterpart of id 21, listed in the summary ids.
      new ElementData(
        BindedEqu,      //Category
        22,              //ElementId
        CStr.DcSyst.RectifiersOutputCurrent,  //Label
        CStr.DcSyst.Rectifiers,    //Group
        null,           //SubGroup
        SomeEnum.Unit.Ampere, //U
        GetOutputCurrentString, GetOutputCurrentValue, //GET
        RecordMode.EnabledByDefault,
        "The sum of the delivered rectifier current");

      // The max values 23 and 24 describe deliverable rather than delivered quantities and are
      // recorded only when enabled, because their mode is DisabledByDefault.
      new ElementData(
        BindedEqu,      //Category
        23,              //ElementId
        CStr.DcSyst.RectifiersOutputPowerMax,  //Label
        CStr.DcSyst.Rectifiers,    //Group
        null,           //SubGroup
        SomeEnum.Unit.Watt,  //U
        GetOutputPowerMaxString, GetOutputPowerMaxValue, //GET
        RecordMode.DisabledByDefault,
        "The sum of the deliverable rectifier power");

      new ElementData(
        BindedEqu,      //Category
        24,              //ElementId
        CStr.DcSyst.RectifiersOutputCurrentMax,  //Label
        CStr.DcSyst.Rectifiers,    //Group
        null,           //SubGroup
        SomeEnum.Unit.Ampere,  //U
        GetOutputCurrentMaxString, GetOutputCurrentMaxValue, //GET
        RecordMode.DisabledByDefault,
        "The sum of the deliverable rectifier current");

      // SupportRescueBranch gates two separate blocks: ids 26 to 29 here and the counts 142 to 148
      // further down. Turning the flag off removes both sets. These four elements read the
      // Converter getters rather than the rectifier getters used by 21 to 24.
      if (ProxyOptions.SupportRescueBranch)
      {
        // Rescue Branch
        new ElementData(BindedEqu,      //Category
          26,              //ElementId
          CStr.DcSyst.RescueBranchRectifiersOutputPower,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          null,           //SubGroup
          SomeEnum.Unit.Watt,  //U
          GetConverterPowerString, GetConverterPowerValue, //GET
          RecordMode.EnabledByDefault,
          "The sum of the delivered rectifier power")
        { DataType = CStr.DataTypes.Watt };

        // The empty object initializer sets nothing, so this element keeps the constructor's
        // defaults, unlike 26 and 28 which set DataType to Watt.
        new ElementData(BindedEqu,      //Category
          27,              //ElementId
          CStr.DcSyst.RescueBranchRectifiersOutputCurrent,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          null,           //SubGroup
          SomeEnum.Unit.Ampere,  //U
          GetConverterCurrentString, GetConverterCurrentValue, //GET
          RecordMode.EnabledByDefault,
          "The sum of the delivered rectifier current") { };

        // Uses DcRectifiersOutputPowerMax labels under the RescueBranchRectifiers group. This and
        // 29 are the max counterparts of 26 and 27.
        new ElementData(BindedEqu,      //Category
          28,              //ElementId
          CStr.DcSyst.DcRectifiersOutputPowerMax,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          null,           //SubGroup
          SomeEnum.Unit.Watt,  //U
          GetConverterPowerMaxString, GetConverterPowerMaxValue, //GET
          RecordMode.DisabledByDefault,
          "The sum of the deliverable rectifier power")
        { DataType = CStr.DataTypes.Watt };

        new ElementData(BindedEqu,      //Category
          29,              //ElementId
          CStr.DcSyst.DcRectifiersOutputCurrentMax,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          null,           //SubGroup
          SomeEnum.Unit.Ampere,  //U
          GetConverterCurrentMaxString, GetConverterCurrentMaxValue, //GET
          RecordMode.DisabledByDefault,
          "The sum of the deliverable rectifier current");
      }

      // Ids 31 and 33 depend on ShowAllRectifersNumbers, while 32 and 34 are created in every
      // configuration. Each count element requests the CastAsShort Modbus conversion.
      if (ProxyOptions.ShowAllRectifersNumbers)
      {
        new ElementData(BindedEqu,      //Category
          31,              //ElementId
          CStr.DcSyst.NumberOfRectifierMax,  //Label
          CStr.DcSyst.Rectifiers,    //Group
          CStr.DcSyst.Numbers,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          GetNumberRectMaxTotalString, GetNumberRectMaxTotalValue, //GET
          RecordMode.DisabledByDefault,//record mode
          "The maximum possible number of rectifier in this dc system") { TheModbusConversion = ModbusConversion.CastAsShort };
      }

      // The present count is created whatever the options, and id 32 is in the summary list.
      new ElementData(BindedEqu,      //Category
        32,              //ElementId
        CStr.DcSyst.NumberOfPresentRectifier,  //Label
        CStr.DcSyst.Rectifiers,    //Group
        CStr.DcSyst.Numbers,    //SubGroup
        SomeEnum.Unit.NoneNumber,  //U
        GetNumberRectPresentString, GetNumberRectPresentValue, //GET
        RecordMode.DisabledByDefault,//record mode
        "The actual number of present rectifier in this dc system") { TheModbusConversion = ModbusConversion.CastAsShort };

      // Second block gated by ShowAllRectifersNumbers. It is kept apart from id 31 so that the ids
      // stay in ascending order around the unconditional id 32.
      if (ProxyOptions.ShowAllRectifersNumbers)
      {
        new ElementData(BindedEqu,      //Category
          33,              //ElementId
          CStr.DcSyst.NumberOfAbsentRectifier,  //Label
          CStr.DcSyst.Rectifiers,    //Group
          CStr.DcSyst.Numbers,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          GetNumberRectAbsentString, GetNumberRectAbsentValue, //GET
          RecordMode.DisabledByDefault,//record mode
          "The actual number of absent rectifier in this dc system") { TheModbusConversion = ModbusConversion.CastAsShort };
      }

      // Like 32, this count is created in every configuration. Its description defines an active
      // rectifier as the combination of four conditions.
      new ElementData(BindedEqu,      //Category
        34,              //ElementId
        CStr.DcSyst.NumberOfActiveRectifier,  //Label
        CStr.DcSyst.Rectifiers,    //Group
        CStr.DcSyst.Numbers,    //SubGroup
        SomeEnum.Unit.NoneNumber,  //U
        GetNumberRectActiveString, GetNumberRectActiveValue, //GET
        RecordMode.DisabledByDefault,
        "The actual number of active rectifier in this dc system. An active rectifier is a rectifier which is present, DC OK, AC OK and not in remote off.") { TheModbusConversion = ModbusConversion.CastAsShort };

      // Only the AC failure count depends on MCU mode. The DC fail, remote off and over
      // temperature counts that follow are created in every configuration.
      if (ProxyOptions.ModeWithMcu)
      {
        new ElementData(BindedEqu,      //Category
          35,              //ElementId
          CStr.DcSyst.NumberOfACFailRectifier,  //Label
          CStr.DcSyst.Rectifiers,    //Group
          CStr.DcSyst.Numbers,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          GetNumberRectAcFailString, GetNumberRectAcFailValue, //GET
          RecordMode.DisabledByDefault,
          "The actual number or rectifier in AC Failure.")
        { TheModbusConversion = ModbusConversion.CastAsShort };
      }

      // Ids 36, 37 and 38 share the Numbers subgroup and the CastAsShort conversion with the other
      // rectifier counts.
      new ElementData(BindedEqu,      //Category
        36,              //ElementId
        CStr.DcSyst.NumberOfDCFailRectifier,  //Label
        CStr.DcSyst.Rectifiers,    //Group
        CStr.DcSyst.Numbers,    //SubGroup
        SomeEnum.Unit.NoneNumber,  //U
        GetNumberRectDcFailString, GetNumberRectDcFailValue, //GET
        RecordMode.DisabledByDefault,
        "The actual number or rectifier with DC Failure.")
      { TheModbusConversion = ModbusConversion.CastAsShort };

      new ElementData(BindedEqu,      //Category
        37,              //ElementId
        CStr.DcSyst.NumberOfRemoteOffRectifier,  //Label
        CStr.DcSyst.Rectifiers,    //Group
        CStr.DcSyst.Numbers,    //SubGroup
        SomeEnum.Unit.NoneNumber,  //U
        GetNumberRectRemoteOffString, GetNumberRectRemoteOffValue, //GET
        RecordMode.DisabledByDefault,
        "The actual number or rectifier in remote off.")
      { TheModbusConversion = ModbusConversion.CastAsShort };

      new ElementData(BindedEqu,      //Category
        38,              //ElementId
        CStr.DcSyst.NumberOfOverTemperatureRectifier,  //Label
        CStr.DcSyst.Rectifiers,    //Group
        CStr.DcSyst.Numbers,    //SubGroup
        SomeEnum.Unit.NoneNumber,  //U
        GetNumberRectOvtString, GetNumberRectOvtValue, //GET
        RecordMode.DisabledByDefault,
        "The actual number or rectifier in Over Temperature.")
      { TheModbusConversion = ModbusConversion.CastAsShort };

      // The phase voltages exist only for the eight MCU models listed. For any other McuModel, ids
      // 41 to 43 are not created. MCU3048M6 also drives the extra battery elements and the final
      // disabling step below.
      if (McuModel == PellaNors.MCU30125
        || McuModel == PellaNors.MCU30110M6
        || McuModel == PellaNors.MCU3096
        || McuModel == PellaNors.MCU0024
        || McuModel == PellaNors.MCU0948M4
        || McuModel == PellaNors.MCU0948M4NG
        || McuModel == PellaNors.MCU0948Dw
        || McuModel == PellaNors.MCU3048M6 // These MCUs has extra informations on mains phase voltage
        )
      {
        // This overload takes a content object instead of a getter pair. The element receives
        // whatever _phase1Voltage holds at the moment of this call, so the field must be assigned
        // before InitTableData runs. Resolve(1) fills the phase index into the shared label.
        new ElementData(BindedEqu, //Category
          41,                      //ElementId
          CStr.DcSyst.MainsPhaseXVoltage.Resolve(1),  //Label
          CStr.DcSyst.ACBus,           //Group
          null,                  //SubGroup
          SomeEnum.Unit.Volt,        //U
          _phase1Voltage, //content
          RecordMode.DisabledByDefault, "The voltage on AC phase 1");
        // Same pattern as phase 1, reading _phase2Voltage and labelled with index 2.
        new ElementData(BindedEqu, //Category
          42,                      //ElementId
          CStr.DcSyst.MainsPhaseXVoltage.Resolve(2),  //Label
          CStr.DcSyst.ACBus,           //Group
          null,                  //SubGroup
          SomeEnum.Unit.Volt,        //U
          _phase2Voltage, //content
          RecordMode.DisabledByDefault, "The voltage on AC phase 2");
        // Same pattern, reading _phase3Voltage and labelled with index 3.
        new ElementData(BindedEqu, //Category
          43,                      //ElementId
          CStr.DcSyst.MainsPhaseXVoltage.Resolve(3),  //Label
          CStr.DcSyst.ACBus,           //Group
          null,                  //SubGroup
          SomeEnum.Unit.Volt,        //U
          _phase3Voltage, //content
          RecordMode.DisabledByDefault, "The voltage on AC phase 3");
      }

      // battery managed by the MCU
      if (ProxyOptions.McuManageBattery)
      {
        #region The battery/charger sub-group //2317, 2369
        // Every element from 51 to 101 is created only under McuManageBattery. Ids 51, 52, 61, 62,
        // 71 and 72 are also in the summary list at the end, which is assigned whether or not this
        // block ran.
        new ElementData(
          BindedEqu,      //Category
          51,              //ElementId
          CStr.DcSyst.LoadPower,  //Label
          CStr.DcSyst.Load,    //Group
          null,           //SubGroup
          SomeEnum.Unit.Watt,  // U
          GetLoadPowerString, GetLoadPowerValue, //GET
          RecordMode.EnabledByDefault,
          "Estimation of the load power consumption");

        // The load current pairs with the load power of 51. Both are described as estimations
        // rather than measurements.
        new ElementData(
          BindedEqu,      //Category
          52,              //ElementId
          CStr.DcSyst.LoadCurrent,  //Label
          CStr.DcSyst.Load,    //Group
          null,           //SubGroup
          SomeEnum.Unit.Ampere, //U
          GetLoadCurrentString, GetLoadCurrentValue, //GET
          RecordMode.EnabledByDefault,
          "Estimation of the load current consumption");

        // Kept in _edBatteryCurrent and recorded as MandatoryForBatTest. The sign carries meaning:
        // a negative reading is a discharge, so code comparing it against thresholds must not take
        // its absolute value.
        _edBatteryCurrent = new ElementData(BindedEqu,      //Category
          61,              //ElementId
          CStr.DcSyst.BatteryInputCurrent,  //Label
          CStr.DcSyst.Battery,    //Group
          null,           //SubGroup
          SomeEnum.Unit.Ampere, //U
          GetBatteryCurrentString, GetBatteryCurrentValue, //GET
          RecordMode.MandatoryForBatTest,
          "Measurement of the battery input current. A negative value means that the battery is discharging");

        // Battery power follows the same sign rule as the battery current of 61 but is only
        // EnabledByDefault, not MandatoryForBatTest.
        new ElementData(BindedEqu,      //Category
          62,              //ElementId
          CStr.DcSyst.BatteryInputPower,  //Label
          CStr.DcSyst.Battery,    //Group
          null,           //SubGroup
          SomeEnum.Unit.Watt,  //U
          GetBatteryPowerString, GetBatteryPowerValue, //GET
          RecordMode.EnabledByDefault,
          "Measurement of the battery input power. A negative value means that the battery is discharging");

        // The per-string currents 63 to 65 need both McuManageBattery, from the enclosing block,
        // and McuModel MCU3048M6.
        if (McuModel == PellaNors.MCU3048M6)
        {
          new ElementData(
            BindedEqu,      //Category
            63,              //ElementId
            CStr.DcSyst.BatteryString1InputCurrent,  //Label
            CStr.DcSyst.Battery,    //Group
            null,           //SubGroup
            SomeEnum.Unit.Ampere, //U
            GetBatteryString1CurrentString, GetBatteryString1CurrentValue, //GET
            RecordMode.EnabledByDefault,
            "Measurement of the battery 1 input current. A negative value means that the battery is discharging");

          new ElementData(
            BindedEqu,      //Category
            64,              //ElementId
            CStr.DcSyst.BatteryString2InputCurrent,  //Label
            CStr.DcSyst.Battery,    //Group
            null,           //SubGroup
            SomeEnum.Unit.Ampere, //U
            BatteryTestFinalVoltage, BatteryTestFinalVoltage_Obj2, //GET
            RecordMode.EnabledByDefault,
            "Measurement of the battery 2 input current. A negative value means that the battery is discharging");

          new ElementData(
            BindedEqu,      //Category
            65,              //ElementId
            CStr.DcSyst.BatteryString3InputCurrent,  //Label
            CStr.DcSyst.Battery,    //Group
            null,           //SubGroup
            SomeEnum.Unit.Ampere, //U
            BatteryTestUnknown, BatteryTestUnknown_Obj3, //GET
            RecordMode.EnabledByDefault,
            "Measurement of the battery 3 input current. A negative value means that the battery is discharging");
        }

        // Id 67 has the same model condition as 63 to 65. Its ModbusConversion is NotSupported and
        // its description is empty.
        if (McuModel == PellaNors.MCU3048M6)
        {
          new ElementData(
            BindedEqu,                //Category
            67,                       //ElementId
            CStr.DcSyst.VoltageOffsetForShuntRegulation,            //Label
            CStr.DcSyst.Battery,                  //Group
            null,                     //SubGroup
            SomeEnum.Unit.Percent,            //Unit
            BatteryTestLvdMidVoltageOffset, BatteryTestLvdMidVoltageOffset_Obj,//GET
            RecordMode.DisabledByDefault,
            "") { TheModbusConversion = ModbusConversion.NotSupported };
        }

        // Kept in _edTempBat. The battery temperature is the third MandatoryForBatTest element,
        // with 11 and 61.
        _edTempBat = new ElementData(BindedEqu,       //Category
          71,                  //ElementId
          CStr.DcSyst.BatteryTemperature, //Label
          CStr.DcSyst.Battery,//Group
          CStr.Sensact.Temperature, //SubGroup
          SomeEnum.Unit.Temperature,   // U
          BatteryAmbiantTemperature, BatteryAmbiantTemperature_Obj, //GET
          RecordMode.MandatoryForBatTest,
          "The battery temperature") { DataType = CStr.DataTypes.Temperature };

        // The label is chosen before construction. With two battery strings, id 72 is presented as
        // the string 1 test state, and 86 carries string 2.
        IStrPtr label = CStr.DcSyst.BatteryTestState;  //Label
        if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
        {
          label = CStr.DcSyst.BatteryStringXTestState.Resolve(1);
        }

        // One statement does three things: the constructor runs, the initializer sets
        // TheModbusConversion, and then FctInitState is assigned on the resulting object. Because
        // the object is not stored, this chain is the only place the setter gets attached. The
        // state codes in the description are text only.
        new ElementData(
          BindedEqu,      //Category
          72,              //ElementId
          label.Str,  //Label
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          BatteryTestState, BatteryTestState_Obj, //GET
          RecordMode.DisabledByDefault,
          "This is about the result of the last battery test. 10 values are possible : 'Never Tested'(0), 'Success'(1), 'On Going'(2), 'Failed: Timeout'(3), 'Failed: Vbus Too Low'(4), 'Failed: Load Too Low'(5), 'Failed: Ac Failure'(6), 'Failed: Canceled' (7), 'Failed: Lvd Opened'(8), 'Failed: No Battery'(9)") { TheModbusConversion = ModbusConversion.CastAsShort }.
          FctInitState = new ElementConfig.MySetDelegate(BatteryTestState_Set);

        // From here to id 80, each element receives a content field instead of a getter pair and
        // is given an FctInitState setter inside its initializer. Ids 73 to 76 hold the last test
        // and are kept in fields; ids 77 to 80 hold the previous test and are not stored.
        _edDischargedCapacityRatio =
        new ElementData(BindedEqu,  //Category
          73, //ElementId
          CStr.DcSyst.LastBatteryTestDischargedCapacityRatio,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.Percent,  //UnitType
          _lastBatTestDischargedCapacity, //content
          RecordMode.DisabledByDefault,
          "This is the battery capacity, in percent, discharged during the last battery test. This value is updated at the end of the battery test.") { FctInitState = new ElementConfig.MySetDelegate(BatteryTestCapacity_Set) };

        // The ampere hour counterpart of 73, read from _lastBatTestDischargedCapacityAh and kept
        // in _edDischargedCapacity.
        _edDischargedCapacity =
        new ElementData(BindedEqu,      //Category
          74,              //ElementId
          CStr.DcSyst.LastBatteryTestDischargedCapacity,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.AmpereHour,  //UnitType
          _lastBatTestDischargedCapacityAh, //content
          RecordMode.DisabledByDefault,
          "This is the battery capacity, in ampere hour, discharged during the last battery test. This value is updated at the end of the battery test.") { FctInitState = new ElementConfig.MySetDelegate(BatteryTestCapacityAh_Set) };

        // Kept in _edBattTestFinalVoltage. Its content field and setter are the final voltage
        // ones, distinct from the capacity pair above.
        _edBattTestFinalVoltage =
        new ElementData(BindedEqu,  //Category
          75, //ElementId
          CStr.DcSyst.LastBatteryTestFinalVoltage,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.Volt,  //UnitType
          _lastBatTestFinalVoltage, //content
          RecordMode.DisabledByDefault,
          "This is the bus voltage at the end of the last battery test. This value is updated at the end of the battery test.") { FctInitState = new ElementConfig.MySetDelegate(BatteryTestFinalVoltage_Set) };

        // The 1440 minute ceiling in the description equals 24 × 60. This element only states that
        // limit; it does not enforce it.
        _edLastBatteryTestTime =
        new ElementData(BindedEqu,  //Category
          76, //ElementId
          CStr.DcSyst.BatteryTestDuration,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.minute,  //UnitType
          _lastBatteryTestDuration, //content
          RecordMode.DisabledByDefault,
          "The duration of the last battery test. This value is updated at the end of the battery test. This value can't be higher than 1440 minutes (24 hours).") { FctInitState = new ElementConfig.MySetDelegate(BatteryTestDurationMin_Set) };

        // The previous test values 77 to 80 mirror 73 to 76 one for one, each with its own
        // _PrevSet delegate. Any change to a last test element has a matching previous test
        // element to update.
        new ElementData(BindedEqu,  //Category
          77, //ElementId
          CStr.DcSyst.PreviousBatteryTestDischargedCapacityRatio,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.Percent,  //UnitType
          _previousBatTestDischargedCapacity, //content
          RecordMode.DisabledByDefault,
          "This is the battery capacity, in percent, discharged during the previous battery test. This value is shifted at the end of the battery test.") { FctInitState = new ElementConfig.MySetDelegate(BatteryTestCapacity_PrevSet) };

        // The ampere hour counterpart of 77, using BatteryTestCapacityAh_PrevSet.
        new ElementData(BindedEqu,      //Category
          78,              //ElementId
          CStr.DcSyst.PreviousBatteryTestDischargedCapacity,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.AmpereHour,  //UnitType
          _previousBatTestDischargedCapacityAh, //content
          RecordMode.DisabledByDefault,
          "This is the battery capacity, in ampere hour, discharged during the previous battery test. This value is shifted at the end of the battery test.") { FctInitState = new ElementConfig.MySetDelegate(BatteryTestCapacityAh_PrevSet) };

        // Previous final voltage, paired with 75.
        new ElementData(BindedEqu,  //Category
          79, //ElementId
          CStr.DcSyst.PreviousBatteryTestFinalVoltage,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.Volt,  //UnitType
          _previousBatTestFinalVoltage, //content
          RecordMode.DisabledByDefault,
          "This is the bus voltage at the end of the previous battery test. This value is shifted at the end of the battery test.") { FctInitState = new ElementConfig.MySetDelegate(BatteryTestFinalVoltage_PrevSet) };

        // Previous duration, paired with 76 and carrying the same 1440 minute statement.
        new ElementData(BindedEqu,  //Category
          80, //ElementId
          CStr.DcSyst.PreviousBatteryTestDuration,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.minute,  //UnitType
          _previousBatteryTestDuration, //content
          RecordMode.DisabledByDefault,
          "The duration of the previous battery test. This value is shifted at the end of the battery test. This value can't be higher than 1440 minutes (24 hours).") { FctInitState = new ElementConfig.MySetDelegate(BatteryTestDurationMin_PrevSet) };

        // Same label choice as for id 72. With two strings, the previous state element 81 is
        // relabelled for string 1, and 87 carries string 2.
        IStrPtr label2 = CStr.DcSyst.PreviousBatteryTestState;  //Label
        if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
        {
          label2 = CStr.DcSyst.PreviousBatteryStringXTestState.Resolve(1);
        }
        // Chained assignment as for id 72: the CastAsShort initializer runs first, then
        // FctInitState is set on the new object.
        new ElementData(BindedEqu,  //Category
          81, //ElementId
          label2.Str,  //Label
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //UnitType
          BatteryPreviousTestState, BatteryPreviousTestState_Obj, //GET
          RecordMode.DisabledByDefault,
          "The result of the previous battery test - 10 values are possible: 'Never Tested'(0), 'Success'(1), 'On Going'(2), 'Failed: Timeout'(3), 'Failed: Vbus Too Low'(4), 'Failed: Load Too Low'(5), 'Failed: Ac Failure'(6), 'Failed: Canceled', 'Failed: Lvd Opened'(8), 'Failed: No Battery'(9)") { TheModbusConversion = ModbusConversion.CastAsShort }.
          FctInitState = new ElementConfig.MySetDelegate(BatteryPreviousTestState_Set);

        // Minutes since the end of the last battery test. It reads a getter pair and has no init
        // setter.
        new ElementData(BindedEqu,  //Category
          82, //ElementId
          CStr.DcSyst.MinutesSinceLastTestBattery,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.minute,  //UnitType
          BatteryTestMinutesSinceLvdOpenedEnded, BatteryTestMinutesSinceLvdOpenedEnded_Obj, //GET
          RecordMode.DisabledByDefault,
          "The number of minute since the end of last battery test");

        // The unit is a date rather than a number, which is why the Modbus conversion is
        // NotSupported for this element.
        new ElementData(BindedEqu,      //Category
          84,              //ElementId
          CStr.DcSyst.NextScheduledBatteryTest,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.BatteryTest,    //SubGroup
          SomeEnum.Unit.dateYMDHMS,  // byte/sbyte[6] //UnitType
          BatteryTestMinutesUntilNextRegularBatteryTest, BatteryTestMinutesUntilNextRegularBatteryTest_Obj, //GET
          RecordMode.DisabledByDefault,
          "The date and time of the next time the scheduled battery test will run") { TheModbusConversion = ModbusConversion.NotSupported };

        // String 2 test states exist only with two battery strings. Their ids, 86 and 87, sit
        // beside the string 1 states, which reuse 72 and 81 under changed labels.
        if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
        {
          new ElementData(BindedEqu,      //Category
            86,              //ElementId
            CStr.DcSyst.BatteryStringXTestState.Resolve(2),  //Name
            CStr.DcSyst.Battery,    //Group
            CStr.DcSyst.BatteryTest,    //SubGroup
            SomeEnum.Unit.NoneNumber,  //UnitType
            BatteryTestState2, BatteryTestState2_Obj, //GET
            RecordMode.DisabledByDefault,
            "The result of the previous battery test - 10 values are possible: 'Never Tested'(0), 'Success'(1), 'On Going'(2), 'Failed: Timeout'(3), 'Failed: Vbus Too Low'(4), 'Failed: Load Too Low'(5), 'Failed: Ac Failure'(6), 'Failed: Canceled', 'Failed: Lvd Opened'(8), 'Failed: No Battery'(9)") { TheModbusConversion = ModbusConversion.CastAsShort }.
            FctInitState = new ElementConfig.MySetDelegate(BatteryTestState2_Set);

          // Same chained FctInitState pattern as 81, with the string 2 setter.
          new ElementData(BindedEqu,      //Category
            87,              //ElementId
            CStr.DcSyst.PreviousBatteryStringXTestState.Resolve(2),  //Name
            CStr.DcSyst.Battery,    //Group
            CStr.DcSyst.BatteryTest,    //SubGroup
            SomeEnum.Unit.NoneNumber,  //UnitType
            BatteryPreviousTestState2, BatteryPreviousTestState2_Obj, //GET
            RecordMode.DisabledByDefault,
            "The result of the previous battery test") { TheModbusConversion = ModbusConversion.CastAsShort }.
            FctInitState = new ElementConfig.MySetDelegate(BatteryPreviousTestState2_Set);
        }

        // Ids 91, 92 and 94 are kept in fields because the MCU3048M6 step at the end disables them
        // after construction.
        _edBatteryChargeCapacity =
        new ElementData(BindedEqu,      //Category
          91,              //ElementId
          CStr.DcSyst.BatteryChargeCapacity,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.Autonomy,    //SubGroup
          SomeEnum.Unit.Percent,  //UnitType
          BatteryTestChargeCapacity, BatteryTestChargeCapacity_Obj, //GET
          RecordMode.DisabledByDefault,
          "The battery charge capacity, calculated by integration of the current.");

        // Per its description, the result depends on the present load and on the configured
        // maximum depth of discharge, so it can move while the battery state is unchanged.
        _edCalculatedAutonomy =
        new ElementData(BindedEqu,      //Category
          92,              //ElementId
          CStr.DcSyst.CalculatedAutonomy,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.Autonomy,    //SubGroup
          SomeEnum.Unit.minute,  //UnitType
          BatteryAutonomy1, BatteryAutonomy1_Obj, //GET
          RecordMode.DisabledByDefault,
          "Calculation of the remaining autonomy. This value can change following the load of your system and the maximal depth of dicharge configuration (CF39).");

        // The third autonomy element disabled later for MCU3048M6.
        _edBatteryCurrentIntegrationAh =
        new ElementData(BindedEqu,      //Category
          94,              //ElementId
          CStr.DcSyst.BatteryCurrentIntegration,  //Name
          CStr.DcSyst.Battery,    //Group
          CStr.DcSyst.Autonomy,    //SubGroup
          SomeEnum.Unit.AmpereHour,  //UnitType
          BatteryActualBatteryCurrentIntegrationAh, BatteryActualBatteryCurrentIntegrationAh_Obj, //GET
          RecordMode.DisabledByDefault,
          "Actual value of the integration of the current, in Ampere * hour");

        // The last element of the McuManageBattery block, reported with the OpenedOrClosed unit.
        new ElementData(BindedEqu,      //Category
          101,             //ElementId
          CStr.DcSyst.LVDState,  //Name
          CStr.DcSyst.LVD,    //Group
          null,    //SubGroup
          SomeEnum.Unit.OpenedOrClosed,  //UnitType
          LvdStateString, LvdStateString_Obj, //GET
          RecordMode.DisabledByDefault,
          "Actual state of the LVD");

        #endregion The battery/charger sub-group //2317, 2369
      }

      #region relays group
      // The relay blocks are cumulative. NumberOfRelays of 3 creates 111, 112 and 113. Zero or a
      // negative value creates none, and any value above 4 still creates only the four relays.
      if (ProxyOptions.NumberOfRelays >= 1)
      {
        // Each relay state uses the AsEnergized Modbus conversion.
        new ElementData(BindedEqu,      //Category
          111,              //ElementId
          CStr.Sensact.Relay1State,  //Name
          CStr.Sensact.Relays,    //Group
          CStr.Sensact.Relay1,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //UnitType
          RelayString1, RelayObj1, //GET
          RecordMode.DisabledByDefault,
          "Actual state of the Relay 1")
        { TheModbusConversion = ModbusConversion.AsEnergized };
      }
      if (ProxyOptions.NumberOfRelays >= 2)
      {
        // Relay 2, created when NumberOfRelays is 2 or more.
        new ElementData(BindedEqu,      //Category
          112,              //ElementId
          CStr.Sensact.Relay2State,  //Name
          CStr.Sensact.Relays,    //Group
          CStr.Sensact.Relay2,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //UnitType
          RelayString2, RelayObj2, //GET
          RecordMode.DisabledByDefault,
          "Actual state of the Relay 2")
        { TheModbusConversion = ModbusConversion.AsEnergized };
      }
      if (ProxyOptions.NumberOfRelays >= 3)
      {
        // Relay 3, created when NumberOfRelays is 3 or more.
        new ElementData(BindedEqu,      //Category
          113,              //ElementId
          CStr.Sensact.Relay3State,  //Name
          CStr.Sensact.Relays,    //Group
          CStr.Sensact.Relay3,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //UnitType
          RelayString3, RelayObj3, //GET
          RecordMode.DisabledByDefault,
          "Actual state of the Relay 3")
        { TheModbusConversion = ModbusConversion.AsEnergized };
      }
      if (ProxyOptions.NumberOfRelays >= 4)
      {
        // Relay 4, the highest relay this method creates.
        new ElementData(BindedEqu,      //Category
          114,              //ElementId
          CStr.Sensact.Relay4State,  //Name
          CStr.Sensact.Relays,    //Group
          CStr.Sensact.Relay4,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //UnitType
          RelayString4, RelayObj4, //GET
          RecordMode.DisabledByDefault,
          "Actual state of the Relay 4")
        { TheModbusConversion = ModbusConversion.AsEnergized };
      }
      #endregion

      // The SmartEnergy group needs both MCU mode and AllowSmartEnergy. With either flag off, ids
      // 121 to 125 are absent, and _edEfficiencyOptimizedNumberOfRectifier stays unassigned for
      // the null test at the end.
      if (ProxyOptions.ModeWithMcu && ProxyOptions.AllowSmartEnergy)
      {
        // This overload passes false where other elements pass a RecordMode, and adds a LicInfo
        // value as its last argument.
        _edEfficiencyOptimizedNumberOfRectifier =
        new ElementData(BindedEqu,      //Category
          121,                          //ElementId
          CStr.DcSyst.EfficiencyOptimizedNumberOfRectifier,         //Name
          CStr.DcSyst.SmartEnergy,                      //Group
          null,                         //SubGroup
          SomeEnum.Unit.NoneNumber,         //UnitType
          BatteryMinutesSinceLastAcFailEndVirt, BatteryMinutesSinceLastAcFailEndVirt_Obj, //GET
          false,
          "The optimal number of ON rectifier for Efficiency Optimization ", LicInfo.Asset);
        // Kept in _EdSystemLossWithoutOptimisation and tagged LicInfo.UnderDev, as is id 123. The
        // other SmartEnergy elements use LicInfo.Asset.
        _EdSystemLossWithoutOptimisation =
        new ElementData(BindedEqu,      //Category
          122,                          //ElementId
          CStr.DcSyst.SystemLossWithoutOptimisation,    //Name
          CStr.DcSyst.SmartEnergy,                      //Group
          null,                         //SubGroup
          SomeEnum.Unit.Watt,           //UnitType
          NumberRectMaxEmittingPowerCurrentVirt, NumberRectMaxEmittingPowerCurrentVirt_Obj, //GET
          false,
          "Estimation of the losses without optimisation", LicInfo.UnderDev);
        // Kept in _EdSystemLossWithOptimisation. It is the counterpart of 122.
        _EdSystemLossWithOptimisation =
        new ElementData(BindedEqu,      //Category
          123,                          //ElementId
          CStr.DcSyst.SystemLossWithOptimisation,       //Name
          CStr.DcSyst.SmartEnergy,                      //Group
          null,                         //SubGroup
          SomeEnum.Unit.Watt,           //UnitType
          SystemLossWithOptimizationString, SystemLossWithOptimization_Obj, //GET
          false,
          "Estimation of the losses with optimisation", LicInfo.UnderDev);
        // This element is not stored in a field. It uses the OpenedOrClosed unit and the
        // LicInfo.Asset tag.
        new ElementData(BindedEqu,      //Category
          124,                          //ElementId
          CStr.DcSyst.RectifierModelUsedForCalculation,     //Name
          CStr.DcSyst.SmartEnergy,                      //Group
          null,                         //SubGroup
          SomeEnum.Unit.OpenedOrClosed,  //UnitType
          RectifierModel, unknown_Obj, //GET
          false,
          "The rectifier model used", LicInfo.Asset);
        // The last SmartEnergy element, in Watt and tagged Asset.
        new ElementData(BindedEqu,      //Category
          125,                          //ElementId
          CStr.DcSyst.SmartEnergySavings,     //Name
          CStr.DcSyst.SmartEnergy,                      //Group
          null,                         //SubGroup
          SomeEnum.Unit.Watt,           //UnitType
          CalculatedDcSavings, CalculatedDcSavings_Obj, //GET
          false,
          "Estimation of the losses with optimisation", LicInfo.Asset);
      }

      // These are the rescue branch counts that pair with 26 to 29 and use the same option. The
      // ids run 142 and then 144 to 148.
      if (ProxyOptions.SupportRescueBranch)
      {
        // rescue branch
        new ElementData(BindedEqu,      //Category
          142,              //ElementId
          CStr.DcSyst.NumberOfPresentRescueBranchRectifier,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          CStr.DcSyst.Numbers,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          ds_numberDcPoweredRectPresent, ds_numberDcPoweredRectPresent_Obj, //GET
          RecordMode.DisabledByDefault,
          "The actual number of present DC-POWERED rectifier in this dc system");

        // Per the description, active has the same meaning as for the main rectifier count 34.
        new ElementData(BindedEqu,      //Category
          144,              //ElementId
          CStr.DcSyst.NumberOfActiveRescueBranchRectifier,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          CStr.DcSyst.Numbers,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          ds_numberDcPoweredRectActive, ds_numberDcPoweredRectActive_Obj, //GET
          RecordMode.DisabledByDefault,
          "The actual number of active DC-POWERED rectifier in this dc system. An active rectifier is a rectifier which is present, DC OK, AC OK and not in remote off.");

        // These getters carry the ds_numberDcPowered prefix, unlike the main count getters.
        new ElementData(BindedEqu,      //Category
          145,              //ElementId
          CStr.DcSyst.NumberOfInputFailRescueBranchRectifier,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          CStr.DcSyst.Numbers,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          ds_numberDcPoweredRectInputFail, ds_numberDcPoweredRectInputFail_Obj, //GET
          RecordMode.DisabledByDefault,
          "The actual number or DC-POWERED rectifier in AC Failure.");

        // Reads the DC fail count for the rescue branch rectifiers.
        new ElementData(BindedEqu,      //Category
          146,              //ElementId
          CStr.DcSyst.NumberOfRescueBranchRectifier,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          CStr.DcSyst.Numbers,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          ds_numberDcPoweredRectDcFail, ds_numberDcPoweredRectDcFail_Obj, //GET
          RecordMode.DisabledByDefault,
          "The actual number or DC-POWERED rectifier with DC Failure.");

        // Reads the remote off count for the rescue branch rectifiers.
        new ElementData(BindedEqu,      //Category
          147,              //ElementId
          CStr.DcSyst.NumberOfRemoteOffRescueBranchRectifier,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          CStr.DcSyst.Numbers,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          ds_numberDcPoweredRectRemoteOff, ds_numberDcPoweredRectRemoteOff_Obj, //GET
          RecordMode.DisabledByDefault,
          "The actual number or DC-POWERED rectifier in remote off.");

        // Reads the over temperature count for the rescue branch rectifiers.
        new ElementData(BindedEqu,      //Category
          148,              //ElementId
          CStr.DcSyst.NumberOfOverTemperatureRescueBranchRectifier,  //Label
          CStr.DcSyst.RescueBranchRectifiers,    //Group
          CStr.DcSyst.Numbers,    //SubGroup
          SomeEnum.Unit.NoneNumber,  //U
          ds_numberDcPoweredRectOvt, ds_numberDcPoweredRectOvt_Obj, //GET
          RecordMode.DisabledByDefault,
          "The actual number or DC-POWERED rectifier in Over Temperature.");
      }
      // Kept in _edTempAmbient. It exists only when the MCU reports an ambient temperature and
      // sits under Sensors, not under Battery like id 71.
      if (ProxyOptions.McuHasAmbiantTemperature)
      {
        _edTempAmbient = new ElementData(BindedEqu,       //Category
          151,                  //ElementId
          CStr.DcSyst.AmbientTemperature, //Label
          CStr.Sensact.Sensors,//Group
          CStr.Sensact.Temperature, //SubGroup
          SomeEnum.Unit.Temperature,   // U
          AmbiantTemperature, AmbiantTemperature_Obj, //GET
          RecordMode.EnabledByDefault,
          "The ambiant temperature (second temperature sense)") { DataType = CStr.DataTypes.Temperature };
      }
      // Humidity is tied to the single model MCU0548M4 rather than to an option flag.
      if (McuModel == PellaNors.MCU0548M4)
      {
        _edHumiditySensor = new ElementData(BindedEqu,      //Category
          152,                  //ElementId
          CStr.Sensact.RelativeHumidity,    //Name
          CStr.Sensact.Sensors,    //Group
          CStr.Sensact.HumiditySensor,    //SubGroup
          SomeEnum.Unit.Percent,   // U
          AmbiantHumidity, AmbiantHumidity_Obj, //GET
          RecordMode.EnabledByDefault,
          "The relative humidity in the cabinet") { DataType = CStr.DataTypes.RelativeHumidity };
      }

      // Both branches use ids 161 to 163 and the same fields, so they must stay exclusive. If
      // HasV1V2V3 and HasV1V2For2BatStrings are both true, only this first branch runs.
      if (ProxyOptions.HasV1V2V3)
      {
        _edSense1 = new ElementData(BindedEqu, //Category
            161,                      //ElementId
            CStr.Sensact.VoltageX.Resolve(1),  //Name
            CStr.Sensact.Sensors,           //Group
            CStr.Sensact.VoltageX.Resolve(1), //SubGroup
            SomeEnum.Unit.Voltage,        //Unit
            BattV1, BattV1_Obj, //GET
            RecordMode.EnabledByDefault,
            "The voltage measured by the sense 1. Can be used for battery symmetry measurement. Calculation can be done with the PLC") { DataType = CStr.DataTypes.Voltage60 };
        // Sense 2 follows the same pattern as sense 1 with index 2.
        _edSense2 = new ElementData(BindedEqu, //Category
            162,                      //ElementId
            CStr.Sensact.VoltageX.Resolve(2),  //Name
            CStr.Sensact.Sensors,           //Group
            CStr.Sensact.VoltageX.Resolve(2), //SubGroup
            SomeEnum.Unit.Voltage,        //Unit
            BattV2, BattV2_Obj, //GET
            RecordMode.EnabledByDefault,
            "The voltage measured by the sense 2. Can be used for battery symmetry measurement. Calculation can be done with the PLC") { DataType = CStr.DataTypes.Voltage60 };
        // Sense 3 uses the generic voltage label, the same label the two-string branch gives its
        // third element.
        _edSense3 = new ElementData(BindedEqu, //Category
            163,                      //ElementId
            CStr.Sensact.VoltageX.Resolve(3),  //Name
            CStr.Sensact.Sensors,           //Group
            CStr.Sensact.VoltageX.Resolve(3), //SubGroup
            SomeEnum.Unit.Voltage,        //Unit
            BattV3, BattV3_Obj, //GET
            RecordMode.EnabledByDefault,
            "The voltage measured by the sense 3. Can be used for battery symmetry measurement. Calculation can be done with the PLC") { DataType = CStr.DataTypes.Voltage60 };
      }
      else if (ProxyOptions.HasV1V2For2BatStrings)
      {
        // In the two-string branch the names change to battery string labels, but the subgroups
        // stay VoltageX, so these elements group the same way as in the first branch.
        _edSense1 = new ElementData(BindedEqu, //Category
            161,                      //ElementId
            CStr.Sensact.BatteryStringXVoltage.Resolve(1),  //Name
            CStr.Sensact.Sensors,           //Group
            CStr.Sensact.VoltageX.Resolve(1), //SubGroup
            SomeEnum.Unit.Voltage,        //Unit
            BattVb1, BattVb1_Obj, //GET
            RecordMode.EnabledByDefault,
            "The voltage measured at battery string 1") { DataType = CStr.DataTypes.Voltage60 };
        // String 2 voltage, stored in _edSense2 as in the first branch.
        _edSense2 = new ElementData(BindedEqu, //Category
            162,                      //ElementId
            CStr.Sensact.BatteryStringXVoltage.Resolve(2),  //Name
            CStr.Sensact.Sensors,           //Group
            CStr.Sensact.VoltageX.Resolve(2), //SubGroup
            SomeEnum.Unit.Voltage,        //Unit
            BattVb2, BattVb2_Obj, //GET
            RecordMode.EnabledByDefault,
            "The voltage measured at battery string 2") { DataType = CStr.DataTypes.Voltage60 };
        // The third sense keeps the generic label and reads BattVb3 rather than BattV3.
        _edSense3 = new ElementData(BindedEqu, //Category
            163,                      //ElementId
            CStr.Sensact.VoltageX.Resolve(3),  //Name
            CStr.Sensact.Sensors,           //Group
            CStr.Sensact.VoltageX.Resolve(3), //SubGroup
            SomeEnum.Unit.Voltage,        //Unit
            BattVb3, BattVb3_Obj, //GET
            RecordMode.EnabledByDefault,
            "The voltage measured by the sense 3. Can be used freely") { DataType = CStr.DataTypes.Voltage60 };
      }
      if (ProxyOptions.ModeWithMcu)
      {
        // MyNodeMcuMaster is dereferenced here, so in MCU mode it must be set before this method
        // runs. These three elements exist only when CalnoraOd is present.
        if (MyNodeMcuMaster.CalnoraOd != null)
        {
          // These three labels come from StrPtr.New with literal text instead of CStr entries, so
          // they are not looked up alongside the other labels. Subgroups 4 to 6 continue the
          // VoltageX numbering after 161 to 163.
          _edOut0GroundIso = new ElementData(BindedEqu, //Category
            164,                      //ElementId
            StrPtr.New("Insulation Volage"),  //Name
            CStr.Sensact.Sensors,           //Group
            CStr.Sensact.VoltageX.Resolve(4), //SubGroup
            SomeEnum.Unit.Voltage,        //Unit
            BattVb4, BattVb4_Obj, //GET
            RecordMode.EnabledByDefault,
            "The diffenrential voltage measured bewteen the earth and the middle of the battery string") { DataType = CStr.DataTypes.Voltage60 };
          // The second CalnoraOd element, stored in _edOut1_VOLT_SENSOR.
          _edOut1_VOLT_SENSOR = new ElementData(BindedEqu, //Category
            165,                      //ElementId
            StrPtr.New("Voltage Sensor 24V 1"),  //Name
            CStr.Sensact.Sensors,           //Group
            CStr.Sensact.VoltageX.Resolve(5), //SubGroup
            SomeEnum.Unit.Voltage,        //Unit
            BattVb5, BattVb5_Obj, //GET
            RecordMode.EnabledByDefault,
            "The first 24V voltage measurement") { DataType = CStr.DataTypes.Voltage60 };
          // The description's formula combines id 163 with the bus voltage id 11. For example,
          // with 30 on 163 and 54 on 11 it gives 30 − (54 − 1.2) × 0.98 = 30 − 51.744 = −21.744.
          // The description states that the MCU computes this value itself.
          _edOut2_DISCHRES_FAIL = new ElementData(BindedEqu, //Category
            166,                      //ElementId
            StrPtr.New("Discharge Resistor Failure Computation"),  //Name
            CStr.Sensact.Sensors,           //Group
            CStr.Sensact.VoltageX.Resolve(6), //SubGroup
            SomeEnum.Unit.Voltage,        //Unit
            BattVb6, BattVb6_Obj, //GET
            RecordMode.EnabledByDefault,
            "This value is the result of @(data163)-(@(data11)-1.2)*0.98 which is directly computed inside the MCU since the values need to be actual when computed together. The result has to be evaluated inside a PLC.") { DataType = CStr.DataTypes.Voltage60 };
        }
      }

      // The pulse counter of digital input 4 reads the ds_AcFailCounter getters and uses
      // CastAsShort for Modbus.
      if (ProxyOptions.McuHasCounter4)
      {
        _edCounterDigin4 = new ElementData(BindedEqu,       //Category
          204,                  //ElementId
          CStr.Sensact.PulseCounterX.Resolve(4), //Label
          CStr.Sensact.Sensors,                  //Group
          CStr.Sensact.PulseCounterX.Resolve(4), //SubGroup
          SomeEnum.Unit.NoneNumber,   // U
          ds_AcFailCounter, ds_AcFailCounter_Obj, //GET
          RecordMode.DisabledByDefault,
          "The counter value of the digital input 4.") { TheModbusConversion = ModbusConversion.CastAsShort };
      }
      
      // For Adio12Mcu, each pass creates three elements for one battery, so four passes give ids
      // 211–214, 221–224 and 231–234. For example, ii = 2 gives 213, 223 and 233, labelled with
      // index 3.
      if (McuModel == PellaNors.Adio12Mcu)
      {
        for (int ii = 0; ii < 4; ii++)
        {
          // The copy is needed because the anonymous delegate captures a variable, and a for loop
          // shares one ii across all passes. Without it, every delegate would read ii after the
          // loop ends, which is 4.
          int batteryIndex = ii;
          IStrPtr battStrCurrDexcripion = CStr.DcSyst.BatteryX.Resolve(ii + 1);
          // The LVD state element passes null as its second getter, so only the first delegate
          // supplies its value.
          new ElementData(BindedEqu, 211 + (uint)ii, CStr.Sensact.BatteryLvdxState.Resolve(1 + ii), CStr.DcSyst.Battery, battStrCurrDexcripion.Str, SomeEnum.Unit.OpenedOrClosed, delegate { return GetDataRelayOutput(batteryIndex); }, null, RecordMode.DisabledByDefault, "");
          // Indexing CoOpNetBattCurr and CoOpNetBattCap with ii requires MyNodeMcuMaster to be set
          // and both arrays to hold at least four items; each item is cast to IEntry for the
          // content overload.
          new ElementData(BindedEqu, 221 + (uint)ii, CStr.Sensact.BatteryXCurrent.Resolve(1 + ii), CStr.DcSyst.Battery, battStrCurrDexcripion.Str, SomeEnum.Unit.Ampere , (IEntry)MyNodeMcuMaster.CoOpNetBattCurr[ii], RecordMode.EnabledByDefault, "");
          new ElementData(BindedEqu, 231 + (uint)ii, CStr.Sensact.BatteryXCapacity.Resolve(1 + ii), CStr.DcSyst.Battery, battStrCurrDexcripion.Str, SomeEnum.Unit.AmpereHour, (IEntry)MyNodeMcuMaster.CoOpNetBattCap [ii], RecordMode.EnabledByDefault, "");
        }
      }

      // This must stay after every block that creates these elements. Each field is assigned only
      // when its option block ran, for example McuManageBattery or ModeWithMcu with
      // AllowSmartEnergy, so it can still be null here. That is why each one is tested for null
      // before it is disabled.
      if (this.McuModel == PellaNors.MCU3048M6)
      {
        // Setting Disabled after construction leaves these elements in the table under their ids
        // and only flags them, the same way id 4 is flagged in its initializer.
        if (_edBatteryChargeCapacity != null) _edBatteryChargeCapacity.Disabled = true;
        if (_edCalculatedAutonomy != null) _edCalculatedAutonomy.Disabled = true;
        if (_edBatteryCurrentIntegrationAh != null) _edBatteryCurrentIntegrationAh.Disabled = true;
        if (_edEfficiencyOptimizedNumberOfRectifier != null) _edEfficiencyOptimizedNumberOfRectifier.Disabled = true;
      }

      // Both lists are replaced on every call rather than appended to. The ids refer to elements
      // created above, and some of them, 51 to 72, exist only under McuManageBattery.
      BindedEqu.DataIdsToDisplayInSummary = new ListOfIds { 1, 11, 12, 21, 22, 32, 51, 52, 61, 62, 71, 72 };
      // Only the bus voltage 11 and the rectifier output power 21 go on the dashboard. Both are
      // created in every configuration.
      BindedEqu.DataRecordIdsToDisplayInDashboard = new ListOfIds { 11, 21 };
      #endregion
    }
  }
}
