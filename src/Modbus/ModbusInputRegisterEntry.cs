namespace ZalmeMex.Modbus;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Helpers;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;

/// <summary>
///     Entry interface for the modbus input register. This interface contains all common information for the entry.
/// </summary>
/// <remarks>This is used as dependy injection that is contained in the ElementModbus class.</remarks>
public abstract class ModbusInputRegisterEntry : CountObject, IEntry, IRefresh
{
    #region Properties
    /// <inheritdoc />
    /// <summary>
    ///     Get the string representation of the value of this RegisterEntry.
    /// </summary>
    public virtual string GetString
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return Convert.ToString(RawValue); }
    }
    /// <inheritdoc />
    /// <summary>
    ///     Get an Object representation of the value of this RegisterEntry (for IEntry mostly).
    /// </summary>
    public virtual object GetObject { [MethodImpl(MethodImplOptions.NoInlining)] get { return RawValue; } }
    /// <summary>
    ///     Set the raw value of this entry.
    /// </summary>
    /// <param name="value">New value taken from the modbus master.</param>
    /// <param name="errorCode">New error code obtained.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetRawValue(byte[] value, byte errorCode)
    {
        // Marks that an answer arrived; LastUpdateTime is stamped after the value and error code
        // are stored, so a reader that sees the new time also sees the new data.
        UpdateReceived = true;
        ModbusErrorCode = errorCode;
        // The array is stored by reference, not copied, so the caller must not reuse the buffer it
        // passed in.
        RawValue = value;
        LastUpdateTime = CompasStaticVars.CachedTickCount;
    }

    /// <summary>
    ///     Get the raw value of this entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] GetRawValue()
    {
        return RawValue;
    }

    /// <summary>
    ///     Reset the tick counter for the scheduling of the request, the time to wait until the next one is reset.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetWaitTick()
    {
        // Tick values are int milliseconds and may wrap; the sum is left to overflow like the tick
        // count itself, so later comparisons should use differences rather than absolute values.
        NextTick = CompasStaticVars.CachedTickCount + RefreshTimeMs;
    }

    /// <summary>
    ///     Reset the last update time and ask for a new request asap.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AskRefreshSoonerAndInvalidate()
    {
        // Clearing Valid before moving NextTick to now makes the entry due on the next scheduling
        // pass, and its old value is no longer trusted.
        Valid = false;
        NextTick = CompasStaticVars.CachedTickCount;
    }

    /// <summary>
    ///     Get the time in ms since the last request was made.
    /// </summary>
    public int TimeMsSinceLastRequest
    {
        // The subtraction stays correct across a tick-count wrap as long as less than about 24.8
        // days (int.MaxValue ms) have passed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return CompasStaticVars.CachedTickCount - LastRequestTime; }
    }

    /// <summary>
    ///     Get the time in ms since the last update was received.
    /// </summary>
    public uint TimeMsSinceLastUpdate
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return (uint)(CompasStaticVars.CachedTickCount - LastUpdateTime); }
    }

    /// <summary>
    ///     Get the time (ms) elapsed since the last successful refresh (refresh time)
    /// </summary>
    public uint TimeSinceLastUpdateMs
    {
        // Same difference as TimeMsSinceLastUpdate, cast to uint; a negative difference becomes a
        // large number instead of a negative one, e.g. -5 becomes 4294967291.
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return (uint)(CompasStaticVars.CachedTickCount - LastUpdateTime); }
    }
    #endregion
    /// <summary>
    ///     Get the complete register address including the offset given. This is a raw conversion to two bytes in a format
    ///     deduced by the architecture.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] GetBytesRegisterAddress(ushort offset)
    {
        // The sum is truncated to 16 bits, so 0xFFFF plus offset 2 becomes 1. BitConverter uses
        // the machine byte order, which is little-endian on usual targets, so 0x1234 becomes
        // {0x34, 0x12}. The master must swap the bytes if it needs big-endian Modbus order.
        return BitConverter.GetBytes((ushort)(RegisterAddress + offset));
    }
    /// <summary>
    ///     Get a modbus complient string of the Modbus error code
    /// </summary>
    public string ErrorCodeAsString
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            switch (ModbusErrorCode)
            {
                case 0:
                    // Zero means no error, so an empty string is returned and nothing is shown.
                    return "";
                case 1:
                    return "Illegal Function";
                case 2:
                    return "Illegal Data Address";
                case 3:
                    return "Illegal Data Value";
                case 4:
                    return "Slave Device Failure";
                case 0x06:
                    return "Slave Device Busy";
                case 0x08:
                    return "Memory Parity Error";
                case 0xEE:
                    // 0xEE is not a standard Modbus exception code. It is the value this code maps
                    // to a time-out.
                    return "Time-out error";
                default:
                    return "Unknown Code";
            }
        }
    }
    /// <summary>
    ///     The time at which the last request was made by RequestPending.
    /// </summary>
    public int LastRequestTime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

    /// <summary>
    ///     The time at which the entry has been updated (received good answer to the request).
    /// </summary>
    public int LastUpdateTime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

    /// <summary>
    ///     Value as string
    /// </summary>
    public string ValueString { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetString; } }

    /// <summary>
    ///     Valid once a read brought the value.
    /// </summary>
    public EEntState EntState { get { return Valid ? EEntState.Valid : EEntState.Invalid; } }

    /// <summary>
    ///     Value as object
    /// </summary>
    public object Obj { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetObject; } }

    /// <summary>
    ///     An id given to the entry by the element itself (name). Ex: "HRpm"
    /// </summary>
    public ZalmeMex.Features.Strings.IStrPtr Key
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // With no name given, a key is built from the decimal device and register addresses
            // joined together, e.g. device 1 and register 23 give "123". This can collide with
            // device 12 and register 3. A new string is made on every call.
            if (_key == ZalmeMex.Strings.CStr.Gen.Empty) return ZalmeMex.Features.Strings.InternalStr.New(Convert.ToString(DeviceAddress) + Convert.ToString(RegisterAddress));
            return _key;
        }
    }

    #region member variables
    /// <summary>
    ///     The modbus error code that may be contained in the status of the entry.
    /// </summary>
    public byte ModbusErrorCode;
    #endregion
    /// <summary>
    ///     The device address of the slave device at which this entry is submitted to.
    /// </summary>
    public byte DeviceAddress;
    /// <summary>
    ///     The address of the register, in the remote device.
    /// </summary>
    public ushort RegisterAddress;

    /// <summary>
    ///     Length in the modus of the entry in 16 bit words. This effectively restrict the data to 16 bit words.
    /// </summary>
    public byte Length;
    /// <summary>
    ///     If the byte is Zero, this entry will be requested by the modbus master operational state. Otherwise the value is
    ///     only updated on demand, setting this byte to a non zero value.
    /// </summary>
    /// <remarks>
    ///     This value helps reducing requests requirement, and preventing the modbus slave being loaded by request that
    ///     are useless.
    /// </remarks>
    public byte ListForUpdate;

    public string FormatString;
    public bool UpdateReceived;
    /// <summary>
    ///     Is the value valid?
    /// </summary>
    public bool Valid { get; set; }

    /// <summary>
    ///     The refresh time for this entry in ms.
    /// </summary>
    public int RefreshTimeMs;
    /// <summary>
    ///     The tick count for the next scheduling.
    /// </summary>
    public int NextTick;

    /// <summary>
    ///     An id given to the entry by the element itself (name). Ex: "HRpm"
    /// </summary>
    private readonly ZalmeMex.Features.Strings.IStrPtr _key;
    /// <summary>
    ///     A representation of the raw value of the entry. This must be converted to the appropriate user type.
    /// </summary>
    public byte[] RawValue;

    /// <summary>
    ///     Constructor for a register entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected ModbusInputRegisterEntry(byte adeviceAddress, ushort aRegisterAddress, byte aLength,
        byte aListForUpdate, int aRefreshTimeMilliseconds)
    {
        _key = ZalmeMex.Strings.CStr.Gen.Empty;

        DeviceAddress = adeviceAddress;
        RegisterAddress = aRegisterAddress;
        Length = aLength;
        ListForUpdate = aListForUpdate;

        // The buffer holds Length 16-bit words, so it is two bytes per word: Length 3 gives 6
        // bytes. Length 0 gives an empty array.
        RawValue = new byte[aLength * 2];
        // Default format used by the float entry to display two decimals.
        FormatString = "F2";

        UpdateReceived = false;
        RefreshTimeMs = aRefreshTimeMilliseconds;
        // NextTick is set to now so the first request is due at once.
        NextTick = CompasStaticVars.CachedTickCount;

        // Setting both times back by the refresh period plus one extra second makes the entry look
        // overdue, so it is requested and treated as stale immediately.
        LastRequestTime = CompasStaticVars.CachedTickCount - aRefreshTimeMilliseconds - 1000; //Update immédiat
        LastUpdateTime = CompasStaticVars.CachedTickCount - aRefreshTimeMilliseconds - 1000; //Update immédiat
    }
}
/// <summary>
///     Entry interface for the modbus input register. This interface contains all common information for the entry.
/// </summary>
/// <remarks>This is used as dependy injection that is contained in the ElementModbus class.</remarks>
public class ModbusInputRegisterEntryText : ModbusInputRegisterEntry
{
    #region Properties
    /// <summary>
    /// The value interpreted as an ASCII string.
    /// </summary>
    public string Value
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            switch (_encodageType)
            {
                case SomeEnum.Encoding.UTF8r:
                    // The "r" encodings decode the bytes in the order received. Trailing NUL
                    // padding is removed before whitespace is trimmed.
                    return Encoding.UTF8.GetString(RawValue, 0, RawValue.Length).TrimEnd('\x0').Trim();
                case SomeEnum.Encoding.UTF8:
                    {
                        // The copy is reversed instead of RawValue, so the stored bytes keep the
                        // order received. Reversing the whole buffer also reverses the character
                        // order, not only the bytes inside each word.
                        var rawValueCopy = new byte[RawValue.Length];
                        Array.Copy(RawValue, rawValueCopy, RawValue.Length);
                        Array.Reverse(rawValueCopy);
                        return Encoding.UTF8.GetString(rawValueCopy, 0, RawValue.Length).TrimEnd('\x0').Trim();
                    }
                case SomeEnum.Encoding.ASCIIr:
                    return Encoding.ASCII.GetString(RawValue, 0, RawValue.Length).TrimEnd('\x0').Trim();
                case SomeEnum.Encoding.ASCII:
                    {
                        var rawValueCopy = new byte[RawValue.Length];
                        Array.Copy(RawValue, rawValueCopy, RawValue.Length);
                        Array.Reverse(rawValueCopy);
                        return Encoding.ASCII.GetString(rawValueCopy, 0, RawValue.Length).TrimEnd('\x0').Trim();
                    }
                case SomeEnum.Encoding.Serial_XdYdZZZ:
                    // The serial is read as an unsigned integer and its decimal digits are split
                    // 1.1.3. For example, 12345 gives "1.2.345". Digits after the fifth are
                    // dropped.
                    var serialNumber = SomeDelegatesBytes.UintNothing.GetDelegate(RawValue);
                    var serialText = serialNumber.ToString();
                    // Fewer than five digits would make Substring throw, so a placeholder is
                    // returned instead.
                    return serialText.Length < 5 ? "0.0.000" : serialText.Substring(0, 1) + "." + serialText.Substring(1, 1) + "." + serialText.Substring(2, 3);

                default:
                    // An unsupported encoding shows this text instead of throwing an exception.
                    return "Wrong encodage selected";
            }
        }
    }
    /// <inheritdoc />
    /// <summary>
    ///     Get the string representation of the value of this RegisterEntry.
    /// </summary>
    public override string GetString { [MethodImpl(MethodImplOptions.NoInlining)] get { return Value; } }
    #endregion
    /// <inheritdoc />
    /// <summary>
    ///     Get an Object representation of the value of this RegisterEntry (for IEntry mostly).
    /// </summary>
    public override object GetObject { [MethodImpl(MethodImplOptions.NoInlining)] get { return Value; } }
    private readonly SomeEnum.Encoding _encodageType;
    /// <summary>
    ///     Constructor for Text entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ModbusInputRegisterEntryText(byte adeviceAddress, ushort aRegisterAddress, byte aLength,
                                        byte aListForUpdate, int aRefreshTimeMilliseconds, SomeEnum.Encoding aencodageType) :
        base(adeviceAddress, aRegisterAddress, aLength, aListForUpdate, aRefreshTimeMilliseconds)
    {
        _encodageType = aencodageType;
    }
    /// <summary>
    ///  deineable when the object string is called
    /// </summary>
    /// <returns>Value of the object</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        return Value;
    }
}

