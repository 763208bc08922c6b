/*
 * Gives a byte-array reader and writer for ulong values stored in 8 bytes in the machine's byte
 * order, bundled as one UlongDelegate pair.
 */
using System;

namespace ZalmeMex.Entry
{
	public static class SomeDelegatesBytesToUlong
	{
		public struct UlongDelegate
		{
			public GetUlongDelegate GetDelegate;
			public SetUlongDelegate SetDelegate;
			public UlongDelegate(GetUlongDelegate aGetDelegate, SetUlongDelegate aSetDelegate)
			{
				GetDelegate = aGetDelegate;
				SetDelegate = aSetDelegate;
			}
		}
		public delegate ulong GetUlongDelegate(byte[] value);
		public delegate byte[] SetUlongDelegate(ulong avalue);

		public static UlongDelegate UlongNothingFromUlong = new UlongDelegate(NothingFromUlongGetUlong, NothingFromUlongSetUlong);
		private static ulong NothingFromUlongGetUlong(byte[] value)
		{
			// Arrays that are not exactly 8 bytes long decode as 0 instead of throwing.
			return (value.Length != 8) ? 0uL : BitConverter.ToUInt64(value, 0);
		}
		private static byte[] NothingFromUlongSetUlong(ulong value)
		{
			return BitConverter.GetBytes(value);
		}
	}
}
