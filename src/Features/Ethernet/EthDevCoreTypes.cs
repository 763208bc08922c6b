/*
 * Holds the type identifiers that Ethernet device entries carry in their Type field, and the
 * default creation delegate that EthDevMgr registers first. CreateIfMatchDefault builds a device
 * only for the Schneider IEM3xxx type. For every other type it returns null, so EthDevMgr moves on
 * to the next registered delegate.
 */
using ZalmeMex.Devices.Rs485.Schneider;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Features.Ethernet
{
    public static class EthDevCoreTypes
    {
        public const string AXS = "AXS";
        public const string ION = "ION";
        public const string SCHNEIDER_IEM3XXX = "SCHNEIDER_IEM3XXX";
        public const string SMA_SOLAR = "SMA_SOLAR";
        public const string PM5500 = "PM5500";
        public const string SOLAR_SUNSPEC = "SOLAR_SUNSPEC";
        public const string GENERIC_SUNSPEC_SOLAR = "GENERIC_SUNSPEC_SOLAR";
        public const string BAT_SUNSPEC = "BAT_SUNSPEC";
        public const string BAT_SIMULATED = "BAT_SIMULATED";
        public const string RARITAN = "RARITAN";
        public const string UPSMIB = "UPS_MIB";
        public const string SHELLY_PLUS_1PM = "SHELLY_1PM";
        public const string SHELLY_PRO_1 = "SHELLY_1";
        public const string SHELLY_PRO_4PM = "SHELLY_4PM";
        public const string SHELLY_3EM = "SHELLY_3EM";
        public const string SHELLY_I3 = "SHELLY_I3";
        public const string SHELLY_I4 = "SHELLY_I4";
        public const string DIRIS_D50 = "DIRIS_D50";
        public const string SUNGROW_LOGGER1000 = "SUNGROW_LOGGER1000";
        public const string ZEBRA_FX9600 = "ZEBRA_FX9600";
        public const string HOMEWIZARD_P1 = "HOMEWIZARD_P1";
        public const string HEATPUMP_KM200 = "HEATPUMP_KM200";
        public const string PHOENIX_MA371 = "PHOENIX_MA371";
        public const string GAVAZZI_EM24 = "GAVAZZI_EM24";
        public const string ENOVATES = "ENOVATES";
        public const string ALFEN_NG9 = "ALFEN_NG9";
        /// <summary>
        /// Matches the info's Type by exact, case-sensitive string comparison. A null or unknown
        /// Type falls through the switch to null, and the manager treats that as "not handled
        /// here".
        /// </summary>
        public static EthernetDevice CreateIfMatchDefault(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
        {
            switch (deviceInfoEth.Type)
            {
                case SCHNEIDER_IEM3XXX:
                // Both spellings map to the same device class, so entries saved with either
                // spelling still create a device.
                case "SHNEIDER_IEM3XXX":
                    return CreateSHNEIDER_IEM3XXX(deviceInfoEth, ethDevMgr);
            }
            return null;
        }
        /// <summary>
        /// Kept as a separate method marked NoInlining, so the construction stays out of the switch
        /// body.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static EthernetDevice CreateSHNEIDER_IEM3XXX(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
        {
            return new ZalmeMex.Devices.Rs485.Schneider.EthSerialModbusDeviceEnergyMeterIem3150(deviceInfoEth, ethDevMgr);
        }
    }
}
