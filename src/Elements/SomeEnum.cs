#region "Imports"
using System;

#endregion


namespace ZalmeMex.Elements {
    /// <summary>
    /// The SomeEnum class is a class of functions converting enumerated types to strings
    /// </summary>
    /// <remarks>
    /// This class is a container of enumarated types. Ex.: <see cref="SomeEnum.Status"/>.
    /// This class has several useful static methods like <see cref="SomeEnum.StatusToString(SomeEnum.Status)"/>.
    /// This is a base class.
    /// </remarks>
    public static class SomeEnum {
        /// <summary>
        /// Alarm status.
        /// </summary>
        /// <remarks>
        /// An alarm can be <see cref="SomeEnum.Status.Normal"/>, <see cref="SomeEnum.Status.Alarms"/>,
        /// <see cref="SomeEnum.Status.Absent"/> or <see cref="SomeEnum.Status.Unknown"/>.
        /// </remarks>
        public enum Status {
            /// <summary>
            /// The numeric values are fixed, so code that stores or compares a status as an integer
            /// keeps working only while Normal stays 0 and Unknown stays 3.
            /// </summary>
            Normal = 0,
            Alarms = 1,
            Absent = 2,
            Unknown = 3,
            /// <summary>
            /// Older name of Normal.
            /// </summary>
            Ok = Normal
        }

        /// <summary>
        /// Type of message received.
        /// </summary>
        public enum PostStatus {
            /// <summary>
            /// No values are given, so members are numbered from 0 in declaration order; inserting
            /// a member shifts every later value.
            /// </summary>
            Busy,
            Ok,
            Error,
            Timeout,
            ConnectFailure
        }
        /// <summary>
        /// Type of warning.
        /// </summary>
        /// <remarks>
        /// A warning (or alarm) can be a <see cref="SomeEnum.SeverityType.None"/>,
        ///  <see cref="SomeEnum.SeverityType.Warning"/>, <see cref="SomeEnum.SeverityType.Minor"/>, or
        /// <see cref="SomeEnum.SeverityType.Major"/>.
        /// </remarks>
        public enum SeverityType {
            /// <summary>
            /// Severities are compared with greater-than when picking the highest alarm, so the
            /// numeric order from Disabled up to Critical is the ranking and must be kept.
            /// </summary>
            Disabled = -1,
            None = 0,
            Warning = 1,
            Minor = 2,
            Major = 3,
            Critical = 4,
            /// <summary>
            /// Older name of None: no alarm.
            /// </summary>
            Normal = None,
            /// <summary>
            /// Older name of Warning: the running DC system's mains low/high alarms, which the other
            /// DC system proxies (ProxyDcSystemCordex, ProxyDcSystemRect) raise as Warning.
            /// </summary>
            Auxiliary = Warning,
            /// <summary>
            /// An information alarm (a BMS's "Charge Stopped"), below the ranking: it never counts as
            /// the highest severity of an equipment.
            /// </summary>
            Info = -2,
            /// <summary>
            /// An alarm whose severity is not known, below the ranking as Info; the newer DC system
            /// proxies leave such alarms out of the bit field they report.
            /// </summary>
            Indeterminate = -3
        }

