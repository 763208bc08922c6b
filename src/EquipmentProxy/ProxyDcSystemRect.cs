/*
 * Builds a proxy over a DcSystem equipment for a rectifier-based DC system. It holds the measured
 * and computed entries: rectifier counts, bus and mains voltages, battery current and temperature,
 * test results and event timestamps. Many Bind and Ec methods register these entries as data,
 * alarm and config elements on BindedEqu. The constructor creates the entries and wires them into
 * EntDcOutputGroup and ConverterStates, which the interface properties near the end expose. The
 * threshold helpers compare live values with DcSysConfiguration, using a hysteresis that depends
 * on the alarm's current state, and UpdateGenericStates condenses the alarms into LVD, source,
 * battery and bus states.
 */
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;
using ZalmeMex.TimeLib;
using ZalmeMex.Abstractions;
namespace ZalmeMex.EquipmentProxy {
	using ZalmeMex.CStr;
	using ZalmeMex.EquipmentBase;
	using ZalmeMex.Features.CanOpen;
	using ZalmeMex.Features.CanOpen.OdEntries;
	using ZalmeMex.Features.ModbusAgent;
	using ZalmeMex.Models;
	using ZalmeMex.Registration;

	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	using ZalmeMex.Elements;
	using static ZalmeMex.Elements.SomeEnum;
	using Unit = ZalmeMex.Elements.Unit;
	using ZalmeMex.Entry; 
	using ZalmeMex.Equipments;
	using ZalmeMex.Features.Strings;
	using ZalmeMex.WebSrv.Content.HtmlV2;
	using WizardInfo = ZalmeMex.WebSrv.Content.HtmlV2.HtmlV2Wizards.WizardInfo;

	/// <summary>
	/// The constructor is protected, so this class is only instantiated through a derived class,
	/// which chooses which Bind and Ec methods to call. The class also implements IDcSystem through
	/// the interface properties near the end of the class.
	/// </summary>
	public class ProxyDcSystemRect : ProxyDcSystem, IDcSystem {
    #region DICOS

	  /// <summary>
	  /// Maps each BatteryTestState value to its string pointer. The constructor hands this map to
	  /// all four battery-test state entries (current and previous, for both pairs), so any state
	  /// added to the enum needs an entry here to have text.
	  /// </summary>
	  public static Dictionary<BatteryTestState, IStrPtr> DicoEnumBattTestState = new Dictionary<BatteryTestState, IStrPtr> {
      { BatteryTestState.NeverTested,       CStrDcSys.NeverTested},
      { BatteryTestState.Success,           CStrDcSys.Success},
      { BatteryTestState.OnGoing,           CStrDcSys.OnGoing},
      { BatteryTestState.FailedTimeout,     CStrDcSys.FailedTimeout},
      { BatteryTestState.FailedVbusTooLow,  CStrDcSys.FailedVbusTooLow},
      { BatteryTestState.FailedLoadTooLow,  CStrDcSys.FailedLoadTooLow},
      { BatteryTestState.FailedACFailure,   CStrDcSys.FailedACFailure},
      { BatteryTestState.FailedCanceledUser,      CStrDcSys.FailedCanceledUser},
      { BatteryTestState.FailedLvdOpened,   CStrDcSys.FailedLvdOpened},
      { BatteryTestState.FailedNoBattery,  CStrDcSys.FailedNoBattery},
      { BatteryTestState.FailedAlarm,  CStrDcSys.FailedAlarm},
      { BatteryTestState.FailedCanceled,  CStrDcSys.FailedCanceled}};
    /// <summary>
    /// Plays the same role for BatteryImpedanceTestState and is used by Battery.ImpedanceState.
    /// NotReady and NotReadyTemp exist only in this map, while the failure states are shared with
    /// the test map through the same CStrDcSys pointers.
    /// </summary>
    public static Dictionary<BatteryImpedanceTestState, IStrPtr> DicoEnumBattImpedanceTestState = new Dictionary<BatteryImpedanceTestState, IStrPtr>
    {
      { BatteryImpedanceTestState.NeverTested,          CStrDcSys.NeverTested},
      { BatteryImpedanceTestState.OnGoing,              CStrDcSys.OnGoing},
      { BatteryImpedanceTestState.Success,              CStrDcSys.Success},
      { BatteryImpedanceTestState.NotReady,             CStrDcSys.NotReady},
      { BatteryImpedanceTestState.NotReadyTemp,         CStrDcSys.NotReadyTemp},
      { BatteryImpedanceTestState.FailedVbusTooLow,     CStrDcSys.FailedVbusTooLow},
      { BatteryImpedanceTestState.FailedLoadTooLow,     CStrDcSys.FailedLoadTooLow},
      { BatteryImpedanceTestState.FailedACFailure,      CStrDcSys.FailedACFailure}
    };
    #endregion

    /// <summary>
    /// The constructor does not set this field. Every threshold helper and most config binders
    /// dereference it (Vbus, BatteryCfg, TempCompensation, MyConfigTestBat), so it must be assigned
    /// before any of them runs.
    /// </summary>
    public DcSystemConfiguration DcSysConfiguration;
    /// <summary>
    /// Starts at LoadAndBattery. The same entry is exposed as EntDcOutputGroup.Topology and bound
    /// as config 14, so a change made through the config is seen by the output group.
    /// </summary>
    public EntStringEnumCf<EDcSysTopology> DcSysTopology;
    /// <summary>
    /// The current and previous operating modes both start at Float. Data 1 and 2 expose them, and
    /// UpdateGenericStates reads MyDcMode to derive BatteryState.
    /// </summary>
    public readonly EntStringEnum<EDcOperatingMode> MyDcMode;
    protected readonly EntStringEnum<EDcOperatingMode> MyPreviousDcMode;
    /// <summary>
    /// There are two current/previous pairs of battery-test state, all starting at NeverTested. Of
    /// the four, only MyBatteryTestState is bound here, as data 72.
    /// </summary>
    protected readonly EntStringEnum<BatteryTestState> MyBatteryTestState;
    protected readonly EntStringEnum<BatteryTestState> MyPreviousBatteryTestState;
    protected readonly EntStringEnum<BatteryTestState> MyBatteryTestState2;
    protected readonly EntStringEnum<BatteryTestState> MyPreviousBatteryTestState2;

    public uint RelayVector; 

    /// <summary>
    /// Rectifier counters. NumberRectWithDcInput compared with NumberRectPresent decides whether
    /// the AC or the DC input entries are exposed, and NumberRectDcFail drives alarms 10 and 11.
    /// </summary>
    public readonly EntUInt NumberRectPresent;
    public readonly EntUInt NumberRectPresentPrevious;
    public readonly EntUInt NumberRectAbsent;
    public readonly EntUInt NumberRectActivePrevious;
    public readonly EntUInt NumberRectActive;
    public readonly EntUInt NumberRectAcFail;
    public readonly EntUInt NumberRectDcFail;
    public readonly EntUInt NumberRectRemoteOff;
    public readonly EntUInt NumberRectOvt;
    public readonly EntUInt NumberRectComFail;

    public readonly EntUInt NumberRectMinorAlarm;
    public readonly EntUInt NumberRectFanFail;
    public readonly EntUInt NumberRectInCurrentLimitation;
    public readonly EntUInt NumberRectInPowerLimitation;
    public readonly EntUInt NumberRectWithDcInput;
    
    /// <summary>
    /// Number of rectifiers in state normal,missing, off and error, normally the same as above exposed information
    /// </summary>
    public readonly ConvertersState ConverterStates;

    // Rescue rectifiers
    public readonly EntUInt NumberRescueBranchRectPresent;
    public readonly EntUInt NumberRescueBranchRectActive;
    public readonly EntUInt NumberRescueBranchRectInputFail;
    public readonly EntUInt NumberRescueBranchRectRemoteOff;
    public readonly EntUInt NumberRescueBranchRectOvt;
    public readonly EntUInt NumberRescueBranchRectDcFail;

    /// <summary>
    /// RectNominalCurrentMin starts at 1000000 in the constructor, while RectNominalCurrentMax uses
    /// the default constructor.
    /// </summary>
    protected readonly EntFloatF1 RectNominalCurrentMax;
    protected readonly EntFloatF1 RectNominalCurrentMin;
    /// <summary>
    /// DcSystemLoad is bound as data 12 in percent. AverageOutputVoltage and DcSystemLoadNominal
    /// are created in the constructor but not bound in this class.
    /// </summary>
    protected readonly EntFloatF2 DcSystemLoad;
    protected readonly EntFloatF2 DcSystemLoadNominal;
    protected readonly EntFloatF2 AverageOutputVoltage;
    /// <summary>
    /// Per-phase mains voltages, bound as data 41 to 43. The two averages are returned by
    /// ConvertersAcInputVoltageAverage and ConvertersDcInputVoltageAverage according to the
    /// rectifier input mix.
    /// </summary>
    public readonly EntFloatF1 Phase1Voltage;
    public readonly EntFloatF1 Phase2Voltage;
    public readonly EntFloatF1 Phase3Voltage;
    public readonly EntFloatF1 AverageAcMainsVoltage;
    public readonly EntFloatF1 AverageDcMainsVoltage;
    /// <summary>
    /// AC voltage limits created in the constructor with names PhaseLow, PhaseHigh and PhaseHyst,
    /// and exposed as configs 141, 142 and 143.
    /// </summary>
    protected EntFloatKCf Phase123LowLimit;
    protected EntFloatKCf Phase123HighLimit;
    protected EntFloatKCf Phase123Hysteresis;

	  /// <summary>
	  /// The constructor does not create these expression evaluators. Only EvalBusVoltage and
	  /// EvalBatTemperature are bound here, as configs 151 and 152.
	  /// </summary>
	  public EquipmentBase.ExpressionEvalEqu EvalBusVoltage;
	  public EquipmentBase.ExpressionEvalEqu EvalBatCurrent;
	  public EquipmentBase.ExpressionEvalEqu EvalBatTemperature;
	  /// <summary>
	  /// Backing value for the minimal number of present rectifiers. Ec25 and Ec91 both read and
	  /// write this same field, each accepting 0 to 100.
	  /// </summary>
	  protected uint ConfMinimalNumberOfRectifiers;


    /// <summary>
    /// Sub-objects holding the DC output and battery entries; their entries are what
    /// EntDcOutputGroup exposes.
    /// </summary>
    public readonly DcOutput MyDcOutput;
    public readonly Battery MyBattery;

    /// <summary>
    /// Each event keeps a cached tick count for elapsed-time math and a DateTime for calendar
    /// spans. In the end times, DateTime.MinValue (also what new DateTime() yields) means the event
    /// has not happened yet.
    /// </summary>
    protected int TickstampLastModeChange;
    protected DateTime TimeLastModeChange;
    protected int TickstampLastMainsFailStart;
    protected DateTime TimeLastMainsFailStart;
    protected int TickstampLastMainsFailEnd;
    protected DateTime TimeLastMainsFailEnd;
    protected int TickstampLastBatTestStart;
    protected DateTime TimeLastBatTestStart;
    protected int TickstampLastBatTestEnd;
    protected DateTime TimeLastBatTestEnd;
    protected int TickstampLastEqualizeStart;
    protected DateTime TimeLastEqualizeStart;
    protected int TickstampLastEqualizeEnd;
    protected DateTime TimeLastEqualizeEnd;
    protected bool CrossedEqualizeCurrentThresold;
    protected int TickEquCrossedCurrentThresold;
    /// <summary>
    /// These flags default to false. While BatteryTemperatureIsValid is false,
    /// StdAlarmBatteryTemperatureSenseError returns true and both temperature alarm rules return
    /// false.
    /// </summary>
    protected bool BatteryCurrentIsValid;
    protected bool BusVoltageIsValid;
    protected bool BatteryTemperatureIsValid;

    /// <summary>
    /// Data 13 and 14 read these floats through local getters each time they are queried, so they
    /// show whatever value was last stored.
    /// </summary>
    protected float MinutesSinceLastAcFailBegin;
    protected float MinutesSinceLastAcFailEnd;
    protected bool ArmedThresholdLowVoltageForEqualize;

    /// <summary>
    /// ActualBatteryCurrentIntegrationAMinutes and ActualBatteryCurrentIntegrationAh hold the same
    /// quantity in two units; UpdateCurrentIntegrationInfo writes the Ah value as A·min divided by
    /// 60.
    /// </summary>
    protected float EqualizeRemainingTime;
    protected float ActualBatteryCurrentIntegrationAMinutes;
    protected float ActualBatteryCurrentIntegrationAh;

    /// <summary>
    /// Written by UpdateCurrentIntegrationInfo. The constructor also assigns them to
    /// EntDcOutputGroup.BatterySoc and BatteryAutonomyMin, and they are bound as data 91 and 92.
    /// </summary>
    public EntFloatF2 BatteryStateOfCharge;
    public EntFloatF2 CalculatedMinutesAutonomy;
    /// <summary>
    /// Results of the last test and of the one before it. Data 73 to 80 bind them, each with lower
    /// and upper bounds passed to InitFromString when a state string is restored.
    /// </summary>
    protected readonly EntFloatF2 LastBatTestDischargedCapacity;
    protected readonly EntFloatF2 LastBatTestDischargedCapacityAh;
    protected readonly EntFloatF1 LastBatTestFinalVoltage;
    protected readonly EntFloatF2 LastBatteryTestDuration;

    protected readonly EntFloatF2 PreviousBatTestDischargedCapacity;
    protected readonly EntFloatF2 PreviousBatTestDischargedCapacityAh;
    protected readonly EntFloatF1 PreviousBatTestFinalVoltage;
    protected readonly EntFloatF2 PreviousBatteryTestDuration;

    public DcOutputGroupWithBattAndLoad EntDcOutputGroup;

