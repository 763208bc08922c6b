/*
 * Manages CANopen nodes on top of the CAN bus layer. It keeps node objects in the collection
 * exposed by the CAN manager, routes each incoming CANopen message to the matching node, the LSS
 * master or the local node, and builds outgoing PDO, NMT and remote-request frames. Nodes first
 * enter as discovery placeholders, created from saved inventory at init, from LSS or from
 * heartbeat frames. CheckDicoCanOpenNodeToAssign later swaps each fully discovered placeholder for
 * the first full device object returned by the registered creation delegates. Two scheduled
 * functions drive node refreshes and the removal of unavailable nodes. Bound elements and virtual
 * text files expose the configuration, alarms, controls and debug dumps.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanBus.Bootloader;
using ZalmeMex.Features.CanOpen.Lss;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

#endregion

namespace ZalmeMex.Features.CanOpen
{
    /// <summary>
    /// Feature object that also generates web content. Node state lives in the shared collection
    /// reached through CompasGlobals.CanMgr, not in this class.
    /// </summary>
    public class CanOpenMgr : CompasFeature, IGenerateContent
    {
        #region Constants

        /// <summary>
        /// Node id used as the broadcast target. RpdoSend skips its presence and availability
        /// checks for this id, and incoming SDO frames for id 127 are routed to NodeCompas instead
        /// of a node entry.
        /// </summary>
        public static readonly byte BroadcastId = 127;

        #endregion

        #region Fields

        /// <summary>
        /// Default entry shared by the reset-node control CT81, starting at 1.
        /// </summary>
        private static EntUInt _resetNodeDefaultEntry = new EntUInt(1);

        internal readonly NodeCompas NodeCompas;
        public EntStringDelegate EntCsvNodeIdList;
        private readonly List<GetFullCanOpenNodeIfMatch> _listOfCreationDelegates;
        /// <summary>
        /// Tick count of the last NMT reset-communication frame sent. ResetComm compares against it
        /// to allow at most one such frame per 60000 ticks.
        /// </summary>
        private int _lastCommunicationReseted;
        /// <summary>
        /// Zero means no reset is pending. Otherwise it holds the tick at which a foreign NMT frame
        /// was first seen, and DecodeCANOpenMsg sends the reset more than 10000 ticks later.
        /// </summary>
        private int _hasToResetNmtComm;
        /// <summary>
        /// Required node ids, kept sorted by SetRequiredNodeIdsFromString and checked by
        /// MissingNodeOnTheBus for alarm 3.
        /// </summary>
        private List<UInt32> _requiredNodeId;
        public ElementAlarm EaCANBusAddressingError;
        public ElementConfig EcNodeDefinition;

        #endregion

        #region Public Properties
        public PhysicalCANChannel PhysicalCANChannel
        {
            get
            {
                // Only CAN channel 0 is used. All PDO, NMT and priority sends of this class go
                // through it.
                return CompasGlobals.CanMgr.PhysicalCANChannel0;
            }
        }

        public CanBootloader CANBootloader
        {
            get
            {
                return CompasGlobals.CanBootloader;
            }
        }

        public LssMaster LssMaster { get; private set; }
        /// <summary>
        /// Shared with the CAN manager. Entries are added and removed through the inventory
        /// manager, and several methods here lock on this object.
        /// </summary>
        public DeviceCollection<CanOpenNode> DicoCanOpenNode
        {
            get
            {
                return CompasGlobals.CanMgr.DicoCanOpenNode;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Tries each registered delegate in registration order and returns the first non-null
        /// result, or null when none matches. The lock is held during the delegate calls, so
        /// AddDeviceCreationDelegate waits until a lookup is finished.
        /// </summary>
        public CanOpenNode CreateDeviceIfMatch(CanOpenNode canOpenNode)
        {
            lock (_listOfCreationDelegates)
            {
                foreach (GetFullCanOpenNodeIfMatch getFullCanOpenNodeIfMatch in _listOfCreationDelegates)
                {
                    CanOpenNode deviceClass = getFullCanOpenNodeIfMatch(canOpenNode, CompasGlobals);

                    if (deviceClass != null)
                    {
                        return deviceClass;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The new delegate is appended, so it is tried only after all delegates registered before
        /// it.
        /// </summary>
        public void AddDeviceCreationDelegate(GetFullCanOpenNodeIfMatch getFullCanOpenNodeIfMatch)
        {
            lock (_listOfCreationDelegates)
            {
                _listOfCreationDelegates.Add(getFullCanOpenNodeIfMatch);
            }
        }

        /// <summary>
        /// Returns null for nodes in bootloader mode, so they stay as discovery placeholders.
        /// Otherwise it points the node's info copy source at the node itself before
        /// CanOpenDevCoreTypes builds the full device.
        /// </summary>
        private CanOpenNode GetFullCanOpenNodeIfMatchDefault(CanOpenNode node, CompasGlobals compasGlobals)
        {
            if (node.BootloaderMode)
            {
                return null;
            }

            node.InfoCo.NodeWithInfoToCopy = node;

            return CanOpenDevCoreTypes.GetFullCanOpenNodeIfMatchDefault(node, this, compasGlobals);

        }


        #endregion

        #region CompasFeature

        public override string FeatureDescription()
        {
            return "Create an abstraction layer to manage the CANOpen protocol on top of the CAN Bus layer";
        }

        /// <summary>
        /// Rebuilds devices from saved inventory before the bus is scanned. A saved CanOpenV1 entry
        /// becomes a full device only if a creation delegate matches its placeholder; otherwise
        /// nothing is added for it. Then it registers the refresh and node-management functions
        /// with the scheduler.
        /// </summary>
        protected override void InitFeature()
        {
            foreach (DeviceInfo devinfo in CompasGlobals.InventoryMgr.DevicesInfoSaved)
            {
                DeviceInfoCanNode infoCanNode = devinfo as DeviceInfoCanNode;

                if (infoCanNode != null && infoCanNode.Protocol == CanNodeProtocol.CanOpenV1)
                {
                    CanopenNodeForDiscovery nodeForDiscovery = new CanopenNodeForDiscovery(this, infoCanNode);

                    CanOpenNode devClass = CompasGlobals.CanOpenMgr.CreateDeviceIfMatch(nodeForDiscovery);

                    if (devClass != null)
                    {
                        CompasGlobals.InventoryMgr.ManageNewDevice(devClass);
                    }
                }
            }

            // The refresh runs on the Direct scheduler. ManageNodes runs on the Time1000 + 500
            // scheduler value.
            CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Refresh CanOpen Devices", AskNecessaryRefreshs, ScheduledFunction.TimeScheduler.Direct);
            CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Manage Can Devices", ManageNodes, ScheduledFunction.TimeScheduler.Time1000 + 500);
        }

        /// <summary>
        /// These wrappers only forward to LssMaster. They exist so config elements 92 and 95 and
        /// control 82 can bind to them.
        /// </summary>
        private string GetCanOpenLssNodeIdRangeString()
        {
            return LssMaster.GetLssRangeString();
        }

        private bool SetCanOpenLssNodeIdRangeFromString(string requiredNodeIdRange)
        {
            return LssMaster.SetLssNodeIdRangeFromString(requiredNodeIdRange);
        }

        private string GetStringOfSavedLssDevices()
        {
            return LssMaster.GetStringOfSavedLssDevices();
        }

        private bool LoadSavedLssDevicesFromString(string newListOfLssDevices)
        {
            return LssMaster.LoadSavedLssDevicesFromString(newListOfLssDevices);
        }

        private void SaveLssActualConfig()
        {
            LssMaster.SaveLssActualConfig();
        }

        #endregion


        /// <summary>
        /// Sends only when the mask is exactly CANChannel0. Any other mask, including one that
        /// combines channel 0 with others, sends nothing.
        /// </summary>
        public void RpdoSendBroacast(UInt32 rpdoId, Byte[] array, CANChannelMask channels)
        {
            if (channels == CANChannelMask.CANChannel0)
            {
                RpdoSend(BroadcastId, rpdoId, array);
            }
        }

        /// <summary>
        /// Goes to the priority queue of channel 0, ahead of frames queued through
        /// AddToSendMessageQueue.
        /// </summary>
        public void SendSpecificCanMsgInPriority(CanMsg msg)
        {
            this.PhysicalCANChannel.AddToPrioritySendMessageQueue(msg);
        }

        public bool IsDiscoveringDevices()
        {
            if (LssMaster.IsDiscoveringDevices())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The order matters. The LSS inventory is cleared and the whole site is marked for
        /// removal-if-absent before the LSS state machine starts again, so devices not found by the
        /// new scan can be dropped.
        /// </summary>
        public void StartNewInventory()
        {
            // Start the Master StateMachine to checkout the new CANopen nodes
            LssMaster.ClearActualInventory();

            CompasGlobals.Site.SetMustBeRemovedIfAbsentRecursive();
            this.StartLssInventory();
        }

        public void StartLssInventory()
        {
              LssMaster.StartInventory();
        }


        #region Debug Content
        /// <summary>
        /// In emulated mode it searches the emulated nodes by NodeId and appends nothing if none
        /// matches. In real mode an unknown id appends an error text instead.
        /// </summary>
        private void AppendOdInfo(UInt32 id, StringBuilder str, bool emulated)
        {
            if (emulated)
            {
                foreach (EmulatedNode eachNode in CompasGlobals.EmulationOfNodes.EmulatedNodes.Values)
                {
                    if (eachNode.NodeId == id)
                    {
                        eachNode.MyCanOpenNode.AppendAllInfo(str);
                        return;
                    }
                }
            }
            else
            {
                if (DicoCanOpenNode.Contains(id))
                {
                    DicoCanOpenNode[id].AppendAllInfo(str);
                }
                else
                {
                    str.Append("error, node does not exists");
                }
            }
        }

        /// <summary>
        /// Dumps every node's object dictionary, each node framed by separator lines, after a
        /// header with the node count.
        /// </summary>
        public void AppendOdsInfo(StringBuilder str)
        {
            str.Append("Object dictionnaries: " + DicoCanOpenNode.Count.ToString(CultureInfo.InvariantCulture) + "\r\n");
            foreach (CanOpenNode canNode in DicoCanOpenNode)
            {
                str.Append("#############################################\r\n");
                str.Append("Node " + canNode.MyNodeId.ToString(CultureInfo.InvariantCulture) + "\r\n");
                str.Append("#############################################\r\n");
                canNode.AppendAllInfo(str);
                str.Append("\r\n\r\n\r\n");
            }
        }

        #endregion

        #region Node Management

        /// <summary>
        /// Runs under the collection lock. A Compas board node is removed without raising the "node
        /// removed" event. The node is flagged as removed by this driver before the inventory
        /// manager removes it. An unknown id is only logged.
        /// </summary>
        public void RemoveCanOpenNode(UInt32 idMulti)
        {
            lock (DicoCanOpenNode)
            {
                if (DicoCanOpenNode.Contains(idMulti))
                {
                    CanOpenNode nodeToRemove = DicoCanOpenNode[idMulti];
                    CanOpenNodeType typeNode = nodeToRemove.MyCanOpenNodeType;
                    if (typeNode != CanOpenNodeType.BoardCompas)
                    {
                        CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrSite.CANBusNodeRemoved, InternalStr.New(idMulti.ToString(CultureInfo.InvariantCulture))),
                                   CStrGeneric.Inventory, CStrGeneric.CanBus, SeverityType.None));
                    }

                    nodeToRemove.HasBeenRemovedByCanOpenDriver = true;

                    CompasGlobals.InventoryMgr.RemoveDev(nodeToRemove, "RemoveCanOpenNode");
                }
                else
                {
                    Logger.Notice("RemoveCanOpenNode - not found: " + idMulti);
                }
            }
        }


        /// <summary>
        /// Duplicates are detected by MyNodeIdMulti and only logged. The "node detected" event is
        /// raised only for fully created nodes, so discovery placeholders enter silently. This
        /// method does not insert into DicoCanOpenNode itself; it hands the node to the inventory
        /// manager.
        /// </summary>
        private void AddCanOpenNode(CanOpenNode newNode)
        {
            lock (DicoCanOpenNode)
            {
                UInt32 idCopy = newNode.MyNodeIdMulti;
                if (!DicoCanOpenNode.Contains(idCopy))
                {
                    if (newNode.NodeFullyCreated)
                    {
                        string idString = newNode.MyNodeId.ToString(StringMgr.TheCultureInfo);
                        CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrSite.CANBusNodeDetected, InternalStr.New(idString)),
                              CStrGeneric.Inventory, CStrGeneric.CanBus, SeverityType.None));
                    }

                    CompasGlobals.InventoryMgr.ManageNewDevice(newNode);
                }
                else
                {
                    Logger.Error("Trying to add existing node: " + idCopy);
                }
            }
        }

        /// <summary>
        /// Uses the cached item array, so each node present at that moment is asked to refresh even
        /// if the collection changes meanwhile.
        /// </summary>
        private void AskNecessaryRefreshs()
        {
            CanOpenNode[] values = DicoCanOpenNode.ItemsCopyCached;

            foreach (CanOpenNode value in values)
            {
                value.AskNecessaryRefresh();
            }
        }

        /// <summary>
        /// The theoretical figure doubles each node's upload rate. For example, 5 uploads per
        /// second is shown as 10.000 Msg/sec. The measured figure divides the request and response
        /// counters by the uptime in seconds: 300 requests and 300 responses after 120 s gives
        /// 5.00. An exception while computing leaves that node at 0.
        /// </summary>
        public void GetBandwithStat(StringBuilder text)
        {

            text.Append("Theoretical Calculated Bandwidth:\r\n");
            float totalTheorecticalDataOutPutPerSec = 0;
            CanOpenNode[] canOpenNodes = DicoCanOpenNode.ItemsCopyCached;
            foreach (CanOpenNode eachNode in canOpenNodes)
            {
                float ret = eachNode.GetotalUploadBySecond() * 2;
                totalTheorecticalDataOutPutPerSec += ret;
                text.Append(eachNode.MyNodeId.ToString(StringMgr.TheCultureInfo) + " : " + ret.ToString("F3") + "Msg/sec" + "\r\n");
            }

            text.Append("TOTAL: " + totalTheorecticalDataOutPutPerSec.ToString("F3"));
            text.Append("\r\n\r\nReel Bandwidth - wrong after overflow - only for debugging:\r\n");

            double allDataPerSecond = 0;
            foreach (CanOpenNode eachNode in canOpenNodes)
            {
                double perSecond = 0;
                try
                {
                    TimeSpan time = TimeMgr.GetUpTime();
                    double seconds = time.TotalSeconds;
                    perSecond = (eachNode.GlobalRequestCounter + eachNode.GlobalResponseCounter) / seconds;
                }
                catch (Exception)
                {
                }

                allDataPerSecond += perSecond;
                text.Append(eachNode.MyNodeId.ToString(StringMgr.TheCultureInfo) + " : Request: " + eachNode.GlobalRequestCounter.ToString(CultureInfo.InvariantCulture) + " - Response: " + eachNode.GlobalResponseCounter.ToString(CultureInfo.InvariantCulture) + " - Msg/Sec: " + perSecond.ToString("F2") + "\r\n");
            }

            text.Append("TOTAL Msg/sec: " + allDataPerSecond.ToString("F3"));
        }

        /// <summary>
        /// One line per node with its response-to-request ratio and its Maxdiff value, served as
        /// can_duplication.txt.
        /// </summary>
        private void GetDuplicationInfo(StringBuilder text)
        {
            CanOpenNode[] canOpenNodes = DicoCanOpenNode.ItemsCopyCached;
            foreach (CanOpenNode eachNode in canOpenNodes)
            {
                text.Append(eachNode.MyNodeId.ToString(StringMgr.TheCultureInfo) + " : " + eachNode.GetResponseOnRequestRatio() + " - " + eachNode.Maxdiff + "\r\n");
            }
        }

        /// <summary>
        /// True as soon as any node reports a duplication error. This is the condition of the
        /// addressing alarm 2.
        /// </summary>
        public bool DuplicateNodeAlarm()
        {
            CanOpenNode[] canOpenNodes = DicoCanOpenNode.ItemsCopyCached;

            foreach (CanOpenNode eachNode in canOpenNodes)
            {
                if (eachNode.DuplicationError)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Public Interface
        /// <summary>
        /// For a non-broadcast id, the node must exist and be available. The COB-ID is 0x200 +
        /// nodeId + (rpdoId - 1) * 0x100, and only RPDO 1 to 3 are accepted. For example, node 5
        /// with RPDO 2 gives 0x305. An out-of-range RPDO or node id is dropped silently.
        /// </summary>
        public void RpdoSend(Byte nodeId, UInt32 rpodId, Byte[] array)
        {
            if (nodeId != BroadcastId && !DicoCanOpenNode.Contains(nodeId))
            {
                return;
            }

            if (nodeId != BroadcastId && !DicoCanOpenNode[nodeId].IsAvailable)
            {
                return;
            }


            CanMsg canMsg = CanMsg.CreateFactory();

            if ((rpodId > 0) && (rpodId < 4) && (nodeId <= 127) && (nodeId > 0))
            {
                canMsg.Id = (UInt16)((ushort)(nodeId + 0x200) + (UInt16)((rpodId - 1) * 0x100));
                canMsg.Length = (byte)array.Length;
                canMsg.Data = array;
                canMsg.MsgType = CanMsg.MessageType.DataFrame;

                PhysicalCANChannel.AddToSendMessageQueue(canMsg, true);
            }
        }

        /// <summary>
        /// The node must exist, but its availability is not checked. The COB-ID is 0x180 + id +
        /// (tpdoId - 1) * 0x100, for TPDO 1 to 3. For example, id 10 with TPDO 3 gives 0x38A. It is
        /// sent as a zero-length remote frame so the node answers with that TPDO.
        /// </summary>
        public void TpdoRemoteRequest(Byte id, Byte tpdoId)
        {
            if (!DicoCanOpenNode.Contains(id))
            {
                return;
            }

            CanMsg canMsg = CanMsg.CreateFactory();

            if ((tpdoId > 0) && (tpdoId < 4) && (id <= 127) && (id > 0))
            {
                canMsg.Id = (UInt16)((ushort)(id + 0x180) + (UInt16)((tpdoId - 1) * 0x100));
                canMsg.Length = 0;
                canMsg.MsgType = CanMsg.MessageType.RemoteFrame;

                PhysicalCANChannel.AddToSendMessageQueue(canMsg, false);
            }
        }

        /// <summary>
        /// Handler of control 81. The text is parsed as a byte with bounds 0 and 128 given to the
        /// parser. A parse failure returns false, which the control reports as CommandError.
        /// </summary>
        private bool ResetNodeFromString(string value)
        {
            Byte parsedValue = 0;
            if (value.TryParseAndWriteUInt8(ref parsedValue, 0, 128))
            {
                ResetNode(parsedValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds an NMT frame with command 0x81 (reset node) and the target id in the second byte.
        /// The id is first reduced with % 1000, so 1005 gives 5. In the NMT protocol, id 0
        /// addresses all nodes.
        /// </summary>
        public void ResetNode(UInt32 nodeid)
        {
            Byte[] data = new Byte[2];
            data[0] = 0x81; // NMT service type reset node
            data[1] = (Byte)(nodeid % 1000);
            PhysicalCANChannel.AddToPrioritySendMessageQueue((UInt16)CanOpenMsg.CanOpenMsgType.Nmt, 2, data);
        }

        /// <summary>
        /// Returns false without sending when fewer than 60000 ticks have passed since the last
        /// reset-communication frame. The caller can therefore retry later. Command 0x82 is the NMT
        /// reset-communication service.
        /// </summary>
        private bool ResetComm(byte nodeid)
        {
            if (TimeMgr.CachedTickCount - _lastCommunicationReseted >= 60000)
            {
                _lastCommunicationReseted = TimeMgr.CachedTickCount;
                Byte[] data = new Byte[2];
                data[0] = 0x82; // NMT service reset communication
                data[1] = nodeid;
                PhysicalCANChannel.AddToPrioritySendMessageQueue((UInt16)CanOpenMsg.CanOpenMsgType.Nmt, 2, data);
                
                CompasGlobals.LogMgr.Logger.Debug("NMT_RESET_COMM(" + nodeid + ")");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the NMT start command (0x01) to switch the node to operational. The heartbeat
        /// handler uses it for nodes reporting an unexpected state.
        /// </summary>
        public void NmtGoOperational(Byte nodeid)
        {
            Byte[] data = new Byte[2];
            data[0] = 0x01; // NMT service start remote node
            data[1] = nodeid;
            PhysicalCANChannel.AddToPrioritySendMessageQueue((UInt16)CanOpenMsg.CanOpenMsgType.Nmt, 2, data);


            CompasGlobals.LogMgr.Logger.Debug("NMT_OPERATIONAL(" + nodeid + ")");
        }

        #endregion

        #region Messages and Node Management

        /// <summary>
        /// The pending NMT reset is checked on every incoming message, so it only goes out when
        /// some frame arrives after the 10000-tick delay. It is sent to node 0, which addresses all
        /// nodes. The pending flag is cleared only if ResetComm actually sent, so a rate-limited
        /// attempt is retried on later messages.
        /// </summary>
        public void DecodeCANOpenMsg(CanOpenMsg msg)
        {
            if (_hasToResetNmtComm != 0)
            {
                if (TimeMgr.CachedTickCount - _hasToResetNmtComm > 10000)
                {
                    if (ResetComm(0))
                    {
                        _hasToResetNmtComm = 0;
                    }
                }
            }

            switch (msg.MsgType)
            {
                // An NMT frame seen on the bus did not come from this controller. Only the first
                // sighting is timestamped; later sightings do not push back the pending reset.
                case CanOpenMsg.CanOpenMsgType.Nmt:
                    {
                        CompasGlobals.LogMgr.Logger.Error("Detecting NMT not sent by Compas!: " + msg.CanMsg.Id + " " + msg.CanMsg.DataToString());
                        if (_hasToResetNmtComm == 0)
                        {
                            _hasToResetNmtComm = TimeMgr.CachedTickCount;
                        }
                    }
                    break;

                // Emergency frames are ignored.
                case CanOpenMsg.CanOpenMsgType.Emergency:
                    break;

                // PDOs are routed to the node with the frame's NodeId. Frames from unknown nodes
                // are dropped.
                case CanOpenMsg.CanOpenMsgType.TxPdo1:
                case CanOpenMsg.CanOpenMsgType.TxPdo2:
                case CanOpenMsg.CanOpenMsgType.TxPdo3:
                case CanOpenMsg.CanOpenMsgType.TxPdo4:
                    {
                        Byte id = msg.NodeId;
                        if (DicoCanOpenNode.Contains(id))
                        {
                            DicoCanOpenNode[id].ProcessPdo(msg);
                        }
                    }
                    break;

                // A known node handles its own SDO response. For id 127, which is not in the
                // collection, only upload responses are passed to NodeCompas with the
                // index/subindex and value.
                case CanOpenMsg.CanOpenMsgType.TxSdo:
                    {
                        if (DicoCanOpenNode.Contains(msg.NodeId))
                        {
                            DicoCanOpenNode[msg.NodeId].ProcessSdoResponse(msg);
                        }
                        else if (msg.NodeId == 127)
                        {
                            if (msg.SdoType == CanOpenMsg.SdoTypeE.ServerInitiateUploadResponse)
                            {
                                NodeCompas.NewSdoResponse(msg.SdoIndexSubIndex, msg.SdoValue);
                            }
                        }
                    }
                    break;

                // Requests addressed to id 127 are served by NodeCompas acting as SDO server. The
                // command specifier is in the top three bits of byte 0. The index is little-endian
                // in bytes 1 and 2 and the subindex is in byte 3, packed as index << 8 | subindex.
                // For example, bytes 0x18, 0x10, 0x01 give 0x101801. Other specifiers get no
                // reply.
                case CanOpenMsg.CanOpenMsgType.RxSdo:
                    {
                        if (msg.NodeId == 127)
                        {
                            int commandSpecifier = msg.CanMsg.Data[0] & 0xE0;
                            if (commandSpecifier == 0x40)
                            {
                                // initiate upload request
                                UInt32 indexSubIndex = (UInt32)msg.CanMsg.Data[2] << 16;
                                indexSubIndex += (UInt32)msg.CanMsg.Data[1] << 8;
                                indexSubIndex += msg.CanMsg.Data[3];
                                NodeCompas.ReplySdoUploadRequest(indexSubIndex);
                            }
                            else if (commandSpecifier == 0x20 && (msg.CanMsg.Data[0] & 0x03) == 0x03)
                            {
                                // expedited download request with size indicated
                                Byte size = (Byte)(4 - ((msg.CanMsg.Data[0] & 0x0C) >> 2));
                                UInt32 indexSubIndex = (UInt32)msg.CanMsg.Data[2] << 16;
                                indexSubIndex += (UInt32)msg.CanMsg.Data[1] << 8;
                                indexSubIndex += msg.CanMsg.Data[3];
                                UInt32 value = 0;
                                // The size is always 1 to 4. The value is read little-endian
                                // starting at data byte 4.
                                switch (size)
                                {
                                    case 1:
                                        value = msg.CanMsg.Data[4];
                                        break;
                                    case 2:
                                        value = msg.CanMsg.Data[4] + ((UInt32)msg.CanMsg.Data[5] << 8);
                                        break;
                                    case 3:
                                        value = msg.CanMsg.Data[4] + ((UInt32)msg.CanMsg.Data[5] << 8) + ((UInt32)msg.CanMsg.Data[6] << 16);
                                        break;
                                    case 4:
                                        value = msg.CanMsg.Data[4] + ((UInt32)msg.CanMsg.Data[5] << 8) + ((UInt32)msg.CanMsg.Data[6] << 16) + ((UInt32)msg.CanMsg.Data[7] << 24);
                                        break;
                                }
                                NodeCompas.ReplySdoDownloadRequest(indexSubIndex, value);
                            }
                        }
                    }
                    break;

                // Heartbeat handling. A known node gets its heartbeat timeout reset, and LSS is
                // told the node is up. A node known only to LSS is told the same, and if it
                // already reports operational (5) after LSS reset ids to 0xFF, it is rediscovered.
                // A completely unknown node becomes a placeholder only after that reset.
                case CanOpenMsg.CanOpenMsgType.Guard:
                    if (DicoCanOpenNode.Contains(msg.NodeId)) 
                    {
                        DicoCanOpenNode[msg.NodeId].ResetHeartBeatTimeOut();

                        LssMaster.BootUpMessageReceived(msg.NodeId);
                    }
                    else if(LssMaster.DicoLssDevices.ContainsKey(msg.NodeId))
                    {
                        LssMaster.BootUpMessageReceived(msg.NodeId);

                        if(msg.CanMsg.Length > 0 && msg.CanMsg.Data[0] == 5 && LssMaster.HasResetTo0XFf == true)
                        {
                            // device now started in operational state => we missed the bootup message => discover again
                            DeviceInfoCanNode.EAssignment nodeAssignmentType = DeviceInfoCanNode.EAssignment.Static;
                            // Ids inside the LSS range get the LSS assignment type; all other ids
                            // are treated as statically addressed.
                            if (msg.NodeId >= LssMaster.StartId && msg.NodeId <= LssMaster.EndId)
                            {
                                nodeAssignmentType = DeviceInfoCanNode.EAssignment.LSS;
                            }
                            AddCanOpenNode(new CanopenNodeForDiscovery(this, DeviceInfoCanNode.DevDefault(0, msg.NodeId, nodeAssignmentType)));

                        }
                    }

                    else if (LssMaster.HasResetTo0XFf)
                    {
                        // Same range rule as above: LSS assignment inside StartId..EndId, static
                        // assignment outside it.
                        bool inLssRange = msg.NodeId >= LssMaster.StartId && msg.NodeId <= LssMaster.EndId;                        
                        AddCanOpenNode(inLssRange
                                           ? new CanopenNodeForDiscovery(this,
                                                                         DeviceInfoCanNode.DevDefault(
                                                                             0, msg.NodeId,
                                                                             DeviceInfoCanNode.EAssignment.LSS))
                                           : new CanopenNodeForDiscovery(this,
                                                                         DeviceInfoCanNode.DevDefault(
                                                                             0, msg.NodeId,
                                                                             DeviceInfoCanNode.EAssignment.Static)));
                    }

                    
                    // Heartbeat state 0 is boot-up, 5 operational and 127 pre-operational. Any
                    // other state byte, including 4 (stopped), is logged and answered with a start
                    // command. This check runs for every heartbeat, whichever branch above was
                    // taken.
                    if (msg.CanMsg.Length > 0 && msg.CanMsg.Data[0] != 5 && msg.CanMsg.Data[0] != 0 && msg.CanMsg.Data[0] != 127)
                    {
                        CompasGlobals.LogMgr.Logger.Error(msg.NodeId + " : invalid heartbeat message (" + msg.CanMsg.Data[0] + ")");
                        this.NmtGoOperational(msg.NodeId);
                    }
                    
                    break;
                // Both directions of LSS traffic go to the LSS master as raw CAN frames.
                case CanOpenMsg.CanOpenMsgType.LssRx:
                case CanOpenMsg.CanOpenMsgType.LssTx:
                    LssMaster.ProcessLssMessage(msg.CanMsg);
                    break;
                default:
                    {
                        // Other message types get no processing.
                        GC.KeepAlive(msg);
                    }
                    break;
            }
        }



        /// <summary>
        /// A new id becomes a discovery placeholder built from a copy of the info, forced to
        /// non-emulated with index 0. An id already present only has its last-message tick reset.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        public void AddNodeLss(DeviceInfoCanNode devinfo)
        {
            try
            {
                if (!DicoCanOpenNode.Contains(devinfo.NodeId))
                {
                    DeviceInfoCanNode newdevinfo = devinfo.GetCopy();
                    newdevinfo.Emulated = false;
                    newdevinfo.Index = 0;

                    CanopenNodeForDiscovery nodeDiscovery = new CanopenNodeForDiscovery(this, newdevinfo);

                    AddCanOpenNode(nodeDiscovery);
                }
                else
                {
                    DicoCanOpenNode[devinfo.NodeId].ResetTickMsgReceived();
                }
            }
            catch (Exception e)
            {
                CompasGlobals.LogMgr.Logger.Exception(e);
            }
        }

        /// <summary>
        /// Does nothing while LSS discovery runs, so nodes silent during a scan are not dropped. It
        /// iterates a snapshot of the keys and re-checks Contains because removals change the
        /// collection. A node is removed only if it is unavailable, no XML inventory is loaded, and
        /// it has no equipment link or its link allows auto-removal.
        /// </summary>
        public void ManageNodes()
        {
            try
            {
                if (LssMaster.IsDiscoveringDevices())
                {
                    return;
                }

                List<UInt32> toRemove = DicoCanOpenNode.KeysCopy;
                foreach (UInt32 nodeId in toRemove)
                {
                    if (DicoCanOpenNode.Contains(nodeId) && !DicoCanOpenNode[nodeId].IsAvailable && !CompasGlobals.InventoryMgr.XmlInventoryLoaded)
                    {
                        if (DicoCanOpenNode[nodeId].EquipmentSimpleLink == null || DicoCanOpenNode[nodeId].EquipmentSimpleLink.AutoRemoveIfAbsent)
                        {
                            RemoveCanOpenNode(nodeId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CompasGlobals.LogMgr.Logger.Exception(e);
            }
        }

        /// <summary>
        /// Works under a time budget measured from the start of the call. After each creation
        /// attempt it calls CachedTimeIsUp with 50 and stops when that returns true; remaining
        /// placeholders are handled on a later call. Only nodes that needed an attempt trigger the
        /// check.
        /// </summary>
        internal void CheckDicoCanOpenNodeToAssign()
        {
            TimeMgr.RefreshCachedEnvironment();
            int maxInterval = TimeMgr.CachedTickCount;
            try
            {
                List<CanOpenNode> newNodes = null;
                CanOpenNode[] nodesToCheck = DicoCanOpenNode.ItemsCopyCached;

                foreach (CanOpenNode node in nodesToCheck)
                {
                    if (node.IsFullyDiscovered && !node.NodeFullyCreated)
                    {
                        try
                        {
                            TimeMgr.RefreshCachedEnvironment();
                            int start = TimeMgr.CachedTickCount;

                            CanOpenNode newNode = CreateDeviceIfMatch(node);
                            if (newNode != null)
                            {
                                TimeMgr.RefreshCachedEnvironment();
                                Logger.NoticeAccurate("Created " + newNode.GetType() + " in " + TimeMgr.TimeMsSinceTick(start) + "ms");
                                if (newNodes == null)
                                {
                                    newNodes = new List<CanOpenNode>();
                                }
                                newNodes.Add(newNode);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e);
                        }

                        if (TimeMgr.CachedTimeIsUp(maxInterval, 50))
                        {
                            break;
                        }
                    }
                }

                // Replacement happens after the loop over the snapshot. Each placeholder is
                // removed, raising a removal event, and the full node is added, raising a
                // detection event because it is fully created.
                if (newNodes != null)
                {
                    foreach (CanOpenNode node in newNodes)
                    {
                        RemoveCanOpenNode(node.MyNodeIdMulti);
                        AddCanOpenNode(node);
                    }

                    // Once at least one full node exists, a bootloader waiting to be detected by
                    // LSS is released and moved to the KnowsAllNodes state.
                    if (newNodes.Count != 0 && CANBootloader.WaitBeforeBeingDetectedByLss)
                    {
                        CANBootloader.WaitBeforeBeingDetectedByLss = false;
                        CANBootloader.State = CanBootloader.EState.KnowsAllNodes;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        /// <summary>
        /// Comma-joined required ids, for example 3 and 10 give "3,10". An empty list gives an
        /// empty string.
        /// </summary>
        public string GetRequiredNodeIdString()
        {
            string retstr = "";
            for (int i = 0; i < _requiredNodeId.Count; i++)
            {
                if (i > 0)
                {
                    retstr += ",";
                }
                retstr += _requiredNodeId[i].ToString(StringMgr.TheCultureInfo);
            }

            return retstr;
        }

        /// <summary>
        /// True if any required id is absent or unavailable. An empty required list never raises
        /// alarm 3.
        /// </summary>
        private bool MissingNodeOnTheBus()
        {
            foreach (UInt32 nodeId in _requiredNodeId)
            {
                if (!DicoCanOpenNode.Contains(nodeId))
                {
                    return true;
                }
                if (!DicoCanOpenNode[nodeId].IsAvailable)
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// A null or empty string clears the list and succeeds. Each comma-separated item must
        /// parse within bounds 1 and 2000. One bad item rejects the whole string and leaves the
        /// previous list in place. The list is sorted, so "10,3" is stored as 3, 10; duplicates are
        /// kept.
        /// </summary>
        public bool SetRequiredNodeIdsFromString(string astring)
        {
            if (string.IsNullOrEmpty(astring))
            {
                _requiredNodeId = new List<UInt32>();
                return true;
            }

            string[] args = astring.Split(',');
            List<UInt32> newConf = new List<UInt32>();
            for (int i = 0; i < args.Length; i++)
            {
                UInt32 value = 0;

                if (args[i].TryParseAndWriteUInt(ref value, 1, 2000))
                {
                    newConf.Add(value);
                }
                else
                {
                    return false;
                }
            }

            newConf.Sort();
            _requiredNodeId = newConf;
            return true;
        }

        /// <summary>
        /// Lists MyNodeIdMulti, not MyNodeId, of every node in collection order, comma-separated.
        /// </summary>
        public string GetCsvNodeIdList()
        {
            string retstr = "";
            foreach (CanOpenNode node in DicoCanOpenNode)
            {
                if (retstr != "")
                {
                    retstr += ",";
                }
                retstr += node.MyNodeIdMulti.ToString(StringMgr.TheCultureInfo);
            }

            return retstr;
        }

        #endregion

        #region IGenerateContent Members

        /// <summary>
        /// Registers the debug text files. For getod.txt, the request must carry an "id" parameter
        /// parsed with bounds 0 and 140; otherwise the answer is "error". The mere presence of an
        /// "emulated" key switches the lookup to emulated nodes.
        /// </summary>
        public void RegisterContent()
        {
            AddVirtualFileSimple("bandwidth.txt", GetBandwithStat);
            AddVirtualFileSimple("can_duplication.txt", GetDuplicationInfo);
            AddVirtualFileWithInfo("ods.txt",
                (ref StringBuilder strB, RequestInfo info) => { AppendOdsInfo(strB); });
            AddVirtualFileWithInfo("getod.txt",
    (ref StringBuilder strB, RequestInfo info) =>
    {
        uint parsedId = 0;
        StringBuilder builder = new StringBuilder("");
        if (info.Hash.Contains("id"))
        {
            if (info.Hash["id"].ToString().TryParseAndWriteUInt(ref parsedId, 0, 140))
            {
                AppendOdInfo(parsedId, builder, info.Hash.ContainsKey("emulated"));
            }
            else
            {
                builder.Append("error");
            }
        }
        else
        {
            builder.Append("error");
        }
        strB.Append(builder);

    });
            AddVirtualFileWithInfo("MCU_PAR_002.txt",
    (ref StringBuilder strB, RequestInfo info) =>
    {
        NodeMcu.Par002(CompasGlobals, strB);
    });
        }

        #endregion

        # region Binding Functions

        /// <summary>
        /// Data element 51 publishes EntCsvNodeIdList and is not recorded unless recording is
        /// enabled.
        /// </summary>
        public void BindDa51(Equipment bindedEqu)
        {
            new ElementData(bindedEqu, 51, CStrSite.CanOpenBusNodeIds, CStrGeneric.Inventory, CStrGeneric.CanBus, Unit.NoneString, EntCsvNodeIdList, RecordMode.DisabledByDefault, "The coma separated list of the node ids present on the CAN bus.");
        }

        /// <summary>
        /// Alarms 2, 3 and 4 each evaluate a callback of this class: duplicated addresses, missing
        /// required nodes and a running LSS discovery.
        /// </summary>
        public void BindAl2To4(Equipment bindedEqu)
        {
            EaCANBusAddressingError = new ElementAlarm(bindedEqu, 2, CStrSite.AddressingError, CStrGeneric.Inventory, CStrGeneric.CanBus, SeverityType.Major, 0, DuplicateNodeAlarm,
                "This alarm is active if 2 devices or more are using the same CAN address. You need to remove the duplication problem and reboot the compas to avoid a possible strange behavior.<br/>" +
                "If the duplicated nodes are rectifier, you can try to solve the problem remotly. Be aware that the rectifier will be shutted down during this operation so you need a battery if you don't want a power outage (2 to 10 seconds) on your load. <br/>" +
                "Reset devices with duplicated node id using the control CT81 in site level then reboot compas controller." +
                "If the problem persist you probably have a material configuration problem.");

            ElementAlarm el = new ElementAlarm(bindedEqu, 3, CStrSite.MissingDevices, CStrGeneric.Inventory,
                                               CStrGeneric.CanBus, SeverityType.Major, 0, MissingNodeOnTheBus,
                                               "This alarm is active if configured node ids are not detected on the bus", 10);
            el.Fixing = "Check that corresponding nodes are present";

            ElementAlarm lssAlarm = new ElementAlarm(bindedEqu, 4, CStrSite.RunningCanOpenLssDeviceDetection, CStrGeneric.Inventory,
                                               CStrGeneric.CanBus, SeverityType.Warning, 0, () => CompasGlobals.CanOpenMgr.IsDiscoveringDevices(),
                                               "This alarm is active when new devices are being detected.");
            lssAlarm.Fixing = "Nothing to do";
        }

        /// <summary>
        /// Each config element pairs a getter with a setter. A false return from the setter becomes
        /// BadArgument. Element 93 reads and writes the inventory manager's system definition and
        /// is kept in EcNodeDefinition.
        /// </summary>
        public void BindCf91To95(Equipment bindedEqu)
        {
            new ElementConfig(bindedEqu, 91, CStrSite.CanOpenRequiredNodeIds, CStrGeneric.Inventory, CStrGeneric.CanBus, Unit.None, GetRequiredNodeIdString, value => SetRequiredNodeIdsFromString(value) ? SetValueCode.Ok : SetValueCode.BadArgument, "This is a coma separated list with the required CAN bus node ids", "");
            new ElementConfig(bindedEqu, 92, CStrSite.CanOpenLssIdRange, CStrGeneric.Inventory, CStrGeneric.CanBus, Unit.None, GetCanOpenLssNodeIdRangeString, value => SetCanOpenLssNodeIdRangeFromString(value) ? SetValueCode.Ok : SetValueCode.BadArgument, "By default 50-80, means up to 50 Can Nodes like rectifiers with CAN Id 50 to 80. To support up to 100 rectifiers, change it to 1-100.", "");
            EcNodeDefinition = new ElementConfig(bindedEqu, 93, CStrSite.CanOpenSystemDefinition, CStrGeneric.Inventory, CStrGeneric.CanBus, Unit.None, () => CompasGlobals.InventoryMgr.MySystemDefinition.GetConfig(), value => CompasGlobals.InventoryMgr.MySystemDefinition.LoadFromString(value) ? SetValueCode.Ok : SetValueCode.BadArgument, "Used to define new systems with or without ADIO. Example: dc3(30-100) or es1_dc1(es1_inv1,111) to bind an sierra system with ADIO10. A reboot is required after change of value.", "");
            new ElementConfig(bindedEqu, 95, CStrSite.CanOpenLssSavedConfiguration, CStrGeneric.Inventory, CStrGeneric.CanBus, Unit.None, GetStringOfSavedLssDevices, value => LoadSavedLssDevicesFromString(value) ? SetValueCode.Ok : SetValueCode.BadArgument, "", "");
        }

        /// <summary>
        /// Control 81 resets the node whose id is written. Control 82 saves the LSS configuration
        /// at once. Control 83 only sets MustStartNewInventory on the inventory manager, which
        /// reports CommandExecuting; the inventory itself is not started here.
        /// </summary>
        public void BindCt81To84(Equipment bindedEqu)
        {
            bindedEqu.ElementControl(81, CStrSite.ResetCanBusNode, CStrGeneric.Inventory, CStrGeneric.CanBus, value => ResetNodeFromString(value) ? SetValueCode.CommandExecuting : SetValueCode.CommandError, "Writing a valid CAN bus node id to this control element will reset the correspondent device.", _resetNodeDefaultEntry);
            bindedEqu.ElementControl(82, CStrSite.SaveCanOpenLssConfiguration, CStrGeneric.Inventory, CStrGeneric.CanBus, delegate { SaveLssActualConfig(); return SetValueCode.CommandExecuted; });


            bindedEqu.ElementControl(83, CStrSite.StartNewLssInventory, CStrGeneric.Inventory, CStrGeneric.CanBus, delegate { CompasGlobals.InventoryMgr.MustStartNewInventory = true; return SetValueCode.CommandExecuting; });
        }

        #endregion


        /// <summary>
        /// Signature of a creation delegate. It returns the full device object built for the
        /// placeholder, or null when the placeholder does not match.
        /// </summary>
        public delegate CanOpenNode GetFullCanOpenNodeIfMatch(CanOpenNode baseNode, CompasGlobals compasGlobals);
    }
}
