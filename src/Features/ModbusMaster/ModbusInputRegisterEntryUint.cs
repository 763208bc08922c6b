/*
 * Exposes a register block as a number produced by the getter of the delegate pair given at
 * construction, returning 0 when no getter is set. The result is held as a float, and GetString,
 * ToString and GetObject all derive from it on each call without caching.
 */
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.ModbusMaster
{
	public class ModbusInputRegisterEntryUint : ModbusInputRegisterEntry
	{
		#region CONSTRUCTORS

		public SomeDelegatesBytes.UintDelegate OnGetSetDelegate;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ModbusInputRegisterEntryUint(IModbusDevice modbusMyModbusDevice, 
											ushort aRegisterAddress,
											byte aLength,
											byte aListForUpdate, 
											int aRefreshTimeMilliseconds,
											SomeDelegatesBytes.UintDelegate anOnGetSet)
			: base(modbusMyModbusDevice, aRegisterAddress, aLength, aListForUpdate, aRefreshTimeMilliseconds)
		{
			OnGetSetDelegate = anOnGetSet;
		}

		#endregion CONSTRUCTORS

		#region METHODES

		public float Value
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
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
			get
			{
				// Unlike the float entry, this ignores FormatString and applies only default float
				// formatting with StringMgr.TheNumberFormat, so 42 shows as "42" rather than
				// "42.00".
				return Value.ToString(StringMgr.TheNumberFormat);
			}
		}

		public override object GetObject
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Value; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return Value.ToString(StringMgr.TheNumberFormat);
		}

		#endregion METHODES
	}
}