    /// <summary>
    /// Element handles kept so other code can reach an element after binding.
    /// UpdateCurrentIntegrationInfo uses EdBatteryCurrent's record, so data 61 must be bound before
    /// it runs.
    /// </summary>
    protected ElementData EdBusVoltage;
    protected ElementData EdBatteryState;
    protected ElementData EdBatteryCurrent;
    protected ElementData EdTempBat;
    protected ElementData EdBatteryTestState;
    protected ElementData EdDischargedCapacityRatio;
    protected ElementData EdDischargedCapacity;
    protected ElementData EdBattTestFinalVoltage;
    protected ElementData EdLastBatteryTestTime;
    protected ElementData EdBatteryStateOfCharge;
    protected ElementData EdCalculatedAutonomy;
    protected ElementData EdBatteryCurrentIntegrationAh;
    protected ElementData EdEfficiencyOptimizedNumberOfRectifier;

    /// <summary>
    /// Alarm handles. AlarmIsSet and the LVD branch of UpdateGenericStates treat a null handle as
    /// absent or off. The threshold helpers and the rules of alarms 10 and 11 read their handles
    /// without null checks.
    /// </summary>
    protected ElementAlarm Ea01DcBusExtraLow;
    protected ElementAlarm Ea02DcBusLow;
    protected ElementAlarm Ea03DcBusHigh;
    protected ElementAlarm Ea04DcBusExtraHigh;
    protected ElementAlarm Ea05BusVoltageSenseFailure;
	  protected ElementAlarm Ea06MainsFailure;
    protected ElementAlarm Ea07PartialMainsFailure;
    protected ElementAlarm Ea08MainsLow;
    protected ElementAlarm Ea09MainsHigh;
    protected ElementAlarm Ea10OneRectifierFailure;
    protected ElementAlarm Ea11MoreThanOneRectifierFailure;
    protected ElementAlarm Ea12MissingRectifiers;
    protected ElementAlarm Ea13BatteryLastTestFailed;
    protected ElementAlarm Ea14BatteryOnDischarge;
    protected ElementAlarm Ea15HighStringFloatCurrent;
    protected ElementAlarm Ea16BatterySmartCapacityLow;
    protected ElementAlarm Ea17LvdOpened;
    protected ElementAlarm Ea18BatteryTemperatureHigh;
    protected ElementAlarm Ea19BatteryTemperatureLow;
    protected ElementAlarm Ea20BatteryTemperatureSensorFailure;
    protected ElementAlarm Ea21AmbientTemperatureHigh;
    protected ElementAlarm Ea22AmbientTemperatureLow;
    protected ElementAlarm Ea23AmbientTemperatureSensorFailure;
    protected ElementAlarm Ea24HumidityOutOfRange;

    protected ElementConfig EcDcBusVotageAt25;
	  protected ElementConfig EcDcBusVoltageExtraLow;
	  protected ElementConfig EcDcBusVoltageExtraLowHyst;
	  protected ElementConfig EcDcBusVoltageLow;
	  protected ElementConfig EcDcBusVoltageLowHyst;
	  protected ElementConfig EcDcBusVoltageHigh;
	  protected ElementConfig EcDcBusVoltageHighHyst;
	  protected ElementConfig EcDcBusVoltageExtraHigh;
	  protected ElementConfig EcDcBusVoltageExtraHighHyst;
    protected ElementConfig EcSysTopology;

    protected ElementConfig EcBatteryType;

    protected ElementConfig EcTemperatureCompensationSlope;
	  protected ElementConfig EcMaximumPositiveTemperatureCompensation;
	  protected ElementConfig EcMaximumNegativeTemperatureCompensation;
    protected ElementConfig EcBatteryChargeCurrentLimit;
    protected ElementConfig EcBatteryStringCapacity;

	  protected ElementConfig EcBatteryTemperatureLow;
    protected ElementConfig EcBatteryTemperatureHigh;
    protected ElementConfig EcBatteryTemperatureHysteresis;

    protected ElementConfig EcMinimalCurrentForDischargingAlarm;
    protected ElementConfig EcCurrentHysteresisForDischargingAlarm;
    protected ElementConfig EcPeukertNumber;

    protected ElementConfig EcBatteryTestType;
    protected ElementConfig EcBatteryTestEndVoltage;
    protected ElementConfig EcBatteryTestDischargeRatio;
    protected ElementConfig EcBatteryTestInterval;
    protected ElementConfig EcBatteryTestDischargeCurrent;
    protected ElementConfig EcBatteryTestMinimalDischargeCurrent;
    protected ElementConfig EcBatteryTestTimeOut;
    protected ElementConfig EcBatteryTestRequiredMinutesWithoutMainsFailure;
    protected ElementConfig EcBatteryTestScheduler;
    protected ElementConfig EcBatteryDisableBusLowAlarms;

    protected ElementConfig EcBatteryTestMinimalDischargeCurrentTimeout;
	  protected ElementConfig EcMinimalNumberOfPresentRectifiers;

    protected ElementControl EcoBackToFloat;
    protected ElementControl EcoStartBattTest;
    protected ElementControl EcoStartBattTest1;
    protected ElementControl EcoStartBattTest2;
    protected ElementControl EcoForceBattTest;
    protected ElementControl EcoForceBattTest1;
    protected ElementControl EcoForceBattTest2;
    protected ElementControl EcoStartBoostMode;
    protected ElementControl EcoLocatePhase;

    /// <summary>
    /// Wait of 10 seconds. ResetWaitTimeoutBatteryIntegration replaces it with a fresh instance
    /// rather than rearming this one.
    /// </summary>
    protected WaitForTicks WaitTimeoutBatteryIntegration;
    /// <summary>
    /// Created on the first UpdateCurrentIntegrationInfo call from the battery-current record, then
    /// reused by every later call.
    /// </summary>
    protected ElementBatteryCurrentAnalyser TempEBatCurAnalyser;

    /// <summary>
    /// Summary states written by UpdateGenericStates. SourceState is returned as the AC input port
    /// state or as the DC input port state, depending on how many rectifiers have a DC input.
    /// </summary>
    public readonly EntStringEnum<EPortState> SourceState;
    public EntStringEnum<ELvdState> LvdState;
    public EntStringEnum<EPortState> DcBusState;
    public EntStringEnum<EBatteryState> BatteryState;

    /// <summary>
    /// Returns null while no equipment is bound, so callers must handle a null list.
    /// </summary>
    protected List<VodEntry> ListVodDcSystem {
      get {
        return BindedEqu != null ? this.MyDcSystem.ListVodDCSystem : null;
      }
    }

    /// <summary>
    /// Builds every entry first, so that the group wiring and ConverterStates below can hand out
    /// references to them. The base constructor receives the DcSystem before any of this runs.
    /// </summary>
    protected ProxyDcSystemRect(ZalmeMex.Equipments.DcSystem dcsystem) : base(dcsystem) {
      this.MyDcMode = new EntStringEnum<EDcOperatingMode>(EDcOperatingMode.Float, EnumHelper.DicoDcOperatingModes);
      this.MyPreviousDcMode = new EntStringEnum<EDcOperatingMode>(EDcOperatingMode.Float, EnumHelper.DicoDcOperatingModes);
      this.MyBatteryTestState = new EntStringEnum<BatteryTestState>(BatteryTestState.NeverTested, DicoEnumBattTestState);
      this.MyPreviousBatteryTestState = new EntStringEnum<BatteryTestState>(BatteryTestState.NeverTested, DicoEnumBattTestState);
      this.MyBatteryTestState2 = new EntStringEnum<BatteryTestState>(BatteryTestState.NeverTested, DicoEnumBattTestState);
      this.MyPreviousBatteryTestState2 = new EntStringEnum<BatteryTestState>(BatteryTestState.NeverTested, DicoEnumBattTestState);

      // Each counter starts from the EntUInt default constructor; nothing is counted until some
      // update code fills them in.
      this.NumberRectPresent = new EntUInt();
      this.NumberRectPresentPrevious = new EntUInt();
      this.NumberRectAbsent = new EntUInt();
      this.NumberRectActivePrevious = new EntUInt();
      this.NumberRectActive = new EntUInt();
      this.NumberRectAcFail = new EntUInt();
      this.NumberRectDcFail = new EntUInt();
      this.NumberRectRemoteOff = new EntUInt();
      this.NumberRectOvt = new EntUInt();
      this.NumberRectComFail = new EntUInt();
      this.NumberRectMinorAlarm = new EntUInt();
      this.NumberRectFanFail = new EntUInt();
      this.NumberRectInCurrentLimitation = new EntUInt();
      this.NumberRectInPowerLimitation = new EntUInt();
      this.NumberRectWithDcInput = new EntUInt();

      this.NumberRescueBranchRectPresent = new EntUInt();
      this.NumberRescueBranchRectActive = new EntUInt();
      this.NumberRescueBranchRectInputFail = new EntUInt();
      this.NumberRescueBranchRectRemoteOff = new EntUInt();
      this.NumberRescueBranchRectOvt = new EntUInt();
      this.NumberRescueBranchRectDcFail = new EntUInt();

      this.RectNominalCurrentMax = new EntFloatF1();
      this.RectNominalCurrentMin = new EntFloatF1(1000000);
      this.DcSystemLoad = new EntFloatF2();
      this.DcSystemLoadNominal = new EntFloatF2();
      this.AverageOutputVoltage = new EntFloatF2();
      this.Phase1Voltage = new EntFloatF1();
      this.Phase2Voltage = new EntFloatF1();
      this.Phase3Voltage = new EntFloatF1();
      this.AverageAcMainsVoltage = new EntFloatF1();
      this.AverageDcMainsVoltage = new EntFloatF1();
      // Each limit is built with a null first argument, a name, three numbers and the format "F1".
      // The same objects are later bound as configs 141 to 143.
      this.Phase123LowLimit = new EntFloatKCf(null, "PhaseLow", 180, 0, 240, "F1");
      this.Phase123HighLimit = new EntFloatKCf(null, "PhaseHigh", 250, 80, 600, "F1");
      this.Phase123Hysteresis = new EntFloatKCf(null, "PhaseHyst", 5, 0, 40, "F1");

      // These must exist before the EntDcOutputGroup wiring below, which reads their entries.
      this.MyDcOutput = new DcOutput();
      this.MyBattery = new Battery();

      // Every tickstamp starts at the current cached tick, so an elapsed time such as
      // TimeSinceLastModeChangeInSeconds starts near zero instead of measuring from tick zero.
      this.TickstampLastModeChange = TimeMgr.CachedTickCount;
      this.TimeLastModeChange = TimeMgr.CachedNow;
      this.TickstampLastMainsFailStart = TimeMgr.CachedTickCount;
      this.TimeLastMainsFailStart = new DateTime();
      this.TickstampLastMainsFailEnd = TimeMgr.CachedTickCount;
      TimeLastMainsFailEnd = new DateTime();
      this.TickstampLastBatTestStart = TimeMgr.CachedTickCount;
      TimeLastBatTestStart = new DateTime();
      this.TickstampLastBatTestEnd = TimeMgr.CachedTickCount;
      // DateTime.MinValue serves as the "never ended" marker checked by
      // DaysSinceLastBatteryTestEnd, which therefore returns 0 until a real end time is stored.
      TimeLastBatTestEnd = DateTime.MinValue;
      this.TickstampLastEqualizeStart = TimeMgr.CachedTickCount;
      TimeLastEqualizeStart = new DateTime();
      this.TickstampLastEqualizeEnd = TimeMgr.CachedTickCount;
      TimeLastEqualizeEnd = new DateTime();

      this.BatteryStateOfCharge = new EntFloatF2();
      this.CalculatedMinutesAutonomy = new EntFloatF2();
      this.LastBatTestDischargedCapacity = new EntFloatF2();
      this.LastBatTestDischargedCapacityAh = new EntFloatF2();
      this.LastBatTestFinalVoltage = new EntFloatF1();
      this.LastBatteryTestDuration = new EntFloatF2();

      this.PreviousBatTestDischargedCapacity = new EntFloatF2();
      this.PreviousBatTestDischargedCapacityAh = new EntFloatF2();
      this.PreviousBatTestFinalVoltage = new EntFloatF1();
      this.PreviousBatteryTestDuration = new EntFloatF2();

      EntDcOutputGroup = new DcOutputGroupWithBattAndLoad();

      // Ten-second wait; ResetWaitTimeoutBatteryIntegration recreates it with the same span.
      WaitTimeoutBatteryIntegration = new WaitForTicks(TimeSpan.FromSeconds(10));

      // SourceState and DcBusState start at Ok, while LvdState and BatteryState start at Unknown
      // until the first UpdateGenericStates call.
      SourceState = new EntStringEnum<EPortState>(EPortState.Ok, EnumHelper.DicoEPortState);
      LvdState = new EntStringEnum<ELvdState>(ELvdState.Unknown, EnumHelper.DicoELvdState);
      DcBusState = new EntStringEnum<EPortState>(EPortState.Ok, EnumHelper.DicoEPortState);
      BatteryState = new EntStringEnum<EBatteryState>(EBatteryState.Unknown, EnumHelper.DicoBatteryStates);
      DcSysTopology = new EntStringEnumCf<EDcSysTopology>(EDcSysTopology.LoadAndBattery, EnumHelper.DicoDcSysTopology);

      // Both the available and the installed power of the group come from DcOutputAvailablePowerW,
      // and both of these DcOutput properties return PowerMax.
      EntDcOutputGroup.DcOutputAvailablePowerW = MyDcOutput.DcOutputAvailablePowerW;
      EntDcOutputGroup.DcOutputInstalledPowerW = MyDcOutput.DcOutputAvailablePowerW;
      EntDcOutputGroup.DcOutputCurrent = MyDcOutput.DcOutputCurrent;
      EntDcOutputGroup.DcOutputVoltage = MyDcOutput.DcOutputVoltage;
      EntDcOutputGroup.DcOutputPowerW = MyDcOutput.DcOutputPowerW;
      EntDcOutputGroup.BatteryInputCurrent = MyBattery.Current;
      EntDcOutputGroup.BatteryInputPower = MyBattery.Power;
      // Battery voltage and load voltage both come from the DC output voltage, since there is no
      // separate battery or load voltage entry.
      EntDcOutputGroup.BatteryVoltage = MyDcOutput.DcOutputVoltage;
      EntDcOutputGroup.BatteryTemperature = MyBattery.Temperature;
      EntDcOutputGroup.BatterySoc = BatteryStateOfCharge;
      EntDcOutputGroup.BatteryAutonomyMin = this.CalculatedMinutesAutonomy;
      // No remaining-capacity entry exists in this class, so the group reports null for it.
      EntDcOutputGroup.BatteryRemainingCapacityAh = null;
      EntDcOutputGroup.LoadCurrent = MyDcOutput.CurrentLoad;
      EntDcOutputGroup.LoadPower = MyDcOutput.PowerLoad;
      EntDcOutputGroup.LoadVoltage = MyDcOutput.DcOutputVoltage;

      // The summary states go into the group as well, so whatever UpdateGenericStates writes is
      // what the group reports.
      EntDcOutputGroup.BatteryLvdState = this.LvdState;
      EntDcOutputGroup.BatteryState = this.BatteryState;
      EntDcOutputGroup.OperatingMode = this.MyDcMode;
      EntDcOutputGroup.Topology = this.DcSysTopology;
      EntDcOutputGroup.DcOutputPortState = this.DcBusState;

      // Only four counters feed the converter states: DC failure counts as error, absent as
      // missing, remote off as off and active as OK. The AC-failure, over-temperature and
      // communication-failure counts are not part of this mapping.
      ConverterStates = new ConvertersState() {
        StateError = NumberRectDcFail,
        StateMissing = NumberRectAbsent,
        StateOff = NumberRectRemoteOff,
        StateOk = NumberRectActive
      };
    }
    