        /// <summary>
        /// Unit or no unit, ...
        /// </summary>
        public enum Unit {
            /// <summary>
            /// Members after None take consecutive values, so adding a unit anywhere but the end
            /// renumbers the rest.
            /// </summary>
            None = 0,
            DegreeCelcius,
            DegreeKelvin,
            Degree,
            Volt,
            VA,
            mVolt,
            Ampere,
            mAmpere,
            Watt,
            RPM,
            Percent,
            day,
            hour,
            minute,
            second,
            millisecond,
            kJ,
            AmpereSecond,
            AmpereHour,
            kiloOctet,
            mVbyDegreeC,
            kWh,
            kW,
            kvar,
            kvarh,
            kVA,
            hertz,
            MB,
            /// <summary>
            /// Values shown without a unit: a number, a text, a boolean, a count of items.
            /// </summary>
            NoneNumber,
            NoneString,
            NoneBool,
            NbOfItem,
            plc,
            /// <summary>
            /// A date and time shown as its text, without a unit: year, month, day, hour, minute,
            /// second, or a Unix time stamp.
            /// </summary>
            dateYMDHMS,
            DateTimeUnixGrid,
            /// <summary>
            /// An IP address held in two registers, shown as a dotted address (Unit.ADDR_U).
            /// </summary>
            ADDR_U,
            /// <summary>
            /// Kiloampere-hour (Unit.KiloAmpereHour): a lifetime charge count of a SunSpec charge controller.
            /// </summary>
            kAh,
            /// <summary>
            /// Other names of units listed above, read by older code.
            /// </summary>
            V = Volt,
            Voltage = Volt,
            A = Ampere,
            DcAmps = Ampere,
            Ah = AmpereHour,
            Hertz = hertz,
            Celcium = DegreeCelcius,
            DegC = DegreeCelcius,
            Temperature = DegreeCelcius,
            percent = Percent,
            mVpDeg = mVbyDegreeC,
            days = day,
            /// <summary>
            /// A state shown as its text (opened or closed), without a unit.
            /// </summary>
            OpenedOrClosed = NoneString,
        }
        /// <summary>
        /// Specifies the status of the DCM.<para/>
        /// </summary>
        public enum DCMode {
            /// <summary>
            /// Float mode.
            /// </summary>
            Float = 0,
            /// <summary>
            /// Equalize mode.
            /// </summary>
            Equalize,
            /// <summary>
            /// Battery test mode.
            /// </summary>
            BatteryTest,
            /// <summary>
            /// AC mains failure.
            /// </summary>
            ACFailure,
            /// <summary>
            /// Slave and Safe have no display text of their own beyond what DCModeToString gives
            /// them.
            /// </summary>
            Slave,
            Safe
        }
        /// <summary>
        /// Status of the battery test, if any is in progress
        /// </summary>
        public enum BatteryTestState {
            /// <summary>
            /// No battery test ever occured
            /// </summary>
            NeverTested,
            /// <summary>
            /// Battery test was succesfull
            /// </summary>
            Success,
            /// <summary>
            /// Battery test is in progress
            /// </summary>
            OnGoing,
            /// <summary>
            /// The battery test has failed because the test time was out
            /// </summary>
            FailedTimeout,
            /// <summary>
            /// The battery test has failed because the Voltage on the bus was too low to start the test
            /// </summary>
            FailedVbusTooLow,
            /// <summary>
            /// The battery test has failed because the load current shunt was too low
            /// </summary>
            FailedLoadTooLow,
            /// <summary>
            /// The battery test has failed because the mains went down
            /// </summary>
            FailedACFailure,
            /// <summary>
            /// The battery test has failed because the user canceled the test
            /// </summary>
            FailedCanceled,
            /// <summary>
            /// The battery test has failed because the DCM lvd opened
            /// </summary>
            FailedLVDOpened,
            /// <summary>
            /// The battery test has failed because the user canceled it (the newer DC system proxies
            /// tell it from FailedCanceled and show each with its own text).
            /// </summary>
            FailedCanceledUser = FailedLVDOpened + 1,
            /// <summary>
            /// The battery test has failed because there is no battery.
            /// </summary>
            FailedNoBattery,
            /// <summary>
            /// The battery test has failed because of an alarm.
            /// </summary>
            FailedAlarm,
            /// <summary>
            /// No battery test ran since the controller last powered up (no failure).
            /// </summary>
            NotTestedSinceLastPowerUp,
            /// <summary>
            /// No test state read yet.
            /// </summary>
            Unknown,
            /// <summary>
            /// The newer callers' name of FailedLVDOpened.
            /// </summary>
            FailedLvdOpened = FailedLVDOpened,
        }
        /// <summary>
        /// What the front panel leds show: an error, the alarms of the site only, or of every
        /// equipment.
        /// </summary>
        public enum LedBehaviour {
            Error,
            SiteOnly,
            Global
        }
        /// <summary>
        /// How a battery test ends: when the battery gave the wanted share of its capacity, or
        /// after the test time.
        /// </summary>
        public enum BatteryTestType {
            Capacity,
            Time
        }
        /// <summary>
        /// Text of a battery test type, the one its setting takes back (ProxyDcSystemCar).
        /// </summary>
        public static Features.Strings.StrPtr BatteryTestTypeToStrPtr(BatteryTestType value) {
            return value == BatteryTestType.Time ? ZalmeMex.Strings.CStr.DcSyst.BatteryTestTypeTime : ZalmeMex.Strings.CStr.DcSyst.BatteryTestTypeCapacity;
        }
        /// <summary>
        /// Text of a battery type, the one its setting takes back (ProxyDcSystemCar).
        /// </summary>
        public static Features.Strings.StrPtr BatteryTypeToStrPtr(Models.DcSystemModel.BatteryType value) {
            return value == Models.DcSystemModel.BatteryType.NiMh ? ZalmeMex.Strings.CStr.DcSyst.NiMH : ZalmeMex.Strings.CStr.DcSyst.LeadAcid;
        }
        /// <summary>
        /// Battery mode the NiMH MCU reports (object 0x2000/0x13, NodeMcu.NiMhOD.OdBatMode). The
        /// modes and their names stand nowhere in the tree: the value is kept as the MCU gives it.
        /// </summary>
        public enum NiMHBatMode {
        }
        /// <summary>
        /// Text of a NiMH battery mode: its name where the enum has one, else the number the MCU gave.
        /// </summary>
        public static Features.Strings.StrPtr NiMHBatModeToString(NiMHBatMode value) {
            return Features.Strings.StrPtr.New(value.ToString());
        }
        /// <summary>
        /// Set Value code.
        /// </summary>
        public enum SetValueCode {
            /// <summary>
            /// ok. Predefined.
            /// </summary>
            Ok = 0,
            /// <summary>
            /// Bad access level. Predefined.
            /// </summary>
            AccessDenied,
            /// <summary>
            /// Bad data format. Predefined.
            /// </summary>
            InvalidData,
            /// <summary>
            /// Try set a R/O variable. Predefined.
            /// </summary>
            ReadOnlyVariable,
            /// <summary>
            /// Variable not found. Predefined.
            /// </summary>
            NotFound,
            /// <summary>
            /// Execute a command. Predefined.
            /// </summary>
            CommandExecuted,
            /// <summary>
            /// Executing a command. Predefined.
            /// </summary>
            CommandExecuting,
            /// <summary>
            /// Command error. Predefined.
            /// </summary>
            CommandError,
            /// <summary>
            /// Command canceled. Predefined.
            /// </summary>
            CommandCanceled,
            /// <summary>
            /// BadArgument: Usefull for commands with arguments.
            /// </summary>
            BadArgument,
            /// <summary>
            /// Access denied because no License. Predefined
            /// </summary>
            NeedLicense,
            /// <summary>
            /// Any other
            /// </summary>
            Custom,
            /// <summary>
            /// Older name of Ok.
            /// </summary>
            NoError = Ok
        }

