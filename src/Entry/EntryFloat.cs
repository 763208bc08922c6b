using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Keyed float entry of a device, by its older name: all behaviour comes from EntFloatK.
	/// </summary>
	public class EntryFloat : EntFloatK
	{
		public EntryFloat (IDevice dev, string uid, string format)
			: base(dev, uid, format)
		{
		}
	}
}