    /// <summary>dico of rectifiers in sub system</summary>
    protected Dictionary<uint, ZalmeMex.Equipments.Rectifier> DicoOfRectifiers { get { return MyDcSystem.DicoOfRectifiers; } }

    /// <summary>
    /// Calculate days since time between battery test end and time now.
    /// </summary>
    protected float DaysSinceLastBatteryTestEnd() {
      // Returns the span from the stored end time to the cached now, in fractional days; for
      // example, an end 36 hours ago gives 1.5. A never-set end time returns 0.
      if (this.TimeLastBatTestEnd != DateTime.MinValue) {
        return (float)(TimeMgr.CachedNow - this.TimeLastBatTestEnd).TotalDays;
      }
      return 0;
    }

    /// <summary>
    /// TimeLastEqualizeEnd is initialised with new DateTime(), which equals DateTime.MinValue, so
    /// this returns 0 until an equalize end time is stored.
    /// </summary>
    protected float DaysSinceLastEqualiseEnd {
      get {
        if (this.TimeLastEqualizeEnd != DateTime.MinValue) {
          return (float)(TimeMgr.CachedNow - this.TimeLastEqualizeEnd).TotalDays;
        }
        return 0;
      }
    }

    #region BINDERS

    /// <summary>
    /// The description element gets number 14 and is flagged for the default dashboard; the string
    /// entry is supplied by the caller.
    /// </summary>
    protected void BindDe14SoftwareReference(IEntryString entString) {
      var ed = new ElementDescription(this.BindedEqu, 14 , CStrGeneric.SoftwareReference, CStrGeneric.Description, CStrGeneric.ProductInfo,
                  entString, "The software reference of the DC system monitoring");
      ed.InDashboardDefault = true;
    }
    /// <summary>
    /// Same pattern as BindDe14 with number 16, but the element is not added to the dashboard.
    /// </summary>
    protected void BindDe16SerialNumber(IEntryString entString) {
      new ElementDescription(this.BindedEqu, 16, CStrGeneric.SerialNumber, CStrGeneric.Description, CStrGeneric.ProductInfo,
                  entString, "The serial number of the DC system monitoring");
    }
    /// <summary>
    /// Binds the live MyDcMode entry, so the element always shows the current mode without any copy
    /// being refreshed.
    /// </summary>
    protected void BindDa01DcMode() {
      var ed = new ElementData(this.BindedEqu, 1, CStrGeneric.OperatingMode, CStrGeneric.System, null, 
        Unit.NoneNumber, MyDcMode, RecordMode.DisabledByDefault, "The DC system can have 5 values: 'Float'(0), 'Equalize'(1), 'Battery Test'(2), 'Ac Failure'(3) or 'Safe'(5)");
      ed.InDashboardDefault = true;
    }
    protected void BindDa02PreviousDcMode() {
      new ElementData(this.BindedEqu, 2, CStrGeneric.PreviousDCOperatingMode, CStrGeneric.System, null,  
        Unit.NoneNumber, MyPreviousDcMode, RecordMode.DisabledByDefault, "The previous value of the DC Mode : 'Float'(0), 'Equalize'(1), 'Battery Test'(2), 'Ac Failure'(3) or 'Safe'(5)");
    }
    /// <summary>
    /// Both local getters recompute from TimeSinceLastModeChangeInSeconds on each read. For
    /// example, 90 seconds gives "1.50" as text and 1.5 as the object value. The text uses
    /// StringMgr.TheNumberFormat.
    /// </summary>
    protected void BindDa03SecondsSinceLastModeChange() {
      new ElementData(this.BindedEqu, 3, CStrDcSys.MinutesSinceLastModeChange, CStrGeneric.System, null,  
        Unit.Minute, GetData, GetObject, RecordMode.DisabledByDefault, "The number of minute between the last DC Mode Change and now");

      string GetData() { return (TimeSinceLastModeChangeInSeconds / 60f).ToString("F2", StringMgr.TheNumberFormat); }
      object GetObject() { return (TimeSinceLastModeChangeInSeconds /60f) ; }
    }
    /// <summary>
    /// Record mode MandatoryForBatTest marks this voltage as one of the recordings a battery test
    /// needs, together with data 61 and 71.
    /// </summary>
    protected void BindDa11BusVoltage() {
      EdBusVoltage = new ElementData(this.BindedEqu, 11, CStrGeneric.Voltage, CStrGeneric.Converters, CStrGeneric.Output, 
        Unit.Volt, MyDcOutput.Voltage, RecordMode.MandatoryForBatTest, "The DC bus voltage in volt.") {DataType = InternalDataTypes.Voltage60, InDashboardDefault = true};
    }
    /// <summary>
    /// The element shows DcSystemLoad as a percentage of delivered over installed power. The entry
    /// is bound as it is, and this class does not compute its value.
    /// </summary>
    protected void BindaDa12RatioDeliveredOnAvailablePower() {
      var ed = new ElementData(this.BindedEqu, 12, CStrDcSys.RatioDeliveredOnAvailablePower, CStrGeneric.System, null,  
        Unit.Percent, this.DcSystemLoad, RecordMode.DisabledByDefault, "This is the ratio of the delivered power divided by the installed power, in %.");
      ed.InDashboardDefault = true;
    }
    /// <summary>
    /// Unlike data 3, both minute counters are formatted with StringMgr.TheCultureInfo, and their
    /// values are read directly from the stored fields.
    /// </summary>
    protected void BindDa13MinutesSinceLastAcFailureBegin() {
      new ElementData(this.BindedEqu, 13, CStrDcSys.MinutesSinceLastACFailureBegin, CStrGeneric.System, null,  
        Unit.Minute, GetData, GetObject, RecordMode.DisabledByDefault, "The number of minute since the last AC Failure begin");

      string GetData() { return this.MinutesSinceLastAcFailBegin.ToString("F2", StringMgr.TheCultureInfo); }
      object GetObject() { return this.MinutesSinceLastAcFailBegin; }
    }
    protected void BindaDa14MinutesSinceLastAcFailureEnd() {
      new ElementData(this.BindedEqu, 14, CStrDcSys.MinutesSinceLastACFailureEnd, CStrGeneric.System, null,  
        Unit.Minute, GetData, GetObject, RecordMode.DisabledByDefault, "The number of minute since the last AC Failure end");

      string GetData() { return this.MinutesSinceLastAcFailEnd.ToString("F2", StringMgr.TheCultureInfo); }
      object GetObject() { return this.MinutesSinceLastAcFailEnd; }
    }
    /// <summary>
    /// Binds MyDcOutput.Power, the same entry that EntDcOutputGroup exposes as DcOutputPowerW.
    /// </summary>
    protected void BindDa21RectifiersOutputPower() {
      var ed = new ElementData(this.BindedEqu, 21, CStrGeneric.Power, CStrGeneric.Converters, CStrGeneric.Output, 
        Unit.Watt, MyDcOutput.Power, RecordMode.EnabledByDefault, "The sum of the delivered rectifier power") {DataType = InternalDataTypes.Watt, InDashboardDefault = true};
    }
    protected void BindaDa22RectifiersOutputCurrent() {
      var ed = new ElementData(this.BindedEqu, 22, CStrGeneric.Current, CStrGeneric.Converters, CStrGeneric.Output, 
        Unit.Ampere, MyDcOutput.Current, RecordMode.EnabledByDefault, "The sum of the delivered rectifier current");
      ed.InDashboardDefault = true;
    }
    /// <summary>Bind to installed power: sum of all rectifiers pmax</summary>
    protected void BindDa23RectifierInstalledPower() {
      // PowerMax is also the source of both DcOutputInstalledPowerW and DcOutputAvailablePowerW.
      new ElementData(this.BindedEqu, 23, CStrGeneric.InstalledPower, CStrGeneric.Converters, CStrGeneric.Output, 
        Unit.Watt, MyDcOutput.PowerMax, RecordMode.DisabledByDefault, "The sum of the deliverable rectifier power");
    }
    /// <summary>
    /// The count is sent over Modbus with the CastAsShort conversion, as are the other rectifier
    /// counts, data 33 to 39.
    /// </summary>
    protected void BindaDa32NumberOfPresentRectifier() {
      var ed = new ElementData(this.BindedEqu, 32, CStrGeneric.Members, CStrGeneric.Converters, CStrGeneric.Count, 
        Unit.NoneNumber, this.NumberRectPresent, RecordMode.DisabledByDefault, "The actual number of present rectifier in this dc system");
      ed.TheModbusConversion = ModbusConversion.CastAsShort;
      ed.InDashboardDefault = true;
    }
    protected void BindDa33NumberOfAbsentRectifier() {
      var ed = new ElementData(this.BindedEqu, 33, CStrGeneric.Missing, CStrGeneric.Converters, CStrGeneric.Count, 
        Unit.NoneNumber, this.NumberRectAbsent, RecordMode.DisabledByDefault, "The actual number of missing rectifier in this dc system");
      ed.TheModbusConversion = ModbusConversion.CastAsShort;
    }
    /// <summary>
    /// NumberRectActive is also ConverterStates.StateOk, so this element and the converter state
    /// show the same counter.
    /// </summary>
    protected void BindDa34NumberOfActiveRectifier() {
      var ed = new ElementData(this.BindedEqu, 34, CStrGeneric.Active, CStrGeneric.Converters, CStrGeneric.Count, 
        Unit.NoneNumber, this.NumberRectActive, RecordMode.DisabledByDefault, "The actual number of active rectifier in this dc system. An active rectifier is a rectifier which is present, DC OK, AC OK and not in remote off.");
      ed.TheModbusConversion = ModbusConversion.CastAsShort;
    }
    protected void BindDa35NumberOfACFailRectifier() {
      var ed = new ElementData(this.BindedEqu, 35, CStrGeneric.ACFailure, CStrGeneric.Converters, CStrGeneric.Count, 
        Unit.NoneNumber, this.NumberRectAcFail, RecordMode.DisabledByDefault, "The actual number or rectifier in AC Failure.");
      ed.TheModbusConversion = ModbusConversion.CastAsShort;
    }
    protected void BindDa36NumberOfDCFailRectifier() {
      var ed = new ElementData(this.BindedEqu, 36, CStrGeneric.DcFailure, CStrGeneric.Converters, CStrGeneric.Count, 
        Unit.NoneNumber, this.NumberRectDcFail, RecordMode.DisabledByDefault, "The actual number or rectifier with DC Failure.");
      ed.TheModbusConversion = ModbusConversion.CastAsShort;
    }
    protected void BindDa37NumberOfRemoteOffRectifier() {
      var ed = new ElementData(this.BindedEqu, 37, CStrGeneric.RemoteOff, CStrGeneric.Converters, CStrGeneric.Count, 
        Unit.NoneNumber, this.NumberRectRemoteOff, RecordMode.DisabledByDefault, "The actual number or rectifier in remote off.");
      ed.TheModbusConversion = ModbusConversion.CastAsShort;
    }
    protected void BindDa38NumberOfOverTemperatureRectifier() {
      var ed = new ElementData(this.BindedEqu, 38, CStrGeneric.OverTemperature, CStrGeneric.Converters, CStrGeneric.Count, 
        Unit.NoneNumber, this.NumberRectOvt, RecordMode.DisabledByDefault, "The actual number or rectifier in Over Temperature.");
      ed.TheModbusConversion = ModbusConversion.CastAsShort;
    }
    protected void BindaDa39NumberOfCommFailRectifier() {
      var ed = new ElementData(this.BindedEqu, 39, CStrDcSys.NumberOfCommFailRectifier, CStrGeneric.Converters, CStrGeneric.Count, 
        Unit.NoneNumber, this.NumberRectComFail, RecordMode.DisabledByDefault, CStrHelp.NumberOfCommFailRectifierHelp.Str);
      ed.TheModbusConversion = ModbusConversion.CastAsShort;
    }
    /// <summary>
    /// The third label is built from PhaseX with the phase number as its parameter; data 42 and 43
    /// repeat this for phases 2 and 3.
    /// </summary>
    protected void BindDa41MainsPhase1Voltage() {
      new ElementData(this.BindedEqu, 41, CStrGeneric.Voltage, CStrGeneric.ACInputs, StrPtrWithParams.New(CStrGeneric.PhaseX, 1), 
        Unit.Volt, this.Phase1Voltage, RecordMode.DisabledByDefault, "The voltage on AC phase 1");
    }
    protected void BindDa42MainsPhase2Voltage() {
      new ElementData(this.BindedEqu, 42, CStrGeneric.Voltage, CStrGeneric.ACInputs, StrPtrWithParams.New(CStrGeneric.PhaseX, 2), 
        Unit.Volt, this.Phase2Voltage, RecordMode.DisabledByDefault, "The voltage on AC phase 2");
    }
    protected void BindDa43MainsPhase3Voltage() {
      new ElementData(this.BindedEqu, 43, CStrGeneric.Voltage, CStrGeneric.ACInputs, StrPtrWithParams.New(CStrGeneric.PhaseX, 3), 
        Unit.Volt, this.Phase3Voltage, RecordMode.DisabledByDefault, "The voltage on AC phase 3");
    }
    /// <summary>
    /// Exposes AverageAcMainsVoltage directly, whereas ConvertersAcInputVoltageAverage may hide the
    /// same entry when every present rectifier has a DC input.
    /// </summary>
    protected void BindDa44AverageInputVoltage() {
      new ElementData(this.BindedEqu, 44, CStrGeneric.AverageVoltage, CStrGeneric.ACInputs, CStrGeneric.Global, 
        Unit.Volt, this.AverageAcMainsVoltage, RecordMode.DisabledByDefault, CStrHelp.AverageInputVoltageHelp.Str);
    }

