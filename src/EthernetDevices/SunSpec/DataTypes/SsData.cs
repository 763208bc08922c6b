/*
 * Holds typed views over raw 16-bit register words read from a SunSpec device, and turns them into
 * numbers or text for the entry and monitoring layers. SsData keeps the last words read,
 * timestamps for the last request and update, the unit and a name key. Each subclass decodes those
 * words in its own way. The numeric types can apply a power-of-ten scale taken from another
 * register or from a manual value. An unread value yields a sentinel, which shows as NaN or "N/A".
 */
using System;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Strings;


namespace ZalmeMex.EthernetDevices.SunSpec.DataTypes
{
	public abstract class SsData : IEntry, IRefresh
	{
		/// <summary>
		/// Writing this field directly skips the LastRead setter, so LastUpdateTime is not
		/// refreshed.
		/// </summary>
		public ushort[] _lastRead;
		public IStrPtr Name;
		public uint Position;
		/// <summary>
		/// Number of 16-bit words: the 16-bit types pass 1, the 32-bit types pass 2, and SsString
		/// takes it from the caller.
		/// </summary>
		public ushort Size;
		public ZalmeMex.Elements.SomeEnum.Unit SsUnits;
		public SsPerm Permission;
		/// <summary>
		/// Register whose signed value is the power-of-ten exponent; when set it overrides
		/// ManualScaleFactor.
		/// </summary>
		public SsInt16 ScaleFactor;
		/// <summary>
		/// Exponent used only when ScaleFactor is null; 0 then means no scaling.
		/// </summary>
		public int ManualScaleFactor;
		private int _lastRequestTime;
		private int _lastUpdateTime;

		public ushort[] LastRead
		{
			// Every assignment stamps the update time, including null, which also makes Valid
			// false.
			set
			{
				_lastRead = value;
				LastUpdateTime = CompasStaticVars.CachedTickCount;
			}
			get { return _lastRead; }
		}

		public int LastRequestTime
		{
			get { return _lastRequestTime; }
			set { _lastRequestTime = value; }
		}

		public int LastUpdateTime
		{
			get { return _lastUpdateTime; }
			set { _lastUpdateTime = value; }
		}

		public int TimeMsSinceLastRequest
		{
			get { return CompasStaticVars.CachedTickCount - LastRequestTime; }
		}

		public uint TimeMsSinceLastUpdate
		{
			// The int difference is cast to uint, so a negative difference becomes a very large
			// value rather than a negative one.
			get { return (uint)(CompasStaticVars.CachedTickCount - LastUpdateTime); }
		}

		/// <summary>
		/// Valid once a read brought the words.
		/// </summary>
		public bool Valid
		{
			get { return _lastRead != null; }
		}

		protected SsData(string name, uint position, ushort size, ZalmeMex.Elements.SomeEnum.Unit ssUnits,
		                 SsPerm ssPerm)
		{
			// Both stamps start at the creation tick, so the elapsed-time properties start near
			// zero before any read.
			_lastRequestTime = CompasStaticVars.CachedTickCount;
			_lastUpdateTime = CompasStaticVars.CachedTickCount;

			Name = InternalStr.New(name);
			Position = position;
			Size = size;
			SsUnits = ssUnits;
			Permission = ssPerm;
		}

		#region IEntry implementation

		public CollectionIEntry<IEntry> InList
		{
			// Write-only: assigning a collection adds this entry to it, and there is no getter.
			set { value.Add(this); }
		}

		public IStrPtr Key
		{
			get { return Name; }
		}

		public string ValueString
		{
			get { return GetString(); }
		}

		public string ValueStringWithUnit()
		{
			var val = GetString();
			// The unit abbreviation is left out when the unit is None or when the text equals "Not
			// Available".
			if (SsUnits == ZalmeMex.Elements.SomeEnum.Unit.None || val == "Not Available")
				return val;
			return val + " " + SomeEnum.UnitAbreviation(SsUnits);
		}


		public virtual object Obj
		{
			get { return LastRead; }
		}

		public EEntState EntState
		{
			get { return Valid ? EEntState.Valid : EEntState.Invalid; }
		}

