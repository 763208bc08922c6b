/*
 * Contract for a custom Modbus device with an id and a name. It turns each request it gets into a
 * returned message for the given slave, and carries a jagged description table.
 */
using ZalmeMex.Modbus.Device;
using ZalmeMex.Modbus.Message;
using ZalmeMex.Features.Snmp;
using ZalmeMex.Features.Strings;
using ZalmeMex.Modbus;

namespace ZalmeMex.Features.ModbusAgent
{
	public interface ICustomModbusDevice
	{
		byte DeviceId { get; }

		string Name { get; }

		IModbusMessage ApplyRequest(IModbusMessage request, ModbusSlave modbusSlave);
		object[][] Description { get; }
	}
}
