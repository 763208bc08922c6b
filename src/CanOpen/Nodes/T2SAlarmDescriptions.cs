using System;
using System.Collections.Generic;
using ZalmeMex.Devices.CanOpen.Gardera;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// The T2S alarm codes the node and its inverter modules name, each registered in DicoAlarms
    /// under its code (the T2SAlarm constructor adds it), where the error lists look up its text.
    /// Their texts, severities and help are not known: each text is its field name,
    /// with the severity (Minor, level 4) and empty help of the grouped alarms the callers build
    /// (AddT2SAlarms). The group is the one the callers put it in; AlType Module for the
    /// per-module alarms of T2SInverterModule, System for the system list of NodeT2S.
    /// Al01FanFailure takes the code its name gives (1).
    /// </summary>
    public static class T2SAlarmDescriptions
    {
        /// <summary>
        /// Alarm descriptions by alarm code (declared first: the fields below fill it)
        /// </summary>
        public static readonly Dictionary<UInt32, T2SAlarm> DicoAlarms = new Dictionary<UInt32, T2SAlarm>();

        public static readonly T2SAlarm Al01FanFailure = new T2SAlarm(DicoAlarms, 1, "Al01FanFailure", SeverityType.Minor, 4, "General", T2SAlarmType.Module, "");
        public static readonly T2SAlarm Al34TempTooHigh = new T2SAlarm(DicoAlarms, 34, "Al34TempTooHigh", SeverityType.Minor, 4, "General", T2SAlarmType.Module, "");
        public static readonly T2SAlarm Al83ManuallyOff = new T2SAlarm(DicoAlarms, 83, "Al83ManuallyOff", SeverityType.Minor, 4, "General", T2SAlarmType.Module, "");

        public static readonly T2SAlarm Al161_VacInTooLow = new T2SAlarm(DicoAlarms, 161, "Al161_VacInTooLow", SeverityType.Minor, 4, "Ac In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al162_VacInTooHigh = new T2SAlarm(DicoAlarms, 162, "Al162_VacInTooHigh", SeverityType.Minor, 4, "Ac In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al165_VacInTooLow = new T2SAlarm(DicoAlarms, 165, "Al165_VacInTooLow", SeverityType.Minor, 4, "Ac In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al166_VacInTooHigh = new T2SAlarm(DicoAlarms, 166, "Al166_VacInTooHigh", SeverityType.Minor, 4, "Ac In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al179_VacInTooLow = new T2SAlarm(DicoAlarms, 179, "Al179_VacInTooLow", SeverityType.Minor, 4, "Ac In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al180_VacInTooHigh = new T2SAlarm(DicoAlarms, 180, "Al180_VacInTooHigh", SeverityType.Minor, 4, "Ac In", T2SAlarmType.System, "");

        public static readonly T2SAlarm Al194_VdcInTooLow = new T2SAlarm(DicoAlarms, 194, "Al194_VdcInTooLow", SeverityType.Minor, 4, "Dc In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al195_VdcInTooHigh = new T2SAlarm(DicoAlarms, 195, "Al195_VdcInTooHigh", SeverityType.Minor, 4, "Dc In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al202_VdcInTooLow = new T2SAlarm(DicoAlarms, 202, "Al202_VdcInTooLow", SeverityType.Minor, 4, "Dc In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al203_VdcInTooLow = new T2SAlarm(DicoAlarms, 203, "Al203_VdcInTooLow", SeverityType.Minor, 4, "Dc In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al204_VdcInTooHigh = new T2SAlarm(DicoAlarms, 204, "Al204_VdcInTooHigh", SeverityType.Minor, 4, "Dc In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al210_VdcInTooLow = new T2SAlarm(DicoAlarms, 210, "Al210_VdcInTooLow", SeverityType.Minor, 4, "Dc In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al211_VdcInTooHigh = new T2SAlarm(DicoAlarms, 211, "Al211_VdcInTooHigh", SeverityType.Minor, 4, "Dc In", T2SAlarmType.System, "");

        public static readonly T2SAlarm Al227_DigIn1Failure = new T2SAlarm(DicoAlarms, 227, "Al227_DigIn1Failure", SeverityType.Minor, 4, "Digital Inputs", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al228_DigIn2Failure = new T2SAlarm(DicoAlarms, 228, "Al228_DigIn2Failure", SeverityType.Minor, 4, "Digital Inputs", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al229_RedundancyLost = new T2SAlarm(DicoAlarms, 229, "Al229_RedundancyLost", SeverityType.Minor, 4, "Redundancy", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al230_RedundancyPlus1Lost = new T2SAlarm(DicoAlarms, 230, "Al230_RedundancyPlus1Lost", SeverityType.Minor, 4, "Redundancy", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al232_MainSourceLost = new T2SAlarm(DicoAlarms, 232, "Al232_MainSourceLost", SeverityType.Minor, 4, "Ac In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al233_SecondarySourceLost = new T2SAlarm(DicoAlarms, 233, "Al233_SecondarySourceLost", SeverityType.Minor, 4, "Dc In", T2SAlarmType.System, "");
        public static readonly T2SAlarm Al235_T2SFailure = new T2SAlarm(DicoAlarms, 235, "Al235_T2SFailure", SeverityType.Minor, 4, "T2S", T2SAlarmType.System, "");
    }
}
