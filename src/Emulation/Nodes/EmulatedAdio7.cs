using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated ADIO 7 extension: it gives its product identity.
    /// </summary>
    public class EmulatedAdio7 : EmulatedNode
    {
        public NodeExtensionAdio7 MyNode;

        public EmulatedAdio7(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
        {
            MyNode = new NodeExtensionAdio7(CompasMonitoringGlobals, localCANOpen, DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.Adio7);
        }
    }
}
