using System;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.ModbusMaster
{
	/// <summary>
	/// A register entry as a Modbus master polls it: SizeWords registers from RegisterAddress.
	/// </summary>
	public interface IModbusUShortRegEntry
	{
		ModbusTable ModbusTable { get; }

		ushort RegisterAddress { get; }

		byte SizeWords { get; }

		uint ModbusKey { get; }

		void SetRawValue(byte[] value, byte errorCode);

		byte[] GetRawValue();
	}

	/// <summary>
	/// Base of the register entries of a Modbus table: the entry's bytes are the table's bytes at
	/// its address (two per register, high byte first), or its own when the table does not cover
	/// it. Subclasses turn them into a number or a text.
	/// </summary>
	public abstract class ModbusUShortRegEntry : IModbusUShortRegEntry, IEntryK, IEntry, IKey, IRefresh
	{
		private readonly ModbusTable _modbusTable;
		private readonly ushort _registerAddress;
		private readonly byte _sizeWords;
		private byte[] _ownBytes;
		private int _ownLastUpdateTime;
		private bool _ownValid;
		private IStrPtr _key;

		/// <summary>
		/// Modbus error code of the last update (0: none).
		/// </summary>
		public byte ModbusErrorCode;

		/// <summary>
		/// How often the entry is to be read, for the drivers that poll entry by entry.
		/// </summary>
		public int RefreshTimeMs;

		protected ModbusUShortRegEntry(ModbusTable modbusTable, ushort aRegisterAddress, byte numWords)
		{
			_modbusTable = modbusTable;
			_registerAddress = aRegisterAddress;
			_sizeWords = numWords;
			_ownBytes = new byte[numWords * 2];
			_ownLastUpdateTime = TimeMgr.CachedTickCount - 24 * 60 * 60 * 1000;
			RefreshTimeMs = modbusTable != null ? (int)modbusTable.RefreshMs : 0;
		}

		public ModbusTable ModbusTable
		{
			get { return _modbusTable; }
		}

		public ushort RegisterAddress
		{
			get { return _registerAddress; }
		}

		public byte SizeWords
		{
			get { return _sizeWords; }
		}

		/// <summary>
		/// 30000 + address for input registers, 40000 + address for holding registers.
		/// </summary>
		public abstract uint ModbusKey { get; }

		public abstract string GetString { get; }

		public abstract object GetObject { get; }

		/// <summary>
		/// Index of the entry's first byte in the table's bytes, or -1 when the table does not
		/// hold the whole entry.
		/// </summary>
		private int TableOffset
		{
			get
			{
				if (_modbusTable == null || _modbusTable.Bytes == null || _registerAddress < _modbusTable.StartAddress)
				{
					return -1;
				}
				int offset = (_registerAddress - _modbusTable.StartAddress) * 2;
				return offset + _sizeWords * 2 <= _modbusTable.Bytes.Length ? offset : -1;
			}
		}

		/// <summary>
		/// A copy of the entry's bytes; setting it writes them where they are read from.
		/// </summary>
		public byte[] RawValue
		{
			get
			{
				int offset = TableOffset;
				if (offset < 0)
				{
					return (byte[])_ownBytes.Clone();
				}
				var bytes = new byte[_sizeWords * 2];
				Array.Copy(_modbusTable.Bytes, offset, bytes, 0, bytes.Length);
				return bytes;
			}
			set
			{
				int offset = TableOffset;
				if (offset >= 0 && value != null && value.Length == _sizeWords * 2)
				{
					Array.Copy(value, 0, _modbusTable.Bytes, offset, value.Length);
				}
				_ownBytes = value ?? new byte[0];
			}
		}

		public byte[] GetRawValue()
		{
			return RawValue;
		}

		/// <summary>
		/// Takes the bytes a read brought; with an error code the last good bytes stay.
		/// </summary>
		public void SetRawValue(byte[] value, byte errorCode)
		{
			ModbusErrorCode = errorCode;
			_ownLastUpdateTime = TimeMgr.CachedTickCount;
			if (errorCode != 0)
			{
				return;
			}
			RawValue = value;
			_ownValid = true;
		}

		public void SetRawValue(byte[] value, byte errorCode, CompasGlobals compasGlobals)
		{
			SetRawValue(value, errorCode);
		}

		/// <summary>
		/// The two bytes (high first) of the register address plus offsetWords.
		/// </summary>
		public byte[] GetBytesRegisterAddress(ushort offsetWords)
		{
			var address = (ushort)(_registerAddress + offsetWords);
			return new[] { (byte)(address >> 8), (byte)(address & 0xFF) };
		}

		#region IEntry, IKey, IRefresh

		public IStrPtr Key
		{
			get { return _key ?? (_key = InternalStr.New(ModbusKey.ToString(StringMgr.TheCultureInfo))); }
		}

		public string ValueString
		{
			get { return GetString; }
		}

		public object Obj
		{
			get { return GetObject; }
		}

		public EEntState EntState
		{
			get { return Valid ? EEntState.Valid : EEntState.Unknown; }
		}

		/// <summary>
		/// The later of the table's update and the entry's own.
		/// </summary>
		public int LastUpdateTime
		{
			get
			{
				if (_modbusTable == null || _ownLastUpdateTime - _modbusTable.LastUpdateTime > 0)
				{
					return _ownLastUpdateTime;
				}
				return _modbusTable.LastUpdateTime;
			}
		}

		public uint TimeMsSinceLastUpdate
		{
			get { return TimeMgr.TimeMsSinceTick(LastUpdateTime); }
		}

		public bool Valid
		{
			get { return _ownValid || (_modbusTable != null && _modbusTable.Valid); }
		}

		#endregion
	}
}
