/*
 * Groups several CANOpen buses, one per physical channel added, behind a single object that
 * implements the CANopen, LSS master, bootloader and HTML interfaces. Most members pass a call to
 * every bus in the order the buses were added, and boolean queries return true as soon as one bus
 * reports true. With more than one bus, the text getters label each bus section as "CAN<driver
 * id>:...:", and the setters split such text back per bus through
 * SeparateRequiredIDsForEachBusByCANDriverID; with a single bus the text passes through
 * unlabelled. All buses share one bootloader, one node emulation and one node event handler tied
 * to DicoCanOpenNode. ConfigureLogicalCANChannels builds a channel and then calls
 * AddPhysicalCANChannelForCANOpen for every physical channel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Emulation;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Can
{
    //defines a logical channel with eventually multiple physical CAN buses
    public class LogicalCANChannel : ICANOpen, ILSSMaster, IBootloader, ICANHtml
    {
        /// <summary>
        /// Logical channel IDs; Primary is the ID given to the single logical channel that
        /// ConfigureLogicalCANChannels builds.
        /// </summary>
        public const int Primary = 0;
        public const int Secondary = 1;
        public const int Tertiary = 2;

        /// <summary>
        /// Values for SameChannelAndNodeID: the same value while the channel has one bus, the
        /// different value once a second bus is added.
        /// </summary>
        public const Boolean UseSameDeviceAndNodeID = true;
        public const Boolean UseDifferentDeviceAndNodeID = false;

        /// <summary>
        /// Subscribed to the node added and removed events of every bus, and built with
        /// DicoCanOpenNode and this channel's ID.
        /// </summary>
        private readonly NodeEventHandler<CanOpenNode, NodeEventArgs<CanOpenNode>> m_CANOpenNodeEventHandler;

        private readonly CompasGlobals m_CompasMonitoringGlobals;
        /// <summary>
        /// Buses in the order they were added, so index 0 is the first physical channel;
        /// RpdoSendBroadcast maps mask bits straight to these indexes.
        /// </summary>
        public readonly List<CANOpen> m_CANOpens;

        private readonly int m_ChannelID;
        public readonly Bootloader.Bootloader m_Bootloader;
        public readonly EmulationOfNodes EmulationOfNodes;

        /// <summary>
        /// Nodes keyed by node ID. Each entry's CANOpen property gives the bus the node sits on,
        /// which ResetNodeFromString uses to reach the right bus.
        /// </summary>
        public readonly Dictionary<uint, CanOpenNode> DicoCanOpenNode;

        private Boolean m_SameChannelAndNodeID;

        public List<CANOpen> CANOpenChannels
        {
            get { return m_CANOpens; }
        }

        /// <summary>
        /// The CANopen bus of the first physical channel of this logical channel, or null when there is none.
        /// </summary>
        public CANOpen CanOpenBus0
        {
            get { return m_CANOpens.Count > 0 ? m_CANOpens[0] : null; }
        }

        /// <summary>
        /// The CANopen bus of the second physical channel of this logical channel, or null when there is none.
        /// </summary>
        public CANOpen CanOpenBus1
        {
            get { return m_CANOpens.Count > 1 ? m_CANOpens[1] : null; }
        }

        /// <summary>
        /// The list and the dictionary are created first because the emulation and the node event
        /// handler receive them in their constructors.
        /// </summary>
        public LogicalCANChannel(CompasGlobals compasMonitoringGlobals, int newChannelID)
        {
            m_CANOpens = new List<CANOpen>();
            DicoCanOpenNode = new Dictionary<uint, CanOpenNode>();
            m_CompasMonitoringGlobals = compasMonitoringGlobals;

            SameChannelAndNodeID = UseSameDeviceAndNodeID;
            m_ChannelID = newChannelID;
            m_Bootloader = new Bootloader.Bootloader(m_CompasMonitoringGlobals);
            EmulationOfNodes = new EmulationOfNodes(m_CompasMonitoringGlobals, m_CANOpens);
            m_CANOpenNodeEventHandler = new NodeEventHandler<CanOpenNode, NodeEventArgs<CanOpenNode>>(m_CompasMonitoringGlobals, DicoCanOpenNode, m_ChannelID, (Dictionary<uint, CanOpenNode>)null);
        }

        /// <summary>
        /// Returns a list with exactly one logical channel (ID Primary) holding every given
        /// physical channel. An empty input gives a channel with no buses, for which CanOpenBus0 is
        /// null and the aggregate queries return false or an empty string.
        /// </summary>
        public static List<LogicalCANChannel> ConfigureLogicalCANChannels(CompasGlobals compasMonitoringGlobals, List<PhysicalCANChannel> PhysicalCANChannels)
        {
            List<LogicalCANChannel> ListLogicalChannel = new List<LogicalCANChannel>();
            ListLogicalChannel.Insert(0, new LogicalCANChannel(compasMonitoringGlobals, Primary));
            foreach (PhysicalCANChannel ppc in PhysicalCANChannels)
            {
                ListLogicalChannel[0].AddPhysicalCANChannelForCANOpen(ppc);
            }
            return ListLogicalChannel;
        }

        public Boolean SameChannelAndNodeID
        {
            get { return m_SameChannelAndNodeID; }
            set { m_SameChannelAndNodeID = value; }
        }

        /// <summary>
        /// Wraps the physical channel in a CANOpen that shares this channel's emulation and
        /// bootloader, and subscribes it before adding it. Once a second bus is added the flag
        /// switches to UseDifferentDeviceAndNodeID, and no shown member sets it back.
        /// </summary>
        public void AddPhysicalCANChannelForCANOpen(PhysicalCANChannel newPhysicalCANChannel)
        {
            CANOpen newCanOpen = new CANOpen(m_CompasMonitoringGlobals, newPhysicalCANChannel, EmulationOfNodes, m_Bootloader);

            SubscribToCANOpenEvents(newCanOpen);
            m_CANOpens.Add(newCanOpen);
            if (m_CANOpens.Count > 1) SameChannelAndNodeID = UseDifferentDeviceAndNodeID;
        }

        private void SubscribToCANOpenEvents(CANOpen localCANOpen)
        {
            localCANOpen.CANNodeAddedEvent += m_CANOpenNodeEventHandler.NodeAddedEventHandler;
            localCANOpen.CANNodeRemovedEvent += m_CANOpenNodeEventHandler.NodeRemovedEventHandler;
        }

        /// <summary>
        /// Stops at the first bus that reports a problem, so later buses are not queried; with no
        /// buses the result is false.
        /// </summary>
        public Boolean CanBusProblem
        {
            get
            {
                bool hadCanBusProblem = false;
                for (int i = 0; i < m_CANOpens.Count && !hadCanBusProblem; i++)
                {
                    hadCanBusProblem = m_CANOpens[i].CanBusProblem;
                }

                return hadCanBusProblem;
            }
        }

        #region ICANOpen Members

        public void ReadWriteCANMsgs()
        {
            foreach (CANOpen cocm in m_CANOpens)
            {
                cocm.ReadWriteCANMsgs();
            }
        }

        /// <summary>
        /// True when the queues of all buses together hold at least one message.
        /// </summary>
        public Boolean IsMessageReceived()
        {
            int totalMessageCount = 0;
            foreach (CANOpen cocm in m_CANOpens)
            {
                totalMessageCount += cocm.GetQueuedMsgSize();
            }
            return totalMessageCount > 0;
        }

        /// <summary>
        /// Takes at most one queued message from each bus per call, in list order, so a bus with
        /// several queued messages needs several calls to empty. Messages with ID 1787 or 1790 go
        /// to the shared bootloader; every other message is decoded by the bus it came from.
        /// </summary>
        public void ProcessCANMessage()
        {
            CanMsg queuedMsg;
            foreach (CANOpen cocm in m_CANOpens)
            {
                if (cocm.GetQueuedMsgSize() > 0)
                {
                    queuedMsg = cocm.GetQueuedMsg();
                    if (queuedMsg.Id == 1787u || queuedMsg.Id == 1790u)
                    {
                        m_Bootloader.ProcessMessage(queuedMsg);
                    }
                    else
                    {
                        cocm.DecodeCANOpenMsg(queuedMsg);
                    }
                }
            }
        }

        /// <summary>
        /// True when any bus has at least one high-priority message waiting to be sent.
        /// </summary>
        public Boolean HighPriorityMessageToSend()
        {
            int totalMessageCount = 0;
            foreach (CANOpen cocm in m_CANOpens)
            {
                totalMessageCount += cocm.GetQueuedMsgToSendHPSize();
            }
            return totalMessageCount > 0;
        }

        public void AskNecessaryRefreshs()
        {
            foreach (CANOpen cocm in m_CANOpens)
            {
                cocm.AskNecessaryRefreshs();
            }
        }

        public void ManageDevices()
        {
            foreach (CANOpen cocm in m_CANOpens)
            {
                cocm.ManageNodes();
            }
        }

        /// <summary>
        /// channelMask takes the values 1, 2 and 4 and stops at 8, so mask bits 1, 2 and 4 select
        /// buses 0, 1 and 2. For example a mask value of 5 sends RPDO 3 to the broadcast ID on
        /// m_CANOpens[0] and m_CANOpens[2]. Every selected bit must name a bus that exists, because
        /// the list is indexed directly.
        /// </summary>
        public void RpdoSendBroadcast(Byte[] array, CANChannelMask channelsToSendOn)
        {
            int i = 0;
            for (int channelMask = 1; (channelMask < 5); channelMask *= 2)
            {
                if ((((int)channelsToSendOn) & channelMask) > 0) m_CANOpens[i].RpdoSend(CANOpen.BroadcastID, 3, array);
                i++;
            }
        }

        /// <summary>
        /// Sends the same payload to the broadcast ID on every bus, with an RPDO number chosen by
        /// the caller.
        /// </summary>
        public void RpdoSendBroacast(uint rpdoId, Byte[] array)
        {
            foreach (CANOpen cocm in m_CANOpens)
            {
                cocm.RpdoSend(CANOpen.BroadcastID, rpdoId, array);
            }
        }

        /// <summary>
        /// With several buses, each section is "CAN&lt;driver id&gt;:", a line break, that bus's
        /// statistics and three line breaks. A single bus gives its statistics unlabelled, and no
        /// bus gives an empty string.
        /// </summary>
        public string GetBandwithStat()
        {
            string str = "";
            if (m_CANOpens.Count > 1)
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    str += "CAN" + cocm.CANDriverID.ToString(CompasStaticVars.TheCultureInfo);
                    str += ":\r\n";
                    str += cocm.GetBandwithStat();
                    str += "\r\n\r\n\r\n";
                }
            }
            else if (m_CANOpens.Count > 0)
            {
                str += m_CANOpens[0].GetBandwithStat();
            }
            return str;
        }

        /// <summary>
        /// Stops at the first bus that reports a missing node; with no buses the result is false.
        /// </summary>
        public Boolean MissingNodeOnTheBus()
        {
            bool missingNodes = false;
            for (int i = 0; i < m_CANOpens.Count && !missingNodes; i++)
            {
                missingNodes = m_CANOpens[i].MissingNodeOnTheBus();
            }
            return missingNodes;
        }

        /// <summary>
        /// With two buses whose driver IDs are 0 and 1, the result is "CAN0:&lt;list of bus
        /// 0&gt;:CAN1:&lt;list of bus 1&gt;:", the form that
        /// SeparateRequiredIDsForEachBusByCANDriverID reads back.
        /// </summary>
        public string GetCsvNodeIdList()
        {
            string str = "";
            if (m_CANOpens.Count > 1)
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    str += "CAN" + cocm.CANDriverID.ToString(CompasStaticVars.TheCultureInfo);
                    str += ":";
                    str += cocm.GetCsvNodeIdList();
                    str += ":";
                }
            }
            else if (m_CANOpens.Count > 0)
            {
                str += m_CANOpens[0].GetCsvNodeIdList();
            }
            return str;
        }

        public string GetRequiredNodeIdString()
        {
            string str = "";
            if (m_CANOpens.Count > 1)
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    str += "CAN" + cocm.CANDriverID.ToString(CompasStaticVars.TheCultureInfo);
                    str += ":";
                    str += cocm.GetRequiredNodeIdString();
                    str += ":";
                }
            }
            else if (m_CANOpens.Count > 0)
            {
                str += m_CANOpens[0].GetRequiredNodeIdString();
            }
            return str;
        }

        /// <summary>
        /// With several buses, each bus receives only its own section, found by driver ID, and a
        /// bus with no section receives an empty string. Every bus is tried even after one fails,
        /// and the result is false if any of them failed. A single bus receives the whole text
        /// unchanged, so that text must not carry "CAN" labels.
        /// </summary>
        public Boolean SetRequiredNodeIdsFromString(string requiredNodeIDs)
        {
            Boolean didWork = true;
            if (m_CANOpens.Count > 1)
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    string reducedNodeIDs = SeparateRequiredIDsForEachBusByCANDriverID(cocm.CANDriverID, requiredNodeIDs);
                    if (!cocm.SetRequiredNodeIdsFromString(reducedNodeIDs))
                    {
                        didWork = false;
                    }
                }
            }
            else if (m_CANOpens.Count > 0)
            {
                didWork = m_CANOpens[0].SetRequiredNodeIdsFromString(requiredNodeIDs);
            }
            return didWork;
        }

        /// <summary>
        /// The search resumes ID-length characters after the match start, which lands inside the
        /// "CAN&lt;id&gt;" label. The label holds no colon, so the first ":...:" pair found is the
        /// one right after it. Example: source "CAN0:1,2:CAN1:3:" with ID 1 finds "CAN1" at index 9
        /// and searches "AN1:3:", where the match ":3:" trims to "3". A missing label or an empty
        /// section such as "CAN1::" gives "".
        /// </summary>
        public static string SeparateRequiredIDsForEachBusByCANDriverID(uint CANDriverID, string sourceRequiredNodeIDs)
        {
            string requiredNodeIDsOfOneBus = "";
            int indexOfCAN = sourceRequiredNodeIDs.IndexOf("CAN" + CANDriverID.ToString(CompasStaticVars.TheCultureInfo), StringComparison.Ordinal);
            int beyondTheCANStringLength = CANDriverID.ToString(CompasStaticVars.TheCultureInfo).Length;

            if (indexOfCAN >= 0)
            {
                Regex regex = new Regex(":(.*?):");
                if (regex.IsMatch(sourceRequiredNodeIDs.Substring(indexOfCAN + CANDriverID.ToString(CompasStaticVars.TheCultureInfo).Length)))
                {
                    Match match;
                    match = regex.Match(sourceRequiredNodeIDs.Substring(indexOfCAN + beyondTheCANStringLength));
                    requiredNodeIDsOfOneBus = match.ToString().Trim(':');
                }
            }

            return requiredNodeIDsOfOneBus;
        }

        /// <summary>
        /// Uses the same labelled multi-bus format as GetCsvNodeIdList.
        /// </summary>
        public string GetRectifierNodeIdRangeString()
        {
            string str = "";
            if (m_CANOpens.Count > 1)
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    str += "CAN" + cocm.CANDriverID.ToString(CompasStaticVars.TheCultureInfo);
                    str += ":";
                    str += cocm.GetRectifierNodeIdRangeString();
                    str += ":";
                }
            }
            else if (m_CANOpens.Count > 0)
            {
                str += m_CANOpens[0].GetRectifierNodeIdRangeString();
            }
            return str;
        }

        /// <summary>
        /// Splits the text per bus in the same way as SetRequiredNodeIdsFromString, with the same
        /// result rules.
        /// </summary>
        public Boolean SetLssNodeIdRangeFromString(string requiredNodeIDRange)
        {
            Boolean didWork = true;
            if (m_CANOpens.Count > 1)
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    string reducedNodeIDRange = SeparateRequiredIDsForEachBusByCANDriverID(cocm.CANDriverID, requiredNodeIDRange);
                    if (!cocm.SetLssNodeIdRangeFromString(reducedNodeIDRange))
                    {
                        didWork = false;
                    }
                }
            }
            else if (m_CANOpens.Count > 0)
            {
                didWork = m_CANOpens[0].SetLssNodeIdRangeFromString(requiredNodeIDRange);
            }
            return didWork;
        }

        /// <summary>
        /// The text is parsed with SomeFunctions.TryParseAndWriteUInt using the bounds 0 and 128u.
        /// The node is then looked up across all buses, and the reset goes to the bus that owns it,
        /// with the ID turned back into text. The result is false when parsing fails or the node is
        /// unknown.
        /// </summary>
        public Boolean ResetNodeFromString(string channelIDStringToReset)
        {
            bool nodeIdIsValid = false;
            uint nodeId = 0;
            if (SomeFunctions.TryParseAndWriteUInt(channelIDStringToReset, ref nodeId, 0, 128u))
            {
                if (DicoCanOpenNode.ContainsKey(nodeId))
                {
                    nodeIdIsValid = DicoCanOpenNode[nodeId].CANOpen.ResetNodeFromString(nodeId.ToString(CompasStaticVars.TheCultureInfo));
                }
            }
            return nodeIdIsValid;
        }

        public void EmulateHeartbeats()
        {
            EmulationOfNodes.SimulateHeartbeat();
        }

        /// <summary>
        /// Passes this logical channel so that the emulation works through the channel's members
        /// and not through a single bus.
        /// </summary>
        public void InitLSSNodeEmulation()
        {
            EmulationOfNodes.EmulateLssDiscovery(this);
        }

        #endregion

        #region ILSSMaster Members

        /// <summary>
        /// Stops at the first bus whose LSS master reports a timeout, so CheckTimeOut is not called
        /// on later buses during that pass.
        /// </summary>
        public Boolean TimeToProcessLSSMessages()
        {
            bool pingTimeoutDetected = false;
            for (int i = 0; i < m_CANOpens.Count && !pingTimeoutDetected; i++)
            {
                pingTimeoutDetected = m_CANOpens[i].LSSMaster.CheckTimeOut();
            }
            return pingTimeoutDetected;
        }

        /// <summary>
        /// True while the LSS master of any bus is still discovering.
        /// </summary>
        public Boolean IsDiscoveringDevices()
        {
            bool isDiscovering = false;
            for (int i = 0; i < m_CANOpens.Count && !isDiscovering; i++)
            {
                isDiscovering = m_CANOpens[i].LSSMaster.IsDiscoveringDevices();
            }
            return isDiscovering;
        }

        public void CheckForNewDiscoveredDevices()
        {
            foreach (CANOpen cocm in m_CANOpens)
            {
                cocm.CheckDicoCanOpenNodeToAssign();
            }
        }

        public void StartDeviceDiscovery()
        {
            foreach (CANOpen cocm in m_CANOpens)
            {
                cocm.LSSMaster.StartInventory();
            }
        }

        /// <summary>
        /// Uses the labelled multi-bus format, which LoadSavedLssDevicesFromString splits back per
        /// bus by driver ID.
        /// </summary>
        public string GetStringOfSavedLssDevices()
        {
            string str = "";
            if (m_CANOpens.Count > 1)
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    str += "CAN" + cocm.CANDriverID.ToString(CompasStaticVars.TheCultureInfo);
                    str += ":";
                    str += cocm.LSSMaster.GetStringOfSavedLssDevices();
                    str += ":";
                }
            }
            else if (m_CANOpens.Count > 0)
            {
                str += m_CANOpens[0].LSSMaster.GetStringOfSavedLssDevices();
            }
            return str;
        }

        /// <summary>
        /// Returns false if any bus rejects its section; every bus is still tried.
        /// </summary>
        public Boolean LoadSavedLssDevicesFromString(string newListOfLSSDevices)
        {
            Boolean didWork = true;
            if (m_CANOpens.Count > 1)
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    string reducedNodeIDs = SeparateRequiredIDsForEachBusByCANDriverID(cocm.CANDriverID, newListOfLSSDevices);
                    if (!cocm.LSSMaster.LoadSavedLssDevicesFromString(reducedNodeIDs))
                    {
                        didWork = false;
                    }
                }
            }
            else if (m_CANOpens.Count > 0)
            {
                didWork = m_CANOpens[0].LSSMaster.LoadSavedLssDevicesFromString(newListOfLSSDevices);
            }
            return didWork;
        }

        /// <summary>
        /// Both branches save the configuration of every bus; with no buses nothing happens.
        /// </summary>
        public void SaveLssActualConfig()
        {
            if (m_CANOpens.Count > 1)
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    cocm.LSSMaster.SaveLssActualConfig();
                }
            }
            else if (m_CANOpens.Count > 0)
            {
                m_CANOpens[0].LSSMaster.SaveLssActualConfig();
            }
        }

        /// <summary>
        /// Every bus's inventory is cleared and the site is marked through
        /// SetMustBeRemovedIfAbsentRecursive before any bus starts a new inventory. This way no bus
        /// begins discovering while another still holds the old inventory or the marks are missing.
        /// </summary>
        public void StartNewInventory()
        {
            foreach (CANOpen cocm in m_CANOpens)
            {
                cocm.LSSMaster.ClearActualInventory();
            }
            m_CompasMonitoringGlobals.Site.SetMustBeRemovedIfAbsentRecursive();
            {
                foreach (CANOpen cocm in m_CANOpens)
                {
                    cocm.LSSMaster.StartInventory();
                }
            }
        }

        public void RemoveMissingLssDevices()
        {
            foreach (CANOpen cocm in m_CANOpens)
            {
                cocm.LSSMaster.RemoveMissingLssDevices();
            }
        }
        #endregion ILSSMaster Members

        #region Specific methods
        /// <summary>
        /// Writes either the node's full info or an error text into the caller's builder. The node
        /// may be on any bus.
        /// </summary>
        public void AppendOdInfo(uint id, StringBuilder str)
        {
            if (DicoCanOpenNode.ContainsKey(id))
            {
                DicoCanOpenNode[id].AppendAllInfo(str);
            }
            else
            {
                str.Append("error, node does not exists");
            }
        }
        #endregion Specific methods

        #region Boot methods
        /// <summary>
        /// A two-part command is returned unchanged. Otherwise the first part is dropped and the
        /// next two are joined again: for example "CAN1,a,b" becomes "a,b".
        /// </summary>
        public static string GetBootloaderCommandStringWithoutChannelID(string commandString)
        {
            string[] param = commandString.Split(',');
            if (param.Length == 2)
            {
                return commandString;
            }
            string[] strings = new string[2];
            int i;
            for (i = 1; i < param.Length; i++)
            {
                strings[i - 1] = param[i];
            }
            string mergedCommand = String.Join(",", strings);
            return mergedCommand;
        }

        /// <summary>
        /// Only a three-part command carries a channel. The single character at index 3 of its
        /// first part is parsed: for example "CAN1,a,b" gives 1. A failed parse gives -1, and any
        /// other number of parts gives 0. A first part shorter than four characters throws, and
        /// StartBootloadFromString turns that into InvalidData.
        /// </summary>
        public static int GetChannelIDFromBootloaderCommandString(string commandString)
        {
            string[] param = commandString.Split(',');
            if (param.Length == 3)
            {
                int channelID = 0;
                string s = param[0].Substring(3, 1);
                if (!SomeFunctions.TryParseAndWriteInt(s, ref channelID, false, 0, 128))
                {
                    channelID = -1;
                }
                return channelID;
            }
            return 0;
        }

        /// <summary>
        /// CANDriverID is a uint compared with an int, so both are widened to long and a negative
        /// ID such as -1 never matches a bus.
        /// </summary>
        public Boolean IsChannelIDValid(int channelID)
        {
            bool channelIDFound = false;

            for (int i = 0; i < m_CANOpens.Count && !channelIDFound; i++)
            {
                if (m_CANOpens[i].CANDriverID == channelID)
                {
                    channelIDFound = true;
                }
            }

            return channelIDFound;
        }

        /// <summary>
        /// Returns the first bus whose driver ID matches, or null; StartBootloadFromString calls it
        /// only after IsChannelIDValid succeeds.
        /// </summary>
        public CANOpen GetCANOpenChannelByID(int channelID)
        {
            CANOpen foundChannel = null;

            bool channelIDFound = false;

            for (int i = 0; i < m_CANOpens.Count && !channelIDFound; i++)
            {
                if (m_CANOpens[i].CANDriverID == channelID)
                {
                    channelIDFound = true;
                    foundChannel = m_CANOpens[i];
                }
            }

            return foundChannel;
        }

        /// <summary>
        /// Example: "CAN1,a,b" gives channel 1; if a bus has driver ID 1, the bootloader receives
        /// "a,b" and that bus. A two-part command targets driver ID 0. An unknown channel returns
        /// CommandError, and any exception along the way returns InvalidData.
        /// </summary>
        public SomeEnum.SetValueCode StartBootloadFromString(string commandString)
        {
            try
            {
                SomeEnum.SetValueCode canOpenBoardsAreFlashed = SomeEnum.SetValueCode.CommandError;
                int channelID = GetChannelIDFromBootloaderCommandString(commandString);

                if (IsChannelIDValid(channelID))
                {
                    canOpenBoardsAreFlashed = m_Bootloader.StartBootloadFromString(GetBootloaderCommandStringWithoutChannelID(commandString), GetCANOpenChannelByID(channelID));
                }

                return canOpenBoardsAreFlashed;
            }
            catch (Exception)
            {
                return SomeEnum.SetValueCode.InvalidData;
            }
        }

        public void CancelBootloading()
        {
            m_Bootloader.CancelBootloading();
        }
        #endregion Boot methods

        /// <summary>
        /// The builder returned by the bootloader's status method replaces the new one, and the
        /// rest is appended to it. All node sections of every bus come first, followed by all
        /// compatibility sections.
        /// </summary>
        public StringBuilder GetHTMLBootloaderInfo(Boolean javascript)
        {
            StringBuilder str = new StringBuilder();
            str = m_Bootloader.GetHtmlBootloaderStatusInfoV2();
            foreach (CANOpen cocm in m_CANOpens)
            {
                str.Append(m_Bootloader.GetHtmlBootloaderNodeInfoV2(cocm));
            }
            foreach (CANOpen cocm in m_CANOpens)
            {
                str.Append(m_Bootloader.GetHtmlBootloaderAllCompatibleInfoV2(cocm));
            }
            return str;
        }
    }
}
