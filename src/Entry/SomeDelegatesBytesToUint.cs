/*
 * Builds get/set pairs that turn byte arrays into uint values and back, one pair for each stored
 * width, using BitConverter in the machine's byte order. A caller picks a pair, then calls
 * GetDelegate to decode or SetDelegate to encode.
 */
using System;

using System.Text;
using ZalmeMex.Entry;

namespace ZalmeMex.Entry
{
	public static class SomeDelegatesBytesToUint
	{
		public struct UintDelegate
		{
			public GetUintDelegate GetDelegate;
			public SetUintDelegate SetDelegate;
			public UintDelegate(GetUintDelegate aGetDelegate, SetUintDelegate aSetDelegate)
			{
				GetDelegate = aGetDelegate;
				SetDelegate = aSetDelegate;
			}
		}
		public delegate uint GetUintDelegate(byte[] value);
		public delegate byte[] SetUintDelegate(uint avalue);

		public static UintDelegate UintNothingFromUint = new UintDelegate(NothingFromUintGetUint, NothingFromUintSetUint);
		private static uint NothingFromUintGetUint(byte[] value)
		{
			// Any array that is not exactly 4 bytes long decodes as 0 instead of throwing, though
			// a null array still throws on Length.
			return (value.Length != 4) ? 0u : BitConverter.ToUInt32(value, 0);
		}
		private static byte[] NothingFromUintSetUint(uint value)
		{
			return BitConverter.GetBytes(value);
		}

		public static UintDelegate UintNothingFromUshort = new UintDelegate(NothingFromUshortGetUint, NothingFromUshortSetUint);
		private static uint NothingFromUshortGetUint(byte[] value)
		{
			// Only 2-byte arrays decode, and the ushort is widened to uint; any other length gives
			// 0.
			return (value.Length != 2) ? 0u : (uint)BitConverter.ToUInt16(value, 0);
		}
		private static byte[] NothingFromUshortSetUint(uint value)
		{
			// The cast keeps the low 16 bits, so 70000 is written as 4464.
			return BitConverter.GetBytes((ushort)value);
		}
	}
}
