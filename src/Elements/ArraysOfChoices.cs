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

        /// <summary>
        /// The Ethernet modes as the network setting (Features.Network.NetworkConfig.NetworkModeDelegates)
        /// reads and takes them.
        /// </summary>
        public static string[] EthernetMode()
        {
            return new string[] { "auto", "full_100M", "half_100M", "full_10M", "half_10M" };
        }

        public static string[] Severity()
        {
            return Enum.GetNames(typeof(SomeEnum.SeverityType));
        }

        /// <summary>
        /// The NiMH end-of-charge modes (LinkableNiMh) as its setting shows and takes them.
        /// </summary>
        public static string[] NiMhEndOfChargeModes()
        {
            return new string[] { Strings.CStr.Batt.AbsoluteRate, Strings.CStr.Batt.RelativeToAmbiant };
        }

        /// <summary>
        /// The battery NTC types of the NiMH settings (LinkableNiMh) as SomeEnum.NtcTypeToString writes them.
        /// </summary>
        public static string[] NtcType()
        {
            return new string[] { "10k-B3977", "10k-B3435" };
        }

        public static string[] EnergizedDeEnergiezed()
        {
            return new string[] { Strings.CStr.Sensact.Energized, Strings.CStr.Sensact.Deenergized };
        }
    }
}
