/*
 * An unsigned integer entry carrying a string key, which adds itself to a device's entry
 * collection when built with one.
 */
using ZalmeMex.Features.Strings;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Uint entry that can be put in dictionary
	/// </summary>
	public class EntUIntK : IEntryUInt, IEntryK
	{
		#region Properties
		public IStrPtr Key{ get; set; }

		public uint Value{ get; set; }

		private EEntState _entState;

		public EEntState EntState {
			get { return _entState; }
			set { _entState = value; }
		}

		public EntUIntK (IDevice dev, string uid)
			: base()
		{
			Key = InternalStr.New (uid);

			if (dev != null)
				dev.Entries.Add (this);
		}
		/// <summary>
		/// Leaves Key null and adds itself to no device.
		/// </summary>
		public EntUIntK ()
			: base()
		{
			Key = null;
		}

		#endregion
		#region IEntry Members

		/// <summary>
		/// Formats Value regardless of EntState.
		/// </summary>
		public string ValueString {
			get { return Value.ToString (); }
		}

		public object Obj {
			get{ return Value; }
		}
		#endregion

	}
}
