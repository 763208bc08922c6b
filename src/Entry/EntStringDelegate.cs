namespace ZalmeMex.Entry
{
	/// <summary>
	/// Read-only text entry whose value is read from a delegate on each access.
	/// </summary>
	public class EntStringDelegate : IEntryString, IEntry
	{
		public delegate string ReadStringDelegate ();

		private readonly ReadStringDelegate _getString;

		public EntStringDelegate (ReadStringDelegate delString)
		{
			_getString = delString;
		}

		public string Value {
			get { return _getString (); }
		}

		public string ValueString {
			get { return Value; }
		}

		public object Obj {
			get { return Value; }
		}

		private EEntState _entState;

		public EEntState EntState {
			get { return _entState; }
			set { _entState = value; }
		}

		public override string ToString ()
		{
			return Value;
		}
	}
}