    #region de51_output_power
    /// <summary>
    /// PowerLoad and CurrentLoad (data 52) are also the group's LoadPower and LoadCurrent.
    /// </summary>
    protected void BindDa51LoadPower() {
      new ElementData(this.BindedEqu, 51, CStrGeneric.Power, CStrGeneric.Load, null, 
        Unit.Watt, MyDcOutput.PowerLoad, RecordMode.EnabledByDefault, "Estimation of the load power consumption");
    }
    #endregion

    #region de52_output_current
    protected void BindDa52LoadCurrent() {
      var ed = new ElementData(this.BindedEqu, 52, CStrGeneric.Current, CStrGeneric.Load, null, 
        Unit.Ampere, MyDcOutput.CurrentLoad, RecordMode.EnabledByDefault, "Estimation of the load current consumption");
      ed.InDashboardDefault = true;
    }
    
    #endregion

    #region de58_BatteryState
    /// <summary>
    /// Shows the BatteryState entry that UpdateGenericStates writes when its battery flag is set.
    /// </summary>
    protected void BindDa58BatteryState() {
      EdBatteryState = new ElementData(BindedEqu, 58, CStrGeneric.State, CStrGeneric.Battery, CStrGeneric.Global, Unit.NoneString, BatteryState, RecordMode.DisabledByDefault, "Global state of the battery") { InDashboardDefault = true };
    }
    #endregion

    #region de61_BatteryInputCurrent
    /// <summary>
    /// Stores the element in EdBatteryCurrent. UpdateCurrentIntegrationInfo builds its analyser
    /// from this element's record, so this binder must run first.
    /// </summary>
    protected void BindDa61BatteryInputCurrent() {
      EdBatteryCurrent = new ElementData(BindedEqu, 61, CStrGeneric.InputCurrent, CStrGeneric.Battery, CStrGeneric.Measurements, 
        Unit.Ampere, MyBattery.Current, RecordMode.MandatoryForBatTest, "Measurement of the battery input current. A negative value means that the battery is discharging") { InDashboardDefault = true };
    }

    protected void BindDa62BatteryInputPower() {
      new ElementData(BindedEqu, 62, CStrGeneric.InputPower, CStrGeneric.Battery, CStrGeneric.Measurements, 
        Unit.Watt, MyBattery.Power, RecordMode.EnabledByDefault, "Measurement of the battery input power. A negative value means that the battery is discharging") { InDashboardDefault = true };
    }
    #endregion

    #region de71_BatteryTemperature
    protected void BindDa71BatteryTemperature() {
      EdTempBat = new ElementData(BindedEqu, 71, CStrGeneric.Temperature, CStrGeneric.Battery, CStrGeneric.Measurements, 
        Unit.DegreeCelsius, MyBattery.Temperature, RecordMode.MandatoryForBatTest, "The battery temperature") { DataType =  InternalDataTypes.Temperature, InDashboardDefault = true };
    }
    #endregion

    #region de72_BatteryTestState
    /// <summary>
    /// Binds MyBatteryTestState, whose text comes from DicoEnumBattTestState.
    /// </summary>
    protected void BindDa72BatteryTestState() {
      EdBatteryTestState = new ElementData(BindedEqu, 72, CStrGeneric.Result, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.NoneNumber, MyBatteryTestState, RecordMode.DisabledByDefault, "This is about the result of the last battery test. 9 values are possible : NEVER_TESTED, SUCCESS, ON_GOING, FAILED_TIMEOUT, FAILED_VBUS_TOO_LOW, FAILED_LOAD_TOO_LOW, FAILED_AC_FAILURE, FAILED_CANCELED, FAILED_LVD_OPENED") { InDashboardDefault = true };
    }
    #endregion

    #region de73_LastBatteryTestDischargedCapacityRatio
    /// <summary>
    /// FctInitState restores the ratio from a string, passing the bounds -1000 and 1000 to
    /// InitFromString.
    /// </summary>
    protected void BindDa73LastBatteryTestDischargedCapacityRatio() {
      EdDischargedCapacityRatio = new ElementData(BindedEqu, 73, CStrGeneric.DischargedCapacityRatio, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Percent, LastBatTestDischargedCapacity, RecordMode.DisabledByDefault, "This is the battery capacity, in percent, discharged during the last battery test. This value is updated at the end of the battery test.") { FctInitState = s => LastBatTestDischargedCapacity.InitFromString(s, -1000f, 1000f) };
    }
    #endregion

    #region de74_LastBatteryTestDischargedCapacity
    /// <summary>
    /// Same restore pattern, with the bounds -100000 and 100000 for the ampere-hour value.
    /// </summary>
    protected void BindDa74LastBatteryTestDischargedCapacity() {
      EdDischargedCapacity = new ElementData(BindedEqu, 74, CStrGeneric.DischargedCapacity, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.AmpereHour, LastBatTestDischargedCapacityAh, RecordMode.DisabledByDefault, "This is the battery capacity, in ampere hour, discharged during the last battery test. This value is updated at the end of the battery test.") { FctInitState = s => LastBatTestDischargedCapacityAh.InitFromString(s, -100000f, 100000f) };
    }
    #endregion

    #region de75_LastBatteryTestFinalVoltage
    protected void BindDa75LastBatteryTestFinalVoltage() {
      EdBattTestFinalVoltage = new ElementData(BindedEqu, 75, CStrGeneric.FinalVoltage, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Volt, LastBatTestFinalVoltage, RecordMode.DisabledByDefault, "This is the bus voltage at the end of the last battery test. This value is updated at the end of the battery test.") { FctInitState = s => LastBatTestFinalVoltage.InitFromString(s, -1000f, 1000f) };   
    }
    #endregion

    #region de76 last battery test end time
    /// <summary>
    /// Restores the duration with the bounds 0 and 14400 passed to InitFromString.
    /// </summary>
    protected void BindDa76BatteryTestDuration() {
      EdLastBatteryTestTime = new ElementData(BindedEqu, 76, CStrGeneric.Duration, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Minute, this.LastBatteryTestDuration, RecordMode.DisabledByDefault, "The duration of the last battery test. This value is updated at the end of the battery test. This value can't be higher than 1440 minutes (24 hours).") { FctInitState = s => LastBatteryTestDuration.InitFromString(s, 0f, 14400f) };
    }
    #endregion

    #region de77 previous battery test capacity
    /// <summary>
    /// The previous ratio is restored with the bounds 0 and 100, narrower than the bounds used for
    /// the last ratio in data 73.
    /// </summary>
    protected void BindDa77PreviousBatteryTestDischargedCapacityRatio() {
      new ElementData(BindedEqu, 77, CStrDcSys.PreviousDischargedCapacityRatio, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Percent, PreviousBatTestDischargedCapacity, RecordMode.DisabledByDefault, "This is the battery capacity, in percent, discharged during the previous battery test. This value is shifted at the end of the battery test.") { FctInitState = s => PreviousBatTestDischargedCapacity.InitFromString(s, 0f, 100f) };
    }
    #endregion

    #region de78 previous battery test capacity
    protected void BindDa78PreviousBatteryTestDischargedCapacity() {
      new ElementData(BindedEqu, 78, CStrDcSys.PreviousDischargedCapacity, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.AmpereHour, PreviousBatTestDischargedCapacityAh, RecordMode.DisabledByDefault, "This is the battery capacity, in ampere hour, discharged during the previous battery test. This value is shifted at the end of the battery test.") { FctInitState = s => PreviousBatTestDischargedCapacityAh.InitFromString(s, -100000f, 100000f) };
    }
    #endregion

    #region de79 previous battery test final voltage
    protected void BindDa79PreviousBatteryTestFinalVoltage() {
      new ElementData(BindedEqu, 79, CStrDcSys.PreviousFinalVoltage, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Volt, PreviousBatTestFinalVoltage, RecordMode.DisabledByDefault, "This is the bus voltage at the end of the previous battery test. This value is shifted at the end of the battery test.") { FctInitState = s => PreviousBatTestFinalVoltage.InitFromString(s, 0f, 500f) };
    }
    #endregion

    #region de80 previous battery test duration
    /// <summary>
    /// The previous duration is restored with the bounds 0 and 1440.
    /// </summary>
    protected void BindDa80PreviousBatteryTestDuration() {
      new ElementData(BindedEqu, 80, CStrDcSys.PreviousDuration, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Minute, PreviousBatteryTestDuration, RecordMode.DisabledByDefault, "The duration of the previous battery test. This value is shifted at the end of the battery test. This value can't be higher than 1440 minutes (24 hours).") { FctInitState = s => PreviousBatteryTestDuration.InitFromString(s, 0f, 1440f) };
    }
    #endregion

    #region da91 battery state of charge
    /// <summary>
    /// Binds BatteryStateOfCharge, which UpdateCurrentIntegrationInfo sets from the analyser's
    /// CalculatedSoc.
    /// </summary>
    protected void BindDa91BatteryStateOfCharge() {
      EdBatteryStateOfCharge = new ElementData(BindedEqu, 91, CStrGeneric.StateOfCharge, CStrGeneric.Battery, CStrGeneric.Autonomy, 
        Unit.Percent, BatteryStateOfCharge, RecordMode.DisabledByDefault, "The battery charge capacity, calculated by integration of the current.");
    }
    #endregion

    #region da92 calculated autonomy
    protected void BindaDa92CalculatedAutonomy() {
      EdCalculatedAutonomy = new ElementData(BindedEqu, 92, CStrDcSys.CalculatedAutonomy, CStrGeneric.Battery, CStrGeneric.Autonomy, 
        Unit.Minute, CalculatedMinutesAutonomy, RecordMode.DisabledByDefault, "Calculation of the remaining autonomy. This value can change following the load of your system and the maximal depth of discharge configuration (CF39).");
    }
    #endregion

    #region da94 integration of the current
    /// <summary>
    /// The local getters read ActualBatteryCurrentIntegrationAh on each query; the text has three
    /// decimals in StringMgr.TheNumberFormat.
    /// </summary>
    protected void BindDa94BatteryCurrentIntegration() {
      EdBatteryCurrentIntegrationAh = new ElementData(BindedEqu, 94, CStrDcSys.BatteryCurrentIntegration, CStrGeneric.Battery, CStrGeneric.Autonomy, 
        Unit.AmpereHour, GetData, GetObjectValue, RecordMode.DisabledByDefault, "Actual value of the integration of the current, in Ampere * hour");

      string GetData() { return this.ActualBatteryCurrentIntegrationAh.ToString("F3", StringMgr.TheNumberFormat);  }
      object GetObjectValue() {return ActualBatteryCurrentIntegrationAh;}
    }
    #endregion
    #endregion

    #region ALARMS

    #region a01 DC       BUS  VOLTAGE VERY LOW
    /// <summary>
    /// The caller's rule is wrapped in ElementAlarm.ActivationRules; StdAlarmDcBusExtraLow is a
    /// ready-made rule of this kind.
    /// </summary>
    protected void BindEa01DcBusExtraLow(EntryDelegates.ActivationRules activationRule) {
      Ea01DcBusExtraLow = new ElementAlarm(this.BindedEqu, 1, CStrGeneric.VeryTooLow, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        SeverityType.Major, 1, new ElementAlarm.ActivationRules(activationRule), "The bus voltage is extra low. The alarm is set when the bus voltage is lower than the configuration parameter 'DC Bus Voltage Extra Low'. There is an hysteresis on the alarm : 'DC Bus Voltage Extra Low Hysteresis'. The alarm is not activated when DC mode is 'Battery Test'") {Fixing = ""};
    }
    /// <summary>
    /// The threshold is raised by the hysteresis while the alarm is on, so it sets below ExtraLow
    /// and clears only at or above ExtraLow + ExtraLowHyst. For example, with ExtraLow 44 and a
    /// hysteresis of 1, 43.9 sets the alarm, 44.5 keeps it, and 45.0 clears it.
    /// </summary>
    protected bool StdAlarmDcBusExtraLow() {
      float threshold = DcSysConfiguration.Vbus.ExtraLow.Value;
      if (Ea01DcBusExtraLow.IsOn) {
        threshold += DcSysConfiguration.Vbus.ExtraLowHyst.Value;
      }
      return MyDcOutput.Voltage.Value < threshold;
    }
    #endregion
    #region a02 DC BUS VOLTAGE LOW
    protected void BindEa02DcBusLow(EntryDelegates.ActivationRules activationRule) {
      Ea02DcBusLow = new ElementAlarm(this.BindedEqu, 2, CStrGeneric.TooLow, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        SeverityType.Minor, 2, new ElementAlarm.ActivationRules(activationRule), "The bus voltage is low. The alarm is set when the bus voltage is lower than the configuration parameter 'DC Bus Voltage Low'. There is an hysteresis on the alarm : 'DC Bus Voltage Low Hysteresis'") {Fixing = ""};
    }

