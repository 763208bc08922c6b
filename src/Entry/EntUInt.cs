/*
 * An unsigned integer entry with a validity state, which can be refreshed from another unsigned or
 * signed entry.
 */
namespace ZalmeMex.Entry
{
	/// <summary>
	/// Entry where value is uint
	/// </summary>
	public class EntUInt : IEntryUInt
	{
		public uint Value {
			get{ return _val; }
			set{ _val = value; }
		}

		private uint _val;

		public EntUInt (uint value)
			: base()
		{
			Value = value;
		}
		public EntUInt ()
			: base()
		{
		}
		#region IEntry Members

		/// <summary>
		/// Any state other than Valid shows the not-available text instead of the stored number.
		/// </summary>
		public string ValueString {
			get {
				if (this.EntState != EEntState.Valid)
					return EntryHelper.NotAvailable;
				return  Value.ToString ();
			}
		}

		public object Obj {
			get{ return Value; }
		}

		private EEntState _entState;

		public EEntState EntState {
			get { return _entState; }
			set { _entState = value; }
		}

		#endregion

		/// <summary>
		/// An invalid source copies only its state, so the previous Value is kept.
		/// </summary>
		public void UpdateFrom (IEntryUInt f)
		{
			if (f.EntState != EEntState.Valid) {
				this.EntState = f.EntState;
			} else {
				EntState = EEntState.Valid;
				this.Value = f.Value;
			}
		}

		public void UpdateFrom (IEntryInt f)
		{
			if (f.EntState != EEntState.Valid) {
				EntState = f.EntState;
			} else {
				EntState = EEntState.Valid;
				// There is no range check: in the default unchecked context, a source value of -1
				// becomes 4294967295.
				this.Value = (uint)f.Value;
			}
		}
	}

}
