/*
 * Defines value entries that expose a value as a display string, as a boxed object and as an entry
 * state. Some store their value (bool, float, DateTime), some read it through delegates given at
 * construction, and the keyed variants add themselves to a device's Entries list when a device is
 * passed. The UpdateFrom methods copy a source entry's state and take its value only when that
 * state is Valid, so an invalid source keeps the last value. Writable variants parse a string
 * within min/max bounds and report a SetValueCode, and some add a pre-check delegate or a change
 * callback.
 */
using System;
using ZalmeMex.Elements;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Optimization;
using ZalmeMex.Monitoring;
namespace ZalmeMex.Entry
{
    /// <summary>
    /// Computes a boolean output from InvertState and DefaultState, with an optional timed
    /// inversion that is counted down by the caller's polling interval.
    /// </summary>
    public class EntBoolDelegateForRelay : EntBoolDelegate, IEntryBoolWithWantedValue, IEntryBool, IEntry
    {
        bool _invertState;
        bool _defaultState;
        /// <summary>
        /// Remaining milliseconds of the inversion pulse; zero means no pulse is active.
        /// </summary>
        uint _invertStateForXms;
        public EntBoolDelegateForRelay(ReadBooleanDelegate delBool) : base(delBool)
        {
        }
        public bool InvertState
        {
            get
            {
                return _invertState;
            }
            set
            {
                _invertState = value;
            }
        }
        public bool DefaultState
        {
            get
            {
                return _defaultState;
            }
            set
            {
                _defaultState = value;
            }
        }
        public uint InvertStateForXms
        {
            get
            {
                return _invertStateForXms;
            }
            set
            {
                _invertStateForXms = value;
            }
        }
        /// <summary>
        /// Must be called once per period of ms milliseconds, because each call takes ms off the
        /// remaining pulse time. Example: with InvertStateForXms = 250 and ms = 100, three calls
        /// return the inverted signal (remaining 150, 50, then 0), and the fourth call returns the
        /// plain signal.
        /// </summary>
        public bool CalculateStateWithPulseCallEvery(uint ms)
        {
            bool singal = CalculateStateGenericWithoutPulse();
            if (InvertStateForXms > 0) // we want to pulse
            {
                singal = !singal;
                // The clamp to zero is needed because InvertStateForXms is unsigned: subtracting
                // 100 from 50 would otherwise wrap to a huge value and keep the pulse running
                // almost indefinitely.
                if (InvertStateForXms > ms)
                {
                    InvertStateForXms = InvertStateForXms - ms;
                }
                else
                {
                    InvertStateForXms = 0;
                }
            }
            return singal;
        }
        /// <summary>
        /// Acts as an exclusive OR, giving InvertState != DefaultState: false/false gives false,
        /// true/false gives true, false/true gives true, and true/true gives false.
        /// </summary>
        bool CalculateStateGenericWithoutPulse()
        {
            bool singal = InvertState;
            if (DefaultState)
            {
                singal = !singal;
            }
            return singal;
        }
    }
    public class EntBoolK : EntBool, IEntryK, IEntry, IKey
    {
        public IStrPtr Key { get; set; }
        /// <summary>
        /// A null uid leaves Key unset, and a null dev skips registration. When a device is given,
        /// the entry is added to its list inside the constructor, before any derived constructor
        /// runs.
        /// </summary>
        public EntBoolK(IDevice dev, string uid, bool value) : base(value)
        {
            if (uid != null)
            {
                Key = InternalStr.New(uid);
            }
            if (dev != null)
            {
                dev.Entries.Add(this);
            }
        }
    }
    public class EntBoolR : EntBool, IEntryBoolR, IEntryBool, IEntry
    {
        public EntBoolR(bool value) : base(value)
        {
        }
        public void Update(bool value)
        {
            this.Value = value;
        }
        public void UpdateFrom(IEntryBool f)
        {
            // A null source marks this entry Invalid but keeps the previous Value.
            if (f == null)
            {
                EntState = EEntState.Invalid;
                return;
            }
            EntState = f.EntState;
            // A non-valid source state is copied, but the value is not, so readers still see the
            // last good value.
            if (f.EntState == EEntState.Valid)
            {
                Value = f.Value;
            }
        }
    }
    /// <summary>
    /// Boolean entry that counts how many times Update actually changed the value, for example as a
    /// count of toggles since the last ResetCounter.
    /// </summary>
    public class EntBoolWithStateChangeCouter : EntBool, IEntryBoolR, IEntryBool, IEntry, ICounter
    {
        uint _counter;
        public uint Counter
        {
            get
            {
                return _counter;
            }
            private set
            {
                _counter = value;
            }
        }
        public void ResetCounter()
        {
            Counter = 0;
        }
        public EntBoolWithStateChangeCouter(bool value) : base(value)
        {
        }
        public void Update(bool value)
        {
            // Only real transitions count. Starting from false, the updates true, true, false
            // raise Counter by 2.
            if (this.Value != value)
            {
                Counter++;
            }
            this.Value = value;
        }
        public void UpdateFrom(IEntryBool f)
        {
            if (f == null)
            {
                EntState = EEntState.Invalid;
                return;
            }
            EntState = f.EntState;
            if (f.EntState == EEntState.Valid)
            {
                // Routing the copy through Update means values taken from a source also count as
                // transitions, but only while the source is Valid.
                Update(f.Value);
            }
        }
    }

