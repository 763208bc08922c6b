/*
 * Defines an SNMP device for an inverter system with one integer entry, the module count, read
 * from a fixed OID.
 */
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;
namespace ZalmeMex.SnmpDevices
{
	public class SnmpDeviceCXCForInverterSystem : SnmpDevice
	{
		static SnmpDeviceCXCForInverterSystem()
		{
			SnmpDevice.MyType = "CXC_INVERTER";
			SnmpDevice.MySubType = "";
		}
		public SnmpDeviceCXCForInverterSystem(CompasGlobals compasMonitoringGlobals, DeviceInfoSNMP devInfoSNMP) : base(compasMonitoringGlobals, devInfoSNMP)
		{
			// Built after the base constructor runs, bound to this device and to a scalar OID,
			// where SNMP's trailing .0 marks the single instance.
			this.NumberOfModule = new EntryIntSNMP(this, "NumberOfModule", "1.3.6.1.4.1.7309.10.5.1.0");
		}
		public EntryIntSNMP NumberOfModule;
	}
}
