/*
 * Fixed display texts for converter-system settings, alarms and statistics, each a static StrPtr
 * made once with StrPtr.New in the static initializer. Most come in pairs: a short name field, and
 * a field of the same name plus Help that holds a sentence for it. No field name ends in X, so
 * none of these texts carries a {0} slot. Field names and texts do not always match, so search for
 * a shown text by its text, not by its field name.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// Texts of the converters of the Telletia DC systems. Texts whose field names end in X carry a
    /// "{0}" slot for an index.
    /// </summary>
    public static class CStrConverterTelletia
    {
        /// <summary>
        /// By its Help text, the average covers only communicating, non-failed converters. The
        /// total current and power texts below describe the same set.
        /// </summary>
        public readonly static StrPtr AverageConverterOutputVoltage = StrPtr.New("Average Converter Output Voltage");
        public readonly static StrPtr AverageConverterOutputVoltageHelp = StrPtr.New("The average output voltage of all communicating, non-failed converters.");
        /// <summary>
        /// Has no Help partner field, unlike most of the names here.
        /// </summary>
        public readonly static StrPtr CapturedOutputCurrent = StrPtr.New("Captured Output Current");
        /// <summary>
        /// The comms-lost, fail, fan-fail, input-voltage-fail and minor alarm Help texts each say
        /// "at least one converter", so they name system-wide alarms. The Total counts further down
        /// give the numbers behind them.
        /// </summary>
        public readonly static StrPtr ConverterCommsLost = StrPtr.New("Converter Comms Lost");
        public readonly static StrPtr ConverterCommsLostHelp = StrPtr.New("At least one converter has lost communication with the controller.");
        /// <summary>
        /// The field name keeps the Converter prefix but the text drops it. The same holds for the
        /// input voltage restart, input voltage shutdown and start delay settings.
        /// </summary>
        public readonly static StrPtr ConverterCurrentLimitEnable = StrPtr.New("Current Limit Enable");
        public readonly static StrPtr ConverterCurrentLimitEnableHelp = StrPtr.New("This will enable/disable the current limit alarm.");
        public readonly static StrPtr ConverterFail = StrPtr.New("Converter Fail");
        public readonly static StrPtr ConverterFailHelp = StrPtr.New("At least one converter has failed");
        public readonly static StrPtr ConverterFanFail = StrPtr.New("Converter Fan Fail");
        public readonly static StrPtr ConverterFanFailHelp = StrPtr.New("At least one converter has a fan fail alarm");
        /// <summary>
        /// Group and group-data texts are titles with no Help partner.
        /// </summary>
        public readonly static StrPtr ConverterGroup = StrPtr.New("Converter Group");
        public readonly static StrPtr ConverterGroupData = StrPtr.New("Converter Group Data");
        public readonly static StrPtr ConverterInputVoltageFail = StrPtr.New("Converter Input Voltage Fail");
        public readonly static StrPtr ConverterInputVoltageFailHelp = StrPtr.New("At least one converter has an input voltage fail alarm.");
        /// <summary>
        /// Restart and shutdown form a pair on input voltage, as their Help texts describe: the
        /// converter turns on above the restart value and shuts down below the shutdown value. For
        /// example, with shutdown 40 and restart 44, an input of 42 lies between them.
        /// </summary>
        public readonly static StrPtr ConverterInputVoltageRestart = StrPtr.New("Input Voltage Restart");
        public readonly static StrPtr ConverterInputVoltageRestartHelp = StrPtr.New("If the input voltage rises above this threshold the converter will turn on.");
        public readonly static StrPtr ConverterInputVoltageShutdown = StrPtr.New("Input Voltage Shutdown");
        public readonly static StrPtr ConverterInputVoltageShutdownHelp = StrPtr.New("If the input voltage falls below this threshold the converter will shutdown.");
        public readonly static StrPtr ConverterMinor = StrPtr.New("Converter Minor");
        public readonly static StrPtr ConverterMinorHelp = StrPtr.New("At least one converter has a minor alarm");
        public readonly static StrPtr ConverterOvp = StrPtr.New("Converter Ovp");
        public readonly static StrPtr ConverterOvpHelp = StrPtr.New("Converter Ovp Help");
        /// <summary>
        /// The text reads just "Converter", unlike its field name.
        /// </summary>
        public readonly static StrPtr ConverterSettings = StrPtr.New("Converter");
        public readonly static StrPtr ConverterStartDelay = StrPtr.New("Start Delay");
        public readonly static StrPtr ConverterStartDelayHelp = StrPtr.New("When input voltage is first applied, the converter will delay it's start up.");
        public readonly static StrPtr ConverterStatsData = StrPtr.New("Converter Statistics Data");
        /// <summary>
        /// A single Help text serves both the major and the minor fail count names, which have no
        /// Help of their own; only their thresholds do.
        /// </summary>
        public readonly static StrPtr FailCountHelp = StrPtr.New("The number of failed converters exceeds the threshold.");
        public readonly static StrPtr IntakeTemperature = StrPtr.New("Intake Temperature");
        public readonly static StrPtr LoadCurrentHelp = StrPtr.New("The system load current in amps.");
        /// <summary>
        /// Each high alarm comes as a set: the alarm, its threshold, its hysteresis, and a Help
        /// text for each. By the threshold Help, the value must be strictly greater than the
        /// threshold: with a threshold of 100 A, a measured 100 A does not trigger the alarm.
        /// </summary>
        public readonly static StrPtr LoadCurrentHigh = StrPtr.New("Load Current High");
        public readonly static StrPtr LoadCurrentHighHelp = StrPtr.New("The current to the load has exceeded the threshold.");
        public readonly static StrPtr LoadCurrentHighHysteresis = StrPtr.New("Load Current High Hysteresis");
        public readonly static StrPtr LoadCurrentHighHysteresisHelp = StrPtr.New("The hysteresis to be applied to the load current high alarm.");
        public readonly static StrPtr LoadCurrentHighThreshold = StrPtr.New("Load Current High Threshold");
        public readonly static StrPtr LoadCurrentHighThresholdHelp = StrPtr.New("The load current must be greater than this value to trigger the load current high alarm.");
        /// <summary>
        /// By their Help texts, the two Source settings choose where the Load Current and Load
        /// Voltage data elements take their live data from.
        /// </summary>
        public readonly static StrPtr LoadCurrentSource = StrPtr.New("Load Current Source");
        public readonly static StrPtr LoadCurrentSourceHelp = StrPtr.New("The live-data source of the Load Current data element.");
        public readonly static StrPtr LoadVoltageHelp = StrPtr.New("The system load voltage in volts.");
        public readonly static StrPtr LoadVoltageSource = StrPtr.New("Load Voltage Source");
        public readonly static StrPtr LoadVoltageSourceHelp = StrPtr.New("The live-data source of the Load Voltage data element.");
        public readonly static StrPtr MajorFailCount = StrPtr.New("Major Fail Count");
        public readonly static StrPtr MajorFailCountThreshold = StrPtr.New("Major Fail Count Threshold");
        /// <summary>
        /// The fail count thresholds use "equal to or greater than", unlike the strictly greater
        /// voltage and current thresholds. With a threshold of 2, two failed converters already
        /// trigger the alarm.
        /// </summary>
        public readonly static StrPtr MajorFailCountThresholdHelp = StrPtr.New("The number of failed converters must be equal to or greater than that this value to trigger the major fail count alarm.");
        public readonly static StrPtr MinorFailCount = StrPtr.New("Minor Fail Count");
        public readonly static StrPtr MinorFailCountThreshold = StrPtr.New("Minor Fail Count Threshold");
        public readonly static StrPtr MinorFailCountThresholdHelp = StrPtr.New("The number of failed converters must be equal to or greater than that this value to trigger the minor fail count alarm.");
        /// <summary>
        /// Output voltage high follows the same set of alarm, threshold and hysteresis texts, again
        /// strictly greater than the threshold.
        /// </summary>
        public readonly static StrPtr OutputVoltageHigh = StrPtr.New("Output Voltage High");
        public readonly static StrPtr OutputVoltageHighHelp = StrPtr.New("The output voltage has exceeded the threshold.");
        public readonly static StrPtr OutputVoltageHighHysteresis = StrPtr.New("Output Voltage High Hysteresis");
        public readonly static StrPtr OutputVoltageHighHysteresisHelp = StrPtr.New("The hysteresis to be applied to the output voltage high alarm.");
        public readonly static StrPtr OutputVoltageHighThreshold = StrPtr.New("Output Voltage High Threshold");
        public readonly static StrPtr OutputVoltageHighThresholdHelp = StrPtr.New("The output voltage must be greater than this value to trigger the output voltage high alarm.");
        /// <summary>
        /// The low alarm mirrors the high one: the output voltage must be strictly less than the
        /// threshold, so a value equal to the threshold does not trigger it.
        /// </summary>
        public readonly static StrPtr OutputVoltageLow = StrPtr.New("Output Voltage Low");
        public readonly static StrPtr OutputVoltageLowHelp = StrPtr.New("The output voltage has fallen below the threshold.");
        public readonly static StrPtr OutputVoltageLowHysteresis = StrPtr.New("Output Voltage Low Hysteresis");
        public readonly static StrPtr OutputVoltageLowHysteresisHelp = StrPtr.New("The hysteresis to be applied to the output voltage low alarm.");
        public readonly static StrPtr OutputVoltageLowThreshold = StrPtr.New("Output Voltage Low Threshold");
        public readonly static StrPtr OutputVoltageLowThresholdHelp = StrPtr.New("The output voltage must be less than this value to trigger the output voltage low alarm.");
        /// <summary>
        /// The one setpoint text here; the alarm thresholds above are set apart from it.
        /// </summary>
        public readonly static StrPtr OutputVoltageSetpoint = StrPtr.New("Output Voltage Setpoint");
        public readonly static StrPtr OutputVoltageSetpointHelp = StrPtr.New("The desired output voltage setpoint for the converter system.");
        /// <summary>
        /// These two Help texts have no name field in this class.
        /// </summary>
        public readonly static StrPtr ProductNameHelp = StrPtr.New("The product name of the converter.");
        public readonly static StrPtr SoftwareVersionHelp = StrPtr.New("The version of the firmware running on the converter.");
        public readonly static StrPtr SystemDataSources = StrPtr.New("System Data Sources");
        /// <summary>
        /// The Total texts pair each converter count with a Help sentence. The acquired count
        /// covers converters on the CAN bus, and the comms-lost count those that lost CAN
        /// communication.
        /// </summary>
        public readonly static StrPtr TotalCommsLostConverters = StrPtr.New("Total Communication Lost Converters ");
        public readonly static StrPtr TotalCommsLostConvertersHelp = StrPtr.New("The number of converters that have lost CAN communication.");
        /// <summary>
        /// Current and power totals sum only communicating, non-failed converters, the same set as
        /// the average voltage.
        /// </summary>
        public readonly static StrPtr TotalConverterOuputCurrent = StrPtr.New("Total Converter Output Current");
        public readonly static StrPtr TotalConverterOuputCurrentHelp = StrPtr.New("The output current sum of all communicating, non-failed converters.");
        public readonly static StrPtr TotalConverterOuputPower = StrPtr.New("Total Converter Output Power");
        public readonly static StrPtr TotalConverterOuputPowerHelp = StrPtr.New("The output power sum of all communicating, non-failed converters.");
        public readonly static StrPtr TotalConvertersAcquired = StrPtr.New("Total Converters Acquired");
        public readonly static StrPtr TotalConvertersAcquiredHelp = StrPtr.New("The number of converters acquired on the CAN bus.");
        public readonly static StrPtr TotalCurrentLimitConverters = StrPtr.New("Total Converters in Current Limit");
        public readonly static StrPtr TotalCurrentLimitConvertersHelp = StrPtr.New("The number of converters that are in current limit.");
        public readonly static StrPtr TotalFailedConverters = StrPtr.New("Total Failed Converters ");
        public readonly static StrPtr TotalFailedConvertersHelp = StrPtr.New("The number of failed converters.");
        public readonly static StrPtr TotalFanFailConverters = StrPtr.New("Total Fan Failed Converters");
        public readonly static StrPtr TotalFanFailConvertersHelp = StrPtr.New("The number of converters that have a failed fan.");
        /// <summary>
        /// The field name says Foldback, while the shown text speaks of reduced output.
        /// </summary>
        public readonly static StrPtr TotalFoldbackConverters = StrPtr.New("Total Converters with Reduced Output");
        public readonly static StrPtr TotalFoldbackConvertersHelp = StrPtr.New("The number of converters that have reduced output power capability.");
        public readonly static StrPtr TotalInputVoltageFailConverters = StrPtr.New("Total Converters in Input Voltage Fail");
        public readonly static StrPtr TotalInputVoltageFailConvertersHelp = StrPtr.New("The number of converters that have lost input voltage.");
        /// <summary>
        /// By its Help text, this count leaves out converters that also have a fail alarm, so a
        /// converter with both counts as failed, not as minor.
        /// </summary>
        public readonly static StrPtr TotalMinorAlarmConverters = StrPtr.New("Total Minor Alarm Converters ");
        public readonly static StrPtr TotalMinorAlarmConvertersHelp = StrPtr.New("The number of converters with a minor alarm but no fail alarm.");
        /// <summary>
        /// The count of converters sourcing current, the last of the Total counts.
        /// </summary>
        public readonly static StrPtr TotalSourcingConverters = StrPtr.New("Total Sourcing Converters");
        public readonly static StrPtr TotalSourcingConvertersHelp = StrPtr.New("The number of converters sourcing current.");
    }
}
