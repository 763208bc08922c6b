/*
 * EntryFloat subtype with no members of its own, which passes the device, uid and format unchanged
 * to the base constructor.
 */
using ZalmeMex.Elements;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Strings;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Entry
{
    public class EntryFloatPlc : EntryFloat
    {
        public EntryFloatPlc(IDevice dev, string uid, string format)
            : base(dev, uid, format)
        {
        }
    }
}
