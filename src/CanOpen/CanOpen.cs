/*
 * Wraps one physical CAN channel with a CANopen layer. It keeps the nodes seen on the bus in
 * DicoCanOpenNode, keyed by node id, and builds NMT, PDO and SDO frames that it queues on the
 * channel. Each received frame is routed by its COB-ID to the matching node, to the controller's
 * own NodeCompas, or to the LSS master. Nodes are added from boot-up/heartbeat frames, from LSS or
 * by a caller, are swapped for their full form by CheckDicoCanOpenNodeToAssign, and are dropped by
 * ManageNodes once unavailable. Most dictionary access locks DicoCanOpenNode itself. One bus-wide
 * flag links the segmented SDO download senders to the decoder, and the last segment drives the
 * Bootloader's state.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Text;
using System.Collections.Generic;
using ZalmeMex.Can;
using ZalmeMex.Can.Bootloader;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;
using IPhysicalCANChannel = ZalmeMex.Features.CanBus.IPhysicalCANChannel;
using NodeCompas = ZalmeMex.Monitoring.NodeCompas;
using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Emulation;
using ZalmeMex.Elements;
using ZalmeMex.Inventory;

namespace ZalmeMex.CanOpen
{
    /// <summary>
    /// Besides the CANopen services, the class implements IPhysicalCANChannel by handing the
    /// channel calls (the PHD region) straight to the wrapped PhysicalCANChannel, so callers can
    /// use it in place of the raw channel.
    /// </summary>
    public class CANOpen : IPhysicalCANChannel
    {
        #region Event
        public event EventHandler CANNodeAddedEvent;
        protected virtual void OnCANNodeAdded(NodeEventArgs<CanOpenNode> e)
        {
            // The delegate is copied to a local before the null test, so an unsubscribe on another
            // thread between the test and the call cannot leave a null to invoke. The args are
            // NodeEventArgs<CanOpenNode> passed through a plain EventHandler, so subscribers must
            // cast them back.
            EventHandler handler = CANNodeAddedEvent;
            if (handler != null) handler(this, e);
        }
        public event EventHandler CANNodeRemovedEvent;
        protected virtual void OnCANNodeRemoved(NodeEventArgs<CanOpenNode> e)
        {
            EventHandler handler = CANNodeRemovedEvent;
            if (handler != null) handler(this, e);
        }
        #endregion
        /// <summary>
        /// Node id 127. RpdoSend treats it as "every node" and skips its existence checks, and the
        /// decoder sends SDO uploads answered from node 127 to NodeCompas when no node is stored
        /// under that id.
        /// </summary>
        public static readonly uint BroadcastID = 127;
        ZalmeMex.Can.PhysicalCANChannel physicalCANChannel;
        NodeCompas _NodeCompas;
        /// <summary>
        /// The physical channel this bus sends on (the controller's own node sends its SDO answers and its
        /// probe for another controller through it).
        /// </summary>
        public ZalmeMex.Can.PhysicalCANChannel PhysicalCANChannel
        {
            get { return physicalCANChannel; }
        }
        /// <summary>
        /// The controller's own node on this bus (node 127): it answers the SDO requests addressed to it and
        /// probes for another controller (the self-test of Monitoring/ControllerHelper).
        /// </summary>
        public NodeCompas NodeCompas
        {
            get { return _NodeCompas; }
        }
        public Bootloader _Bootloader;
        private LssMaster _LSSMaster;
        /// <summary>
        /// Node id to node, for every node currently known on this bus. Other code locks this
        /// instance to serialise access, and Monitor locks are reentrant, so AddCanOpenNode and
        /// RemoveCanOpenNode can be called while the lock is already held, as the decoder and
        /// CheckDicoCanOpenNodeToAssign do.
        /// </summary>
        public readonly Dictionary<uint, CanOpenNode> DicoCanOpenNode;
        /// <summary>
        /// Sorted node ids that MissingNodeOnTheBus expects to find in DicoCanOpenNode; it is
        /// filled by SetRequiredNodeIdsFromString.
        /// </summary>
        public List<uint> RequiredNodeId; //En attendant la config.
        private readonly CompasGlobals _compasMonitoringGlobals;
        /// <summary>
        /// When set, the decoder also writes every SDO upload and download response to the debug
        /// list, not only the SDO aborts.
        /// </summary>
        public bool FullDebug;
        /// <summary>
        /// Counts the nodes created from boot-up/heartbeat frames in DecodeCANOpenMsg; nothing in
        /// this class reads it.
        /// </summary>
        public int node_added;
        public LssMaster LSSMaster
        {
            get { return _LSSMaster; }
            set { _LSSMaster = value; }
        }
        public void RemoveCanOpenNode(uint id)
        {
            // The removed event is raised inside the lock, so handlers still find the node in the
            // dictionary and must not wait on another thread that takes this lock. A node whose
            // type is still the default value is dropped without writing a site event.
            lock (DicoCanOpenNode)
            {
                if (DicoCanOpenNode.ContainsKey(id))
                {
                    CanOpenNode removedNode = DicoCanOpenNode[id];
                    if (removedNode.MyCanOpenNodeType != default(CanOpenNodeType))
                        _compasMonitoringGlobals.Site.AddEvent(new ElementEvent(_compasMonitoringGlobals.Site.GetUniqueEventId(), "CAN Bus Node Removed : " + id.ToString(CompasStaticVars.TheCultureInfo), SomeEnum.SeverityType.None));
                    OnCANNodeRemoved(new NodeEventArgs<CanOpenNode>(removedNode));
                    // The flag is set on the node object itself, so code that still holds a
                    // reference after removal can see the driver dropped it.
                    removedNode.HasBeenRemovedByCanOpenDriver = true;
                    DicoCanOpenNode.Remove(id);
                }
            }
        }

        public void AddCanOpenNode(CanOpenNode newNode)
        {
            lock (DicoCanOpenNode)
            {
                // An id that is already present leaves the dictionary unchanged and raises no
                // event. The first node stored under an id is kept until RemoveCanOpenNode takes
                // it out.
                uint id = newNode.MyNodeId;
                if (DicoCanOpenNode.ContainsKey(id) == false)
                {
                    DicoCanOpenNode.Add(id, newNode);
                    // The added event fires for every new id, but only a fully created node is
                    // logged and handed to Devices.Manage. A partial node gets both later, when
                    // CheckDicoCanOpenNodeToAssign removes it and adds its full replacement.
                    OnCANNodeAdded(new NodeEventArgs<CanOpenNode>(newNode));
                    //Si le node est complement caractérisé, on notifie le log
                    if (newNode.NodeFullyCreated)
                    {
                        string stringNodeId = newNode.MyNodeId.ToString(CompasStaticVars.TheCultureInfo);
                        // With more than one physical channel the log tags the id with the driver,
                        // so node 12 on driver 1 reads "CAN1:12".
                        if (_compasMonitoringGlobals.PhysicalCANChannels.Count > 1)
                            stringNodeId = "CAN" + CANDriverID + ":" + stringNodeId;

                        _compasMonitoringGlobals.Site.AddEvent(new ElementEvent(_compasMonitoringGlobals.Site.GetUniqueEventId(), "CAN Bus Node Detected : " + stringNodeId, SomeEnum.SeverityType.None));
                        _compasMonitoringGlobals.Devices.Manage(newNode);
                    }
                }
                else
                {
                    GC.KeepAlive(id);
                }
            }
        }
        /// <summary>
        /// LssMaster and NodeCompas get this instance before physicalCANChannel is stored, so
        /// during their construction the PhysicalCANChannel property of this object still returns
        /// null. LssMaster receives the channel directly. The emulation handler is attached to the
        /// channel here.
        /// </summary>
        public CANOpen(CompasGlobals compasMonitoringGlobals, PhysicalCANChannel newPhysicalCANChannel, EmulationOfNodes emulationHandler, Bootloader localBootloader)
        {
            DicoCanOpenNode = new Dictionary<uint, CanOpenNode>();
            RequiredNodeId = new List<uint>();
            _compasMonitoringGlobals = compasMonitoringGlobals;
            _LSSMaster = new LssMaster(newPhysicalCANChannel, this, _compasMonitoringGlobals);
            _NodeCompas = new NodeCompas(compasMonitoringGlobals, this);
            _Bootloader = localBootloader;
            physicalCANChannel = newPhysicalCANChannel;
            physicalCANChannel.m_EmulationHandler = emulationHandler;
        }





        /// <summary>
        /// Parses a comma-separated list such as "5,3", with each element passed to the helper with
        /// bounds 1 and 127, and stores it sorted as [3,5]. The empty string clears the list and
        /// returns true. The first element that fails to parse returns false.
        /// </summary>
        public bool SetRequiredNodeIdsFromString(string astring)
        {
            if (astring == "")
            {
                RequiredNodeId = new List<uint>();
                return true;
            }

            String[] elemRequiredCO = astring.Split(',');
            List<uint> tmpReq = new List<uint>();
            for (int k = 0; k < elemRequiredCO.Length; k++)
            {
                uint value = 0;
                if (SomeFunctions.TryParseAndWriteUInt(elemRequiredCO[k], ref value, 1, 127) == true)
                    tmpReq.Add(value);
                else
                    return false;

                tmpReq.Sort();
                RequiredNodeId = tmpReq;
            }
            return true;
        }


        /// <summary>
        /// Gives the LSS range as "start-end", for example "10-40", the same form
        /// SetLssNodeIdRangeFromString accepts.
        /// </summary>
        public string GetRectifierNodeIdRangeString()
        {
            return LSSMaster.StartID + "-" + LSSMaster.EndID;
        }
        /// <summary>
        /// Only a value splitting into exactly two parts on '-' is parsed, so "10" and "1-2-3"
        /// return false. Each bound is checked with the helper against 1 and 100 before both are
        /// written to LSSMaster as bytes. "10-40" sets StartID 10 and EndID 40.
        /// </summary>
        public bool SetLssNodeIdRangeFromString(string value)
        {
            string[] range = value.Split('-');
            uint startId = 1;
            uint endId = 80;
            if (range.Length == 2)
            {
                //On vérifie que les valeurs passé soit correctes.
                bool resParseStartId = SomeFunctions.TryParseAndWriteUInt(range[0], ref startId, 1, 100);
                bool resParseEndId = SomeFunctions.TryParseAndWriteUInt(range[1], ref endId, 1, 100);

                if ((resParseStartId == true) && (resParseEndId == true))
                {
                    LSSMaster.StartID = (byte)startId;
                    LSSMaster.EndID = (byte)endId;
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Joins RequiredNodeId with commas, so [2,5] gives "2,5" and an empty list gives "".
        /// </summary>
        public string GetRequiredNodeIdString()
        {
            String resultString = "";
            for (int i = 0; i < RequiredNodeId.Count; i++)
            {
                if (i > 0)
                    resultString += ",";
                resultString += RequiredNodeId[i].ToString(CompasStaticVars.TheCultureInfo);
            }
            return resultString;
        }

        /// <summary>
        /// Returns true as soon as one required id has no node in DicoCanOpenNode. An empty
        /// required list always gives false. This method reads the dictionary without taking its
        /// lock.
        /// </summary>
        public bool MissingNodeOnTheBus()
        {
            for (int i = 0; i < RequiredNodeId.Count; i++)
            {
                if (DicoCanOpenNode.ContainsKey(RequiredNodeId[i]) == false)
                    return true;
            }
            return false;
        }
        public void AskNecessaryRefreshs()
        {
            lock (DicoCanOpenNode)
            {
                // Each node decides for itself what it needs to refresh. The whole pass runs
                // inside the dictionary lock.
                foreach (CanOpenNode node in DicoCanOpenNode.Values)
                    node.AskNecessaryRefresh();
            }
        }

        /// <summary>
        /// The object dictionary of every node of the bus, node after node (the diagnostics'
        /// ods.txt).
        /// </summary>
        public void AppendOdsInfo(StringBuilder str)
        {
            // The nodes are copied under the lock and dumped after releasing it, so the per-node
            // AppendAllInfo calls do not hold up the decoder or node add/remove.
            CanOpenNode[] nodes;
            lock (DicoCanOpenNode)
            {
                nodes = new CanOpenNode[DicoCanOpenNode.Count];
                DicoCanOpenNode.Values.CopyTo(nodes, 0);
            }
            str.Append("Object dictionnaries: " + nodes.Length.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n");
            foreach (CanOpenNode canNode in nodes)
            {
                str.Append("#############################################\r\n");
                str.Append("Node " + canNode.MyNodeId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n");
                str.Append("#############################################\r\n");
                canNode.AppendAllInfo(str);
                str.Append("\r\n\r\n\r\n");
            }
        }

        public StringBuilder GetBandwithStat()
        {
            StringBuilder s = new StringBuilder();
            float totalByS = 0;
            lock (DicoCanOpenNode)
            {
                foreach (CanOpenNode node in DicoCanOpenNode.Values)
                {
                    // Each node's upload rate is doubled before it is printed and added to the
                    // total. The F3 format uses the current culture rather than TheCultureInfo.
                    float bySec = node.GetotalUploadBySecond() * 2;
                    totalByS += bySec;
                    s.Append((node.MyNodeId.ToString(CompasStaticVars.TheCultureInfo) + " : " + bySec.ToString("F3") + "Msg/sec\r\n"));
                }
            }
            s.Append("TOTAL: " + totalByS.ToString("F3"));
            return s;
        }

        /* HTML */
        public StringBuilder GetHtmlcanOpen()
        {
            StringBuilder res = new StringBuilder("<table class=\"centered-table\">");
            res.Append("<tr>");
            res.Append("<th class=\"line_name\">Node ID</th>");
            res.Append("<th class=\"line_name\">Node Available</th>");
            res.Append("<th class=\"line_name\">HW Info</th>");
            res.Append("<th class=\"line_name\">SW Info</th>");
            res.Append("<th class=\"line_name\">Product Name</th>");
            res.Append("</tr>");
            lock (DicoCanOpenNode)
            {
                // The keys are copied and sorted so the table rows run in ascending node id
                // whatever the dictionary order.
                List<uint> lstIDS = new List<uint>();
                foreach (uint id in DicoCanOpenNode.Keys)
                    lstIDS.Add(id);
                lstIDS.Sort();
                foreach (uint id in lstIDS)
                {
                    CanOpenNode node = DicoCanOpenNode[id];
                    res.Append("<tr>");
                    res.Append("<th class=\"cell_left\">" + node.MyNodeId.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
                    res.Append("<th class=\"cell_left\">");
                    if (node.IsAvailable)
                        res.Append("true - Heartbeat(" + node.MsBetweenHeartBeat.ToString(CompasStaticVars.TheCultureInfo) + " ms)");
                    else
                        res.Append("false");
                    res.Append("<br>");
                    // The availability cell also shows the time since the node last communicated,
                    // and the heartbeat period when the node is available.
                    res.Append("Last Comm : " + node.DurationSinceLastCommunication.ToString() + "ms ago");
                    res.Append("</th>");
                    res.Append("<th class=\"cell_left\">" + node.HwInfo + "</th>");
                    res.Append("<th class=\"cell_left\">" + node.SwInfo + "</th>");
                    res.Append("<th class=\"cell_left\">" + node.ProductName + "</th>");
                    res.Append("</tr>");
                }
            }
            res.Append("</table>");
            // Wraps the table in a titled HTML block whose remaining arguments are passed as they
            // stand.
            ZalmeMex.WebSrv.Content.HtmlGenerator.IncludeInHtmlBlock(ref res, "CAN Bus Nodes", 1, "canopen");
            return res;
        }

        public string GetCsvNodeIdList()
        {
            // The sorted list is null when no node is known, and that case gives "". Ids {7,3,12}
            // give "3,7,12".
            uint[] listId = GetSortedIntNodeIdList();
            if (listId == null)
                return "";
            string result = "";
            foreach (uint id in listId)
            {
                if (result != "")
                    result += ",";
                result += id.ToString(CompasStaticVars.TheCultureInfo);
            }
            return result;
        }


        /// <summary>
        /// Returns the node ids in ascending order, or null, not an empty array, when the
        /// dictionary is empty, so callers must test for null.
        /// </summary>
        public uint[] GetSortedIntNodeIdList()
        {
            lock (DicoCanOpenNode)
            {
                uint[] nodeIds = new uint[1];
                if (DicoCanOpenNode.Count > 0)
                {
                    int cpt = 0;
                    nodeIds = new uint[DicoCanOpenNode.Count];
                    foreach (UInt32 key in DicoCanOpenNode.Keys)
                    {
                        nodeIds[cpt] = key;
                        cpt++;
                    }
                    Array.Sort(nodeIds);
                    return nodeIds;
                }
                else
                    return null;
            }
        }


        #region CANOpen Commands
        public void RpdoSend(UInt32 nodeId, UInt32 rpodId, byte[] array)
        {
            // For the broadcast id the existence and availability checks are skipped. Any other id
            // must be a known, available node, or nothing is sent.
            if (nodeId != BroadcastID)
            {
                if (DicoCanOpenNode.ContainsKey(nodeId) == false)
                    return;

                if (DicoCanOpenNode[nodeId].IsAvailable == false)
                    return;

            }

            CanMsg sdoMsg = new CanMsg();
            // Only RPDO numbers 1 to 3 and node ids 1 to 127 build a frame; other values are
            // dropped silently. The COB-ID is 0x200 + node + 0x100 per extra RPDO, so node 5 with
            // RPDO 2 gives 5 + 512 + 256 = 773 (0x305).
            if ((rpodId > 0) && (rpodId < 4) && (nodeId <= 127) && (nodeId > 0))
            {
                sdoMsg.Id = (ushort)(nodeId + (128 * 4) + ((rpodId - 1) * 0x100));
                // The DLC is taken from the array, so the caller must give at most 8 bytes.
                sdoMsg.Length = (byte)(array.Length);
                sdoMsg.Data = array;
                sdoMsg.MsgType = CanMsg.MsgtypeStandard;
                //Asservissement sur la queue trame
                physicalCANChannel.AddToSendMessageQueueIfNotExist(sdoMsg, true);
            }
        }
        public void TpdoRemoteRequest(uint id, byte tpdoID)
        {
            // Unlike RpdoSend, this only needs the node to be known, not available.
            if (DicoCanOpenNode.ContainsKey(id) == false)
                return;

            CanMsg sdoMsg = new CanMsg();
            if ((tpdoID > 0) && (tpdoID < 4) && (id <= 127) && (id > 0))
            {
                // The TPDO COB-ID is 0x180 + node + 0x100 per extra TPDO, so node 5 with TPDO 1
                // gives 5 + 384 = 389 (0x185). The remote frame carries no data, and the node
                // answers with that TPDO, which the decoder routes back to it.
                sdoMsg.Id = (ushort)((id + (128 * 3)) + ((tpdoID - 1) * 0x100));
                sdoMsg.Length = 0; // RTR, no data
                sdoMsg.MsgType = CanMsg.MsgtypeRtr;											// Enable RTR in message object
                //Asservissement sur la queue trame
                physicalCANChannel.AddToSendMessageQueueIfNotExist(sdoMsg, false);
            }
        }
        public void SdoUploadRequestSegmented(uint id, Boolean toggle)
        {
            if (DicoCanOpenNode.ContainsKey(id) == false)
                return;

            if (DicoCanOpenNode[id].IsAvailable == false)
                return;

            CanMsg sdoMsg = new CanMsg();
            // The request goes to the node's SDO receive COB-ID, 0x600 + node. Command 0x60 asks
            // for the next upload segment, and 0x70 sets the toggle bit, which must alternate from
            // one segment to the next.
            sdoMsg.Id = (UInt16)(id + (6 * 256));
            sdoMsg.Length = 8;
            sdoMsg.Data[0] = 0x60;
            if (toggle)
                sdoMsg.Data[0] = 0x70;
            physicalCANChannel.AddToSendMessageQueueIfNotExist(sdoMsg, true);
        }

        public void SdoUploadRequest(UInt32 id, UInt16 index, Byte subindex)
        {
            if (DicoCanOpenNode.ContainsKey(id) == false)
                return;

            CanMsg sdoMsg = new CanMsg();
            // Initiate-upload request (command 0x40). The index is sent little-endian, so index
            // 0x1018 sub 1 gives bytes 40 18 10 01. The node is told through NewSdoRequest, and
            // its answer comes back through the SDOtx branch of DecodeCANOpenMsg.
            sdoMsg.Id = (UInt16)(id + (6 * 256));
            sdoMsg.Length = 4;
            sdoMsg.Data[0] = 0x40;
            sdoMsg.Data[1] = (byte)(index & 0xFF);
            sdoMsg.Data[2] = (byte)(index >> 8);
            sdoMsg.Data[3] = subindex;

            physicalCANChannel.AddToSendMessageQueueIfNotExist(sdoMsg, false);
            DicoCanOpenNode[id].NewSdoRequest();
        }

        public bool SdoDownloadRequest(UInt32 nodeID, UInt16 index, Byte subIndex, Byte size, UInt32 data)
        {
            // Sending is refused while the channel is not ready, unless CAN is being emulated;
            // unknown nodes are refused too. Only expedited transfers of up to 4 bytes are built;
            // a larger size returns false.
            if ((physicalCANChannel.IsReady == false) && (CompasStaticVars.IsEmulatingCan == false))
                return false;

            if (DicoCanOpenNode.ContainsKey(nodeID) == false)
                return false;

            if (size <= 4)
            {
                CanMsg msg = new CanMsg();
                msg.Id = 1536 + nodeID;
                msg.Length = (byte)(4 + size);
                // The command byte is 0x23 with the count of unused data bytes in bits 2-3. Size 4
                // gives 0x23, size 2 gives 0x23 + 8 = 0x2B, size 1 gives 0x2F. The data bytes
                // follow least significant first.
                msg.Data[0] = (byte)(0x23 + ((4 - size) << 2));
                msg.Data[1] = (byte)(index & 0xFF);
                msg.Data[2] = (byte)(index >> 8);
                msg.Data[3] = subIndex;
                if (size > 0)
                    msg.Data[4] = (byte)(data & 0xFF);
                if (size > 1)
                    msg.Data[5] = (byte)((data & 0xFF00) >> 8);
                if (size > 2)
                    msg.Data[6] = (byte)((data & 0xFF0000) >> 16);
                if (size > 3)
                    msg.Data[7] = (byte)((data & 0xFF000000) >> 24);
                physicalCANChannel.AddToSendMessageQueueIfNotExist(msg, true);
                DicoCanOpenNode[nodeID].NewSdoRequest();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Answers a download request made to this controller's node. The reply goes on the SDO
        /// transmit COB-ID, 0x580 + node id, with command 0x60 and the same index and subindex.
        /// </summary>
        public void SdoDownloadResponse(UInt32 nodeID, UInt16 index, Byte subIndex)
        {
            if ((physicalCANChannel.IsReady == false) && (CompasStaticVars.IsEmulatingCan == false))
                return;

            CanMsg msg = new CanMsg();
            msg.Id = 1408 + nodeID;
            msg.Length = 4;
            msg.Data[0] = (byte)0x60;
            msg.Data[1] = (byte)(index & 0xFF);
            msg.Data[2] = (byte)(index >> 8);
            msg.Data[3] = subIndex;

            physicalCANChannel.AddToSendMessageQueueIfNotExist(msg, false);
        }
        /// <summary>
        /// Upload answer from this controller's node with up to 4 data bytes; a larger size sends
        /// nothing. The command is 0x43 ORed with the unused-byte count in bits 2-3, so size 2
        /// gives 0x4B.
        /// </summary>
        public void SdoUploadResponse(UInt32 nodeID, UInt16 index, Byte subIndex, Byte size, UInt32 data)
        {
            if ((physicalCANChannel.IsReady == false) && (CompasStaticVars.IsEmulatingCan == false))
                return;

            if (size <= 4)
            {
                CanMsg msg = new CanMsg();
                msg.Id = 1408 + nodeID;
                msg.Length = (byte)(4 + size);
                msg.Data[0] = (byte)(0x43 | ((4 - size) << 2));
                msg.Data[1] = (byte)(index & 0xFF);
                msg.Data[2] = (byte)(index >> 8);
                msg.Data[3] = subIndex;

                if (size > 0)
                    msg.Data[4] = (byte)(data & 0xFF);
                if (size > 1)
                    msg.Data[5] = (byte)((data & 0xFF00) >> 8);
                if (size > 2)
                    msg.Data[6] = (byte)((data & 0xFF0000) >> 16);
                if (size > 3)
                    msg.Data[7] = (byte)((data & 0xFF000000) >> 24);
                physicalCANChannel.AddToSendMessageQueueIfNotExist(msg, true);
            }
        }
        public bool ResetNodeFromString(string value)
        {
            uint nodeId = 0;
            // The text is parsed with the helper against bounds 0 and 128. Once it parses, true is
            // returned even if ResetNode then sends nothing for an unknown node.
            if (SomeFunctions.TryParseAndWriteUInt(value, ref nodeId, 0, 128))
            {
                ResetNode(nodeId);
                return true;
            }
            return false;
        }
        //Reset Node
        public void ResetNode(uint nodeid)
        {
            lock (DicoCanOpenNode)
            {
                if (DicoCanOpenNode.ContainsKey(nodeid) == false)
                    return;
                // NMT command 0x81 (reset node) addressed to the node id, queued on COB-ID 0
                // through the priority queue. It is sent only for a node already in the
                // dictionary.
                byte[] message = new byte[2];
                message[0] = 0x81;
                message[1] = (byte)nodeid;
                physicalCANChannel.AddToPrioritySendMessageQueue(0x000, 0x02, message);
            }
        }
        //NMT (Node Control)

        //NMT Node Control Service
        public void NmtStop(byte nodeid)
        {
            // NMT 0x02 (stop) goes out without checking the dictionary. In CANopen NMT a node id
            // of 0 addresses every node.
            byte[] message = new byte[2];
            message[0] = 0x02;
            message[1] = nodeid;
            physicalCANChannel.AddToPrioritySendMessageQueue(0x0000, 0x02, message);
        }
        public void NmtGoOperationnal(byte nodeid)
        {
            // NMT 0x01 (start, into operational) goes out without checking the dictionary, like
            // NmtStop.
            byte[] message = new byte[2];
            message[0] = 0x01;
            message[1] = nodeid;
            physicalCANChannel.AddToPrioritySendMessageQueue(0x0000, 0x02, message);
        }
        #endregion
        /// <summary>
        /// Routes one received frame by COB-ID range. The order of the tests matters because each
        /// branch returns once it has handled its range. Frames that match no range, and SDO
        /// requests to ids other than 127, are ignored.
        /// </summary>
        public void DecodeCANOpenMsg(CanMsg msg)
        {
            //Cas absurde
            if ((msg.Id >= (128)) && (msg.Id < (384)))
                return;

            //TPDO1
            if ((msg.Id >= (384)) && (msg.Id < (640)))
            {
                // Each TPDO window is 256 ids wide. A frame in the upper half of a window, such as
                // 0x205, gives an id of 128 or more, which reaches a node only if one is stored
                // under that id. The data is copied to an array of exactly msg.Length bytes before
                // it goes to the node's PDO object, which only runs when that object exists.
                UInt32 id = msg.Id - (384);
                lock (DicoCanOpenNode)
                {
                    if ((DicoCanOpenNode.ContainsKey(id)) && (DicoCanOpenNode[id].Tpdo1 != null))
                    {
                        byte[] data = new byte[msg.Length];
                        for (int i = 0; i < msg.Length; i++)
                            data[i] = msg.Data[i];
                        DicoCanOpenNode[id].Tpdo1.OnReivedPdoStandard(data, msg.Length);
                    }
                }
                return;
            }
            //TPDO2
            if ((msg.Id >= (640)) && (msg.Id < (896)))
            {
                UInt32 id = msg.Id - (640);
                lock (DicoCanOpenNode)
                {
                    if ((DicoCanOpenNode.ContainsKey(id)) && (DicoCanOpenNode[id].Tpdo2 != null))
                    {
                        byte[] data = new byte[msg.Length];
                        for (int i = 0; i < msg.Length; i++)
                            data[i] = msg.Data[i];
                        DicoCanOpenNode[id].Tpdo2.OnReivedPdoStandard(data, msg.Length);
                    }
                }
                return;
            }
            //TPDO3
            if ((msg.Id >= (896)) && (msg.Id < (1152)))
            {
                UInt32 id = msg.Id - (896);
                lock (DicoCanOpenNode)
                {
                    if ((DicoCanOpenNode.ContainsKey(id)) && (DicoCanOpenNode[id].Tpdo3 != null))
                    {
                        byte[] data = new byte[msg.Length];
                        for (int i = 0; i < msg.Length; i++)
                            data[i] = msg.Data[i];
                        DicoCanOpenNode[id].Tpdo3.OnReivedPdoStandard(data, msg.Length);
                    }
                }
                return;
            }
            //TPDO4
            if ((msg.Id >= (1152)) && (msg.Id < (1408)))
            {
                UInt32 id = msg.Id - (1152);
                lock (DicoCanOpenNode)
                {
                    if ((DicoCanOpenNode.ContainsKey(id)) && (DicoCanOpenNode[id].Tpdo4 != null))
                    {
                        byte[] data = new byte[msg.Length];
                        for (int i = 0; i < msg.Length; i++)
                            data[i] = msg.Data[i];
                        DicoCanOpenNode[id].Tpdo4.OnReivedPdoStandard(data, msg.Length);
                    }
                }
                return;
            }
            //SDOtx
            if ((msg.Id >= (1408)) && (msg.Id < (1536)))
            {
                // The key built here is index shifted left 8 plus subindex, not the bare index.
                // Bytes 18 10 01 for index 0x1018 sub 1 give 0x101801, and this combined value is
                // what the node callbacks receive.
                UInt32 nodeId = msg.Id - (1408);
                byte ccs = (byte)((msg.Data[0] & 0xE0) >> 5);
                Int32 index = msg.Data[2] << 16;
                index += msg.Data[1] << 8;
                index += msg.Data[3];
                // Bits 2-3 of the command give the unused byte count, so size = 4 - n. For 0x4B, n
                // = 2 and size = 2, giving data = Data[4] + Data[5] << 8. A command with those
                // bits clear yields size 4.
                byte size = (byte)((4 - ((msg.Data[0] & 0x0C) / 4)));

                UInt32 data = 0;
                switch (size)
                {
                    case 1:
                        data = msg.Data[4];
                        break;
                    case 2:
                        data = (UInt32)(msg.Data[4] + (msg.Data[5] << 8));
                        break;
                    case 3:
                        data = (UInt32)(msg.Data[4] + (msg.Data[5] << 8) + (msg.Data[6] << 16));
                        break;
                    case 4:
                        data = (UInt32)(msg.Data[4] + (msg.Data[5] << 8) + (msg.Data[6] << 16) + (msg.Data[7] << 24));
                        break;
                }
                //SDO Error
                if (msg.Data[0] == (0X80))
                {
                    lock (DicoCanOpenNode)
                    {
                        _compasMonitoringGlobals.Debug.AddToListDebug("CANOpen SDO Error " + data.ToString("X") + " - Node:" + nodeId.ToString(CompasStaticVars.TheCultureInfo) + " Index:" + index.ToString("X") + " Data:" + data.ToString(CompasStaticVars.TheCultureInfo));
                        if (DicoCanOpenNode.ContainsKey(nodeId))
                            DicoCanOpenNode[nodeId].OnSdoUploadResponseError(index, data);
                    }
                }
                //SDO Download Response
                else if (msg.Data[0] == (0X60))
                {
                    lock (DicoCanOpenNode)
                    {
                        if (FullDebug)
                            _compasMonitoringGlobals.Debug.AddToListDebug("SDO Download Response : " + nodeId.ToString(CompasStaticVars.TheCultureInfo) + ":" + index.ToString("X") + ":" + data.ToString(CompasStaticVars.TheCultureInfo));

                        if (DicoCanOpenNode.ContainsKey(nodeId))
                            DicoCanOpenNode[nodeId].OnSdoDownloadResponse(index);
                    }
                }
                else if ((msg.Data[0] == 0x20) || (msg.Data[0] == 0x30))
                {
                    // Command 0x20 or 0x30 is the node's acknowledgement of a download segment,
                    // with or without the toggle bit. While the Bootloader is active for an LSS
                    // node, each acknowledgement advances its line counter. The bus-wide
                    // last-segment flag picks which callback the node gets.
                    lock (DicoCanOpenNode)
                    {
                        if (DicoCanOpenNode.ContainsKey(nodeId))
                        {
                            if ((_Bootloader.IsActive) && (DicoCanOpenNode[nodeId].NodeIsNotLss == false))
                                _Bootloader.LineToSend++;
                            if (sdoDownloadSegmentedLastSegment == false)
                                DicoCanOpenNode[nodeId].OnSdoSegmentedDownloadResponse();
                            else
                                DicoCanOpenNode[nodeId].OnSdoSegmentedDownloadResponseLast();
                        }
                    }
                }
                //SDO Segmented Response
                else if (ccs == 0)
                {
                    lock (DicoCanOpenNode)
                    {
                        if (DicoCanOpenNode.ContainsKey(nodeId))
                            DicoCanOpenNode[nodeId].OnSdoSegmentedUploadResponse(msg.Data);

                    }
                }
                //SDO Upload Response
                else
                {
                    lock (DicoCanOpenNode)
                    {
                        if (FullDebug)
                            _compasMonitoringGlobals.Debug.AddToListDebug("SDO Upload Response : " + nodeId.ToString(CompasStaticVars.TheCultureInfo) + ":" + index.ToString("X") + ":" + data.ToString(CompasStaticVars.TheCultureInfo));

                        // Any other command is taken as an expedited upload answer. A node id of
                        // 127 that is not stored in the dictionary goes to NodeCompas, which is
                        // how the controller's probe of node 127 gets its reply.
                        if (DicoCanOpenNode.ContainsKey(nodeId))
                            DicoCanOpenNode[nodeId].OnSdoUploadResponse(index, data);
                        else if (nodeId == BroadcastID)
                            _NodeCompas.NewSdoResponse(index, data);

                    }
                }

                return;
            }
            //SDO Rx
            if ((msg.Id >= (1536)) && (msg.Id < (1664)))
            {
                UInt32 nodeId = msg.Id - (1536);
                //compas sdo
                if (nodeId == 127)
                {
                    int cmd = msg.Data[0] & 0xE0;
                    // The upper three bits 0x40 mark an upload request, which NodeCompas answers,
                    // typically through SdoUploadResponse. The index key is built the same way as
                    // in the SDOtx branch.
                    if (cmd == (0X40)) //SDO Upload Request 
                    {
                        UInt32 index = (UInt32)msg.Data[2] << 16;
                        index += (UInt32)msg.Data[1] << 8;
                        index += msg.Data[3];
                        _NodeCompas.ReplySdoUploadRequest(index);
                        return;
                    }
                    else if (cmd == (0x20) && (msg.Data[0] & 0x03) == (0x03)) //SDO Download Request Expedited
                    {
                        byte size = (byte)((4 - ((msg.Data[0] & 0x0C) >> 2)));
                        UInt32 index = (UInt32)msg.Data[2] << 16;
                        index += (UInt32)msg.Data[1] << 8;
                        index += msg.Data[3];

                        UInt32 data = 0;
                        switch (size)
                        {
                            case 1:
                                data = msg.Data[4];
                                break;
                            case 2:
                                data = (UInt32)(msg.Data[4] + (msg.Data[5] << 8));
                                break;
                            case 3:
                                data = (UInt32)(msg.Data[4] + (msg.Data[5] << 8) + (msg.Data[6] << 16));
                                break;
                            case 4:
                                data = (UInt32)(msg.Data[4] + (msg.Data[5] << 8) + (msg.Data[6] << 16) + (msg.Data[7] << 24));
                                break;
                        }
                        _NodeCompas.ReplySdoDownloadRequest(index, data);
                        return;
                    }
                }
            }
            //bootup
            if ((msg.Id >= (1792)) && (msg.Id <= 1792 + 0x7F))
            {
                UInt32 nodeId = msg.Id - (1792);
                lock (DicoCanOpenNode)
                {
                    //node deja connu
                    if (DicoCanOpenNode.ContainsKey(nodeId))
                    {
                        DicoCanOpenNode[nodeId].ResetHeartBeatTimeOut();
                        _LSSMaster.BootUpMessageReceived((byte)nodeId);
                    }
                    //Node Pas connu mais motrix connu alors mode LSS
                    else if (_LSSMaster.DicoLssDevices.ContainsKey((byte)nodeId))
                    {
                        _LSSMaster.BootUpMessageReceived((byte)nodeId);
                        //On vérifie si le LSS a été réinitialise recemment
                        if ((msg.Length > 0) && (msg.Data[0] == 0x05) && (_LSSMaster.HasResetTo0XFf))
                        {
                            // The default device info records whether the id falls inside the LSS
                            // StartID..EndID range, so node 20 with a range of 10-40 is flagged as
                            // in range.
                            bool isOnLssCablingRange = (nodeId >= LSSMaster.StartID) && (nodeId <= LSSMaster.EndID);
                            AddCanOpenNode(new CanOpenNode(_compasMonitoringGlobals, this, DeviceInfoCanOpenNode.DevDefault(nodeId, isOnLssCablingRange)));
                            node_added++;
                        }
                    }
                    else
                    {
                        // For a node the LSS master does not list, any boot-up or heartbeat,
                        // whatever its state byte, creates a default node, but only after the LSS
                        // master has reset to 0xFF.
                        if (_LSSMaster.HasResetTo0XFf)
                        {
                            bool isOnLssCablingRange = (nodeId >= LSSMaster.StartID) && (nodeId <= LSSMaster.EndID);
                            AddCanOpenNode(new CanOpenNode(_compasMonitoringGlobals, this, DeviceInfoCanOpenNode.DevDefault(nodeId, isOnLssCablingRange)));
                            node_added++;
                        }
                    }

                }
                return;
            }
            //LSS
            if ((msg.Id == (2020)) || (msg.Id == (2021)))
            {
                _LSSMaster.ProcessLssMessage(msg);
                return;
            }
        }
        public void AddNodeLss(DeviceInfoCanOpenNode devinfo)
        {
            try
            {
                // A node already stored under this id is left in place. The device info is copied
                // before Emulated is forced off, so the caller's object is not changed. Any
                // exception, including from the node constructor, is swallowed and nothing is
                // added.
                if (DicoCanOpenNode.ContainsKey(devinfo.NodeId) == false)
                {
                    DeviceInfoCanOpenNode devInfoCopy = devinfo.GetCopy();
                    devInfoCopy.Emulated = false; // Forced for Lss node
                    CanOpenNode newNode = new CanOpenNode(_compasMonitoringGlobals, this, devInfoCopy);
                    AddCanOpenNode(newNode);
                }
            }
            catch
            {
            }

        }
        public void ManageNodes()
        {
            // The keys are copied first because RemoveCanOpenNode changes the dictionary, which
            // would break a direct enumeration. ContainsKey is checked again in case the id has
            // already gone.
            uint[] localKeys = new uint[DicoCanOpenNode.Count];
            DicoCanOpenNode.Keys.CopyTo(localKeys, 0);

            for (int i = 0; i < localKeys.Length; i++)
            {
                uint key = localKeys[i];
                // An unavailable node is kept while the LSS master is still discovering devices,
                // and removed only once discovery has stopped.
                if ((DicoCanOpenNode.ContainsKey(key)) && (DicoCanOpenNode[key].IsAvailable == false) && (LSSMaster.IsDiscoveringDevices() == false))
                    RemoveCanOpenNode(key);
            }
        }
        public void CheckDicoCanOpenNodeToAssign()
        {
            try
            {
                List<CanOpenNode> newNodes = new List<CanOpenNode>();
                lock (DicoCanOpenNode)
                {
                    // Each node that is not yet fully created is asked for its full form, and a
                    // null answer means it is not ready yet. A failure on one node is swallowed so
                    // the others are still checked.
                    foreach (uint key in DicoCanOpenNode.Keys)
                    {
                        if (DicoCanOpenNode[key].NodeFullyCreated == false)
                        {
                            try
                            {
                                CanOpenNode nodeToModify = DicoCanOpenNode[key];
                                object newNode = nodeToModify.GetNodeExtensionFullObject(this);
                                if (newNode != null)
                                    newNodes.Add((CanOpenNode)newNode);
                            }
                            catch { }
                        }
                    }
                    // Replacements are applied after the enumeration ends, since removing and
                    // adding inside the foreach would break it. Each swap raises a removed event
                    // and then an added event, and the full node is logged and managed by
                    // AddCanOpenNode.
                    for (int i = 0; i < newNodes.Count; i++)
                    {
                        RemoveCanOpenNode(newNodes[i].MyNodeId);
                        AddCanOpenNode(newNodes[i]);
                    }

                    //Si un node a été créer on arrete le noeaud fictif.
                    if ((newNodes.Count > 0) && (_Bootloader.WaitBeforeBeingDetectedByLss))
                    {
                        _Bootloader.WaitBeforeBeingDetectedByLss = false;
                        _Bootloader.State = Bootloader.States.DetectedThroughLss;
                    }
                }
            }
            catch (Exception ex)
            {
                _compasMonitoringGlobals.Debug.AddToListExceptions(ex);
            }
        }
        /// <summary>
        /// One flag for the whole bus, not per node. It is cleared when a segmented download starts
        /// and set when its last segment is queued, and the decoder reads it to choose the callback
        /// for the next segment acknowledgement.
        /// </summary>
        bool sdoDownloadSegmentedLastSegment;
        /// <summary>
        /// Opens a segmented download and clears the last-segment flag. Beyond SdoDownloadRequest's
        /// checks it also needs the node to be available. The command is 0x21 plus the unused-byte
        /// count in bits 2-3, so size 4 gives 0x21 with the data in bytes 4-7.
        /// </summary>
        public bool SdoDownloadRequestWithExpeditedNull(UInt32 nodeID, UInt16 index, Byte subIndex, Byte size, UInt32 data)
        {
            if ((physicalCANChannel.IsReady == false) && (CompasStaticVars.IsEmulatingCan == false))
                return false;

            if (DicoCanOpenNode.ContainsKey(nodeID) == false)
                return false;

            if (DicoCanOpenNode[nodeID].IsAvailable == false)
                return false;

            if (size <= 4)
            {
                CanMsg msg = new CanMsg();
                msg.Id = 1536 + nodeID;
                msg.Length = (byte)(4 + size);
                msg.Data[0] = (byte)(0x21 + ((4 - size) << 2));
                msg.Data[1] = (byte)(index & 0xFF);
                msg.Data[2] = (byte)(index >> 8);
                msg.Data[3] = subIndex;
                if (size > 0)
                    msg.Data[4] = (byte)(data & 0xFF);
                if (size > 1)
                    msg.Data[5] = (byte)((data & 0xFF00) >> 8);
                if (size > 2)
                    msg.Data[6] = (byte)((data & 0xFF0000) >> 16);
                if (size > 3)
                    msg.Data[7] = (byte)((data & 0xFF000000) >> 24);
                sdoDownloadSegmentedLastSegment = false;
                physicalCANChannel.AddToSendMessageQueueIfNotExist(msg, true);
                return true;
            }
            return false;
        }
        public void SdoDownloadRequestSegmented(uint id, bool toggle, byte[] dataToBeTransmited)
        {
            if (DicoCanOpenNode.ContainsKey(id) == false)
                return;

            if (DicoCanOpenNode[id].IsAvailable == false)
                return;

            // One full middle segment: command 0x00, or 0x10 when toggled, followed by exactly
            // seven data bytes. The array must hold at least 7 elements, and nothing here tracks
            // the toggle or the position in the data.
            CanMsg sdoMsg = new CanMsg();
            sdoMsg.Id = (UInt16)(id + (6 * 256));
            sdoMsg.Length = 8;
            sdoMsg.Data[0] = 0x00;
            if (toggle)
                sdoMsg.Data[0] = 0x10;

            sdoMsg.Data[1] = dataToBeTransmited[0];
            sdoMsg.Data[2] = dataToBeTransmited[1];
            sdoMsg.Data[3] = dataToBeTransmited[2];
            sdoMsg.Data[4] = dataToBeTransmited[3];
            sdoMsg.Data[5] = dataToBeTransmited[4];
            sdoMsg.Data[6] = dataToBeTransmited[5];
            sdoMsg.Data[7] = dataToBeTransmited[6];

            physicalCANChannel.AddToSendMessageQueueIfNotExist(sdoMsg, true);
        }
        public void SdoDownloadRequestSegmentedLastSegment(uint id, bool toggle, byte size, byte[] dataToBeTransmited)
        {
            if (DicoCanOpenNode.ContainsKey(id) == false)
                return;

            if (DicoCanOpenNode[id].IsAvailable == false)
                return;

            CanMsg sdoMsg = new CanMsg();
            sdoMsg.Id = (UInt16)(id + (6 * 256));
            // The last segment carries size bytes after the command. The command holds the unused
            // count 7 - size in bits 1-3 and the last-segment bit 0x01. Size 3 gives (4 * 2) | 1 =
            // 0x09, and 0x19 when toggled, with a DLC of 4.
            sdoMsg.Length = (byte)(1 + size);
            sdoMsg.Data[0] = (byte)(((7 - size) * 2) | 0x01);
            if (toggle)
                sdoMsg.Data[0]  += 0x10;

            for (int i = 0; i < size; i++)
                sdoMsg.Data[i + 1] = dataToBeTransmited[i];

            // Pour avoir le retour de confirmation
            sdoDownloadSegmentedLastSegment = true;
            // This runs only once the frame has been sent. If the Bootloader was working on this
            // node, it is stopped, the node leaves bootloader mode, and the state is set to
            // BootloadCommandSent, to wait for the node to come back through LSS.
            sdoMsg.OnSentDelegate = delegate()
            {
                if ((_Bootloader.IsActive) && (_Bootloader.TheNodeId == id))
                {
                    _Bootloader.WaitBeforeBeingDetectedByLss = true;
                    _Bootloader.IsActive = false;
                    DicoCanOpenNode[id].BootloaderMode = false;
                    _Bootloader.State = Bootloader.States.BootloadCommandSent;
                }
            };
            physicalCANChannel.AddToSendMessageQueueIfNotExist(sdoMsg, true);
        }
        #region PHD
        /// <summary>
        /// Everything below forwards directly to the wrapped physical channel, with no lock or
        /// check added by this class.
        /// </summary>
        public bool CanBusProblem
        {
            get
            {
                return physicalCANChannel.CanBusProblem;
            }
        }
        /// <summary>
        /// Used in AddCanOpenNode to tag node ids in the site log when more than one physical
        /// channel exists.
        /// </summary>
        public uint CANDriverID
        {
            get
            {
                return physicalCANChannel.CANDriverID;
            }
        }
        public void ReadWriteCANMsgs()
        {
            physicalCANChannel.ReadWriteCANMsgs();
        }

        public int GetQueuedMsgSize()
        {
            return physicalCANChannel.GetQueuedMsgSize();
        }

        public CanMsg GetQueuedMsg()
        {
            return physicalCANChannel.GetQueuedMsg();
        }

        public int GetQueuedMsgToSendHPSize()
        {
            return physicalCANChannel.GetQueuedMsgToSendHPSize();
        }
        public byte CanDriverId
        {
            get { return physicalCANChannel.CanDriverId; }
        }
        public int GetQueuedMsgToSendHpSize()
        {
            return physicalCANChannel.GetQueuedMsgToSendHpSize();
        }
        public StringBuilder GetHtmlCanInfo()
        {
            return physicalCANChannel.GetHtmlCanInfo();
        }
        public int GetTypeOfDriver()
        {
            return physicalCANChannel.GetTypeOfDriver();
        }
        public bool HaveBusDetails()
        {
            return physicalCANChannel.HaveBusDetails();
        }
        public StringBuilder GetHTMLCanInfo()
        {
            return physicalCANChannel.GetHTMLCanInfo();
        }

        public void AddToPrioritySendMessageQueue(uint id, byte len, byte[] datas)
        {
            physicalCANChannel.AddToPrioritySendMessageQueue(id, len, datas);
        }
        public void SetMajorMinorStatus(byte minorMajorStatus)
        {
            physicalCANChannel.SetMajorMinorStatus(minorMajorStatus);
        }

        /// <summary>
        /// Injects a frame as if it had been received, so it reaches DecodeCANOpenMsg through the
        /// normal receive queue.
        /// </summary>
        public void AddSimulatedReceivedMsg(CanMsg aCANMsg)
        {
            physicalCANChannel.AddSimulatedReceivedMsg(aCANMsg);
        }
        #endregion
    }
}
