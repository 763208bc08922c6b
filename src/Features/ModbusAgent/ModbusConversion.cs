/*
 * Conversion kinds for entry values exposed over Modbus. NotSupported is zero, so an unset field
 * of this type means no conversion.
 */
using System;
using ZalmeMex.Modbus.Message;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.ModbusAgent
{
	public enum ModbusConversion
	{
		NotSupported=0,
		CastAsShort,
		MultiplyBy10,
		MultiplyBy100,
		DivideBy10,
		DivideBy100,
		DivideBy100SetMinus1IfNegative,
		AsEnergized,
		AsPlc,
		Boolean,
		OneToExecute
	}
}
