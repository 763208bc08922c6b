/*
 * Defines sixty-three display texts for remote power equipment as static readonly StrPtr fields:
 * up and down converters, fans, slots, lines, channels and LPS modules. Each field is declared
 * without a value and set exactly once by the static constructor through StrPtr.New, on the first
 * access to any static member. Nine texts are templates with a single {0} format item, and an X in
 * the field name marks each one. The rest are fixed labels.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    public static class CStrRemote
    {
        public static readonly StrPtr NumberOfUpConverterNOK;

        public static readonly StrPtr NumberOfUpConverterCardNOK;

        public static readonly StrPtr PoweredSiteIds;

        public static readonly StrPtr MonitoredSiteIds;

        public static readonly StrPtr PoweredSiteIdswithPossibleLineFeedProblem;

        public static readonly StrPtr UpConverters;

        /// <summary>
        /// Failure texts are split into "one" and "more than one" for up converters, fans and,
        /// further down, down converters. Up converter cards have only the "more than one" form
        /// here.
        /// </summary>
        public static readonly StrPtr OneUpConverterFailure;

        public static readonly StrPtr MoreThanOneUpConverterFailure;

        public static readonly StrPtr MoreThanOneUpConverterCardFailure;

        public static readonly StrPtr OneFanFailure;

        public static readonly StrPtr MoreThanOneFanFailure;

        public static readonly StrPtr NumberofCem03ByShelf;

        public static readonly StrPtr NumberofCem03ByShelfModified;

        public static readonly StrPtr TypeOfShelf;

        /// <summary>
        /// SlotX is the first template. It and the other eight X fields hold one {0} item at index
        /// zero, so composite formatting needs one argument. With string.Format, passing none
        /// throws FormatException, and any extra arguments are ignored.
        /// </summary>
        public static readonly StrPtr SlotX;

        public static readonly StrPtr LineXStatus;

        public static readonly StrPtr UrgentRelayEnergizedBooleanCondition;

        public static readonly StrPtr NonUrgentRelayEnergizedBooleanCondition;

        public static readonly StrPtr RemoteRackDetected;

        /// <summary>
        /// Six input states: no input management, the four OK and NOK pairings of inputs 1 and 2
        /// (every combination of the two), and a general ERROR text.
        /// </summary>
        public static readonly StrPtr NoInputManagement;

        public static readonly StrPtr Input1OkInput2Ok;

        public static readonly StrPtr Input1NokInput2Ok;

        public static readonly StrPtr Input1OkInput2Nok;

        public static readonly StrPtr Input1NokInput2Nok;

        public static readonly StrPtr Error;

        /// <summary>
        /// Fan tray texts run from missing through OK to three error forms: one failure, more than
        /// one failure, and a bare FAN ERROR with no count.
        /// </summary>
        public static readonly StrPtr FanMissing;

        public static readonly StrPtr FanOk;

        public static readonly StrPtr FanError1FanFailure;

        public static readonly StrPtr FanErrorMorethanOneFailure;

        public static readonly StrPtr FanError;

        public static readonly StrPtr FanTrayState;

        public static readonly StrPtr EmptySlot;

        public static readonly StrPtr ConfigurationProblem;

        public static readonly StrPtr UpConverterCardOk;

        /// <summary>
        /// Card and monitoring templates take their number at {0}. For example, string.Format on
        /// UpConverterCardErrorXUpFailure's text with 2 gives "Up Converter Card ERROR: 2 Up
        /// Failure".
        /// </summary>
        public static readonly StrPtr UpConverterCardErrorXUpFailure;

        public static readonly StrPtr MonitoringXOk;

        public static readonly StrPtr MonitoringXErrorCanFailure;

        /// <summary>
        /// Unlike its two monitoring neighbours, this text has no {0}, so it needs no argument.
        /// </summary>
        public static readonly StrPtr MonitoringErrorTooMany;

        public static readonly StrPtr Converters;

        public static readonly StrPtr Slots;

        public static readonly StrPtr OneDownConverterFailure;

        public static readonly StrPtr MoreThanOneDownConverterFailure;

        /// <summary>
        /// Only down converters have an over-temperature text. The field name shortens it, while
        /// the literal spells it out.
        /// </summary>
        public static readonly StrPtr OneDownConverterOvt;

        public static readonly StrPtr PossiblePowerFeedReduced;

        public static readonly StrPtr OutputXOff;

        public static readonly StrPtr Outputs;

        public static readonly StrPtr Communication;

        public static readonly StrPtr Lines;

        public static readonly StrPtr NumberofConfiguredPowerLines;

        public static readonly StrPtr LineConfiguredforMonitoring;

        public static readonly StrPtr RemoteType;

        public static readonly StrPtr NumberOfDeclaredDownConverters;

        /// <summary>
        /// The per-channel templates for output voltage, output current and status each take the
        /// channel number at {0}.
        /// </summary>
        public static readonly StrPtr ChannelXOutputVoltage;

        public static readonly StrPtr ChannelXOutputCurrent;

        public static readonly StrPtr ChannelXStatus;

        public static readonly StrPtr TotalPowerTransmission;

        /// <summary>
        /// Input voltage thresholds come in shutdown and restart pairs for the high side and the
        /// low side, four fields in all.
        /// </summary>
        public static readonly StrPtr VinHighShutdown;

        public static readonly StrPtr VinHighRestart;

        public static readonly StrPtr VinLowShutdown;

        public static readonly StrPtr VinLowRestart;

        public static readonly StrPtr LowCurrentThreshold;

        public static readonly StrPtr MinimalNumberOfLpsModule;

        public static readonly StrPtr MissingLpsModule;

        /// <summary>
        /// Assigns all sixty-three fields in declaration order. No assignment reads another field,
        /// so the only order that matters is the sequence of StrPtr.New calls itself.
        /// </summary>
        static CStrRemote()
        {
            NumberOfUpConverterNOK = StrPtr.New("Number Of Up Converter NOK");
            NumberOfUpConverterCardNOK = StrPtr.New("Number Of Up Converter Card NOK");
            PoweredSiteIds = StrPtr.New("Powered Site Ids");
            MonitoredSiteIds = StrPtr.New("Monitored Site Ids");
            PoweredSiteIdswithPossibleLineFeedProblem = StrPtr.New("Powered Site Ids with Possible Line Feed Problem");
            UpConverters = StrPtr.New("Up Converters");
            OneUpConverterFailure = StrPtr.New("One Up Converter Failure");
            MoreThanOneUpConverterFailure = StrPtr.New("More Than One Up Converter Failure");
            MoreThanOneUpConverterCardFailure = StrPtr.New("More Than One Up Converter Card Failure");
            OneFanFailure = StrPtr.New("One Fan Failure");
            MoreThanOneFanFailure = StrPtr.New("More Than One Fan Failure");
            NumberofCem03ByShelf = StrPtr.New("Number of CEM03 By Shelf");
            NumberofCem03ByShelfModified = StrPtr.New("Number of CEM03 By Shelf Modified");
            TypeOfShelf = StrPtr.New("Type Of Shelf");
            SlotX = StrPtr.New("Slot {0}");
            LineXStatus = StrPtr.New("Line {0} Status");
            UrgentRelayEnergizedBooleanCondition = StrPtr.New("Urgent Relay Energized Boolean Condition");
            NonUrgentRelayEnergizedBooleanCondition = StrPtr.New("Non Urgent Relay Energized Boolean Condition");
            RemoteRackDetected = StrPtr.New("Remote Rack Detected");
            NoInputManagement = StrPtr.New("No Input Management");
            Input1OkInput2Ok = StrPtr.New("Input 1 OK - Input 2 OK");
            Input1NokInput2Ok = StrPtr.New("Input 1 NOK - Input 2 OK");
            Input1OkInput2Nok = StrPtr.New("Input 1 OK - Input 2 NOK");
            Input1NokInput2Nok = StrPtr.New("Input 1 NOK - Input 2 NOK");
            // The literal is in capitals, like the word ERROR inside the fan, card and monitoring
            // texts below.
            Error = StrPtr.New("ERROR");
            FanMissing = StrPtr.New("FAN: missing");
            FanOk = StrPtr.New("FAN OK");
            FanError1FanFailure = StrPtr.New("FAN ERROR: 1 FAN Failure");
            FanErrorMorethanOneFailure = StrPtr.New("FAN ERROR: More than One Failure");
            FanError = StrPtr.New("FAN ERROR");
            FanTrayState = StrPtr.New("Fan Tray State");
            EmptySlot = StrPtr.New("Empty Slot");
            ConfigurationProblem = StrPtr.New("Configuration Problem");
            UpConverterCardOk = StrPtr.New("Up Converter Card OK");
            UpConverterCardErrorXUpFailure = StrPtr.New("Up Converter Card ERROR: {0} Up Failure");
            MonitoringXOk = StrPtr.New("Monitoring {0} - OK");
            MonitoringXErrorCanFailure = StrPtr.New("Monitoring {0} - ERROR: CAN Failure");
            MonitoringErrorTooMany = StrPtr.New("Monitoring  - ERROR: Too Many");
            Converters = StrPtr.New("Converters");
            Slots = StrPtr.New("Slots");
            OneDownConverterFailure = StrPtr.New("One Down Converter Failure");
            MoreThanOneDownConverterFailure = StrPtr.New("More Than One Down Converter Failure");
            OneDownConverterOvt = StrPtr.New("One Down Converter Over Temperature");
            PossiblePowerFeedReduced = StrPtr.New("Possible Power Feed Reduced");
            OutputXOff = StrPtr.New("Output {0} Off");
            Outputs = StrPtr.New("Outputs");
            Communication = StrPtr.New("Communication");
            Lines = StrPtr.New("Lines");
            NumberofConfiguredPowerLines = StrPtr.New("Number of Configured Power Lines");
            LineConfiguredforMonitoring = StrPtr.New("Line Configured for Monitoring");
            RemoteType = StrPtr.New("Remote Type");
            NumberOfDeclaredDownConverters = StrPtr.New("Number Of Declared Down Converters");
            ChannelXOutputVoltage = StrPtr.New("Channel {0} Output Voltage");
            ChannelXOutputCurrent = StrPtr.New("Channel {0} Output Current");
            ChannelXStatus = StrPtr.New("Channel {0} Status");
            TotalPowerTransmission = StrPtr.New("Total Power Transmission");
            VinHighShutdown = StrPtr.New("Vin High Shutdown");
            VinHighRestart = StrPtr.New("Vin High Restart");
            VinLowShutdown = StrPtr.New("Vin Low Shutdown");
            VinLowRestart = StrPtr.New("Vin Low Restart");
            LowCurrentThreshold = StrPtr.New("Low Current Threshold");
            MinimalNumberOfLpsModule = StrPtr.New("Minimal Number Of LPS Module");
            // MissingLpsModule is the last field set here, and it sits next to
            // MinimalNumberOfLpsModule just above.
            MissingLpsModule = StrPtr.New("Missing LPS Module");
        }
    }
}
