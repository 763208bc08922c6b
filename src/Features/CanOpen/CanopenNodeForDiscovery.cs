using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Features.CanOpen
{
    /// <summary>
    /// This type of node should never be added, but for discovery mode
    /// </summary>
    public class CanopenNodeForDiscovery : CanOpenNode
    {
        public CanopenNodeForDiscovery(CanOpenMgr newCanOpenMgr, DeviceInfoCanNode devInfo)
            : base(newCanOpenMgr, devInfo)
        {

        }

       

        /// <summary>
        /// Always refuses, so a discovery node never becomes part of the site.
        /// </summary>
        public override bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {
            return false;
        }

        public override bool ManageRemoval()
        {
            // Always reports that the removal is handled.
            return true;
        }
    }
}
