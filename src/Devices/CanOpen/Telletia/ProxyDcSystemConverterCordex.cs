/*
 * Manages a group of CANopen converters that belong to one DC converter system. It registers the
 * system's alarms, data and configuration entries, and it attaches CAN nodes whose ids fall in a
 * set range as converters. On each slow refresh, RefreshSlow first rolls the per-converter
 * readings into group totals and evaluates the load voltage and current expressions. It then
 * passes the setpoint, the load voltage and the share of converters in current limit to a
 * LoadshareAndVoltageregulate object. That regulator was given four private callbacks at
 * construction, which broadcast voltage-adjust, current-capture and load-share frames and report
 * the min, max and average captured current. The alarm checks and data getters read the fields
 * written by the last update, and all thresholds, hysteresis values and ranges come from SysModel.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using static ZalmeMex.Entry.EntryDelegates;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Devices.CanOpen.Telletia
{
    /// <summary>
    /// Instances come only from BindWithDcSystemConverter, because the constructor is private.
    /// </summary>
    public class ProxyDcSystemConverterCordex : ProxyDcSystemConverter
    {
        /// <summary>
        /// Holds the live settings (OutputBus, Converters) and their bounds (OutputBusMin/Max,
        /// ConvertersMin/Max). The config setters write into it by ref, and the alarm checks and
        /// RefreshSlow read from it.
        /// </summary>
        DcConverterSystemModel SysModel;
        /// <summary>
        /// Regulator stepped once per RefreshSlow; at construction it receives the four callbacks
        /// it can use to reach the converters.
        /// </summary>
        private LoadshareAndVoltageregulate m_RegulateAndLoadsharing;
        /// <summary>
        /// Load voltage and current from the two source expressions, each with a validity flag;
        /// rewritten at the end of every UpdateAndCalculateDcSystemVariables.
        /// </summary>
        private ConverterSystemLiveData _output;
        /// <summary>
        /// Handles to the load voltage and current data elements are kept here; the other data
        /// elements are created without keeping a reference.
        /// </summary>
        ElementData _mLoadVoltageElement;
        ElementData _mLoadCurrentElement;
        /// <summary>
        /// Group sums, averages and counts, rebuilt from the converter dictionary on every update
        /// and read by the data getters and the count-based alarm checks.
        /// </summary>
        ConverterGroupLiveData _groupLiveData;
        /// <summary>
        /// Configurable expressions that yield the load voltage and current; they are exposed as
        /// config entries 151 and 152.
        /// </summary>
        ExpressionEvalEqu m_LoadVoltageExpression;
        ExpressionEvalEqu m_LoadCurrentExpression;

        /// <summary>
        /// These three alarms are kept in fields because their checks read their own IsOn to apply
        /// hysteresis; the other alarms are created without a reference.
        /// </summary>
        public ElementAlarm HighOutputVoltage;
        public ElementAlarm LowOutputVoltage;
        public ElementAlarm HighLoadCurrent;
        /// <summary>
        /// Inclusive range of CAN node ids that AddNodeConverterIfMatchesDefaultRules accepts; the
        /// constructor sets it to 1 through 100.
        /// </summary>
        public UInt32 FirstRectNodeId;
        public UInt32 LastRectNodeId;
        /// <summary>
        /// Count of present, reachable and active converters from the last update. It is the
        /// divisor for the average output voltage and for the current-limit ratio given to the
        /// regulator.
        /// </summary>
        private UInt32 _numberOfActiveConverters;
        /// <summary>
        /// Shortcut to the system's converter dictionary, keyed by equipment id; every loop in this
        /// class walks this same dictionary.
        /// </summary>
        Dictionary<UInt32, Converter> DicoOfConverters { get { return MyDcSystemConverter.DicoOfConverters; } }

        /// <summary>
        /// A reading paired with a flag; GetFloatExpressionResult sets Value to 0 whenever it sets
        /// Valid to false.
        /// </summary>
        public struct FloatValue
        {
            public Boolean Valid;
            public Single Value;
        }
        /// <summary>
        /// Voltage, current and power come from the active converters only, while the counters
        /// follow the skip rules in UpdateAndCalculateDcSystemVariables.
        /// </summary>
        public struct ConverterGroupLiveData
        {
            public Single AverageOutputVoltage;
            public Single TotalConverterOutputCurrent;
            public Single TotalConverterOutputPower;

            public UInt32 TotalConvertersAcquired;
            public UInt32 TotalSourcingConverters;
            public UInt32 TotalFailedConverters;
            public UInt32 TotalMinorAlarmConverters;
            public UInt32 TotalCommsLostConverters;
            public UInt32 TotalFoldbackConverters;
            public UInt32 TotalFanFailConverters;
            public UInt32 TotalCurrentLimitConverters;
            public UInt32 TotalInputVoltageFailConverters;
        }

        /// <summary>
        /// The system-level load readings, kept apart from the per-converter aggregates.
        /// </summary>
        private struct ConverterSystemLiveData
        {
            public FloatValue LoadVoltage;
            public FloatValue LoadCurrent;
        }

        /// <summary>
        /// Sole public way to create the proxy; it wraps the given system converter through the
        /// base constructor.
        /// </summary>
        public static ProxyDcSystemConverterCordex BindWithDcSystemConverter(DCSystemConverter dcSystemConverter)
        {
            ProxyDcSystemConverterCordex ret = new ProxyDcSystemConverterCordex(dcSystemConverter);
            return ret;
        }

        /// <summary>
        /// Sets the model, node range and expressions before InitTableAll, then builds the
        /// regulator with its callbacks.
        /// </summary>
        private ProxyDcSystemConverterCordex(DCSystemConverter dcsystem)
            : base(dcsystem)
        {
            // Every config range, threshold and hysteresis used later is read from this model.
            SysModel = DcConverterSystemModel.DcConverterSystem48To24;

            FirstRectNodeId = 1;
            LastRectNodeId = 100;

            // The default expressions name data 60 and 61. These are the ids that
            // InitConverterGroupData gives to the average converter output voltage and the total
            // converter output current of this equipment.
            m_LoadVoltageExpression = new ExpressionEvalEqu(BindedEqu, "@(data60)");
            m_LoadVoltageExpression.PrepareExpressionEval("@(data60)");
            m_LoadCurrentExpression = new ExpressionEvalEqu(BindedEqu, "@(data61)");
            m_LoadCurrentExpression.PrepareExpressionEval("@(data61)");

            // Called after SysModel and both expressions are set. InitTableConfig reads SysModel
            // for its ranges and passes the expressions to entries 151 and 152, so both must exist
            // first.
            MyDcSystemConverter.InitTableAll();

            // Callback order: voltage adjust, current capture, min/max/average of captured
            // currents, and load-share command.
            m_RegulateAndLoadsharing = new LoadshareAndVoltageregulate(
                                                          SendConverterVoltageAdjustCommand,
                                                          SendConverterCaptureCurrentCommand,
                                                          GetMinMaxAverage,
                                                          SendLoadShareCommand);
        }

        /// <summary>
        /// Registers the description reference with the name passed as its third argument.
        /// </summary>
        public override void InitTableDescription()
        {
            MyDcSystemConverter.AddStandardEquipmentDescriptionReference(1, 2, 
                "Cordex");
        }

        /// <summary>
        /// Registers alarm ids 3 to 12, each with the check method the alarm uses to decide whether
        /// it is on.
        /// </summary>
        public override void InitTableAlarm()
        {
            HighOutputVoltage = new ElementAlarm(BindedEqu, 3, CStrConverterTelletia.OutputVoltageHigh, CStrGeneric.OutputBus, SeverityType.Minor, 2, IsHighOutputVoltageActive, CStrConverterTelletia.OutputVoltageHighHelp.Str);
            LowOutputVoltage = new ElementAlarm(BindedEqu, 4, CStrConverterTelletia.OutputVoltageLow, CStrGeneric.OutputBus, SeverityType.Minor, 2, IsLowOutputVoltageActive, CStrConverterTelletia.OutputVoltageLowHelp.Str);
            // The high load current alarm is created with SeverityType.Disabled, unlike the Minor
            // and Major severities given to the others.
            HighLoadCurrent = new ElementAlarm(BindedEqu, 5, CStrConverterTelletia.LoadCurrentHigh, CStrGeneric.OutputBus, SeverityType.Disabled, 2, IsHighLoadCurrentActive, CStrConverterTelletia.LoadCurrentHighHelp.Str);
            // The major and minor fail-count alarms both compare TotalFailedConverters against
            // their own threshold and share one help text.
            new ElementAlarm(BindedEqu, 6, CStrConverterTelletia.MajorFailCount, CStrConverterTelletia.ConverterGroup, SeverityType.Major, 2, IsMajorFailCountActive, CStrConverterTelletia.FailCountHelp.Str);
            new ElementAlarm(BindedEqu, 7, CStrConverterTelletia.MinorFailCount, CStrConverterTelletia.ConverterGroup, SeverityType.Minor, 2, IsMinorFailCountActive, CStrConverterTelletia.FailCountHelp.Str);
            new ElementAlarm(BindedEqu, 8, CStrConverterTelletia.ConverterFail, CStrConverterTelletia.ConverterGroup, SeverityType.Minor, 2, IsConverterFailActive, CStrConverterTelletia.ConverterFailHelp.Str);
            new ElementAlarm(BindedEqu, 9, CStrConverterTelletia.ConverterMinor, CStrConverterTelletia.ConverterGroup, SeverityType.Minor, 2, IsConverterMinorActive, CStrConverterTelletia.ConverterMinorHelp.Str);
            new ElementAlarm(BindedEqu, 10, CStrConverterTelletia.ConverterCommsLost, CStrConverterTelletia.ConverterGroup, SeverityType.Minor, 2, IsConverterCommsLostActive, CStrConverterTelletia.ConverterCommsLostHelp.Str);
            new ElementAlarm(BindedEqu, 11, CStrConverterTelletia.ConverterFanFail, CStrConverterTelletia.ConverterGroup, SeverityType.Minor, 2, IsConverterFanFailActive, CStrConverterTelletia.ConverterFanFailHelp.Str);
            new ElementAlarm(BindedEqu, 12, CStrConverterTelletia.ConverterInputVoltageFail, CStrConverterTelletia.ConverterGroup, SeverityType.Minor, 2, IsConverterInputVoltageFailActive, CStrConverterTelletia.ConverterInputVoltageFailHelp.Str);
        }

        /// <summary>
        /// Data entries are grouped as system load readings, group averages and sums, then group
        /// counts.
        /// </summary>
        public override void InitTableData()
        {
            InitConverterSytemData();
            InitConverterGroupData();
            InitConverterGroupCountsData();
        }

        private void InitConverterSytemData()
        {
            // Data ids 11 and 12 show _output, so they carry the expression results rather than
            // converter sums; both use RecordMode.MandatoryForBatTest.
            _mLoadVoltageElement = new ElementData(BindedEqu, 11, CStrGeneric.Voltage, CStrGeneric.DCOutput, null, Unit.Volt, GetLoadVoltageString, GetLoadVoltageObject, RecordMode.MandatoryForBatTest, CStrConverterTelletia.LoadVoltageHelp.Str);
            _mLoadCurrentElement = new ElementData(BindedEqu, 12, CStrGeneric.Current, CStrGeneric.DCOutput, null, Unit.Ampere, GetLoadCurrentString, GetLoadCurrentObject, RecordMode.MandatoryForBatTest, CStrConverterTelletia.LoadCurrentHelp.Str);
        }

        private void InitConverterGroupData()
        {
            // Group data ids 60 to 62; ids 60 and 61 are the ones the default load voltage and
            // current expressions name.
            new ElementData(BindedEqu, 60, CStrConverterTelletia.AverageConverterOutputVoltage, CStrConverterTelletia.ConverterGroupData, null, Unit.Volt, GetAverageOutputVoltageString, GetAverageOutputVoltageObject, RecordMode.DisabledByDefault, CStrConverterTelletia.AverageConverterOutputVoltageHelp.Str);
            new ElementData(BindedEqu, 61, CStrConverterTelletia.TotalConverterOuputCurrent, CStrConverterTelletia.ConverterGroupData, null, Unit.Ampere, GetTotalConverterOutputCurrentString, GetTotalConverterOutputCurrentObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalConverterOuputCurrentHelp.Str);
            new ElementData(BindedEqu, 62, CStrConverterTelletia.TotalConverterOuputPower, CStrConverterTelletia.ConverterGroupData, null, Unit.Watt, GetTotalConverterOutputPowerString, GetTotalConverterOutputPowerObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalConverterOuputPowerHelp.Str);
        }

        private void InitConverterGroupCountsData()
        {
            // Count data ids 70 to 78, one for each counter in ConverterGroupLiveData, all
            // disabled by default for recording.
            new ElementData(BindedEqu, 70, CStrConverterTelletia.TotalConvertersAcquired, CStrConverterTelletia.ConverterStatsData, null, Unit.None, GetTotalConvertersAcquiredString, GetTotalConvertersAcquiredObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalConvertersAcquiredHelp.Str);
            new ElementData(BindedEqu, 71, CStrConverterTelletia.TotalSourcingConverters, CStrConverterTelletia.ConverterStatsData, null, Unit.None, GetTotalSourcingConvertersString, GetTotalSourcingConvertersObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalSourcingConvertersHelp.Str);
            new ElementData(BindedEqu, 72, CStrConverterTelletia.TotalFailedConverters, CStrConverterTelletia.ConverterStatsData, null, Unit.None, GetTotalFailedConvertersString, GetTotalFailedConvertersObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalFailedConvertersHelp.Str);
            new ElementData(BindedEqu, 73, CStrConverterTelletia.TotalMinorAlarmConverters, CStrConverterTelletia.ConverterStatsData, null, Unit.None, GetTotalMinorAlarmConvertersString, GetTotalMinorAlarmConvertersObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalMinorAlarmConvertersHelp.Str);
            new ElementData(BindedEqu, 74, CStrConverterTelletia.TotalCommsLostConverters, CStrConverterTelletia.ConverterStatsData, null, Unit.None, GetTotalCommsLostConvertersString, GetTotalCommsLostConvertersObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalCommsLostConvertersHelp.Str);
            new ElementData(BindedEqu, 75, CStrConverterTelletia.TotalFoldbackConverters, CStrConverterTelletia.ConverterStatsData, null, Unit.None, GetTotalFoldbackConvertersString, GetTotalFoldbackConvertersObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalFoldbackConvertersHelp.Str);
            new ElementData(BindedEqu, 76, CStrConverterTelletia.TotalFanFailConverters, CStrConverterTelletia.ConverterStatsData, null, Unit.None, GetTotalFanFailConvertersString, GetTotalFanFailConvertersObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalFanFailConvertersHelp.Str);
            new ElementData(BindedEqu, 77, CStrConverterTelletia.TotalCurrentLimitConverters, CStrConverterTelletia.ConverterStatsData, null, Unit.None, GetTotalCurrentLimitConvertersString, GetTotalCurrentLimitConvertersObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalCurrentLimitConvertersHelp.Str);
            new ElementData(BindedEqu, 78, CStrConverterTelletia.TotalInputVoltageFailConverters, CStrConverterTelletia.ConverterStatsData, null, Unit.None, GetTotalInputVoltageFailConvertersString, GetTotalInputVoltageFailConvertersObject, RecordMode.DisabledByDefault, CStrConverterTelletia.TotalInputVoltageFailConvertersHelp.Str);
        }

        /// <summary>
        /// TableConfig is emptied first, so the table holds only the entries created by the five
        /// Init calls that follow.
        /// </summary>
        public override void InitTableConfig()
        {
            TableConfig.Clear();

            InitSystemConfig();
            InitOutputVoltageAlarmConfig();
            InitLoadCurrentHighConfig();
            InitFailCountConfig();
            InitConverterConfig();
        }

        public void InitSystemConfig()
        {
            // Each range is built from the model's min, max and current value of the same setting.
            new ElementConfig(BindedEqu, 1, CStrConverterTelletia.OutputVoltageSetpoint, CStrGeneric.System, null, Unit.Volt, GetOutputVoltageSetpoint, SetOutputVoltageSetpoint, CStrConverterTelletia.OutputVoltageSetpointHelp.Str, SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageSetpoint, SysModel.OutputBusMax.OutputVoltageSetpoint, SysModel.OutputBus.OutputVoltageSetpoint));
            // Config ids 151 and 152 take the expression objects themselves instead of a getter
            // and setter pair.
            new ElementConfig(BindedEqu, 151, CStrConverterTelletia.LoadVoltageSource, CStrConverterTelletia.SystemDataSources, null, Unit.None, m_LoadVoltageExpression, CStrConverterTelletia.LoadVoltageSourceHelp.Str);
            new ElementConfig(BindedEqu, 152, CStrConverterTelletia.LoadCurrentSource, CStrConverterTelletia.SystemDataSources, null, Unit.None, m_LoadCurrentExpression, CStrConverterTelletia.LoadCurrentSourceHelp.Str);
        }

        private void InitOutputVoltageAlarmConfig()
        {
            // Config ids 10 to 13 hold the output-voltage alarm thresholds and hysteresis values
            // used by IsHighOutputVoltageActive and IsLowOutputVoltageActive.
            new ElementConfig(BindedEqu, 10, CStrConverterTelletia.OutputVoltageHighThreshold, CStrGeneric.AlarmConfig, null, Unit.Volt, GetOutputVoltageHighThreshold, SetOutputVoltageHighThreshold, CStrConverterTelletia.OutputVoltageHighThresholdHelp.Str, SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageHighThreshold, SysModel.OutputBusMax.OutputVoltageHighThreshold, SysModel.OutputBus.OutputVoltageHighThreshold));
            new ElementConfig(BindedEqu, 11, CStrConverterTelletia.OutputVoltageHighHysteresis, CStrGeneric.AlarmConfig, null, Unit.Volt, GetOutputVoltageHighHysteresis, SetOutputVoltageHighHysteresis, CStrConverterTelletia.OutputVoltageHighHysteresisHelp.Str, SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageHighHysteresis, SysModel.OutputBusMax.OutputVoltageHighHysteresis, SysModel.OutputBus.OutputVoltageHighHysteresis));
            new ElementConfig(BindedEqu, 12, CStrConverterTelletia.OutputVoltageLowThreshold, CStrGeneric.AlarmConfig, null, Unit.Volt, GetOutputVoltageLowThreshold, SetOutputVoltageLowThreshold, CStrConverterTelletia.OutputVoltageLowThresholdHelp.Str, SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageLowThreshold, SysModel.OutputBusMax.OutputVoltageLowThreshold, SysModel.OutputBus.OutputVoltageLowThreshold));
            new ElementConfig(BindedEqu, 13, CStrConverterTelletia.OutputVoltageLowHysteresis, CStrGeneric.AlarmConfig, null, Unit.Volt, GetOutputVoltageLowHysteresis, SetOutputVoltageLowHysteresis, CStrConverterTelletia.OutputVoltageLowHysteresisHelp.Str, SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageLowHysteresis, SysModel.OutputBusMax.OutputVoltageLowHysteresis, SysModel.OutputBus.OutputVoltageLowHysteresis));
        }

        public void InitLoadCurrentHighConfig()
        {
            // Config ids 20 and 21 feed IsHighLoadCurrentActive.
            new ElementConfig(BindedEqu, 20, CStrConverterTelletia.LoadCurrentHighThreshold, CStrGeneric.AlarmConfig, null, Unit.Ampere, GetLoadCurrentHighThreshold, SetLoadCurrentHighThreshold, CStrConverterTelletia.LoadCurrentHighThresholdHelp.Str, SomeFunctions.Range(SysModel.OutputBusMin.LoadCurrentHighThreshold, SysModel.OutputBusMax.LoadCurrentHighThreshold, SysModel.OutputBus.LoadCurrentHighThreshold));
            new ElementConfig(BindedEqu, 21, CStrConverterTelletia.LoadCurrentHighHysteresis, CStrGeneric.AlarmConfig, null, Unit.Ampere, GetLoadCurrentHighHysteresis, SetLoadCurrentHighHysteresis, CStrConverterTelletia.LoadCurrentHighHysteresisHelp.Str, SomeFunctions.Range(SysModel.OutputBusMin.LoadCurrentHighHysteresis, SysModel.OutputBusMax.LoadCurrentHighHysteresis, SysModel.OutputBus.LoadCurrentHighHysteresis));
        }

        public void InitFailCountConfig()
        {
            // Config ids 30 and 31 are whole-number counts, parsed with TryParseAndWriteUInt.
            new ElementConfig(BindedEqu, 30, CStrConverterTelletia.MajorFailCountThreshold, CStrGeneric.AlarmConfig, null, Unit.None, GetMajorFailCountThreshold, SetMajorFailCountThreshold, CStrConverterTelletia.MajorFailCountThresholdHelp.Str, SomeFunctions.Range(SysModel.OutputBusMin.MajorFailCountThreshold, SysModel.OutputBusMax.MajorFailCountThreshold, SysModel.OutputBus.MajorFailCountThreshold));
            new ElementConfig(BindedEqu, 31, CStrConverterTelletia.MinorFailCountThreshold, CStrGeneric.AlarmConfig, null, Unit.None, GetMinorFailCountThreshold, SetMinorFailCountThreshold, CStrConverterTelletia.MinorFailCountThresholdHelp.Str, SomeFunctions.Range(SysModel.OutputBusMin.MinorFailCountThreshold, SysModel.OutputBusMax.MinorFailCountThreshold, SysModel.OutputBus.MinorFailCountThreshold));
        }

        public void InitConverterConfig()
        {
            // Config ids 40 to 44 are per-converter settings. The setters here only store them in
            // SysModel.Converters; this class sends no frame for them.
            new ElementConfig(BindedEqu, 40, CStrConverterTelletia.ConverterOvp, CStrConverterTelletia.ConverterSettings, null, Unit.Volt, GetConverterOvp, SetConverterOvp, CStrConverterTelletia.ConverterOvpHelp.Str, SomeFunctions.Range(SysModel.ConvertersMin.Ovp, SysModel.ConvertersMax.Ovp, SysModel.Converters.Ovp));
            new ElementConfig(BindedEqu, 41, CStrConverterTelletia.ConverterInputVoltageShutdown, CStrConverterTelletia.ConverterSettings, null, Unit.Volt, GetConverterInputVoltageShutdown, SetConverterInputVoltageShutdown, CStrConverterTelletia.ConverterInputVoltageShutdownHelp.Str, SomeFunctions.Range(SysModel.ConvertersMin.InputVoltageShutdown, SysModel.ConvertersMax.InputVoltageShutdown, SysModel.Converters.InputVoltageShutdown));
            new ElementConfig(BindedEqu, 42, CStrConverterTelletia.ConverterInputVoltageRestart, CStrConverterTelletia.ConverterSettings, null, Unit.Volt, GetConverterInputVoltageRestart, SetConverterInputVoltageRestart, CStrConverterTelletia.ConverterInputVoltageRestartHelp.Str, SomeFunctions.Range(SysModel.ConvertersMin.InputVoltageRestart, SysModel.ConvertersMax.InputVoltageRestart, SysModel.Converters.InputVoltageRestart));
            new ElementConfig(BindedEqu, 43, CStrConverterTelletia.ConverterStartDelay, CStrConverterTelletia.ConverterSettings, null, Unit.Second, GetConverterStartDelay, SetConverterStartDelay, CStrConverterTelletia.ConverterStartDelayHelp.Str, SomeFunctions.Range(SysModel.ConvertersMin.StartDelay, SysModel.ConvertersMax.StartDelay, SysModel.Converters.StartDelay));
            // The boolean entry's setter uses TryParseAndWriteBoolean, which takes no min and max.
            new ElementConfig(BindedEqu, 44, CStrConverterTelletia.ConverterCurrentLimitEnable, CStrConverterTelletia.ConverterSettings, null, Unit.NoneBool, GetConverterCurrentLimitEnable, SetConverterCurrentLimitEnable, CStrConverterTelletia.ConverterCurrentLimitEnableHelp.Str, SomeFunctions.Range(SysModel.ConvertersMin.CurrentLimitEnable, SysModel.ConvertersMax.CurrentLimitEnable, SysModel.Converters.CurrentLimitEnable));
        }

        /// <summary>
        /// Broadcasts a clear-locate frame on channel 0 using the same RpdoSendBroacast call as the
        /// regulation commands; the unused bytes stay 0.
        /// </summary>
        public void ClearLocateConverters()
        {
            Byte[] data = new Byte[8];
            data[0] = 0x3F; // Clear Group locate
            data[1] = 0x01; // Active
            CompasGlobals.CanOpenMgr.RpdoSendBroacast(3, data, CANChannelMask.CANChannel0);
        }
        /// <summary>
        /// Throws if the converter's proxy is not a ProxyConverterCordex. One such converter in the
        /// dictionary therefore makes every loop that calls this method throw.
        /// </summary>
        public ProxyConverterCordex ProxyConvCordexOf(Converter conv)
        {
            ProxyConverterCordex proxyconv = conv.Proxy as ProxyConverterCordex;
            if (proxyconv == null)
            {
                throw new Exception("Proxy Conv Cordex is null");
            }
            return proxyconv;
        }

        /// <summary>
        /// An id that is not in the dictionary is ignored without error.
        /// </summary>
        public void Locate(UInt32 converterId)
        {
            if (!DicoOfConverters.ContainsKey(converterId)) return;
            ProxyConvCordexOf(DicoOfConverters[converterId]).Locate();
        }

        /// <summary>
        /// No control entries are registered for this system.
        /// </summary>
        public override void InitTableControl()
        {
        }

        /// <summary>
        /// Returns the lowest id starting at 1 that has no converter. For example, with keys {1, 2,
        /// 4} it returns 3, and with an empty dictionary it returns 1.
        /// </summary>
        UInt32 GetEquipmentId()
        {
            for (UInt32 iconv = 1; true; iconv++)
            {
                if (!DicoOfConverters.ContainsKey(iconv))
                {
                    return iconv;
                }
            }
        }

        /// <summary>
        /// Accepts a node only if its id is inside FirstRectNodeId..LastRectNodeId. An id outside
        /// the range returns false and creates nothing.
        /// </summary>
        public bool AddNodeConverterIfMatchesDefaultRules(NodeConverterCordex node)
        {
            if (node.MyNodeId >= FirstRectNodeId && node.MyNodeId <= LastRectNodeId)
            {
                UInt32 equipmentId = GetEquipmentId();
                if (MyDcSystemConverter.DicoOfConverters.ContainsKey(equipmentId))
                {
                    ProxyConvCordexOf(MyDcSystemConverter.DicoOfConverters[equipmentId]).LinkWithCANNodeConverter(node);
                }
                else
                {
                    // Gets or creates the converter for the free equipment id, binds a Cordex
                    // proxy to it, and links that proxy to the CAN node.
                    Converter conv = Converter.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystemConverter, equipmentId, 0);
                    ProxyConverterCordex.BindWithConverter(conv).LinkWithCANNodeConverter(node);
                }

                return true;
            }

            return false;
        }

        public bool RemoveNodeConverterIfMatch(NodeConverterCordex node)
        {
            return false;
        }

        /// <summary>
        /// The update must run first so the regulator receives this cycle's load voltage and
        /// current-limit count.
        /// </summary>
        public override void RefreshSlow()
        {
            UpdateAndCalculateDcSystemVariables();
            // The third argument is the fraction of active converters in current limit; for
            // example, 2 of 8 active converters gives 0.25.
            m_RegulateAndLoadsharing.Run(SysModel.OutputBus.OutputVoltageSetpoint, _output.LoadVoltage.Value, (float)_groupLiveData.TotalCurrentLimitConverters / (float)(_numberOfActiveConverters));
        }

        /// <summary>
        /// Walks all converters once, accumulates sums and counters in locals, then publishes them
        /// to _groupLiveData and refreshes _output.
        /// </summary>
        private void UpdateAndCalculateDcSystemVariables()
        {
            float avgOutputVoltage_V = 0f;
            UInt32 iConv = 0, sourcingCounter = 0, failCounter = 0, minorCounter = 0,
                commsLostCounter = 0, foldbackCounter = 0, fanFailCounter = 0, currentLimitCounter = 0, inputVoltageFailCounter = 0;
            float outputCurrentSum_A = 0f;
            float outputPowerSum_W = 0f;

            // Reset here so the count reflects this pass only.
            _numberOfActiveConverters = 0;

            foreach (Converter conv in DicoOfConverters.Values)
            {
                // Converters not marked present are left out of every total, including
                // TotalConvertersAcquired.
                if (conv.Present == true)
                {
                    iConv++;
                    ProxyConverterCordex pextCanConv = ProxyConvCordexOf(conv);
                    // A comms-lost converter is counted here and then skipped, so it adds nothing
                    // to the sums or the other counters.
                    if (pextCanConv.CommsLost == true)
                    {
                        commsLostCounter++;
                        continue;
                    }
                    // An inactive converter counts toward TotalConvertersAcquired but toward no
                    // other figure.
                    if (pextCanConv.IsActive == false) continue;
                    _numberOfActiveConverters = _numberOfActiveConverters + 1; // only Active Converters
                    avgOutputVoltage_V += pextCanConv.MyCANConverter.OutputVoltage.Value;
                    outputCurrentSum_A += pextCanConv.MyCANConverter.OutputCurrent.Value;
                    outputPowerSum_W += pextCanConv.MyCANConverter.OutputPower;

                    // Sourcing means strictly positive output current; a converter at exactly 0 A
                    // is not counted.
                    if (pextCanConv.MyCANConverter.OutputCurrent.Value > 0.0f)
                    {
                        sourcingCounter++;
                    }
                    if (pextCanConv.MyCANConverter.InFailAlarm == true) failCounter++;
                    if (pextCanConv.MyCANConverter.InMinorAlarm == true) minorCounter++;
                    if (pextCanConv.MyCANConverter.IsFoldbackActive == true) foldbackCounter++;
                    if (pextCanConv.MyCANConverter.InFanFailAlarm == true) fanFailCounter++;
                    if (pextCanConv.MyCANConverter.IsInCurrentLimit == true) currentLimitCounter++;
                    if (pextCanConv.MyCANConverter.InInputVoltageFailAlarm == true) inputVoltageFailCounter++;
                }
            }
            // With no active converter the average is set to 0 rather than dividing by zero.
            if (_numberOfActiveConverters > 0)
            {
                // For example, two active converters at 53.9 V and 54.1 V give a sum of 108.0 and
                // an average of 54.0.
                _groupLiveData.AverageOutputVoltage = avgOutputVoltage_V / _numberOfActiveConverters;
            }
            else
            {
                _groupLiveData.AverageOutputVoltage = 0f;
            }
            _groupLiveData.TotalConverterOutputCurrent = outputCurrentSum_A;
            _groupLiveData.TotalConverterOutputPower = outputPowerSum_W;
            // This count includes present converters that were comms-lost or inactive. For
            // example, 4 present with 1 comms-lost and 1 inactive gives 4 acquired and 2 active.
            _groupLiveData.TotalConvertersAcquired = iConv;
            _groupLiveData.TotalSourcingConverters = sourcingCounter;
            _groupLiveData.TotalFailedConverters = failCounter;
            _groupLiveData.TotalMinorAlarmConverters = minorCounter;
            _groupLiveData.TotalCommsLostConverters = commsLostCounter;
            _groupLiveData.TotalFoldbackConverters = foldbackCounter;
            _groupLiveData.TotalFanFailConverters = fanFailCounter;
            _groupLiveData.TotalCurrentLimitConverters = currentLimitCounter;
            _groupLiveData.TotalInputVoltageFailConverters = inputVoltageFailCounter;
            // The load readings come from the configured expressions, not from the converter sums
            // computed above.
            _output.LoadVoltage = GetFloatExpressionResult(m_LoadVoltageExpression);
            _output.LoadCurrent = GetFloatExpressionResult(m_LoadCurrentExpression);
        }

        /// <summary>
        /// Turns an expression evaluation into a FloatValue. A NaN result or any exception gives
        /// Value 0 with Valid false, so callers that read only Value see 0 for a failed evaluation.
        /// </summary>
        public FloatValue GetFloatExpressionResult(ExpressionEvalEqu expression)
        {
            FloatValue ret;
            try
            {
                Single val = expression.GetFloatFromEval();
                if (!Single.IsNaN(val))
                {
                    ret.Value = val;
                    ret.Valid = true;
                }
                else
                {
                    ret.Value = 0f;
                    ret.Valid = false;
                }
            }
            catch
            {
                ret.Value = 0f;
                ret.Valid = false;
            }
            return ret;
        }

        /// <summary>
        /// Broadcasts the voltage reference step chosen by the regulator as a signed byte in
        /// data[1].
        /// </summary>
        private void SendConverterVoltageAdjustCommand(Single value)
        {
            Byte[] data = new Byte[8];
            data[0] = 0x04; // broadcast reference
            // The float is truncated to a signed byte and its bit pattern is stored as a byte. For
            // example, -3.7 becomes -3, stored as 0xFD, and 2.9 becomes 2.
            data[1] = (Byte)(SByte)value;
            CompasGlobals.CanOpenMgr.RpdoSendBroacast(3, data, CANChannelMask.CANChannel0);

            // The broadcast value is cast back to SByte so the log shows the signed step, -3
            // rather than 253.
            string debugString = "VOLTAGE_REF - Target: " + value.ToString("F2") + " - Error:" + value.ToString("F2") + " - Broadcast "
                + ((SByte)data[1]).ToString(StringMgr.TheCultureInfo);
            CompasGlobals.LogMgr.LogStringsRegulation.Debug(debugString);
        }

        /// <summary>
        /// Broadcasts a capture request, then resets each converter's captured current to invalid
        /// and zero and calls AskRefresh.
        /// </summary>
        private void SendConverterCaptureCurrentCommand()
        {
            Byte[] data = new Byte[8];
            data[0] = 0x49; // Broadcast capturing of output current
            CompasGlobals.CanOpenMgr.RpdoSendBroacast(3, data, CANChannelMask.CANChannel0);

            // While a converter's captured value stays invalid, GetMinMaxAverage reports the data
            // as not valid, unless that converter's comms are lost.
            foreach (Converter conv in DicoOfConverters.Values)
            {
                ProxyConverterCordex proxyConv = ProxyConvCordexOf(conv);
                proxyConv.MyCANConverter.CapturedOutputCurrent.Valid = false;
                proxyConv.MyCANConverter.CapturedOutputCurrent.CoEntValue = 0;
                proxyConv.MyCANConverter.CapturedOutputCurrent.AskRefresh();
            }
        }

        /// <summary>
        /// Reports the average, min and max of the captured currents. Data is marked invalid if any
        /// reachable converter's capture is invalid or if no reading was usable.
        /// </summary>
        private void GetMinMaxAverage(out Single average, out Single min, out Single max, out Boolean isValidData)
        {
            Boolean validData = true;
            Single sum = 0.0f;
            Single maximum = 0.0f;
            // Min starts at 100 and max at 0, matching the 100 cap applied below. If nothing is
            // usable, min is returned as 100 and max as 0.
            Single minimum = 100.0f;
            int counter = 0;

            foreach (Converter conv in DicoOfConverters.Values)
            {
                ProxyConverterCordex pextCanConv = ProxyConvCordexOf(conv);
                // An invalid capture from a converter whose comms are up marks the whole set
                // invalid, but the loop continues to gather the other readings.
                if (pextCanConv.MyCANConverter.CapturedOutputCurrent.Valid == false && pextCanConv.CommsLost == false)
                {
                    validData = false;
                }
                else
                {
                    Single current = pextCanConv.MyCANConverter.CapturedOutputCurrent.Value;
                    // Only active converters with a captured value of 100 or less enter the sums;
                    // comms-lost converters reach this branch and are judged by their last
                    // captured value.
                    if (pextCanConv.MyCANConverter.CapturedOutputCurrent.Value <= 100f && pextCanConv.IsActive == true)
                    {
                        sum += current;
                        if (current > maximum) maximum = current;
                        if (current < minimum) minimum = current;
                        counter++;
                        CompasGlobals.LogMgr.LogStringsRegulation.Debug("current ratio: " + pextCanConv.MyCANConverter.CapturedOutputCurrent.Value);
                    }
                }
            }
            // For example, usable captures of 40, 50 and 60 give a sum of 150 over a counter of 3,
            // so average 50, min 40 and max 60.
            average = sum;
            min = minimum;
            max = maximum;
            isValidData = validData;

            // With no usable reading, average stays at the sum of 0 and isValidData is forced to
            // false.
            if (counter > 0)
            {
                average = average / counter;
            }
            else
            {
                isValidData = false;
            }
        }

        /// <summary>
        /// Broadcasts the regulator's new load-share value in data[1].
        /// </summary>
        private void SendLoadShareCommand(float newCurrent)
        {
            Byte[] data = new Byte[8];
            data[0] = 0x05; // broadcast current_lim
            // The value is truncated to an unsigned integer and only its low byte is kept; for
            // example, 37.9 is sent as 37.
            data[1] = (Byte)(UInt32)newCurrent;

            CompasGlobals.CanOpenMgr.RpdoSendBroacast(3, data, CANChannelMask.CANChannel0);
            string debugString = "REQUESTING CURRENT UPDATE FINISHED - SENT NEW RATIO : " + data[1].ToString(StringMgr.TheCultureInfo)
                + " - SUM IS " + newCurrent.ToString("F2");
            CompasGlobals.LogMgr.LogStringsRegulation.Debug(debugString);
        }

        /// <summary>
        /// Once the alarm is on, the threshold drops by the hysteresis. For example, a threshold of
        /// 56 with hysteresis 0.5 raises the alarm above 56 and clears it only at or below 55.5.
        /// </summary>
        bool IsHighOutputVoltageActive()
        {
            Single threshold_V = SysModel.OutputBus.OutputVoltageHighThreshold;
            if (HighOutputVoltage.IsOn == true)
            {
                threshold_V -= SysModel.OutputBus.OutputVoltageHighHysteresis;
            }
            return _output.LoadVoltage.Value > threshold_V;
        }
        /// <summary>
        /// Once the alarm is on, the threshold rises by the hysteresis. For example, a threshold of
        /// 44 with hysteresis 0.5 raises the alarm below 44 and clears it only at 44.5 or above.
        /// </summary>
        bool IsLowOutputVoltageActive()
        {

            Single threshold_V = SysModel.OutputBus.OutputVoltageLowThreshold;
            if (LowOutputVoltage.IsOn == true)
            {
                threshold_V += SysModel.OutputBus.OutputVoltageLowHysteresis;
            }

            return _output.LoadVoltage.Value < threshold_V;
        }
        /// <summary>
        /// Same hysteresis scheme as the high voltage check, applied to the expression-based load
        /// current.
        /// </summary>
        bool IsHighLoadCurrentActive()
        {
            Single threshold_A = SysModel.OutputBus.LoadCurrentHighThreshold;
            if (HighLoadCurrent.IsOn == true)
            {
                threshold_A -= SysModel.OutputBus.LoadCurrentHighHysteresis;
            }
            return _output.LoadCurrent.Value > threshold_A;
        }
        /// <summary>
        /// Uses an inclusive comparison, so a threshold of 3 is reached by exactly 3 failed
        /// converters; a threshold of 0 makes the check true with no failed converter.
        /// </summary>
        bool IsMajorFailCountActive()
        {
            return _groupLiveData.TotalFailedConverters >= SysModel.OutputBus.MajorFailCountThreshold;
        }
        bool IsMinorFailCountActive()
        {
            return _groupLiveData.TotalFailedConverters >= SysModel.OutputBus.MinorFailCountThreshold;
        }
        /// <summary>
        /// Each of these per-condition checks is true as soon as one converter was counted in that
        /// state during the last update.
        /// </summary>
        bool IsConverterFailActive()
        {
            return _groupLiveData.TotalFailedConverters != 0;
        }
        bool IsConverterMinorActive()
        {
            return _groupLiveData.TotalMinorAlarmConverters != 0;
        }
        bool IsConverterCommsLostActive()
        {
            return _groupLiveData.TotalCommsLostConverters != 0;
        }
        bool IsConverterFanFailActive()
        {
            return _groupLiveData.TotalFanFailConverters != 0;
        }
        bool IsConverterInputVoltageFailActive()
        {
            return _groupLiveData.TotalInputVoltageFailConverters != 0;
        }
        /// <summary>
        /// Voltages and currents are shown with two decimals in StringMgr.TheNumberFormat; the
        /// object getters return the raw Single.
        /// </summary>
        string GetLoadVoltageString()
        {
            return _output.LoadVoltage.Value.ToString("F2", StringMgr.TheNumberFormat);
        }
        object GetLoadVoltageObject()
        {
            return _output.LoadVoltage.Value;
        }
        string GetLoadCurrentString()
        {
            return _output.LoadCurrent.Value.ToString("F2", StringMgr.TheNumberFormat);
        }
        object GetLoadCurrentObject()
        {
            return _output.LoadCurrent.Value;
        }
        string GetAverageOutputVoltageString()
        {
            return _groupLiveData.AverageOutputVoltage.ToString("F2", StringMgr.TheNumberFormat);
        }
        object GetAverageOutputVoltageObject()
        {
            return _groupLiveData.AverageOutputVoltage;
        }
        /// <summary>
        /// The group sums of current and power are shown rounded to whole units with F0.
        /// </summary>
        string GetTotalConverterOutputCurrentString()
        {
            return _groupLiveData.TotalConverterOutputCurrent.ToString("F0", StringMgr.TheNumberFormat);
        }
        object GetTotalConverterOutputCurrentObject()
        {
            return _groupLiveData.TotalConverterOutputCurrent;
        }
        string GetTotalConverterOutputPowerString()
        {
            return _groupLiveData.TotalConverterOutputPower.ToString("F0", StringMgr.TheNumberFormat);
        }
        object GetTotalConverterOutputPowerObject()
        {
            return _groupLiveData.TotalConverterOutputPower;
        }
        /// <summary>
        /// The counts use the D format, which gives a plain integer with no separators.
        /// </summary>
        string GetTotalConvertersAcquiredString()
        {
            return _groupLiveData.TotalConvertersAcquired.ToString("D", StringMgr.TheNumberFormat);
        }
        object GetTotalConvertersAcquiredObject()
        {
            return _groupLiveData.TotalConvertersAcquired;
        }
        string GetTotalSourcingConvertersString()
        {
            return _groupLiveData.TotalSourcingConverters.ToString("D", StringMgr.TheNumberFormat);
        }
        object GetTotalSourcingConvertersObject()
        {
            return _groupLiveData.TotalSourcingConverters;
        }
        string GetTotalFailedConvertersString()
        {
            return _groupLiveData.TotalFailedConverters.ToString("D", StringMgr.TheNumberFormat);
        }
        object GetTotalFailedConvertersObject()
        {
            return _groupLiveData.TotalFailedConverters;
        }
        string GetTotalMinorAlarmConvertersString()
        {
            return _groupLiveData.TotalMinorAlarmConverters.ToString("D", StringMgr.TheNumberFormat);
        }
        object GetTotalMinorAlarmConvertersObject()
        {
            return _groupLiveData.TotalMinorAlarmConverters;
        }
        string GetTotalCommsLostConvertersString()
        {
            return _groupLiveData.TotalCommsLostConverters.ToString("D", StringMgr.TheNumberFormat);
        }
        object GetTotalCommsLostConvertersObject()
        {
            return _groupLiveData.TotalCommsLostConverters;
        }
        string GetTotalFoldbackConvertersString()
        {
            return _groupLiveData.TotalFoldbackConverters.ToString("D", StringMgr.TheNumberFormat);
        }
        object GetTotalFoldbackConvertersObject()
        {
            return _groupLiveData.TotalFoldbackConverters;
        }
        string GetTotalFanFailConvertersString()
        {
            return _groupLiveData.TotalFanFailConverters.ToString("D", StringMgr.TheNumberFormat);
        }
        object GetTotalFanFailConvertersObject()
        {
            return _groupLiveData.TotalFanFailConverters;
        }
        string GetTotalCurrentLimitConvertersString()
        {
            return _groupLiveData.TotalCurrentLimitConverters.ToString("D", StringMgr.TheNumberFormat);
        }
        object GetTotalCurrentLimitConvertersObject()
        {
            return _groupLiveData.TotalCurrentLimitConverters;
        }
        string GetTotalInputVoltageFailConvertersString()
        {
            return _groupLiveData.TotalInputVoltageFailConverters.ToString("D", StringMgr.TheNumberFormat);
        }
        object GetTotalInputVoltageFailConvertersObject()
        {
            return _groupLiveData.TotalInputVoltageFailConverters;
        }
        /// <summary>
        /// Config getters format the current SysModel value. Each setter passes the field by ref,
        /// with its model min and max, to a SomeFunctions parse-and-write helper and wraps the
        /// outcome with TrySet.
        /// </summary>
        string GetOutputVoltageSetpoint()
        {
            return SysModel.OutputBus.OutputVoltageSetpoint.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetOutputVoltageSetpoint(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageSetpoint, SysModel.OutputBusMin.OutputVoltageSetpoint, SysModel.OutputBusMax.OutputVoltageSetpoint));
        }
        string GetOutputVoltageHighThreshold()
        {
            return SysModel.OutputBus.OutputVoltageHighThreshold.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetOutputVoltageHighThreshold(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageHighThreshold, SysModel.OutputBusMin.OutputVoltageHighThreshold, SysModel.OutputBusMax.OutputVoltageHighThreshold));
        }
        string GetOutputVoltageHighHysteresis()
        {
            return SysModel.OutputBus.OutputVoltageHighHysteresis.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetOutputVoltageHighHysteresis(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageHighHysteresis, SysModel.OutputBusMin.OutputVoltageHighHysteresis, SysModel.OutputBusMax.OutputVoltageHighHysteresis));
        }
        string GetOutputVoltageLowThreshold()
        {
            return SysModel.OutputBus.OutputVoltageLowThreshold.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetOutputVoltageLowThreshold(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageLowThreshold, SysModel.OutputBusMin.OutputVoltageLowThreshold, SysModel.OutputBusMax.OutputVoltageLowThreshold));
        }
        string GetOutputVoltageLowHysteresis()
        {
            return SysModel.OutputBus.OutputVoltageLowHysteresis.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetOutputVoltageLowHysteresis(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageLowHysteresis, SysModel.OutputBusMin.OutputVoltageLowHysteresis, SysModel.OutputBusMax.OutputVoltageLowHysteresis));
        }
        string GetLoadCurrentHighThreshold()
        {
            return SysModel.OutputBus.LoadCurrentHighThreshold.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetLoadCurrentHighThreshold(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.LoadCurrentHighThreshold, SysModel.OutputBusMin.LoadCurrentHighThreshold, SysModel.OutputBusMax.LoadCurrentHighThreshold));
        }
        string GetLoadCurrentHighHysteresis()
        {
            return SysModel.OutputBus.LoadCurrentHighHysteresis.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetLoadCurrentHighHysteresis(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.LoadCurrentHighHysteresis, SysModel.OutputBusMin.LoadCurrentHighHysteresis, SysModel.OutputBusMax.LoadCurrentHighHysteresis));
        }
        /// <summary>
        /// The count thresholds are formatted with the number format only, since they are whole
        /// numbers.
        /// </summary>
        string GetMajorFailCountThreshold()
        {
            return SysModel.OutputBus.MajorFailCountThreshold.ToString(StringMgr.TheNumberFormat);
        }
        SetValueCode SetMajorFailCountThreshold(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.OutputBus.MajorFailCountThreshold, SysModel.OutputBusMin.MajorFailCountThreshold, SysModel.OutputBusMax.MajorFailCountThreshold));
        }
        string GetMinorFailCountThreshold()
        {
            return SysModel.OutputBus.MinorFailCountThreshold.ToString(StringMgr.TheNumberFormat);
        }
        SetValueCode SetMinorFailCountThreshold(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.OutputBus.MinorFailCountThreshold, SysModel.OutputBusMin.MinorFailCountThreshold, SysModel.OutputBusMax.MinorFailCountThreshold));
        }
        string GetConverterOvp()
        {
            return SysModel.Converters.Ovp.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetConverterOvp(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.Converters.Ovp, SysModel.ConvertersMin.Ovp, SysModel.ConvertersMax.Ovp));
        }
        string GetConverterInputVoltageShutdown()
        {
            return SysModel.Converters.InputVoltageShutdown.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetConverterInputVoltageShutdown(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.Converters.InputVoltageShutdown, SysModel.ConvertersMin.InputVoltageShutdown, SysModel.ConvertersMax.InputVoltageShutdown));
        }
        string GetConverterInputVoltageRestart()
        {
            return SysModel.Converters.InputVoltageRestart.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetConverterInputVoltageRestart(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.Converters.InputVoltageRestart, SysModel.ConvertersMin.InputVoltageRestart, SysModel.ConvertersMax.InputVoltageRestart));
        }
        string GetConverterStartDelay()
        {
            return SysModel.Converters.StartDelay.ToString("F2", StringMgr.TheNumberFormat);
        }
        SetValueCode SetConverterStartDelay(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.Converters.StartDelay, SysModel.ConvertersMin.StartDelay, SysModel.ConvertersMax.StartDelay));
        }
        /// <summary>
        /// The boolean setting is shown through its default ToString with the number format.
        /// </summary>
        string GetConverterCurrentLimitEnable()
        {
            return SysModel.Converters.CurrentLimitEnable.ToString(StringMgr.TheNumberFormat);
        }
        SetValueCode SetConverterCurrentLimitEnable(String value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref SysModel.Converters.CurrentLimitEnable));
        }
    }
}