    /// <summary>
    /// Converts a boxed numeric or boolean value to float, and returns null for null or for any
    /// type that is not listed.
    /// </summary>
    internal static class EntCastHelper
    {
        /// <summary>
        /// The is checks match the exact boxed type, so a boxed double, short, ushort or decimal
        /// falls through to null. Each branch unboxes to that exact type before converting, because
        /// unboxing straight to float would throw for anything but a boxed float. Large long or
        /// ulong values lose precision in float: 16777217 becomes 16777216.
        /// </summary>
        public static float? TryToCasAsFloat(object ob)
        {
            if (ob == null)
            {
                return null;
            }
            if (ob is float)
            {
                return (float)ob;
            }
            if (ob is uint)
            {
                return (float)(uint)ob;
            }
            if (ob is int)
            {
                return (float)(int)ob;
            }
            if (ob is byte)
            {
                return (float)(byte)ob;
            }
            if (ob is sbyte)
            {
                return (float)(sbyte)ob;
            }
            if (ob is long)
            {
                return (float)(long)ob;
            }
            if (ob is ulong)
            {
                return (float)(ulong)ob;
            }
            // A boolean maps to 1.0 for true and 0.0 for false, so it can be used as a numeric
            // signal.
            if (ob is bool)
            {
                if((bool)ob)
                {
                    return 1.0f;
                }
                return 0.0f;
            }
            return null;
        }
    }

    /// <summary>
    /// DateTime entry whose state is always Valid. A value in 1970 or earlier is treated as not
    /// set.
    /// </summary>
    public class EntDateTime : IEntryDateTime, IEntry
    {
        DateTime _value;
        public DateTime Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
        public EntDateTime(DateTime value)
        {
            Value = value;
        }

        /// <summary>
        /// Starts at the Unix epoch in UTC, which the year checks below treat as an empty value.
        /// </summary>
        public EntDateTime()
        {
            Value = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }
        public string ValueString
        {
            get
            {
                // The check covers every date up to and including the year 1970, not only the
                // epoch instant, so all of those dates show as an empty string.
                if (Value.Year <= 1970)
                {
                    return "";
                }
                return Value.ToStringKindUtcToIso(ETimeZone.Local);
            }
        }
        public object Obj
        {
            get
            {
                return Value;
            }
        }
        public long ValueAsLinuxTimeStamp
        {
            get
            {
                // Same year rule as ValueString: a date up to and including 1970 gives 0 instead
                // of a timestamp.
                if (Value.Year <= 1970)
                {
                    return 0;
                }
                return Value.ToTimeStamp1970();
            }
        }
        public override string ToString()
        {
            return ValueString;
        }
        /// <summary>
        /// Value is assigned only when parsing succeeds. On failure the stored Value is left
        /// unchanged and BadArgument is returned.
        /// </summary>
        public SetValueCode InitFromString(string astring)
        {
            DateTime val = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            if (SomeFunctions.TryParseAndWriteDateTime(astring, ref val))
            {
                Value = val;
                return SetValueCode.Ok;
            }
            return SetValueCode.BadArgument;
        }
        public EEntState EntState { get { return EEntState.Valid; } }
    }


