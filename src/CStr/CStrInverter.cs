/*
 * Collects the inverter feature's display texts as StrPtr objects in one static class, so callers
 * refer to a shared field instead of building text themselves. Forty-nine fields are declared
 * without a value and filled by the static constructor: five through StrPtr.NewSpecific and the
 * other forty-four through StrPtr.New. Thirty-seven more, in the region at the end, are built by
 * field initializers. C# runs those initializers in textual order before the static constructor
 * body, so all eighty-six are set by the time the first static member access returns. Every field
 * is readonly, so no later code can swap an instance.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    public static class CStrInverter
    {
        /// <summary>
        /// The five fields declared first describe a save and load cycle with T2S: loading, loaded,
        /// saving, saved and rejected. They are the only fields in this class created with
        /// NewSpecific.
        /// </summary>
        public static readonly StrPtr LoadingConfigurationfromT2SChangesNotAllowed;

        public static readonly StrPtr T2SConfigurationLoadedChangesNowAllowed;

        public static readonly StrPtr SavingConfigurationToT2S;

        public static readonly StrPtr ConfigurationSavedToT2S;

        public static readonly StrPtr ConfigurationInvalidNotAcceptedByT2S;

        /// <summary>
        /// These are module count labels. NumberOfModuleSeen further down and
        /// NumberOfModulesConfigured in the initializer region are also module counts, but they are
        /// declared elsewhere.
        /// </summary>
        public static readonly StrPtr NumberOfModulesDeliveringOutput;

        public static readonly StrPtr NumberOfModulesManuallyOff;

        public static readonly StrPtr NumberOfModuleInFailure;

        public static readonly StrPtr NumberOfModuleNotSeenbyT2S;

        public static readonly StrPtr LoadPositionRegardingInputPowerSource;

        /// <summary>
        /// Loading-ratio labels come in W and VA pairs, one pair each for available power,
        /// installed power and the plain ratio. Adding a new power basis therefore means adding
        /// both units.
        /// </summary>
        public static readonly StrPtr LoadingRatioAvailablePowerW;

        public static readonly StrPtr LoadingRatioAvailablePowerVA;

        public static readonly StrPtr LoadingRatioInstalledPowerW;

        public static readonly StrPtr LoadingRatioInstalledPowerVA;

        public static readonly StrPtr LoadingRatioW;

        public static readonly StrPtr LoadingRatioVA;

        /// <summary>
        /// Input power has a single DC label, while AC power is split into a W version and a VA
        /// version.
        /// </summary>
        public static readonly StrPtr DCInputPower;

        public static readonly StrPtr ACInputPowerW;

        public static readonly StrPtr ACInputPowerVA;

        public static readonly StrPtr NumberOfModuleSeen;

        public static readonly StrPtr InputRatioOnDc;

        public static readonly StrPtr InputCurrentFromTheGrid;

        public static readonly StrPtr InverterChargerCurrent;

        public static readonly StrPtr InverterBuyCurrent;

        public static readonly StrPtr InverterSellCurrent;

        public static readonly StrPtr TemperatureCompensatedTargetBatteryVoltage;

        public static readonly StrPtr TransformerTemperature;

        public static readonly StrPtr CapacitorTemperature;

        public static readonly StrPtr FetTemperature;

        /// <summary>
        /// Mode and status labels come next. They are followed by the two headings GtiWarnings and
        /// GtiErrors, and each heading is followed in declaration order by a run of condition
        /// labels.
        /// </summary>
        public static readonly StrPtr InverterMode;

        public static readonly StrPtr SellStatus;

        public static readonly StrPtr ControlStatus;

        public static readonly StrPtr GtiWarnings;

        /// <summary>
        /// These condition labels sit between GtiWarnings and GtiErrors: input frequency and
        /// voltage out of range on both sides, excessive input current, a bad temperature sensor
        /// and a cooling fan fault.
        /// </summary>
        public static readonly StrPtr AcInputFrequencyTooHigh;

        public static readonly StrPtr AcInputFrequencyTooLow;

        public static readonly StrPtr AcInputVoltageTooHigh;

        public static readonly StrPtr AcInputVoltageTooLow;

        public static readonly StrPtr AcInputCurrentExceedsMax;

        public static readonly StrPtr TemperatureSensorBad;

        public static readonly StrPtr CoolingFanFault;

        public static readonly StrPtr GtiErrors;

        /// <summary>
        /// These condition labels follow GtiErrors and run to the end of the fields without a
        /// value. ACBackfeed is the last one the static constructor assigns.
        /// </summary>
        public static readonly StrPtr LowACOutputvoltage;

        public static readonly StrPtr StackingError;

        public static readonly StrPtr OverTemperatureError;

        public static readonly StrPtr LowBatteryVoltage;

        public static readonly StrPtr PhaseLoss;

        public static readonly StrPtr HighBatteryVoltage;

        public static readonly StrPtr ACOutputShorted;

        public static readonly StrPtr ACBackfeed;

        /// <summary>
        /// Runs once, after the initializer region at the bottom has already executed, so code here
        /// could read those fields. It does not read them, and no assignment depends on another.
        /// </summary>
        static CStrInverter()
        {
            // The T2S status messages are the only texts here passed to NewSpecific. Any
            // difference in how they are handled lies inside StrPtr, not in this class.
            LoadingConfigurationfromT2SChangesNotAllowed = StrPtr.NewSpecific("Loading Configuration from T2S - Changes Not Allowed");
            T2SConfigurationLoadedChangesNowAllowed = StrPtr.NewSpecific("T2S Configuration Loaded - Changes Now Allowed");
            SavingConfigurationToT2S = StrPtr.NewSpecific("Saving Configuration to T2S");
            ConfigurationSavedToT2S = StrPtr.NewSpecific("Configuration Saved to T2S");
            ConfigurationInvalidNotAcceptedByT2S = StrPtr.NewSpecific("Configuration Invalid - Not Accepted by T2S");
            NumberOfModulesDeliveringOutput = StrPtr.New("Number Of Modules delivering output");
            NumberOfModulesManuallyOff = StrPtr.New("Number Of Modules manually off");
            NumberOfModuleInFailure = StrPtr.New("Number Of Module In Failure");
            NumberOfModuleNotSeenbyT2S = StrPtr.New("Number Of Module not seen by T2S");
            LoadPositionRegardingInputPowerSource = StrPtr.New("Load Position regarding input power source");
            LoadingRatioAvailablePowerW = StrPtr.New("Loading Ratio - Available Power in W");
            LoadingRatioAvailablePowerVA = StrPtr.New("Loading Ratio - Available Power in VA");
            LoadingRatioInstalledPowerW = StrPtr.New("Loading Ratio - Installed Power in W");
            LoadingRatioInstalledPowerVA = StrPtr.New("Loading Ratio - Installed Power in VA");
            LoadingRatioW = StrPtr.New("Loading Ratio in W");
            LoadingRatioVA = StrPtr.New("Loading Ratio in VA");
            DCInputPower = StrPtr.New("DC Input Power");
            ACInputPowerW = StrPtr.New("AC Input Power in W");
            ACInputPowerVA = StrPtr.New("AC Input Power in VA");
            NumberOfModuleSeen = StrPtr.New("Number Of Module Seen");
            InputRatioOnDc = StrPtr.New("Input Ratio On DC");
            InputCurrentFromTheGrid = StrPtr.New("Input Current From The Grid");
            InverterChargerCurrent = StrPtr.New("Inverter Charger Current");
            InverterBuyCurrent = StrPtr.New("Inverter Buy Current");
            InverterSellCurrent = StrPtr.New("Inverter Sell Current");
            // This is the battery voltage target label. The three component temperature labels
            // after it (transformer, capacitor and FET) are separate entries.
            TemperatureCompensatedTargetBatteryVoltage = StrPtr.New("Temperature Compensated Target Battery Voltage");
            TransformerTemperature = StrPtr.New("Transformer Temperature");
            CapacitorTemperature = StrPtr.New("Capacitor Temperature");
            FetTemperature = StrPtr.New("FET Temperature");
            InverterMode = StrPtr.New("Inverter Mode");
            SellStatus = StrPtr.New("Sell Status");
            ControlStatus = StrPtr.New("Control Status");
            GtiWarnings = StrPtr.New("GTI Warnings");
            AcInputFrequencyTooHigh = StrPtr.New("AC Input Frequency Too High");
            AcInputFrequencyTooLow = StrPtr.New("AC Input Frequency Too Low");
            AcInputVoltageTooHigh = StrPtr.New("AC Input Voltage Too High");
            AcInputVoltageTooLow = StrPtr.New("AC Input Voltage Too Low");
            AcInputCurrentExceedsMax = StrPtr.New("AC Input Current Exceeds Max");
            TemperatureSensorBad = StrPtr.New("Temperature Sensor Bad");
            CoolingFanFault = StrPtr.New("Cooling Fan Fault");
            GtiErrors = StrPtr.New("GTI Errors");
            LowACOutputvoltage = StrPtr.New("Low AC Output Voltage");
            StackingError = StrPtr.New("Stacking Error");
            OverTemperatureError = StrPtr.New("Over Temperature Error");
            LowBatteryVoltage = StrPtr.New("Low Battery Voltage");
            PhaseLoss = StrPtr.New("Phase Loss");
            HighBatteryVoltage = StrPtr.New("High Battery Voltage");
            ACOutputShorted = StrPtr.New("AC Output Shorted");
            ACBackfeed = StrPtr.New("AC Backfeed");
        }

        #region Texts the callers use
        /// <summary>
        /// These texts come from field initializers, not the static constructor, so they are ready
        /// even while the constructor body runs. In this region each field name is its literal with
        /// the spaces removed, and entries are sorted by name, so a new one belongs at its
        /// alphabetical place.
        /// </summary>
        public readonly static StrPtr ACInput = StrPtr.New("AC Input");
        public readonly static StrPtr ACInputStatus = StrPtr.New("AC Input Status");
        public readonly static StrPtr ACOutputStatus = StrPtr.New("AC Output Status");
        public readonly static StrPtr AmountOfReduncancyConfigured = StrPtr.New("Amount Of Reduncancy Configured");
        /// <summary>
        /// Labels that name actions sit in sorted order among the read-only labels. These include
        /// ApplyConfiguration, ResetFanLifeElapsedAlarm, the two Set point labels,
        /// StartLocateInverter and the module on and off pair.
        /// </summary>
        public readonly static StrPtr ApplyConfiguration = StrPtr.New("Apply Configuration");
        public readonly static StrPtr AvailablePowerVA = StrPtr.New("Available Power VA");
        public readonly static StrPtr AvailablePowerW = StrPtr.New("Available Power W");
        public readonly static StrPtr DCInput = StrPtr.New("DC Input");
        public readonly static StrPtr DCInputStatus = StrPtr.New("DC Input Status");
        public readonly static StrPtr DCOutputStatus = StrPtr.New("DC Output Status");
        public readonly static StrPtr InputApparentPower = StrPtr.New("Input Apparent Power");
        public readonly static StrPtr InputFrequency = StrPtr.New("Input Frequency");
        public readonly static StrPtr InstalledPowerVA = StrPtr.New("Installed Power VA");
        public readonly static StrPtr InstalledPowerW = StrPtr.New("Installed Power W");
        public readonly static StrPtr InverterFunctions = StrPtr.New("Inverter Functions");
        /// <summary>
        /// Four gateway labels: the bare gateway name, then its IP address, serial number and
        /// software version.
        /// </summary>
        public readonly static StrPtr InviewGateway = StrPtr.New("Inview Gateway");
        public readonly static StrPtr InviewGatewayIpAddress = StrPtr.New("Inview Gateway Ip Address");
        public readonly static StrPtr InviewGatewaySerialNumber = StrPtr.New("Inview Gateway Serial Number");
        public readonly static StrPtr InviewGatewaySoftwareVersion = StrPtr.New("Inview Gateway Software Version");
        public readonly static StrPtr LiveConfiguration = StrPtr.New("Live Configuration");
        public readonly static StrPtr ModuleStatus = StrPtr.New("Module Status");
        public readonly static StrPtr MofifyIpAddress = StrPtr.New("Mofify Ip Address");
        /// <summary>
        /// Nominal ratings cover AC and DC voltage and VA and W power, matching the W and VA pairs
        /// used for available and installed power above.
        /// </summary>
        public readonly static StrPtr NominalACVoltage = StrPtr.New("Nominal AC Voltage");
        public readonly static StrPtr NominalDCVoltage = StrPtr.New("Nominal DC Voltage");
        public readonly static StrPtr NominalPowerInVA = StrPtr.New("Nominal Power In VA");
        public readonly static StrPtr NominalPowerInWatt = StrPtr.New("Nominal Power In Watt");
        public readonly static StrPtr NumberModulesACInputOk = StrPtr.New("Number Modules AC Input Ok");
        public readonly static StrPtr NumberModulesFailure = StrPtr.New("Number Modules Failure");
        public readonly static StrPtr NumberOfModulesConfigured = StrPtr.New("Number Of Modules Configured");
        public readonly static StrPtr OutputApparentPower = StrPtr.New("Output Apparent Power");
        public readonly static StrPtr OutputFrequency = StrPtr.New("Output Frequency");
        public readonly static StrPtr ResetFanLifeElapsedAlarm = StrPtr.New("Reset Fan Life Elapsed Alarm");
        public readonly static StrPtr SetDcPowerPoint = StrPtr.New("Set Dc Power Point");
        public readonly static StrPtr SetDcVoltagePoint = StrPtr.New("Set Dc Voltage Point");
        public readonly static StrPtr StartLocateInverter = StrPtr.New("Start Locate Inverter");
        /// <summary>
        /// The off and on pair closes the region, and TurnOnModule is the last field in the class.
        /// </summary>
        public readonly static StrPtr TurnOffModule = StrPtr.New("Turn Off Module");
        public readonly static StrPtr TurnOnModule = StrPtr.New("Turn On Module");
        #endregion
    }
}
