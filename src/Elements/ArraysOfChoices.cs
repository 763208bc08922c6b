using System;
using ZalmeMex.Models;

namespace ZalmeMex.Elements
{
    /// <summary>
    /// The lists of values a setting offers (ElementConfig.GetArrayOfChoices): the texts its getter
    /// gives and its setter takes.
    /// </summary>
    public static class ArraysOfChoices
    {
        /// <summary>
        /// A bool setting reads and takes bool.ToString().
        /// </summary>
        public static string[] Boolean()
        {
            return new[] { bool.TrueString, bool.FalseString };
        }

        public static string[] BatteryType()
        {
            return Enum.GetNames(typeof(DcSystemModel.BatteryType));
        }

        public static string[] BatteryTestType()
        {
            return Enum.GetNames(typeof(SomeEnum.BatteryTestType));
        }

        public static string[] LedBehaviour()
        {
            return Enum.GetNames(typeof(SomeEnum.LedBehaviour));
        }

        public static string[] Severity()
        {
            return Enum.GetNames(typeof(SomeEnum.SeverityType));
        }

        public static string[] EnergizedDeEnergiezed()
        {
            return new string[] { Strings.CStr.Sensact.Energized, Strings.CStr.Sensact.Deenergized };
        }
    }
}
