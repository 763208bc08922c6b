using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// The DIN17 ADIO extension that the DC system proxy looks for as the remote NTC module of a
    /// NiMH battery (ProxyDcSystemCar.McuSync). Its object dictionary is not known,
    /// and the running discovery creates none, so it holds only the entries that check reads and
    /// configures (status, NTC used, NTC mandatory).
    /// </summary>
    public class NodeExtensionAdioDin17 : CanOpenNode
    {
        public OdEntUInt OdStatus;
        public OdEntUInt OdNtcUsed;
        public OdEntUInt OdNtcMandatory;

        public NodeExtensionAdioDin17(CompasGlobals compasMonitoringGlobals, CANOpen newCANOpen, DeviceInfoCanOpenNode devInfo)
            : base(compasMonitoringGlobals, newCANOpen, devInfo)
        {
        }
    }
}
