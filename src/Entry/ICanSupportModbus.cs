/*
 * Contract for entries exposed over Modbus: a conversion kind, a register address and a 16-bit
 * value.
 */
using ZalmeMex.Features.ModbusAgent;

namespace ZalmeMex.Entry
{
	public interface ICanSupportModbus
	{
		ModbusConversion TheModbusConversion { get; }

		uint ModbusInfoAddress();

		string ModbusInfoConversion();

		ushort ModbusValue { get; }
	}
}
