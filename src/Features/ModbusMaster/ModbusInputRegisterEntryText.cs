/*
 * Exposes a register block as text, decoding RawValue according to the encoding chosen at
 * construction. GetString, GetObject and ToString all return the same decoded string, and it is
 * recomputed from RawValue on each call.
 */
using System;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using SomeEnum = ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Features.ModbusMaster
{
	public class ModbusInputRegisterEntryText : ModbusInputRegisterEntry
	{
		private readonly SomeEnum.Encoding _encodageType;

		#region CONSTRUCTORS

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ModbusInputRegisterEntryText(
			IModbusDevice modbusMyModbusDevice,
			ushort aRegisterAddress,
			byte aLength,
			byte aListForUpdate,
			int aRefreshTimeMilliseconds,
			SomeEnum.Encoding aencodageType)
			: base(modbusMyModbusDevice, aRegisterAddress, aLength, aListForUpdate, aRefreshTimeMilliseconds)
		{
			_encodageType = aencodageType;
		}

		#endregion CONSTRUCTORS

		#region METHODES

		private string Value
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				byte[] buf;
				string theString;
				switch (_encodageType)
				{
					// The r variants decode the bytes in received order, while the others decode a
					// reversed copy and leave RawValue untouched; e.g. bytes 42 41 read "BA" with
					// UTF8r and "AB" with UTF8. Trailing NUL padding and surrounding whitespace
					// are then trimmed.
					case SomeEnum.Encoding.UTF8r:
						return Encoding.UTF8.GetString(RawValue, 0, RawValue.Length).TrimEnd('\0').Trim();
						case SomeEnum.Encoding.UTF8:
						buf = new byte[RawValue.Length];
						Array.Copy(RawValue, buf, RawValue.Length);
						Array.Reverse(buf);
						return Encoding.UTF8.GetString(buf, 0, RawValue.Length).TrimEnd('\0').Trim();
						case SomeEnum.Encoding.ASCIIr:
						return Encoding.ASCII.GetString(RawValue, 0, RawValue.Length).TrimEnd('\0').Trim();
						case SomeEnum.Encoding.ASCII:
						buf = new byte[RawValue.Length];
						Array.Copy(RawValue, buf, RawValue.Length);
						Array.Reverse(buf);
						return Encoding.ASCII.GetString(buf, 0, RawValue.Length).TrimEnd('\0').Trim();
					case SomeEnum.Encoding.Serial_XdYdZZZ:
						// Formats the number taken from the bytes as digit.digit.three digits, so
						// 12345 becomes "1.2.345". Digits after the fifth are dropped, and a
						// number shorter than five digits yields "0.0.000".
						ulong n = SomeDelegatesBytes.UintNothing.GetDelegate(RawValue); 
						theString = n.ToString();
						if (theString.Length < 5)
							return "0.0.000";
						return theString.Substring(0, 1) + "." + theString.Substring(1, 1) + "." + theString.Substring(2, 3);
					// An encoding value without a case returns a fixed message instead of
					// throwing.
					default: 
						return "Wrong encodage selected";
				}
			}
		}

		public override string GetString
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Value; }
		}

		public override object GetObject
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Value; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return Value;
		}

		#endregion METHODES
	}
}