        /// <summary>
        /// ElementConfigurable's type.
        /// </summary>
        public enum ECType {
                /// <summary>
                /// ElementConfigurable types are numbered from Standard = 0 in declaration order;
                /// Custom stays last.
                /// </summary>
                Standard = 0,
                Boolean,
                SevType,
                SNMPTrapVersion,
                WebAuthentification,
                SNMPMinSecurity,
                Snmpv3AuthAlgorithm,
                Snmpv3EncAlgorithm,
                Snmpv3AuthtrapAlgorithm,
                Pm9CSystemType,
                Pm9CTypeOfPowerDemand,
                EthernetMode,
            Custom
        }
        /// <summary>
        /// Type of event.
        /// </summary>
        public enum EventType {
            Information = 0,
            AlarmSet,
            AlarmClear,
            ConfigurationModified,
            ColdStart
        } 
        /// <summary>
        /// Type of graphic options from the licence
        /// </summary>
        public enum LicOptions {
            /// <summary>
            /// Basic is 0 and is also the text returned for any value not matched in
            /// LicOptionsToString.
            /// </summary>
            Basic = 0,
            Battery,
            Asset,
            Plc,
            Debug,
            Modbus,
            UnderDev,
            /// <summary>
            /// The licences of the same names (Registration.LicInfo.Metering, Beldatia, Premium) that elements ask for.
            /// </summary>
            Metering,
            Beldatia,
            Premium,
            /// <summary>
            /// The licences of the newer model (Features.License.LicInfo) that the PMS settings ask for.
            /// </summary>
            PowerManagement,
            EquipmentPackGardera,
            Syneno,
            Record,
            Emulator,
            /// <summary>
            /// Older names of Basic, read by the elements: no licence option is needed.
            /// </summary>
            None = Basic,
            No = Basic
        }
        /// <summary>
        /// Type of status for an NCAC or an NCAC's child.
        /// </summary>
        public enum DevStatus {
            /// <summary>
            /// Ok is the default value of the type, so an unset DevStatus reads as Ok.
            /// </summary>
            Ok = 0,
            Absent,
            Removed
        }

