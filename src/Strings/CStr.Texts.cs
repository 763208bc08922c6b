/*
 * Holds fixed texts in nested groups of CStr. Each text is a public static readonly field, set
 * from one Features.Strings.StrPtr.New call on an English literal. Callers reach a text by group
 * and field, as in CStr.DcSyst.BatteryX. No entry refers to another, so the order in which entries
 * are built changes no value. Texts with {0} or {1} slots need their numbers where they are used:
 * with string.Format, the first argument fills {0} and the second fills {1}. Each group is its own
 * type, built once by its own type initializer, without initializing the other groups.
 */
using System;

namespace ZalmeMex.Strings
{
    /// <summary>
    /// Texts the callers of the running version name in the groups of CStr and that CStr.cs does not hold. A
    /// text that a group of ZalmeMex.CStr holds under the same name is taken from there; the others are
    /// the field name in words, an X standing for a "{0}" slot.
    /// </summary>
    public partial class CStr
    {
        /// <summary>
        /// Battery-charge texts. Batt is not declared partial, so every field the class has is
        /// declared in this block. None of its texts holds a {0} slot, so each can be used as it
        /// stands, with no argument. Passed through string.Format with arguments, a text with no
        /// braces comes back unchanged.
        /// </summary>
        public class Batt
        {
            /// <summary>
            /// Batt's static initializers run once, in the order written, starting with this field.
            /// The runtime runs them only once even when several threads touch Batt at the same
            /// moment. If any StrPtr.New call in the block throws, the runtime wraps the error in a
            /// TypeInitializationException. Every later access to any Batt field then throws that
            /// same exception, not just the failing field.
            /// </summary>
            public static readonly Features.Strings.StrPtr AbsoluteRate = Features.Strings.StrPtr.New("Absolute Rate");
            public static readonly Features.Strings.StrPtr AdioNtcAlarm = Features.Strings.StrPtr.New("Adio Ntc Alarm");
            public static readonly Features.Strings.StrPtr AdioNtcConfig = Features.Strings.StrPtr.New("Adio Ntc Config");
            /// <summary>
            /// The longest Batt text is still a single literal with no slot. Its length has no
            /// effect on how it is built or looked up.
            /// </summary>
            public static readonly Features.Strings.StrPtr AdioNtcPartialFailureAllowed = Features.Strings.StrPtr.New("Adio Ntc Partial Failure Allowed");
            public static readonly Features.Strings.StrPtr BatteryType = Features.Strings.StrPtr.New("Battery Type");
            public static readonly Features.Strings.StrPtr Dtdt = Features.Strings.StrPtr.New("Dtdt");
            /// <summary>
            /// The field name and the literal both keep the upper-case NTC. Callers reach the entry
            /// only by the field name, so the casing of the text matters only where the text is
            /// shown or compared.
            /// </summary>
            public static readonly Features.Strings.StrPtr NTCType = Features.Strings.StrPtr.New("NTC Type");
            public static readonly Features.Strings.StrPtr NimhDtDetectionMode = Features.Strings.StrPtr.New("Nimh Dt Detection Mode");
            public static readonly Features.Strings.StrPtr NumberOfBattteryNtc = Features.Strings.StrPtr.New("Number Of Batttery Ntc");
            public static readonly Features.Strings.StrPtr OverChargeSecurity = Features.Strings.StrPtr.New("Over Charge Security");
            public static readonly Features.Strings.StrPtr PlusDI = Features.Strings.StrPtr.New("Plus DI");
            public static readonly Features.Strings.StrPtr RelativeToAmbiant = Features.Strings.StrPtr.New("Relative To Ambiant");
            public static readonly Features.Strings.StrPtr ToppingCurrent = Features.Strings.StrPtr.New("Topping Current");
            public static readonly Features.Strings.StrPtr ToppingPeriod = Features.Strings.StrPtr.New("Topping Period");
            public static readonly Features.Strings.StrPtr ToppingTime = Features.Strings.StrPtr.New("Topping Time");
            /// <summary>
            /// The five trickle-current entries keep the digits of their names as plain characters
            /// inside the literal, not as slots. "Trickle Current30 T40" needs no argument, and
            /// string.Format returns it exactly as written.
            /// </summary>
            public static readonly Features.Strings.StrPtr TrickleCurrent30T40 = Features.Strings.StrPtr.New("Trickle Current30 T40");
            public static readonly Features.Strings.StrPtr TrickleCurrent40T50 = Features.Strings.StrPtr.New("Trickle Current40 T50");
            public static readonly Features.Strings.StrPtr TrickleCurrent50T60 = Features.Strings.StrPtr.New("Trickle Current50 T60");
            public static readonly Features.Strings.StrPtr TrickleCurrentT30 = Features.Strings.StrPtr.New("Trickle Current T30");
            public static readonly Features.Strings.StrPtr TrickleCurrentT60 = Features.Strings.StrPtr.New("Trickle Current T60");
            /// <summary>
            /// Last Batt field. Because the class is not partial, a new battery text goes into this
            /// block. Its field name must differ from every other Batt field, or the compiler
            /// rejects the class.
            /// </summary>
            public static readonly Features.Strings.StrPtr TricklePeriod = Features.Strings.StrPtr.New("Trickle Period");
        }

        /// <summary>
        /// Two monitoring sentences, neither with a slot. Cxc is not partial, so these two are its
        /// only declared fields.
        /// </summary>
        public class Cxc
        {
            /// <summary>
            /// The readonly keyword stops the field from being reassigned after Cxc is initialized.
            /// It does not by itself make the referenced StrPtr object unchangeable; that depends
            /// on the StrPtr type.
            /// </summary>
            public static readonly Features.Strings.StrPtr CxcSiteIsNowMonitored = Features.Strings.StrPtr.New("Cxc Site Is Now Monitored");
            public static readonly Features.Strings.StrPtr CxcSystemIsNowMonitored = Features.Strings.StrPtr.New("Cxc System Is Now Monitored");
        }

        /// <summary>
        /// Names of value kinds. DataTypes.Temperature and Sensact.Temperature hold the same text
        /// under the same field name. They live in separate nested types, so the names do not
        /// clash, and a caller picks one by writing the group name.
        /// </summary>
        public class DataTypes
        {
            /// <summary>
            /// One-word text with no slot. Like every entry here, it is reached only through its
            /// group, as DataTypes.Binary.
            /// </summary>
            public static readonly Features.Strings.StrPtr Binary = Features.Strings.StrPtr.New("Binary");
            public static readonly Features.Strings.StrPtr RelativeHumidity = Features.Strings.StrPtr.New("Relative Humidity");
            public static readonly Features.Strings.StrPtr Temperature = Features.Strings.StrPtr.New("Temperature");
            /// <summary>
            /// The digits belong to the literal, not to a slot. "Voltage60" is used as written and
            /// takes no argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr Voltage60 = Features.Strings.StrPtr.New("Voltage60");
            public static readonly Features.Strings.StrPtr Watt = Features.Strings.StrPtr.New("Watt");
        }

