/*
 * Adapts a DC power system to a DPC controller and, when present, to CAN microcontroller nodes,
 * and publishes the system's controls, data, alarms and configuration as elements. A private
 * constructor, reached only through BindWithDcSystem, links the DcSystem and the DpcSystem both
 * ways. It then builds the element tables through the InitTable overrides. RefreshSlow is the
 * periodic entry point. It refreshes the DPC and pushes the float voltage setpoint, either
 * straight to the DPC or, when MCU nodes exist, through node 0's configuration objects. It then
 * recomputes rectifier counts, current and power totals, bus voltage, battery current and
 * temperature. The save-configuration command only raises _needSaveConfigInUccAdio, and the next
 * synchronization with MCU node 0 performs the write and clears the flag.
 */
using System;
using System.Runtime.CompilerServices;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.License;

using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Entry;
using ZalmeMex.Models;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;

namespace ZalmeMex.Devices.Can.Dpc
{
  /// <summary>
  /// Proxy whose element callbacks read the totals and flags that
  /// UpdateAndCalculateDcSystemVariables stores on each slow refresh.
  /// </summary>
  public class ProxyDcSystemDpc : ProxyDcSystemWithAdio
  {
    /// <summary>
    /// Set once by the constructor; RefreshSlow treats a null value as an absent system and skips
    /// all other work.
    /// </summary>
    DpcSystem _dpcForDcSystem;
    /// <summary>
    /// Handle on control element 51, assigned in InitTableControl.
    /// </summary>
    ElementControl _ecoSaveConfigurationInMcu;
    /// <summary>
    /// Raised by SaveConfigurationInMcuCommand and cleared only after
    /// SynchronizeConfigWithMcuMaster writes 1 to CoSaveConfig. While node 0 or its DpcFeatures is
    /// missing, the request stays pending.
    /// </summary>
    bool _needSaveConfigInUccAdio;
    /// <summary>
    /// True when every CheckAndUpdateIfNecessary call in the last synchronization returned true; it
    /// is overwritten on each synchronization that reaches node 0's features.
    /// </summary>
    bool _allConfigIsSavedInMcu;

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    private ProxyDcSystemDpc(DcSystem dcsystem, DpcSystem dpcForDcSystem) : base(dcsystem)
    {
      // The model and the starting mode are fixed here, before any table is built.
      DcSysModel = DcSystemModel.DcSystem6X2600W;
      MyDcMode = SomeEnum.DCMode.Safe;

      // Three evaluators bound to the same equipment. For bus voltage and battery temperature, an
      // empty expression with MCU nodes present means the value is read from MCU node 0 instead.
      EvalBusVoltage = new ExpressionEvalEqu(BindedEqu);
      EvalBatCurrent = new ExpressionEvalEqu(BindedEqu);
      EvalBatTemperature = new ExpressionEvalEqu(BindedEqu);

      _dpcForDcSystem = dpcForDcSystem;

      // Links both ways: the DPC gets the equipment and a back-reference to this proxy, so calls
      // in either direction work from here on.
      _dpcForDcSystem.EquipmentSimpleLink = MyDcSystem;
      _dpcForDcSystem.ProxyDcSystemDpc = this;

      // Starts with no rectifier in locate state.
      _dpcForDcSystem.ClearLocate();

      // Runs last, after the model, the evaluators and the DPC link are set, so anything it builds
      // can already use them.
      MyDcSystem.InitTableAll();
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ProxyDcSystemDpc BindWithDcSystem(DcSystem dcsystem, DpcSystem dpcForDcSystem)
    {
      // The only way to create an instance, since the constructor is private.
      return new ProxyDcSystemDpc(dcsystem, dpcForDcSystem);
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitTableDescription()
    {
      MyDcSystem.AddStandardEquipmentDescriptionReference(1u, 2u, "ECOR3048");
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ClearLocateRectifiers()
    {
      // Reached through the control element with id 21, via ClearLocateCommand.
      _dpcForDcSystem.ClearLocate();
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Locate(uint rectifierId)
    {
      // An id not in DicoOfRectifiers is dropped silently; no request reaches the DPC and the
      // caller gets no error.
      if (!DicoOfRectifiers.ContainsKey(rectifierId))
      {
        return;
      }
      _dpcForDcSystem.Locate(rectifierId);
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetOnOff(uint rectifierId, bool setOff)
    {
      // Same guard as Locate; setOff is passed to the DPC unchanged.
      if (!DicoOfRectifiers.ContainsKey(rectifierId))
      {
        return;
      }
      _dpcForDcSystem.SetOnOff(rectifierId, setOff);
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitTableControl()
    {
      // Element 51 is exposed to Modbus. Its handler only queues the save, and the write to the
      // microcontroller happens during a later RefreshSlow.
      _ecoSaveConfigurationInMcu = new ElementControl(BindedEqu, 51, CStrDcSys.SaveConfigurationInMCU, CStrSite.Save, null,
        SaveConfigurationInMcuCommand, "Save configuration parameters in the ADIO microcontroller. If compas is not present, the system will be correctly managed.", false, null)
      {
        AccessibleFromModbus = true
      };

      // Element 21 is not kept in a field. Its handler clears locate at once and reports
      // CommandExecuted.
      new ElementControl(BindedEqu, 21, CStrRectifier.LocateRectifierClear, CStrGeneral.Locate, null,
        ClearLocateCommand, "", false, null)
      {
        AccessibleFromModbus = true
      };

      // Standard controls are added after the two specific ones.
      MyDcSystem.AddStandardEquipmentControl();
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitTableData()
    {
      // Data elements are created in id order. Inline elements 23 to 27 each pair a string getter
      // formatted with one decimal with an object getter that returns the raw float.
      BindDa01DcMode();
      BindDa02PreviousDcMode();
      BindDa03SecondsSinceLastModeChange();

      BindDa11BusVoltage();
      BindaDa12RatioDeliveredOnAvailablePower();

      BindDa13MinutesSinceLastAcFailureBegin();
      BindaDa14MinutesSinceLastAcFailureEnd();

      BindDa21RectifiersOutputPower();
      BindaDa22RectifiersOutputCurrent();

      // Elements 23 and 24 are nominal sums over active rectifiers, and 25 and 26 are live sums.
      // All four are recorded only when enabled, since their record mode is DisabledByDefault.
      new ElementData(BindedEqu, 23, CStrDcSys.RectifiersOutputPowerMaxNominal, CStrEquipments.Rectifiers, null,
                    SomeEnum.Unit.Watt, // unit
                    GetRectifiersOutputPowerMaxNominal, // get 
                    GetRectifiersOutputPowerMaxNominalObject, // virtual data
                    RecordMode.DisabledByDefault, // record mode
                    "The sum of the deliverable rectifier nominal power."
                    );

      new ElementData(BindedEqu, 24, CStrDcSys.RectifiersOutputCurrentMaxNominal, CStrEquipments.Rectifiers, null,
                    SomeEnum.Unit.Ampere, // unit
                    GetRectifiersOutputCurrentMaxNominal, // get 
                    GetRectifiersOutputCurrentMaxNominalObject, // virtual data
                    RecordMode.DisabledByDefault, // record mode
                    "The sum of the deliverable nominal rectifier current."
                    );

      new ElementData(BindedEqu, 25, CStrDcSys.RectifiersOutputPowerMaxLive, CStrEquipments.Rectifiers, null,
                    SomeEnum.Unit.Watt, // unit
                    GetRectifiersOutputPowerMaxLive, // get 
                    GetRectifiersOutputPowerMaxLiveObject, // virtual data
                    RecordMode.DisabledByDefault, // record mode
                    "The sum of the deliverable rectifier power, taking into account any rectifier power limitation due to temperature, manual defined limitation, etc."
                    );

      new ElementData(BindedEqu, 26, CStrDcSys.RectifiersOutputCurrentMaxLive, CStrEquipments.Rectifiers, null,
                    SomeEnum.Unit.Ampere, // unit
                    GetRectifiersOutputCurrentMaxLive, // get 
                    GetRectifiersOutputCurrentMaxLiveObject, // virtual data
                    RecordMode.DisabledByDefault, // record mode
                    "The sum of the deliverable rectifier current. If the system is in battery test, in battery current limitation or in temeperature derating, that value will be lower that the nominal."
                    );

      // Element 27 shows the mean output voltage of active rectifiers and is typed Voltage60.
      new ElementData(BindedEqu, 27, CStrDcSys.AverageOutputVoltage, CStrEquipments.Rectifiers, null,
                    SomeEnum.Unit.Volt, // unit
                    GetAverageOutputVoltage, // get 
                    GetAverageOutputVoltageObject, // virtual data
                    RecordMode.DisabledByDefault, // record mode
                    CStrDcSys.AverageOutputVoltageHelp.Str)
      { DataType = InternalDataTypes.Voltage60 };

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

      BindDa91BatteryChargeCapacity();
      BindaDa92CalculatedAutonomy();
      BindDa94BatteryCurrentIntegration();
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitTableAlarm()
    {
      // Each alarm binding gets the predicate that decides whether the alarm is on; the four
      // bus-level predicates come from the standard set.
      BindEa01DcBusExtraLow(StdAlarmDcBusExtraLow);
      BindEa02DcBusLow(StdAlarmDcBusLow);
      BindEa03DcBusHigh(StdAlarmDcBusHigh);
      BindEa04DcBusExtraHigh(StdAlarmDcBusExtraHigh);

      // Sense failure and mains failure use the local predicates defined below.
      BindEa05DcBusVoltageSenseFailure(IsDcBusVoltageSenseFailure);
      BindEa06MainsFailure(IsMainsFailure);

      Bind10OneRectifierFailure();
      BindEa11MoreThanOneRectifierFailure();

      // Ea12 is the only Major alarm here; its predicate compares present rectifiers with the
      // configured minimum and with the comm-fail count.
      Ea12MissingRectifiers = new ElementAlarm(BindedEqu, 12, CStrDcSys.MissingRectifiersCommLost,
        CStrEquipments.Rectifiers, SomeEnum.SeverityType.Major, 1,
        IsMissingRectifiers, "There is not enough rectifier according to the minimal number of rectifier configuration element. It can also a problem of communication with some rectifiers");

      Ea13BatteryLastTestFailed = new ElementAlarm(BindedEqu, 13, CStrDcSys.BatteryLastTestFailed,
        CStrEquipments.Battery, SomeEnum.SeverityType.Minor, 3,
        IsBatteryLastTestFailed, "The last battery test did not succeed. Maybe the battery should be replaced.");

      // Ea14 must be assigned before IsBatteryOnDischarge is evaluated, because that predicate
      // reads Ea14BatteryOnDischarge.IsOn for its hysteresis.
      Ea14BatteryOnDischarge = new ElementAlarm(BindedEqu, 14, CStrDcSys.BatteryOnDischarge,
        CStrEquipments.Battery, SomeEnum.SeverityType.Minor, 3,
        IsBatteryOnDischarge, "The battery is discharging. This means that the load is too high for the installed rectifiers. This alarm is inactive when the system in AC Failure or during a battery test.");

      // Alarms 18 to 20 add a Fixing hint to their description.
      Ea18BatteryTemperatureHigh = new ElementAlarm(BindedEqu, 18, CStrDcSys.BatteryTemperatureTooHigh,
        CStrEquipments.Battery, SomeEnum.SeverityType.Minor, 3,
        StdAlarmBatteryTemperatureHighAlarm, "The temperature of the battery is too high.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.")
      {
        Fixing = "Check battery temperature"
      };

      Ea19BatteryTemperatureLow = new ElementAlarm(BindedEqu, 19, CStrDcSys.BatteryTemperatureTooLow,
        CStrEquipments.Battery, SomeEnum.SeverityType.Minor, 3,
        StdAlarmBatteryTemperatureLowAlarm, "The temperature of the battery is too low.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.")
      {
        Fixing = "Check battery temperature"
      };

      Ea20BatteryTemperatureSensorFailure = new ElementAlarm(BindedEqu, 20, CStrDcSys.BatteryTemperatureSensorFail,
        CStrEquipments.Battery, SomeEnum.SeverityType.Minor, 3,
        StdAlarmBatteryTemperatureSenseError, "The battery temperature sensor (NTC) is not working properly.")
      {
        Fixing = "Check battery sensor"
      };
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitTableConfig()
    {
      // Configuration elements are created in id order. Bus voltage thresholds and their
      // hystereses come first, then temperature compensation, battery, rectifier count, AC limits
      // and variable pointers.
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

      // Element 24 is a boolean choice under the Battery license. Its getter and setter read and
      // write DcSysModel.MyConfigTempCompensation.EnableInFloatMode directly.
      new ElementConfig(BindedEqu, 24, CStrDcSys.EnableTemperatureCompensationInFloatMode, CStrDcSys.TemperatureCompensation, null, SomeEnum.Unit.NoneBool, GetEnableTemperatureCompensationInFloatMode, SetEnableTemperatureCompensationInFloatMode, "",
        SomeFunctions.Range(true, false, true),
        LicInfo.Battery)
      { GetArrayOfChoices = ArraysOfChoices.Boolean };

      Ec30NumberOfBatteryString();
      Ec31BatteryChargeCurrentLimit();
      Ec32BatteryStringCapacity();
      Ec33BatteryTemperatureLow();
      Ec34BatteryTemperatureHigh();
      Ec35BatteryTemperatureHysteresis();
      Ec36MinimalCurrentForDischargingAlarm();
      Ec37CurrentHysteresisForDischargingAlarm();
      Ec38PeukertNumber();

      Ec91MinimalNumberOfPresentRectifiers();

      BindCf141AcVoltageLow();
      BindCf142AcVoltageHigh();
      BindCf143AcVoltageHysteris();

      BindCf151BusVoltageVariablePointer();
      BindCf152BatteryTemperatureVariablePointer();

      // Standard configuration elements come last.
      MyDcSystem.AddStandardEquipmentConfig();
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void RefreshSlow()
    {
      // Without a DPC, the system is flagged absent and nothing else runs, not even
      // RefreshSlowStandard.
      if (_dpcForDcSystem == null)
      {
        MyDcSystem.Present = false;
        return;
      }

      // The DPC is refreshed first, so the setpoints and rectifier states used below are current.
      _dpcForDcSystem.RefreshSlow();
      MyDcSystem.Present = true;

      // The MPPT voltage setpoint follows Float25 on every cycle, whether or not MCU nodes exist.
      _dpcForDcSystem.SetVoltageMppt(DcSysModel.MyConfigVbus.Float25);

      // With no MCU node, the DPC bus voltage setpoint is written directly. Otherwise each node is
      // refreshed, and Float25 reaches node 0 through SynchronizeConfigWithMcuMaster instead.
      if (MyUccNodesMcus.Values.Count == 0)
      {
        _dpcForDcSystem.SetVoltage(DcSysModel.MyConfigVbus.Float25);
      }
      else
      {
        foreach (NodeExtensionAdio10Mcu node in MyUccNodesMcus.Values)
        {
          node.RefreshSlow();
        }
        SynchronizeConfigWithMcuMaster();
      }

      // Aggregation runs after the node refresh so it reads fresh object values; the standard
      // refresh comes last and sees the new totals.
      UpdateAndCalculateDcSystemVariables();
      RefreshSlowStandard();
    }

    //-------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    void SynchronizeConfigWithMcuMaster()
    {
      // Only the node stored under key 0 is synchronized; the other nodes are only refreshed.
      if (MyUccNodesMcus.Count == 0)
      {
        return;
      }

      NodeExtensionAdio10Mcu node = MyUccNodesMcus[0];
      // Without DpcFeatures, nothing is compared or saved, and a pending save request stays set.
      if (node.DpcFeatures == null)
      {
        return;
      }

      // Each of the five checks is a separate if, so every parameter is checked and updated on
      // every cycle even after one has failed. A single false result clears allConfigIsSaved.
      bool allConfigIsSaved = true;

      if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.Float25, node.DpcFeatures.CoConfVbusFloat25))
      {
        allConfigIsSaved = false;
      }
      if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTempCompensation.Slope, node.DpcFeatures.CoConfTempCompensationSlope))
      {
        allConfigIsSaved = false;
      }
      if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTempCompensation.MaxPositiveTempCompensation, node.DpcFeatures.CoConfTempCompensationMaxPositiveTempCompensation))
      {
        allConfigIsSaved = false;
      }
      if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTempCompensation.MaxNegativeTempCompensation, node.DpcFeatures.CoConfTempCompensationMaxNegativeTempCompensation))
      {
        allConfigIsSaved = false;
      }
      if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.ChLim1, node.DpcFeatures.CoConfBatIChargeLim))
      {
        allConfigIsSaved = false;
      }

      _allConfigIsSavedInMcu = allConfigIsSaved;

      // The save command is written after the five parameter updates of the same cycle, and the
      // flag is cleared so the write is sent once per request.
      if (_needSaveConfigInUccAdio)
      {
        node.DpcFeatures.CoSaveConfig.Write(1u);
        _needSaveConfigInUccAdio = false;
      }
    }

