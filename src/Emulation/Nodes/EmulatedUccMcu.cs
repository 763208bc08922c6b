/*
 * Emulates a UCC MCU extension as a CANopen node. The constructor wraps a NodeExtensionAdio10Mcu
 * built from default emulated device info, registers it as MyCanOpenNode and sets its identity
 * strings. RefreshValues writes no values, so the node keeps whatever its constructor set.
 */
using System.Collections.Generic;

using ZalmeMex.Monitoring;

using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Emulation.Nodes
{
    public class EmulatedUccMcu: EmulatedNode
    {

        public NodeExtensionAdio10Mcu MyNode;


        public EmulatedUccMcu(
            CompasGlobals compasMonitoringGlobals,
            CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes,
            uint id
        )
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
        {
            MyNode = new NodeExtensionAdio10Mcu(CompasMonitoringGlobals, localCANOpen, DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));
            // This assignment is what makes the wrapped node visible through the base class, in
            // the same way as the other emulated nodes.
            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo("SOFT 000099 01", "4004 110 XXXXX", "UCC MCCU");
        }


        public void RefreshValues()
        {
            
        }



    }
}
