namespace ZalmeMex.Entry
{
	/// <summary>
	/// A entry where the value is the return value of the delegate defined in constructor
	/// </summary>
	public class EntUintDelegate : IEntryUInt
	{
		public delegate uint ReadUintDelegate ();
		private readonly ReadUintDelegate _getUint;

		public EntUintDelegate (ReadUintDelegate delUint)
		{
			_getUint = delUint;
		}

		#region IEntryUint Members

		/// <summary>
		/// Each read calls the delegate again, so Value, ValueString and Obj may differ between
		/// calls.
		/// </summary>
		public uint Value {
			get { return _getUint (); }
		}

		#endregion

		#region IEntry Members

		public string ValueString {
			get { return Value.ToString (); }
		}

		public object Obj {
			get{ return Value; }
		}

		private EEntState _entState;

		/// <summary>
		/// The state is stored but never affects the value or its text.
		/// </summary>
		public EEntState EntState {
			get { return _entState; }
			set { _entState = value; }
		}

		#endregion
	}
}