    /// <summary>
    /// Read-only entry that asks the delegate every time it is read. Obj returns the same string as
    /// ValueString, so callers receive a string object and not a typed value.
    /// </summary>
    public class EntDelegateGet : IEntryK, IEntry, IKey
    {
        EntryDelegates.MyGetDelegate _get;
        public IStrPtr Key { get; set; }
        public EntDelegateGet(IStrPtr key, EntryDelegates.MyGetDelegate get)
        {
            Key = key;
            _get = get;
        }
        public string ValueString
        {
            get
            {
                // A missing delegate gives the text "Not Available", while EntState still reports
                // Valid.
                if (_get != null)
                {
                    return _get();
                }
                return "Not Available";
            }
        }
        public object Obj
        {
            get
            {
                if (_get != null)
                {
                    return _get();
                }
                return "Not Available";
            }
        }
        public EEntState EntState { get { return EEntState.Valid; } }
    }
    /// <summary>
    /// Uses separate delegates for the display string and for the object value, so Obj can return a
    /// typed value while ValueString returns formatted text.
    /// </summary>
    public class EntDelegateGetGetObject : IEntryK, IEntry, IKey
    {
        EntryDelegates.MyGetDelegate _get;
        EntryDelegates.MyGetObjectDelegate _getObj;

        public IStrPtr Key { get; set; }
        public EntDelegateGetGetObject(IStrPtr key, EntryDelegates.MyGetDelegate get, EntryDelegates.MyGetObjectDelegate getObj)
        {
            Key = key;
            _get = get;
            _getObj = getObj;
        }
        public string ValueString
        {
            get
            {
                if (_get != null)
                {
                    return _get();
                }
                return "Not Available";
            }
        }
        public object Obj
        {
            get
            {
                if (_getObj != null)
                {
                    return _getObj();
                }
                return "Not Available";
            }
        }
        /// <summary>
        /// Returns null instead of the "Not Available" text when there is no object getter, so
        /// callers can tell a missing getter apart from a returned string.
        /// </summary>
        public object ObjOrNull
        {
            get
            {
                if (_getObj != null)
                {
                    return _getObj();
                }
                return null;
            }
        }
        public EEntState EntState { get { return EEntState.Valid; } }
    }
    /// <summary>
    /// Entry whose reads and writes both go through delegates. Without a setter, writes are
    /// refused.
    /// </summary>
    public class EntDelegateGetSet : IEntryW, IEntry
    {
        EntryDelegates.MyGetDelegate _get;
        EntryDelegates.MySetDelegate _set;
        public IStrPtr Key { get; set; }
        public EntDelegateGetSet(IStrPtr key, EntryDelegates.MyGetDelegate get, EntryDelegates.MySetDelegate set)
        {
            Key = key;
            _get = get;
            _set = set;
        }
        public string ValueString
        {
            get
            {
                if (_get != null)
                {
                    return _get();
                }
                return "Not Available";
            }
        }
        public object Obj
        {
            get
            {
                if (_get != null)
                {
                    return _get();
                }
                return "Not Available";
            }
        }
        /// <summary>
        /// A null setter gives ReadOnlyVariable. Otherwise the setter's own result code is passed
        /// through unchanged, including any failure code.
        /// </summary>
        public SetValueCode SetFromString(string value)
        {
            if (_set == null)
            {
                return SetValueCode.ReadOnlyVariable;
            }
            return _set(value);
        }
        public EEntState EntState { get { return EEntState.Valid; } }
    }
    /// <summary>
    /// Stored float that starts as Unknown and becomes Valid on any assignment to Value.
    /// </summary>
    public class EntFloat : IEntryFloat, IEntry, IFormat
    {
        float _value;
        public float Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                EntState = EEntState.Valid;
            }
        }

        /// <summary>
        /// f must not be null, since its EntState is read straight away. A non-valid source state
        /// is copied while the current Value is kept.
        /// </summary>
        public void UpdateFrom(IEntryFloat f)
        {
            if (f.EntState == EEntState.Valid)
            {
                EntState = EEntState.Valid;
                Value = f.Value;
                return;
            }
            EntState = f.EntState;
        }

        public string Format { get; set; }

        public EntFloat(string format)
        {
            Format = format;
            EntState = EEntState.Unknown;
        }
        public string ValueString
        {
            get
            {
                if (EntState != EEntState.Valid)
                {
                    return EntryHelper.NotAvailable;
                }
                // Uses the format string given at construction together with
                // CompasStaticVars.TheNumberFormat.
                return Value.ToString(Format, CompasStaticVars.TheNumberFormat);
            }
        }
        /// <summary>
        /// Returns the stored number even when EntState is not Valid, unlike ValueString.
        /// </summary>
        public object Obj
        {
            get
            {
                return Value;
            }
        }
        /// <summary>
        /// Unparseable or out-of-range input returns InvalidData and leaves both Value and EntState
        /// unchanged. Success sets Value, and through its setter marks the entry Valid.
        /// </summary>
        public SetValueCode InitFromString(string value, float min, float max)
        {
            float res = 0;
            if (SomeFunctions.TryParseAndWriteFloat(value, ref res, min, max))
            {
                Value = res;
                return SetValueCode.Ok;
            }
            return SetValueCode.InvalidData;
        }

        public EEntState EntState { get; set; }
    }
    /// <summary>
    /// Writable float that first checks the parsed value against Min and Max, then lets the
    /// pre-check delegate reject it.
    /// </summary>
    public class EntFloatCfPreCheck : EntFloatCf, IPreCheck<float>
    {
        DelPreCheck<float> _preCheck;
        public EntFloatCfPreCheck(float value, float min, float max, string format, DelPreCheck<float> preCheck) : base(value, min, max, format)
        {
            this.Precheck = preCheck;
        }
        /// <summary>
        /// The pre-check is called without a null check, so the constructor must receive a non-null
        /// delegate. When the pre-check fails, its own code is returned and Value is not touched.
        /// </summary>
        public override SetValueCode SetFromString(string value)
        {
            float res = 0;
            if (SomeFunctions.TryParseAndWriteFloat(value, ref res, Min, Max))
            {
                SetValueCode pre = Precheck(res);
                if (!SomeEnum.SetValueSuccess(pre))
                {
                    return pre;
                }
                Value = res;
                return SetValueCode.Ok;
            }
            // The failure result carries the bounds formatted the same way as the value, so the
            // message matches the displayed precision.
            return SetValueCode.InvalidData.NotInValidRange(Min.ToString(Format, CompasStaticVars.TheNumberFormat), Max.ToString(Format, CompasStaticVars.TheNumberFormat));
        }
        public DelPreCheck<float> Precheck { get { return _preCheck; } private set { _preCheck = value; } }
    }
    /// <summary>
    /// Writable float that raises OnChange only when a write changes the value noticeably, with an
    /// optional pre-check that can veto a write.
    /// </summary>
    public class EntFloatCfWithOnChange : EntFloatCf, IPreCheck<float>
    {
        DelOnChange _onChange;
        DelPreCheck<float> _preCheck;
        public DelOnChange OnChange
        {
            get
            {
                return _onChange;
            }
            set
            {
                _onChange = value;
            }
        }
        public DelPreCheck<float> Precheck { get { return _preCheck; } private set { _preCheck = value; } }
        public EntFloatCfWithOnChange(float value, float min, float max, string format, DelOnChange onChange) : base(value, min, max, format)
        {
            Value = value;
            Min = min;
            Max = max;
            OnChange = onChange;
        }
        /// <summary>
        /// Returns this object so the pre-check can be attached in the same expression as the
        /// constructor call.
        /// </summary>
        public EntFloatCfWithOnChange WithPreCheck(DelPreCheck<float> preCheck)
        {
            this.Precheck = preCheck;
            return this;
        }
        public override SetValueCode SetFromString(string value)
        {
            float res = 0f;
            if (Convert(value, ref res))
            {
                // Unlike EntFloatCfPreCheck, the pre-check is optional here and skipped when it is
                // null.
                if (Precheck != null)
                {
                    SetValueCode pre = Precheck(res);
                    if (!SomeEnum.SetValueSuccess(pre))
                    {
                        return pre;
                    }
                }
                // Changes of 0.0001 or less are stored but do not raise OnChange. Example: with
                // Value at 2.5, writing "2.50005" updates Value silently, while writing "2.6"
                // stores 2.6 and then calls OnChange. Because Value is set before the callback,
                // the callback sees the new value.
                if (Math.Abs(Value - res) > 0.0001)
                {
                    Value = res;
                    if (OnChange != null)
                    {
                        OnChange();
                    }
                }
                else
                {
                    Value = res;
                }
                return SetValueCode.Ok;
            }
            return SetValueCode.InvalidData.NotInValidRange(Min.ToString(Format, CompasStaticVars.TheNumberFormat), Max.ToString(Format, CompasStaticVars.TheNumberFormat));
        }
    }
    /// <summary>
    /// Float entry with no stored value: each read of Value calls the delegate again, so
    /// ValueString and Obj always show the current reading.
    /// </summary>
    public class EntFloatDel : IEntryFloat, IEntry, IFormat
    {
        readonly ReturnFloat _returnFloat;
        readonly ReturnEntState _returnEntState;
        /// <summary>
        /// The float delegate is called without a null check, so both constructors need a non-null
        /// delegate.
        /// </summary>
        public float Value { get { return _returnFloat(); } }
        public string Format { get; set; }
        public EntFloatDel(ReturnFloat returnFloat, string format)
        {
            _returnFloat = returnFloat;
            Format = format;
        }
        public EntFloatDel(ReturnFloat returnFloat, ReturnEntState returnState, string format)
        {
            _returnFloat = returnFloat;
            Format = format;
            _returnEntState = returnState;
        }
        public string ValueString
        {
            get
            {
                if (EntState != EEntState.Valid)
                {
                    return EntryHelper.NotAvailable;
                }
                return Value.ToString(Format, CompasStaticVars.TheNumberFormat);
            }
        }
        public object Obj
        {
            get
            {
                return Value;
            }
        }
        /// <summary>
        /// Without a state delegate the entry is always Valid. With one, the delegate decides
        /// whether ValueString shows a number or the placeholder.
        /// </summary>
        public EEntState EntState
        {
            get
            {
                if (_returnEntState == null)
                {
                    return EEntState.Valid;
                }
                return _returnEntState();
            }
        }
        public delegate EEntState ReturnEntState();
        public delegate float ReturnFloat();
    }

    /// <summary>
    /// Float entry that always formats with one decimal place. Setting Value does not change
    /// EntState, so callers must set EntState to Valid for ValueString to show the number.
    /// </summary>
    public class EntFloatF1 : IEntryFloat, IEntry, IFormat
    {
        float _float;
        public float Value
        {
            get
            {
                return _float;
            }
            set
            {
                _float = value;
            }
        }
        public EntFloatF1()
        {

        }
        public EntFloatF1(float val)
        {
            Value = val;
        }

        public string ValueString
        {
            get
            {
                if (EntState != EEntState.Valid)
                {
                    return EntryHelper.NotAvailable;
                }
                // Formats with CompasStaticVars.TheCultureInfo, unlike the Format-based entries that use
                // CompasStaticVars.TheNumberFormat.
                return Value.ToString("F1", CompasStaticVars.TheCultureInfo);
            }
        }
        public object Obj
        {
            get
            {
                return Value;
            }
        }
        /// <summary>
        /// A successful parse sets Value but leaves EntState as it was. A failure returns
        /// InvalidData and leaves Value unchanged.
        /// </summary>
        public SetValueCode InitFromString(string value, float min, float max)
        {
            float res = 0;
            if (SomeFunctions.TryParseAndWriteFloat(value, ref res, min, max))
            {
                Value = res;
                return SetValueCode.Ok;
            }
            return SetValueCode.InvalidData;
        }
        public string Format { get { return "F1"; } }

        public EEntState EntState { get; set; }

        /// <summary>
        /// f must not be null. A Valid source copies both state and value, and any other state is
        /// copied without the value.
        /// </summary>
        public void UpdateFrom(IEntryFloat f)
        {
            if (f.EntState == EEntState.Valid)
            {
                EntState = EEntState.Valid;
                Value = f.Value;
                return;
            }
            EntState = f.EntState;
        }
    }
    /// <summary>
    /// Same as EntFloatF1 but formats with two decimal places, and it has no UpdateFrom. EntState
    /// changes only when a caller sets it.
    /// </summary>
    public class EntFloatF2 : IEntryFloat, IEntry, IFormat
    {
        float _float;
        public float Value
        {
            get
            {
                return _float;
            }
            set
            {
                _float = value;
            }
        }


        public string ValueString
        {
            get
            {
                if (EntState != EEntState.Valid)
                {
                    return EntryHelper.NotAvailable;
                }
                return Value.ToString("F2", CompasStaticVars.TheCultureInfo);
            }
        }
        public object Obj
        {
            get
            {
                return Value;
            }
        }
        /// <summary>
        /// Does not touch EntState, so after a successful parse the caller still decides whether
        /// ValueString shows the number.
        /// </summary>
        public SetValueCode InitFromString(string value, float min, float max)
        {
            float res = 0;
            if (SomeFunctions.TryParseAndWriteFloat(value, ref res, min, max))
            {
                Value = res;
                return SetValueCode.Ok;
            }
            return SetValueCode.InvalidData;
        }
        public string Format { get { return "F2"; } }

        public EEntState EntState { get; set; }
        public EntFloatF2()
        {
        }
    }
    /// <summary>
    /// Float with a default value and a temporary override. Writing Value starts an override that
    /// lasts while EntTimeOutSeconds reports override mode, and once it ends, reads fall back to
    /// ValueDefault.
    /// </summary>
    public class EntFloatF2WithDefaultOverride : IEntryFloat, IEntry, IFormat
    {
        public readonly EntIntCfAsOverrideTimer EntTimeOutSeconds;
        public DelOnChange OnChange;
        float _defaultValue;
        public float ValueDefault
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                _defaultValue = value;
            }
        }
        /// <summary>
        /// Changing the default also raises OnChange, because the default is what readers see when
        /// no override is active.
        /// </summary>
        public void SetValueDefaultWithOnChange(float val)
        {
            ValueDefault = val;
            if (OnChange != null)
            {
                OnChange();
            }
        }
        float _value;
        public float Value
        {
            get
            {
                // The stored override is still held after override mode ends, but it is hidden
                // behind ValueDefault until Value is written again.
                if (EntTimeOutSeconds.IsInOverrideMode())
                {
                    return _value;
                }
                return ValueDefault;
            }
            set
            {
                // Resetting the timer before storing the value makes each write restart the
                // override period.
                EntTimeOutSeconds.Reset();
                _value = value;
                if (OnChange != null)
                {
                    OnChange();
                }
            }
        }
        /// <summary>
        /// Unlike the other float entries, this does not check EntState, so it always returns a
        /// number.
        /// </summary>
        public string ValueString
        {
            get
            {
                return Value.ToString("F2", CompasStaticVars.TheCultureInfo);
            }
        }
        public object Obj
        {
            get
            {
                return Value;
            }
        }
        public string Format { get { return "F2"; } }

        public EEntState EntState { get; set; }
        public EntFloatF2WithDefaultOverride()
        {
            // The timer is built here with the argument 20. EntTimeOutSeconds is readonly, so this
            // timer object is kept for the whole life of the entry.
            EntTimeOutSeconds = new EntIntCfAsOverrideTimer(20);
        }
    }
    /// <summary>
    /// Keyed float entry that adds itself to the device's Entries list when a device is given.
    /// Value is virtual so derived entries can change how it is stored.
    /// </summary>
    public class EntFloatK : IEntryFloatK, IEntryK, IKey, IEntryFloat, IEntry, IFormat
    {
        public IStrPtr Key { get; set; }
        public virtual float Value { get; set; }
        public string Format { get; set; }
        public EntFloatK(IDevice dev, string uid, string format)
        {
            Key = InternalStr.New(uid);
            Format = format;
            if (dev != null)
            {
                dev.Entries.Add(this);
            }
        }
        public string ValueString
        {
            get
            {
                if (EntState != EEntState.Valid)
                {
                    return EntryHelper.NotAvailable;
                }
                return Value.ToString(Format, CompasStaticVars.TheNumberFormat);
            }
        }
        public object Obj
        {
            get
            {
                return Value;
            }
        }
        /// <summary>
        /// Parses within the min and max given by the caller, returning InvalidData on failure. It
        /// does not change EntState.
        /// </summary>
        public SetValueCode SetValue(string value, float min, float max)
        {
            float res = 0;
            if (SomeFunctions.TryParseAndWriteFloat(value, ref res, min, max))
            {
                Value = res;
                return SetValueCode.Ok;
            }
            return SetValueCode.InvalidData;
        }

        public EEntState EntState { get; set; }
    }
    /// <summary>
    /// Keyed float with stored Min and Max bounds that are used for every string write and are also
    /// exposed as boxed objects.
    /// </summary>
    public class EntFloatKCf : EntFloatK, IEntryW, IEntry, IMinMax, IFormat
    {
        public float Min;
        public float Max;
        public EntFloatKCf(IDevice dev, string uid, float value, float min, float max, string format) : base(dev, uid, format)
        {
            Value = value;
            Min = min;
            Max = max;
        }
        public SetValueCode SetFromString(string value)
        {
            float res = 0;
            if (SomeFunctions.TryParseAndWriteFloat(value, ref res, Min, Max))
            {
                Value = res;
                return SetValueCode.Ok;
            }
            return SetValueCode.InvalidData.NotInValidRange(Min.ToString(Format, CompasStaticVars.TheNumberFormat), Max.ToString(Format, CompasStaticVars.TheNumberFormat));
        }
        /// <summary>
        /// Builds one entry per array element, with keys numbered from 1: the prefix "T" with three
        /// values gives "T1", "T2" and "T3". Each entry shares the same integer bounds, converted
        /// to float, and is registered with dev when dev is not null.
        /// </summary>
        public static EntFloatKCf[] GetArrayCf(IDevice dev, string uidPrefix, float[] vArray, int vMin, int vMax, string format)
        {
            EntFloatKCf[] res = new EntFloatKCf[vArray.Length];
            for (int i = 0; i < vArray.Length; i++)
            {
                res[i] = new EntFloatKCf(dev, uidPrefix + (i + 1), vArray[i], vMin, vMax, format);
            }
            return res;
        }
        public object MinObj { get { return Min; } }
        public object MaxObj { get { return Max; } }
    }
    /// <summary>
    /// Float entry whose freshness depends on time: Valid becomes true only within ValidityPeriodMs
    /// of the last Update, separately from EntState.
    /// </summary>
    public class EntFloatR : EntFloatK, IEntryFloatR, IEntryFloat, IEntryK, IEntry, IKey, IRefresh, IFormat
    {
        public int ValidityPeriodMs;
        int _lastUpdateTime;
        public EntFloatR(IDevice dev, string uid, string format) : base(dev, uid, format)
        {
            ValidityPeriodMs = 10000;
            // Dating the last update 3600000 ms back makes Valid start as false until the first
            // Update.
            _lastUpdateTime = CompasStaticVars.CachedTickCount - 3600000;
        }
        public EntFloatR() : base(null, null, "F2")
        {
            ValidityPeriodMs = 10000;
            _lastUpdateTime = CompasStaticVars.CachedTickCount - 3600000;
        }
        public int LastUpdateTime
        {
            get
            {
                return _lastUpdateTime;
            }
            set
            {
                _lastUpdateTime = value;
            }
        }
        public UInt32 TimeMsSinceLastUpdate
        {
            get
            {
                // The difference is computed as an int and then cast to unsigned. If
                // LastUpdateTime is ahead of the cached tick, the result is a huge number, so
                // Valid reports false.
                return (UInt32)(CompasStaticVars.CachedTickCount - LastUpdateTime);
            }
        }
        public bool Valid
        {
            get
            {
                // Example with the default period of 10000: after an Update at tick 5000, Valid is
                // true at tick 14999 (age 9999) and false at tick 15000 (age 10000).
                return TimeMsSinceLastUpdate < ValidityPeriodMs;
            }
        }
        /// <summary>
        /// Sets the value, the state and the timestamp together, so one Update refreshes both
        /// EntState and Valid.
        /// </summary>
        public virtual void Update(float avalue)
        {
            Value = avalue;
            EntState = EEntState.Valid;
            LastUpdateTime = CompasStaticVars.CachedTickCount;
        }
        /// <summary>
        /// Uses Update for a Valid source, so overrides of Update also run and the timestamp is
        /// refreshed. A non-valid or null source leaves the timestamp alone, so Valid expires on
        /// schedule.
        /// </summary>
        public void UpdateFrom(IEntryFloat f)
        {
            if (f == null)
            {
                EntState = EEntState.Invalid;
                return;
            }
            EntState = f.EntState;
            if (f.EntState == EEntState.Valid)
            {
                Update(f.Value);
            }
        }
    }
}
