using System;
using System.Collections.Generic;
using System.Timers;
using ZalmeMex.Can;
using ZalmeMex.CanOpen;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Modbus.Utility;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;
using EmulatedCordex4Kw = ZalmeMex.Features.Emulation.Nodes.EmulatedCordex4Kw;

namespace ZalmeMex.Emulation
{
    /// <summary>
    /// Manage a list of emulated Can-Open nodes
    /// </summary>
    public class EmulationOfNodes
    {
        private readonly CompasGlobals _compasMonitoringGlobals;

        /// <summary>
        /// Indexed by CAN driver ID; entry 0 is the first CAN channel.
        /// </summary>
        private List<CANOpen> _CANOpens;

        /// <summary>
        /// Dictionary of key ReceiveMsg.CanID to value EmulatedNode
        /// </summary>
        public Dictionary<ListOfNodesKey, EmulatedNode> ListOfNodes;

        /// <summary>
        /// Emulation of can-open nodes.
        /// </summary>
        /// <param name="compasMonitoringGlobals">The compas monitoring globals.</param>
        /// <param name="newCanOpens">The new CAN opens.</param>
        public EmulationOfNodes(CompasGlobals compasMonitoringGlobals, List<CANOpen> newCanOpens)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
            _CANOpens = newCanOpens;
            ListOfNodes = new Dictionary<ListOfNodesKey, EmulatedNode>();
        }

