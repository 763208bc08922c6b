/*
 * Plain SNMP device that adds no entries or type settings, relying wholly on the SnmpDevice base
 * constructor.
 */
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public class GenericSnmpDevice : SnmpDevice
    {
        public GenericSnmpDevice(CompasGlobals compasMonitoringGlobals, DeviceInfoSnmp devInfoSnmp)
            : base(compasMonitoringGlobals, devInfoSnmp)
        {
        }
    }
}