    /// <summary>
    /// Same scheme with Low and LowHyst, applied to Ea02DcBusLow's own state, so the two low alarms
    /// keep separate hysteresis.
    /// </summary>
    protected bool StdAlarmDcBusLow() {
      float threshold = DcSysConfiguration.Vbus.Low.Value;
      if (Ea02DcBusLow.IsOn) {
        threshold += DcSysConfiguration.Vbus.LowHyst.Value;
      }
      return MyDcOutput.Voltage.Value < threshold;
    }
    #endregion

    #region a03 DC BUS VOLTAGE  HIGH
    protected void BindEa03DcBusHigh(EntryDelegates.ActivationRules activationRule) {
      Ea03DcBusHigh = new ElementAlarm(this.BindedEqu, 3, CStrGeneric.TooHigh, CStrGeneric.DCBus, CStrGeneric.Voltage, SeverityType.Minor, 2, 
        new ElementAlarm.ActivationRules(activationRule), "The bus voltage is high. The alarm is set when the bus voltage is higher than the configuration parameter 'DC Bus Voltage High'. There is an hysteresis on the alarm : 'DC Bus Voltage High Hysteresis'") {Fixing = "Check rectifiers configuration, check if batteries are present"};
    }
    /// <summary>
    /// For high alarms the hysteresis is subtracted while on. With High 57 and a hysteresis of 1,
    /// 57.1 sets the alarm, 56.5 keeps it, and the alarm clears at 56.0 or below.
    /// </summary>
    protected bool StdAlarmDcBusHigh() {
      float threshold = DcSysConfiguration.Vbus.High.Value;
      if (Ea03DcBusHigh.IsOn) {
        threshold -= DcSysConfiguration.Vbus.HighHyst.Value;
      }
      return MyDcOutput.Voltage.Value > threshold;
    }

    #endregion

    #region a04 DC BUS VOLTAGE  (VERY) HIGH
    protected void BindEa04DcBusExtraHigh(EntryDelegates.ActivationRules activationRule) {
      Ea04DcBusExtraHigh = new ElementAlarm(this.BindedEqu, 4, CStrGeneric.VeryTooHigh, CStrGeneric.DCBus, CStrGeneric.Voltage, SeverityType.Major, 1, 
        new ElementAlarm.ActivationRules(activationRule), "The bus voltage is extra high. The alarm is set when the bus voltage is higher than the configuration parameter 'DC Bus Voltage Extra High'. There is an hysteresis on the alarm : 'DC Bus Voltage Extra High Hysteresis'") {Fixing = "Check rectifiers configuration, check if batteries are present"};
    }
    /// <summary>
    /// Same as the high rule with ExtraHigh and ExtraHighHyst, based on Ea04DcBusExtraHigh's own
    /// state.
    /// </summary>
    protected bool StdAlarmDcBusExtraHigh() {
      float threshold = DcSysConfiguration.Vbus.ExtraHigh.Value;
      if (Ea04DcBusExtraHigh.IsOn) {
        threshold -= DcSysConfiguration.Vbus.ExtraHighHyst.Value;
      }
      return MyDcOutput.Voltage.Value > threshold;
    }
    #endregion

    #region a5 bus voltage sense failure

    /// <summary>
    /// The rule is supplied by the caller, and this class provides no helper for it.
    /// </summary>
    protected void BindEa05DcBusVoltageSenseFailure(EntryDelegates.ActivationRules activationRule) {
      Ea05BusVoltageSenseFailure = new ElementAlarm(BindedEqu, 5, CStrGeneric.SensorFailure, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        SeverityType.Major, 1, new ElementAlarm.ActivationRules(activationRule), "The DC bus voltage sense is defective. The DC bus voltage is unconnected or misconfigured.", 5) { Fixing="Check MCU or ADIO managing the measurement connected to DC bus"};

    }
    #endregion

    #region a06 AC Mains failure
    /// <summary>
    /// UpdateGenericStates maps this alarm to SourceState SourceMissing, and it takes precedence
    /// over alarms 7, 8 and 9.
    /// </summary>
    protected void BindEa06MainsFailure(EntryDelegates.ActivationRules activationRule) {
      Ea06MainsFailure = new ElementAlarm(BindedEqu, 6, CStrGeneric.SourceFailure, CStrGeneric.ACInputs, SeverityType.Minor, 4, new ElementAlarm.ActivationRules(activationRule), "The number of active rectifiers is equal to 0 - All the phases are down") {Fixing = "Check AC IN connections" };
    }
    #endregion
    #region A07 PARTIAL AC MAINS FAILURE
    /// <summary>
    /// In UpdateGenericStates, this alarm, like alarms 8 and 9, only turns SourceState into
    /// Warning.
    /// </summary>
    protected void BindE07MainsPartialFailure(EntryDelegates.ActivationRules activationRule) {
      Ea07PartialMainsFailure = new ElementAlarm(BindedEqu, 7, CStrGeneric.PartialSourceFailure, CStrGeneric.ACInputs, null, 
        SeverityType.Minor, 4, new ElementAlarm.ActivationRules(activationRule), 
        "The number of active rectifiers is greater than 0 and the number of rectifiers in AC failure is greater than 0.  Some rectifiers are in AC Failure. It may be caused by an open breaker, a real phase failure, or by a rectifier failure.", 10) { Fixing = "Check AC IN power feeding, AC IN breaker or the rectifier" };
    }
    #endregion

    #region a08 AC phases volatge below AC low limit
    /// <summary>
    /// The caller's rule decides when the alarm fires; Phase123LowLimit and Phase123Hysteresis are
    /// available to it, but this method does not read them.
    /// </summary>
    protected void BindE08MainsLow(EntryDelegates.ActivationRules activationRule) {
      Ea08MainsLow = new ElementAlarm(BindedEqu, 8, CStrGeneric.VoltageTooLow, CStrGeneric.ACInputs, null, 
        SeverityType.Warning, 4, new ElementAlarm.ActivationRules(activationRule), "The main voltage is low on one or more phases.  No rectifier is in AC failure.  If MCU master type is 30110, 3096 or 3048M6, an hysteresis _phase123Hysteresis is added to the voltage lower limit", 10) { Fixing = "Check AC IN" };
    }
    #endregion
    #region a09 AC phases volatge above AC high limit
    protected void BindE09MainsHigh(EntryDelegates.ActivationRules activationRule) {
      Ea09MainsHigh = new ElementAlarm(BindedEqu, 9, CStrGeneric.VoltageTooHigh, CStrGeneric.ACInputs, null, 
        SeverityType.Warning, 4, new ElementAlarm.ActivationRules(activationRule), "The main voltage is low on one or more phases.  No rectifier is in AC failure.  The alarm is only active if MCU master type is 30110, 3096 or 3048M6.  Therefore, an hysteresis _phase123Hysteresis is subtracted to the voltage lower limit.", 10) { Fixing = "Check AC IN"};
    }
    #endregion

    #region de10 One rectifier failure

    /// <summary>
    /// The rule is a local function rather than a caller's delegate, so this alarm always applies
    /// the condition below.
    /// </summary>
    protected void Bind10OneRectifierFailure() {
      Ea10OneRectifierFailure = new ElementAlarm(BindedEqu, 10, CStrGeneric.OneConverterFailure, CStrGeneric.Converters, null, 
        SeverityType.Minor, 2, OneRectifierFailureAlarmRule, "One rectifier must be replaced or is not powered correctly. The DC fail alarm of the rectifier is set. The number of rectifier with DC Failure is higher than 0, there is no mains failure, and the 'More Than One Rectifier Failure alarm is not set.'", 5) { Fixing = "Check rectifiers" };

      // Holds when at least one rectifier is DC-failed, no mains failure is live, and alarm 11 is
      // not live. With 1 failed rectifier only this rule holds; with 2, alarm 11's rule holds and
      // suppresses this one. Both alarms 6 and 11 must already be bound when this rule runs.
      bool OneRectifierFailureAlarmRule() {
        return (NumberRectDcFail.Value > 0) && 
                (Ea06MainsFailure.MyAlarmLiveState.AlarmValue() == false) && 
                (Ea11MoreThanOneRectifierFailure.MyAlarmLiveState.AlarmValue() == false);
      }
    }
    #endregion
    #region de11 More Than One Rectifier Failure
    /// <summary>
    /// Uses a local rule like alarm 10; alarm 6 must be bound before the rule is evaluated.
    /// </summary>
    protected void BindEa11MoreThanOneRectifierFailure() {
      Ea11MoreThanOneRectifierFailure = new ElementAlarm(BindedEqu, 11, CStrGeneric.MoreThanOneConverterFailure, CStrGeneric.Converters, null, 
        SeverityType.Major, 1, MoreThanOneRectifierFailureAlarmRule, "There is no mains failure and number of rectifier failures is greater than 1.", 10) { Fixing = "Check/Replace rectifiers" };

      // Needs at least two DC-failed rectifiers and no live mains failure, so a mains outage
      // suppresses both rectifier-failure alarms.
      bool MoreThanOneRectifierFailureAlarmRule() {
        return (NumberRectDcFail.Value > 1) && 
          (Ea06MainsFailure.MyAlarmLiveState.AlarmValue() == false);
      }
    }
    #endregion

    #region a12 Missing rectifiers
    #endregion

    #region de13 Battery last test failed
    #endregion

    #region a14 battery on discharge
    /// <summary>
    /// Generic binder: the discharge condition comes from the caller, for example one based on
    /// configs 36 and 37.
    /// </summary>
    public void BindEa14BatteryOnDischargeGeneric(EntryDelegates.ActivationRules activationRule) {
      Ea14BatteryOnDischarge = new ElementAlarm(BindedEqu, 14, CStrGeneric.Discharging, CStrGeneric.Battery, CStrGeneric.State, SeverityType.Minor, 3, 
        new ElementAlarm.ActivationRules(activationRule), "The battery is discharging", 5);
    }

    #endregion
  
    #region 17 lvd opened
    /// <summary>
    /// LvdState is derived from this alarm: when it is null or disabled the LVD is NotPresent,
    /// otherwise its ActualState chooses Open or Closed.
    /// </summary>
    public void BindEa17LvdOpenedGeneric(EntryDelegates.ActivationRules activationRule) {
      Ea17LvdOpened = new ElementAlarm(BindedEqu, 17, CStrDcSys.BatteryLvdRelayOpen, CStrGeneric.LowVoltageDisconnect, 
        SeverityType.Major, 3, new ElementAlarm.ActivationRules(activationRule), "The battery Low Voltage Disconnector is open");
    }

    #endregion

    #region a18 Battery Temperature High
    /// <summary>
    /// A sensor error suppresses the alarm. Otherwise it sets above TempHigh and, while on, holds
    /// above TempHigh minus the hysteresis. For example, with TempHigh 40 and a hysteresis of 5, it
    /// sets at 41, holds at 37, and clears at 35 or below.
    /// </summary>
    public bool StdAlarmBatteryTemperatureHighAlarm() {
      if (StdAlarmBatteryTemperatureSenseError()) { return false; }

      if (this.MyBattery.Temperature.Value > this.DcSysConfiguration.BatteryCfg.TempHigh.Value) {
        return true;
      }
      if (Ea18BatteryTemperatureHigh.IsOn && this.MyBattery.Temperature.Value > this.DcSysConfiguration.BatteryCfg.TempHigh.Value - this.DcSysConfiguration.BatteryCfg.TempHysteresis.Value) {
        return true;
      }
      return false;
    }
    #endregion

    #region a19 battery Temperature Low
    /// <summary>
    /// This is the mirror rule: it sets below TempLow and holds below TempLow plus the hysteresis.
    /// With TempLow 0 and a hysteresis of 5, it sets at -1, holds at 3, and clears at 5 or above.
    /// </summary>
    protected bool StdAlarmBatteryTemperatureLowAlarm() {
      if (StdAlarmBatteryTemperatureSenseError()) { return false; }

      if (this.MyBattery.Temperature.Value < this.DcSysConfiguration.BatteryCfg.TempLow.Value) {
        return true;
      }
      if (Ea19BatteryTemperatureLow.IsOn && this.MyBattery.Temperature.Value < this.DcSysConfiguration.BatteryCfg.TempLow.Value + this.DcSysConfiguration.BatteryCfg.TempHysteresis.Value) {
        return true;
      }
      return false;
    }


    #endregion

    #region a20 Battery Temperature sensor failure
    /// <summary>
    /// The caller's rule decides when the alarm fires, and StdAlarmBatteryTemperatureSenseError
    /// fits as that rule.
    /// </summary>
    public void BindEa20BatteryTemperetureSensorFailureGeneric(EntryDelegates.ActivationRules activationRule) {
      Ea20BatteryTemperatureSensorFailure = new ElementAlarm(BindedEqu, 20, CStrGeneric.SensorFailure, CStrGeneric.Battery, CStrGeneric.Temperature, 
        SeverityType.Minor, 3, new ElementAlarm.ActivationRules(activationRule), "The battery temperature sensor is not reporting possible value.") { Fixing = "Check battery sensor" };
    }
    /// <summary>
    /// A reading is in error when it is flagged invalid or is at or below -38.0; -38.0 itself
    /// counts as an error. Both temperature alarm rules check this first.
    /// </summary>
    public bool StdAlarmBatteryTemperatureSenseError() {
      if (!BatteryTemperatureIsValid) { return true; }
      if (this.MyBattery.Temperature.Value <= -38.0f) { return true; }
      return false;
    }
    #endregion

