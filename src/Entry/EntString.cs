using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Text entry; given a device and a uid it is keyed and added to the entries of that device.
	/// </summary>
	public class EntString : IEntryString, IEntryK, IEntry, IKey
	{
		public IStrPtr Key { get; set; }

		public string Value { get; set; }

		public EEntState EntState { get; set; }

		public EntString (string value)
		{
			Value = value;
		}

		public EntString (IDevice dev, string uid, string value)
			: this(value)
		{
			Key = InternalStr.New (uid);
			if (dev != null)
				dev.Entries.Add (this);
		}

		public string ValueString {
			get { return Value; }
		}

		public object Obj {
			get { return Value; }
		}

		public override string ToString ()
		{
			return Value;
		}
	}
}