		#endregion

		public ElementData AppendElementData(LinkableCollection col)
		{
			return new ElementData(col, Position, Name, col.Group, col.Subgroup, SsUnits, this,
			                       RecordMode.DisabledByDefault, "");
		}

		public abstract string GetString();
	}

	public class SsInt16 : SsData, IEntryInt
	{
		#region IEntryInt Members

		public SsInt16(string name, uint position, ZalmeMex.Elements.SomeEnum.Unit ssUnits, SsPerm ssPerm)
			: base(name, position, 1, ssUnits, ssPerm)
		{
		}

		/// <summary>
		/// Reinterprets the raw word as signed, so 0xFFFF gives -1; short.MinValue marks an unread
		/// value.
		/// </summary>
		public Int16 AsInt16
		{
			get
			{
				if (LastRead == null)
					return short.MinValue;
				return (Int16) LastRead[0];
			}
		}

		public float AsFloatWithScale
		{
			get
			{
				// A stored word of 0x8000 equals the sentinel and so also yields NaN.
				short endVal = AsInt16;
				if (endVal == short.MinValue)
					return float.NaN;
				float f = AsInt16;
				if (ScaleFactor != null || ManualScaleFactor != 0)
				{
					short sf = (short) ManualScaleFactor;
					// An unread ScaleFactor returns short.MinValue, which falls outside -3..3, so
					// the value comes back unscaled.
					if (ScaleFactor != null)
						sf = ScaleFactor.AsInt16;
					// Only exponents -3 to 3 are applied, and any other value returns f unchanged;
					// for example, raw 2305 with sf -1 gives 230.5.
					if (sf == -3)
						return f/1000;
					if (sf == -2)
						return f/100;
					if (sf == -1)
						return f/10;
					if (sf == 0)
						return f;
					if (sf == 1)
						return f*10;
					if (sf == 2)
						return f*100;
					if (sf == 3)
						return f*1000;
				}
				return f;
			}
		}

		public override string GetString()
		{
			return AsFloatWithScale.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public int Value
		{
			get { return AsInt16; }
		}

		public override object Obj
		{
			get { return AsFloatWithScale; }
		}

		#endregion
	}

	public class SsString : SsData, IEntryString
	{
		public SsString(string name, uint position, ushort size, SsPerm ssPerm)
			: base(name, position, size, ZalmeMex.Elements.SomeEnum.Unit.None, ssPerm)
		{
		}

		public string AsString
		{
			get
			{
				if (LastRead == null)
					return "N/A";
				string s = "";
				// Each word holds two characters, high byte first, and the first zero byte ends
				// the text; for example, words {0x4142, 0x4300} give "ABC".
				for (int i = 0; i < LastRead.Length; i++)
				{
					char c1 = (char) (LastRead[i] >> 8);
					char c2 = (char) (LastRead[i] & 0xFF);
					if (c1 == 0)
						break;
					s += c1;
					if (c2 == 0)
						break;
					s += c2;
				}
				return s;
			}
		}

		public override string GetString()
		{
			return AsString;
		}

		public string Value
		{
			get { return AsString; }
		}

		public override object Obj
		{
			get { return AsString; }
		}
	}

	public class SsUint16 : SsData, IEntryUInt
	{
		public SsUint16(string name, uint position, ZalmeMex.Elements.SomeEnum.Unit ssUnits, SsPerm ssPerm)
			: base(name, position, 1, ssUnits, ssPerm)
		{
		}

		public UInt16 AsUInt16
		{
			get
			{
				if (LastRead == null)
					return ushort.MaxValue;
				return LastRead[0];
			}
		}

		public float AsFloatWithScale
		{
			get
			{
				ushort endVal = AsUInt16;
				// A real reading of 0xFFFF equals the unread sentinel and so also gives NaN.
				if (endVal == ushort.MaxValue)
					return float.NaN;
				float f = AsUInt16;
				if (ScaleFactor != null || ManualScaleFactor != 0)
				{
					short sf = (short) ManualScaleFactor;
					if (ScaleFactor != null)
						sf = ScaleFactor.AsInt16;
					if (sf == -3)
						return f/1000;
					if (sf == -2)
						return f/100;
					if (sf == -1)
						return f/10;
					if (sf == 0)
						return f;
					if (sf == 1)
						return f*10;
					if (sf == 2)
						return f*100;
					if (sf == 3)
						return f*1000;
				}
				return f;
			}
		}

