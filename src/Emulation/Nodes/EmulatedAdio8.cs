using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated ADIO 8 extension: it gives its product identity.
    /// </summary>
    public class EmulatedAdio8 : EmulatedNode
    {
        public NodeExtensionAdio8 MyNode;

        public EmulatedAdio8(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
        {
            MyNode = new NodeExtensionAdio8(CompasMonitoringGlobals, localCANOpen, DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.Adio8);
        }
    }
}
