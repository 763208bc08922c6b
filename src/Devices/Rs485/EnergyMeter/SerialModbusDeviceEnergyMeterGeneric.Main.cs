/*
 * Abstract energy-meter layer over the Modbus RS485 base that adds no behaviour of its own. Each
 * constructor forwards to the base, the driver-based one with the model name "Generic", then runs
 * an empty register setup, and the device-specific table hook is empty too.
 */
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Inventory;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Devices.Rs485.EnergyMeter
{
	public abstract class SerialModbusDeviceEnergyMeterGeneric : SerialModbusDeviceEnergyMeter
	{
		public SerialModbusDeviceEnergyMeterGeneric(DeviceInfoRs485 info, CompasGlobals compasMonitoringGlobals) :
			base(info, compasMonitoringGlobals)
		{
			InitiateRegisteryData();
		}

		public SerialModbusDeviceEnergyMeterGeneric(IModbusDriver aConode, byte address, CompasGlobals compasMonitoringGlobals)
			: base(aConode, address, "Generic", compasMonitoringGlobals)
		{
			InitiateRegisteryData();
		}

		private void InitiateRegisteryData()
		{
		}

		protected override void AddDeviceSpecificTables()
		{
		}
	}
}