        /// <summary>
        /// How an energy meter is wired: single phase or three phases, with or without neutral
        /// (N) and between lines (LL); TriphaseLLL2i measures two currents only.
        /// </summary>
        public enum MeterMode {
            NoCurrentMode,
            MonophaseLN,
            MonophaseLL,
            MonophaseLLN,
            MonophaseLLLN,
            TriphaseLLL,
            TriphaseLLL2i,
            TriphaseLLLN
        }
        /// <summary>
        /// How a text is coded in device registers; the "r" forms are read as raw bytes, without
        /// swapping the two bytes of each register.
        /// </summary>
        public enum Encoding {
            ASCII,
            ASCIIr,
            UTF8,
            UTF8r,
            Serial_XdYdZZZ,
            Version_XXYYT,
            SchneiderVersionAsUShortXYTTT,
            GalrotecTecTag
        }

        /// <summary>
        /// Any value not listed, including Basic or an out-of-range cast, returns "basic".
        /// </summary>
        public static string LicOptionsToString(LicOptions lic) {
            switch (lic) {
                case LicOptions.Battery:
                    return "battery";
                case LicOptions.Asset:
                    return "asset";
                case LicOptions.Debug:
                    return "debug";
                case LicOptions.Modbus:
                    return "modbus";
                case LicOptions.Plc:
                    return "plc";
                case LicOptions.UnderDev:
                    return "underdev";
                case LicOptions.Metering:
                    return "metering";
                case LicOptions.Beldatia:
                    return "beldatia";
                case LicOptions.Premium:
                    return "premium";
                case LicOptions.PowerManagement:
                    return "powermanagement";
                case LicOptions.EquipmentPackGardera:
                    return "equipment";
                case LicOptions.Syneno:
                    return "syneno";
                case LicOptions.Record:
                    return "record";
                case LicOptions.Emulator:
                    return "emulator";
                default:
                    return "basic";
            }
        }
        /// <summary>
        /// The option of the licence of the same name (the inverse of LicOptionsToString). A licence
        /// without an option of its name is refused, so no element loses the licence it asks for.
        /// </summary>
        public static LicOptions LicOptionsOf(Registration.LicInfo lic) {
            foreach (LicOptions option in Enum.GetValues(typeof(LicOptions))) {
                if (LicOptionsToString(option) == lic.Name)
                    return option;
            }
            throw new ArgumentException("No licence option for the licence " + lic.Name);
        }
        /// <summary>
        /// <see cref="SomeEnum.Status"/> to string convertor.
        /// </summary>
        public static string StatusToString(Status value) {
            // Values outside the enum, such as a cast integer, fall through to "unknown", the same
            // text as Status.Unknown.
            switch (value) {
                case Status.Normal:
                    return "normal";
                case Status.Absent:
                    return "absent";
                case Status.Alarms:
                    return "alarms";
                default:
                    return "unknown";
            }

        }

