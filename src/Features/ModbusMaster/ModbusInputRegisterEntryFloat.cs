/*
 * Exposes a register block as a float by passing RawValue through the getter of the delegate pair
 * supplied at construction, with 0 returned when no getter is set. GetString formats that float
 * with the base FormatString, "F2" unless changed, and StringMgr.TheNumberFormat, while GetObject
 * and ObjFloat return it directly.
 */
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.ModbusMaster
{
	public class ModbusInputRegisterEntryFloat : ModbusInputRegisterEntry
	{
		public SomeDelegatesBytes.FloatDelegate OnGetSetDelegate;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ModbusInputRegisterEntryFloat(
			IModbusDevice modbusMyModbusDevice, 
			ushort aRegisterAddress,
			byte aLength,
			byte aListForUpdate, 
			int aRefreshTimeMilliseconds,
			SomeDelegatesBytes.FloatDelegate anOnGetSet)
			: base(modbusMyModbusDevice, aRegisterAddress, aLength, aListForUpdate, aRefreshTimeMilliseconds)
		{
			OnGetSetDelegate = anOnGetSet;
		}

		public float Value
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The conversion runs on every read and nothing is cached, so each access reflects
				// the current RawValue.
				if (OnGetSetDelegate.GetDelegate != null)
				{
					return OnGetSetDelegate.GetDelegate(RawValue);
				}

				return 0.0F;
			}
		}

		public override string GetString
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Value.ToString(FormatString, StringMgr.TheNumberFormat); }
		}

		public override object GetObject
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Value; }
		}

		public float ObjFloat
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Value; }
		}
	}
}
