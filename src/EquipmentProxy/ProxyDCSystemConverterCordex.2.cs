/*
 * Monitors and regulates a group of CAN-connected DC converters as one system. The constructor
 * builds the load voltage and load current expressions and a regulation object wired to four
 * private callbacks, and the Init methods create description, alarm, data and config elements
 * whose lambdas read the shared Output, GroupLiveData and SysModel fields. On each RefreshSlow,
 * UpdateAndCalculateDcSystemVariables rebuilds GroupLiveData from the converter dictionary and
 * evaluates both expressions into Output. The regulator then runs with the setpoint, the load
 * voltage and the fraction of active converters in current limit. It acts back through broadcast
 * CAN frames and reads captured currents through GetMinMaxAverage, while converter nodes enter the
 * dictionary through AddNodeConverterIfMatchesDefaultRules.
 */
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using System;
using System.Collections.Generic;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// Proxy for a DC converter system. It holds the system model that every alarm rule and config
    /// element reads and writes, and it aggregates the per-converter proxies found in the system's
    /// converter dictionary.
    /// </summary>
    public class ProxyDCSystemConverterCordex : ProxyEquipment
    {
        /// <summary>
        /// Default source expressions for load voltage and load current. Each is passed both to the
        /// ExpressionEval constructor and to PrepareExpressionEval, and stays in effect until a
        /// Load Voltage Source or Load Current Source config write replaces it.
        /// </summary>
        private const string DefaultLoadVoltageExpression = "@(data60)";
        private const string DefaultLoadCurrentExpression = "@(data61)";

        /// <summary>
        /// The equipment this proxy was built from. Its DicoOfConverters is the single dictionary
        /// behind both the DicoOfConverters property and AddNodeConverterIfMatchesDefaultRules.
        /// </summary>
        public DCSystemConverter MyDCSystem;
        /// <summary>
        /// Holds the live thresholds, hysteresis values, setpoint and converter settings, plus
        /// their Min and Max bounds. Alarm rules read these values on every evaluation, so a config
        /// write takes effect at the next alarm check.
        /// </summary>
        public DCConverterSystemModel SysModel;

        /// <summary>
        /// Regulation object created last in the constructor. RefreshSlow calls its Run method, and
        /// it drives the CAN bus only through the four callbacks handed to it.
        /// </summary>
        private LoadshareAndVoltageregulate m_RegulateAndLoadsharing;

        

        /// <summary>
        /// Latest evaluated load voltage and load current. The whole struct field is overwritten at
        /// the end of each UpdateAndCalculateDcSystemVariables pass, and the high/low voltage and
        /// high current alarms compare against it.
        /// </summary>
        public ConverterSystemLiveData Output;
        /// <summary>
        /// Kept in fields, unlike the group data elements, so that the history length of the two
        /// load elements can be reset right after creation.
        /// </summary>
        private ElementData m_LoadVoltageElement;
        private ElementData m_LoadCurrentElement;
        /// <summary>
        /// Per-pass aggregate of the converter group. Every field is reassigned in each
        /// UpdateAndCalculateDcSystemVariables pass from counts taken over present converters only.
        /// </summary>
        public ConverterGroupLiveData GroupLiveData;

        /// <summary>
        /// Both expressions are passed by ref to the preparation and evaluation calls, so the field
        /// itself holds whatever those calls leave in it.
        /// </summary>
        private ExpressionEval m_LoadVoltageExpression;
        private ExpressionEval m_LoadCurrentExpression;

        /// <summary>
        /// These three alarms are stored because each activation rule reads its own IsOn state to
        /// apply hysteresis.
        /// </summary>
        public ElementAlarm HighOutputVoltage;
        public ElementAlarm LowOutputVoltage;
        public ElementAlarm HighLoadCurrent;
        /// <summary>
        /// Inclusive node ID window used by AddNodeConverterIfMatchesDefaultRules. The constructor
        /// sets it to 1..100, so node 100 is accepted and node 101 is rejected.
        /// </summary>
        public uint FirstRectNodeID;
        public uint LastRectNodeID;
        /// <summary>
        /// Number of present, communicating, active converters from the last pass. It is the
        /// divisor for the average output voltage and for the current-limit fraction passed to the
        /// regulator.
        /// </summary>
        private uint m_NumberOfActiveConverters;

        /// <summary>
        /// A float paired with a flag. GetFloatExpressionResult sets valid to false and value to 0
        /// when evaluation yields null or throws.
        /// </summary>
        public struct FloatValue
        {
            public bool valid;
            public float value;
        }
        public struct ConverterSystemLiveData
        {
            public FloatValue LoadVoltage;
            public FloatValue LoadCurrent;
        }

        /// <summary>
        /// Counters and sums from the last pass. Fault counters such as failed, minor, foldback,
        /// fan, current limit and input voltage fail include only converters that are active and
        /// not in comms loss, while TotalCommsLostConverters counts the others.
        /// </summary>
        public struct ConverterGroupLiveData
        {
            public float AverageOutputVoltage;
            public float TotalConverterOutputCurrent;
            public float TotalConverterOutputPower;
            public uint TotalConvertersAcquired;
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
        /// Passes straight through to MyDCSystem, so a converter added there is visible here
        /// immediately without copying.
        /// </summary>
        public Dictionary<uint, Equipments.Converter> DicoOfConverters { get { return MyDCSystem.DicoOfConverters; } }

        /// <summary>
        /// Setup order matters: both expressions must exist before any config getter reads their
        /// Expression property. The regulator is built last, after InitTableAll, because it
        /// captures the callback methods defined below.
        /// </summary>
        public ProxyDCSystemConverterCordex(Equipments.DCSystemConverter dcsystem)
            : base(dcsystem)
        {

            // The starting model comes from a static member of DCConverterSystemModel. Every
            // threshold, bound and setpoint used later is read from SysModel.
            SysModel = DCConverterSystemModel.DCConverterSystem48To24;

            FirstRectNodeID = 1;
            LastRectNodeID = 100;

            MyDCSystem = dcsystem;

            m_LoadVoltageExpression = new ExpressionEval(DefaultLoadVoltageExpression, CompasMonitoringGlobals);
            MyDCSystem.PrepareExpressionEval(ref m_LoadVoltageExpression, DefaultLoadVoltageExpression);

            m_LoadCurrentExpression = new ExpressionEval(DefaultLoadCurrentExpression, CompasMonitoringGlobals);
            MyDCSystem.PrepareExpressionEval(ref m_LoadCurrentExpression, DefaultLoadCurrentExpression);

            MyDCSystem.InitTableAll();

            // The four delegates are the regulator's only path to the hardware: a voltage adjust
            // broadcast, a current capture broadcast, a min/max/average query over captured
            // currents, and a load share broadcast.
            m_RegulateAndLoadsharing  = new LoadshareAndVoltageregulate(SendConverterVoltageAdjustCommand, 
                                                                        SendConverterCaptureCurrentCommand,
                                                                        GetMinMaxAverage,
                                                                        SendLoadShareCommand);
        }

        public override void InitTableDescription()
        {
            MyDCSystem.AddStandardEquipmentDescriptionReference(1, 2);
        }

        public override void InitTableAlarm()
        {
            // Hysteresis lets the alarm clear at a lower level than it sets. For example, with
            // threshold 56 V and hysteresis 0.5 V, the alarm turns on above 56 V and stays on
            // until the voltage falls to 55.5 V or below.
            this.HighOutputVoltage = new ElementAlarm(this.BindedEqu, 3, "Output Voltage High", "Output Bus", SomeEnum.SeverityType.Minor, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                                     new ElementAlarm.ActivationRules(() =>
                                     {
                                         float threshold = this.SysModel.OutputBus.OutputVoltageHighThreshold;
                                         if (this.HighOutputVoltage.IsOn) threshold -= this.SysModel.OutputBus.OutputVoltageHighHysteresis;
                                         return this.Output.LoadVoltage.value > threshold;
                                     }),
                                     "The output voltage has exceeded the threshold.");

            // Mirror image of the high alarm. With threshold 48 V and hysteresis 0.5 V, the alarm
            // turns on below 48 V and clears only once the voltage reaches 48.5 V or more.
            this.LowOutputVoltage = new ElementAlarm(this.BindedEqu, 4, "Output Voltage Low", "Output Bus", SomeEnum.SeverityType.Minor, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                                     new ElementAlarm.ActivationRules(() =>
                                     {
                                         float threshold = this.SysModel.OutputBus.OutputVoltageLowThreshold;
                                         if (this.LowOutputVoltage.IsOn) threshold += this.SysModel.OutputBus.OutputVoltageLowHysteresis;
                                         return this.Output.LoadVoltage.value < threshold;
                                     }),
                                     "The output voltage has fallen below the threshold.");

            // Created with SeverityType.Disabled, but it uses the same hysteresis scheme as the
            // voltage alarms, applied to Output.LoadCurrent.
            this.HighLoadCurrent = new ElementAlarm(this.BindedEqu, 5, "Load Current High", "Output Bus", SomeEnum.SeverityType.Disabled, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                                   new ElementAlarm.ActivationRules(() =>
                                   {
                                       float threshold = this.SysModel.OutputBus.LoadCurrentHighThreshold;
                                       if (this.HighLoadCurrent.IsOn) threshold -= this.SysModel.OutputBus.LoadCurrentHighHysteresis;
                                       return this.Output.LoadCurrent.value > threshold;
                                   }),
                                   "The current to the load has exceeded the threshold.");

            // *** Major Fail Count
            new ElementAlarm(this.BindedEqu, 6, "Major Fail Count", "Converter Group", SomeEnum.SeverityType.Major, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                new ElementAlarm.ActivationRules(
                    () =>
                    {
                        // The comparison is greater-or-equal, so a threshold of 3 fires at exactly
                        // 3 failed converters. A threshold of 0 makes the rule true even with no
                        // failures.
                        return ((this.GroupLiveData.TotalFailedConverters) >= this.SysModel.OutputBus.MajorFailCountThreshold);
                    }),
                "The number of failed converters exceeds the threshold.");


            // *** Minor Fail Count
            new ElementAlarm(this.BindedEqu, 7, "Minor Fail Count", "Converter Group", SomeEnum.SeverityType.Minor, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                new ElementAlarm.ActivationRules(
                    () =>
                    {
                        // Uses the same failed count as the major alarm but a separate threshold,
                        // so both can be active at once when the count reaches both limits.
                        return ((this.GroupLiveData.TotalFailedConverters) >= this.SysModel.OutputBus.MinorFailCountThreshold);
                    }),
                "The number of failed converters exceeds the threshold.");

            // *** Converter Fail
            new ElementAlarm(this.BindedEqu, 8, "Converter Fail", "Converter Group", SomeEnum.SeverityType.Minor, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                new ElementAlarm.ActivationRules(
                    () =>
                    {
                        // Fires as soon as any converter counted in the last pass is in fail
                        // alarm. That count excludes comms-lost and inactive converters.
                        return ((this.GroupLiveData.TotalFailedConverters) > 0);
                    }),
                "At least one converter has failed");

            // *** Converter Minor
            new ElementAlarm(this.BindedEqu, 9, "Converter Minor", "Converter Group", SomeEnum.SeverityType.Minor, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                new ElementAlarm.ActivationRules(
                    () =>
                    {
                        // The count comes from InMinorAlarm on active converters, so a converter
                        // that is both minor and failed still adds to this count.
                        return ((this.GroupLiveData.TotalMinorAlarmConverters) > 0);
                    }),
                "At least one converter has a minor alarm");

            // *** Converter Comms Lost
            new ElementAlarm(this.BindedEqu, 10, "Converter Comms Lost", "Converter Group", SomeEnum.SeverityType.Minor, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                new ElementAlarm.ActivationRules(
                    () =>
                    {
                        // Comms-lost converters are counted before the active check, so this alarm
                        // sees converters that the fault counters skip.
                        return ((this.GroupLiveData.TotalCommsLostConverters) > 0);
                    }),
                "At least one converter has lost communication with the controller.");

            // *** Converter Fan Fail
            new ElementAlarm(this.BindedEqu, 11, "Converter Fan Fail", "Converter Group", SomeEnum.SeverityType.Minor, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                new ElementAlarm.ActivationRules(
                    () =>
                    {
                        // Driven by TotalFanFailConverters, which counts only active,
                        // communicating converters in fan fail.
                        return ((this.GroupLiveData.TotalFanFailConverters) > 0);
                    }),
                "At least one converter has a fan fail alarm");

            // *** Converter Input Voltage Fail
            new ElementAlarm(this.BindedEqu, 12, "Converter Input Voltage Fail", "Converter Group", SomeEnum.SeverityType.Minor, ACTIVATION_ELTYPE_InNormalUse_ConnectionStatus_AlarmView_and_InMaskedUse,
                new ElementAlarm.ActivationRules(
                    () =>
                    {
                        // Driven by TotalInputVoltageFailConverters from the last
                        // UpdateAndCalculateDcSystemVariables pass.
                        return ((this.GroupLiveData.TotalInputVoltageFailConverters) > 0);
                    }),
                "At least one converter has an input voltage fail alarm.");
        }

        /// <summary>
        /// Creates the two system elements first, then the three group value elements, then the
        /// nine group count elements.
        /// </summary>
        public override void InitTableData()
        {
            InitConverterSytemData();
            InitConverterGroupData();
            InitConverterGroupCountsData();
        }

        private void InitConverterSytemData()
        {
            // *** Load Voltage
            this.m_LoadVoltageElement = new ElementData(this.BindedEqu, 11, "Load Voltage", "System Data", "", SomeEnum.Unit.Volt,
                () => this.Output.LoadVoltage.value.ToString("F2", CompasStaticVars.TheNumberFormat),
                () => this.Output.LoadVoltage.value, newAlarm: true, shortDescription: "The system load voltage in volts.");
            // The history record is re-sized right after creation, which is the reason these two
            // elements are kept in fields.
            this.m_LoadVoltageElement.TheElementDataRecord.ReInitLength(120, 1440, 48, 366);

            // *** Load Current
            this.m_LoadCurrentElement = new ElementData(this.BindedEqu, 12, "Load Current", "System Data", "", SomeEnum.Unit.Ampere,
                () => this.Output.LoadCurrent.value.ToString("F2", CompasStaticVars.TheNumberFormat),
                () => this.Output.LoadCurrent.value, newAlarm: true, shortDescription: "The system load current in amps.");
            this.m_LoadCurrentElement.TheElementDataRecord.ReInitLength(120, 1440, 48, 366);
        }

        private void InitConverterGroupData()
        {
            // The average covers only active converters. With none active,
            // UpdateAndCalculateDcSystemVariables stores 0 instead of dividing.
            ElementData ConvElementAverageConverterOutputVoltage = new ElementData(this.BindedEqu, 60, "Average Converter Output Voltage", "Converter Group Data", "",
                SomeEnum.Unit.Volt,
                () => this.GroupLiveData.AverageOutputVoltage.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.AverageOutputVoltage,
                newAlarm: false, shortDescription: "The average output voltage of all communicating, non-failed converters.");

            // Formatted with no decimals, unlike the two-decimal average voltage, so 123.6 A
            // displays as 124.
            ElementData ConvCompilationElementTotalConverterOutputCurrent = new ElementData(this.BindedEqu, 61, "Total Converter Output Current", "Converter Group Data", "",
                SomeEnum.Unit.Ampere,
                () => this.GroupLiveData.TotalConverterOutputCurrent.ToString("F0", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalConverterOutputCurrent,
                newAlarm: false, shortDescription: "The output current sum of all communicating, non-failed converters.");

            ElementData ConvCompilationElementTotalConverterOutputPower = new ElementData(this.BindedEqu, 62, "Total Converter Output Power", "Converter Group Data", "",
                SomeEnum.Unit.Watt,
                () => this.GroupLiveData.TotalConverterOutputPower.ToString("F0", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalConverterOutputPower,
                newAlarm: false, shortDescription: "The output power sum of all communicating, non-failed converters.");
        }

        private void InitConverterGroupCountsData()
        {
            // Counts every converter whose Present flag is set, whether or not it communicates or
            // is active.
            ElementData ConvCompilationElementTotalConvertersAcquired = new ElementData(this.BindedEqu, 70, "Total Converters Acquired", "Converter Statistics Data", "",
                SomeEnum.Unit.None,
                () => this.GroupLiveData.TotalConvertersAcquired.ToString("D", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalConvertersAcquired,
                newAlarm: false, shortDescription: "The number of converters acquired on the CAN bus.");

            // A converter counts as sourcing only when its output current is strictly greater than
            // 0 and it is active.
            ElementData ConvCompilationElementTotalSourcingConverters = new ElementData(this.BindedEqu, 71, "Total Sourcing Converters", "Converter Statistics Data", "",
                SomeEnum.Unit.None,
                () => this.GroupLiveData.TotalSourcingConverters.ToString("D", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalSourcingConverters,
                newAlarm: false, shortDescription: "The number of converters sourcing current.");

            ElementData ConvCompilationElementTotalFailedConverters = new ElementData(this.BindedEqu, 72, "Total Failed Converters ", "Converter Statistics Data", "",
                SomeEnum.Unit.None,
                () => this.GroupLiveData.TotalFailedConverters.ToString("D", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalFailedConverters,
                newAlarm: false, shortDescription: "The number of failed converters.");

            ElementData ConvCompilationElementTotalMinorAlarmConverters = new ElementData(this.BindedEqu, 73, "Total Minor Alarm Converters ", "Converter Statistics Data", "",
                SomeEnum.Unit.None,
                () => this.GroupLiveData.TotalMinorAlarmConverters.ToString("D", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalMinorAlarmConverters,
                newAlarm: false, shortDescription: "The number of converters with a minor alarm but no fail alarm.");

            // These nine elements are built in locals and never stored; their getter lambdas read
            // GroupLiveData each time they are called.
            ElementData ConvCompilationElementTotalCommsLostConverters = new ElementData(this.BindedEqu, 74, "Total Communication Lost Converters ", "Converter Statistics Data", "",
                SomeEnum.Unit.None,
                () => this.GroupLiveData.TotalCommsLostConverters.ToString("D", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalCommsLostConverters,
                newAlarm: false, shortDescription: "The number of converters that have lost CAN communication.");

            ElementData ConvCompilationElementTotalFoldbackConverters = new ElementData(this.BindedEqu, 75, "Total Converters with Reduced Output", "Converter Statistics Data", "",
                SomeEnum.Unit.None,
                () => this.GroupLiveData.TotalFoldbackConverters.ToString("D", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalFoldbackConverters,
                newAlarm: false, shortDescription: "The number of converters that have reduced output power capability.");

            ElementData ConvCompilationElementTotalFanFailConverters = new ElementData(this.BindedEqu, 76, "Total Fan Failed Converters", "Converter Statistics Data", "",
                SomeEnum.Unit.None,
                () => this.GroupLiveData.TotalFanFailConverters.ToString("D", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalFanFailConverters,
                newAlarm: false, shortDescription: "The number of converters that have a failed fan.");

            ElementData ConvCompilationElementTotalCurrentLimitConverters = new ElementData(this.BindedEqu, 77, "Total Converters in Current Limit", "Converter Statistics Data", "",
                SomeEnum.Unit.None,
                () => this.GroupLiveData.TotalCurrentLimitConverters.ToString("D", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalCurrentLimitConverters,
                newAlarm: false, shortDescription: "The number of converters that are in current limit.");

            ElementData ConvCompilationElementTotalInputVoltageFailConverters = new ElementData(this.BindedEqu, 78, "Total Converters in Input Voltage Fail", "Converter Statistics Data", "",
                SomeEnum.Unit.None,
                () => this.GroupLiveData.TotalInputVoltageFailConverters.ToString("D", Monitoring.CompasStaticVars.TheNumberFormat),
                () => this.GroupLiveData.TotalInputVoltageFailConverters,
                newAlarm: false, shortDescription: "The number of converters that have lost input voltage.");
        }

        /// <summary>
        /// Clears TableConfig, then builds the config groups in a fixed order: system, output
        /// voltage alarms, load current alarm, fail counts and converter settings.
        /// </summary>
        public override void InitTableConfig()
        {
            this.TableConfig.Clear();
            InitSystemConfig();
            InitOutputVoltageAlarmConfig();
            InitLoadCurrentHighConfig();
            InitFailCountConfig();
            InitConverterConfig();
        }

        public void InitSystemConfig()
        {
            // The same Min and Max model fields bound both the parse-and-write in the setter and
            // the advertised range. Changing a limit in the model therefore changes both together.
            new ElementConfig(BindedEqu, 1, _Name: "Output Voltage Setpoint", _Group: "System", "", SomeEnum.Unit.Volt,
                _GetMethod: () => SysModel.OutputBus.OutputVoltageSetpoint.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.OutputBus.OutputVoltageSetpoint,
                                                                        SysModel.OutputBusMin.OutputVoltageSetpoint,
                                                                        SysModel.OutputBusMax.OutputVoltageSetpoint)),
                shortDescription: "The desired output voltage setpoint for the converter system.",
                availableRanges: SomeFunctions.Range(SysModel.OutputBusMin.OutputVoltageSetpoint,
                                                     SysModel.OutputBusMax.OutputVoltageSetpoint,
                                                     SysModel.OutputBus.OutputVoltageSetpoint));

            // The setter re-prepares the expression in place through the ref field. The next
            // UpdateAndCalculateDcSystemVariables pass evaluates the new source, and the getter
            // returns its Expression text.
            new ElementConfig(BindedEqu, 151, _Name: "Load Voltage Source", _Group: "System Data Sources", "", SomeEnum.Unit.None,
                _GetMethod: () => m_LoadVoltageExpression.Expression,
                _SetMethod: value => PrepareExpressionEval(ref m_LoadVoltageExpression, value),
                shortDescription: "The live-data source of the Load Voltage data element.", "()");

            new ElementConfig(BindedEqu, 152, _Name: "Load Current Source", _Group: "System Data Sources", "", SomeEnum.Unit.None,
                _GetMethod: () => m_LoadCurrentExpression.Expression,
                _SetMethod: value => PrepareExpressionEval(ref m_LoadCurrentExpression, value),
                shortDescription: "The live-data source of the Load Current data element.", "()");

        }
        public void InitOutputVoltageAlarmConfig()
        {
            // Writes go straight into SysModel.OutputBus, which the high voltage alarm rule reads
            // on its next evaluation, so no restart is involved.
            new ElementConfig(BindedEqu, 10, _Name: "Output Voltage High Threshold", _Group: "Alarm", "", SomeEnum.Unit.Volt,
                _GetMethod: () => this.SysModel.OutputBus.OutputVoltageHighThreshold.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this.SysModel.OutputBus.OutputVoltageHighThreshold,
                                                                        this.SysModel.OutputBusMin.OutputVoltageHighThreshold,
                                                                        this.SysModel.OutputBusMax.OutputVoltageHighThreshold)),
                shortDescription: "The output voltage must be greater than this value to trigger the output voltage high alarm.",
                availableRanges: SomeFunctions.Range(this.SysModel.OutputBusMin.OutputVoltageHighThreshold,
                                                     this.SysModel.OutputBusMax.OutputVoltageHighThreshold,
                                                     this.SysModel.OutputBus.OutputVoltageHighThreshold));

            // This value is subtracted from the high threshold only while the alarm is on; see the
            // rule in InitTableAlarm.
            new ElementConfig(BindedEqu, 11, _Name: "Output Voltage High Hysteresis", _Group: "Alarm", "", SomeEnum.Unit.Volt,
                _GetMethod: () => this.SysModel.OutputBus.OutputVoltageHighHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this.SysModel.OutputBus.OutputVoltageHighHysteresis,
                                                                        this.SysModel.OutputBusMin.OutputVoltageHighHysteresis,
                                                                        this.SysModel.OutputBusMax.OutputVoltageHighHysteresis)),
                shortDescription: "The hysteresis to be applied to the output voltage high alarm.",
                availableRanges: SomeFunctions.Range(this.SysModel.OutputBusMin.OutputVoltageHighHysteresis,
                                                     this.SysModel.OutputBusMax.OutputVoltageHighHysteresis,
                                                     this.SysModel.OutputBus.OutputVoltageHighHysteresis));

            new ElementConfig(BindedEqu, 12, _Name: "Output Voltage Low Threshold", _Group: "Alarm", "", SomeEnum.Unit.Volt,
                _GetMethod: () => this.SysModel.OutputBus.OutputVoltageLowThreshold.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this.SysModel.OutputBus.OutputVoltageLowThreshold,
                                                                        this.SysModel.OutputBusMin.OutputVoltageLowThreshold,
                                                                        this.SysModel.OutputBusMax.OutputVoltageLowThreshold)),
                shortDescription: "The output voltage must be less than this value to trigger the output voltage low alarm.",
                availableRanges: SomeFunctions.Range(this.SysModel.OutputBusMin.OutputVoltageLowThreshold,
                                                     this.SysModel.OutputBusMax.OutputVoltageLowThreshold,
                                                     this.SysModel.OutputBus.OutputVoltageLowThreshold));

            // This value is added to the low threshold only while the low alarm is on, which
            // raises the level needed to clear it.
            new ElementConfig(BindedEqu, 13, _Name: "Output Voltage Low Hysteresis", _Group: "Alarm", "", SomeEnum.Unit.Volt,
                _GetMethod: () => this.SysModel.OutputBus.OutputVoltageLowHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this.SysModel.OutputBus.OutputVoltageLowHysteresis,
                                                                        this.SysModel.OutputBusMin.OutputVoltageLowHysteresis,
                                                                        this.SysModel.OutputBusMax.OutputVoltageLowHysteresis)),
                shortDescription: "The hysteresis to be applied to the output voltage low alarm.",
                availableRanges: SomeFunctions.Range(this.SysModel.OutputBusMin.OutputVoltageLowHysteresis,
                                                     this.SysModel.OutputBusMax.OutputVoltageLowHysteresis,
                                                     this.SysModel.OutputBus.OutputVoltageLowHysteresis));
        }
        public void InitLoadCurrentHighConfig()
        {
            // Compared against Output.LoadCurrent.value by the HighLoadCurrent rule.
            new ElementConfig(BindedEqu, 20, _Name: "Load Current High Threshold", _Group: "Alarm", "", SomeEnum.Unit.Ampere,
                _GetMethod: () => this.SysModel.OutputBus.LoadCurrentHighThreshold.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this.SysModel.OutputBus.LoadCurrentHighThreshold,
                                                                        this.SysModel.OutputBusMin.LoadCurrentHighThreshold,
                                                                        this.SysModel.OutputBusMax.LoadCurrentHighThreshold)),
                shortDescription: "The load current must be greater than this value to trigger the load current high alarm.",
                availableRanges: SomeFunctions.Range(this.SysModel.OutputBusMin.LoadCurrentHighThreshold,
                                                     this.SysModel.OutputBusMax.LoadCurrentHighThreshold,
                                                     this.SysModel.OutputBus.LoadCurrentHighThreshold));

            new ElementConfig(BindedEqu, 21, _Name: "Load Current High Hysteresis", _Group: "Alarm", "", SomeEnum.Unit.Ampere,
                _GetMethod: () => this.SysModel.OutputBus.LoadCurrentHighHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this.SysModel.OutputBus.LoadCurrentHighHysteresis,
                                                                        this.SysModel.OutputBusMin.LoadCurrentHighHysteresis,
                                                                        this.SysModel.OutputBusMax.LoadCurrentHighHysteresis)),
                shortDescription: "The hysteresis to be applied to the load current high alarm.",
                availableRanges: SomeFunctions.Range(this.SysModel.OutputBusMin.LoadCurrentHighHysteresis,
                                                     this.SysModel.OutputBusMax.LoadCurrentHighHysteresis,
                                                     this.SysModel.OutputBus.LoadCurrentHighHysteresis));
        }
        public void InitFailCountConfig()
        {
            // Parsed as an unsigned integer, so text such as "2.5" or "-1" goes through
            // TryParseAndWriteUInt rather than the float parser used for the voltage settings.
            new ElementConfig(BindedEqu, 30, _Name: "Major Fail Count Threshold", _Group: "Alarm", "", SomeEnum.Unit.None,
                _GetMethod: () => this.SysModel.OutputBus.MajorFailCountThreshold.ToString(CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this.SysModel.OutputBus.MajorFailCountThreshold,
                                                                        this.SysModel.OutputBusMin.MajorFailCountThreshold,
                                                                        this.SysModel.OutputBusMax.MajorFailCountThreshold)),
                shortDescription: "The number of failed converters must be equal to or greater than that this value to trigger the major fail count alarm.",
                availableRanges: SomeFunctions.Range(this.SysModel.OutputBusMin.MajorFailCountThreshold,
                                                     this.SysModel.OutputBusMax.MajorFailCountThreshold,
                                                     this.SysModel.OutputBus.MajorFailCountThreshold));

            new ElementConfig(BindedEqu, 31, _Name: "Minor Fail Count Threshold", _Group: "Alarm", "", SomeEnum.Unit.None,
                _GetMethod: () => this.SysModel.OutputBus.MinorFailCountThreshold.ToString(CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this.SysModel.OutputBus.MinorFailCountThreshold,
                                                                        this.SysModel.OutputBusMin.MinorFailCountThreshold,
                                                                        this.SysModel.OutputBusMax.MinorFailCountThreshold)),
                shortDescription: "The number of failed converters must be equal to or greater than that this value to trigger the minor fail count alarm.",
                availableRanges: SomeFunctions.Range(this.SysModel.OutputBusMin.MinorFailCountThreshold,
                                                     this.SysModel.OutputBusMax.MinorFailCountThreshold,
                                                     this.SysModel.OutputBus.MinorFailCountThreshold));
        }
        public void InitConverterConfig()
        {
            // These settings live in SysModel.Converters rather than OutputBus, with bounds in
            // ConvertersMin and ConvertersMax.
            new ElementConfig(BindedEqu, 40, _Name: "Overvoltage Protection", _Group: "Converter", "", SomeEnum.Unit.Volt,
                _GetMethod: () => this.SysModel.Converters.OVP.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this.SysModel.Converters.OVP,
                                                                        this.SysModel.ConvertersMin.OVP,
                                                                        this.SysModel.ConvertersMax.OVP)),
                shortDescription: "If the output voltage bus exceeds this threshold the converter will shutdown.",
                availableRanges: SomeFunctions.Range(this.SysModel.ConvertersMin.OVP,
                                                     this.SysModel.ConvertersMax.OVP,
                                                     this.SysModel.Converters.OVP));

            new ElementConfig(BindedEqu, 41, _Name: "Input Voltage Shutdown", _Group: "Converter", "", SomeEnum.Unit.Volt,
                _GetMethod: () => this.SysModel.Converters.InputVoltageShutdown.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this.SysModel.Converters.InputVoltageShutdown,
                                                                        this.SysModel.ConvertersMin.InputVoltageShutdown,
                                                                        this.SysModel.ConvertersMax.InputVoltageShutdown)),
                shortDescription: "If the input voltage falls below this threshold the converter will shutdown.",
                availableRanges: SomeFunctions.Range(this.SysModel.ConvertersMin.InputVoltageShutdown,
                                                     this.SysModel.ConvertersMax.InputVoltageShutdown,
                                                     this.SysModel.Converters.InputVoltageShutdown));

            new ElementConfig(BindedEqu, 42, _Name: "Input Voltage Restart", _Group: "Converter", "", SomeEnum.Unit.Volt,
                _GetMethod: () => this.SysModel.Converters.InputVoltageRestart.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this.SysModel.Converters.InputVoltageRestart,
                                                                        this.SysModel.ConvertersMin.InputVoltageRestart,
                                                                        this.SysModel.ConvertersMax.InputVoltageRestart)),
                shortDescription: "If the input voltage rises above this threshold the converter will turn on.",
                availableRanges: SomeFunctions.Range(this.SysModel.ConvertersMin.InputVoltageRestart,
                                                     this.SysModel.ConvertersMax.InputVoltageRestart,
                                                     this.SysModel.Converters.InputVoltageRestart));

            // Stored as an unsigned integer but displayed with "F2", so a delay of 5 shows as
            // "5.00".
            new ElementConfig(BindedEqu, 43, _Name: "Start Delay", _Group: "Converter", "", SomeEnum.Unit.second,
                _GetMethod: () => this.SysModel.Converters.StartDelay.ToString("F2", CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this.SysModel.Converters.StartDelay,
                                                                        this.SysModel.ConvertersMin.StartDelay,
                                                                        this.SysModel.ConvertersMax.StartDelay)),
                shortDescription: "When input voltage is first applied, the converter will delay it's start up.",
                availableRanges: SomeFunctions.Range(this.SysModel.ConvertersMin.StartDelay,
                                                     this.SysModel.ConvertersMax.StartDelay,
                                                     this.SysModel.Converters.StartDelay));

            // The boolean parse takes no bounds, while the advertised range is still built from
            // the Min and Max model fields.
            new ElementConfig(BindedEqu, 44, _Name: "Current Limit Enable", _Group: "Converter", "", SomeEnum.Unit.None,
                _GetMethod: () => SysModel.Converters.CurrentLimitEnable.ToString(CompasStaticVars.TheNumberFormat),
                _SetMethod: value => TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref SysModel.Converters.CurrentLimitEnable)),
                shortDescription: "This will enable/disable the current limit alarm.",
                availableRanges: SomeFunctions.Range(this.SysModel.ConvertersMin.CurrentLimitEnable,
                                                     this.SysModel.ConvertersMax.CurrentLimitEnable,
                                                     this.SysModel.Converters.CurrentLimitEnable));
        }

        /// <summary>
        /// Sends one broadcast on CAN channel 0 to all converters at once, instead of going through
        /// each converter proxy as Locate does.
        /// </summary>
        public void ClearLocateConverters()
        {
            byte[] data = new byte[8];
            data[0] = 0x3F;
            data[1] = 0x01;

            this.CompasMonitoringGlobals.CANChannels[0].RpdoSendBroacast(3, data);
        }

        /// <summary>
        /// An unknown ID returns silently with no error. A known ID delegates to that converter's
        /// own proxy.
        /// </summary>
        public void Locate(uint converterId)
        {
            if (!this.DicoOfConverters.ContainsKey(converterId))
                return;

            this.DicoOfConverters[converterId].ProxyConverterCordex.Locate();
        }

        public override void InitTableControl()
        {
        }

        #region RegulationInterface
        /// <summary>
        /// Returns the smallest positive key not yet in the dictionary. Keys {1, 2, 4} give 3, and
        /// an empty dictionary gives 1.
        /// </summary>
        private UInt32 GetEquipmentID()
        {
            uint result = 1;
            while (DicoOfConverters.ContainsKey(result))
                result++;
            return result;
        }
        /// <summary>
        /// Accepts a node only if its ID lies inside the inclusive window. The node is then
        /// attached to a converter under the first free equipment ID, created or fetched from the
        /// device inventory, and the method returns true. Nodes outside the window return false and
        /// are left alone.
        /// </summary>
        public bool AddNodeConverterIfMatchesDefaultRules(NodeConverterCordex node)
        {
            if ((node.MyNodeId >= this.FirstRectNodeID) && (node.MyNodeId <= this.LastRectNodeID))
            {
                UInt32 deviceID = GetEquipmentID();
                if (this.MyDCSystem.DicoOfConverters.ContainsKey(deviceID))
                {
                    this.MyDCSystem.DicoOfConverters[deviceID].NotifyNewIDevice(node);
                }
                else
                {
                    var device = Equipments.Converter.CreateOrGetFromDeviceInventory(this.CompasMonitoringGlobals, this.MyDCSystem, deviceID, inventoryIndex: 0);
                    device.NotifyNewIDevice(node);
                }
                return true;
            }
            return false;
        }

        public bool RemoveNodeConverterIfMatch(NodeConverterCordex node)
        {
            return false;
        }
        #endregion RegulationInterface

        /// <summary>
        /// The order matters: the aggregation must run first so the regulator sees this pass's load
        /// voltage and counts. The third argument is the fraction of active converters in current
        /// limit; for example, 1 of 4 gives 0.25.
        /// </summary>
        public override void RefreshSlow()
        {
            UpdateAndCalculateDcSystemVariables();
            m_RegulateAndLoadsharing.Run(this.SysModel.OutputBus.OutputVoltageSetpoint,
                                         this.Output.LoadVoltage.value,
                                         (float)this.GroupLiveData.TotalCurrentLimitConverters / (float)m_NumberOfActiveConverters);
        }

        /// <summary>
        /// Accumulates into locals and assigns GroupLiveData and Output at the end, so the previous
        /// pass's values are fully replaced. A converter dropped from the dictionary vanishes from
        /// the counts on the next pass.
        /// </summary>
        private void UpdateAndCalculateDcSystemVariables()
        {
            float TotalOutputVoltage = 0;
            uint TotalConvertersAcquired = 0;
            uint TotalSourcingConverters = 0;
            uint TotalFailedConverters = 0;
            uint TotalMinorAlarmConverters = 0;
            uint TotalCommsLostConverters = 0;

            uint TotalFoldbackConverters = 0;
            uint TotalFanFailConverters = 0;
            uint TotalCurrentLimitConverters = 0;
            uint TotalInputVoltageFailConverters = 0;

            float TotalConverterOutputCurrent = 0;
            float TotalConverterOutputPower = 0;

            // Reset here because RefreshSlow divides by this count right after this method
            // returns.
            m_NumberOfActiveConverters = 0;

            foreach (var converter in DicoOfConverters.Values)
            {
                // Converters without the Present flag are skipped entirely and do not even count
                // as acquired.
                if (!converter.Present)
                    continue;

                TotalConvertersAcquired++;

                // A comms-lost converter is counted only here. The else-if keeps its stale
                // readings out of the sums and out of every fault counter.
                if (converter.ProxyConverterCordex.CommsLost)
                    TotalCommsLostConverters++;
                else if (converter.ProxyConverterCordex.IsActive)
                {
                    m_NumberOfActiveConverters++;
                    TotalOutputVoltage += converter.ProxyConverterCordex.MyCANConverter.OutputVoltage.Value;
                    TotalConverterOutputCurrent += converter.ProxyConverterCordex.MyCANConverter.OutputCurrent.Value;
                    // OutputPower is summed directly, not derived here from voltage and current.
                    TotalConverterOutputPower += converter.ProxyConverterCordex.MyCANConverter.OutputPower;
                    if (converter.ProxyConverterCordex.MyCANConverter.OutputCurrent.Value > 0)
                        TotalSourcingConverters++;
                    if (converter.ProxyConverterCordex.MyCANConverter.InFailAlarm)
                        TotalFailedConverters++;
                    if (converter.ProxyConverterCordex.MyCANConverter.InMinorAlarm)
                        TotalMinorAlarmConverters++;
                    if (converter.ProxyConverterCordex.MyCANConverter.IsFoldbackActive)
                        TotalFoldbackConverters++;
                    if (converter.ProxyConverterCordex.MyCANConverter.InFanFailAlarm)
                        TotalFanFailConverters++;
                    if (converter.ProxyConverterCordex.MyCANConverter.IsInCurrentLimit)
                        TotalCurrentLimitConverters++;
                    if (converter.ProxyConverterCordex.MyCANConverter.InInputVoltageFailAlarm)
                        TotalInputVoltageFailConverters++;
                }
            }

            // The voltage sum and the divisor both cover active converters only. Example: 3
            // acquired, 2 active at 54 V each gives 108 / 2 = 54 V. With
            // none active the average is forced to 0 rather than dividing by zero.
            if (m_NumberOfActiveConverters > 0)
                this.GroupLiveData.AverageOutputVoltage = TotalOutputVoltage / m_NumberOfActiveConverters;
            else
                this.GroupLiveData.AverageOutputVoltage = 0;

            this.GroupLiveData.TotalConverterOutputCurrent = TotalConverterOutputCurrent;
            this.GroupLiveData.TotalConverterOutputPower = TotalConverterOutputPower;
            this.GroupLiveData.TotalConvertersAcquired = TotalConvertersAcquired;
            this.GroupLiveData.TotalSourcingConverters = TotalSourcingConverters;
            this.GroupLiveData.TotalFailedConverters = TotalFailedConverters;
            this.GroupLiveData.TotalMinorAlarmConverters = TotalMinorAlarmConverters;
            this.GroupLiveData.TotalCommsLostConverters = TotalCommsLostConverters;
            this.GroupLiveData.TotalFoldbackConverters = TotalFoldbackConverters;
            this.GroupLiveData.TotalFanFailConverters = TotalFanFailConverters;
            this.GroupLiveData.TotalCurrentLimitConverters = TotalCurrentLimitConverters;
            this.GroupLiveData.TotalInputVoltageFailConverters = TotalInputVoltageFailConverters;

            // Load voltage and load current come from the configured expressions, not from the
            // converter sums above. A failed evaluation leaves value 0 with valid set to false.
            this.Output.LoadVoltage = GetFloatExpressionResult(m_LoadVoltageExpression, this.MyDCSystem);
            this.Output.LoadCurrent = GetFloatExpressionResult(m_LoadCurrentExpression, this.MyDCSystem);
        }

        /// <summary>
        /// Static, so any equipment and expression can be evaluated this way. The expression is
        /// copied into a local parameter and passed on by ref, so changes made by the evaluation
        /// stay in that local copy.
        /// </summary>
        public static ProxyDCSystemConverterCordex.FloatValue GetFloatExpressionResult(ExpressionEval expression, Equipment equipment)
        {
            ProxyDCSystemConverterCordex.FloatValue result;
            try
            {
                object resultObject = equipment.GetFloatFromEval(ref expression);
                if (resultObject != null)
                {
                    // This is an unboxing cast, so only a boxed float succeeds. Any other boxed
                    // type throws InvalidCastException, which the catch below turns into an
                    // invalid result.
                    result.value = (float)resultObject;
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
                result.value = 0;
                result.valid = false;
            }
            return result;
        }

        #region VoltageRegulationFunctions
        /// <summary>
        /// Called by the regulator with a signed adjustment that fits in one byte.
        /// </summary>
        private void SendConverterVoltageAdjustCommand(float value)
        {
            byte[] terminal = new byte[8];
            terminal[0] = 4;
            // The float is truncated toward zero into a signed byte and stored as its two's
            // complement byte. For example, -2.7 becomes -2, stored as 0xFE, and the log line
            // casts it back to show -2.
            terminal[1] = (byte)(sbyte)value;

            this.CompasMonitoringGlobals.CANChannels[0].RpdoSendBroacast(3, terminal);

            string second = "VOLTAGE_REF - Target: " + value.ToString("F2") +
                                       " - Error:" + value.ToString("F2")
                                    + " - Broadcast " + ((SByte)terminal[1]).ToString(CompasStaticVars.TheCultureInfo);

            CompasMonitoringGlobals.Debug.AddToListDebugRegulation(second);
        }

        #endregion VoltageRegulationFunctions

        #region LoadsharingFunctions

        /// <summary>
        /// Broadcasts the capture request, then marks every converter's captured current invalid
        /// and zero and asks each one for a refresh. GetMinMaxAverage then reports incomplete data
        /// until fresh readings arrive.
        /// </summary>
        private void SendConverterCaptureCurrentCommand()
        {
            byte[] terminal = new byte[8];
            terminal[0] = 0x49;

            this.CompasMonitoringGlobals.CANChannels[0].RpdoSendBroacast(3, terminal);

            // Iterates every dictionary entry, present or not, so every entry starts the capture
            // invalid.
            foreach (Equipments.Converter converter in DicoOfConverters.Values)
            {
                converter.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Valid = false;
                converter.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.CoEntValue = 0;
                converter.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.AskRefresh();
            }
        }

        /// <summary>
        /// Summarises captured currents for the regulator. Per converter, a missing value is
        /// treated as pending only while comms are up; valid values at or below 100 from active
        /// converters feed the sum, min and max.
        /// </summary>
        private void GetMinMaxAverage(out float average, out float min, out float max, out bool isValidData)
        {
            bool foundAllData = true;
            float cumulative = 0;
            float maximum = 0;
            // Minimum starts at 100, which matches the 100 cap on accepted values, and maximum
            // starts at 0. With no accepted values these starting values are returned unchanged.
            float minimum = 100;
            int numberOfValues = 0;

            foreach (Equipments.Converter converter in DicoOfConverters.Values)
            {
                // Comms-lost converters are never waited on. Without this second condition, a
                // silent converter would keep isValidData false forever.
                if (!converter.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Valid
                            && !converter.ProxyConverterCordex.CommsLost)
                {
                    foundAllData = false;
                }
                else
                {
                    float value = converter.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Value;

                    if ((converter.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Value <= 100)
                           && (converter.ProxyConverterCordex.IsActive))
                    {
                        cumulative += value;

                        if (value > maximum)
                            maximum = value;

                        if (value < minimum)
                            minimum = value;

                        numberOfValues++;

                        CompasMonitoringGlobals.Debug.AddToListDebugRegulation("current ratio: " +
                                    converter.ProxyConverterCordex.MyCANConverter.CapturedOutputCurrent.Value);
                    }
                }
            }
            // For example, accepted values 20, 30 and 40 give cumulative 90, average 30, min 20
            // and max 40. isValidData is still false if any other converter's capture is pending.
            average = cumulative;
            min = minimum;
            max = maximum;
            isValidData = foundAllData;

            // With no accepted values the division is skipped, the average stays 0 and the data is
            // flagged invalid.
            if (numberOfValues > 0)
                average = average / numberOfValues;
            else
                isValidData = false;
        }

        /// <summary>
        /// The new value is truncated toward zero to an unsigned byte before sending. For example,
        /// 37.9 is sent as 37, and the log shows both "37" and the unrounded "37.90".
        /// </summary>
        private void SendLoadShareCommand(float newCurrent)
        {
            byte[] terminal = new byte[8];
            terminal[0] = 5;
            terminal[1] = (byte)(uint)newCurrent;

            // Uses the same CAN channel 0 broadcast with index 3 as the other regulation frames;
            // only the first data byte differs between them.
            this.CompasMonitoringGlobals.CANChannels[0].RpdoSendBroacast(3, terminal);

            string outputText = "REQUESTING CURRENT UPDATE FINISHED - SENT NEW RATIO : " +
                            terminal[1].ToString(CompasStaticVars.TheCultureInfo) +
                            " - SUM IS " + newCurrent.ToString("F2");

            CompasMonitoringGlobals.Debug.AddToListDebugRegulation(outputText);
        }

        #endregion LoadsharingFunctions

    }
}