/// <summary>
///     Entry interface for the modbus input register. This interface contains all common information for the entry.
/// </summary>
/// <remarks>This is used as dependy injection that is contained in the ElementModbus class.</remarks>
public class ModbusInputRegisterEntryUint : ModbusInputRegisterEntry
{
    #region Properties
    /// <summary>
    ///     The value interpreted as a uint.
    /// </summary>
    public float Value
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return OnGetSetDelegate.GetDelegate != null ? OnGetSetDelegate.GetDelegate(RawValue) : 0; }
    }
    /// <inheritdoc />
    /// <summary>
    ///     Get the string representation of the value of this RegisterEntry.
    /// </summary>
    public override string GetString
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return Value.ToString(CompasStaticVars.TheNumberFormat); }
    }
    #endregion
    /// <inheritdoc />
    /// <summary>
    ///     Get an Object representation of the value of this RegisterEntry (for IEntry mostly).
    /// </summary>
    public override object GetObject { [MethodImpl(MethodImplOptions.NoInlining)] get { return Value; } }
    public SomeDelegatesBytes.UintDelegate OnGetSetDelegate;
    /// <summary>
    ///     Constructor for Uint entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ModbusInputRegisterEntryUint(byte adeviceAddress, ushort aRegisterAddress, byte aLength, byte aListForUpdate, int aRefreshTimeMilliseconds,
                                        SomeDelegatesBytes.UintDelegate anOnGetSet) :
        base(adeviceAddress, aRegisterAddress, aLength, aListForUpdate, aRefreshTimeMilliseconds)
    {
        OnGetSetDelegate = anOnGetSet;
    }
    /// <summary>
    ///  deineable when the object string is called
    /// </summary>
    /// <returns>Value of the object</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        return Value.ToString(CompasStaticVars.TheNumberFormat);
    }
}

