using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated ADIO extension: a node of type TNode (made by newNode) that gives its product identity.
    /// </summary>
    public class EmulatedAdio<TNode> : EmulatedNode where TNode : CanOpenNode
    {
        public TNode MyNode;

        protected EmulatedAdio(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id, Func<DeviceInfoCanOpenNode, TNode> newNode, PellaNor product)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
        {
            MyNode = newNode(DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(product);
        }
    }

    public class EmulatedAdio7 : EmulatedAdio<NodeExtensionAdio7>
    {
        public EmulatedAdio7(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id, info => new NodeExtensionAdio7(compasMonitoringGlobals, localCANOpen, info), PellaNors.Adio7)
        {
        }

        /// <summary>
        /// The id combines driver and node (1111 is node 111 on CAN driver 1), as the LPS remote
        /// feeding system gives it.
        /// </summary>
        public EmulatedAdio7(CompasGlobals compasMonitoringGlobals, uint id)
            : this(compasMonitoringGlobals, compasMonitoringGlobals.CANChannels[0].GetCANOpenChannelByID((int)(id / 1000)), compasMonitoringGlobals.CANChannels[0].EmulationOfNodes.ListOfNodes, id % 1000)
        {
        }
    }

    public class EmulatedAdio8 : EmulatedAdio<NodeExtensionAdio8>
    {
        public EmulatedAdio8(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id, info => new NodeExtensionAdio8(compasMonitoringGlobals, localCANOpen, info), PellaNors.Adio8)
        {
        }
    }

    public class EmulatedAdio9 : EmulatedAdio<NodeExtensionAdio9LordaDor>
    {
        public EmulatedAdio9(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id, info => new NodeExtensionAdio9LordaDor(compasMonitoringGlobals, localCANOpen, info), PellaNors.Adio9Lordador)
        {
        }
    }

    public class EmulatedAdio10 : EmulatedAdio<NodeExtensionAdio10Mcu>
    {
        public EmulatedAdio10(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id, info => new NodeExtensionAdio10Mcu(compasMonitoringGlobals, localCANOpen, info), PellaNors.Adio10)
        {
        }

        /// <summary>
        /// The id combines driver and node (1112 is node 112 on CAN driver 1), as the emulated systems of
        /// Features.Emulation give it.
        /// </summary>
        public EmulatedAdio10(CompasGlobals compasMonitoringGlobals, uint id)
            : this(compasMonitoringGlobals, compasMonitoringGlobals.CANChannels[0].GetCANOpenChannelByID((int)(id / 1000)), compasMonitoringGlobals.CANChannels[0].EmulationOfNodes.ListOfNodes, id % 1000)
        {
        }
    }
}
