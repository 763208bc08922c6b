using System.Collections.Generic;
using ZalmeMex.Can;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Base of the emulated CANopen devices. MyCanOpenNode holds the values the device serves;
    /// EmulationOfNodes hands it the SDO requests sent to its node id, and it answers them as
    /// frames received on its CANOpen bus.
    /// </summary>
    public class EmulatedNode
    {
        public readonly CompasGlobals CompasMonitoringGlobals;

        /// <summary>
        /// The bus the device is on.
        /// </summary>
        protected readonly CANOpen _CANOpen;

        public readonly uint nodeID;
        public readonly uint CANDriverID;

        /// <summary>
        /// A disabled node stays listed but sends no heartbeat and answers no SDO request.
        /// </summary>
        public bool Enabled;

        public CanOpenNode MyCanOpenNode;

        public uint NodeID
        {
            get { return nodeID; }
        }

        /// <summary>
        /// The names the emulated nodes of Features.Emulation read (that version's EmulatedNode, whose
        /// emulated ADIO nodes need products no catalogue of the tree holds, stays out): node and driver
        /// id, the node's bus and the globals.
        /// </summary>
        public uint NodeId
        {
            get { return nodeID; }
        }

        public uint CANDriverId
        {
            get { return CANDriverID; }
        }

        protected CANOpen CanOpenMgr
        {
            get { return _CANOpen; }
        }

        protected CompasGlobals CompasGlobals
        {
            get { return CompasMonitoringGlobals; }
        }

        /// <summary>
        /// The id combines driver and node: 1102 is node 102 on CAN driver 1. The node goes on
        /// that bus of the first logical CAN channel and into its list of emulated nodes.
        /// </summary>
        protected EmulatedNode(CompasGlobals compasMonitoringGlobals, uint id)
        {
            Enabled = true;
            CompasMonitoringGlobals = compasMonitoringGlobals;
            nodeID = id % 1000;
            CANDriverID = id / 1000;
            LogicalCANChannel canChannel = CompasMonitoringGlobals.CANChannels[0];
            _CANOpen = canChannel.GetCANOpenChannelByID((int)CANDriverID);
            canChannel.EmulationOfNodes.ListOfNodes.Add(new ListOfNodesKey(CANDriverID, nodeID), this);
        }

        /// <summary>
        /// The node goes on the given bus and into the given list, under its node id. The manual
        /// pages' fake equipment (PellaNor.GetFakeEquipment) makes its node on no bus (driver 0).
        /// </summary>
        protected EmulatedNode(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
        {
            Enabled = true;
            CompasMonitoringGlobals = compasMonitoringGlobals;
            _CANOpen = localCANOpen;
            nodeID = id;
            CANDriverID = localCANOpen != null ? localCANOpen.CANDriverID : 0;
            listOfNodes.Add(new ListOfNodesKey(CANDriverID, nodeID), this);
        }

        /// <summary>
        /// Hook for nodes whose values change over time; the default does nothing.
        /// </summary>
        public virtual void EmulateValues()
        {
        }

        private static int IndexSubIndex(int index, int subIndex)
        {
            // The key of the node's entries: 0x2002 sub 6 gives 0x200206.
            return (index << 8) + subIndex;
        }

        public bool RequestIsForSegmentedData(int index, int subIndex)
        {
            return MyCanOpenNode.IsSegementedEntry(IndexSubIndex(index, subIndex));
        }

        /// <summary>
        /// Read request of an entry: the node answers with its value.
        /// </summary>
        public void NewSdoDownloadRequest(int index, int subIndex)
        {
            MyCanOpenNode.EmulSdoDownloadResponse(IndexSubIndex(index, subIndex));
        }

        /// <summary>
        /// Write request of an entry: the node takes the value.
        /// </summary>
        public void NewSdoUploadRequest(int index, int subIndex, uint value)
        {
            MyCanOpenNode.EmulSdoUploadResponse(IndexSubIndex(index, subIndex), value);
        }

        /// <summary>
        /// Read request of a segmented entry: the node answers with its first segment.
        /// </summary>
        public void EmulInitiateSegmentedSdoDownloadRequest(CanMsg aCanMsg)
        {
            MyCanOpenNode.EmulSegmentedSdoDownloadResponse(aCanMsg);
        }

        /// <summary>
        /// Request of the next segment of the segmented entry being read.
        /// </summary>
        public void EmulSegmentedSdoDownloadRequest(CanMsg aCanMsg)
        {
            MyCanOpenNode.EmulNextSegmentedSdoDownloadResponse(aCanMsg);
        }
    }
}
