using System.Collections.ObjectModel;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Inventory
{
    /// <summary>
    /// The LVD nodes of the inventory by their CAN node id (DeviceInventory.DicoNodeLvDs: a DC system proxy finds
    /// its electronic LVD as node 120 + the system id).
    /// </summary>
    public class NodeLvdsByNodeId : KeyedCollection<uint, NodeLvd>
    {
        protected override uint GetKeyForItem(NodeLvd item)
        {
            return item.MyNodeId;
        }
    }
}