    #region a21 Ambient temperature high
    #endregion

    #region a22 Ambient temperature low
    #endregion

    #region a23 Ambiant temperature sensor failure
    #endregion

    #region a24 Humidity out of operating range
    #endregion
    #endregion ALARMS

    #region CONFIGS

    #region cf01 Bus voltage target at 25 celsius deg
    
    /// <summary>
    /// Like the other config binders, this one reads DcSysConfiguration while binding, so that
    /// field must be set before it is called.
    /// </summary>
    protected void BindCf01DcBusVotageAt25() {
      EcDcBusVotageAt25 = new ElementConfig(BindedEqu, 1, CStrDcSys.VoltageAt25DegC, CStrGeneric.DCBus, CStrGeneric.Float, 
        Unit.Volt, this.DcSysConfiguration.Vbus.Float25, "The floating dc bus voltage of the system at 25 Celsius degree");
    }
    #endregion
    #region cf02 DC Bus voltage low alarm threshold
    /// <summary>
    /// Configs 2 to 9 expose the Vbus thresholds and hysteresis values that the four bus-voltage
    /// helpers read on each evaluation, so an edit takes effect on the next rule check.
    /// </summary>
    protected void BindCf02DcBusVoltageExtraLow() {
      EcDcBusVoltageExtraLow = new ElementConfig(BindedEqu, 2, CStrGeneric.AlarmVeryLowThreshold, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        Unit.Volt, this.DcSysConfiguration.Vbus.ExtraLow, "The bus voltage under which the alarm 'DC Bus Voltage Extra Low' is set.");
    }
    #endregion
    #region cf03 DC Bus voltage low alarm thresold hysteresis
    protected void BindCf03DcBusVoltageExtraLowHyst() {
      EcDcBusVoltageExtraLowHyst = new ElementConfig(BindedEqu, 3, CStrGeneric.AlarmVeryLowHysteresis, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        Unit.Volt, this.DcSysConfiguration.Vbus.ExtraLowHyst, "The voltage hysteresis on the alarm 'DC Bus Voltage Extra Low'.");
    }
    #endregion
    #region cf04 DC Bus voltage low alarm threshold
    protected void BindCf04DcBusVoltageLow() {
      EcDcBusVoltageLow = new ElementConfig(BindedEqu, 4, CStrGeneric.AlarmLowThreshold, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        Unit.Volt, this.DcSysConfiguration.Vbus.Low, "The bus voltage under which the alarm 'DC Bus Voltage Low' is set.");
    }
    #endregion
    #region cf05 Bus voltage low alarm threshold hysteresis
    protected void BindCf05DcBusVoltageLowHyst() {
      EcDcBusVoltageLowHyst = new ElementConfig(BindedEqu, 5,CStrGeneric.AlarmLowHysteresis, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        Unit.Volt, this.DcSysConfiguration.Vbus.LowHyst, "The voltage hysteresis on the alarm 'DC Bus Voltage Low");
    }
    #endregion
    #region cf06 DC bus voltage high alarm threshold
    protected void BindCf06DcBusVoltageHigh() {
      EcDcBusVoltageHigh = new ElementConfig(BindedEqu, 6, CStrGeneric.AlarmHighThreshold, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        Unit.Volt, this.DcSysConfiguration.Vbus.High, "The bus voltage over which the alarm 'DC Bus Voltage High' is set.");
    }
    #endregion
    #region cf07 BUS VOLTAGE HIGH THRESHOLD hysteresis
    protected void BindCf07DcBusVoltageHighHyst() {
      EcDcBusVoltageHighHyst = new ElementConfig(BindedEqu, 7,CStrGeneric.AlarmHighHysteresis, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        Unit.Volt, this.DcSysConfiguration.Vbus.HighHyst, "The voltage hysteresis on the alarm 'DC Bus Voltage High");
    }
    #endregion
    #region cf08 BUS VOLTAGE VERY HIGH THRESHOLD
    protected void BindCf08DcBusVoltageExtraHigh() {
      EcDcBusVoltageExtraHigh = new ElementConfig(BindedEqu, 8, CStrGeneric.AlarmVeryHighThreshold, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        Unit.Volt, this.DcSysConfiguration.Vbus.ExtraHigh, "The bus voltage over which the alarm 'DC Bus Voltage Extra High' is set.");
    }
    #endregion
    #region cf09 DC bus voltage extra high alarm threshold hysteresis
    protected void BindCf09DcBusVoltageExtraHighHyst() {
      EcDcBusVoltageExtraHighHyst = new ElementConfig(BindedEqu, 9, CStrGeneric.AlarmVeryHighHysteresis, CStrGeneric.DCBus, CStrGeneric.Voltage, 
        Unit.Volt, this.DcSysConfiguration.Vbus.ExtraHighHyst, "The voltage hysteresis on the alarm 'DC Bus Voltage Extra High");
    }
    #endregion

    #region CF14 SYSTEM TOPOLIGIE
    /// <summary>
    /// Binds the DcSysTopology entry itself, the same object that EntDcOutputGroup.Topology
    /// exposes.
    /// </summary>
    protected void BindeCf14SystemTopology() {
      EcSysTopology = new ElementConfig(BindedEqu, 14, CStrGeneric.Topology, CStrGeneric.System, CStrGeneric.Global, 
        Unit.NoneString, this.DcSysTopology, "");
    }
    #endregion

    #region cf15 battery type
    protected void Ec15BAtteryTye() {
    }
    #endregion

    #region cf21 Temperature compensation rate
    /// <summary>
    /// Configs 21 to 23 bind the TempCompensation entries of DcSysConfiguration directly.
    /// </summary>
    protected void Ec21TemperatureCompensationSlope() {
      EcTemperatureCompensationSlope = new ElementConfig(BindedEqu, 21, CStrGeneric.Slope, CStrGeneric.Battery, CStrGeneric.TemperatureCompensation, 
        Unit.MilliVoltPerDegreeCelsius, this.DcSysConfiguration.TempCompensation.Slope, "The slope of the battery temperature compensation in mv/degree. For a 48V system, -72mV/degree is often used.");
    }
    #endregion
    #region cf22 Maximum positive temperature compensation
    protected void Ec22MaximumPositiveTemperatureCompensation() {
      EcMaximumPositiveTemperatureCompensation = new ElementConfig(BindedEqu, 22, CStrDcSys.MaximumPositiveTemperatureCompensation, CStrGeneric.Battery, CStrGeneric.TemperatureCompensation, 
        Unit.Volt, DcSysConfiguration.TempCompensation.MaxPositiveTempCompensation, "The maximal allowed positive compensation.");
    }
    #endregion
    #region cf23 maximum negative temperature compensation
    protected void Ec23MaximumNegativeTemperatureCompensation() {
      EcMaximumNegativeTemperatureCompensation = new ElementConfig(BindedEqu, 23, CStrDcSys.MaximumNegativeTemperatureCompensation, CStrGeneric.Battery, CStrGeneric.TemperatureCompensation, 
        Unit.Volt, this.DcSysConfiguration.TempCompensation.MaxNegativeTempCompensation, "The maximal allowed negative compensation.");
    }
    #endregion

