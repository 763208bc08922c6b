/*
 * Holds one cached Modbus register block read from a device, along with the timing and error state
 * of each read. The constructor sizes RawValue at two bytes per register and backdates the request
 * and update timestamps. It also registers the entry in the device's Entries under a key built
 * from the device address and the register address. Replies arrive through SetRawValue, which
 * records the error code and stores the bytes only on success. ResetWaitTick moves NextTick later
 * and AskRefreshSoonerAndInvalidate moves it to now, while subclasses turn RawValue into a typed
 * value by overriding GetString and GetObject, which ValueString and Obj expose.
 */
using System;
using System.Text;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.ModbusMaster
{
	/// <summary>
	/// Summary description for ModbusInputRegisterEntry.
	/// </summary>
	public abstract class ModbusInputRegisterEntry : CountObject, IEntry, IRefresh
	{
		/// <summary>
		/// Modbus error code of the last update
		/// </summary>
		public byte ModbusErrorCode;

		/// <summary>
		/// Last successfully received register bytes; it starts as a zeroed array of Length * 2
		/// bytes and is then replaced by the array reference passed to SetRawValue, not copied
		/// into.
		/// </summary>
		public byte[] RawValue;

		public IModbusDevice MyModbusDevice;

		public ushort RegisterAddress;

		/// <summary>
		/// Number of 16-bit registers covered; RawValue is sized from it.
		/// </summary>
		public byte Length;

		public byte ListForUpdate;

		/// <summary>
		/// Format used to display the value
		/// </summary>
		public string FormatString;

		/// <summary>
		/// First Refresh
		/// </summary>
		public bool UpdateReceived;

		/// <summary>
		/// The value is valid
		/// </summary>
		public bool Valid;

		/// <summary>
		/// Refresh time in Ms
		/// </summary>
		public int RefreshTimeMs;

		/// <summary>
		/// Next tick to threat
		/// </summary>
		public int NextTick;

		/// <summary>
		/// last message sent
		/// </summary>
		private int _lastRequestTime;

		public int LastRequestTime
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _lastRequestTime; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _lastRequestTime = value; }
		}

		/// <summary>
		/// last message received
		/// </summary>
		private int _lastUpdateTime;

		public int LastUpdateTime
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _lastUpdateTime; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _lastUpdateTime = value; }
		}

		/// <summary>
		/// Only ever set to CStrGeneral.Empty in the constructor, so Key always takes its computed
		/// branch.
		/// </summary>
		readonly IStrPtr _key;

		#region CONSTRUCTORS

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected ModbusInputRegisterEntry(
			IModbusDevice modbusMyModbusDevice, 
			ushort aRegisterAddress,
			byte aLength,
			byte aListForUpdate, 
			int aRefreshTimeMilliseconds)
		{
			FormatString = "F2";

			NextTick = TimeMgr.CachedTickCount;
			_key = CStrGeneral.Empty;

			MyModbusDevice = modbusMyModbusDevice;

			RegisterAddress = aRegisterAddress;
			Length = aLength;
			ListForUpdate = aListForUpdate;

			RawValue = new byte[aLength * 2]; // 1 register = 2 bytes

			UpdateReceived = false;
			RefreshTimeMs = aRefreshTimeMilliseconds;
			// Backdating by RefreshTimeMs + 1000 makes both elapsed-time properties start above
			// the refresh period; e.g. at tick 10000 with a 500 ms refresh this stores 8500, so
			// TimeMsSinceLastRequest reads 1500.
			LastRequestTime = TimeMgr.CachedTickCount - aRefreshTimeMilliseconds - 1000;
			LastUpdateTime = TimeMgr.CachedTickCount - aRefreshTimeMilliseconds - 1000;

			if (MyModbusDevice != null)
			{
				// Key is built from the device address and RegisterAddress, so whatever Entries
				// already holds under that key is removed before this entry is added.
				if (MyModbusDevice.Entries.Contains(Key))
				{
					MyModbusDevice.Entries.Remove(Key);
				}

				MyModbusDevice.Entries.Add(this);
			}
		}

		#endregion CONSTRUCTORS

		#region METHODES

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRawValue(byte[] value, byte errorCode)
		{
			UpdateReceived = true;
			ModbusErrorCode = errorCode;
			// A nonzero error code keeps the previous RawValue, but UpdateReceived and
			// LastUpdateTime are still set, so a failed reply still counts as an update.
			if (ModbusErrorCode == 0)
				RawValue = value;

			LastUpdateTime = TimeMgr.CachedTickCount;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetRawValue(byte[] value, byte errorCode, CompasGlobals cg)
		{
			UpdateReceived = true;
			ModbusErrorCode = errorCode;
			if (ModbusErrorCode == 0)
			{
				RawValue = value;

				// Only these two addresses get a range check: the bytes are read in host byte
				// order as 64-bit for 20480 and 32-bit for 23316, then divided by 100, so value
				// must hold at least 8 or 4 bytes or BitConverter throws.
				if (RegisterAddress == 20480 || RegisterAddress == 23316)
				{
					float f = 0;
					if (RegisterAddress == 20480)
						f = System.BitConverter.ToUInt64(value, 0) / 100.0f;
					else if (RegisterAddress == 23316)
						f = System.BitConverter.ToUInt32(value, 0) / 100.0f;

					// Results outside 5..10000 are logged with a hex dump of every byte; e.g. a
					// raw count of 250 gives 2.5 and is reported, while RawValue has already been
					// stored either way.
					if ((f < 5) || (f > 10000))
					{
						string aStr = "";
						for (int i = 0; i < value.Length; i++)
						{
							aStr += value[i].ToString("X2");
						}

						string message = "ERROR - read at registry 0x" + RegisterAddress.ToString("X4") + " : " + f.ToString() + "  0x" + aStr;
						cg.Debug.DebugStringsExceptions.AddStringWithMs(message);
						cg.Debug.DebugRd.AddStringWithMs(message);
						cg.Debug.DebugRd.SaveToUserFlashWithDelay(cg, 5);
					}
				}
			}

			LastUpdateTime = TimeMgr.CachedTickCount;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public byte[] GetRawValue()
		{
			return RawValue;
		}

		/// <summary>
		/// Force a wait between requests
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ResetWaitTick()
		{
			NextTick = TimeMgr.CachedTickCount + RefreshTimeMs;
		}

		/// <summary>
		/// Ask for refresh soon
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AskRefreshSoonerAndInvalidate()
		{
			Valid = false;
			// Puts NextTick at the current tick instead of RefreshTimeMs ahead as ResetWaitTick
			// does, and clears Valid so the cached bytes read as stale.
			NextTick = TimeMgr.CachedTickCount;
		}

		/// <summary>
		/// Time elapsed between last request and now
		/// </summary>
		public int TimeMsSinceLastRequest
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return TimeMgr.CachedTickCount - LastRequestTime; }
		}

		/// <summary>
		/// Time elapsed between last update and now
		/// </summary>
		public int TimeMsSinceLastUpdate
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return TimeMgr.CachedTickCount - LastUpdateTime; }
		}

		public uint TimeSinceLastUpdateMs
		{
			// Same difference as TimeMsSinceLastUpdate, reinterpreted as unsigned, so a negative
			// int difference shows up as a very large value.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return (uint)(TimeMgr.CachedTickCount - LastUpdateTime); }
		}

		/// <summary>
		/// GetBytesRegisterAddress
		/// </summary>
		/// <param name="offset">The offset of the address register</param>
		/// <returns>The byte equivalent of the register address increased by offset</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public byte[] GetBytesRegisterAddress(ushort offset)
		{
			// The sum is truncated to 16 bits, so it wraps past 65535, and GetBytes emits host
			// byte order; e.g. address 0x0100 with offset 2 yields 0x0102, bytes 02 01 on a
			// little-endian host.
			return System.BitConverter.GetBytes((ushort)((int)RegisterAddress + (int)offset));
		}

		/// <summary>
		/// Returns the error code of the updating message
		/// </summary>
		public string ErrorCodeAsString
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Codes 1 to 8 follow the standard Modbus exception codes, and 0 means no error.
				// Code 238 maps to a time-out text, and any other code, including 5 and 7, reads
				// as unknown.
				switch (ModbusErrorCode)
				{
					case 0:
						return "";
					case 1:
						return "Illegal Function";
					case 2:
						return "Illegal Data Address";
					case 3:
						return "Illegal Data Value";
					case 4:
						return "Slave Device Failure";
					case 6:
						return "Slave Device Busy";
					case 8:
						return "Memory Parity Error";
					case 238:
						return "Time-out error";
					default:
						return "Unknown Code";
				}
			}
		}

		public virtual string GetString
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return System.Convert.ToString(RawValue); }
		}

		public virtual object GetObject
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return RawValue; }
		}

		public string ValueString
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetString; }
		}
		public object Obj
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetObject; }
		}
		public IStrPtr Key
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Because _key stays Empty, a new key string is built on every call; e.g. device 3
				// with register 100 gives "3:100", and MyModbusDevice must be non-null here.
				if (ReferenceEquals(_key, CStrGeneral.Empty))
				{
					return InternalStr.New(System.Convert.ToString(MyModbusDevice.DeviceAddress) + ":" + System.Convert.ToString(RegisterAddress));
				}
				return _key;
			}
		}

		#endregion METHODES
	}
}
