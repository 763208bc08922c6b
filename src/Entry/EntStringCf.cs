/*
 * A text entry that can be written from text: SetFromString stores any text as it is and always
 * reports Ok. Its constructors mirror EntString, including keying and registering with a device.
 */
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Text setting: any text is taken.
	/// </summary>
	public class EntStringCf : EntString, IEntryW
	{
		public EntStringCf (string value)
			: base(value)
		{
		}

		public EntStringCf (IDevice dev, string uid, string value)
			: base(dev, uid, value)
		{
		}

		public virtual SomeEnum.SetValueCode SetFromString (string value)
		{
			Value = value;
			return SomeEnum.SetValueCode.Ok;
		}
	}
}