        /// <summary>
        /// Removes the can node from emulation.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool RemoveCanNodeFromEmulation(ListOfNodesKey key)
        {
            // Returns false when the key is unknown, so callers can tell whether anything was
            // removed.
            if (ListOfNodes.ContainsKey(key))
            {
                ListOfNodes.Remove(key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the enable to.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns></returns>
        public bool SetEnableTo(ListOfNodesKey key, bool enable)
        {
            if (ListOfNodes.ContainsKey(key))
            {
                // A disabled node stays in the list but sends no heartbeat and ignores SDO
                // requests.
                ListOfNodes[key].Enabled = enable;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the specified key is enabled.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        /// 	<c>true</c> if the specified key is enabled; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEnabled(ListOfNodesKey key)
        {
            // Unknown keys count as disabled.
            return ListOfNodes.ContainsKey(key) && ListOfNodes[key].Enabled;
        }

        /// <summary>
        /// Adds a batch of can-nodes.
        /// </summary>
        /// <param name="numberOfRectifiers">The number of rectifiers.</param>
        /// <param name="extensionOneID">The extension one ID.</param>
        /// <param name="extensionTwoID">The extension two ID.</param>
        public void AddEmulatedNodeWithCONodeToFirstCANChannel(int numberOfRectifiers, uint extensionOneID,
                                                               uint extensionTwoID)
        {
            // Without any CAN channel nothing is added, not even the extension nodes.
            if (_CANOpens.Count > 0)
            {
                // Rectifier node IDs are 1 to numberOfRectifiers. When numberOfRectifiers is zero
                // or negative no rectifiers are added.
                for (uint i = 1; i <= numberOfRectifiers; i++)
                {
                    // The node constructor is expected to register itself in ListOfNodes; the
                    // created object is not kept here.
                    new EmulatedCordex4Kw(_compasMonitoringGlobals, _CANOpens[0].CANDriverID * 1000 + i);
                }

                new EmulatedUccMcu(_compasMonitoringGlobals, _CANOpens[0], ListOfNodes, extensionOneID);

                new EmulatedUccMcu(_compasMonitoringGlobals, _CANOpens[0], ListOfNodes, extensionTwoID);
            }
        }

        /// <summary>
        /// Adds emulated rectifiers with CO Node to first CAN channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="numberOfRectifiers">The number of rectifiers.</param>
        public void AddEmulatedRectifiersWithCONodeToCANChannel(uint channel, uint numberOfRectifiers)
        {
            // A channel index past the end of _CANOpens adds nothing.
            if (_CANOpens.Count > channel)
            {
                for (uint i = 1; i <= numberOfRectifiers; i++)
                {
                    ListOfNodesKey key = new ListOfNodesKey(channel, i);
                    // Skips node IDs already emulated on this channel so calling again does not
                    // duplicate rectifiers.
                    if (!ListOfNodes.ContainsKey(key))
                    {
                        new EmulatedCordex4Kw(_compasMonitoringGlobals, _CANOpens[(int) channel].CANDriverID * 1000 + i);
                    }
                }
            }
        }

        /// <summary>
        /// Adds emulated rectifiers with CO Node to first CAN channel.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="numberOfRectifiers">The number of rectifiers.</param>
        public void AddEmulatedRectifiersWithCONodeToCANChannel(Equipment parent, uint channel, uint numberOfRectifiers)
        {
            for (uint i = 1; i <= numberOfRectifiers; i++)
            {
                // Unlike the overload above, there is no channel range check and no duplicate
                // check here; parent is not used.
                new EmulatedCordex4Kw(_compasMonitoringGlobals, _CANOpens[(int) channel].CANDriverID * 1000 + i);
            }
        }

        /// <summary>
        /// Emulates LSS discovery.
        /// </summary>
        /// <param name="logicalCAN">The logical CAN.</param>
        public void EmulateLssDiscovery(LogicalCANChannel logicalCAN)
        {
            foreach (EmulatedNode emNode in ListOfNodes.Values)
            {
                if (emNode.MyCanOpenNode.InfoCO.IsLss)
                {
                    // CANDriverID must be a valid index into CANOpenChannels of the given logical
                    // channel.
                    // The LSS master keeps what its discovery found (LssMaster.DicoLssDevices, which StartInventory keeps
                    // in PcEmulator mode): the emulated discovery hands it the device too.
                    logicalCAN.CANOpenChannels[(int) emNode.CANDriverID].LSSMaster.DicoLssDevices[(byte) emNode.nodeID] = emNode.MyCanOpenNode.InfoCO.GetCopy();
                    logicalCAN.CANOpenChannels[(int) emNode.CANDriverID].AddNodeLss(emNode.MyCanOpenNode.InfoCO);
                }
            }
        }

        // SIMULATION  *************************************************

        /// <summary>
        ///Simulate nodes sending heart-beat.
        /// </summary>
        public void SimulateHeartbeat()
        {
            foreach (EmulatedNode emNode in ListOfNodes.Values)
            {
                if (emNode.Enabled)
                {
                    // put a new received message in tge CanOpenNode beeing emulated
                    CanMsg sr = new CanMsg(0x700 + emNode.nodeID, 0, new Byte[8], CanMsg.MsgtypeStandard);
                    // The heartbeat COB-ID is 0x700 plus the node ID, e.g. node 3 sends on 0x703,
                    // with eight zero data bytes.
                    emNode.MyCanOpenNode.CANOpen.AddSimulatedReceivedMsg(sr);
                    // update the hart-beat time-out
                    emNode.MyCanOpenNode.ResetHeartBeatTimeOut();
                }
            }
        }

        /// <summary>
        /// Initiate segmented SDO download request. without TOGGLE      (Data [0] = 0x60) (Only Cordex and ECC H)
        /// </summary>
        /// <param name="aCaNmsg">A abstract can MSG.</param>
        /// <param name="CANDriverID">ID of the receiving can driver</param>
        public void Decode(CanMsg aCaNmsg, uint CANDriverID)
        {
            // Only SDO client-to-server COB-IDs 0x601 to 0x6FF are handled; node ID is the offset
            // from 0x600, e.g. 0x605 is node 5.
            if ((aCaNmsg.Id > 0x600) && (aCaNmsg.Id < 0x700))
            {
                int nodeID = (int) aCaNmsg.Id - 0x600;
                int cs = aCaNmsg.Data[0] & 0xE0; // Client command specifier (bits 7, 6 and 5)
                // Index is little-endian in bytes 1 and 2, e.g. bytes 0x21 0x20 give 0x2021.
                int corrIndex = (aCaNmsg.Data[2] << 8) + aCaNmsg.Data[1];
                int numSubIndex = aCaNmsg.Data[3];
                ListOfNodesKey key = new ListOfNodesKey(CANDriverID, (uint) nodeID);
                // Requests for unknown or disabled nodes are dropped without any reply.
                if (!ListOfNodes.ContainsKey(key))
                {
                    return; //the node doesn't exist
                }
                if (!ListOfNodes[key].Enabled)
                {
                    return; //the node is disabled
                }

                // Only the top three bits of byte 0 select the command, so size and toggle bits do
                // not change the branch.
                switch (cs)
                {
                    case 0x40:
                        // SDO download request
                        if (ListOfNodes[key].RequestIsForSegmentedData(corrIndex, numSubIndex))
                        {
                            ListOfNodes[key].EmulInitiateSegmentedSdoDownloadRequest(aCaNmsg);
                        }
                        else
                        {
                            ListOfNodes[key].NewSdoDownloadRequest(corrIndex, numSubIndex);
                        }
                        break;

                    case 0x70: // Segment download, toggle is 1 (alternate each transfer)
                    case 0x60: // Segment download, toggle is 0 = FALSE <= [FIRST MESSAGE OF A SEGMENTED REQUEST]
                        // Segments are only handled while a segmented download started by case
                        // 0x40 is in progress.
                        if (ListOfNodes[key].MyCanOpenNode.BusyOdEntSegmented != null)
                        {
                            ListOfNodes[key].EmulSegmentedSdoDownloadRequest(aCaNmsg);
                        }
                        break;

                    case 0x20:
                        // SDO upload request (normal)
                        if (corrIndex == 0x2021)
                        {
                            uint value = 0;
                            // Bytes 4 to 7 form a little-endian value; only bytes inside Length
                            // are added, e.g. Length 6 with bytes 0x34 0x12 gives 0x1234.
                            if (aCaNmsg.Length > 4)
                            {
                                value += aCaNmsg.Data[4];
                            }
                            if (aCaNmsg.Length > 5)
                            {
                                value += ((uint) aCaNmsg.Data[5]) << 8;
                            }
                            if (aCaNmsg.Length > 6)
                            {
                                value += ((uint) aCaNmsg.Data[6]) << 16;
                            }
                            if (aCaNmsg.Length > 7)
                            {
                                value += ((uint) aCaNmsg.Data[7]) << 24;
                            }
                            ListOfNodes[key].NewSdoUploadRequest(corrIndex, numSubIndex, value);
                        }
                        break;
                }
            }
        }
    }
}