        public partial class DcSyst
        {
            /// <summary>
            /// DcSyst is declared partial. This block adds fields to a class that other DcSyst
            /// declarations may extend, and each field name must be unique across all of them or
            /// compilation fails. This entry has one slot: string.Format with 3 gives "Shunt 3
            /// Rating At60m V". The 60 stays literal text.
            /// </summary>
            public static readonly Features.Strings.StrPtr ShuntXRatingAt60mV = Features.Strings.StrPtr.New("Shunt {0} Rating At60m V");
            /// <summary>
            /// The slot sits in the middle of the text. An argument of 2 gives "AC Phase 2 PLC",
            /// with the fixed words on both sides.
            /// </summary>
            public static readonly Features.Strings.StrPtr ACPhaseXPLC = Features.Strings.StrPtr.New("AC Phase {0} PLC");
            /// <summary>
            /// The slot is the last token, so an argument of 1 gives "Adio 1". With no argument,
            /// string.Format throws a FormatException, because index 0 has nothing to fill it.
            /// </summary>
            public static readonly Features.Strings.StrPtr AdioX = Features.Strings.StrPtr.New("Adio {0}");
            /// <summary>
            /// A fixed label with no slot. It can be shown without a format call.
            /// </summary>
            public static readonly Features.Strings.StrPtr AlternateRegulationPointerSettings = Features.Strings.StrPtr.New("Alternate Regulation Pointer Settings");
            public static readonly Features.Strings.StrPtr Autonomy = Features.Strings.StrPtr.New("Autonomy");
            public static readonly Features.Strings.StrPtr BatteryChargeParameters = Features.Strings.StrPtr.New("Battery Charge Parameters");
            public static readonly Features.Strings.StrPtr BatteryLVDNodeId = Features.Strings.StrPtr.New("Battery LVD Node Id");
            /// <summary>
            /// This entry and the other battery-string texts below, such as
            /// BatteryStringXTestState, ForceBatteryStringXTest, StartBatteryStringXTest and
            /// PreviousBatteryStringXTestState, each take one string index in {0}. Index 2 gives
            /// "Battery String 2 Test Failed" here and "Battery String 2 Test State" in the next
            /// entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr BatteryStringXTestFailed = Features.Strings.StrPtr.New("Battery String {0} Test Failed");
            public static readonly Features.Strings.StrPtr BatteryStringXTestState = Features.Strings.StrPtr.New("Battery String {0} Test State");
            public static readonly Features.Strings.StrPtr BatteryTemperatureVariablePointer = Features.Strings.StrPtr.New("Battery Temperature Variable Pointer");
            public static readonly Features.Strings.StrPtr BatteryTestDuration = Features.Strings.StrPtr.New("Battery Test Duration");
            /// <summary>
            /// Plain label, no slot. Any cron text that belongs with it is held elsewhere, not
            /// inside this literal.
            /// </summary>
            public static readonly Features.Strings.StrPtr BatteryTestSchedulerCronRule = Features.Strings.StrPtr.New("Battery Test Scheduler Cron Rule");
            public static readonly Features.Strings.StrPtr BatteryTestType = Features.Strings.StrPtr.New("Battery Test Type");
            public static readonly Features.Strings.StrPtr BatteryTestTypeCapacity = Features.Strings.StrPtr.New("Battery Test Type Capacity");
            public static readonly Features.Strings.StrPtr BatteryTestTypeTime = Features.Strings.StrPtr.New("Battery Test Type Time");
            /// <summary>
            /// With argument 1, this entry reads "Battery 1" and the next one reads "Battery 1
            /// Disconnected". The two are separate fields built by separate New calls, even though
            /// one text starts with the other.
            /// </summary>
            public static readonly Features.Strings.StrPtr BatteryX = Features.Strings.StrPtr.New("Battery {0}");
            public static readonly Features.Strings.StrPtr BatteryXDisconnected = Features.Strings.StrPtr.New("Battery {0} Disconnected");
            public static readonly Features.Strings.StrPtr BusVoltageVariablePointer = Features.Strings.StrPtr.New("Bus Voltage Variable Pointer");
            public static readonly Features.Strings.StrPtr DcRectifiersOutputCurrentMax = Features.Strings.StrPtr.New("Dc Rectifiers Output Current Max");
            public static readonly Features.Strings.StrPtr DcRectifiersOutputPowerMax = Features.Strings.StrPtr.New("Dc Rectifiers Output Power Max");
            public static readonly Features.Strings.StrPtr DistributionModuleHardwareReference = Features.Strings.StrPtr.New("Distribution Module Hardware Reference");
            public static readonly Features.Strings.StrPtr DistributionModuleManufacturingDate = Features.Strings.StrPtr.New("Distribution Module Manufacturing Date");
            public static readonly Features.Strings.StrPtr DistributionModuleProductName = Features.Strings.StrPtr.New("Distribution Module Product Name");
            public static readonly Features.Strings.StrPtr DistributionModuleSerialNumber = Features.Strings.StrPtr.New("Distribution Module Serial Number");
            public static readonly Features.Strings.StrPtr DistributionModuleSoftwareReference = Features.Strings.StrPtr.New("Distribution Module Software Reference");
            public static readonly Features.Strings.StrPtr EnableMultiStringManagement = Features.Strings.StrPtr.New("Enable Multi String Management");
            public static readonly Features.Strings.StrPtr Factory = Features.Strings.StrPtr.New("Factory");
            public static readonly Features.Strings.StrPtr ForceBatteryStringXTest = Features.Strings.StrPtr.New("Force Battery String {0} Test");
            public static readonly Features.Strings.StrPtr ForcedRemoteOffBooleanCondition = Features.Strings.StrPtr.New("Forced Remote Off Boolean Condition");
            /// <summary>
            /// LVDState takes no argument. LVDXOpen on the next line needs one: 2 gives "LVD 2
            /// Open".
            /// </summary>
            public static readonly Features.Strings.StrPtr LVDState = Features.Strings.StrPtr.New("LVD State");
            public static readonly Features.Strings.StrPtr LVDXOpen = Features.Strings.StrPtr.New("LVD {0} Open");
            public static readonly Features.Strings.StrPtr LastBatteryTestDischargedCapacity = Features.Strings.StrPtr.New("Last Battery Test Discharged Capacity");
            public static readonly Features.Strings.StrPtr LastBatteryTestDischargedCapacityRatio = Features.Strings.StrPtr.New("Last Battery Test Discharged Capacity Ratio");
            public static readonly Features.Strings.StrPtr LastBatteryTestFinalVoltage = Features.Strings.StrPtr.New("Last Battery Test Final Voltage");
            public static readonly Features.Strings.StrPtr LeadAcid = Features.Strings.StrPtr.New("Lead Acid");
            /// <summary>
            /// MCUX and the MCUX entries after it all begin with "MCU {0}", so the unit number
            /// always goes in the first argument. Passing 4 to MCUXSerialNumber gives "MCU 4 Serial
            /// Number"; passing 4 here gives just "MCU 4".
            /// </summary>
            public static readonly Features.Strings.StrPtr MCUX = Features.Strings.StrPtr.New("MCU {0}");
            /// <summary>
            /// Two slots. string.Format(text, 1, 4) puts the first argument in {0} and the second
            /// in {1}, giving "MCU 1 Digital Input 4". Swapping the arguments swaps the two numbers
            /// in the result. With only one argument, formatting throws a FormatException at {1}.
            /// </summary>
            public static readonly Features.Strings.StrPtr MCUXDigitalInputX = Features.Strings.StrPtr.New("MCU {0} Digital Input {1}");
            public static readonly Features.Strings.StrPtr MCUXHardwareReference = Features.Strings.StrPtr.New("MCU {0} Hardware Reference");
            public static readonly Features.Strings.StrPtr MCUXHardwareRevision = Features.Strings.StrPtr.New("MCU {0} Hardware Revision");
            public static readonly Features.Strings.StrPtr MCUXManufacturingDate = Features.Strings.StrPtr.New("MCU {0} Manufacturing Date");
            public static readonly Features.Strings.StrPtr MCUXManufacturingID = Features.Strings.StrPtr.New("MCU {0} Manufacturing ID");
            public static readonly Features.Strings.StrPtr MCUXProductName = Features.Strings.StrPtr.New("MCU {0} Product Name");
            public static readonly Features.Strings.StrPtr MCUXSerialNumber = Features.Strings.StrPtr.New("MCU {0} Serial Number");
            /// <summary>
            /// One slot, for the unit number only. Argument 2 gives "MCU 2 Shunt Voltage".
            /// </summary>
            public static readonly Features.Strings.StrPtr MCUXShuntVoltage = Features.Strings.StrPtr.New("MCU {0} Shunt Voltage");
            public static readonly Features.Strings.StrPtr MCUXSoftwareReference = Features.Strings.StrPtr.New("MCU {0} Software Reference");
            /// <summary>
            /// Same two-slot layout as MCUXDigitalInputX. Arguments 2 and 1 give "MCU 2 Temperature
            /// 1", with the unit number first and the sensor number second.
            /// </summary>
            public static readonly Features.Strings.StrPtr MCUXTemperatureX = Features.Strings.StrPtr.New("MCU {0} Temperature {1}");
            public static readonly Features.Strings.StrPtr MCUXVoltageSense = Features.Strings.StrPtr.New("MCU {0} Voltage Sense");
            /// <summary>
            /// MCUXVoltageSense on the line above takes one argument; this entry takes two. With 3
            /// and 2 this one reads "MCU 3 Voltage Sense 2". Given the same two arguments, the
            /// entry above reads "MCU 3 Voltage Sense", because string.Format ignores arguments
            /// that no slot refers to.
            /// </summary>
            public static readonly Features.Strings.StrPtr MCUXVoltageSenseX = Features.Strings.StrPtr.New("MCU {0} Voltage Sense {1}");
            /// <summary>
            /// One slot for the phase. Argument 3 gives "Mains Phase 3 Voltage".
            /// </summary>
            public static readonly Features.Strings.StrPtr MainsPhaseXVoltage = Features.Strings.StrPtr.New("Mains Phase {0} Voltage");
            /// <summary>
            /// The longest DcSyst label. It is a fixed phrase, so it is used without arguments.
            /// </summary>
            public static readonly Features.Strings.StrPtr MaxDepthOfDischargeForAutonomyEstimation = Features.Strings.StrPtr.New("Max Depth Of Discharge For Autonomy Estimation");
            public static readonly Features.Strings.StrPtr MaximumPowerUsage = Features.Strings.StrPtr.New("Maximum Power Usage");
            public static readonly Features.Strings.StrPtr ModuleStartDelay = Features.Strings.StrPtr.New("Module Start Delay");
            public static readonly Features.Strings.StrPtr MoreThanOneRescueBranchRectifierFailure = Features.Strings.StrPtr.New("More Than One Rescue Branch Rectifier Failure");
            public static readonly Features.Strings.StrPtr NextScheduledBatteryTest = Features.Strings.StrPtr.New("Next Scheduled Battery Test");
            public static readonly Features.Strings.StrPtr NiMH = Features.Strings.StrPtr.New("Ni MH");
            public static readonly Features.Strings.StrPtr NiMHChargeMode = Features.Strings.StrPtr.New("Ni MH Charge Mode");
            /// <summary>
            /// The rescue-branch counters from here down are fixed texts with no slot. They differ
            /// from one another only in their wording.
            /// </summary>
            public static readonly Features.Strings.StrPtr NumberOfActiveRescueBranchRectifier = Features.Strings.StrPtr.New("Number Of Active Rescue Branch Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfBatteryString = Features.Strings.StrPtr.New("Number Of Battery String");
            public static readonly Features.Strings.StrPtr NumberOfInputFailRescueBranchRectifier = Features.Strings.StrPtr.New("Number Of Input Fail Rescue Branch Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfOverTemperatureRescueBranchRectifier = Features.Strings.StrPtr.New("Number Of Over Temperature Rescue Branch Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfPresentRescueBranchRectifier = Features.Strings.StrPtr.New("Number Of Present Rescue Branch Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfRedundantRectifiers = Features.Strings.StrPtr.New("Number Of Redundant Rectifiers");
            public static readonly Features.Strings.StrPtr NumberOfRemoteOffRescueBranchRectifier = Features.Strings.StrPtr.New("Number Of Remote Off Rescue Branch Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfRescueBranchRectifier = Features.Strings.StrPtr.New("Number Of Rescue Branch Rectifier");
            public static readonly Features.Strings.StrPtr Numbers = Features.Strings.StrPtr.New("Numbers");
            public static readonly Features.Strings.StrPtr OneRescueBranchRectifierFailure = Features.Strings.StrPtr.New("One Rescue Branch Rectifier Failure");
            public static readonly Features.Strings.StrPtr Pld = Features.Strings.StrPtr.New("Pld");
            public static readonly Features.Strings.StrPtr PldCondition = Features.Strings.StrPtr.New("Pld Condition");
            /// <summary>
            /// One slot for the string index. 1 gives "Previous Battery String 1 Test State", which
            /// matches the wording of BatteryStringXTestState with "Previous " in front.
            /// </summary>
            public static readonly Features.Strings.StrPtr PreviousBatteryStringXTestState = Features.Strings.StrPtr.New("Previous Battery String {0} Test State");
            public static readonly Features.Strings.StrPtr PreviousBatteryTestDischargedCapacity = Features.Strings.StrPtr.New("Previous Battery Test Discharged Capacity");
            public static readonly Features.Strings.StrPtr PreviousBatteryTestDischargedCapacityRatio = Features.Strings.StrPtr.New("Previous Battery Test Discharged Capacity Ratio");
            public static readonly Features.Strings.StrPtr PreviousBatteryTestDuration = Features.Strings.StrPtr.New("Previous Battery Test Duration");
            public static readonly Features.Strings.StrPtr PreviousBatteryTestFinalVoltage = Features.Strings.StrPtr.New("Previous Battery Test Final Voltage");
            public static readonly Features.Strings.StrPtr RectifierCANNodeIDsRange = Features.Strings.StrPtr.New("Rectifier CAN Node I Ds Range");
            public static readonly Features.Strings.StrPtr RectifierIdsDeclared = Features.Strings.StrPtr.New("Rectifier Ids Declared");
            public static readonly Features.Strings.StrPtr RectifierModel = Features.Strings.StrPtr.New("Rectifier Model");
            public static readonly Features.Strings.StrPtr RectifierModelUsedForCalculation = Features.Strings.StrPtr.New("Rectifier Model Used For Calculation");
            public static readonly Features.Strings.StrPtr RemoteOff = Features.Strings.StrPtr.New("Remote Off");
            public static readonly Features.Strings.StrPtr RescueBranchFailure = Features.Strings.StrPtr.New("Rescue Branch Failure");
            public static readonly Features.Strings.StrPtr RescueBranchPartialFailure = Features.Strings.StrPtr.New("Rescue Branch Partial Failure");
            public static readonly Features.Strings.StrPtr RescueBranchRectifierIdsDeclared = Features.Strings.StrPtr.New("Rescue Branch Rectifier Ids Declared");
            public static readonly Features.Strings.StrPtr RescueBranchRectifiers = Features.Strings.StrPtr.New("Rescue Branch Rectifiers");
            public static readonly Features.Strings.StrPtr RescueBranchRectifiersOutputCurrent = Features.Strings.StrPtr.New("Rescue Branch Rectifiers Output Current");
            public static readonly Features.Strings.StrPtr RescueBranchRectifiersOutputPower = Features.Strings.StrPtr.New("Rescue Branch Rectifiers Output Power");
            public static readonly Features.Strings.StrPtr SafeVoltage = Features.Strings.StrPtr.New("Safe Voltage");
            public static readonly Features.Strings.StrPtr ScheduledBatteryTestCanceled = Features.Strings.StrPtr.New("Scheduled Battery Test Canceled");
            public static readonly Features.Strings.StrPtr ScheduledBatteryTestIsStarting = Features.Strings.StrPtr.New("Scheduled Battery Test Is Starting");
            /// <summary>
            /// One slot, placed between "Input" and "Counter". 5 gives "Set Digital Input 5 Counter
            /// Value".
            /// </summary>
            public static readonly Features.Strings.StrPtr SetDigitalInputXCounterValue = Features.Strings.StrPtr.New("Set Digital Input {0} Counter Value");
            public static readonly Features.Strings.StrPtr SetMCUSpecificConfigurationId = Features.Strings.StrPtr.New("Set MCU Specific Configuration Id");
            public static readonly Features.Strings.StrPtr SmartEnergySavings = Features.Strings.StrPtr.New("Smart Energy Savings");
            /// <summary>
            /// One slot for the string index. 2 gives "Start Battery String 2 Test", the same index
            /// position as ForceBatteryStringXTest.
            /// </summary>
            public static readonly Features.Strings.StrPtr StartBatteryStringXTest = Features.Strings.StrPtr.New("Start Battery String {0} Test");
            public static readonly Features.Strings.StrPtr SystemLossWithOptimisation = Features.Strings.StrPtr.New("System Loss With Optimisation");
            public static readonly Features.Strings.StrPtr SystemLossWithoutOptimisation = Features.Strings.StrPtr.New("System Loss Without Optimisation");
            public static readonly Features.Strings.StrPtr SystemStartDelay = Features.Strings.StrPtr.New("System Start Delay");
            /// <summary>
            /// Last DcSyst field in this block. Because the class is partial, a new field added
            /// here must not repeat a name declared in any other part of DcSyst.
            /// </summary>
            public static readonly Features.Strings.StrPtr VoltageOffsetForShuntRegulation = Features.Strings.StrPtr.New("Voltage Offset For Shunt Regulation");
        }

        public partial class Event
        {
            /// <summary>
            /// Event is partial, so this block adds to the class. No Event text here contains
            /// braces. string.Format with any arguments returns these texts unchanged, and they can
            /// be shown without formatting.
            /// </summary>
            public static readonly Features.Strings.StrPtr CompasIsRebootingCronRule = Features.Strings.StrPtr.New("Compas Is Rebooting Cron Rule");
            public static readonly Features.Strings.StrPtr CompasIsRebootingMemory = Features.Strings.StrPtr.New("Compas Is Rebooting Memory");
            public static readonly Features.Strings.StrPtr BatteryTestCancelNotEnoughTimeSinceLastAC = Features.Strings.StrPtr.New("Battery Test Cancel Not Enough Time Since Last AC");
            public static readonly Features.Strings.StrPtr BatteryTestRequested = Features.Strings.StrPtr.New("Battery Test Requested");
            public static readonly Features.Strings.StrPtr BatteryTestResult = Features.Strings.StrPtr.New("Battery Test Result");
            /// <summary>
            /// The three bootloader texts differ only in their last words. Each is its own field,
            /// so callers choose among them by name, not by any shared prefix.
            /// </summary>
            public static readonly Features.Strings.StrPtr CANBusBootloaderFinalized = Features.Strings.StrPtr.New("CAN Bus Bootloader Finalized");
            public static readonly Features.Strings.StrPtr CANBusBootloaderFinalizedWithErrors = Features.Strings.StrPtr.New("CAN Bus Bootloader Finalized With Errors");
            public static readonly Features.Strings.StrPtr CANBusBootloaderStarted = Features.Strings.StrPtr.New("CAN Bus Bootloader Started");
            public static readonly Features.Strings.StrPtr LvdClosedImpossibleToOpenElectronicLvd = Features.Strings.StrPtr.New("Lvd Closed Impossible To Open Electronic Lvd");
            /// <summary>
            /// This entry and the cancel text below are separate fixed phrases. The second is the
            /// first with " Canceled" added.
            /// </summary>
            public static readonly Features.Strings.StrPtr ManualLVDOpenRequest = Features.Strings.StrPtr.New("Manual LVD Open Request");
            public static readonly Features.Strings.StrPtr ManualLVDOpenRequestCanceled = Features.Strings.StrPtr.New("Manual LVD Open Request Canceled");
        }

        public partial class Gen
        {
            /// <summary>
            /// Gen is partial. This entry is the only text in this block written as a full sentence
            /// ending in a period; the other Gen texts are short labels. It sits beside the
            /// CanNodeId label further down only by name.
            /// </summary>
            public static readonly Features.Strings.StrPtr CanNodeIdHelp = Features.Strings.StrPtr.New("The identifier of the device on the CAN bus.");
            public static readonly Features.Strings.StrPtr Charts = Features.Strings.StrPtr.New("Charts");
            /// <summary>
            /// The "CSV" in the text is literal, upper-case, and not a slot, so the text is used
            /// without arguments.
            /// </summary>
            public static readonly Features.Strings.StrPtr DownloadAllDataRecordsInCsvFormat = Features.Strings.StrPtr.New("Download All Data Records In CSV Format");
            public static readonly Features.Strings.StrPtr DownloadDeltaDataRecordsInCsvFormat = Features.Strings.StrPtr.New("Download Delta Records In CSV Format");
            public static readonly Features.Strings.StrPtr NoActiveAlarm = Features.Strings.StrPtr.New("No Active Alarm");
            public static readonly Features.Strings.StrPtr NoElements = Features.Strings.StrPtr.New("No Elements");
            public static readonly Features.Strings.StrPtr RealTimeData = Features.Strings.StrPtr.New("Real Time Data");
            public static readonly Features.Strings.StrPtr RecordParameters = Features.Strings.StrPtr.New("Record Parameters");
            /// <summary>
            /// The field name has an upper-case G, but the literal is the single word "Subgroup".
            /// The shown text comes from the literal, not the name.
            /// </summary>
            public static readonly Features.Strings.StrPtr SubGroup = Features.Strings.StrPtr.New("Subgroup");
            public static readonly Features.Strings.StrPtr ActiveAlarms = Features.Strings.StrPtr.New("Active Alarms");
            public static readonly Features.Strings.StrPtr AlarmsSlashEvents = Features.Strings.StrPtr.New("Alarms Slash Events");
            public static readonly Features.Strings.StrPtr All = Features.Strings.StrPtr.New("All");
            public static readonly Features.Strings.StrPtr AssetInfo = Features.Strings.StrPtr.New("Asset Info");
            public static readonly Features.Strings.StrPtr AvailableUpgrades = Features.Strings.StrPtr.New("Available Upgrades");
            public static readonly Features.Strings.StrPtr CanBus = Features.Strings.StrPtr.New("Can Bus");
            public static readonly Features.Strings.StrPtr CanBusInformation = Features.Strings.StrPtr.New("Can Bus Information");
            public static readonly Features.Strings.StrPtr CanNodeId = Features.Strings.StrPtr.New("Can Node Id");
            /// <summary>
            /// CAN0 and CAN1, in this entry and the next, are literal characters that end each
            /// text, not slots. Neither entry takes an argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr CanOpenNodesCAN0 = Features.Strings.StrPtr.New("Can Open Nodes CAN0");
            public static readonly Features.Strings.StrPtr CanOpenNodesCAN1 = Features.Strings.StrPtr.New("Can Open Nodes CAN1");
            public static readonly Features.Strings.StrPtr ChangeLog = Features.Strings.StrPtr.New("Change Log");
            public static readonly Features.Strings.StrPtr CommunicationError = Features.Strings.StrPtr.New("Communication Error");
            public static readonly Features.Strings.StrPtr ControllerMib = Features.Strings.StrPtr.New("Controller Mib");
            public static readonly Features.Strings.StrPtr CustomWebsite = Features.Strings.StrPtr.New("Custom Website");
            public static readonly Features.Strings.StrPtr Dashboard = Features.Strings.StrPtr.New("Dashboard");
            public static readonly Features.Strings.StrPtr Empty = Features.Strings.StrPtr.New("");
            public static readonly Features.Strings.StrPtr EquipmentsWithActiveAlarms = Features.Strings.StrPtr.New("Equipments With Active Alarms");
            public static readonly Features.Strings.StrPtr Events = Features.Strings.StrPtr.New("Events");
            public static readonly Features.Strings.StrPtr FileManager = Features.Strings.StrPtr.New("File Manager");
            public static readonly Features.Strings.StrPtr Files = Features.Strings.StrPtr.New("Files");
            public static readonly Features.Strings.StrPtr FtpServer = Features.Strings.StrPtr.New("Ftp Server");
            public static readonly Features.Strings.StrPtr General = Features.Strings.StrPtr.New("General");
            public static readonly Features.Strings.StrPtr Generic = Features.Strings.StrPtr.New("Generic");
            public static readonly Features.Strings.StrPtr HardwareReference = Features.Strings.StrPtr.New("Hardware Reference");
            public static readonly Features.Strings.StrPtr HardwareRevision = Features.Strings.StrPtr.New("Hardware Revision");
            public static readonly Features.Strings.StrPtr Inventory = Features.Strings.StrPtr.New("Inventory");
            public static readonly Features.Strings.StrPtr LastEvents = Features.Strings.StrPtr.New("Last Events");
            public static readonly Features.Strings.StrPtr License = Features.Strings.StrPtr.New("License");
            public static readonly Features.Strings.StrPtr McuProductInfo = Features.Strings.StrPtr.New("Mcu Product Info");
            public static readonly Features.Strings.StrPtr NoInformationAvailable = Features.Strings.StrPtr.New("No Information Available");
            /// <summary>
            /// The PLC alarm entries all take the same alarm index. Argument 3 gives "PLC Alarm 3",
            /// "PLC Alarm 3 Boolean Expression" and "PLC Alarm 3 Name" across this entry and the
            /// next two.
            /// </summary>
            public static readonly Features.Strings.StrPtr PLCAlarmX = Features.Strings.StrPtr.New("PLC Alarm {0}");
            public static readonly Features.Strings.StrPtr PLCAlarmXBooleanExpression = Features.Strings.StrPtr.New("PLC Alarm {0} Boolean Expression");
            public static readonly Features.Strings.StrPtr PLCAlarmXName = Features.Strings.StrPtr.New("PLC Alarm {0} Name");
            /// <summary>
            /// The PLC data entries follow the same layout with "Data" in place of "Alarm".
            /// Argument 2 gives "PLC Data 2 Mathematical Expression" from the next entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr PLCDataX = Features.Strings.StrPtr.New("PLC Data {0}");
            public static readonly Features.Strings.StrPtr PLCDataXMathematicalExpression = Features.Strings.StrPtr.New("PLC Data {0} Mathematical Expression");
            public static readonly Features.Strings.StrPtr PLCDataXName = Features.Strings.StrPtr.New("PLC Data {0} Name");
            public static readonly Features.Strings.StrPtr ProductInfo = Features.Strings.StrPtr.New("Product Info");
            public static readonly Features.Strings.StrPtr ProductName = Features.Strings.StrPtr.New("Product Name");
            public static readonly Features.Strings.StrPtr Renaming = Features.Strings.StrPtr.New("Renaming");
            public static readonly Features.Strings.StrPtr Reporting = Features.Strings.StrPtr.New("Reporting");
            /// <summary>
            /// The digits 485 are part of the literal, not a slot. The text needs no argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr Rs485ModbusDevice = Features.Strings.StrPtr.New("Rs485 Modbus Device");
            public static readonly Features.Strings.StrPtr Software = Features.Strings.StrPtr.New("Software");
            public static readonly Features.Strings.StrPtr SoftwareReference = Features.Strings.StrPtr.New("Software Reference");
            public static readonly Features.Strings.StrPtr SoftwareVersion = Features.Strings.StrPtr.New("Software Version");
            public static readonly Features.Strings.StrPtr System = Features.Strings.StrPtr.New("System");
            public static readonly Features.Strings.StrPtr Upgrade = Features.Strings.StrPtr.New("Upgrade");
            public static readonly Features.Strings.StrPtr UploadBootloaderFile = Features.Strings.StrPtr.New("Upload Bootloader File");
            public static readonly Features.Strings.StrPtr UserGuides = Features.Strings.StrPtr.New("User Guides");
            public static readonly Features.Strings.StrPtr ViewSiteOnGoogleMap = Features.Strings.StrPtr.New("View Site On Google Map");
            /// <summary>
            /// Last Gen field. Gen mixes slotted and fixed texts, so when adding an entry here,
            /// check whether its callers format it.
            /// </summary>
            public static readonly Features.Strings.StrPtr WebServerUsage = Features.Strings.StrPtr.New("Web Server Usage");
        }

        public partial class Invert
        {
            /// <summary>
            /// Invert is partial. No Invert text contains braces, so each is used as written, with
            /// no argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr ACBackfeed = Features.Strings.StrPtr.New("AC Backfeed");
            public static readonly Features.Strings.StrPtr ACInput = Features.Strings.StrPtr.New("AC Input");
            public static readonly Features.Strings.StrPtr ACOutput = Features.Strings.StrPtr.New("AC Output");
            public static readonly Features.Strings.StrPtr ACOutputShorted = Features.Strings.StrPtr.New("AC Output Shorted");
            /// <summary>
            /// The input-limit texts from here through AcInputVoltageTooLow are five fixed phrases.
            /// Each is its own field, with no shared argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr AcInputCurrentExceedsMax = Features.Strings.StrPtr.New("Ac Input Current Exceeds Max");
            public static readonly Features.Strings.StrPtr AcInputFrequencyTooHigh = Features.Strings.StrPtr.New("Ac Input Frequency Too High");
            public static readonly Features.Strings.StrPtr AcInputFrequencyTooLow = Features.Strings.StrPtr.New("Ac Input Frequency Too Low");
            public static readonly Features.Strings.StrPtr AcInputVoltageTooHigh = Features.Strings.StrPtr.New("Ac Input Voltage Too High");
            public static readonly Features.Strings.StrPtr AcInputVoltageTooLow = Features.Strings.StrPtr.New("Ac Input Voltage Too Low");
            public static readonly Features.Strings.StrPtr AxsMacAddress = Features.Strings.StrPtr.New("Axs Mac Address");
            public static readonly Features.Strings.StrPtr AxsSerialNumber = Features.Strings.StrPtr.New("Axs Serial Number");
            public static readonly Features.Strings.StrPtr AxsSoftwareRevision = Features.Strings.StrPtr.New("Axs Software Revision");
            public static readonly Features.Strings.StrPtr BatteryVoltage = Features.Strings.StrPtr.New("Battery Voltage");
            public static readonly Features.Strings.StrPtr CapacitorTemperature = Features.Strings.StrPtr.New("Capacitor Temperature");
            public static readonly Features.Strings.StrPtr ControlStatus = Features.Strings.StrPtr.New("Control Status");
            public static readonly Features.Strings.StrPtr CoolingFanFault = Features.Strings.StrPtr.New("Cooling Fan Fault");
            public static readonly Features.Strings.StrPtr DCInput = Features.Strings.StrPtr.New("DC Input");
            public static readonly Features.Strings.StrPtr FetTemperature = Features.Strings.StrPtr.New("Fet Temperature");
            /// <summary>
            /// The errors and warnings labels are separate fixed texts. Neither takes a count or an
            /// index.
            /// </summary>
            public static readonly Features.Strings.StrPtr GTIErrors = Features.Strings.StrPtr.New("GTI Errors");
            public static readonly Features.Strings.StrPtr GTIWarnings = Features.Strings.StrPtr.New("GTI Warnings");
            public static readonly Features.Strings.StrPtr GtiSoftwareRevision = Features.Strings.StrPtr.New("Gti Software Revision");
            public static readonly Features.Strings.StrPtr HighBatteryVoltage = Features.Strings.StrPtr.New("High Battery Voltage");
            public static readonly Features.Strings.StrPtr InputCurrent = Features.Strings.StrPtr.New("Input Current");
            public static readonly Features.Strings.StrPtr InputCurrentFromTheGrid = Features.Strings.StrPtr.New("Input Current From The Grid");
            public static readonly Features.Strings.StrPtr InputPower = Features.Strings.StrPtr.New("Input Power");
            public static readonly Features.Strings.StrPtr Inverter = Features.Strings.StrPtr.New("Inverter");
            public static readonly Features.Strings.StrPtr InverterBuyCurrent = Features.Strings.StrPtr.New("Inverter Buy Current");
            public static readonly Features.Strings.StrPtr InverterChargerCurrent = Features.Strings.StrPtr.New("Inverter Charger Current");
            public static readonly Features.Strings.StrPtr InverterMode = Features.Strings.StrPtr.New("Inverter Mode");
            public static readonly Features.Strings.StrPtr InverterSellCurrent = Features.Strings.StrPtr.New("Inverter Sell Current");
            /// <summary>
            /// A fixed phrase. The shown wording comes from this literal, not from the field name.
            /// </summary>
            public static readonly Features.Strings.StrPtr LowACOutputvoltage = Features.Strings.StrPtr.New("Low AC Outputvoltage");
            public static readonly Features.Strings.StrPtr LowBatteryVoltage = Features.Strings.StrPtr.New("Low Battery Voltage");
            public static readonly Features.Strings.StrPtr OutputTruePower = Features.Strings.StrPtr.New("Output True Power");
            public static readonly Features.Strings.StrPtr OverTemperatureError = Features.Strings.StrPtr.New("Over Temperature Error");
            public static readonly Features.Strings.StrPtr PhaseLoss = Features.Strings.StrPtr.New("Phase Loss");
            public static readonly Features.Strings.StrPtr SellStatus = Features.Strings.StrPtr.New("Sell Status");
            public static readonly Features.Strings.StrPtr StackingError = Features.Strings.StrPtr.New("Stacking Error");
            public static readonly Features.Strings.StrPtr TemperatureCompensatedTargetBatteryVoltage = Features.Strings.StrPtr.New("Temperature Compensated Target Battery Voltage");
            public static readonly Features.Strings.StrPtr TemperatureSensorBad = Features.Strings.StrPtr.New("Temperature Sensor Bad");
            /// <summary>
            /// Last Invert field. A new inverter text with a number in it would need its own {0}
            /// slot, since no existing entry here takes an argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr TransformerTemperature = Features.Strings.StrPtr.New("Transformer Temperature");
        }

        public partial class Rect
        {
            /// <summary>
            /// Rect is partial. Rect.InputCurrent and Invert.InputCurrent hold the same text, but
            /// they are distinct fields of distinct types, so changing one literal leaves the other
            /// as it was.
            /// </summary>
            public static readonly Features.Strings.StrPtr InputCurrent = Features.Strings.StrPtr.New("Input Current");
            public static readonly Features.Strings.StrPtr InputFailure = Features.Strings.StrPtr.New("Input Failure");
            /// <summary>
            /// The three locate texts are fixed phrases. The phase in LocateRectifierOnPhase is not
            /// a slot, so no phase number is put into that text.
            /// </summary>
            public static readonly Features.Strings.StrPtr LocateRectifier = Features.Strings.StrPtr.New("Locate Rectifier");
            public static readonly Features.Strings.StrPtr LocateRectifierClear = Features.Strings.StrPtr.New("Locate Rectifier Clear");
            public static readonly Features.Strings.StrPtr LocateRectifierOnPhase = Features.Strings.StrPtr.New("Locate Rectifier On Phase");
            /// <summary>
            /// The on and off texts are separate fields with no argument, so callers pick the
            /// wording by choosing the field.
            /// </summary>
            public static readonly Features.Strings.StrPtr SetRectifierOff = Features.Strings.StrPtr.New("Set Rectifier Off");
            public static readonly Features.Strings.StrPtr SetRectifierOn = Features.Strings.StrPtr.New("Set Rectifier On");
        }

        public partial class Sensact
        {
            /// <summary>
            /// Sensact is partial and mixes fixed texts with texts that take an index. Fields from
            /// here through WindSpeed run in alphabetical order; a second alphabetical run starts
            /// at AmbiantTemperature.
            /// </summary>
            public static readonly Features.Strings.StrPtr AccessControl = Features.Strings.StrPtr.New("Access Control");
            public static readonly Features.Strings.StrPtr CurrentToGround = Features.Strings.StrPtr.New("Current to Ground");
            public static readonly Features.Strings.StrPtr DefaultDigitalOutputBinaryVector = Features.Strings.StrPtr.New("Default Digital Output Binary Vector");
            public static readonly Features.Strings.StrPtr DefaultOutputRelayBinaryVector = Features.Strings.StrPtr.New("Default Output Relay Binary Vector");
            /// <summary>
            /// The digital-input texts from here to DigitalInputXState each take the input number
            /// in {0}. 6 gives "Digital Input 6 Name" and "Digital Input 6 State".
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInputXName = Features.Strings.StrPtr.New("Digital Input {0} Name");
            public static readonly Features.Strings.StrPtr DigitalInputXNormalStateHelp = Features.Strings.StrPtr.New("Digital Input {0} Normal State Help");
            public static readonly Features.Strings.StrPtr DigitalInputXNormallyClosed = Features.Strings.StrPtr.New("Digital Input {0} Normally Closed");
            public static readonly Features.Strings.StrPtr DigitalInputXState = Features.Strings.StrPtr.New("Digital Input {0} State");
            public static readonly Features.Strings.StrPtr GroundFaultAlarm = Features.Strings.StrPtr.New("Ground Fault Alarm");
            public static readonly Features.Strings.StrPtr GroundFaultDetectionEnabled = Features.Strings.StrPtr.New("Ground Fault Detection Enabled");
            public static readonly Features.Strings.StrPtr Hybrid = Features.Strings.StrPtr.New("Hybrid");
            public static readonly Features.Strings.StrPtr HybridPower = Features.Strings.StrPtr.New("Hybrid Power");
            /// <summary>
            /// One slot for the relay number. 2 gives "Impulse Relay 2 Aux Contact Type". The
            /// wording shown comes from this literal, not from the field name.
            /// </summary>
            public static readonly Features.Strings.StrPtr ImpulseRelayXAuxContactRevered = Features.Strings.StrPtr.New("Impulse Relay {0} Aux Contact Type");
            public static readonly Features.Strings.StrPtr ImpulseRelayXDefaultDesiredState = Features.Strings.StrPtr.New("Impulse Relay {0} Default Desired State");
            public static readonly Features.Strings.StrPtr ImpulseRelayXDesiredState = Features.Strings.StrPtr.New("Impulse Relay {0} Desired State");
            public static readonly Features.Strings.StrPtr ImpulseRelayXEnabled = Features.Strings.StrPtr.New("Impulse Relay {0} Enabled");
            /// <summary>
            /// One slot. 2 gives "Impulse Relay 2 State". The impulse-relay entries around it put
            /// the number in the same position.
            /// </summary>
            public static readonly Features.Strings.StrPtr ImpulseRelayXState = Features.Strings.StrPtr.New("Impulse Relay {0} State");
            /// <summary>
            /// One slot. 1 gives "Impulse Relay 1 Mismatch Desired State". The literal's word order
            /// is the one shown, not the order in the field name.
            /// </summary>
            public static readonly Features.Strings.StrPtr ImpulseRelayXStateMismatch = Features.Strings.StrPtr.New("Impulse Relay {0} Mismatch Desired State");
            public static readonly Features.Strings.StrPtr InvertImpulseRelayXState = Features.Strings.StrPtr.New("Invert Impulse Relay {0} State");
            /// <summary>
            /// The field name has no X, but the text holds one {0} slot. 3 gives "Digital Input 3
            /// Linked Remote Site", and formatting it with string.Format and no argument throws a
            /// FormatException.
            /// </summary>
            public static readonly Features.Strings.StrPtr LinkedRemoteSiteId = Features.Strings.StrPtr.New("Digital Input {0} Linked Remote Site");
            /// <summary>
            /// Neither this text nor the next contains a slot. Their wording comes only from the
            /// literals, which share no words with the field names beyond LVD.
            /// </summary>
            public static readonly Features.Strings.StrPtr LvdMapping = Features.Strings.StrPtr.New("Mapping for LVD Override");
            public static readonly Features.Strings.StrPtr LvdOverrideAlarm = Features.Strings.StrPtr.New("LVD Override is active");
            public static readonly Features.Strings.StrPtr MaximalGroundCurrentBeforeAlarm = Features.Strings.StrPtr.New("Maximum Ground Current Before Alarm");
            public static readonly Features.Strings.StrPtr MinimalGroundResistanceBeforeAlarm = Features.Strings.StrPtr.New("Minimal Ground Resistance Before Alarm");
            public static readonly Features.Strings.StrPtr MpptGlobalSetPoint = Features.Strings.StrPtr.New("MPPT GlobalSet Point");
            /// <summary>
            /// One slot. 1 gives "MPPT Value 1". The literal uses the upper-case MPPT spelling.
            /// </summary>
            public static readonly Features.Strings.StrPtr MttpValueX = Features.Strings.StrPtr.New("MPPT Value {0}");
            /// <summary>
            /// This entry and the next also take the input number. 4 gives "Name Of The Digital
            /// Input 4" and "Name Of The Digital Input 4 Alarm". They are a second set of wordings
            /// beside DigitalInputXName.
            /// </summary>
            public static readonly Features.Strings.StrPtr NameOfTheDigitalInputX = Features.Strings.StrPtr.New("Name Of The Digital Input {0}");
            public static readonly Features.Strings.StrPtr NameOfTheDigitalInputXAlarm = Features.Strings.StrPtr.New("Name Of The Digital Input {0} Alarm");
            public static readonly Features.Strings.StrPtr RelativeHumidityModuleX = Features.Strings.StrPtr.New("Relative Humidity Module {0}");
            /// <summary>
            /// These three relay texts take the relay number in {0}. Relay1State through
            /// Relay4State below fix the number in the literal instead. RelayXState with 1 and
            /// Relay1State both read "Relay 1 State".
            /// </summary>
            public static readonly Features.Strings.StrPtr RelayXBooleanCondition = Features.Strings.StrPtr.New("Relay {0} Boolean Condition");
            public static readonly Features.Strings.StrPtr RelayXNormalState = Features.Strings.StrPtr.New("Relay {0} Normal State");
            public static readonly Features.Strings.StrPtr RelayXState = Features.Strings.StrPtr.New("Relay {0} State");
            public static readonly Features.Strings.StrPtr ResistanceToGround = Features.Strings.StrPtr.New("Resistance to Ground");
            /// <summary>
            /// One slot. 2 gives "Shunt 2". DcSyst.ShuntXRatingAt60mV starts with the same "Shunt
            /// {0}" and takes the shunt number the same way.
            /// </summary>
            public static readonly Features.Strings.StrPtr ShuntX = Features.Strings.StrPtr.New("Shunt {0}");
            public static readonly Features.Strings.StrPtr TemperatureModuleX = Features.Strings.StrPtr.New("Temperature Module {0}");
            /// <summary>
            /// One slot, in the middle of the text. 1 gives "Temperature Sensor 1 Fail".
            /// </summary>
            public static readonly Features.Strings.StrPtr TemperatureSensorFailX = Features.Strings.StrPtr.New("Temperature Sensor {0} Fail");
            public static readonly Features.Strings.StrPtr Test = Features.Strings.StrPtr.New("Test");
            public static readonly Features.Strings.StrPtr TestEmulateChanges = Features.Strings.StrPtr.New("Test Emulate Changes");
            public static readonly Features.Strings.StrPtr WindDirection = Features.Strings.StrPtr.New("Wind Direction");
            public static readonly Features.Strings.StrPtr WindSensor = Features.Strings.StrPtr.New("Wind Sensor");
            public static readonly Features.Strings.StrPtr WindSensorStatus = Features.Strings.StrPtr.New("Wind Sensor Status");
            public static readonly Features.Strings.StrPtr WindSpeed = Features.Strings.StrPtr.New("Wind Speed");
            public static readonly Features.Strings.StrPtr AmbiantTemperature = Features.Strings.StrPtr.New("Ambiant Temperature");
            /// <summary>
            /// One slot between "Battery" and "LVD". 2 gives "Battery 2 LVD State".
            /// </summary>
            public static readonly Features.Strings.StrPtr BatteryLvdxState = Features.Strings.StrPtr.New("Battery {0} LVD State");
            public static readonly Features.Strings.StrPtr BatteryStringXVoltage = Features.Strings.StrPtr.New("Battery String {0} Voltage");
            public static readonly Features.Strings.StrPtr BatteryXCapacity = Features.Strings.StrPtr.New("Battery {0} Capacity");
            public static readonly Features.Strings.StrPtr BatteryXCurrent = Features.Strings.StrPtr.New("Battery {0} Current");
            /// <summary>
            /// Only {0} is a slot here; the 4-20 is literal text. Argument 1 gives "Current 4-20mA
            /// 1".
            /// </summary>
            public static readonly Features.Strings.StrPtr Current420MaX = Features.Strings.StrPtr.New("Current 4-20mA {0}");
            public static readonly Features.Strings.StrPtr CurrentSensors = Features.Strings.StrPtr.New("Current Sensors");
            public static readonly Features.Strings.StrPtr Deenergized = Features.Strings.StrPtr.New("Deenergized");
            /// <summary>
            /// DigitalInput9, DigitalInput10 and DigitalInput11 fix the number with no space before
            /// it, as "Digital Input9". DigitalInputX formatted with 9 gives "Digital Input 9",
            /// with a space, so the two kinds of entry do not produce the same text.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInput10 = Features.Strings.StrPtr.New("Digital Input10");
            public static readonly Features.Strings.StrPtr DigitalInput11 = Features.Strings.StrPtr.New("Digital Input11");
            public static readonly Features.Strings.StrPtr DigitalInput9 = Features.Strings.StrPtr.New("Digital Input9");
            public static readonly Features.Strings.StrPtr DigitalInputX = Features.Strings.StrPtr.New("Digital Input {0}");
            public static readonly Features.Strings.StrPtr Energized = Features.Strings.StrPtr.New("Energized");
            public static readonly Features.Strings.StrPtr HotspotTemperature = Features.Strings.StrPtr.New("Hotspot Temperature");
            public static readonly Features.Strings.StrPtr HumiditySensor = Features.Strings.StrPtr.New("Humidity Sensor");
            /// <summary>
            /// One slot, for the count of seconds. 30 gives "Invert Relay Y State For 30 Seconds".
            /// The letter Y is part of the literal and no argument replaces it.
            /// </summary>
            public static readonly Features.Strings.StrPtr InvertRelayYStateForXSeconds = Features.Strings.StrPtr.New("Invert Relay Y State For {0} Seconds");
            /// <summary>
            /// One slot. 2 gives "Pulse Counter 2", and SetPulseCounterX further down gives "Set
            /// Pulse Counter 2" for the same argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr PulseCounterX = Features.Strings.StrPtr.New("Pulse Counter {0}");
            /// <summary>
            /// Relay1State through Relay4State take no argument. Each literal already holds its
            /// relay number, with a space before it.
            /// </summary>
            public static readonly Features.Strings.StrPtr Relay1State = Features.Strings.StrPtr.New("Relay 1 State");
            public static readonly Features.Strings.StrPtr Relay2State = Features.Strings.StrPtr.New("Relay 2 State");
            public static readonly Features.Strings.StrPtr Relay3State = Features.Strings.StrPtr.New("Relay 3 State");
            public static readonly Features.Strings.StrPtr Relay4State = Features.Strings.StrPtr.New("Relay 4 State");
            public static readonly Features.Strings.StrPtr Sensors = Features.Strings.StrPtr.New("Sensors");
            public static readonly Features.Strings.StrPtr SetPulseCounterX = Features.Strings.StrPtr.New("Set Pulse Counter {0}");
            public static readonly Features.Strings.StrPtr Temperature = Features.Strings.StrPtr.New("Temperature");
            public static readonly Features.Strings.StrPtr TemperatureSensors = Features.Strings.StrPtr.New("Temperature Sensors");
            /// <summary>
            /// This entry and TemperatureXGradient take the same index. 3 gives "Temperature 3" and
            /// "Temperature 3 Gradient". Sensact.Temperature above has no slot at all.
            /// </summary>
            public static readonly Features.Strings.StrPtr TemperatureX = Features.Strings.StrPtr.New("Temperature {0}");
            public static readonly Features.Strings.StrPtr TemperatureXGradient = Features.Strings.StrPtr.New("Temperature {0} Gradient");
            public static readonly Features.Strings.StrPtr VoltageSensors = Features.Strings.StrPtr.New("Voltage Sensors");
            /// <summary>
            /// One slot. 5 gives "Voltage 5". It is the last Sensact field in this block.
            /// </summary>
            public static readonly Features.Strings.StrPtr VoltageX = Features.Strings.StrPtr.New("Voltage {0}");
        }

        /// <summary>
        /// Two fixed texts. Solar is not partial, so these are its only declared fields.
        /// </summary>
        public class Solar
        {
            public static readonly Features.Strings.StrPtr Array = Features.Strings.StrPtr.New("Array");
            public static readonly Features.Strings.StrPtr ArrayVoltage = Features.Strings.StrPtr.New("Array Voltage");
        }

        /// <summary>
        /// Texts for several equipment kinds, with fixed phrases and one-slot entries side by side.
        /// Specific is not partial, so every field it has is listed here.
        /// </summary>
        public class Specific
        {
            public static readonly Features.Strings.StrPtr ApplicationNotOk = Features.Strings.StrPtr.New("Application Not Ok");
            public static readonly Features.Strings.StrPtr ApplicationOk = Features.Strings.StrPtr.New("Application Ok");
            public static readonly Features.Strings.StrPtr ApplicationState = Features.Strings.StrPtr.New("Application State");
            /// <summary>
            /// One slot. 4 gives "Circuit De Voie 4 Control Level Value".
            /// </summary>
            public static readonly Features.Strings.StrPtr CircuitDeVoieXControlLevelValue = Features.Strings.StrPtr.New("Circuit De Voie {0} Control Level Value");
            public static readonly Features.Strings.StrPtr CircuitDeVoieXDDelay = Features.Strings.StrPtr.New("Circuit De Voie XD Delay");
            /// <summary>
            /// One slot. 4 gives "Circuit De Voie 4 Link", the same index position as the
            /// control-level entry two lines up.
            /// </summary>
            public static readonly Features.Strings.StrPtr CircuitDeVoieXLink = Features.Strings.StrPtr.New("Circuit De Voie {0} Link");
            public static readonly Features.Strings.StrPtr CodeX = Features.Strings.StrPtr.New("Code {0}");
            /// <summary>
            /// Every Cv entry begins with "Cv {0}", so one index fills each of them. 2 gives "Cv 2
            /// Datetime Ref Rx Voltage" here and "Cv 2 Rx Voltage" further down.
            /// </summary>
            public static readonly Features.Strings.StrPtr CvXDatetimeRefRxVoltage = Features.Strings.StrPtr.New("Cv {0} Datetime Ref Rx Voltage");
            public static readonly Features.Strings.StrPtr CvXOpeatorRefRxVoltage = Features.Strings.StrPtr.New("Cv {0} Opeator Ref Rx Voltage");
            public static readonly Features.Strings.StrPtr CvXRefRxVoltage = Features.Strings.StrPtr.New("Cv {0} Ref Rx Voltage");
            /// <summary>
            /// The letters A to D at the end of the four alarm entries are literal text, not slots.
            /// 2 gives "Cv 2 Rx Alarm A" here, and each letter needs its own field.
            /// </summary>
            public static readonly Features.Strings.StrPtr CvXRxAlarmA = Features.Strings.StrPtr.New("Cv {0} Rx Alarm A");
            public static readonly Features.Strings.StrPtr CvXRxAlarmB = Features.Strings.StrPtr.New("Cv {0} Rx Alarm B");
            public static readonly Features.Strings.StrPtr CvXRxAlarmC = Features.Strings.StrPtr.New("Cv {0} Rx Alarm C");
            public static readonly Features.Strings.StrPtr CvXRxAlarmD = Features.Strings.StrPtr.New("Cv {0} Rx Alarm D");
            public static readonly Features.Strings.StrPtr CvXRxVoltage = Features.Strings.StrPtr.New("Cv {0} Rx Voltage");
            public static readonly Features.Strings.StrPtr CvXTxAlarm = Features.Strings.StrPtr.New("Cv {0} Tx Alarm");
            public static readonly Features.Strings.StrPtr CvXTxLevel = Features.Strings.StrPtr.New("Cv {0} Tx Level");
            /// <summary>
            /// Every Fosc entry begins with "Fosc {0}". 1 gives "Fosc 1 Bus Voltage" here and "Fosc
            /// 1 Trunk Diff Current" in the last of the set.
            /// </summary>
            public static readonly Features.Strings.StrPtr FoscXBusVoltage = Features.Strings.StrPtr.New("Fosc {0} Bus Voltage");
            public static readonly Features.Strings.StrPtr FoscXEarthVoltage = Features.Strings.StrPtr.New("Fosc {0} Earth Voltage");
            public static readonly Features.Strings.StrPtr FoscXLocalCurrent = Features.Strings.StrPtr.New("Fosc {0} Local Current");
            public static readonly Features.Strings.StrPtr FoscXLocalDiffCurrent = Features.Strings.StrPtr.New("Fosc {0} Local Diff Current");
            public static readonly Features.Strings.StrPtr FoscXStatus = Features.Strings.StrPtr.New("Fosc {0} Status");
            public static readonly Features.Strings.StrPtr FoscXTree = Features.Strings.StrPtr.New("Fosc {0} Tree");
            public static readonly Features.Strings.StrPtr FoscXTrunkCurrent = Features.Strings.StrPtr.New("Fosc {0} Trunk Current");
            public static readonly Features.Strings.StrPtr FoscXTrunkDiffCurrent = Features.Strings.StrPtr.New("Fosc {0} Trunk Diff Current");
            /// <summary>
            /// This entry, InesIdX, LengthX and ReferenceX each put one value after a single word.
            /// 7 gives "Frequency 7".
            /// </summary>
            public static readonly Features.Strings.StrPtr FrequencyX = Features.Strings.StrPtr.New("Frequency {0}");
            public static readonly Features.Strings.StrPtr InesIdX = Features.Strings.StrPtr.New("Ines Id {0}");
            public static readonly Features.Strings.StrPtr Internal = Features.Strings.StrPtr.New("Internal");
            public static readonly Features.Strings.StrPtr InternalNotOk = Features.Strings.StrPtr.New("Internal Not Ok");
            public static readonly Features.Strings.StrPtr LengthX = Features.Strings.StrPtr.New("Length {0}");
            public static readonly Features.Strings.StrPtr ReferenceX = Features.Strings.StrPtr.New("Reference {0}");
            public static readonly Features.Strings.StrPtr RescueBranchDisconnection = Features.Strings.StrPtr.New("Rescue Branch Disconnection");
            public static readonly Features.Strings.StrPtr RescueBranchDisconnectionAllowed = Features.Strings.StrPtr.New("Rescue Branch Disconnection Allowed");
            public static readonly Features.Strings.StrPtr RescueBranchDisconnectionNotAllowed = Features.Strings.StrPtr.New("Rescue Branch Disconnection Not Allowed");
            /// <summary>
            /// Rx, Tx and TxRx are short fixed texts. TxRx holds a space between its two parts, as
            /// "Tx Rx".
            /// </summary>
            public static readonly Features.Strings.StrPtr Rx = Features.Strings.StrPtr.New("Rx");
            public static readonly Features.Strings.StrPtr Specificc = Features.Strings.StrPtr.New("Specificc");
            public static readonly Features.Strings.StrPtr Status = Features.Strings.StrPtr.New("Status");
            /// <summary>
            /// The three Tc texts are fixed phrases with no slot. The upper-case TC inside
            /// TcSetTCAlarmsDelays is literal text.
            /// </summary>
            public static readonly Features.Strings.StrPtr TcSaveRxVoltageAsReference = Features.Strings.StrPtr.New("Tc Save Rx Voltage As Reference");
            public static readonly Features.Strings.StrPtr TcSetTCAlarmsDelays = Features.Strings.StrPtr.New("Tc Set TC Alarms Delays");
            public static readonly Features.Strings.StrPtr TcStatusEnabled = Features.Strings.StrPtr.New("Tc Status Enabled");
            /// <summary>
            /// One slot. 2 gives "Tech Post 2".
            /// </summary>
            public static readonly Features.Strings.StrPtr TechPostX = Features.Strings.StrPtr.New("Tech Post {0}");
            public static readonly Features.Strings.StrPtr TrackCircuitIDConfiguration = Features.Strings.StrPtr.New("Track Circuit ID Configuration");
            /// <summary>
            /// One slot. 3 gives "Track Circuit Mode 3". The track-circuit configuration entries
            /// around it take no argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr TrackCircuitModeX = Features.Strings.StrPtr.New("Track Circuit Mode {0}");
            public static readonly Features.Strings.StrPtr TrackCircuitsAlarmConfiguration = Features.Strings.StrPtr.New("Track Circuits Alarm Configuration");
            public static readonly Features.Strings.StrPtr TrackCircuitsConfiguration = Features.Strings.StrPtr.New("Track Circuits Configuration");
            public static readonly Features.Strings.StrPtr Tx = Features.Strings.StrPtr.New("Tx");
            public static readonly Features.Strings.StrPtr TxRx = Features.Strings.StrPtr.New("Tx Rx");
        }

        public partial class _Remote
        {
            /// <summary>
            /// _Remote is partial. The Module entries begin with "Module {0}", so the module number
            /// always goes in the first argument. 2 gives "Module 2 Ambiant Temperature".
            /// </summary>
            public static readonly Features.Strings.StrPtr ModuleXAmbiantTemperature = Features.Strings.StrPtr.New("Module {0} Ambiant Temperature");
            public static readonly Features.Strings.StrPtr ModuleXDeviceName = Features.Strings.StrPtr.New("Module {0} Device Name");
            public static readonly Features.Strings.StrPtr ModuleXHeatSinkTemperature = Features.Strings.StrPtr.New("Module {0} Heat Sink Temperature");
            public static readonly Features.Strings.StrPtr ModuleXInputVoltage = Features.Strings.StrPtr.New("Module {0} Input Voltage");
            public static readonly Features.Strings.StrPtr ModuleXSerialNumber = Features.Strings.StrPtr.New("Module {0} Serial Number");
            /// <summary>
            /// Two slots. Arguments 2 and 3 give "Module 2 Slot 3 Output Current". The SlotX
            /// entries below take the slot number in {0}, as the first argument, while these Module
            /// entries take it in {1}, as the second.
            /// </summary>
            public static readonly Features.Strings.StrPtr ModuleXSlotYOutputCurrent = Features.Strings.StrPtr.New("Module {0} Slot {1} Output Current");
            public static readonly Features.Strings.StrPtr ModuleXSlotYOutputVoltage = Features.Strings.StrPtr.New("Module {0} Slot {1} Output Voltage");
            public static readonly Features.Strings.StrPtr ModuleXSlotYStatus = Features.Strings.StrPtr.New("Module {0} Slot {1} Status");
            public static readonly Features.Strings.StrPtr ModuleXVersion = Features.Strings.StrPtr.New("Module {0} Version");
            /// <summary>
            /// One slot, holding the slot number. 3 gives "Slot 3 Major Alarm". Passing a module
            /// number first, as the Module entries expect, would put it in the slot position.
            /// </summary>
            public static readonly Features.Strings.StrPtr SlotXMajorAlarm = Features.Strings.StrPtr.New("Slot {0} Major Alarm");
            public static readonly Features.Strings.StrPtr SlotXMinorAlarm = Features.Strings.StrPtr.New("Slot {0} Minor Alarm");
            public static readonly Features.Strings.StrPtr SlotXStatus = Features.Strings.StrPtr.New("Slot {0} Status");
            /// <summary>
            /// The fan-tray, threshold and module-count texts that follow are fixed phrases with no
            /// argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr FanTrayState = Features.Strings.StrPtr.New("Fan Tray State");
            public static readonly Features.Strings.StrPtr LowCurrentThreshold = Features.Strings.StrPtr.New("Low Current Threshold");
            public static readonly Features.Strings.StrPtr MinimalNumberOfLpsModule = Features.Strings.StrPtr.New("Minimal Number Of Lps Module");
            public static readonly Features.Strings.StrPtr MissingLpsModule = Features.Strings.StrPtr.New("Missing Lps Module");
            /// <summary>
            /// SlotX needs one argument and Slots needs none. 4 gives "Slot 4".
            /// </summary>
            public static readonly Features.Strings.StrPtr SlotX = Features.Strings.StrPtr.New("Slot {0}");
            public static readonly Features.Strings.StrPtr Slots = Features.Strings.StrPtr.New("Slots");
            /// <summary>
            /// The four input-voltage texts are fixed. High and Low, and Restart and Shutdown, are
            /// literal words, not slots.
            /// </summary>
            public static readonly Features.Strings.StrPtr VinHighRestart = Features.Strings.StrPtr.New("Vin High Restart");
            public static readonly Features.Strings.StrPtr VinHighShutdown = Features.Strings.StrPtr.New("Vin High Shutdown");
            public static readonly Features.Strings.StrPtr VinLowRestart = Features.Strings.StrPtr.New("Vin Low Restart");
            public static readonly Features.Strings.StrPtr VinLowShutdown = Features.Strings.StrPtr.New("Vin Low Shutdown");
        }

        public partial class _site
        {
            /// <summary>
            /// _site is partial. UpdateXComponent is its only entry here with a slot; every other
            /// text in this block is used as written.
            /// </summary>
            public static readonly Features.Strings.StrPtr ApplyMQTTConfigurationChanges = Features.Strings.StrPtr.New("Apply MQTT Configuration Changes");
            public static readonly Features.Strings.StrPtr BinaryFileCouldNotBeDeleted = Features.Strings.StrPtr.New("Binary File Could Not Be Deleted");
            public static readonly Features.Strings.StrPtr BinaryFileDeleted = Features.Strings.StrPtr.New("Binary File Deleted");
            public static readonly Features.Strings.StrPtr BinaryFlashError = Features.Strings.StrPtr.New("Binary Flash Error");
            public static readonly Features.Strings.StrPtr BinaryFlashStarted = Features.Strings.StrPtr.New("Binary Flash Started");
            public static readonly Features.Strings.StrPtr BinaryFlashSuccess = Features.Strings.StrPtr.New("Binary Flash Success");
            public static readonly Features.Strings.StrPtr ControllerRebootRequired = Features.Strings.StrPtr.New("Controller Reboot Required");
            /// <summary>
            /// The Iot Mqtt entries from here to IotMqttServer share the prefix "Iot Mqtt" as
            /// literal text. None takes an argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr IotMqttCluster = Features.Strings.StrPtr.New("Iot Mqtt Cluster");
            public static readonly Features.Strings.StrPtr IotMqttCredential = Features.Strings.StrPtr.New("Iot Mqtt Credential");
            public static readonly Features.Strings.StrPtr IotMqttEnabled = Features.Strings.StrPtr.New("Iot Mqtt Enabled");
            public static readonly Features.Strings.StrPtr IotMqttEncryptionEnabled = Features.Strings.StrPtr.New("Iot Mqtt Encryption Enabled");
            public static readonly Features.Strings.StrPtr IotMqttLink = Features.Strings.StrPtr.New("Iot Mqtt Link");
            public static readonly Features.Strings.StrPtr IotMqttLinkState = Features.Strings.StrPtr.New("Iot Mqtt Link State");
            public static readonly Features.Strings.StrPtr IotMqttLiveSyncEnabled = Features.Strings.StrPtr.New("Iot Mqtt Live Sync Enabled");
            public static readonly Features.Strings.StrPtr IotMqttPort = Features.Strings.StrPtr.New("Iot Mqtt Port");
            public static readonly Features.Strings.StrPtr IotMqttServer = Features.Strings.StrPtr.New("Iot Mqtt Server");
            /// <summary>
            /// The three Radius texts are labels only. Each is a fixed literal with no slot.
            /// </summary>
            public static readonly Features.Strings.StrPtr RadiusPort = Features.Strings.StrPtr.New("Radius Port");
            public static readonly Features.Strings.StrPtr RadiusSecret = Features.Strings.StrPtr.New("Radius Secret");
            public static readonly Features.Strings.StrPtr RadiusServer = Features.Strings.StrPtr.New("Radius Server");
            public static readonly Features.Strings.StrPtr Reboot = Features.Strings.StrPtr.New("Reboot");
            public static readonly Features.Strings.StrPtr RegistryCleared = Features.Strings.StrPtr.New("Registry Cleared");
            public static readonly Features.Strings.StrPtr Controller = Features.Strings.StrPtr.New("Controller");
            public static readonly Features.Strings.StrPtr Others = Features.Strings.StrPtr.New("Others");
            /// <summary>
            /// RebootController and SaveConfigurationAndRebootController are separate fields. The
            /// second is not built from the first; each has its own literal.
            /// </summary>
            public static readonly Features.Strings.StrPtr RebootController = Features.Strings.StrPtr.New("Reboot Controller");
            public static readonly Features.Strings.StrPtr SaveConfiguration = Features.Strings.StrPtr.New("Save Configuration");
            public static readonly Features.Strings.StrPtr SaveConfigurationAndRebootController = Features.Strings.StrPtr.New("Save Configuration And Reboot Controller");
            public static readonly Features.Strings.StrPtr Scripting = Features.Strings.StrPtr.New("Scripting");
            /// <summary>
            /// One slot. string.Format puts the argument's string form into {0}, so whatever
            /// callers pass shows up between "Update" and "Component".
            /// </summary>
            public static readonly Features.Strings.StrPtr UpdateXComponent = Features.Strings.StrPtr.New("Update {0} Component");
        }

        /// <summary>
        /// Custom is not partial, so its two fields are declared only here. DcOutputX formatted
        /// with 2 gives "DC Output 2"; DcOutputs takes no argument.
        /// </summary>
        public class Custom
        {
            public static readonly Features.Strings.StrPtr DcOutputX = Features.Strings.StrPtr.New("DC Output {0}");
            public static readonly Features.Strings.StrPtr DcOutputs = Features.Strings.StrPtr.New("DC Outputs");
        }

        /// <summary>
        /// Emeter is not partial, so every field it has is listed in this block. None of its texts
        /// holds a slot.
        /// </summary>
        public class Emeter
        {
            /// <summary>
            /// Callers reach this text through GroupConfigReset. The words shown come only from the
            /// literal, which shares no wording with the field name.
            /// </summary>
            public static readonly Features.Strings.StrPtr GroupConfigReset = Features.Strings.StrPtr.New("Resetables parameters");
            public static readonly Features.Strings.StrPtr Instantaneous = Features.Strings.StrPtr.New("Instantaneous");
            public static readonly Features.Strings.StrPtr PiTot = Features.Strings.StrPtr.New("Pi Tot");
            public static readonly Features.Strings.StrPtr Power = Features.Strings.StrPtr.New("Power");
            /// <summary>
            /// V12, V23 and V31 keep their digits as literal characters, not slots. Each is used as
            /// written and takes no argument.
            /// </summary>
            public static readonly Features.Strings.StrPtr V12 = Features.Strings.StrPtr.New("V12");
            public static readonly Features.Strings.StrPtr V23 = Features.Strings.StrPtr.New("V23");
            public static readonly Features.Strings.StrPtr V31 = Features.Strings.StrPtr.New("V31");
        }
    }
}