    //---------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateAndCalculateDcSystemVariables()
    {
      // All counters and sums start from zero, so each call rebuilds the totals from the current
      // rectifier states.
      uint numberRectPresent = 0;
      uint numberRectActive = 0;
      uint numberRectAcFail = 0;
      uint numberRectDcFail = 0;
      uint numberRectRemoteOff = 0;
      uint numberRectOvt = 0;
      uint numberRectComFail = 0;
      uint numberRectMinorAlarm = 0;
      uint numberRectFanFail = 0;
      uint numberRectInCurrentLimitation = 0;
      uint numberRectInPowerLimitation = 0;

      float loadCurrent = 0;
      float rectCurrent0 = 0;
      float rectCurrent1 = 0;
      float rectCurrent2 = 0;
      float rectCurrent3 = 0;
      float rectCurrentMax = 0;
      float rectCurrentMaxNominal = 0;
      float rectPowerMax = 0;
      float rectPowerMaxNominal = 0;
      float rectOutputVoltageSum = 0;
      float rectCurrentMaxNominalOnlyActive = 0;

      float rectInputVoltageSum = 0;
      uint rectInputVoltageDenominator = 0;

      uint rectOutputVoltageDenominator = 0;

      float rectNominalMin = 0;
      float rectNominalMax = float.MaxValue;

      ProxyRectifierDpc dpcsystemRectifierState;

      // A rectifier that is not present is skipped entirely. A present one without a
      // ProxyRectifierDpc counts as present but not active and adds to no sum. For example, 3
      // present with one such proxy gives NumberRectPresent 3 and NumberRectActive 2.
      foreach (Rectifier rect in DicoOfRectifiers.Values)
      {
        if (!rect.Present)
        {
          continue;
        }
        numberRectPresent++;
        dpcsystemRectifierState = rect.Proxy as ProxyRectifierDpc;
        if (dpcsystemRectifierState == null)
        {
          continue;
        }
        numberRectActive++;

        rectCurrentMax += dpcsystemRectifierState.OutputCurrentMax;
        rectPowerMax += dpcsystemRectifierState.OutputPowerMax;

        loadCurrent += dpcsystemRectifierState.OutputCurrent;
        rectCurrentMaxNominal += dpcsystemRectifierState.OutputCurrentMaxNominal;
        rectPowerMaxNominal += dpcsystemRectifierState.OutputPowerMaxNominal;

        // Alarm flags are counted independently, so one rectifier can add to several counters at
        // once.
        if (dpcsystemRectifierState.InAlarm)
        {
          numberRectDcFail++;
        }
        if (dpcsystemRectifierState.MyDpcRectifier.StatusOnOff)
        {
          numberRectRemoteOff++;
        }
        if (dpcsystemRectifierState.MyDpcRectifier.StatusTempLimitPower)
        {
          numberRectOvt++;
        }
        if (dpcsystemRectifierState.MyDpcRectifier.StatusModulePowerLimit)
        {
          numberRectInPowerLimitation++;
        }
        if (dpcsystemRectifierState.MyDpcRectifier.AlarmFanFailure)
        {
          numberRectFanFail++;
        }

        // Averages use active rectifiers only; the two denominators always equal numberRectActive.
        rectOutputVoltageSum += dpcsystemRectifierState.OutputVoltage;
        rectOutputVoltageDenominator++;

        rectInputVoltageSum += dpcsystemRectifierState.ACInputVoltage;
        rectInputVoltageDenominator++;
      }

      // Max values are live limits and MaxNominal values are rated sums; both are summed over
      // active rectifiers only.
      MyDcOutput.PowerMax = rectPowerMax;
      MyDcOutput.PowerMaxNominal = rectPowerMaxNominal;
      MyDcOutput.CurrentMax = rectCurrentMax;
      MyDcOutput.CurrentMaxNominal = rectCurrentMaxNominal;
      MyDcOutput.CurrentMaxNominalOnlyActive = rectCurrentMaxNominalOnlyActive;

      // A negative sum of rectifier currents is published as 0 A.
      if (loadCurrent < 0)
      {
        MyDcOutput.Current = 0;
      }
      else
      {
        MyDcOutput.Current = loadCurrent;
      }
      MyDcOutput.CurrentPhase0 = rectCurrent0;
      MyDcOutput.CurrentPhase1 = rectCurrent1;
      MyDcOutput.CurrentPhase2 = rectCurrent2;
      MyDcOutput.CurrentPhase3 = rectCurrent3;

      // MyDcOutput.Voltage is updated further down in this method, so these products use the
      // voltage of the previous call. The same holds for MyBattery.Current, which is set after the
      // battery power is computed.
      MyDcOutput.Power = MyDcOutput.Voltage * MyDcOutput.Current;
      MyDcOutput.PowerPhase0 = MyDcOutput.Voltage * MyDcOutput.CurrentPhase0;
      MyDcOutput.PowerPhase1 = MyDcOutput.Voltage * MyDcOutput.CurrentPhase1;
      MyDcOutput.PowerPhase2 = MyDcOutput.Voltage * MyDcOutput.CurrentPhase2;
      MyDcOutput.PowerPhase3 = MyDcOutput.Voltage * MyDcOutput.CurrentPhase3;

      MyBattery.Power = MyDcOutput.Voltage * MyBattery.Current;

      // Load current is rectifier current minus battery current, with charging taken as positive.
      // For example, 50 A out with 8 A charging gives 42 A, and 50 A with -5 A discharging gives
      // 55 A. A negative result is clamped to 0.
      float load = MyDcOutput.Current - MyBattery.Current;
      if (load < 0)
      {
        load = 0;
      }

      MyDcOutput.CurrentLoad = load;
      MyDcOutput.PowerLoad = MyDcOutput.Voltage * MyDcOutput.CurrentLoad;

      // prevent division by zero
      if (Math.Abs(MyDcOutput.PowerMax) > 0.1f)
      {
        // The load percentage is power over live maximum power; 2400 W over 12000 W gives 20. When
        // the live maximum is at or below 0.1 W, both values are set to 100 instead.
        DcSystemLoad = 100 * MyDcOutput.Power / MyDcOutput.PowerMax;
        DcSystemLoadNominal = 100 * MyDcOutput.Power / MyDcOutput.PowerMaxNominal;

      }
      else
      {
        // System is off
        DcSystemLoad = 100;
        DcSystemLoadNominal = 100;
      }

      // The previous counts are saved before they are overwritten, so a change between two
      // refreshes can be detected by comparing the pairs.
      NumberRectPresentPrevious = NumberRectPresent;
      NumberRectActivePrevious = NumberRectActive;

      NumberRectPresent = numberRectPresent;
      NumberRectActive = numberRectActive;
      NumberRectAcFail = numberRectAcFail;
      NumberRectDcFail = numberRectDcFail;
      NumberRectRemoteOff = numberRectRemoteOff;
      NumberRectOvt = numberRectOvt;
      NumberRectComFail = numberRectComFail;
      NumberRectMinorAlarm = numberRectMinorAlarm;
      NumberRectFanFail = numberRectFanFail;
      NumberRectInCurrentLimitation = numberRectInCurrentLimitation;
      NumberRectInPowerLimitation = numberRectInPowerLimitation;

      RectNominalCurrentMin = rectNominalMax;
      RectNominalCurrentMax = rectNominalMin;
      // With no active rectifier, both averages keep their previous values instead of dropping to
      // zero.
      if (rectOutputVoltageDenominator > 0)
      {
        AverageOutputVoltage = rectOutputVoltageSum / rectOutputVoltageDenominator;
      }

      if (rectInputVoltageDenominator > 0)
      {
        AverageAcMainsVoltage = rectInputVoltageSum / rectInputVoltageDenominator;
      }

      // The nodeId corresponding to the battery shunt depends on the nodeid of the MCU
      uint nodeIdMcu;
      foreach (uint batteryNodeId in MyDcSystem.DicoOfBattery.Keys)
      {
        // Maps a battery node id to the MCU node id: (id - 1) / 2 gives 1->0, 2->0, 3->1,
        // 4->1, 5->2. Odd ids read OdShunt1 and even ids read OdShunt2 of that MCU; ids with no
        // matching MCU keep their previous current.
        nodeIdMcu = (batteryNodeId - 1) / 2;
        if (MyUccNodesMcus.ContainsKey(nodeIdMcu))
        {
          MyDcSystem.DicoOfBattery[batteryNodeId].ProxyBs.Current = batteryNodeId % 2 == 0 ? MyUccNodesMcus[nodeIdMcu].OdShunt2.Value : MyUccNodesMcus[nodeIdMcu].OdShunt1.Value;
        }
      }

      // Bus voltage
      if (String.IsNullOrEmpty(EvalBusVoltage.Expression) && MyUccNodesMcus.Count > 0)
      {
        // Only channel 0 of node 0 is used. The value is always copied but is valid only if it was
        // updated less than 2000 ms ago; at 2500 ms it is kept but flagged invalid.
        MyDcOutput.Voltage = MyUccNodesMcus[0].OdVoltageX[0].Value;
        // We consider only the first voltage
        if (MyUccNodesMcus[0].OdVoltageX[0].TimeSinceLastUpdateMs < 2000u)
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
        // This path is also taken when the expression is empty and there is no MCU node. A NaN
        // result or an exception gives 0 V and invalid, which IsDcBusVoltageSenseFailure then
        // reports.
        try
        {
          float value = EvalBusVoltage.GetFloatFromEval();
          if (!float.IsNaN(value))
          {
            MyDcOutput.Voltage = value;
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

      // Battery 1 data
      float value2 = 0;
      // Battery current comes from shunt 1 of node key 0. With no such node the current is 0 and
      // flagged invalid, which makes MyBattery.Current 0 for the discharge alarm.
      if (MyUccNodesMcus.ContainsKey(0))
      {
        value2 = MyUccNodesMcus[0].OdShunt1.Value;
        BatteryCurrentIsValid = true;
      }
      else
      {
        BatteryCurrentIsValid = false;
      }
      MyBattery.Current = value2;

      // Same choice as for bus voltage, but the node value is taken as valid with no freshness
      // check.
      if (String.IsNullOrEmpty(EvalBatTemperature.Expression) && MyUccNodesMcus.Count > 0)
      {
        MyBattery.Temperature = MyUccNodesMcus[0].OdTemp1.Value;
        BatteryTemperatureIsValid = true;
      }
      else
      {
        try
        {
          float value3 = EvalBatTemperature.GetFloatFromEval();
          if (!float.IsNaN(value3))
          {
            MyBattery.Temperature = value3;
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

      // Tick differences in milliseconds are divided by 60000 to give minutes; 90000 ms gives 1.5
      // minutes.
      MinutesSinceLastAcFailBegin = (TimeMgr.CachedTickCount - TickstampLastMainsFailStart) / 60000f;
      MinutesSinceLastAcFailEnd = (TimeMgr.CachedTickCount - TickstampLastMainsFailEnd) / 60000f;
    }

    //---------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    SomeEnum.SetValueCode SaveConfigurationInMcuCommand(String value)
    {
      // Returns CommandExecuting because the write happens in a later RefreshSlow, and only once
      // node 0 has DpcFeatures.
      _needSaveConfigInUccAdio = true;
      return SomeEnum.SetValueCode.CommandExecuting;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    SomeEnum.SetValueCode ClearLocateCommand(String str)
    {
      // Clearing is immediate, so the command reports CommandExecuted.
      ClearLocateRectifiers();
      return SomeEnum.SetValueCode.CommandExecuted;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    string GetRectifiersOutputPowerMaxNominal()
    {
      // Formatting uses the shared number format with one decimal; 5200.04 W gives "5200.0". The
      // object getters below return the same fields unformatted.
      return (MyDcOutput.PowerMaxNominal).ToString("F1", StringMgr.TheNumberFormat);
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    object GetRectifiersOutputPowerMaxNominalObject()
    {
      return MyDcOutput.PowerMaxNominal;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    string GetRectifiersOutputCurrentMaxNominal()
    {
      return (MyDcOutput.CurrentMaxNominal).ToString("F1", StringMgr.TheNumberFormat);
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    object GetRectifiersOutputCurrentMaxNominalObject()
    {
      return MyDcOutput.CurrentMaxNominal;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    string GetRectifiersOutputPowerMaxLive()
    {
      return (MyDcOutput.PowerMax).ToString("F1", StringMgr.TheNumberFormat);
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    object GetRectifiersOutputPowerMaxLiveObject()
    {
      return MyDcOutput.PowerMax;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    string GetRectifiersOutputCurrentMaxLive()
    {
      return (MyDcOutput.CurrentMax).ToString("F1", StringMgr.TheNumberFormat);
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    object GetRectifiersOutputCurrentMaxLiveObject()
    {
      return MyDcOutput.CurrentMax;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    string GetAverageOutputVoltage()
    {
      return (AverageOutputVoltage).ToString("F1", StringMgr.TheNumberFormat);
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    object GetAverageOutputVoltageObject()
    {
      return AverageOutputVoltage;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool IsDcBusVoltageSenseFailure()
    {
      // Reports failure when the reading is invalid or lies outside 10 to 59.5 V; 9.5 V fails
      // while 54 V passes.
      return !BusVoltageIsValid || MyDcOutput.Voltage < 10 || MyDcOutput.Voltage > 59.5;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool IsMainsFailure()
    {
      // Mains failure is inferred only from having no active rectifier, meaning none present with
      // a DPC proxy.
      return (NumberRectActive == 0);
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool IsMissingRectifiers()
    {
      // The alarm is on when fewer rectifiers are present than configured or when any rectifier is
      // counted as comm-failed.
      return NumberRectPresent < ConfMinimalNumberOfRectifiers || NumberRectComFail != 0;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool IsBatteryLastTestFailed()
    {
      // Treats as failed any state other than Success, None, OnGoing or FailedCanceled.
      return (MyBatteryTestState != SomeEnum.BatteryTestState.Success
        && MyBatteryTestState != SomeEnum.BatteryTestState.None
        && MyBatteryTestState != SomeEnum.BatteryTestState.OnGoing
        && MyBatteryTestState != SomeEnum.BatteryTestState.FailedCanceled);
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    bool IsBatteryOnDischarge()
    {
      // Hysteresis on the alarm's own state: with a threshold of 2 A and a hysteresis of 0.5 A, it
      // turns on below -2 A and stays on until the current reaches -1.5 A.
      float current = -DcSysModel.MyConfigBattery.IsDischargingCurrent;
      if (Ea14BatteryOnDischarge.IsOn)
      {
        current += DcSysModel.MyConfigBattery.IsDischargingCurrentHyst;
      }
      return this.MyBattery.Current < current;
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    string GetEnableTemperatureCompensationInFloatMode()
    {
      // The boolean is formatted with the shared culture so that the displayed text and the parsed
      // text match.
      return DcSysModel.MyConfigTempCompensation.EnableInFloatMode.ToString(StringMgr.TheCultureInfo);
    }

    //--------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    SomeEnum.SetValueCode SetEnableTemperatureCompensationInFloatMode(String value)
    {
      // TryParseAndWriteBoolean writes the parsed value into the configuration field by reference,
      // and TrySet turns its result into the returned code.
      return TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref DcSysModel.MyConfigTempCompensation.EnableInFloatMode));
    }
  }
}