        /// <summary>
        /// <see cref="SomeEnum.DevStatus"/> to string convertor.
        /// </summary>
        public static string DevStatusToString(DevStatus value) {
            // Removed is the only capitalised result, and Ok is shown as "normal" to match
            // StatusToString.
            switch (value) {
                case DevStatus.Ok:
                    return "normal";
                case DevStatus.Absent:
                    return "absent";
                case DevStatus.Removed:
                    return "Removed";
                default:
                    return "unknown";
            }
        }
        /// <summary>
        /// <see cref="SomeEnum.SeverityType"/> to string convertor.
        /// </summary>
        public static string SeverityTypeToString(SeverityType value) {
            // None and any unknown value both give "none", so the text cannot tell the two apart.
            switch (value) {
                case SeverityType.Critical:
                    return "critical";
                case SeverityType.Major:
                    return "major";
                case SeverityType.Minor:
                    return "minor";
                case SeverityType.Warning:
                    return "warning";
                case SeverityType.Disabled:
                    return "disabled";
                case SeverityType.Info:
                    return "info";
                case SeverityType.Indeterminate:
                    return "indeterminate";
                default:
                    return "none";
            }
        }
        /// <summary>
        /// String to <see cref="SomeEnum.SeverityType"/> conveter.<para/>
        /// Lower/upper case indifferent.
        /// </summary>
        public static SeverityType ParseSeverityType(string value) {
            // No upper case
            value = value.ToLower();
            // Disabled has no text accepted here, so "disabled" from SeverityTypeToString parses
            // back as None rather than Disabled.
            if (value == "none") {
                return SeverityType.None;
            }
            if (value == "warning") {
                return SeverityType.Warning;
            }
            if (value == "minor") {
                return SeverityType.Minor;
            }
            if (value == "major") {
                return SeverityType.Major;
            }
            if (value == "critical") {
                return SeverityType.Critical;
            }
            if (value == "info") {
                return SeverityType.Info;
            }
            if (value == "indeterminate") {
                return SeverityType.Indeterminate;
            }
            // Unrecognised text maps to None instead of throwing; a null argument throws in
            // ToLower before reaching this point.
            return SeverityType.None;
        }
        /// <summary>
        /// String to severity level 0..9.
        /// </summary>
        public static int ParseSeverityLevel(string asev) {
            // Any parse failure, including null, empty or overflowing text, is caught and gives
            // level 0.
            try {
                int n = int.Parse(asev);
                // Only 0 to 9 pass; for example "12" or "-1" become 0, the same as a missing
                // level.
                if (n >= 0 && n < 10)
                    return n;
                else
                    return 0;
            }
            catch(Exception) {
                return 0;
            }

        }
        /// <summary>
        /// The battery NTC type of the NiMH settings (LinkableNiMh.NTCType: 0 = 10k B3977 Vishay, 1 = 10k B3435 Semitec)
        /// as they show and take it (LinkableNiMh.SetNtcType reads these texts back).
        /// </summary>
        public static string NtcTypeToString(Enum ntcType) {
            switch (Convert.ToInt32(ntcType)) {
                case 0:
                    return "10k-B3977";
                case 1:
                    return "10k-B3435";
                default:
                    return ntcType.ToString();
            }
        }
        /// <summary>
        /// The unit's short text after a value ("V", "A" ...): the abbreviation of the first
        /// Elements.Unit of the same quantity, else UnitToString; "" for None.
        /// </summary>
        public static string UnitAbreviation(Unit value) {
            if (value == Unit.None) return "";
            foreach (Elements.Unit unit in Elements.Unit.AllUnits) {
                if ((Unit)unit == value) return unit.Abreviation;
            }
            return UnitToString(value);
        }
        /// <summary>
        /// <see cref="SomeEnum.Unit"/> to string convertor.
        /// </summary>
        public static string UnitToString(Unit value) {
            // Units with no case here, including None, get an empty string, so the caller shows a
            // bare number.
            switch (value) {
                case Unit.Ampere:
                    return "Ampere";
                case Unit.mAmpere:
                    return "mAmpere";
                case Unit.Degree:
                    return "degree";
                case Unit.DegreeCelcius:
                    return "degree C";
                case Unit.DegreeKelvin:
                    return "degree K";
                case Unit.Volt:
                    return "Volt";
                case Unit.VA:
                    return "VA";
                case Unit.hertz:
                    return "Hz";
                case Unit.mVolt:
                    return "mVolt";
                case Unit.Watt:
                    return "Watt";
                case Unit.RPM:
                    return "RPM";
                case Unit.Percent:
                    return "%";
                case Unit.day:
                    return "day";
                case Unit.hour:
                    return "hour";
                case Unit.minute:
                    return "minute";
                case Unit.second:
                    return "second";
                case Unit.millisecond:
                    return "millisecond";
                case Unit.kJ:
                    return "kJ";
                case Unit.AmpereHour:
                    return "Ah";
                case Unit.AmpereSecond:
                    return "As";
                case Unit.kiloOctet:
                    return "Kb";
                case Unit.mVbyDegreeC:
                    return "mV/degree";
                case Unit.kWh:
                    return "kWh";
                case Unit.kW:
                    return "kW";
                case Unit.kVA:
                    return "kVA";
                case Unit.kvar:
                    return "kvar";
                case Unit.kvarh:
                    return "kvarh";
                case Unit.MB:
                    return "MBytes";
                default:
                    return "";
            }
        }

