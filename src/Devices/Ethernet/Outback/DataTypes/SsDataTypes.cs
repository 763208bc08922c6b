/*
 * Typed views over raw 16-bit words read from a device. SsData keeps each entry's name, position,
 * word count, units and permission, plus the words from the last read; setting those words records
 * the time of the update. Each subclass decodes the words in its own way: as a signed or unsigned
 * 16-bit value, a 32-bit value, or packed characters. The numeric types scale by a power of ten,
 * taken from another SsInt16 entry (ScaleFactor) or else from ManualScaleFactor. GetString and Obj
 * feed ValueString, ValueStringWithUnit and the ElementData built by AppendElementData, and a
 * missing read shows as NaN or "N/A".
 */
using System.Globalization;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Devices.Ethernet.Outback.DataTypes
{
  public abstract class SsData : IEntryK
  {
    public IStrPtr Name;

    /// <summary>
    /// Position of the first word on the device; AppendElementData passes it on to the ElementData
    /// it builds.
    /// </summary>
    public uint Position;

    /// <summary>
    /// Number of 16-bit words the value occupies: 1 for the 16-bit types, 2 for the 32-bit types,
    /// and a size the caller chooses for SsString.
    /// </summary>
    public ushort Size;

    public SomeEnum.Unit SsUnits;

    public SsPerm Permission;

    /// <summary>
    /// When set, its decoded value is the power-of-ten exponent used by AsFloatWithScale, and
    /// ManualScaleFactor is then ignored.
    /// </summary>
    public SsInt16 ScaleFactor;

    /// <summary>
    /// Exponent used only while ScaleFactor is null; it is cast to short first, and a value of 0
    /// with no ScaleFactor means no scaling at all.
    /// </summary>
    public int ManualScaleFactor;

    /// <summary>
    /// Stays null until the first read arrives; each decoder maps null to its own missing-value
    /// sentinel.
    /// </summary>
    private ushort[] _lastRead;

    private int _lastRequestTime;

    private int _lastUpdateTime;

    public abstract string GetString();

    public ushort[] LastRead
    {
      get { return _lastRead; }
      // Every assignment restamps LastUpdateTime, even an assignment of null, so
      // TimeMsSinceLastUpdate counts from the most recent assignment.
      set
      {
        _lastRead = value;
        LastUpdateTime = TimeMgr.CachedTickCount;
      }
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

    public uint TimeMsSinceLastRequest
    {
      get { return TimeMgr.TimeMsSinceTick(LastRequestTime); }
    }

    public uint TimeMsSinceLastUpdate
    {
      get { return TimeMgr.TimeMsSinceTick(LastUpdateTime); }
    }

    public bool Valid
    {
      get { return true; }
    }

    public EEntState EntState
    {
      get { return Valid ? EEntState.Valid : EEntState.Invalid; }
    }

    protected SsData(string name, uint position, ushort size, SomeEnum.Unit ssUnits, SsPerm ssPerm)
    {
      // Both timestamps start at construction, so the elapsed-time properties already give
      // sensible values before any request or read.
      LastRequestTime = TimeMgr.CachedTickCount;
      LastUpdateTime = TimeMgr.CachedTickCount;
      Name = InternalStr.New(name);
      Position = position;
      Size = size;
      SsUnits = ssUnits;
      Permission = ssPerm;
    }

    /// <summary>
    /// Write-only: assigning a collection adds this entry to it, which lets an object initializer
    /// register the entry.
    /// </summary>
    public CollectionIEntry<IEntryK> InList
    {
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

    /// <summary>
    /// Example: "12.5" with a unit set becomes "12.5", a space, then the unit's abbreviation. With
    /// no unit, or for "Not Available", the text is returned unchanged.
    /// </summary>
    public string ValueStringWithUnit()
    {
      var sRet = GetString();
      if ((SsUnits == SomeEnum.Unit.None)
        || (sRet == "Not Available")) return sRet;
      return sRet + " " + SomeEnum.UnitAbreviation(SsUnits);
    }

    /// <summary>
    /// The base returns the raw words; the numeric subclasses override it with the scaled float and
    /// SsString with the decoded text.
    /// </summary>
    public virtual object Obj
    {
      get { return LastRead; }
    }

    public ElementData AppendElementData(LinkableCollection col)
    {
      // The new element takes the collection's group and subgroup, and recording is disabled by
      // default.
      return new ElementData(col, Position, Name, col.Group, col.Subgroup,
        SsUnits, this, RecordMode.DisabledByDefault, "");
    }
  }

  public class SsInt16 : SsData, IEntryInt
  {
    public SsInt16(string name, uint position, SomeEnum.Unit ssUnits, SsPerm ssPerm)
      : base(name, position, 1, ssUnits, ssPerm)
    {
    }

    public short AsInt16
    {
      // The raw word is reinterpreted as signed, so 0xFFFE reads as -2; short.MinValue stands for
      // no read.
      get { return (LastRead == null) ? short.MinValue : (short)LastRead[0]; }
    }

    public float AsFloatWithScale
    {
      get
      {
        var iVal = AsInt16;
        // short.MinValue, whether it comes from a null read or from a raw 0x8000, produces NaN.
        if (iVal == short.MinValue) return float.NaN;
        var v = (float)AsInt16;
        // Exponents outside -3..3 fall through and return the unscaled value. Example: raw 1234
        // with exponent -2 gives 12.34.
        if ((ScaleFactor != null) || (ManualScaleFactor != 0))
        {
          var i16Sf = (short)ManualScaleFactor;
          if (ScaleFactor != null) i16Sf = ScaleFactor.AsInt16;
          if (i16Sf == -3) return v / 1000.0f;
          if (i16Sf == -2) return v / 100.0f;
          if (i16Sf == -1) return v / 10.0f;
          if (i16Sf == 0) return v;
          if (i16Sf == 1) return v * 10.0f;
          if (i16Sf == 2) return v * 100.0f;
          if (i16Sf == 3) return v * 1000.0f;
        }
        return v;
      }
    }

    public override string GetString()
    {
      // Invariant culture always gives a '.' decimal separator, and NaN is written as "NaN".
      return AsFloatWithScale.ToString(CultureInfo.InvariantCulture);
    }

    public int Value
    {
      get { return AsInt16; }
    }

    public override object Obj
    {
      get { return AsFloatWithScale; }
    }
  }

  public class SsInt32Msb : SsData, IEntryInt
  {
    public SsInt32Msb(string name, uint position, SomeEnum.Unit ssUnits, SsPerm ssPerm)
      : base(name, position, 2, ssUnits, ssPerm)
    {
    }

    public int AsInt32
    {
      // The first word is the high half, so {0x0001, 0x0002} gives 65538; int.MinValue stands for
      // no read.
      get { return (LastRead == null) ? int.MinValue : (LastRead[0] << 16) + LastRead[1]; }
    }

    public float AsFloatWithScale
    {
      get
      {
        var iVal = AsInt32;
        if (iVal == int.MinValue) return float.NaN;
        var v = (float)iVal;
        // Uses the same exponent rules as SsInt16: ScaleFactor first, otherwise ManualScaleFactor,
        // and only -3..3 take effect.
        if ((ScaleFactor != null) || (ManualScaleFactor != 0))
        {
          var i16Sf = (short)ManualScaleFactor;
          if (ScaleFactor != null) i16Sf = ScaleFactor.AsInt16;
          if (i16Sf == -3) return v / 1000.0f;
          if (i16Sf == -2) return v / 100.0f;
          if (i16Sf == -1) return v / 10.0f;
          if (i16Sf == 0) return v;
          if (i16Sf == 1) return v * 10.0f;
          if (i16Sf == 2) return v * 100.0f;
          if (i16Sf == 3) return v * 1000.0f;
        }
        return v;
      }
    }

    public override string GetString()
    {
      return AsFloatWithScale.ToString(CultureInfo.InvariantCulture);
    }

    public int Value
    {
      get { return AsInt32; }
    }

    public override object Obj
    {
      get { return AsFloatWithScale; }
    }
  }

  public class SsString : SsData, IEntryString
  {
    public SsString(string name, uint position, ushort size, SsPerm ssPerm)
      : base(name, position, size, SomeEnum.Unit.None, ssPerm)
    {
    }

    public string AsString
    {
      get
      {
        // Each word holds two characters, high byte first, and decoding stops at the first zero
        // byte. Example: {0x4142, 0x4300} gives "ABC".
        if (LastRead == null) return "N/A";
        var str = "";
        for (var ixU16 = 0; ixU16 < LastRead.Length; ixU16++)
        {
          var ch1 = (char)(LastRead[ixU16] >> 8);
          var ch2 = (char)(LastRead[ixU16] & 0xFF);
          if (ch1 == 0) break;
          str = str + ch1;
          if (ch2 == 0) break;
          str = str + ch2;
        }
        return str;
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

  public class SsUint16 : SsData, IEntryUIntK
  {
    public SsUint16(string name, uint position, SomeEnum.Unit ssUnits, SsPerm ssPerm)
      : base(name, position, 1, ssUnits, ssPerm)
    {
    }

    public ushort AsUInt16
    {
      // ushort.MaxValue stands for no read, so a raw 0xFFFF also becomes NaN in AsFloatWithScale.
      get { return (LastRead == null) ? ushort.MaxValue : LastRead[0]; }
    }

    public float AsFloatWithScale
    {
      get
      {
        var iVal = AsUInt16;
        if (iVal == ushort.MaxValue) return float.NaN;
        var v = (float)AsUInt16;
        if ((ScaleFactor != null) || (ManualScaleFactor != 0))
        {
          var i16Sf = (short)ManualScaleFactor;
          if (ScaleFactor != null) i16Sf = ScaleFactor.AsInt16;
          if (i16Sf == -3) return v / 1000.0f;
          if (i16Sf == -2) return v / 100.0f;
          if (i16Sf == -1) return v / 10.0f;
          if (i16Sf == 0) return v;
          if (i16Sf == 1) return v * 10.0f;
          if (i16Sf == 2) return v * 100.0f;
          if (i16Sf == 3) return v * 1000.0f;
        }
        return v;
      }
    }

    public override string GetString()
    {
      return AsFloatWithScale.ToString(CultureInfo.InvariantCulture);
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

  public class SsUint32 : SsData, IEntryUIntK
  {
    public SsUint32(string name, uint position, SomeEnum.Unit ssUnits, SsPerm ssPerm)
      : base(name, position, 2, ssUnits, ssPerm)
    {
    }

    public uint AsUint32
    {
      // Here the second word is the high half: {0x0002, 0x0001} gives 0x00010002, which is 65538.
      get { return (LastRead == null) ? uint.MaxValue : ((uint)LastRead[1] << 16) + LastRead[0]; }
    }

    public override string GetString()
    {
      var ret = AsUint32;
      // uint.MaxValue, whether from no read or from all-ones words, is printed as "N/A".
      if (ret == uint.MaxValue) return "N/A";
      // Address units print the four bytes dotted, word 0 first and high byte first: {0xC0A8,
      // 0x0001} gives 192.168.0.1.
      if (SsUnits == SomeEnum.Unit.ADDR_U)
        return (LastRead[0] >> 8).ToString(CultureInfo.InvariantCulture) + "."
          + (LastRead[0] & 0xFF).ToString(CultureInfo.InvariantCulture) + "."
          + (LastRead[1] >> 8).ToString(CultureInfo.InvariantCulture) + "."
          + (LastRead[1] & 0xFF).ToString(CultureInfo.InvariantCulture);
      return ret.ToString(CultureInfo.InvariantCulture);
    }

    public float AsFloatWithScale
    {
      get
      {
        var iVal = AsUint32;
        if (iVal == uint.MaxValue) return float.NaN;
        var v = (float)iVal;
        if ((ScaleFactor != null) || (ManualScaleFactor != 0))
        {
          var i16Sf = (short)ManualScaleFactor;
          if (ScaleFactor != null) i16Sf = ScaleFactor.AsInt16;
          if (i16Sf == -3) return v / 1000.0f;
          if (i16Sf == -2) return v / 100.0f;
          if (i16Sf == -1) return v / 10.0f;
          if (i16Sf == 0) return v;
          if (i16Sf == 1) return v * 10.0f;
          if (i16Sf == 2) return v * 100.0f;
          if (i16Sf == 3) return v * 1000.0f;
        }
        return v;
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
  }
}
