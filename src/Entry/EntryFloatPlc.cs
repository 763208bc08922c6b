using Alpha.Commands.PlcCode;
using ZalmeMex.Commands.Access;
using ZalmeMex.Common;
using ZalmeMex.Elements;
using ZalmeMex.Entry.DispatcherRetrieval;
using ZalmeMex.Entry.Visitor;
using ZalmeMex.EtsiNs21;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Layout;
using ZalmeMex.Load;
using ZalmeMex.Persistence;
using ZalmeMex.Props;
using ZalmeMex.Strings;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Entry
{
    /// <summary>
    /// Floating-point data entry for programmable logic controllers; it adds no members and takes
    /// all behaviour from EntryFloat.
    /// </summary>
    public class EntryFloatPlc : EntryFloat
    {
        /// <summary>
        /// Device, uid and format go to EntryFloat unchanged.
        /// </summary>
        public EntryFloatPlc(IDevice dev, string uid, string format)
            : base(dev, uid, format)
        {
        }
    }
}