        /// <summary>
        /// <b>(BETA)</b> To <see cref="SomeEnum.DCMode"/> convertor.
        /// </summary>
        public static string DCModeToString(DCMode value) {
            // Unknown values are shown as "Float", the same as Float mode itself.
            switch (value) {
                case DCMode.Float:
                    return "Float";
                case DCMode.Equalize:
                    return "Equalize";
                case DCMode.BatteryTest:
                    return "Battery Test";
                case DCMode.ACFailure:
                    return "Mains Failure";
                case DCMode.Slave:
                    return "Slave";
                case DCMode.Safe:
                    return "Safe";
                default:
                    return "Float";
            }
        }
        /// <summary>
        /// <b>(BETA)</b> <see cref="SomeEnum.BatteryTestState"/> to string convertor.
        /// </summary>
        public static string BatteryTestStateToString(BatteryTestState value) {
            // Unknown values are shown as "Never Tested", so a bad cast looks like a battery never
            // tested.
            switch (value) {
                case BatteryTestState.NeverTested:
                    return "Never Tested";
                case BatteryTestState.Success:
                    return "Success";
                case BatteryTestState.OnGoing:
                    return "On Going";
                case BatteryTestState.FailedTimeout:
                    return "Failed : Timeout";
                case BatteryTestState.FailedVbusTooLow:
                    return "Failed : Bus Voltage Too Low";
                case BatteryTestState.FailedLoadTooLow:
                    return "Failed : Load Too Low";
                case BatteryTestState.FailedACFailure:
                    return "Failed : Mains Failure";
                case BatteryTestState.FailedCanceled:
                    return "Failed : Canceled";
                case BatteryTestState.FailedLVDOpened:
                    return "Failed : LVD Opened";
                case BatteryTestState.FailedCanceledUser:
                    return "Failed : Canceled User";
                case BatteryTestState.FailedNoBattery:
                    return "Failed : No Battery";
                case BatteryTestState.FailedAlarm:
                    return "Failed : Alarm";
                case BatteryTestState.NotTestedSinceLastPowerUp:
                    return "Not Tested Since Last Power Up";
                case BatteryTestState.Unknown:
                    return "Unknown";
                default:
                    return "Never Tested";
            }
        }
        /// <summary>
        /// Sets a battery test state from its text (as given by BatteryTestStateToString) or its
        /// number; anything else is refused and leaves the state unchanged.
        /// </summary>
        public static SetValueCode TryToSetBattTestStateFromString(ref BatteryTestState state, string text) {
            foreach (BatteryTestState value in Enum.GetValues(typeof(BatteryTestState))) {
                if (BatteryTestStateToString(value) == text) {
                    state = value;
                    return SetValueCode.Ok;
                }
            }
            int number;
            if (int.TryParse(text, out number) && Enum.IsDefined(typeof(BatteryTestState), number)) {
                state = (BatteryTestState)number;
                return SetValueCode.Ok;
            }
            return SetValueCode.BadArgument;
        }
        /// <summary>
        /// <see cref="SomeEnum.SetValueCode"/> to string.
        /// </summary>
        public static string SetValueCodeToString(SetValueCode value) {
            // Some codes use underscores and others spaces; the exact texts are what callers see,
            // so they are kept as written.
            switch (value) {
                case SetValueCode.AccessDenied:
                    return "ACCESS_DENIED";
                case SetValueCode.BadArgument:
                    return "BAD_ARGUMENT";
                case SetValueCode.CommandError:
                    return "COMMAND_ERROR";
                case SetValueCode.CommandExecuted:
                    return "COMMAND_EXECUTED";
                case SetValueCode.CommandExecuting:
                    return "COMMAND_EXECUTING";
                case SetValueCode.CommandCanceled:
                    return "COMMAND_CANCELED";
                case SetValueCode.InvalidData:
                    return "INVALID DATA";
                case SetValueCode.NotFound:
                    return "NOT FOUND";
                case SetValueCode.NeedLicense:
                    return "NEED LICENSE";
                case SetValueCode.Ok:
                    return "OK";
                case SetValueCode.ReadOnlyVariable:
                    return "READ_ONLY_VARIABLE";
                case SetValueCode.Custom:
                    // Custom returns the shared static CustomValue, so the text depends on
                    // whatever was last assigned to it.
                    return CustomValue;
                default:
                    return "OK";
            }
        }
        /// <summary>
        /// True for the codes that mean the value was taken or the command runs.
        /// </summary>
        public static bool SetValueSuccess(SetValueCode value) {
            return value == SetValueCode.Ok || value == SetValueCode.CommandExecuted || value == SetValueCode.CommandExecuting;
        }
        /// <summary>
        /// Refuses a value outside [min, max]: the text of the code gets the valid range and the
        /// code becomes <see cref="SetValueCode.Custom"/>, shown through <see cref="CustomValue"/>.
        /// </summary>
        public static SetValueCode NotInValidRange(this SetValueCode value, string min, string max) {
            CustomValue = SetValueCodeToString(value) + " (valid range: " + min + " .. " + max + ")";
            return SetValueCode.Custom;
        }
        /// <summary>
        /// Adds a text to a refusal: the code becomes <see cref="SetValueCode.Custom"/> with the text
        /// in <see cref="CustomValue"/>. A code that means success is returned as it is.
        /// </summary>
        public static SetValueCode WithInfo(this SetValueCode value, string info) {
            if (SetValueSuccess(value))
                return value;
            CustomValue = SetValueCodeToString(value) + ": " + info;
            return SetValueCode.Custom;
        }
        /// <summary>
        /// Static and shared by all callers; it starts empty, so Custom shows nothing until set.
        /// </summary>
        public static string CustomValue = "";
        /// <summary>
        /// <see cref="SomeEnum.EventType"/> to string conveter.
        /// </summary>
        public static string EventTypeToString(EventType anEventType) {
            // Only values outside the enum reach "error".
            switch (anEventType) {
                case EventType.AlarmSet:
                    return "alarm set";
                case EventType.AlarmClear:
                    return "alarm clear";
                case EventType.Information:
                    return "information";
                case EventType.ConfigurationModified:
                    return "configuration change";
                case EventType.ColdStart:
                    return "cold start";
                default:
                    return "error";
            }
        }
        /// <summary>
        /// String to <see cref="SomeEnum.EventType"/> conveter.
        /// </summary>
        public static EventType StringToEventType(string astring) {
            // Comparison is exact and case-sensitive, unlike ParseSeverityType.
            if (astring == "alarm set") {
                return EventType.AlarmSet;
            }
            if (astring == "alarm clear") {
                return EventType.AlarmClear;
            }
            if (astring == "information") {
                return EventType.Information;
            }
            if (astring == "configuration change") {
                return EventType.ConfigurationModified;
            }
            if (astring == "cold start") {
                return EventType.ColdStart;
            }
            // Anything unmatched, including null, falls back to Information.
            return EventType.Information;
        }
    }
}
