/*
 * Builds an emulated relay extension node. The constructor draws random LSS device info for the
 * node's CAN driver and id, and marks that info as emulated. It then wraps the info in a
 * NodeExtension8R8D, which serves as the node the base class works with.
 */
using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated 4R8D/8R8D relay extension: an LSS node with a random serial number that gives its
    /// product code.
    /// </summary>
    public class EmulatedExtension8R8D : EmulatedNode
    {
        public NodeExtension8R8D MyNode;

        public EmulatedExtension8R8D(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint nodeID)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, nodeID)
        {
            var deviceInfoCanOpenNode = LssAdioExtensionType.GetRandomDeviceInfo(localCANOpen.CANDriverID, nodeID, 26);
            deviceInfoCanOpenNode.Emulated = true;
            MyNode = new NodeExtension8R8D(CompasMonitoringGlobals, localCANOpen, deviceInfoCanOpenNode);
            // MyNode and MyCanOpenNode refer to one instance, so the base node and the typed node
            // stay in step.
            MyCanOpenNode = MyNode;
            // The emulated product code is taken from the drawn LSS product id, so the two always
            // agree.
            MyNode.TheObjDictStdDeviceEntry.OdProductCode.EmulValue(deviceInfoCanOpenNode.LssInfo.ProductId);
        }
    }
}
