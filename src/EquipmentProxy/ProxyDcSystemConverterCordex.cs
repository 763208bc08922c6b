/*
 * Fronts one DC converter system: it registers the system's alarms, data points and configuration
 * entries against the bound equipment, keeps summed statistics for the converters in
 * DicoOfConverters, and runs voltage regulation and load sharing over CAN. The Init* overrides
 * build the tables. Each ElementAlarm, ElementData and ElementConfig gets delegates into this
 * class that read or write GroupLiveData, _output or the SysModel settings. RefreshSlow first
 * recomputes the group counts and the load voltage and current from their source expressions, then
 * hands the setpoint, the load voltage and the current-limit ratio to the
 * LoadshareAndVoltageregulate object. That object calls back the private senders and
 * GetMinMaxAverage, which broadcast eight-byte PDOs on CAN channel 0 and read the captured
 * converter currents.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Can;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Strings;
using ZalmeMex.ExpressionEvaluation;

using System.Runtime.CompilerServices;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanBus;

namespace ZalmeMex.EquipmentProxy
    {
    using CStr = ZalmeMex.Strings.CStr;

    /// <summary>
    /// One instance wraps one DCSystemConverter, which is also passed to the base class. It
    /// rebuilds its per-converter totals on every slow refresh, and its alarm and data getters read
    /// only those stored totals, never the converters directly.
    /// </summary>
    public class ProxyDcSystemConverterCordex : ProxyEquipment
        {
        /// <summary>
        /// The wrapped system. DicoOfConverters reads its dictionary, and new converters are
        /// created against it, so every converter lookup in this class goes through this object.
        /// </summary>
        DCSystemConverter MyDCSystem;

        /// <summary>
        /// Keyed by the equipment IDs that GetEquipmentID hands out, which are the lowest free
        /// number counting up from 1. Each converter entry carries its own proxy, which this class
        /// reads for comms, activity and CAN values.
        /// </summary>
        public Dictionary<uint, ZalmeMex.Equipments.Converter> DicoOfConverters
            {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return MyDCSystem.DicoOfConverters; }
            }

        /// <summary>
        /// Holds the live settings together with their Min and Max bounds, starting from the
        /// DCConverterSystem48To24 preset. Every configuration getter and setter, every alarm
        /// threshold and the regulator setpoint read or write this one model.
        /// </summary>
        DCConverterSystemModel SysModel = DCConverterSystemModel.DCConverterSystem48To24;

        /// <summary>
        /// Built in the constructor with four callbacks into this class and driven once per
        /// RefreshSlow. It acts on the converters only through those callbacks.
        /// </summary>
        LoadshareAndVoltageregulate m_RegulateAndLoadsharing;

        /// <summary>
        /// A float paired with a validity flag. GetFloatExpressionResult sets valid false and value
        /// 0 when evaluation gives NaN or throws.
        /// </summary>
        public struct FloatValue
            {
            public bool valid;
            public float value;
            }

        /// <summary>
        /// Load voltage and load current as they were last evaluated from the configured source
        /// expressions.
        /// </summary>
        struct ConverterSystemLiveData
            {
            public FloatValue LoadVoltage;
            public FloatValue LoadCurrent;
            }

        /// <summary>
        /// Written at the end of each UpdateAndCalculateDcSystemVariables pass. The alarm checks
        /// and text getters read only its value fields, not the valid flags.
        /// </summary>
        ConverterSystemLiveData _output = new ConverterSystemLiveData();

        /// <summary>
        /// Registered under data IDs 11 and 12 in InitConverterSytemData. Unlike the other elements
        /// created there and in the next two methods, these two are kept in fields.
        /// </summary>
        ElementData m_LoadVoltageElement; // 60
        ElementData m_LoadCurrentElement; // 61

        /// <summary>
        /// Totals that are rebuilt from zero on every update pass. The average, the sums and most
        /// counts cover only converters that are present, reachable and active.
        /// TotalConvertersAcquired counts every present converter, and TotalCommsLostConverters
        /// counts the present ones that lost comms.
        /// </summary>
        public struct ConverterGroupLiveData
            {
            public float AverageOutputVoltage;
            public float TotalConverterOutputCurrent;
            public float TotalConverterOutputPower;
            public uint TotalConvertersAcquired;    // in converter inventory
            /// <summary>
            /// Active converters whose output current is strictly above zero.
            /// </summary>
            public uint TotalSourcingConverters;
            public uint TotalFailedConverters;
            public uint TotalMinorAlarmConverters;
            public uint TotalCommsLostConverters;
            public uint TotalFoldbackConverters;
            public uint TotalFanFailConverters;
            public uint TotalCurrentLimitConverters;
            public uint TotalInputVoltageFailConverters;
            }

        /// <summary>
        /// Public and written field by field at the end of each update pass. Between passes,
        /// readers see the totals of the most recent pass.
        /// </summary>
        public ConverterGroupLiveData GroupLiveData;

        /// <summary>
        /// Both are created and prepared in the constructor from a default text. InitSystemConfig
        /// then hands them to configuration entries 151 and 152.
        /// </summary>
        ExpressionEvalEqu m_LoadVoltageExpression;
        ExpressionEvalEqu m_LoadCurrentExpression;

        /// <summary>
        /// These three are kept in fields because their predicates read IsOn to apply hysteresis.
        /// The fail and group alarms are created without being stored.
        /// </summary>
        public ElementAlarm HighOutputVoltage;
        public ElementAlarm LowOutputVoltage;
        public ElementAlarm HighLoadCurrent;
        /// <summary>
        /// Inclusive range of node IDs that AddNodeConverterIfMatchesDefaultRules accepts. With the
        /// defaults, nodes 1 and 100 match, while nodes 0 and 101 do not.
        /// </summary>
        public uint FirstRectNodeId = 1;
        public uint LastRectNodeId = 100;

        /// <summary>
        /// Count of present, reachable, active converters from the latest update pass. The average
        /// output voltage is divided by it, and RefreshSlow uses it as the denominator of the
        /// current-limit share.
        /// </summary>
        uint m_NumberOfActiveConverters;
        
        /// <summary>
        /// Both expressions are created and prepared before MyDCSystem.InitTableAll runs.
        /// InitSystemConfig passes them to ElementConfig, so they must exist before the
        /// configuration table is built.
        /// </summary>
        public ProxyDcSystemConverterCordex(DCSystemConverter dcsystem):base(dcsystem)
            {
            MyDCSystem = dcsystem;
            // The same default text goes to the constructor and to PrepareExpressionEval. It names
            // data 60, the number that InitConverterGroupData gives the average converter output
            // voltage element.
            m_LoadVoltageExpression = new ExpressionEvalEqu(BindedEqu,"@(data60)");
            m_LoadVoltageExpression.PrepareExpressionEval("@(data60)");
            // The default current source names data 61, the number under which
            // InitConverterGroupData registers the total converter output current.
            m_LoadCurrentExpression = new ExpressionEvalEqu(BindedEqu, "@(data61)");
            m_LoadCurrentExpression.PrepareExpressionEval("@(data61)");
            MyDCSystem.InitTableAll();
            // The delegates are, in order: adjust the voltage by a step, request a current
            // capture, read the captured spread, and send a load-share setpoint.
            m_RegulateAndLoadsharing = new LoadshareAndVoltageregulate(SendConverterVoltageAdjustCommand, SendConverterCaptureCurrentCommand, GetMinMaxAverage, SendLoadShareCommand);
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableDescription()
            {
            MyDCSystem.AddStandardEquipmentDescriptionReference(1, 2, "Cordex");
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableAlarm()
            {
            // Alarm IDs 3 to 12 follow one argument pattern: ID, name, group, severity, a shared
            // argument 2, the predicate, and help text. Each predicate reads only values stored by
            // the latest update pass.
            HighOutputVoltage = new ElementAlarm(BindedEqu,
                                                  3,
                                                  CStr.Conv.OutputVoltageHigh,
                                                  CStr.Gen.OutputBus,
                                                  SomeEnum.SeverityType.Minor,
                                                  2,
                                                  IsHighOutputVoltageActive,
                                                  CStr.Conv.OutputVoltageHighHelp.Str);

            LowOutputVoltage = new ElementAlarm(BindedEqu,
                                                  4,
                                                  CStr.Conv.OutputVoltageLow,
                                                  CStr.Gen.OutputBus,
                                                  SomeEnum.SeverityType.Minor,
                                                  2,
                                                  IsLowOutputVoltageActive,
                                                  CStr.Conv.OutputVoltageLowHelp.Str);

            // Given severity Disabled, while the two output voltage alarms above are given Minor.
            HighLoadCurrent = new ElementAlarm(BindedEqu,
                                                  5,
                                                  CStr.Conv.LoadCurrentHigh,
                                                  CStr.Gen.OutputBus,
                                                  SomeEnum.SeverityType.Disabled,
                                                  2,
                                                  IsHighLoadCurrentActive,
                                                  CStr.Conv.LoadCurrentHighHelp.Str);

            // The major and minor fail-count alarms both compare TotalFailedConverters with their
            // own threshold. With thresholds 2 and 1, a single failed converter raises only the
            // minor one, and two failed converters raise both.
            new ElementAlarm( BindedEqu,
                              6,
                              CStr.Conv.MajorFailCount,
                              CStr.Conv.ConverterGroup,
                              SomeEnum.SeverityType.Major,
                              2,
                              IsMajorFailCountReached,
                              CStr.Conv.FailCountHelp.Str);

            new ElementAlarm( BindedEqu,
                              7,
                              CStr.Conv.MinorFailCount,
                              CStr.Conv.ConverterGroup,
                              SomeEnum.SeverityType.Minor,
                              2,
                              IsMinorFailCountReached,
                              CStr.Conv.FailCountHelp.Str);

            // True as soon as one active converter reports a fail alarm, regardless of the count
            // thresholds above.
            new ElementAlarm( BindedEqu,
                            8,
                            CStr.Conv.ConverterFail,
                            CStr.Conv.ConverterGroup,
                            SomeEnum.SeverityType.Minor,
                            2,
                            IsAnyConverterFailed,
                            CStr.Conv.ConverterFailHelp.Str);

            new ElementAlarm( BindedEqu,
                            9,
                            CStr.Conv.ConverterMinor,
                            CStr.Conv.ConverterGroup,
                            SomeEnum.SeverityType.Minor,
                            2,
                            IsAnyConverterInMinorAlarm,
                            CStr.Conv.ConverterMinorHelp.Str);

            // Raised from the comms-lost count, which includes present converters that are not
            // active.
            new ElementAlarm( BindedEqu,
                            10,
                            CStr.Conv.ConverterCommsLost,
                            CStr.Conv.ConverterGroup,
                            SomeEnum.SeverityType.Minor,
                            2,
                            IsAnyConverterCommsLost,
                            CStr.Conv.ConverterCommsLostHelp.Str);

            new ElementAlarm( BindedEqu,
                            11,
                            CStr.Conv.ConverterFanFail,
                            CStr.Conv.ConverterGroup,
                            SomeEnum.SeverityType.Minor,
                            2,
                            IsAnyConverterFanFailed,
                            CStr.Conv.ConverterFanFailHelp.Str);

            new ElementAlarm( BindedEqu,
                            12,
                            CStr.Conv.ConverterInputVoltageFail,
                            CStr.Conv.ConverterGroup,
                            SomeEnum.SeverityType.Minor,
                            2,
                            IsAnyConverterInputVoltageFailed,
                            CStr.Conv.ConverterInputVoltageFailHelp.Str);
            }

        /// <summary>
        /// Data IDs are grouped as follows: 11 and 12 for the system load values, 60 to 62 for the
        /// group sums, and 70 to 78 for the converter counts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableData()
            {
            InitConverterSytemData();
            InitConverterGroupData();
            InitConverterGroupCountsData();
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitConverterSytemData()
            {
            // The two system load values use RecordMode.MandatoryForBatTest, while every group
            // element below uses DisabledByDefault.
            m_LoadVoltageElement = new ElementData( BindedEqu,
                                                     11,
                                                     CStr.Conv.LoadVoltage,
                                                     CStr.Conv.SystemData,
                                                     null,
                                                     SomeEnum.Unit.Volt,
                                                     GetLoadVoltageText,
                                                     GetLoadVoltageValue,
                                                     RecordMode.MandatoryForBatTest,
                                                     CStr.Conv.LoadVoltageHelp.Str);

            // The value comes from the load current source expression, not from the converters'
            // summed output current registered as data 61.
            m_LoadCurrentElement = new ElementData( BindedEqu,
                                                  12,
                                                  CStr.DcSyst.LoadCurrent,
                                                  CStr.Conv.SystemData,
                                                  null,
                                                  SomeEnum.Unit.Ampere,
                                                  GetLoadCurrentText,
                                                  GetLoadCurrentValue,
                                                  RecordMode.MandatoryForBatTest,
                                                  CStr.Conv.LoadCurrentHelp.Str);
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitConverterGroupData()
            {
            // Average over active converters only. It reads 0 when no converter is active.
            new ElementData( BindedEqu,
                                                  60,
                                                  CStr.Conv.AverageConverterOutputVoltage,
                                                  CStr.Conv.ConverterGroupData,
                                                  null,
                                                  SomeEnum.Unit.Volt,
                                                  GetAverageOutputVoltageText,
                                                  GetAverageOutputVoltageValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.AverageConverterOutputVoltageHelp.Str);

            // Sum of OutputCurrent over active converters. Its text is printed with no decimals.
            new ElementData( BindedEqu,
                                                  61,
                                                  CStr.Conv.TotalConverterOuputCurrent,
                                                  CStr.Conv.ConverterGroupData,
                                                  null,
                                                  SomeEnum.Unit.Ampere,
                                                  GetTotalOutputCurrentText,
                                                  GetTotalOutputCurrentValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalConverterOuputCurrentHelp.Str);

            // Sum of each active converter's OutputPower. Its text is printed with no decimals.
            new ElementData( BindedEqu,
                                                  62,
                                                  CStr.Conv.TotalConverterOuputPower,
                                                  CStr.Conv.ConverterGroupData,
                                                  null,
                                                  SomeEnum.Unit.Watt,
                                                  GetTotalOutputPowerText,
                                                  GetTotalOutputPowerValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalConverterOuputPowerHelp.Str);
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitConverterGroupCountsData()
            {
            // Counts every present converter, including inactive and comms-lost ones.
            new ElementData( BindedEqu,
                                                  70,
                                                  CStr.Conv.TotalConvertersAcquired,
                                                  CStr.Conv.ConverterStatsData,
                                                  null,
                                                  SomeEnum.Unit.None,
                                                  GetTotalConvertersAcquiredText,
                                                  GetTotalConvertersAcquiredValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalConvertersAcquiredHelp.Str);

            // A converter counts as sourcing only when its output current is above zero, so a
            // converter reporting exactly 0 A is left out.
            new ElementData( BindedEqu,
                                                  71,
                                                  CStr.Conv.TotalSourcingConverters,
                                                  CStr.Conv.ConverterStatsData,
                                                  null,
                                                  SomeEnum.Unit.None,
                                                  GetTotalSourcingConvertersText,
                                                  GetTotalSourcingConvertersValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalSourcingConvertersHelp.Str);

            new ElementData( BindedEqu,
                                                  72,
                                                  CStr.Conv.TotalFailedConverters,
                                                  CStr.Conv.ConverterStatsData,
                                                  null,
                                                  SomeEnum.Unit.None,
                                                  GetTotalFailedConvertersText,
                                                  GetTotalFailedConvertersValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalFailedConvertersHelp.Str);

            new ElementData( BindedEqu,
                                                  73,
                                                  CStr.Conv.TotalMinorAlarmConverters,
                                                  CStr.Conv.ConverterStatsData,
                                                  null,
                                                  SomeEnum.Unit.None,
                                                  GetTotalMinorAlarmConvertersText,
                                                  GetTotalMinorAlarmConvertersValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalMinorAlarmConvertersHelp.Str);

            // Comms-lost converters are counted here but skipped by the sums and by every flag
            // count.
            new ElementData( BindedEqu,
                                                  74,
                                                  CStr.Conv.TotalCommsLostConverters,
                                                  CStr.Conv.ConverterStatsData,
                                                  null,
                                                  SomeEnum.Unit.None,
                                                  GetTotalCommsLostConvertersText,
                                                  GetTotalCommsLostConvertersValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalCommsLostConvertersHelp.Str);

            new ElementData( BindedEqu,
                                                  75,
                                                  CStr.Conv.TotalFoldbackConverters,
                                                  CStr.Conv.ConverterStatsData,
                                                  null,
                                                  SomeEnum.Unit.None,
                                                  GetTotalFoldbackConvertersText,
                                                  GetTotalFoldbackConvertersValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalFoldbackConvertersHelp.Str);

            new ElementData( BindedEqu,
                                                  76,
                                                  CStr.Conv.TotalFanFailConverters,
                                                  CStr.Conv.ConverterStatsData,
                                                  null,
                                                  SomeEnum.Unit.None,
                                                  GetTotalFanFailConvertersText,
                                                  GetTotalFanFailConvertersValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalFanFailConvertersHelp.Str);

            // RefreshSlow divides this count by the active converter count to form the regulator's
            // third argument. For example, 2 of 4 active converters in current limit give 0.5.
            new ElementData( BindedEqu,
                                                  77,
                                                  CStr.Conv.TotalCurrentLimitConverters,
                                                  CStr.Conv.ConverterStatsData,
                                                  null,
                                                  SomeEnum.Unit.None,
                                                  GetTotalCurrentLimitConvertersText,
                                                  GetTotalCurrentLimitConvertersValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalCurrentLimitConvertersHelp.Str);

            new ElementData( BindedEqu,
                                                  78,
                                                  CStr.Conv.TotalInputVoltageFailConverters,
                                                  CStr.Conv.ConverterStatsData,
                                                  null,
                                                  SomeEnum.Unit.None,
                                                  GetTotalInputVoltageFailConvertersText,
                                                  GetTotalInputVoltageFailConvertersValue,
                                                  RecordMode.DisabledByDefault,
                                                  CStr.Conv.TotalInputVoltageFailConvertersHelp.Str);
            }


        #region CONFIGURATION CALLBACKS

        /// <summary>
        /// TableConfig is cleared before the five groups are registered, so entries from an earlier
        /// call are dropped first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableConfig()
            {
            TableConfig.Clear();
            InitSystemConfig();
            InitOutputVoltageAlarmConfig();
            InitLoadCurrentHighConfig();
            InitFailCountConfig();
            InitConverterConfig();
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitSystemConfig()
            {
            // The Range arguments are the model's Min, Max and current value for the same setting.
            // The setter passes the same Min and Max to TryParseAndWriteFloat.
            new ElementConfig( BindedEqu,
                             1,
                             CStr.Conv.OutputVoltageSetpoint,
                             CStr.Gen.System,
                             null,
                             SomeEnum.Unit.Volt,
                             GetOutputVoltageSetpointText,
                             SetOutputVoltageSetpoint,
                             CStr.Conv.OutputVoltageSetpointHelp.Str,
                             SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageSetpoint, SysModel.OutputBusMax.OutputVoltageSetpoint, SysModel.OutputBus.OutputVoltageSetpoint));

            // The source entries take the expression object in place of getter and setter
            // delegates. On each pass, the load voltage and current are whatever these expressions
            // yield.
            new ElementConfig( BindedEqu,
                            151,
                            CStr.Conv.LoadVoltageSource,
                            CStr.Conv.SystemDataSources,
                            null,
                            SomeEnum.Unit.None,
                            m_LoadVoltageExpression,
                            CStr.Conv.LoadVoltageSourceHelp.Str);

            new ElementConfig( BindedEqu,
                            152,
                            CStr.Conv.LoadCurrentSource,
                            CStr.Conv.SystemDataSources,
                            null,
                            SomeEnum.Unit.None,
                            m_LoadCurrentExpression,
                            CStr.Conv.LoadCurrentSourceHelp.Str);
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitOutputVoltageAlarmConfig()
            {
            // The threshold and hysteresis pairs below feed IsHighOutputVoltageActive and
            // IsLowOutputVoltageActive, which read them on every check.
            new ElementConfig( BindedEqu,
                             10,
                             CStr.Conv.OutputVoltageHighThreshold,
                             CStr.Gen.AlarmConfig,
                             null,
                             SomeEnum.Unit.Volt,
                             GetOutputVoltageHighThresholdText,
                             SetOutputVoltageHighThreshold,
                             CStr.Conv.OutputVoltageHighThresholdHelp.Str,
                             SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageHighThreshold, SysModel.OutputBusMax.OutputVoltageHighThreshold, SysModel.OutputBus.OutputVoltageHighThreshold));

            new ElementConfig( BindedEqu,
                            11,
                            CStr.Conv.OutputVoltageHighHysteresis,
                            CStr.Gen.AlarmConfig,
                            null,
                            SomeEnum.Unit.Volt,
                            GetOutputVoltageHighHysteresisText,
                            SetOutputVoltageHighHysteresis,
                            CStr.Conv.OutputVoltageHighHysteresisHelp.Str,
                            SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageHighHysteresis, SysModel.OutputBusMax.OutputVoltageHighHysteresis, SysModel.OutputBus.OutputVoltageHighHysteresis));

            new ElementConfig( BindedEqu,
                            12,
                            CStr.Conv.OutputVoltageLowThreshold,
                            CStr.Gen.AlarmConfig,
                            null,
                            SomeEnum.Unit.Volt,
                            GetOutputVoltageLowThresholdText,
                            SetOutputVoltageLowThreshold,
                            CStr.Conv.OutputVoltageLowThresholdHelp.Str,
                            SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageLowThreshold, SysModel.OutputBusMax.OutputVoltageLowThreshold, SysModel.OutputBus.OutputVoltageLowThreshold));

            new ElementConfig( BindedEqu,
                            13,
                            CStr.Conv.OutputVoltageLowHysteresis,
                            CStr.Gen.AlarmConfig,
                            null,
                            SomeEnum.Unit.Volt,
                            GetOutputVoltageLowHysteresisText,
                            SetOutputVoltageLowHysteresis,
                            CStr.Conv.OutputVoltageLowHysteresisHelp.Str,
                            SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageLowHysteresis, SysModel.OutputBusMax.OutputVoltageLowHysteresis, SysModel.OutputBus.OutputVoltageLowHysteresis));
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitLoadCurrentHighConfig()
            {
            // Feeds IsHighLoadCurrentActive, which tests the evaluated load current, not the
            // summed converter current.
            new ElementConfig( BindedEqu,
                             20,
                             CStr.Conv.LoadCurrentHighThreshold,
                             CStr.Gen.AlarmConfig,
                             null,
                             SomeEnum.Unit.Ampere,
                             GetLoadCurrentHighThresholdText,
                             SetLoadCurrentHighThreshold,
                             CStr.Conv.LoadCurrentHighThresholdHelp.Str,
                             SomeFunctions.Range(SysModel.OutputBusMin.LoadCurrentHighThreshold, SysModel.OutputBusMax.LoadCurrentHighThreshold, SysModel.OutputBus.LoadCurrentHighThreshold));

            new ElementConfig( BindedEqu,
                            21,
                            CStr.Conv.LoadCurrentHighHysteresis,
                            CStr.Gen.AlarmConfig,
                            null,
                            SomeEnum.Unit.Ampere,
                            GetLoadCurrentHighHysteresisText,
                            SetLoadCurrentHighHysteresis,
                            CStr.Conv.LoadCurrentHighHysteresisHelp.Str,
                            SomeFunctions.Range(SysModel.OutputBusMin.LoadCurrentHighHysteresis, SysModel.OutputBusMax.LoadCurrentHighHysteresis, SysModel.OutputBus.LoadCurrentHighHysteresis));
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitFailCountConfig()
            {
            // Fail-count thresholds are unsigned and written with TryParseAndWriteUInt. Their text
            // is plain digits with no decimal format.
            new ElementConfig( BindedEqu,
                             30,
                             CStr.Conv.MajorFailCountThreshold,
                             CStr.Gen.AlarmConfig,
                             null,
                             SomeEnum.Unit.None,
                             GetMajorFailCountThresholdText,
                             SetMajorFailCountThreshold,
                             CStr.Conv.MajorFailCountThresholdHelp.Str,
                             SomeFunctions.Range(SysModel.OutputBusMin.MajorFailCountThreshold, SysModel.OutputBusMax.MajorFailCountThreshold, SysModel.OutputBus.MajorFailCountThreshold));

            new ElementConfig( BindedEqu,
                            31,
                            CStr.Conv.MinorFailCountThreshold,
                            CStr.Gen.AlarmConfig,
                            null,
                            SomeEnum.Unit.None,
                            GetMinorFailCountThresholdText,
                            SetMinorFailCountThreshold,
                            CStr.Conv.MinorFailCountThresholdHelp.Str,
                            SomeFunctions.Range(SysModel.OutputBusMin.MinorFailCountThreshold, SysModel.OutputBusMax.MinorFailCountThreshold, SysModel.OutputBus.MinorFailCountThreshold));
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitConverterConfig()
            {
            // Converter-level settings live in SysModel.Converters and are bounded by
            // ConvertersMin and ConvertersMax, separately from the output bus settings above.
            new ElementConfig( BindedEqu,
                             40,
                             CStr.Conv.ConverterOVP,
                             CStr.Conv.ConverterSettings,
                             null,
                             SomeEnum.Unit.Volt,
                             GetConverterOvpText,
                             SetConverterOvp,
                             CStr.Conv.ConverterOVPHelp.Str,
                             SomeFunctions.Range(SysModel.ConvertersMin.OVP, SysModel.ConvertersMax.OVP, SysModel.Converters.OVP));

            new ElementConfig( BindedEqu,
                            41,
                            CStr.Conv.ConverterInputVoltageShutdown,
                            CStr.Conv.ConverterSettings,
                            null,
                            SomeEnum.Unit.Volt,
                            GetConverterInputVoltageShutdownText,
                            SetConverterInputVoltageShutdown,
                            CStr.Conv.ConverterInputVoltageShutdownHelp.Str,
                            SomeFunctions.Range(SysModel.ConvertersMin.InputVoltageShutdown, SysModel.ConvertersMax.InputVoltageShutdown, SysModel.Converters.InputVoltageShutdown));

            new ElementConfig( BindedEqu,
                            42,
                            CStr.Conv.ConverterInputVoltageRestart,
                            CStr.Conv.ConverterSettings,
                            null,
                            SomeEnum.Unit.Volt,
                            GetConverterInputVoltageRestartText,
                            SetConverterInputVoltageRestart,
                            CStr.Conv.ConverterInputVoltageRestartHelp.Str,
                            SomeFunctions.Range(SysModel.ConvertersMin.InputVoltageRestart, SysModel.ConvertersMax.InputVoltageRestart, SysModel.Converters.InputVoltageRestart));

            // Start delay is a whole number of seconds, parsed as an unsigned integer.
            new ElementConfig( BindedEqu,
                            43,
                            CStr.Conv.ConverterStartDelay,
                            CStr.Conv.ConverterSettings,
                            null,
                            SomeEnum.Unit.second,
                            GetConverterStartDelayText,
                            SetConverterStartDelay,
                            CStr.Conv.ConverterStartDelayHelp.Str,
                            SomeFunctions.Range(SysModel.ConvertersMin.StartDelay, SysModel.ConvertersMax.StartDelay, SysModel.Converters.StartDelay));

            // A boolean setting with unit NoneBool. Its setter uses TryParseAndWriteBoolean, which
            // takes no bounds.
            new ElementConfig( BindedEqu,
                            44,
                            CStr.Conv.ConverterCurrentLimitEnable,
                            CStr.Conv.ConverterSettings,
                            null,
                            SomeEnum.Unit.NoneBool,
                            GetConverterCurrentLimitEnableText,
                            SetConverterCurrentLimitEnable,
                            CStr.Conv.ConverterCurrentLimitEnableHelp.Str,
                            SomeFunctions.Range(SysModel.ConvertersMin.CurrentLimitEnable, SysModel.ConvertersMax.CurrentLimitEnable, SysModel.Converters.CurrentLimitEnable));
            }

        #endregion

        #region CONTROLS
#pragma warning disable 1591



        /// <summary>
        /// Sent as one broadcast on CAN channel 0, so it reaches every converter on that channel at
        /// once. Locate, by contrast, goes through a single converter's proxy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearLocateConverters()
		{
            byte[] pdoData = new byte[8]; // last PDO of Cordex.
            pdoData[0] = 0x3F; // ClearLocateCMD
            // Byte 1 is set to 1, and bytes 2 to 7 stay 0 because a new byte array is zero-filled.
            pdoData[1] = 1;
            CompasMonitoringGlobals.CANChannels[0].RpdoSendBroadcast(pdoData, CANChannelMask.CANChannel0);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void Locate(uint converterId)
		{
            // Unknown IDs return quietly instead of letting the dictionary indexer throw
            // KeyNotFoundException.
            if (!DicoOfConverters.ContainsKey(converterId)) return;
            DicoOfConverters[converterId].ProxyConverterCordex.Locate();
		}


#pragma warning restore 1591

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableControl()
            {
            }

        #region PROXYNODE ret converterid
        /// <summary>
        /// Returns the lowest unused key counting up from 1. With keys 1, 2 and 4 in use it returns
        /// 3, and with an empty dictionary it returns 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEquipmentID()
            {
            uint id = 1;
            while (DicoOfConverters.ContainsKey(id)) id++;
            return id;
            }
        #endregion
        #region PROXYNODE ADDING / REMOVE NODES AND CONVERTERS

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddNodeConverterIfMatchesDefaultRules(NodeConverterCordex node)
            {
            // The node ID must lie within FirstRectNodeId and LastRectNodeId, inclusive. Any other
            // node returns false and leaves the dictionary untouched.
            if (node.MyNodeId >= FirstRectNodeId && node.MyNodeId <= LastRectNodeId)
                {
                // The ID is picked before the branch. Both branches hand the node to a converter
                // through NotifyNewIDevice.
                uint equid = GetEquipmentID();
                if (MyDCSystem.DicoOfConverters.ContainsKey(equid))
                    {
                    MyDCSystem.DicoOfConverters[equid].NotifyNewIDevice(node);
                    }
                else
                    {
                    // CreateOrGetFromDeviceInventory receives the new equipment ID and this
                    // system, so the converter is tied to MyDCSystem under that key.
                    Converter conv = Converter.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, MyDCSystem, equid, 0);
                    conv.NotifyNewIDevice(node);
                    }
                // True tells the caller that this system took the node, whichever branch ran.
                return (true);
                }
            return (false);
            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveNodeConverterIfMatch(NodeConverterCordex node)
            {
            return (false);
            }
        #endregion
        #region PROXY LOOP

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshSlow()
            {
            // The update must run first. The regulator receives _output.LoadVoltage and the
            // current-limit count that the update computes, so reversing the two would regulate on
            // the previous pass's values.
            UpdateAndCalculateDcSystemVariables();
            // Arguments are the configured setpoint, the evaluated load voltage value (0 when its
            // expression failed), and the share of active converters in current limit. For
            // example, 1 of 4 gives 0.25.
            m_RegulateAndLoadsharing.Run(SysModel.OutputBus.OutputVoltageSetpoint,
                                         _output.LoadVoltage.value,
                                         (float)GroupLiveData.TotalCurrentLimitConverters / (float)m_NumberOfActiveConverters);
            }

        #endregion
        #region update internal variables

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateAndCalculateDcSystemVariables()
            {
            // Locals collect the totals, and GroupLiveData is written only after the loop
            // finishes.
            float averageVoltage = 0;
            uint totalAcquired = 0;
            uint totalSourcing = 0;
            uint totalFailed = 0;
            uint totalMinor = 0;
            uint totalLost = 0;
            uint totalFoldback = 0;
            uint totalFanFail = 0;
            uint totalCurrentLimit = 0;
            uint totalInputVoltageFail = 0;

            float totalCurrent = 0;
            float totalPower = 0;
            // Reset on each pass because the average below and RefreshSlow both read it after this
            // loop.
            m_NumberOfActiveConverters = 0;
            foreach (Converter conv in DicoOfConverters.Values)
                {
                // A converter that is not present adds to no count. A present one is counted as
                // acquired, then either as comms-lost or, if active, into the sums and flag
                // counts.
                if (conv.Present)
                    {
                    totalAcquired++;
                    // Comms loss is checked before IsActive, so a comms-lost converter never
                    // enters the sums or flag counts, whatever its IsActive reads.
                    if (conv.ProxyConverterCordex.CommsLost)
                        {
                        totalLost++;
                        }
                    else if (conv.ProxyConverterCordex.IsActive)
                        {
                        m_NumberOfActiveConverters++;
                        // Summed here and divided by m_NumberOfActiveConverters after the loop.
                        // For example, 26.9 V and 27.1 V give an average of 27.0 V.
                        averageVoltage += conv.ProxyConverterCordex.MyCANConverter.OutputVoltage.Value;
                        totalCurrent += conv.ProxyConverterCordex.MyCANConverter.OutputCurrent.Value;
                        totalPower += conv.ProxyConverterCordex.MyCANConverter.OutputPower;
                        // The flags are counted independently, so one converter can add to several
                        // counts at once, such as fail and fan fail.
                        if (conv.ProxyConverterCordex.MyCANConverter.OutputCurrent.Value > 0) totalSourcing++;
                        if (conv.ProxyConverterCordex.MyCANConverter.InFailAlarm) totalFailed++;
                        if (conv.ProxyConverterCordex.MyCANConverter.InMinorAlarm) totalMinor++;
                        if (conv.ProxyConverterCordex.MyCANConverter.IsFoldbackActive) totalFoldback++;
                        if (conv.ProxyConverterCordex.MyCANConverter.InFanFailAlarm) totalFanFail++;
                        if (conv.ProxyConverterCordex.MyCANConverter.IsInCurrentLimit) totalCurrentLimit++;
                        if (conv.ProxyConverterCordex.MyCANConverter.InInputVoltageFailAlarm) totalInputVoltageFail++;
                        }
                    }
                }

            // This guard keeps the average at 0 instead of dividing by zero when no converter is
            // active.
            if (m_NumberOfActiveConverters > 0)
                GroupLiveData.AverageOutputVoltage = averageVoltage / m_NumberOfActiveConverters;
            else
                GroupLiveData.AverageOutputVoltage = 0;

            GroupLiveData.TotalConverterOutputCurrent = totalCurrent;
            GroupLiveData.TotalConverterOutputPower = totalPower;
            GroupLiveData.TotalConvertersAcquired = totalAcquired;
            GroupLiveData.TotalSourcingConverters = totalSourcing;
            GroupLiveData.TotalFailedConverters = totalFailed;
            GroupLiveData.TotalMinorAlarmConverters = totalMinor;
            GroupLiveData.TotalCommsLostConverters = totalLost;
            GroupLiveData.TotalFoldbackConverters = totalFoldback;
            GroupLiveData.TotalFanFailConverters = totalFanFail;
            GroupLiveData.TotalCurrentLimitConverters = totalCurrentLimit;
            GroupLiveData.TotalInputVoltageFailConverters = totalInputVoltageFail;

            // Evaluated after GroupLiveData is written. The data 60 and 61 elements return
            // GroupLiveData values, so if the default expressions read those elements, they see
            // this pass's totals.
            _output.LoadVoltage = GetFloatExpressionResult(m_LoadVoltageExpression);
            _output.LoadCurrent = GetFloatExpressionResult(m_LoadCurrentExpression);
            }

        /// <summary>
        /// Turns any evaluation outcome into a FloatValue. A number gives valid true. NaN or any
        /// exception gives value 0 and valid false, so no exception from the expression reaches the
        /// refresh. Infinities are not NaN and pass as valid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FloatValue GetFloatExpressionResult(ExpressionEvalEqu expression)
            {
            FloatValue result;

            try
                {
                float eval = expression.GetFloatFromEval();
                if (!float.IsNaN(eval))
                    {
                    result.value = eval;
                    result.valid = true;
                    }
                else
                    {
                    result.value = 0;
                    result.valid = false;
                    }
                }
            catch
                {
                // A bare catch takes every exception type, so a malformed source expression yields
                // 0 instead of stopping the update.
                result.value = 0;
                result.valid = false;
                }
            return result;
            }
        #endregion
        #region DATA Provider and Handlers delegates for rectifier voltage and load share regulation

        /// <summary>
        /// Called by the regulator with a signed step. Byte 0 selects the command, byte 1 carries
        /// the step as a signed byte, and the remaining six bytes stay 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SendConverterVoltageAdjustCommand(float value)
		{
            byte[] pdo = new byte[8]; // last PDO of Cordex.
            pdo[0] = 0x04; // voltage reference command.
            // The float is cast to a signed byte, so any fractional part is dropped and a
            // negative step is sent as its two's complement. For example, 37.9 is sent as 37.
            pdo[1] =  (byte)(sbyte)(value); // from -100 to 100
            // Broadcast on channel 0, so every converter on that channel receives the same step.
            CompasMonitoringGlobals.CANChannels[0].RpdoSendBroadcast(pdo, CANChannelMask.CANChannel0);
            // The debug line shows value with two decimals and the sent byte read back as signed.
            // For example, -3.7 is logged as -3.70 and sent as -3.
            string X = "VOLTAGE_REF - Target: "+value.ToString("F2")+" - Error:"+value.ToString("F2")+" - Broadcast "+((sbyte)pdo[1]).ToString(CompasStaticVars.TheCultureInfo);
            CompasMonitoringGlobals.Debug.DebugStringsRegulation.AddString(X);
        }

        /// <summary>
        /// Broadcasts the capture request, then marks each converter's captured current as invalid
        /// with value 0 and asks for a refresh. GetMinMaxAverage therefore reports invalid data
        /// while any reachable converter still has Valid false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SendConverterCaptureCurrentCommand()
		{
            byte[] pdoData = new byte[8]; // last PDO of Cordex.
            pdoData[0] = 0x49; // captcurrrentCMD
            CompasMonitoringGlobals.CANChannels[0].RpdoSendBroadcast(pdoData, CANChannelMask.CANChannel0);
            // Covers every converter in the dictionary, whether present, active or comms-lost.
            foreach (Converter conv in DicoOfConverters.Values)
                {
                conv.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Valid = false;
                conv.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.CoEntValue = 0;                
                conv.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.AskRefresh();
                }
		}

        /// <summary>
        /// Scans the captured currents. A reachable converter whose capture is not valid makes
        /// isValidData false. All other converters are included in sum, min and max only if active
        /// and their captured value is at most 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void GetMinMaxAverage(out float average, out float min, out float max, out bool isValidData)
		{
            bool IsValid = true;
            float t = 0;
            float curtomax = 0;
            // Min starts at 100 and max at 0. With no qualifying converter, the caller gets min
            // 100, max 0, average 0 and isValidData false.
            float curtomin = 100;
            int ConvertersNumber = 0;
           foreach (Converter conv in DicoOfConverters.Values)
				{
					// Only reachable converters can block validity. A comms-lost one with an
					// invalid capture falls to the else branch and is judged there like any other.
					if ((conv.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Valid==false)&&(!conv.ProxyConverterCordex.CommsLost))
						{
                        IsValid = false;
                        }
					else
						{
						float ConvCurrent = conv.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Value;
						// Values above 100 and inactive converters are left out of the sum, min,
						// max and count.
						if ((conv.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Value <= 100f)&&(conv.ProxyConverterCordex.IsActive))
							{
							t += ConvCurrent;
							if ( ConvCurrent > curtomax) curtomax = ConvCurrent;
							if ( ConvCurrent < curtomin) curtomin = ConvCurrent;
							ConvertersNumber++;
							// Logs each included captured value to the regulation debug strings.
							CompasMonitoringGlobals.Debug.DebugStringsRegulation.AddString("current ratio: "+conv.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Value);
							}
						}
				}
            // Example: captures of 40, 50 and 60 on three active converters give average 50, min
            // 40 and max 60.
            average = t;
            min = curtomin;
            max = curtomax;
            isValidData = IsValid;
            // Until here, average holds the sum. The division happens only when at least one
            // converter was included, so there is no division by zero.
            if (ConvertersNumber > 0) average = average / ConvertersNumber;
            else isValidData = false;
        }

        /// <summary>
        /// Sends a new load-share setpoint as a broadcast on channel 0, with the other six bytes
        /// left at 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SendLoadShareCommand(float newCurrent)
		{
            byte[] pdoData = new byte[8]; // last PDO of Cordex.
            pdoData[0] = 0x05; // load share setpoint command.
            // The float goes through uint before byte, so the fraction is dropped and only the low
            // eight bits are kept. For example, 55.8 becomes 55 and 300 becomes 44.
            pdoData[1] = (byte)(uint)(newCurrent); // from 0 to 100%
            CompasMonitoringGlobals.CANChannels[0].RpdoSendBroadcast(pdoData, CANChannelMask.CANChannel0);
            string X;
            // Logs the byte as sent next to the requested value with two decimals, so any
            // truncation shows in the debug strings.
            X = "REQUESTING CURRENT UPDATE FINISHED - SENT NEW RATIO : " + pdoData[1].ToString(CompasStaticVars.TheCultureInfo) + " - SUM IS " + newCurrent.ToString("F2");
            CompasMonitoringGlobals.Debug.DebugStringsRegulation.AddString(X);
            }
        #endregion

        #region  VARIOUS

        /// <summary>
        /// While the alarm is on, the threshold drops by the hysteresis. With threshold 28 and
        /// hysteresis 0.5, the alarm turns on above 28 and stays on until the voltage is 27.5 or
        /// less.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsHighOutputVoltageActive() { float threshold = SysModel.OutputBus.OutputVoltageHighThreshold;
                     if (HighOutputVoltage.IsOn) threshold -= SysModel.OutputBus.OutputVoltageHighHysteresis;
                     return _output.LoadVoltage.value > threshold; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsLowOutputVoltageActive() { float threshold = SysModel.OutputBus.OutputVoltageLowThreshold;
                     if (LowOutputVoltage.IsOn) threshold += SysModel.OutputBus.OutputVoltageLowHysteresis;
                     // Reads only value, not valid, so a failed load voltage expression (value 0)
                     // counts as below any positive low threshold.
                     return _output.LoadVoltage.value < threshold; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsHighLoadCurrentActive() { float threshold = SysModel.OutputBus.LoadCurrentHighThreshold;
                     if (HighLoadCurrent.IsOn) threshold -= SysModel.OutputBus.LoadCurrentHighHysteresis;
                     return _output.LoadCurrent.value > threshold; }

        /// <summary>
        /// Uses &gt;=, so a threshold of 0 keeps this true even with no failed converters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsMajorFailCountReached() { return GroupLiveData.TotalFailedConverters >= SysModel.OutputBus.MajorFailCountThreshold; }

        /// <summary>
        /// Same comparison as the major check with its own threshold. Normally the minor threshold
        /// is the lower one, so it trips first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsMinorFailCountReached() { return GroupLiveData.TotalFailedConverters >= SysModel.OutputBus.MinorFailCountThreshold; }

        /// <summary>
        /// Counts only active converters with InFailAlarm, so failure flags on comms-lost
        /// converters do not raise this.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsAnyConverterFailed() { return GroupLiveData.TotalFailedConverters != 0; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsAnyConverterInMinorAlarm() { return GroupLiveData.TotalMinorAlarmConverters != 0; }

        /// <summary>
        /// Fed by present converters only. A converter that is not present is not counted, even if
        /// it is unreachable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsAnyConverterCommsLost() { return GroupLiveData.TotalCommsLostConverters != 0; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsAnyConverterFanFailed() { return GroupLiveData.TotalFanFailConverters != 0; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsAnyConverterInputVoltageFailed() { return GroupLiveData.TotalInputVoltageFailConverters != 0; }


        /// <summary>
        /// Text getters format the stored values with CompasStaticVars.TheNumberFormat. Load values
        /// and average voltage use F2, group current and power use F0, and counts use D.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetLoadVoltageText() { return _output.LoadVoltage.value.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Value getters box the stored number as an object for the element. Nothing is recomputed
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetLoadVoltageValue() { return _output.LoadVoltage.value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetLoadCurrentText() { return _output.LoadCurrent.value.ToString("F2", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetLoadCurrentValue() { return _output.LoadCurrent.value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetAverageOutputVoltageText() { return GroupLiveData.AverageOutputVoltage.ToString("F2", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetAverageOutputVoltageValue() { return GroupLiveData.AverageOutputVoltage; }

        /// <summary>
        /// F0 prints no decimals, so a total of 123.4 A shows as 123.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalOutputCurrentText() { return GroupLiveData.TotalConverterOutputCurrent.ToString("F0", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalOutputCurrentValue() { return GroupLiveData.TotalConverterOutputCurrent; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalOutputPowerText() { return GroupLiveData.TotalConverterOutputPower.ToString("F0", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalOutputPowerValue() { return GroupLiveData.TotalConverterOutputPower; }

        /// <summary>
        /// D prints the unsigned count as plain digits with no group separators.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalConvertersAcquiredText() { return GroupLiveData.TotalConvertersAcquired.ToString("D", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalConvertersAcquiredValue() { return GroupLiveData.TotalConvertersAcquired; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalSourcingConvertersText() { return GroupLiveData.TotalSourcingConverters.ToString("D", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalSourcingConvertersValue() { return GroupLiveData.TotalSourcingConverters; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalFailedConvertersText() { return GroupLiveData.TotalFailedConverters.ToString("D", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalFailedConvertersValue() { return GroupLiveData.TotalFailedConverters; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalMinorAlarmConvertersText() { return GroupLiveData.TotalMinorAlarmConverters.ToString("D", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalMinorAlarmConvertersValue() { return GroupLiveData.TotalMinorAlarmConverters; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalCommsLostConvertersText() { return GroupLiveData.TotalCommsLostConverters.ToString("D", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalCommsLostConvertersValue() { return GroupLiveData.TotalCommsLostConverters; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalFoldbackConvertersText() { return GroupLiveData.TotalFoldbackConverters.ToString("D", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalFoldbackConvertersValue() { return GroupLiveData.TotalFoldbackConverters; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalFanFailConvertersText() { return GroupLiveData.TotalFanFailConverters.ToString("D", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalFanFailConvertersValue() { return GroupLiveData.TotalFanFailConverters; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalCurrentLimitConvertersText() { return GroupLiveData.TotalCurrentLimitConverters.ToString("D", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalCurrentLimitConvertersValue() { return GroupLiveData.TotalCurrentLimitConverters; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetTotalInputVoltageFailConvertersText() { return GroupLiveData.TotalInputVoltageFailConverters.ToString("D", CompasStaticVars.TheNumberFormat); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object GetTotalInputVoltageFailConvertersValue() { return GroupLiveData.TotalInputVoltageFailConverters; }

        /// <summary>
        /// Configuration getters show the live SysModel value, so a successful set shows up on the
        /// next read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetOutputVoltageSetpointText() { return SysModel.OutputBus.OutputVoltageSetpoint.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Hands the text, a ref to the live field and its Min and Max bounds to
        /// TryParseAndWriteFloat, and TrySet turns that result into the returned code. The
        /// regulator receives this field on the next RefreshSlow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetOutputVoltageSetpoint(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageSetpoint, SysModel.OutputBusMin.OutputVoltageSetpoint, SysModel.OutputBusMax.OutputVoltageSetpoint)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetOutputVoltageHighThresholdText() { return SysModel.OutputBus.OutputVoltageHighThreshold.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// A new high threshold takes effect on the next IsHighOutputVoltageActive check, because
        /// that method reads the field every time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetOutputVoltageHighThreshold(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageHighThreshold, SysModel.OutputBusMin.OutputVoltageHighThreshold, SysModel.OutputBusMax.OutputVoltageHighThreshold)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetOutputVoltageHighHysteresisText() { return SysModel.OutputBus.OutputVoltageHighHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// The hysteresis is applied only while the high alarm is on, so a change shows only once
        /// the alarm has turned on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetOutputVoltageHighHysteresis(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageHighHysteresis, SysModel.OutputBusMin.OutputVoltageHighHysteresis, SysModel.OutputBusMax.OutputVoltageHighHysteresis)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetOutputVoltageLowThresholdText() { return SysModel.OutputBus.OutputVoltageLowThreshold.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Read on every IsLowOutputVoltageActive check, with the same Min and Max handling as the
        /// other float setters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetOutputVoltageLowThreshold(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageLowThreshold, SysModel.OutputBusMin.OutputVoltageLowThreshold, SysModel.OutputBusMax.OutputVoltageLowThreshold)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetOutputVoltageLowHysteresisText() { return SysModel.OutputBus.OutputVoltageLowHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Added to the low threshold while the low alarm is on, which widens the band the voltage
        /// must recover past.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetOutputVoltageLowHysteresis(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageLowHysteresis, SysModel.OutputBusMin.OutputVoltageLowHysteresis, SysModel.OutputBusMax.OutputVoltageLowHysteresis)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetLoadCurrentHighThresholdText() { return SysModel.OutputBus.LoadCurrentHighThreshold.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Compared against the evaluated load current in IsHighLoadCurrentActive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetLoadCurrentHighThreshold(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.LoadCurrentHighThreshold, SysModel.OutputBusMin.LoadCurrentHighThreshold, SysModel.OutputBusMax.LoadCurrentHighThreshold)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetLoadCurrentHighHysteresisText() { return SysModel.OutputBus.LoadCurrentHighHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Subtracted from the load current threshold while HighLoadCurrent is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetLoadCurrentHighHysteresis(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.LoadCurrentHighHysteresis, SysModel.OutputBusMin.LoadCurrentHighHysteresis, SysModel.OutputBusMax.LoadCurrentHighHysteresis)); }

        /// <summary>
        /// Unsigned thresholds print with no format string, which gives plain digits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetMajorFailCountThresholdText() { return SysModel.OutputBus.MajorFailCountThreshold.ToString(CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Parsed as an unsigned integer and compared with &gt;= against TotalFailedConverters in
        /// IsMajorFailCountReached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetMajorFailCountThreshold(string value) { return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.OutputBus.MajorFailCountThreshold, SysModel.OutputBusMin.MajorFailCountThreshold, SysModel.OutputBusMax.MajorFailCountThreshold)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetMinorFailCountThresholdText() { return SysModel.OutputBus.MinorFailCountThreshold.ToString(CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Same parsing as the major threshold and used by IsMinorFailCountReached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetMinorFailCountThreshold(string value) { return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.OutputBus.MinorFailCountThreshold, SysModel.OutputBusMin.MinorFailCountThreshold, SysModel.OutputBusMax.MinorFailCountThreshold)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetConverterOvpText() { return SysModel.Converters.OVP.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Writes SysModel.Converters.OVP, passing ConvertersMin.OVP and ConvertersMax.OVP as
        /// bounds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetConverterOvp(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.Converters.OVP, SysModel.ConvertersMin.OVP, SysModel.ConvertersMax.OVP)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetConverterInputVoltageShutdownText() { return SysModel.Converters.InputVoltageShutdown.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Written into SysModel.Converters with the converter bounds, in the same way as the OVP
        /// setting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetConverterInputVoltageShutdown(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.Converters.InputVoltageShutdown, SysModel.ConvertersMin.InputVoltageShutdown, SysModel.ConvertersMax.InputVoltageShutdown)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetConverterInputVoltageRestartText() { return SysModel.Converters.InputVoltageRestart.ToString("F2", CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Same pattern as the shutdown setting, with its own Min and Max pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetConverterInputVoltageRestart(string value) { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.Converters.InputVoltageRestart, SysModel.ConvertersMin.InputVoltageRestart, SysModel.ConvertersMax.InputVoltageRestart)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetConverterStartDelayText() { return SysModel.Converters.StartDelay.ToString(CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// Parsed as an unsigned integer, so fractional seconds are not accepted as a whole value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetConverterStartDelay(string value) { return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.Converters.StartDelay, SysModel.ConvertersMin.StartDelay, SysModel.ConvertersMax.StartDelay)); }

        /// <summary>
        /// Boolean ToString with a provider still yields True or False.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetConverterCurrentLimitEnableText() { return SysModel.Converters.CurrentLimitEnable.ToString(CompasStaticVars.TheNumberFormat); }

        /// <summary>
        /// No bounds are passed, since a boolean has only two values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetConverterCurrentLimitEnable(string value) { return TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref SysModel.Converters.CurrentLimitEnable)); }
        #endregion

        }
    }
