using ZalmeMex.Entry;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// What a battery string proxy offers to its BatteryString (BatteryString.ProxyBat): the smart
    /// battery linked to the string and the midpoint unbalance alarm settings. Implemented by
    /// ProxyBatteryStringV1 and ProxyBatteryStringNg.
    /// </summary>
    public interface IProxyBattery
    {
        ISmartBattery SmartBattery { get; set; }

        EntFloatCf MidpointUnbalanceThreshold { get; set; }

        EntFloatCf MidpointUnbalanceHysteresis { get; set; }
    }
}
