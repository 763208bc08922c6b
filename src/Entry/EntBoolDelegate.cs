/*
 * A boolean entry that calls delegates instead of storing its value. With no read delegate it
 * reads false. With no write delegate it refuses writes from text. With no state delegate it
 * reports Valid. Only the device-and-name constructor gives it a key and adds it to that device's
 * entries.
 */
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Boolean entry read (and, with a write delegate, written) through delegates. Given a device
	/// and a name it is keyed and added to the entries of that device.
	/// </summary>
	public class EntBoolDelegate : IEntryBool, IEntryW, IEntryK, IEntry, IKey
	{
		public delegate bool ReadBooleanDelegate ();

		public delegate void WriteBooleanDelegate (bool value);

		public delegate EEntState ReadEntstateDelegate ();

		private readonly ReadBooleanDelegate _getBool;
		private readonly WriteBooleanDelegate _setBool;
		private readonly ReadEntstateDelegate _getEntState;

		public IStrPtr Key { get; set; }

		public EntBoolDelegate (ReadBooleanDelegate delBool)
		{
			_getBool = delBool;
		}

		public EntBoolDelegate (ReadBooleanDelegate delBool, ReadEntstateDelegate delState)
		{
			_getBool = delBool;
			_getEntState = delState;
		}

		public EntBoolDelegate (IDevice cnd, string name, ReadBooleanDelegate readCallBack, WriteBooleanDelegate writeCallBack = null)
		{
			// The key is set only in this form, and the device's Add files the entry under
			// Key.Str.
			Key = InternalStr.New (name);
			_getBool = readCallBack;
			_setBool = writeCallBack;
			if (cnd != null)
				cnd.Entries.Add (this);
		}

		public bool Value {
			// && keeps a missing read delegate from being called, so the value is then false.
			get { return (_getBool != null) && _getBool (); }
			set {
				// Without a write delegate, a write to Value is dropped silently, while
				// SetFromString reports ReadOnlyVariable.
				if (_setBool != null)
					_setBool (value);
			}
		}

		public EEntState EntState {
			get {
				// Only the two-delegate constructor sets a state reader, so the other forms always
				// report Valid.
				if (_getEntState != null)
					return _getEntState ();
				return EEntState.Valid;
			}
		}

		public string ValueString {
			get { return Value.ToString (CompasStaticVars.TheCultureInfo); }
		}

		public object Obj {
			get { return Value; }
		}

		public SomeEnum.SetValueCode SetFromString (string value)
		{
			if (_setBool == null)
				return SomeEnum.SetValueCode.ReadOnlyVariable;
			var bufValue = false;
			// When parsing fails nothing is written and InvalidData is returned.
			if (SomeFunctions.TryParseAndWriteBoolean (value, ref bufValue)) {
				Value = bufValue;
				return SomeEnum.SetValueCode.Ok;
			}
			return SomeEnum.SetValueCode.InvalidData;
		}

		public override string ToString ()
		{
			return ValueString;
		}
	}
}
