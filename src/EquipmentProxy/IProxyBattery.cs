using ZalmeMex.Entry;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// What a battery string proxy offers to its BatteryString (BatteryString.ProxyBat): the smart
    /// battery linked to the string, the midpoint unbalance alarm settings and the string's current. Implemented by
    /// ProxyBatteryStringV1 and ProxyBatteryStringNg.
    /// </summary>
    public interface IProxyBattery
    {
        ISmartBattery SmartBattery { get; set; }

        EntFloatCf MidpointUnbalanceThreshold { get; set; }

        EntFloatCf MidpointUnbalanceHysteresis { get; set; }

        /// <summary>
        /// The string's battery current (A), which the DPC DC system proxy updates from its measures.
        /// </summary>
        IEntryFloatR EntCurrent { get; }
    }
}