/// <summary>
///     Entry interface for the modbus input register. This interface contains all common information for the entry.
/// </summary>
/// <remarks>This is used as dependy injection that is contained in the ElementModbus class.</remarks>
public class ModbusInputRegisterEntryFloat : ModbusInputRegisterEntry
{
    #region Properties
    /// <summary>
    ///     The value interpreted as a float.
    /// </summary>
    public float Value
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return OnGetSetDelegate.GetDelegate != null ? OnGetSetDelegate.GetDelegate(RawValue) : 0f; }
    }
    /// <inheritdoc />
    /// <summary>
    ///     Get the string representation of the value of this RegisterEntry.
    /// </summary>
    public override string GetString
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return Value.ToString(FormatString, CompasStaticVars.TheNumberFormat); }
    }
    #endregion
    /// <inheritdoc />
    /// <summary>
    ///     Get an Object representation of the value of this RegisterEntry (for IEntry mostly).
    /// </summary>
    public override object GetObject { [MethodImpl(MethodImplOptions.NoInlining)] get { return Value; } }
    public SomeDelegatesBytes.FloatDelegate OnGetSetDelegate;
    /// <summary>
    ///     Constructor for Float entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ModbusInputRegisterEntryFloat(byte adeviceAddress, ushort aRegisterAddress, byte aLength, byte aListForUpdate, int aRefreshTimeMilliseconds,
                                         SomeDelegatesBytes.FloatDelegate anOnGetSet) :
        base(adeviceAddress, aRegisterAddress, aLength, aListForUpdate, aRefreshTimeMilliseconds)
    {
        OnGetSetDelegate = anOnGetSet;
    }
    /// <summary>
    /// To make the calculated value available to classes implementing IEntryFloat.
    /// </summary>
    public float ObjFloat { [MethodImpl(MethodImplOptions.NoInlining)] get { return Value; } }
}
