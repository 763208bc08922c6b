/*
 * Adds no behaviour of its own; it builds an SnmpDevice from the shared globals and the device's
 * SNMP information.
 */
using ZalmeMex.Monitoring;
using ZalmeMex.Inventory;
using System.Collections.Concurrent;
using nsoftware.IPWorksSSNMP;

namespace ZalmeMex.SnmpDevices
{
    public class GenericSnmpDevice : SnmpDevice
    {
        public GenericSnmpDevice(CompasGlobals compasMonitoringGlobals, DeviceInfoSNMP devInfoSnmp)
            : base(compasMonitoringGlobals, devInfoSnmp)
        {

        }

    }
}