    #region cf25 min number of rectif
    /// <summary>
    /// The element shares its getter, setter and backing field with Ec91, and both store their
    /// element in EcMinimalNumberOfPresentRectifiers, which holds whichever was bound last.
    /// </summary>
    protected void Ec25MinimalNumberOfPresentRectifiers() {
      EcMinimalNumberOfPresentRectifiers = new ElementConfig(BindedEqu, 25, CStrDcSys.MinimalNumberOfPresentRectifiers, CStrGeneric.Converters, CStrSensAct.AlarmParameters,
        Unit.NoneNumber, GetConfig, SetConfig, "The minimal number of rectifier which must be present. If there is less present "
        + "rectifiers, the alarm 'Missing Rectifiers' is set.", SomeFunctions.Range(0, 100, 0));

      string GetConfig() {
        return ConfMinimalNumberOfRectifiers.ToString(StringMgr.TheCultureInfo); 
      }
      // Parses the text and writes it into the field only if it is in 0 to 100; the parse result
      // is converted to a SetValueCode by ProxyEquipment.TrySet.
      SetValueCode SetConfig(string value) {
        return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this.ConfMinimalNumberOfRectifiers, 0, 100));
      }
    }
    #endregion

    #region cf30 Number of battery string
    /// <summary>
    /// The range is 0 to 4 with a default of 1, and the value shown is always the live size of
    /// DicoOfBattery.
    /// </summary>
    protected void Ec30NumberOfBatteryString() {
      new ElementConfig(BindedEqu, 30, CStrGeneric.NumberOfString, CStrGeneric.Battery, null, 
        Unit.None, GetConfig, SetConfig, "This is the number of battery string you want to monitor. If you have a battery, it must be set to at least 1. If not, the battery features like the battery temperature compensation won't be enabled. You are able to specify current limitation globally at the dc system level, and string by string at the battery level.", 
        SomeFunctions.Range(0, 4, 1));

      // Reports the number of battery strings currently in the system's dictionary, not a stored
      // setting.
      string GetConfig() {
        return this.MyDcSystem.DicoOfBattery.Count.ToString(StringMgr.TheCultureInfo); }

      // Accepts 0 to 4. The setter only adds strings, numbered from Count + 1. A value below the
      // current count creates nothing and returns BadArgument.
      SetValueCode SetConfig(string value) {
        uint t = 0;
        if (SomeFunctions.TryParseAndWriteUInt(value, ref t, 0, 4)) {
          // The loop ends only as each pass grows DicoOfBattery.Count. For example, with 1 string
          // and a requested 3, strings 2 and 3 are created and bound, and the result is Ok;
          // requesting 1 creates nothing and also returns Ok.
          while (t > this.MyDcSystem.DicoOfBattery.Count) {
            var b = BatteryString.CreateOrGetFromDeviceInventory(CompasGlobals, this.MyDcSystem, (uint)this.MyDcSystem.DicoOfBattery.Count + 1, 0);
            ProxyBatteryStringV1.BindWithBatteryString(b, false, true);
          }
          return t < this.MyDcSystem.DicoOfBattery.Count ? SetValueCode.BadArgument : SetValueCode.Ok;
        }
        return SetValueCode.BadArgument;
      }
    }

    #endregion

    #region cf31 Charge current limt
    /// <summary>
    /// Binds ChLim1, the global charge limit for the sum of all strings.
    /// </summary>
    protected void Ec31BatteryChargeCurrentLimit() {
      EcBatteryChargeCurrentLimit = new ElementConfig(BindedEqu, 31, CStrGeneric.CurrentLimit, CStrGeneric.Battery, CStrGeneric.Charge, 
        Unit.Ampere, this.DcSysConfiguration.BatteryCfg.ChLim1, "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10. This limitation applies to the sum of the battery current strings. It is also possible to specify a limitation by string in the Battery Equipment");
    }
    #endregion

    /// <summary>
    /// The range offered is taken from the Capacity entry's minimum, maximum and current value at
    /// the time of binding; later edits to those do not update the range.
    /// </summary>
    protected void Ec32BatteryStringCapacity() {
      EcBatteryStringCapacity = new ElementConfig(BindedEqu, 32, CStrGeneric.StringCapacity, CStrGeneric.Battery, null, 
        Unit.AmpereHour, GetConfig, SetConfig, "The battery capacity in Ah.",
        SomeFunctions.Range(DcSysConfiguration.BatteryCfg.Capacity.Min, DcSysConfiguration.BatteryCfg.Capacity.Max, DcSysConfiguration.BatteryCfg.Capacity.Value));

      // Shows the total capacity summed by the DcSystem, not the Capacity config entry.
      string GetConfig() {
        return this.MyDcSystem.GetTotalBatteryCapacity().ToString(StringMgr.TheCultureInfo); }

      // A value outside Capacity's minimum and maximum returns BadArgument. Otherwise the result
      // of SetTotalBatteryCapacityIfOnlyOne is turned into a code by ProxyEquipment.TrySet.
      SetValueCode SetConfig(string value) {
        float capacity = 0;
        if (SomeFunctions.TryParseAndWriteFloat(value, ref capacity, this.DcSysConfiguration.BatteryCfg.Capacity.Min, this.DcSysConfiguration.BatteryCfg.Capacity.Max)) {
          return ProxyEquipment.TrySet(this.MyDcSystem.SetTotalBatteryCapacityIfOnlyOne(capacity));
        }
        return SetValueCode.BadArgument;
      }
    }

    #region cf33 Temperature low threshold
    protected void Ec33BatteryTemperatureLow() {
      EcBatteryTemperatureLow = new ElementConfig(BindedEqu, 33, CStrGeneric.AlarmLowThreshold, CStrGeneric.Battery, CStrGeneric.Temperature, 
        Unit.DegreeCelsius, this.DcSysConfiguration.BatteryCfg.TempLow, "The temperature under which the alarm 'Battery Temperature Too Low' must be set.");
    }
    #endregion
    
    #region cf34 Temperature high threshold
    protected void Ec34BatteryTemperatureHigh() {
      EcBatteryTemperatureHigh = new ElementConfig(BindedEqu, 34, CStrGeneric.AlarmHighThreshold, CStrGeneric.Battery, CStrGeneric.Temperature, 
        Unit.DegreeCelsius, this.DcSysConfiguration.BatteryCfg.TempHigh, "The temperature over which the alarm 'Battery Temperature Too High' must be set.");
    }
    #endregion
    #region cf35 Temperature threshold hysteresis
    protected void Ec35BatteryTemperatureHysteresis() {
      EcBatteryTemperatureHysteresis = new ElementConfig(BindedEqu, 35, CStrGeneric.AlarmHysteresis, CStrGeneric.Battery, CStrGeneric.Temperature, 
        Unit.DegreeCelsius, this.DcSysConfiguration.BatteryCfg.TempHysteresis, "The hysteresis on the 'Battery Temperature Too High' and 'Battery Temperature Too Low' alarms.");
    }
    #endregion

    #region cf36 minimal current fordischarging alarm
    protected void Ec36MinimalCurrentForDischargingAlarm() {
      EcMinimalCurrentForDischargingAlarm = new ElementConfig(BindedEqu, 36, CStrDcSys.MinimalCurrentForDischargingAlarm, CStrGeneric.Battery, CStrSensAct.AlarmParameters, 
        Unit.Ampere, this.DcSysConfiguration.BatteryCfg.IsDischargingCurrent, "The minimal discharging current to set the 'Battery On Discharge' alarm.");
    }
    #endregion
    #region cf37 Current threshold hysteresis for discharging alarm
    protected void Ec37CurrentHysteresisForDischargingAlarm() {
      EcCurrentHysteresisForDischargingAlarm = new ElementConfig(BindedEqu, 37, CStrDcSys.CurrentHysteresisForDischargingAlarm, CStrGeneric.Battery, CStrSensAct.AlarmParameters, 
        Unit.Ampere, this.DcSysConfiguration.BatteryCfg.IsDischargingCurrentHyst, "The hysteresis on the 'Battery On Discharge' alarm.");
    }
    #endregion
    #region cf38 Peukert Number
    /// <summary>
    /// Binds the Peukert number, which UpdateCurrentIntegrationInfo passes to the current analyser
    /// on each refresh.
    /// </summary>
    protected void Ec38PeukertNumber() {
      EcPeukertNumber = new ElementConfig(BindedEqu, 38, CStrGeneric.PeukertNumber, CStrGeneric.Battery, CStrGeneric.Autonomy, 
        Unit.NoneString, this.DcSysConfiguration.BatteryCfg.PeukertNumber, "The Peukert number relates to the internal resistance of a battery and provides an indication of the expected capacity. The ideal number is 1. This value can be calculated with the formula: (ln(t2)-ln(t1))/(ln(i1)-ln(i2)) where tx is the autonomy in hours at a constant discharge current of ix Amps. Often, we use t1 = 1h and t2 = 10h");
      // The wizard argument is built from the equipment's full path, "/config_table/" and the
      // element Id, so it must run after the element exists.
      EcPeukertNumber.Wizard = new WizardInfo(HtmlV2Wizards.WizardPages.PeukertCalculation, "onclick=" + EcPeukertNumber.Equip.FullPath + "/config_table/" + EcPeukertNumber.Id);
    }
    #endregion
    #region cf39 Max depth of discharge
    /// <summary>
    /// MaxDepthOfDischarge is also passed to the analyser in UpdateCurrentIntegrationInfo, so it
    /// changes the computed autonomy.
    /// </summary>
    protected void Ec39MaxDepthOfDischargeForAutonomyEstimation() {
      new ElementConfig(BindedEqu, 39, CStrDcSys.MaxDepthOfDischargeForEstimation, CStrGeneric.Battery, CStrGeneric.Autonomy, 
        Unit.NoneNumber, this.DcSysConfiguration.BatteryCfg.MaxDepthOfDischarge, "It is generally recommended to discharge maximum 60% of the battery capacity to enhance battery lifetime. By default, 100% is used for autonomy calculation. This parameter can also be used to take into account the age of the battery");
  }
    #endregion

    #region cf69 Battery test type
    /// <summary>
    /// Configs 69 to 79 bind entries of MyConfigTestBat, and most of them pass LicInfo.Battery.
    /// </summary>
    protected void Ec69BatteryTestType() {
      EcBatteryTestType = new ElementConfig(BindedEqu, 69, CStrGeneric.Type, CStrGeneric.Battery, CStrGeneric.Test,
        Unit.NoneStringEnum, DcSysConfiguration.MyConfigTestBat.TestType, "Type of the battery test: "
        + "<br> Capacity based: The battery must give the requested capacity before falling lower than a value "
        + "<br>Time Based: The battery must sustain a defined load during a defined time.", LicInfo.Battery);
    }
    #endregion
    protected void Ec70BatteryTestEndVoltage() {
      EcBatteryTestEndVoltage = new ElementConfig(BindedEqu, 70, CStrGeneric.EndVoltage, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Volt, this.DcSysConfiguration.MyConfigTestBat.EndVoltage, "The voltage at which any battery test must be stopped. This value has to be higher than the LVD Disconnect voltage (CF10)", LicInfo.Battery);
    }
    protected void Ec71BatteryTestDischargeRatio() {
      EcBatteryTestDischargeRatio = new ElementConfig(BindedEqu, 71, CStrGeneric.DischargeRatio, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Percent, this.DcSysConfiguration.MyConfigTestBat.DischargeRatioCapacity, "The ratio of the battery capacity to discharge. If 30 is set, 30% of the battery will be discharged during the test", LicInfo.Battery);
    }
    /// <summary>
    /// A value of 0 turns off automatic test starts, while manual start and force stay possible.
    /// </summary>
    protected void Ec72BatteryTestInterval() {
      EcBatteryTestInterval = new ElementConfig(BindedEqu, 72, CStrGeneric.Interval, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Day, this.DcSysConfiguration.MyConfigTestBat.DaysPeriod, 
        "The number of days between two automatically started battery test. If this parameter is set to 0, the battery test is not started "
        +"automatically. The user can remotely or locally start or force this test.", LicInfo.Battery);
    }

    protected void Ec73BatteryTestDischargeCurrent() {
      EcBatteryTestDischargeCurrent = new ElementConfig(BindedEqu, 73, CStrGeneric.DischargeCurrent, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Ampere, this.DcSysConfiguration.MyConfigTestBat.DischargeCurrent,
        "The current at which the battery must be discharged during a battery test. The monitoring regulates "
          + "the bus voltage in order to satisfy this condition. The load current must be of course higher than this parameter.", LicInfo.Battery);
    }
    protected void Ec74BatteryTestMinimalDischargeCurrent() {
      EcBatteryTestMinimalDischargeCurrent = new ElementConfig(BindedEqu, 74, CStrGeneric.MinimalDischargeCurrent, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Ampere, this.DcSysConfiguration.MyConfigTestBat.DischargeCurrentMin, 
        "The battery current under which the battery test must be stopped because the load is too low.", LicInfo.Battery);
    }
    protected void Ec75BatteryTestTimeOut() {
      EcBatteryTestTimeOut = new ElementConfig(BindedEqu, 75, CStrGeneric.Duration, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Minute, this.DcSysConfiguration.MyConfigTestBat.TimeOutInMinutes, "The timeout in minute after which the battery test must be stopped.", LicInfo.Battery);
    }
    protected void Ec76BatteryTestRequiredMinutesWithoutMainsFailure() {
      EcBatteryTestRequiredMinutesWithoutMainsFailure = new ElementConfig(BindedEqu, 76, CStrGeneric.RequestedMinutesWithoutMainsFailure, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Minute, this.DcSysConfiguration.MyConfigTestBat.OnlyAfterNoACfailMinutes, 
        "The minimal time in minute without mains failure in order to allow a battery start. This parameter is not taken into account when the battery test is forced.", LicInfo.Battery);
    }
    protected void Ec77BatteryTestScheduler() {
      // Get and set go through local functions, and two empty strings are passed as the last
      // arguments.
      EcBatteryTestScheduler = new ElementConfig(BindedEqu, 77, CStrGeneric.SchedulerCronRule, CStrGeneric.Battery, CStrGeneric.Test, Unit.NoneString,
        GetConfig, SetConfig, "", "");
      // The wizard link is the parent path plus the relative path plus "/config_table/config/"
      // plus the element Id.
      EcBatteryTestScheduler.Wizard = new WizardInfo(HtmlV2Wizards.WizardPages.CronRuleWizard, 
        "cron_element=" + this.BindedEqu.ParentPath + this.BindedEqu.GetRelPath()  + "/config_table/config/" + EcBatteryTestScheduler.Id
        );

      string GetConfig() {
        return DcSysConfiguration.MyConfigTestBat.CronRule;
      }
      // The value is rejected with InvalidData when SetCronRule returns false; otherwise the
      // result is Ok.
      SetValueCode SetConfig(string value) {
        return !DcSysConfiguration.MyConfigTestBat.SetCronRule(value) ? SetValueCode.InvalidData : SetValueCode.Ok;
      }
    }

    /// <summary>
    /// The value is a number of minutes; the element's help text describes its effect on bus-low
    /// alarms during and after a test.
    /// </summary>
    protected void Ec78BatteryDisableBusLowAlarms() {
      EcBatteryDisableBusLowAlarms = new ElementConfig(BindedEqu, 78, CStrGeneric.DisableLowVoltageAlarms, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Minute, DcSysConfiguration.MyConfigTestBat.DisableAlarmLowVoltageDuringTestAndForMinutesAfter, "Allow to disable the alarms AL1 and AL2 during a battery test if value >0. Settings 15 means disabling for 15 minutes after the battery test end, to avoid alarms during recharge also");
    }

    protected void Ec79BatteryTestMinimalDischargeCurrent() {
      EcBatteryTestMinimalDischargeCurrentTimeout = new ElementConfig(BindedEqu, 79, CStrGeneric.MinimalDischargeCurrentTimeout, CStrGeneric.Battery, CStrGeneric.Test, 
        Unit.Second, DcSysConfiguration.MyConfigTestBat.DischargeCurrentMinTimeoutSecond, 
        "The timeout for battery current under which the battery test must be stopped because the load is too low.", LicInfo.Battery);
    }

    #region cf91 min number of rectif
    /// <summary>
    /// This is the same configuration as Ec25 under number 91, writing the same
    /// ConfMinimalNumberOfRectifiers field and the same handle.
    /// </summary>
    protected void Ec91MinimalNumberOfPresentRectifiers() {
      EcMinimalNumberOfPresentRectifiers = new ElementConfig(BindedEqu, 91, CStrDcSys.MinimalNumberOfPresentRectifiers, CStrGeneric.Converters, CStrSensAct.AlarmParameters,
        Unit.NoneNumber, GetConfig, SetConfig, "The minimal number of rectifier which must be present. If there is less present "
        + "rectifiers, the alarm 'Missing Rectifiers' is set.", SomeFunctions.Range(0, 100, 0));

      string GetConfig() {
        return ConfMinimalNumberOfRectifiers.ToString(StringMgr.TheCultureInfo); 
      }
      SetValueCode SetConfig(string value) {
        return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this.ConfMinimalNumberOfRectifiers, 0, 100));
      }
    }
    #endregion
    #endregion


    #region de91 Average Output Voltage
    #endregion
    #region CF131 WorstRectDCOutputCurrent
    #endregion
    #region CF132 WorstRectDCOutputVoltage
    #endregion
    #region CF133 WorstRectDCOutputPower
    #endregion
    #region cf141 AC voltage low threshold
    /// <summary>
    /// Configs 141 to 143 bind the Phase123 entries created in the constructor.
    /// </summary>
    protected void BindCf141AcVoltageLow() {
      new ElementConfig(this.BindedEqu, 141, CStrDcSys.ACVoltageLow, CStrGeneric.ACInputs, null, Unit.Volt, this.Phase123LowLimit, 
        "The AC voltage under which the alarm AC Low is set.");
    }
    #endregion

    #region cf142 AC voltage high threshold
    protected void BindCf142AcVoltageHigh() {
      new ElementConfig(this.BindedEqu, 142, CStrDcSys.ACVoltageHigh, CStrGeneric.ACInputs, null, Unit.Volt, this.Phase123HighLimit, 
        "The AC voltage over which the alarm AC High is set.");
    }
    #endregion

    #region cf143 AC voltage threshold hysteresis
    protected void BindCf143AcVoltageHysteris() {
      new ElementConfig(this.BindedEqu, 143, CStrDcSys.ACVoltageHysteris, CStrGeneric.ACInputs, null, Unit.Volt, this.Phase123Hysteresis, 
        "The AC voltage hysteresis on alarms AC High and AC Low.");
    }
    #endregion

    #region CF151 Bus Voltage variable pointer
    /// <summary>
    /// Binds EvalBusVoltage as it stands; the constructor does not create it.
    /// </summary>
    protected void BindCf151BusVoltageVariablePointer() {
      new ElementConfig(this.BindedEqu, 151, CStrDcSys.BusVoltageVariablePointer, CStrDcSys.AlternateRegulationPointerSettings, null, Unit.None, this.EvalBusVoltage, 
        "PLC Pointer to variable related to Bus Voltage");
    }
    #endregion
    #region CF152 Battery Temperature variable pointer
    protected void BindCf152BatteryTemperatureVariablePointer() {
      new ElementConfig(this.BindedEqu, 152, CStrDcSys.BatteryTemperatureVariablePointer, CStrDcSys.AlternateRegulationPointerSettings, null, Unit.None, this.EvalBatTemperature, 
        "PLC Pointer to variable related to Battery Temperature");
    }
    #endregion

    #region de3002 Voltage generic config from address

    #endregion

    #region de3003 Current Generic from address

    #endregion

    #region de3004 temperature generic from address

    #endregion

    /// <summary>
    /// Writes to the console only in Pc mode, but always sends the message to the regulation debug
    /// log.
    /// </summary>
    internal void DebugMsgRegulation(string msg) {
      if (PlatformMgr.CompasMode == CompasMode.Pc) {
        Console.WriteLine(msg);
      }
      CompasGlobals.LogMgr.LogStringsRegulation.Debug(msg);
    }

    /// <summary>
    /// Creating a new wait restarts the ten-second span from now.
    /// </summary>
    protected void ResetWaitTimeoutBatteryIntegration() {
      this.WaitTimeoutBatteryIntegration = new WaitForTicks(TimeSpan.FromSeconds(10));
    }
    

    #region Getters / Setters / Setups

    /// <summary>
    /// Reanalyses the recorded battery current from startTime and updates the integration, state of
    /// charge and autonomy fields together. The battery current element (data 61) must already be
    /// bound.
    /// </summary>
    public virtual void UpdateCurrentIntegrationInfo(DateTime startTime) {
      if (this.TempEBatCurAnalyser == null) {
        // The analyser is bound to this record once, and later calls reuse it.
        this.TempEBatCurAnalyser = new ElementBatteryCurrentAnalyser(EdBatteryCurrent.TheElementDataRecord); 
      }

      // The minute figure is taken from the record itself and handed to Refresh as its last
      // argument.
      var minutes = EdBatteryCurrent.TheElementDataRecord.GetMinuteEquivalentOfLastSecondsSincLastShift();

      // Passes the total string capacity, the Peukert number and the maximum depth of discharge as
      // they stand at this call, so config changes apply from the next refresh.
      TempEBatCurAnalyser.Refresh(startTime, MyDcSystem.GetTotalBatteryCapacity(), DcSysConfiguration.BatteryCfg.PeukertNumber.Value, DcSysConfiguration.BatteryCfg.MaxDepthOfDischarge.Value, minutes);

      // A summary is logged on every call, not only when values change.
      CompasGlobals.LogMgr.LogStringsBattery.Notice(TempEBatCurAnalyser.GetSummary());
      this.ActualBatteryCurrentIntegrationAMinutes = TempEBatCurAnalyser.DischargedAminutes;
      // Converts ampere-minutes to ampere-hours; for example, 1200 A·min gives 20 Ah.
      this.ActualBatteryCurrentIntegrationAh = this.ActualBatteryCurrentIntegrationAMinutes / 60;
      this.BatteryStateOfCharge.Value = TempEBatCurAnalyser.CalculatedSoc;
      // Autonomy is evaluated at the present load current, so it moves with the load even between
      // refreshes of the analyser.
      this.CalculatedMinutesAutonomy.Value = TempEBatCurAnalyser.GetAutonomyInMinutesAt(MyDcOutput.CurrentLoad.Value);
    }

    #endregion

    /// <summary>
    /// The cached tick difference is divided by 1000 to give seconds; a difference of 90000 gives
    /// 90 s. Data 3 divides this again by 60 to show minutes.
    /// </summary>
    protected float TimeSinceLastModeChangeInSeconds {
      get {
        var msTimeSinceLastModeChange = (TimeMgr.CachedTickCount - this.TickstampLastModeChange);
        return msTimeSinceLastModeChange / 1000f;
      }
    }

    #region IO of Any Converters
    /// <summary>
    /// IO
    /// </summary>
    public IConvertersState ConvertersState { get { return this.ConverterStates; } }
    /// <summary>
    /// DcOutput
    /// </summary>
    public IDcOutputGroup ConvertersDcOutput { get { return this.EntDcOutputGroup; } }


    /// <summary>
    /// The AC average is returned when no rectifier is present or when at least one present
    /// rectifier lacks a DC input; otherwise the result is null. For example, with 4 present and 4
    /// on DC the result is null, but with 4 present and 1 on DC the entry is returned.
    /// </summary>
    public IEntryFloat ConvertersAcInputVoltageAverage {
      get { return (this.NumberRectPresent.Value == 0) || (this.NumberRectPresent.Value > this.NumberRectWithDcInput.Value) ? this.AverageAcMainsVoltage : null; } 
    }

    /// <summary>
    /// Uses the same test as the AC voltage average, so the AC voltage and the AC port state are
    /// present or null together.
    /// </summary>
    public IEntryEnum<EPortState> AcInputPortState {
      get { return (this.NumberRectPresent.Value == 0) || (this.NumberRectPresent.Value > this.NumberRectWithDcInput.Value) ? this.SourceState : null; } 
    }

    /// <summary>
    /// Non-null as soon as any rectifier has a DC input, so a mixed system exposes both the AC and
    /// DC inputs, and both return the same SourceState.
    /// </summary>
    public IEntryFloat ConvertersDcInputVoltageAverage {
      get { return this.NumberRectWithDcInput.Value > 0 ? this.AverageDcMainsVoltage : null; }
    }
    public IEntryEnum<EPortState> DcInputPortState {
      get { return this.NumberRectWithDcInput.Value > 0 ? this.SourceState : null; }
    }
    #endregion

    #region Generic States for RECT
    /// <summary>
    /// Treats an unbound alarm as off, which lets UpdateGenericStates run whatever subset of alarms
    /// was bound.
    /// </summary>
    bool AlarmIsSet(ElementAlarm ea) {
      return ea != null && ea.IsOn;
    }
    /// <summary>
    /// Each flag selects one group of states to recompute, and an unselected group keeps its last
    /// value.
    /// </summary>
    public void UpdateGenericStates(bool lvd, bool battery, bool acIn, bool dcOut) {
      #region LVD
      // An unbound or disabled LVD alarm means no LVD; otherwise the alarm's ActualState chooses
      // Open or Closed.
      if (lvd) {
        if (Ea17LvdOpened == null || Ea17LvdOpened.Disabled) {
          this.LvdState.Value = ELvdState.NotPresent;
        } else if (Ea17LvdOpened.ActualState) {
          this.LvdState.Value = ELvdState.Open;
        } else {
          this.LvdState.Value = ELvdState.Closed;
        }
      }
      #endregion LVD

      #region AcInput
      // Mains failure has priority: SourceMissing is set even if a low, high or partial alarm is
      // also on.
      if (acIn) {
        if (AlarmIsSet(Ea06MainsFailure)) { 
          this.SourceState.Value = EPortState.SourceMissing; 
        } else if (AlarmIsSet(Ea08MainsLow) || AlarmIsSet(Ea09MainsHigh) || AlarmIsSet(Ea07PartialMainsFailure)) {
          this.SourceState.Value = EPortState.Warning; //Alarm any of 6, 8, 7
        } else {this.SourceState.Value = EPortState.Ok;}
      }
      #endregion

      #region Battery state
      // Reads LvdState, so when lvd is also true it uses the value just computed above; with lvd
      // false it uses the previous one. A closed or absent LVD derives the state from the mode, an
      // open one gives Disconnected.
      if (battery) {
        if (this.LvdState.Value == ELvdState.Closed || LvdState.Value == ELvdState.NotPresent) {
          switch (this.MyDcMode.Value) {
            case EDcOperatingMode.Boost: BatteryState.Value = EBatteryState.Charge; break;
            case EDcOperatingMode.Float: BatteryState.Value = EBatteryState.Charge; break;
            case EDcOperatingMode.MainsFailure: BatteryState.Value = EBatteryState.Discharge; break;
            case EDcOperatingMode.Safe: BatteryState.Value = EBatteryState.Unknown; break;
            case EDcOperatingMode.Test: BatteryState.Value = EBatteryState.Discharge; break;
            // A mode not listed above leaves BatteryState unchanged.
            default:
              break;
          }
        }
        else if (LvdState.Value == ELvdState.Open) { BatteryState.Value = EBatteryState.Disconnected; }
        else if(LvdState.Value == ELvdState.Unknown) {BatteryState.Value = EBatteryState.Unknown;}
      }
      #endregion

      #region DcOutputPortState
      // Any one of the four bus-voltage alarms gives Warning, and there is no separate state for
      // the extra levels.
      if (dcOut) {
        if(AlarmIsSet(Ea01DcBusExtraLow) || AlarmIsSet(Ea02DcBusLow) 
          || AlarmIsSet(Ea03DcBusHigh) ||   AlarmIsSet(Ea04DcBusExtraHigh)) {
          this.DcBusState.Value = EPortState.Warning;
        } else {this.DcBusState.Value = EPortState.Ok;}                
      }
      #endregion
    }
    #endregion

    /// <summary>
    /// Returns this object itself, typed as ISystem.
    /// </summary>
    public ISystem SystemInterface { get { return this; } }  

    /// <summary>
    /// Holds the DC output entries and exposes some of them through IDcOutputGroup. The rescue,
    /// per-phase and nominal entries are not part of the interface.
    /// </summary>
    public class DcOutput : IDcOutputGroup {
      #region CLASS
      public readonly EntFloatF1 Voltage;
      public readonly EntFloatF1 Current;
      public readonly EntFloatF1 CurrentMax;
      public readonly EntFloatF1 Power;
      public readonly EntFloatF1 PowerMax;
      public readonly EntFloatF1 PowerLoad;
      public readonly EntFloatF1 CurrentLoad;

      public readonly EntFloatF1 RescueCurrent;
      public readonly EntFloatF1 RescueCurrentMax;
      public readonly EntFloatF1 RescuePower;
      public readonly EntFloatF1 RescuePowerMax;

      public readonly EntFloatF1 CurrentPhase0;
      public readonly EntFloatF1 CurrentPhase1;
      public readonly EntFloatF1 CurrentPhase2;
      public readonly EntFloatF1 CurrentPhase3;
      public readonly EntFloatF1 CurrentMaxNominal;
      public readonly EntFloatF1 CurrentMaxNominalOnlyActive;

      public readonly EntFloatF1 PowerPhase0;
      public readonly EntFloatF1 PowerPhase1;
      public readonly EntFloatF1 PowerPhase2;
      public readonly EntFloatF1 PowerPhase3;
      public readonly EntFloatF1 PowerMaxNominal;

      public EntStringEnum<EPortState> GlobalState;

      #endregion
      #region PROPERTIES
      /// <summary>
      /// DcOutputInstalledPowerW and DcOutputAvailablePowerW both return PowerMax, so they always
      /// report the same value.
      /// </summary>
      public IEntryEnum<EPortState> DcOutputPortState { get { return GlobalState; } }
      public IEntryFloat DcOutputVoltage { get { return Voltage; } }
      public IEntryFloat DcOutputCurrent { get { return Current; } }
      public IEntryFloat DcOutputPowerW { get { return Power; } }
      public IEntryFloat DcOutputInstalledPowerW { get { return PowerMax; } }
      public IEntryFloat DcOutputAvailablePowerW { get { return PowerMax; } }
      #endregion PROPERTIES
      /// <summary>
      /// Every entry is created here and GlobalState starts at Ok; the readonly fields cannot be
      /// replaced later.
      /// </summary>
      public DcOutput() {
        Voltage = new EntFloatF1();
        Current = new EntFloatF1();
        CurrentMax = new EntFloatF1();
        Power = new EntFloatF1();
        PowerMax = new EntFloatF1();
        PowerLoad = new EntFloatF1();
        CurrentLoad = new EntFloatF1();
        RescueCurrent = new EntFloatF1();
        RescueCurrentMax = new EntFloatF1();
        RescuePower = new EntFloatF1();
        RescuePowerMax = new EntFloatF1();

        CurrentPhase0 = new EntFloatF1();
        CurrentPhase1 = new EntFloatF1();
        CurrentPhase2 = new EntFloatF1();
        CurrentPhase3 = new EntFloatF1();
        CurrentMaxNominal = new EntFloatF1();
        CurrentMaxNominalOnlyActive = new EntFloatF1();

        PowerPhase0 = new EntFloatF1();
        PowerPhase1 = new EntFloatF1();
        PowerPhase2 = new EntFloatF1();
        PowerPhase3 = new EntFloatF1();
        PowerMaxNominal = new EntFloatF1();

        GlobalState = new EntStringEnum<EPortState>(EPortState.Ok, EnumHelper.DicoEPortState);
      }
    }
    /// <summary>
    /// Holds the battery measurement entries, the LVD control flags, the per-string currents and
    /// the impedance test results.
    /// </summary>
    public class Battery {
      public readonly EntFloatF1 Current;
      public readonly EntFloatF1 Power;
      public readonly EntFloatF1 Temperature;
      /// <summary>
      /// Backing field for ForceOpenLvd; the property setter also records the time of each
      /// assignment.
      /// </summary>
      bool _forceOpenLvd;
      public int TickLastForceOpen;
      public bool MustOpenLvd;
      public bool MustUnlockLvd;
      public uint NumberOfString;
      public readonly EntFloatF1 CurrentString1;
      public readonly EntFloatF1 CurrentString2;
      public readonly EntFloatF1 CurrentString3;

      public readonly Devices.CanOpen.Landatra.Dc.ProxyDcSystemRectCar.BatteryCustomStatusCalnora BatteryCustomStatus; //0x4740
      public readonly EntStringEnum<BatteryImpedanceTestState> ImpedanceState;  //4672
      public readonly EntInt Impedance; // 4667
      public readonly EntFloat ImpedanceSoH; // 4670

      #region Constructors etc

      public Battery() {
        this.Current = new EntFloatF1();
        this.Power = new EntFloatF1();
        this.Temperature = new EntFloatF1();
        this.CurrentString1 = new EntFloatF1();
        this.CurrentString2 = new EntFloatF1();
        this.CurrentString3 = new EntFloatF1();
        BatteryCustomStatus = new Devices.CanOpen.Landatra.Dc.ProxyDcSystemRectCar.BatteryCustomStatusCalnora();
        // Impedance state starts at NeverTested and uses DicoEnumBattImpedanceTestState for its
        // text.
        ImpedanceState = new EntStringEnum<BatteryImpedanceTestState>(BatteryImpedanceTestState.NeverTested, DicoEnumBattImpedanceTestState);
        Impedance = new EntInt();
        ImpedanceSoH = new EntFloat("F1");

      }
      /// <summary>
      /// Each assignment, including one that repeats the current value, sets TickLastForceOpen to
      /// the current cached tick.
      /// </summary>
      public bool ForceOpenLvd {
        get { return this._forceOpenLvd; }
        set {
          // The tick is stored before the flag changes, so TickLastForceOpen marks the latest
          // write whether it opens or releases.
          TickLastForceOpen = TimeMgr.CachedTickCount;
          this._forceOpenLvd = value;
          
        }
      }


      #endregion
    }
  }
}