		public override string GetString()
		{
			return AsFloatWithScale.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public uint Value
		{
			get { return AsUInt16; }
		}

		public override object Obj
		{
			get { return AsFloatWithScale; }
		}
	}

	public class SsUint32 : SsData, IEntryUInt
	{
		#region IEntryUInt Members

		public SsUint32(string name, uint position, ZalmeMex.Elements.SomeEnum.Unit ssUnits, SsPerm ssPerm) :
			base(name, position, 2, ssUnits, ssPerm)
		{
		}

		public UInt32 AsUint32
		{
			get
			{
				if (LastRead == null)
					return uint.MaxValue;
				// Word 1 is the high half and word 0 the low half; for example, {0x0001, 0x0002}
				// gives 0x00020001 = 131073.
				return ((uint) LastRead[1] << 16) + LastRead[0];
			}
		}

		public override string GetString()
		{
			uint endVal = AsUint32;
			if (endVal == uint.MaxValue)
				return "N/A";
			if (SsUnits == ZalmeMex.Elements.SomeEnum.Unit.ADDR_U)
				return (LastRead[0] >> 8).ToString() + "." + (LastRead[0] & 0xFF) + "." + (LastRead[1] >> 8) + "." +
				       (LastRead[1] & 0xFF);
			return endVal.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public float AsFloatWithScale
		{
			get
			{
				uint endVal = AsUint32;
				if (endVal == uint.MaxValue)
					return float.NaN;
				float f = endVal;
				if (ScaleFactor != null || ManualScaleFactor != 0)
				{
					short sf = (short) ManualScaleFactor;
					if (ScaleFactor != null)
						sf = ScaleFactor.AsInt16;
					if (sf == -3)
						return f/1000;
					if (sf == -2)
						return f/100;
					if (sf == -1)
						return f/10;
					if (sf == 0)
						return f;
					if (sf == 1)
						return f*10;
					if (sf == 2)
						return f*100;
					if (sf == 3)
						return f*1000;
				}
				return f;
			}
		}

		public uint Value
		{
			get { return AsUint32; }
		}

		public override object Obj
		{
			get { return AsFloatWithScale; }
		}

		#endregion
	}

	public class SsInt32Msb : SsData, IEntryInt
	{
		#region IEntryInt Members

		public SsInt32Msb(string name, uint position, ZalmeMex.Elements.SomeEnum.Unit ssUnits, SsPerm ssPerm) :
			base(name, position, 2, ssUnits, ssPerm)
		{
		}

		public Int32 AsInt32
		{
			get
			{
				if (LastRead == null)
					return int.MinValue;
				// Word 0 is the high half. The shift runs in int, so {0xFFFF, 0xFFFE} gives -65536
				// + 65534 = -2, and {0x8000, 0x0000} equals the unread sentinel.
				return (LastRead[0] << 16) + LastRead[1];
			}
		}

		public float AsFloatWithScale
		{
			get
			{
				Int32 endVal = AsInt32;
				if (endVal == int.MinValue)
					return float.NaN;
				float f = endVal;
				if (ScaleFactor != null || ManualScaleFactor != 0)
				{
					short sf = (short) ManualScaleFactor;
					if (ScaleFactor != null)
						sf = ScaleFactor.AsInt16;
					if (sf == -3)
						return f/1000;
					if (sf == -2)
						return f/100;
					if (sf == -1)
						return f/10;
					if (sf == 0)
						return f;
					if (sf == 1)
						return f*10;
					if (sf == 2)
						return f*100;
					if (sf == 3)
						return f*1000;
				}
				return f;
			}
		}

		public override string GetString()
		{
			return AsFloatWithScale.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public int Value
		{
			get { return AsInt32; }
		}

		public override object Obj
		{
			get { return AsFloatWithScale; }
		}

		#endregion
	}
}
