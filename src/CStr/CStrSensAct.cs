/*
 * Holds one shared, read-only catalog of display texts for sensors, actuators, locks, relays,
 * current inputs, ground-fault detection and hybrid power, each wrapped in a StrPtr built once
 * when the class is initialized. Callers read these static fields instead of writing literals, so
 * each text is defined in one place. Texts containing {0} are templates that take one argument at
 * the point of use. Relay1 to Relay4 bind the RelayX template to fixed numbers through
 * StrPtrWithParams. Static field initializers run in textual order, so an entry built from another
 * entry must be declared after it.
 */
using System;
using System.Reflection;

using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// As a static class it has no instances. C# runs all of its field initializers, top to bottom,
    /// before any of its static fields is first read, so every entry is ready before a caller sees
    /// it.
    /// </summary>
    public static class CStrSensAct
    {
        /// <summary>
        /// Each field holds the StrPtr returned for its literal. readonly stops the reference from
        /// being reassigned after type initialization, but it says nothing about the StrPtr object
        /// itself.
        /// </summary>
        public readonly static StrPtr Sensors =                                                      StrPtr.New("Sensors");
        public readonly static StrPtr SensorsAndActuatorsStarted =                                   StrPtr.New("Sensors And Actuators started");
        public readonly static StrPtr HotspotTemperature =                                           StrPtr.New("Hotspot Temperature");
        public readonly static StrPtr Water =                                                        StrPtr.New("Water");
        public readonly static StrPtr DetectionAlarm =                                               StrPtr.New("Detection Alarm");

        public readonly static StrPtr TiltXAlarm =                                                   StrPtr.New("Tilt X Alarm");
        public readonly static StrPtr TiltYAlarm =                                                   StrPtr.New("Tilt Y Alarm");
        public readonly static StrPtr VandalismAlarm =                                               StrPtr.New("Vandalism Alarm");

        public readonly static StrPtr TemperatureSensors =                                           StrPtr.New("Temperature Sensors");
        /// <summary>
        /// Fields ending in X hold one {0} placeholder for a number supplied later. With
        /// string.Format-style filling, module 2 would give "Temperature Module 2".
        /// </summary>
        public readonly static StrPtr TemperatureModuleX =                                           StrPtr.New("Temperature Module {0}");
        public readonly static StrPtr TemperatureX =                                                 StrPtr.New("Temperature {0}");
        public readonly static StrPtr TemperatureXGradient =                                         StrPtr.New("Temperature {0} Gradient");
        public readonly static StrPtr TemperatureSensorFailX =                                       StrPtr.New("Temperature Sensor {0} Fail");
        /// <summary>
        /// This is the generic template for module labels. The temperature-specific module label is
        /// TemperatureModuleX, above.
        /// </summary>
        public readonly static StrPtr ModuleX =                                                      StrPtr.New("Module {0}");

        public readonly static StrPtr CurrentSensors =                                               StrPtr.New("Current Sensors");
        public readonly static StrPtr CurrentSensorX =                                               StrPtr.New("Current Sensor {0}");

        public readonly static StrPtr VoltageSensors =                                               StrPtr.New("Voltage Sensors");
        public readonly static StrPtr VoltageX =                                                     StrPtr.New("Voltage {0}");
        public readonly static StrPtr BatteryStringXVoltage =                                        StrPtr.New("Battery String {0} Voltage");
        /// <summary>
        /// Only {0} varies here; the "5V" in the text is fixed, so argument 3 would read "Voltage
        /// 5V 3".
        /// </summary>
        public readonly static StrPtr Voltage5Vx =                                                   StrPtr.New("Voltage 5V {0}");

        /// <summary>
        /// These two texts have no placeholder, so they are used as they stand.
        /// </summary>
        public readonly static StrPtr DefaultDigitalOutputBinaryVector =                             StrPtr.New("Default Digital Output Binary Vector");
        public readonly static StrPtr DefaultOutputRelayBinaryVector =                               StrPtr.New("Default Output Relay Binary Vector");
        public readonly static StrPtr Current420MaSensor =                                           StrPtr.New("Current 4-20mA Sensor" );
        public readonly static StrPtr Current420MaX =                                                StrPtr.New("Current 4-20mA {0}");
        public readonly static StrPtr PulseCounter =                                                 StrPtr.New("Pulse Counter");
        public readonly static StrPtr PulseCounterX =                                                StrPtr.New("Pulse Counter {0}");
        /// <summary>
        /// This is a separate template from PulseCounterX, so the read label and the set label can
        /// change independently.
        /// </summary>
        public readonly static StrPtr SetPulseCounterX =                                             StrPtr.New("Set Pulse Counter {0}");

        public readonly static StrPtr RelativeHumidity =                                             StrPtr.New("Relative Humidity");
        public readonly static StrPtr RelativeHumidityModuleX =                                      StrPtr.New("Relative Humidity Module {0}");

        public readonly static StrPtr TiltX =                                                        StrPtr.New("Tilt X");
        public readonly static StrPtr TiltY =                                                        StrPtr.New("Tilt Y");
        public readonly static StrPtr VandalismScore =                                               StrPtr.New("Vandalism Score");

        public readonly static StrPtr LastUidBadgeReader =                                           StrPtr.New("Last UID Badge Reader");
        public readonly static StrPtr LastTimeBadgeReader =                                          StrPtr.New("Last Time Badge Reader");
        public readonly static StrPtr LockOpen =                                                     StrPtr.New("Lock Open");
        public readonly static StrPtr LockOpened =                                                   StrPtr.New("Lock Opened");
        public readonly static StrPtr LockDisabled =                                                 StrPtr.New("Lock Disabled");
        public readonly static StrPtr LockEnabled =                                                  StrPtr.New("Lock Enabled");
        public readonly static StrPtr BadgeReader =                                                  StrPtr.New("Badge Reader");
        /// <summary>
        /// The entries from here to EnergizedWhenLocked are fixed texts with no placeholder,
        /// grouped with the lock and badge-reader entries. The class holds only their labels; any
        /// threshold or timing logic lives with the callers.
        /// </summary>
        public readonly static StrPtr TiltXAlarmThreshold =                                          StrPtr.New("Tilt X Alarm Threshold");
        public readonly static StrPtr TiltYAlarmThreshold =                                          StrPtr.New("Tilt Y Alarm Threshold");
        public readonly static StrPtr VandalismDetectionThreshold =                                  StrPtr.New("Vandalism Detection Threshold");
        public readonly static StrPtr TiltAlarmHysteresis =                                          StrPtr.New("Tilt Alarm Hysteresis");
        public readonly static StrPtr AuthorizedUid =                                                StrPtr.New("Authorized UID");
        public readonly static StrPtr AutoCloseTime =                                                StrPtr.New("Auto Close Time");
        public readonly static StrPtr DisabledIfBadgeReaderFailure =                                 StrPtr.New("Disabled If Badge Reader Failure");
        public readonly static StrPtr DisabledIfXmlHeartBeatFailure =                                StrPtr.New("Disabled If XML Heartbeat Failure");
        public readonly static StrPtr EnergizedWhenLocked =                                          StrPtr.New("Energized When Locked");

        public readonly static StrPtr DoorsInputs =                                                  StrPtr.New("Doors Inputs");
        public readonly static StrPtr DigitalInputX =                                                StrPtr.New("Digital Input {0}");
        /// <summary>
        /// The field name and its text differ: the text takes a digital input number in {0}, in the
        /// same way as DigitalInputX. What callers display is the text.
        /// </summary>
        public readonly static StrPtr LinkedRemoteSiteId =                                           StrPtr.New("Digital Input {0} Linked Remote Site");

        public readonly static StrPtr UnlockDoor =                                                   StrPtr.New("Unlock Door");
        public readonly static StrPtr LockDoor =                                                     StrPtr.New("Lock Door");

        /// <summary>
        /// The placeholder follows "V" with no space, so argument 1 would give "Calibrate V1".
        /// </summary>
        public readonly static StrPtr CalibrateVx =                                                  StrPtr.New("Calibrate V{0}");
        public readonly static StrPtr AutoCalibrateTiltZero =                                        StrPtr.New("Auto Calibrate Tilt Zero");

        public readonly static StrPtr AlarmParameters =                                              StrPtr.New("Alarm Parameters");
        /// <summary>
        /// AccessControlX takes a number and AccessControl does not. Callers pick one depending on
        /// whether a numbered label is needed.
        /// </summary>
        public readonly static StrPtr AccessControlX =                                               StrPtr.New("Access Control {0}");
        public readonly static StrPtr AccessControl =                                               StrPtr.New("Access Control");
        public readonly static StrPtr LockControl =                                                  StrPtr.New("Lock Control");
        public readonly static StrPtr Calibration =                                                  StrPtr.New("Calibration");

        public readonly static StrPtr CANBusNodeId =                                                 StrPtr.New("The CAN Bus Node ID");

        /// <summary>
        /// The field name is singular, but its text is the plural group heading. The per-relay
        /// templates follow below.
        /// </summary>
        public readonly static StrPtr ImpulseRelay =                                                 StrPtr.New("Impulse Relays");
        public readonly static StrPtr ImpulseRelayX =                                                StrPtr.New("Impulse Relay {0}");
        public readonly static StrPtr ImpulseRelayXState =                                           StrPtr.New("Impulse Relay {0} State");
        public readonly static StrPtr ImpulseRelayXEnabled =                                         StrPtr.New("Impulse Relay {0} Enabled");
        public readonly static StrPtr ImpulseRelayXStateMismatch =                                   StrPtr.New("Impulse Relay {0} Mismatch Desired State");
        public readonly static StrPtr ImpulseRelayXDesiredState =                                    StrPtr.New("Impulse Relay {0} Desired State");
        public readonly static StrPtr ImpulseRelayXDefaultDesiredState =                             StrPtr.New("Impulse Relay {0} Default Desired State");
        /// <summary>
        /// The field name and text differ here as well. Callers show "Impulse Relay {0} Aux Contact
        /// Type".
        /// </summary>
        public readonly static StrPtr ImpulseRelayXAuxContactRevered =                               StrPtr.New("Impulse Relay {0} Aux Contact Type");

        /// <summary>
        /// RelayX must stay above Relay1 to Relay4. Initializers run in textual order, so if it
        /// were moved below them, StrPtrWithParams.New would receive null instead of this template.
        /// </summary>
        public readonly static StrPtr RelayX =                                                       StrPtr.New("Relay {0}");
        /// <summary>
        /// Each of these four entries pairs the shared RelayX template with a fixed integer, 1 to
        /// 4. Editing the literal on RelayX therefore changes the source text of all four. With
        /// string.Format-style filling, Relay3 would read "Relay 3".
        /// </summary>
        public readonly static StrPtrWithParams Relay1 =                                             StrPtrWithParams.New(RelayX, 1);
        public readonly static StrPtrWithParams Relay2 =                                             StrPtrWithParams.New(RelayX, 2);
        public readonly static StrPtrWithParams Relay3 =                                             StrPtrWithParams.New(RelayX, 3);
        public readonly static StrPtrWithParams Relay4 =                                             StrPtrWithParams.New(RelayX, 4);

        /// <summary>
        /// This entry is created through StrPtr.NewSpecific rather than New, so it goes through a
        /// different factory. Keep that call when editing the text, because the factory is chosen
        /// per entry.
        /// </summary>
        public readonly static StrPtr NumberOfAnalogInputs =                                         StrPtr.NewSpecific("The number of current inputs.");
        public readonly static StrPtr IoInformation =                                                StrPtr.New("I/O Information");
        public readonly static StrPtr CurrentInputs =                                                StrPtr.New("Current Inputs");
        public readonly static StrPtr CurrentN =                                                     StrPtr.New("Current {0}");
        /// <summary>
        /// This text is written as a help sentence, yet it is created with New, not NewHelp.
        /// </summary>
        public readonly static StrPtr ShuntInputHelp =                                               StrPtr.New("Current Input for shunts up to +/-50mV.");
        /// <summary>
        /// This is the only entry in the class created with StrPtr.NewHelp. Changing the factory
        /// changes how the entry is created, not just its wording.
        /// </summary>
        public readonly static StrPtr NameOfTheCurrentInput =                                        StrPtr.NewHelp("The name of the current input.");

        /// <summary>
        /// The placeholder-free set point label is paired with the per-value template MttpValueX on
        /// the next line.
        /// </summary>
        public readonly static StrPtr MpptGlobalSetPoint =                                           StrPtr.New("MPPT GlobalSet Point");
        public readonly static StrPtr MttpValueX =                                                   StrPtr.New("MPPT Value {0}");
        public readonly static StrPtr Hybrid =                                                       StrPtr.New("Hybrid");
        public readonly static StrPtr HybridPower =                                                  StrPtr.New("Hybrid Power");
        /// <summary>
        /// The placeholder sits in the middle of the text, so argument 2 would give "Battery 2 LVD
        /// State". The same holds for the current and capacity templates that follow.
        /// </summary>
        public readonly static StrPtr BatteryLvdxState =                                             StrPtr.New("Battery {0} LVD State");
        public readonly static StrPtr BatteryXCurrent =                                              StrPtr.New("Battery {0} Current");
        public readonly static StrPtr BatteryXCapacity =                                             StrPtr.New("Battery {0} Capacity");
        public readonly static StrPtr TestEmulateChanges =                                           StrPtr.New("Test Emulate Changes");
        public readonly static StrPtr Mapping =                                                      StrPtr.New("Mapping");

        /// <summary>
        /// These two entries belong together: one labels the mapping that drives the LVD override,
        /// and the other is the alarm text shown while it is active.
        /// </summary>
        public readonly static StrPtr LvdMapping =                                                   StrPtr.New("Mapping for LVD Override");
        public readonly static StrPtr LvdOverrideAlarm =                                             StrPtr.New("LVD Override is active");

        /// <summary>
        /// The ground-fault group holds a heading, an enable flag, two measurement labels, two
        /// limit labels and an alarm text. None of them takes an argument.
        /// </summary>
        public readonly static StrPtr GroundFaultDetection =                                         StrPtr.New("Ground Fault Detection");
        public readonly static StrPtr GroundFaultDetectionEnabled =                                  StrPtr.New("Ground Fault Detection Enabled");
        public readonly static StrPtr ResistanceToGround =                                           StrPtr.New("Resistance to Ground");
        public readonly static StrPtr CurrentToGround =                                              StrPtr.New("Current to Ground");
        public readonly static StrPtr MinimalGroundResistanceBeforeAlarm =                           StrPtr.New("Minimal Ground Resistance Before Alarm");
        public readonly static StrPtr MaximalGroundCurrentBeforeAlarm =                              StrPtr.New("Maximum Ground Current Before Alarm");
        public readonly static StrPtr GroundFaultAlarm =                                             StrPtr.New("Ground Fault Alarm");

        /// <summary>
        /// These are a matched pair of state texts. Callers choose between them, so both must stay
        /// in step if one is reworded.
        /// </summary>
        public readonly static StrPtr ElectronicLockDisabled =                                       StrPtr.New("Electronic Lock Disabled");
        public readonly static StrPtr ElectronicLockEnabled =                                        StrPtr.New("Electronic Lock Enabled");

        /// <summary>
        /// The badge reader number is part of the literal, not a placeholder, so a second reader
        /// would need its own entry.
        /// </summary>
        public readonly static StrPtr AccessRequestBadgeReader1 =                                    StrPtr.New("Access Request Badge Reader 1");

        #region Texts the callers use
        /// <summary>
        /// Entries in this region use the same StrPtr.New pattern without column alignment. Their
        /// behaviour is identical to the fields above.
        /// </summary>
        public readonly static StrPtr AmbientTemperature = StrPtr.New("Ambient Temperature");
        public readonly static StrPtr CabinetHumidityHigh = StrPtr.New("Cabinet Humidity High");
        public readonly static StrPtr CabinetHumidityLow = StrPtr.New("Cabinet Humidity Low");
        public readonly static StrPtr Deenergized = StrPtr.New("Deenergized");
        /// <summary>
        /// Each digital input has its own fixed "Normally Closed" text rather than sharing one {0}
        /// template. Supporting a twelfth input therefore means adding a new field, and the order
        /// of declaration here has no effect.
        /// </summary>
        public readonly static StrPtr DigitalInput10NormallyClosed = StrPtr.New("Digital Input 10 Normally Closed");
        public readonly static StrPtr DigitalInput11NormallyClosed = StrPtr.New("Digital Input 11 Normally Closed");
        public readonly static StrPtr DigitalInput1NormallyClosed = StrPtr.New("Digital Input 1 Normally Closed");
        public readonly static StrPtr DigitalInput2NormallyClosed = StrPtr.New("Digital Input 2 Normally Closed");
        public readonly static StrPtr DigitalInput3NormallyClosed = StrPtr.New("Digital Input 3 Normally Closed");
        public readonly static StrPtr DigitalInput4NormallyClosed = StrPtr.New("Digital Input 4 Normally Closed");
        public readonly static StrPtr DigitalInput5NormallyClosed = StrPtr.New("Digital Input 5 Normally Closed");
        public readonly static StrPtr DigitalInput6NormallyClosed = StrPtr.New("Digital Input 6 Normally Closed");
        public readonly static StrPtr DigitalInput7NormallyClosed = StrPtr.New("Digital Input 7 Normally Closed");
        public readonly static StrPtr DigitalInput8NormallyClosed = StrPtr.New("Digital Input 8 Normally Closed");
        public readonly static StrPtr DigitalInput9NormallyClosed = StrPtr.New("Digital Input 9 Normally Closed");
        /// <summary>
        /// This template labels the input's name setting. DigitalInputX labels the input itself, so
        /// the two are used for different purposes.
        /// </summary>
        public readonly static StrPtr DigitalInputXName = StrPtr.New("Digital Input {0} Name");
        public readonly static StrPtr DigitalInputs = StrPtr.New("Digital Inputs");
        public readonly static StrPtr HumiditySensor = StrPtr.New("Humidity Sensor");
        /// <summary>
        /// The text holds a single {0}, and "Y" stays literal. With string.Format-style filling,
        /// argument 5 would give "Invert Relay Y State For 5 Seconds".
        /// </summary>
        public readonly static StrPtr InvertRelayYStateForXSeconds = StrPtr.New("Invert Relay Y State For {0} Seconds");
        /// <summary>
        /// These are fixed per-relay state texts, separate from the RelayX-based Relay1 to Relay4
        /// entries. Renaming one set does not affect the other.
        /// </summary>
        public readonly static StrPtr Relay1State = StrPtr.New("Relay 1 State");
        public readonly static StrPtr Relay2State = StrPtr.New("Relay 2 State");
        public readonly static StrPtr Relay3State = StrPtr.New("Relay 3 State");
        public readonly static StrPtr Relay4State = StrPtr.New("Relay 4 State");
        public readonly static StrPtr Shunt1 = StrPtr.New("Shunt 1");
        /// <summary>
        /// This is the counterpart of Deenergized, declared earlier in the region. The two are
        /// written as separate words, so the pair must be reworded together.
        /// </summary>
        public readonly static StrPtr Energized = StrPtr.New("Energized");
        public readonly static StrPtr Relays = StrPtr.New("Relays");
        /// <summary>
        /// This is the plain label with no placeholder. Numbered sensors use TemperatureX instead.
        /// </summary>
        public readonly static StrPtr Temperature = StrPtr.New("Temperature");
        #endregion
    }
}
