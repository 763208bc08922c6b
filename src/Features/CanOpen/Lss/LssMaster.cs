using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Ui;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.CanOpen.Lss
{
   /// <summary>This Class is responsable to run a complete LSS inventory.</summary>
   public class LssMaster
   {
      /// <summary>
      /// States advance only in ProcessTimeout, when the armed wait expires.
      /// </summary>
      private enum LssState
      {
         /// <summary> LSS Disabled, waiting for range to be set.</summary>
         LssDisabled = 0,

         /// <summary> Command all devices to set NodeId to 0xFF.</summary>
         LssResetAllNodesTo0XFf,

         /// <summary> Identify non configured Slaves </summary>
         LssSearchingIfSlaveToAssign,

         /// <summary> Identify With Selective Switch in poker mode </summary>
         LssSearchingWithSelective,

         /// <summary> Found a unique slave on the network, and giving it an_nodeId</summary>
         LssUniqueSlaveFoundToGiveId,

         /// <summary> Config Node Id ok</summary>
         LssWaitingAckSwitchMode,

         /// <summary> WaitForDialogue node Ack inquire Node Id</summary>
         LssInquiringNodeId,

         /// <summary> Config Node Id ok</summary>
         LssConfiguringNodeIdSuccess,

         /// <summary> Config of Node SwitchOperationalMode</summary>
         LssSettingNewNodeToOperational,


      }

      /// <summary>CAN id used by the LSS master to send its requests.</summary>
      private const uint LssMasterRequestCanId = 0x7E5;

      /// <summary>
      /// Static, so it applies to every LssMaster. When true, identify-non-configured, inquire and
      /// boot-up answers are assumed, and a new id is given without checking the inquired value.
      /// </summary>
      public static bool   NonStandardModeForCordex3kw = false;

      /// <summary>
      /// The decision about what to do with a found lss node id is taken in function of the type of cluster.
      /// - Slave cluster, Zero cluster, Master Cluster (Not yet defined).
      /// -In slave cluster : Create an offline device (if it's not already configured); which use non standard canopen objects.
      /// -In Master cluster : (Not yet defined) : Rectifier configuration will use answer on CAN Address 0x0320. (?To Be Confirmed?)
      /// </summary>
      public readonly Dictionary<byte, DeviceInfoCanNode> DicoLssDevices;

      /// <summary>NodeId Range to search devices, if only zeros, ws supposed nodeId range are sow.</summary>
      private byte _startId = 0, _endId = 0;


      /// <summary>NodeId Range to search devices, if only zeros, ws supposed nodeId range are sow.</summary>
      public byte StartId
      {
         get { return _startId; }
         private set { _startId = value; }
      }

      /// <summary>NodeId Range to search devices, if only zeros, ws supposed nodeId range are sow.</summary>
      public byte EndId
      {
         get { return _endId; }
         private set { _endId = value; }
      }

      private List<LssDeviceInfo> _listOfSavedLssDevices = new List<LssDeviceInfo>();

      /// <summary>
      /// TimeSpan(long) takes 100 ns ticks, so this is 0.05 ms and expires almost at once.
      /// </summary>
      private WaitForTicks _waitTimeOut = new WaitForTicks(new TimeSpan(500)); //Initialized to prevent bug just after a Full Bootloading.

      /// <summary>State of Lss Sequence ti know the actual commands.</summary>
      private LssState _myLssState = LssState.LssDisabled;

      /// <summary>CanOpenMgr object reference.</summary>
      private readonly CanOpenMgr canOpenMgr;

      /// <summary> Global monitoring objects. </summary>
      private readonly CompasGlobals _compasMonitoringGlobals;

      /// <summary>Set the range of NodeIds where the inventory will be launched.</summary>
      /// <param name="startId"> Lowest NodeId to search. </param>
      /// <param name="endId">   Higher NodeId to search. </param>
      public void SetRange(byte startId, byte endId)
      {
         // A 0-0 range disables the master. Otherwise an inventory start is requested only when
         // the master is currently disabled, so changing the range during a run does not restart
         // it.
         StartId = startId;
         EndId = endId;
         if (StartId == 0 && EndId == 0)
         {
            _myLssState = LssState.LssDisabled;
         }
         else
         {
            if (_myLssState == LssState.LssDisabled)
               _compasMonitoringGlobals.InventoryMgr.MustStartLssInventory = true;
         }
      }

      /// <summary>Initializes a new instance of the LssMaster class.</summary>
      public LssMaster(CanOpenMgr newCanOpenMgr, CompasGlobals compasMonitoringGlobals)
      {
         DicoLssDevices = new Dictionary<byte, DeviceInfoCanNode>();
         _compasMonitoringGlobals = compasMonitoringGlobals;
         // _lssActualDevice starts at the first device type, so LssDevs.List must hold at least
         // one entry.
         _lssActualDevice = LssDevs.List[0];
         canOpenMgr = newCanOpenMgr;
      }

      /// <summary>Initializes a new class.</summary>
      public void Init()
      {
         // On a PC host the waits become 100 ms and 5 ms. Init must run before an inventory for
         // this to take effect.
         if (PlatformMgr.CompasMode == CompasMode.Pc)
         {
            _timeOutLimitMs = 100;
            _timeOutFastMs = 5;
         }
      }

      /// <summary>Sets range from a string.</summary>
      /// <param name="value"> The numerical ranges as LowId-HighId, interpreted as Low-High (Min-Max). </param>
      /// <returns>Range set. </returns>
      public bool SetLssNodeIdRangeFromString(string value)
      {
         // Null, empty and "0-0" all disable the inventory and count as success.
         if (string.IsNullOrEmpty(value) || (value == "0-0"))
         {
            SetRange(0, 0);
            return true;
         }

         var ranges = value.Split('-');
         uint valueMin = 50;
         uint valueMax = 80;
         // Anything but exactly two '-'-separated parts fails and leaves the range unchanged. The
         // range is set only when both parts parse.
         if (ranges.Length == 2)
         {
            var valueParse1 = SomeFunctions.TryParseAndWriteUInt(ranges[0], ref valueMin, 1, 100);
            var valueParse2 = SomeFunctions.TryParseAndWriteUInt(ranges[1], ref valueMax, 1, 100);
            if (valueParse1 && valueParse2)
            {
               SetRange((byte)valueMin, (byte)valueMax);
               return true;
            }
            return false;

         }
         return false;
      }

      /// <summary>Gets a lss range string.</summary>
      /// <returns>The lss range string.</returns>
      public string GetLssRangeString()
      {
         // Same "low-high" format that SetLssNodeIdRangeFromString reads; "0-0" means disabled.
         return StartId + "-" + EndId;
      }

      /// <summary>Queries if a discovering is running.</summary>
      /// <returns>True if a discovering is running, false if not.</returns>
      public bool IsDiscoveringDevices()
      {
         // Discovery counts as running only while slaves answered the last non-configured poll and
         // the master is enabled.
         return _isDiscoveringNewDevices && (_myLssState != LssState.LssDisabled);
      }

      /// <summary>Gets string of actual lss devices.</summary>
      /// <returns>Lss infos devices as a string (empty if none found).</returns>
      private string GetStringOfActualLssDevices()
      {
         var stringBuilder = new StringBuilder();
         foreach (DeviceInfoCanNode device in DicoLssDevices.Values)
         {
            // Only devices confirmed in the current inventory are written out, joined with ';'.
            if (device.LssInfo.ReallyConfigured)
            {
               if (stringBuilder.Length != 0)
               {
                  stringBuilder.Append(";");
               }

               stringBuilder.Append(device.LssInfo.GetLssDeviceStringInfo());
            }
         }

         return stringBuilder.ToString();
      }

      /// <summary>Copy actual configuration to inventory informations.</summary>
      public void SaveLssActualConfig()
      {
         // Round-trips through the string form, so the saved list ends up holding only the
         // ReallyConfigured devices.
         string actualConfigString = GetStringOfActualLssDevices();
         LoadSavedLssDevicesFromString(actualConfigString);

      }

      /// <summary>Gets string of saved lss devices.</summary>
      /// <returns>Lss infos devices from inventory. </returns>
      public string GetStringOfSavedLssDevices()
      {
         var stringBuilder = new StringBuilder();
         foreach (LssDeviceInfo device in _listOfSavedLssDevices)
         {
            if (stringBuilder.Length != 0)
            {
               stringBuilder.Append(";");
            }

            stringBuilder.Append(device.GetLssDeviceStringInfo());
         }

         return stringBuilder.ToString();
      }

      /// <summary>Loads saved lss devices from string.</summary>
      /// <param name="value"> The Node and Id as a string, separated by a column. </param>
      /// <returns> True if all devices were read. </returns>
      public bool LoadSavedLssDevicesFromString(string value)
      {
         var splittedAllNodeIdStr = value.Split(';');
         var lssDevices = new List<LssDeviceInfo>();

         // An empty string clears the saved list and succeeds.
         if (!string.IsNullOrEmpty(value))
         {
            for (var i = 0; i < splittedAllNodeIdStr.Length; i++)
            {
               var device = LssDeviceInfo.GetLssDeviceInfo(splittedAllNodeIdStr[i]);
               if (device != null)
               {
                  lssDevices.Add(device);
               }
               else
               {
                  // One bad entry fails the whole load and leaves the saved list untouched.
                  return false;
               }
            }
         }

         // The saved list is replaced only after every entry has parsed.
         _listOfSavedLssDevices.Clear();
         _listOfSavedLssDevices = lssDevices;

         return true;
      }

      /// <summary>Get Free NodeId.</summary>
      /// <returns> The free NodeId, 0 if none. </returns>
      private byte GetLssNodeId()
      {
         // With no range set, ids 1..100 are used, starting at the highest existing CANopen node
         // id between 2 and 99. Example: nodes 3, 20 and 150 give 20..100. The range is stored, so
         // later calls skip this step.
         if (StartId == 0 && EndId == 0)
         {
            StartId = 1;
            EndId = 100;
            foreach (uint nodeId in canOpenMgr.DicoCanOpenNode.KeysCopy)
            {
               if (nodeId > StartId && nodeId < 100)
               {
                  StartId = (byte)nodeId;
               }
            }
         }

         // Returns the first id in the range not used by an LSS device, or 0 when all are taken.
         for (byte i = StartId; i <= EndId; i++)
         {
            if (!DicoLssDevices.ContainsKey(i))
               return i;
         }
         return 0;
      }

      /// <summary>The Switch Mode Global comamnd sends this command to all LSS slaves.</summary>
      /// <param name="mode">    0:waiting,1:conofig. </param>
      /// <param name="timeout"> 0 = always waiting for answer, >  x=timeout value. </param>
      private void SwitchModeGlobal(byte mode, uint timeout)
      {
         var message = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         message.Data[0] = (byte)LssCmdEnum.SwitchModeGlobal;
         message.Data[1] = mode;

         _waitTimeOut = null;
         // The wait is armed inside OnSentDelegate, so it begins when that delegate runs, not at
         // this call. With timeout 0 nothing re-arms it, and the next wait must come from a later
         // request or the 60 s fallback.
         if (timeout != 0)
            message.OnSentDelegate = delegate() { _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(timeout)); };

         canOpenMgr.SendSpecificCanMsgInPriority(message);
         _compasMonitoringGlobals.CanMgr.Logger.Notice("Switch Mode Global to " + mode);
      }

      /// <summary>Last NodeId value answered by a slave to the Inquire Node Id command.</summary>
      private byte _lastInquireNodeIdValue = 0;

      /// <summary>The Inquire Node Id command requests the Node Id value sent by a slave.</summary>
      private void InquireNodeId()
      {
         // Reset so that a missing answer does not leave a previous slave's id in place.
         _lastInquireNodeIdValue = 0;

         var message = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         message.Data[0] = (byte)LssCmdEnum.InquireNodeId;
         _waitTimeOut = null;
         message.OnSentDelegate = delegate() { _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(_timeOutLimitMs)); };

         canOpenMgr.SendSpecificCanMsgInPriority(message);
         _compasMonitoringGlobals.CanMgr.Logger.Notice("Inquire nodeID");
      }

      /// <summary>Command to configure a new NodeId value to the selected (selective) slave.</summary>
      /// <param name="nodeid"> . </param>
      private void ConfigureNodeId(byte nodeid)
      {
         var message = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         message.Data[0] = (byte)LssCmdEnum.ConfigureNodeId;
         message.Data[1] = (byte)nodeid;
         _waitTimeOut = null;
         message.OnSentDelegate = delegate() { _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(_timeOutLimitMs)); };

         canOpenMgr.SendSpecificCanMsgInPriority(message);
         _compasMonitoringGlobals.CanMgr.Logger.Notice("Configure nodeID to " + nodeid);

      }

      /// <summary>To identify non configured Remote Slaves.</summary>
      /// <param name="timeout"> . </param>
      private void IdentifyNonConfiguredRemoteSlaves(uint timeout)
      {
         // Reset before the request so only answers to this request are counted.
         _ackLssIdentifyNonConfiguredSlaveProtocol = 0;
         var message = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         message.Data[0] = (byte)LssCmdEnum.IdentifyRequestNonConfiguredSlaves;
         _waitTimeOut = null;
         message.OnSentDelegate = delegate() { _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(timeout)); };

         canOpenMgr.SendSpecificCanMsgInPriority(message);

      }


      /// <summary> Nombre de réponses en attente pour l'ack 0x50 </summary>
      private uint _ackLssIdentifyNonConfiguredSlaveProtocol;

      /// <summary> Nombre de réponses en attente pour l'ack 0x44 </summary>
      private uint _ackBootUpMessage;

      /// <summary> IDentifie Boot up Message response on 0x700.</summary>
      public void BootUpMessageReceived(uint nodeid)
      {
         // Only boot-ups from the node being assigned are counted.
         if (nodeid == _newidtoassign)
            _ackBootUpMessage++;

      }

      /// <summary>To identify new Remote Slaves.</summary>
      /// <param name="vendorId">        .</param>
      /// <param name="productCode">     .</param>
      /// <param name="revisionNumberLow"> .</param>
      /// <param name="revisionNumberHigh"> .</param>
      /// <param name="serialNumberLow">  . </param>
      /// <param name="serialNumberHigh"></param>
      private void IdentifyRemoteSlaves(uint vendorId,
                                        uint productCode,
                                        uint revisionNumberLow,
                                        uint revisionNumberHigh,
                                        uint serialNumberLow,
                                        uint serialNumberHigh)
      {
         _waitTimeOut = null;

         var messagevendorid = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messagevendorid.Data[0] = (byte)LssCmdEnum.IdentifyRemoteSlaveVendorId;
         // Little-endian, low byte first. Example: vendorId 0x12345678 gives Data[1..4] = 0x78
         // 0x56 0x34 0x12.
         messagevendorid.Data[1] = (byte)(vendorId & 0xFF);
         messagevendorid.Data[2] = (byte)((vendorId >> 8) & 0xFF);
         messagevendorid.Data[3] = (byte)((vendorId >> 16) & 0xFF);
         messagevendorid.Data[4] = (byte)((vendorId >> 24) & 0xFF);

         var messageProductCode = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messageProductCode.Data[0] = (byte)LssCmdEnum.IdentifyRemoteSlaveProductCode;
         messageProductCode.Data[1] = (byte)(productCode & 0xFF);
         messageProductCode.Data[2] = (byte)((productCode >> 8) & 0xFF);
         messageProductCode.Data[3] = (byte)((productCode >> 16) & 0xFF);
         messageProductCode.Data[4] = (byte)((productCode >> 24) & 0xFF);

         var messageRevisionLow = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messageRevisionLow.Data[0] = (byte)LssCmdEnum.IdentifyRemoteSlaveRevisionNumberLow;
         messageRevisionLow.Data[1] = (byte)(revisionNumberLow & 0xFF);
         messageRevisionLow.Data[2] = (byte)((revisionNumberLow >> 8) & 0xFF);
         messageRevisionLow.Data[3] = (byte)((revisionNumberLow >> 16) & 0xFF);
         messageRevisionLow.Data[4] = (byte)((revisionNumberLow >> 24) & 0xFF);

         var messageRevisionHigh = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messageRevisionHigh.Data[0] = (byte)LssCmdEnum.IdentifyRemoteSlaveRevisionNumberHigh;
         messageRevisionHigh.Data[1] = (byte)(revisionNumberHigh & 0xFF);
         messageRevisionHigh.Data[2] = (byte)((revisionNumberHigh >> 8) & 0xFF);
         messageRevisionHigh.Data[3] = (byte)((revisionNumberHigh >> 16) & 0xFF);
         messageRevisionHigh.Data[4] = (byte)((revisionNumberHigh >> 24) & 0xFF);

         var messageSerialNumberLow = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messageSerialNumberLow.Data[0] = (byte)LssCmdEnum.IdentifyRemoteSlaveSerialNumberLow;
         messageSerialNumberLow.Data[1] = (byte)(serialNumberLow & 0xFF);
         messageSerialNumberLow.Data[2] = (byte)((serialNumberLow >> 8) & 0xFF);
         messageSerialNumberLow.Data[3] = (byte)((serialNumberLow >> 16) & 0xFF);
         messageSerialNumberLow.Data[4] = (byte)((serialNumberLow >> 24) & 0xFF);

         var messageSerialNumberHigh = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messageSerialNumberHigh.Data[0] = (byte)LssCmdEnum.IdentifyRemoteSlaveSerialNumberHigh;
         messageSerialNumberHigh.Data[1] = (byte)(serialNumberHigh & 0xFF);
         messageSerialNumberHigh.Data[2] = (byte)((serialNumberHigh >> 8) & 0xFF);
         messageSerialNumberHigh.Data[3] = (byte)((serialNumberHigh >> 16) & 0xFF);
         messageSerialNumberHigh.Data[4] = (byte)((serialNumberHigh >> 24) & 0xFF);

         // Only the serial-high frame, sent last of the six, arms the wait, so the wait covers
         // answers to the whole set.
         messageSerialNumberHigh.OnSentDelegate = delegate() { _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(_timeOutLimitMs)); };

         canOpenMgr.SendSpecificCanMsgInPriority(messagevendorid);
         canOpenMgr.SendSpecificCanMsgInPriority(messageProductCode);
         canOpenMgr.SendSpecificCanMsgInPriority(messageRevisionLow);
         canOpenMgr.SendSpecificCanMsgInPriority(messageRevisionHigh);
         canOpenMgr.SendSpecificCanMsgInPriority(messageSerialNumberLow);
         canOpenMgr.SendSpecificCanMsgInPriority(messageSerialNumberHigh);

         _compasMonitoringGlobals.CanMgr.Logger.Notice("Search for rev(" + revisionNumberLow + "-" + revisionNumberHigh + ")serial(" + serialNumberLow + "-" + serialNumberHigh + ")");
      }

      /// <summary>Switch Mode Selective.</summary>
      /// <param name="vendorId">     .</param>
      /// <param name="productCode">  .</param>
      /// <param name="revisionNumber"> .</param>
      /// <param name="serialNumber">   . </param>
      private void SwitchModeSelective(uint vendorId, uint productCode, uint revisionNumber, uint serialNumber)
      {
         var messagevendorid = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messagevendorid.Data[0] = (byte)LssCmdEnum.SwitchModeVendorId;
         messagevendorid.Data[1] = (byte)(vendorId & 0xFF);
         messagevendorid.Data[2] = (byte)((vendorId >> 8) & 0xFF);
         messagevendorid.Data[3] = (byte)((vendorId >> 16) & 0xFF);
         messagevendorid.Data[4] = (byte)((vendorId >> 24) & 0xFF);

         var messageProductCode = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messageProductCode.Data[0] = (byte)LssCmdEnum.SwitchModeProductCode;
         messageProductCode.Data[1] = (byte)(productCode & 0xFF);
         messageProductCode.Data[2] = (byte)((productCode >> 8) & 0xFF);
         messageProductCode.Data[3] = (byte)((productCode >> 16) & 0xFF);
         messageProductCode.Data[4] = (byte)((productCode >> 24) & 0xFF);

         var messageRevision = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messageRevision.Data[0] = (byte)LssCmdEnum.SwitchModeRevisionNumber;
         messageRevision.Data[1] = (byte)(revisionNumber & 0xFF);
         messageRevision.Data[2] = (byte)((revisionNumber >> 8) & 0xFF);
         messageRevision.Data[3] = (byte)((revisionNumber >> 16) & 0xFF);
         messageRevision.Data[4] = (byte)((revisionNumber >> 24) & 0xFF);

         var messageSerial = CanMsg.CreateFactory(LssMasterRequestCanId, 8);
         messageSerial.Data[0] = (byte)LssCmdEnum.SwitchModeSerialNumber;
         messageSerial.Data[1] = (byte)(serialNumber & 0xFF);
         messageSerial.Data[2] = (byte)((serialNumber >> 8) & 0xFF);
         messageSerial.Data[3] = (byte)((serialNumber >> 16) & 0xFF);
         messageSerial.Data[4] = (byte)((serialNumber >> 24) & 0xFF);

         _waitTimeOut = null;
         // Same scheme: the serial frame, sent last, arms the wait for the SwitchModeSelective
         // answer.
         messageSerial.OnSentDelegate = delegate() { _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(_timeOutLimitMs)); };

         canOpenMgr.SendSpecificCanMsgInPriority(messagevendorid);
         canOpenMgr.SendSpecificCanMsgInPriority(messageProductCode);
         canOpenMgr.SendSpecificCanMsgInPriority(messageRevision);
         canOpenMgr.SendSpecificCanMsgInPriority(messageSerial);
      }

      /// <summary> Removes the LSS devices from the inventory and clears the saved LSS devices.</summary>
      public void ClearActualInventory()
      {
         try
         {
            // Only keys that are also CANopen nodes are removed from the inventory manager. An
            // exception there is logged, and both local lists are still cleared.
            foreach (var key in DicoLssDevices.Keys)
            {
               if (canOpenMgr.DicoCanOpenNode.Contains(key))
               {
                  var nodeToClear = canOpenMgr.DicoCanOpenNode[key];
                  _compasMonitoringGlobals.InventoryMgr.RemoveDev(nodeToClear, "LssClearActualInventory");
               }
            }
         }
         catch (Exception e)
         {
            _compasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(e);
         }

         if (DicoLssDevices.Count > 0)
            DicoLssDevices.Clear();

         _listOfSavedLssDevices.Clear();

      }

      /// <summary> Used to automatically find new devices (new Plug).</summary>
      public void StartInventory()
      {
         // Resetting counters
         _ackSwitchModeSelective = 0;
         _ackConfigureNodeIdProtocol = 0;
         _ackInquireNodeIdProtocol = 0;
         _ackLssIdentifySlaveProtocol = 0;
         _ackLssIdentifyNonConfiguredSlaveProtocol = 0;
         _ackBootUpMessage = 0;

         // In emulation mode the current entries are kept. A saved device replaces any entry
         // already held under its NodeId.
         if (!PlatformMgr.IsEmulationMode)
         {
            DicoLssDevices.Clear();
         }

         foreach (LssDeviceInfo device in _listOfSavedLssDevices)
         {
            DicoLssDevices[device.NodeId] = new DeviceInfoCanNode(device);
         }

         // All slaves go to waiting mode (0), then to configuration mode (1), then every slave
         // gets node id 0xFF, the LSS value for an unconfigured node. Both global switches pass
         // timeout 0, so the ConfigureNodeId send arms the wait that leads to the next state.
         SwitchModeGlobal(0, 0);
         SwitchModeGlobal(1, 0);

         ConfigureNodeId(0XFF);
         _compasMonitoringGlobals.CanMgr.Logger.Notice("---- Start New Inventory ---> Configuring Node-ids to 0xFF");

         _myLssState = LssState.LssResetAllNodesTo0XFf;
      }

      /// <summary> Init configuration of next search.</summary>
      private void InitConfigurationOfNextSearch(bool nextRevision)
      {
         // When nextRevision is false (after a found device), the revision stays the one found and
         // the serial search restarts just above it. Example: found rev 3, serial 0x1000 gives rev
         // 3..3 and serial 0x1001..0xFFFFFFFF. When nextRevision is true, the search moves to the
         // next revision with the full serial range.
         _dichoRevisionMin = nextRevision ? _lastFoundRev + 1 : _lastFoundRev;
         _dichoRevisionMax = nextRevision ? 0xFF : _dichoRevisionMax;
         _dichoRevisionLastFoundMax = nextRevision ? 0xFF : _dichoRevisionLastFoundMax;
         _dichoSerialMax = uint.MaxValue;
         _dichoSerialLastFoundMax = uint.MaxValue;
         // This is tested before _dichoSerialMin is overwritten below, while it still holds the
         // serial of the device just found. A found serial of 0 never enables the single-serial
         // probe.
         if ((_dichoSerialMin != 0) && (!nextRevision))
         {
            _firstTryNextSerialNumber = true;
         }

         _dichoSerialMin = nextRevision ? 0 : _lastFoundSerial + 1;
         var stepDescription = "InitConfigurationOfNextOneWithSameManufDeviceRev (AllRev " + nextRevision + ") - " +
                               " " + _dichoRevisionMin.ToString("X2") + "/" + _dichoRevisionMax.ToString("X2") + " *** " +
                               _dichoSerialMin.ToString("X2") + "/" + _dichoSerialMax.ToString("X2");
         _compasMonitoringGlobals.CanMgr.Logger.Notice(stepDescription);
      }

      /// <summary> Processes the lss message.</summary>
      /// <param name="canMsg"> Message describing the can.</param>
      public void ProcessLssMessage(CanMsg canMsg)
      {
         // response from lss msg on id 0x7E4
         if (canMsg.Id == CanMgr.Addr_LssSlaveAnswer)
         {
            // Answers are only counted here. Each state checks the counts when its wait expires,
            // and a count above 1 means several slaves answered.
            if (canMsg.Data[0] == (uint)LssCmdEnum.SwitchModeSelective)
            {
               _ackSwitchModeSelective++;
            }
            else if (canMsg.Data[0] == (uint)LssCmdEnum.ConfigureNodeId)
            {
               _ackConfigureNodeIdProtocol++;
            }
            else if (canMsg.Data[0] == (uint)LssCmdEnum.InquireNodeId)
            {
               // Data[1] holds the node id reported by the slave.
               _lastInquireNodeIdValue = (byte)canMsg.Data[1];
               _ackInquireNodeIdProtocol++;
            }
            else if (canMsg.Data[0] == (uint)LssCmdEnum.IdentifySlave)
            {
               _ackLssIdentifySlaveProtocol++;
            }
            else if (canMsg.Data[0] == (uint)LssCmdEnum.IdentifyNonConfiguredSlaves)
            {
               _ackLssIdentifyNonConfiguredSlaveProtocol++;
            }
         }
      }
      /// <summary>Detect if a LSS timeout is triggered; and process it.</summary>
      /// <returns>True if it succeeds, false if it fails.</returns>
      public bool CheckTimeOut()
      {
         // A 0-0 range stops all processing even if a state is still set.
         if ((_myLssState == LssState.LssDisabled) || ((EndId == 0) && (StartId == 0)))
         {
            return false;
         }

         // Normal path: the wait armed by the last request has expired, and the answers counted
         // meanwhile are evaluated.
         if ((_waitTimeOut != null) && (_waitTimeOut.TimeIsUp))
         {
            _timeoutTooLong = null;
            ProcessTimeout();
            return true;
         }

         // Created on the first check after a processed step and cleared by every processed step.
         // It fires only when 60 s pass with no step processed.
         if (_timeoutTooLong == null)
            _timeoutTooLong = new WaitForTicks(new TimeSpan(0, 0, 60));

         if (_timeoutTooLong.TimeIsUp)
         {
            _compasMonitoringGlobals.CanMgr.Logger.Notice("LSS no timeout for more than 60 secs...");

            _timeoutTooLong = null;
            ProcessTimeout();
            return true;
         }

         return false;
      }

      /// <summary> Configure for next device search.</summary>
      /// <param name="startFrom0"> Restart the list from 0</param>
      /// <returns> True if something remains to be searched or configured. </returns>
      private bool ConfigureForNextDeviceSearch(bool startFrom0)
      {
         _compasMonitoringGlobals.CanMgr.Logger.Notice("ConfigureForNextDeviceSearch(" + startFrom0 + ")");
         //on efface le device en cours vu qu'on le considère comme terminé
         _lssDeviceToConfigure = null;

         if (startFrom0)
         {
            // Starting over: device types are rescanned from the first entry, and the list of
            // saved nodes to re-check is rebuilt.
            _idInList = 0;
            //on regarde si on a des choses à reconfigurer.
            _dicoIdToCheck = new List<byte>();//liste des device dont on va vérifier l'adresse.
            foreach (byte _nodeId in DicoLssDevices.Keys)
            {
               // check if correctly configured. Aliveness ? or timestamp of the last message? Heartbeat not yet started if booted up in boot. reconfigured if completely off.
               // make a special function to determine the modules that were offline all the time (since we started inventory).Secondproblem: real heartbeat stops if a 'clean' bootlaoder mode is entered. So we have to distinguish this case.
               if (canOpenMgr.DicoCanOpenNode.Contains(DicoLssDevices[_nodeId].NodeId))
               {
                  // A saved node that is missing from the CANopen nodes, has stopped responding,
                  // or holds the bootloader's multi-node id is marked not configured and queued
                  // for reconfiguration.
                  if (canOpenMgr.DicoCanOpenNode[DicoLssDevices[_nodeId].NodeId].DeviceIsNotRespondingSince(100000))
                  {
                     DicoLssDevices[_nodeId].LssInfo.ReallyConfigured = false;
                  }
                  else if (DicoLssDevices[_nodeId].NodeId == _compasMonitoringGlobals.CanBootloader.TheNodeIdMulti)
                  {
                     _compasMonitoringGlobals.CanMgr.Logger.Notice("ConfigureForNextDeviceSearch 2: ReallyConfigured is set to false.");
                     DicoLssDevices[_nodeId].LssInfo.ReallyConfigured = false;
                  }
                  else
                     DicoLssDevices[_nodeId].LssInfo.ReallyConfigured = true;
               }
               else
               {
                  _compasMonitoringGlobals.CanMgr.Logger.Notice("ConfigureForNextDeviceSearch 3: ReallyConfigured is set to false.");
                  DicoLssDevices[_nodeId].LssInfo.ReallyConfigured = false;
               }

               if (!DicoLssDevices[_nodeId].LssInfo.ReallyConfigured)
               {
                  //on remet celui ci à false comme ça après l'inventaire on verrra s'il doit encore indiquer disconnected.
                  _dicoIdToCheck.Add(_nodeId);
               }
            }
         }

         //on regarde si on a des choses à reconfigurer.
         if (_dicoIdToCheck.Count > 0)
         {
            //on récupère le premier ID  à checker
            byte _idToCheck = _dicoIdToCheck[0];
            //on charge son label
            _lssDeviceToConfigure = DicoLssDevices[_idToCheck].LssInfo;
            //on retire ce device de la liste des devices à check.
            _dicoIdToCheck.Remove(_idToCheck);
            // Saved devices pending reconfiguration are handled one per call, before any new
            // discovery; _idInList is not advanced.
            return true;
         }

         //on efface le device en cours vu qu'on le considère comme terminé
         _lssDeviceToConfigure = null;

         // restart the scanning of the devices
         if (_idInList < LssDevs.List.Count)
         {
            //on cherche le device à emuder
            _lssActualDevice = LssDevs.List[_idInList];

            _idInList++;
            //on prépare le poker (scan) pour trouver tlus d'un device pour le label en cours
            _dichoSerialMin = 0;
            _dichoSerialMax = uint.MaxValue;
            _dichoSerialLastFoundMax = uint.MaxValue;
            _dichoRevisionMin = 0;

            // The LssLandatraRectifier type searches the full 32-bit revision range; other types
            // search revisions 0..0xFF.
            if (_lssActualDevice == LssDevs.LssLandatraRectifier)
            {
               _dichoRevisionMax = uint.MaxValue;
               _dichoRevisionLastFoundMax = uint.MaxValue;
            }
            else
            {
               _dichoRevisionMax = 0xFF;
               _dichoRevisionLastFoundMax = 0xFF;
            }

            //on indique qu'il reste quelque chose à faire
            return true;
         }

         // All types scanned: wrap to the first type for the next pass and report that nothing
         // remains.
         _idInList = 0;
         //on indique que l'enumération est terminée.
         return false;
      }


      /// <summary> Queries if we have reset to 0x ff.</summary>
      /// <returns>
      /// true if it succeeds, false if it fails.</returns>
      public bool HasResetTo0XFf
      {
         // True once any inventory has passed the 0xFF reset, and also whenever the master is
         // disabled.
         get { return _hasResetTo0XFf || _myLssState == LssState.LssDisabled; }
         private set { _hasResetTo0XFf = value; }
      }

      /// <summary>Process the timeout.</summary>
      private void ProcessTimeout()
      {
         // Cleared first. Each state arms a new wait through the request it sends or by setting it
         // directly.
         _waitTimeOut = null;
         var stateMsg = "State : " + _myLssState + " - ";
         switch (_myLssState)
         {
            // After the 0xFF reset, slaves go back to waiting mode, and non-configured slaves are
            // asked to identify; that send arms the next timeout. The saved-device check list is
            // then built.
            case LssState.LssResetAllNodesTo0XFf:
               SwitchModeGlobal(0, 0);
               IdentifyNonConfiguredRemoteSlaves(_timeOutLimitMs);
               _myLssState = LssState.LssSearchingIfSlaveToAssign;
               ConfigureForNextDeviceSearch(true);
               // Never cleared in this class, so HasResetTo0XFf stays true after the first reset.
               HasResetTo0XFf = true;
               break;

            case LssState.LssSearchingIfSlaveToAssign:
               // Cleared on every pass, so the wait requested below lasts one poll cycle.
               if (_compasMonitoringGlobals.CanBootloader.WaitBeforeTryingToLaunchNextBootload)
                  _compasMonitoringGlobals.CanBootloader.WaitBeforeTryingToLaunchNextBootload = false;

               _ackConfigureNodeIdProtocol = 0; //reset du compteur de réponse ACK.
               if (NonStandardModeForCordex3kw)
               {
                  // Forces the "a slave answered" branch, so discovery runs without waiting for
                  // identify-non-configured answers.
                  _ackLssIdentifyNonConfiguredSlaveProtocol = 1;
               }
               // No unconfigured slave answered. Rebuild the saved-device check list and poll
               // again with a 4000 ms wait.
               if (_ackLssIdentifyNonConfiguredSlaveProtocol == 0)
               {
                  _isDiscoveringNewDevices = false;
                  _myLssState = LssState.LssSearchingIfSlaveToAssign;
                  ConfigureForNextDeviceSearch(true);
                  IdentifyNonConfiguredRemoteSlaves(4000); // c'est juste une valeur pour DemoC avant on test l'arrivée d'un CAN Open Boot UP dans tous les cas. Dès le boot up on remet preparing to Op... pendant le boot up on attend avant de demander (envoi des ordres LSS).
               }
               else if ((_ackLssIdentifyNonConfiguredSlaveProtocol > 0) && (!_compasMonitoringGlobals.CanBootloader.WaitBeforeBeingDetectedByLss))
               {
                  _isDiscoveringNewDevices = true;
                  // Cleared before any new request so only answers from now on are counted.
                  _ackLssIdentifyNonConfiguredSlaveProtocol = 0; //reset du compteur de réponse ACK.
                  //Il y a bien un device présent on peut continuer
                  if (_lssDeviceToConfigure == null)
                  {
                     //pas d'id à configurer; on identifie via le protocole
                     _myLssState = LssState.LssSearchingWithSelective;
                     // Right after a device was configured, the next serial of the same revision
                     // is probed first as a single point. An answer skips the whole halving
                     // search.
                     if (_firstTryNextSerialNumber)
                     {
                        _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "POKER UNIQUE - Find next serial Switch selective - " + _dichoRevisionMin.ToString("X2") + "/" + _dichoSerialMin.ToString("X2"));
                        IdentifyRemoteSlaves(_lssActualDevice.VendorId, _lssActualDevice.ProductId, _dichoRevisionMin, _dichoRevisionMin, _dichoSerialMin, _dichoSerialMin);
                     }
                     else
                     {
                        IdentifyRemoteSlaves(_lssActualDevice.VendorId, _lssActualDevice.ProductId, _dichoRevisionMin, _dichoRevisionMax, _dichoSerialMin, _dichoSerialMax);
                     }
                  }
                  else
                  {
                     {
                        // Before a saved device is reconfigured, a pending multi-node bootload is
                        // cancelled: the bootloader goes back to Init and is told to wait. That
                        // wait flag is cleared again at the start of this state.
                        if (_compasMonitoringGlobals.CanBootloader.TheNodeIdMulti != 0)
                        {
                           _compasMonitoringGlobals.CanBootloader.WaitBeforeTryingToLaunchNextBootload = true;
                           _compasMonitoringGlobals.CanBootloader.TheNodeIdMulti = 0;
                           _compasMonitoringGlobals.CanBootloader.State = StateBootloader.Init;
                        }
                     }
                     //l'id à configurer est non null de type lss device, on passe en mode config switch mode
                     _myLssState = LssState.LssWaitingAckSwitchMode;
                     SwitchModeSelective(_lssDeviceToConfigure.VendorId, _lssDeviceToConfigure.ProductId, _lssDeviceToConfigure.RevisionNumber, _lssDeviceToConfigure.SerialNumber);
                     _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Switch selective - " + _lssDeviceToConfigure.RevisionNumber.ToString("X2") + "/" + _lssDeviceToConfigure.SerialNumber.ToString("X2") + "");
                  }
               }
               // When answers were seen but the bootloader asks to wait, no request is sent and
               // _waitTimeOut stays null. Only the 60-second fallback in CheckTimeOut then resumes
               // the state machine.
               break;

            case LssState.LssSearchingWithSelective:
               // Result of the single-serial probe. An answer pins both windows to that point; no
               // answer falls back to a halving search of the remaining range. The flag is cleared
               // either way, so the probe runs once.
               if (_firstTryNextSerialNumber)
               {
                  //on attend si une réponse "Not noe Id" on plante, sinon on continue
                  if (_ackLssIdentifySlaveProtocol > 0)
                  {
                     _myLssState = LssState.LssUniqueSlaveFoundToGiveId;
                     _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(_timeOutFastMs));
                     _ackLssIdentifySlaveProtocol = 0;
                     // Pin both windows to the probed point so the next state selects exactly this
                     // slave.
                     _dichoRevisionMax = _dichoRevisionMin;
                     _dichoSerialMax = _dichoSerialMin;
                  }
                  else
                  {
                     IdentifyRemoteSlaves(_lssActualDevice.VendorId, _lssActualDevice.ProductId, _dichoRevisionMin, _dichoRevisionMax, _dichoSerialMin, _dichoSerialMax);
                  }

                  _firstTryNextSerialNumber = false;
               }

               else if ((_dichoRevisionMin == _dichoRevisionMax) && (_dichoSerialMin == _dichoSerialMax) && (_ackLssIdentifySlaveProtocol > 0))
               {
                  //on a trouvé un device, chance !!!
                  _myLssState = LssState.LssUniqueSlaveFoundToGiveId;
                  // A zero wait makes the next CheckTimeOut run the next state at once instead of
                  // waiting for a reply.
                  _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(0));
                  _ackLssIdentifySlaveProtocol = 0; //reset du compteur de réponse ACK.
               }
               else if (UpdateSearchRevisionAndSerialValues(_ackLssIdentifySlaveProtocol != 0))
               {
                  _ackLssIdentifySlaveProtocol = 0; //reset du compteur de réponse ACK.
                  IdentifyRemoteSlaves(_lssActualDevice.VendorId, _lssActualDevice.ProductId, _dichoRevisionMin, _dichoRevisionMax, _dichoSerialMin, _dichoSerialMax);
               }
               else
               {
                  // No window is left for any device type. Return to polling non-configured
                  // slaves; the zero wait runs that state on the next check.
                  _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(0));
                  _myLssState = LssState.LssSearchingIfSlaveToAssign;

               }
               break;

            case LssState.LssUniqueSlaveFoundToGiveId: //unique device found
               // Min and max are equal here, so this selects exactly one slave by its full
               // identity.
               SwitchModeSelective(_lssActualDevice.VendorId, _lssActualDevice.ProductId, _dichoRevisionMin, _dichoSerialMin);
               _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "FOUND UNIQUE - " + _lssActualDevice.VendorId.ToString("X2") + "/" + _lssActualDevice.ProductId.ToString("X2") + "/" + _dichoRevisionMin.ToString("X2") + "/" + _dichoSerialMin.ToString("X2") + "- GOTO " + LssState.LssWaitingAckSwitchMode);
               _myLssState = LssState.LssWaitingAckSwitchMode;
               break;

            case LssState.LssWaitingAckSwitchMode:
               if (_ackSwitchModeSelective > 0)
               {
                  // More than one SwitchModeSelective answer means more than one slave matched the
                  // selection, so the inventory restarts.
                  if (_ackSwitchModeSelective > 1)
                  {
                     _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "STRANGE ERROR - Received " + _ackSwitchModeSelective + " switch mode ack - restarting inventory - and return");
                     StartInventory();
                  }
                  else
                  {
                     _ackSwitchModeSelective = 0; //reset du compteur de réponse ACK.
                     _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "OK - going GOTO " + LssState.LssInquiringNodeId);
                     _myLssState = LssState.LssInquiringNodeId;
                     if (NonStandardModeForCordex3kw)
                     {
                        _ackInquireNodeIdProtocol = 1;
                     }
                     else
                     {
                        InquireNodeId();
                     }
                     // Needed in the non-standard mode, where no inquire is sent and nothing else
                     // would arm the timer.
                     if (NonStandardModeForCordex3kw)
                        _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(0));

                  }
               }
               else
               {
                  //pas de réception d'ack, le device a été unplugged, il faut passer au suivant
                  if (_lssDeviceToConfigure != null)
                  {
                     // A saved device that does not answer is skipped and the next pending one is
                     // taken. A missing answer during discovery instead restarts the whole
                     // inventory.
                     _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "No Ack; device not there - GOTO " + LssState.LssSearchingIfSlaveToAssign);
                     _myLssState = LssState.LssSearchingIfSlaveToAssign;
                     ConfigureForNextDeviceSearch(false);
                     IdentifyNonConfiguredRemoteSlaves(_timeOutLimitMs);
                  }
                  else
                  {
                     _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "STRANGE ERROR !!!! No Inquire Node Id ACK - restarting inventory");
                     StartInventory();
                  }
               }
               break;

            case LssState.LssInquiringNodeId:
               // Exactly one inquire answer is accepted; several answers mean several slaves are
               // in configuration mode.
               if (_ackInquireNodeIdProtocol > 0)
               {
                  if (_ackInquireNodeIdProtocol > 1)
                  {
                     _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "STRANGE ERROR - Received " + _ackInquireNodeIdProtocol + " ack InquireNodeID - restarting inventory - and return");
                     StartInventory();
                  }
                  else
                  {
                     _ackInquireNodeIdProtocol = 0; //reset du compteur de réponse ACK.
                     // 0 marks "no id yet". It is still 0 after the loop only when no saved entry
                     // matches the found identity.
                     _newidtoassign = 0;
                     if (_lssDeviceToConfigure == null)
                     {
                        _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Node to configure is null - " + _lssActualDevice.VendorId.ToString("X2") + "/" + _lssActualDevice.ProductId.ToString("X2") + "/" + _dichoRevisionMin.ToString("X2") + "/" + _dichoSerialMin.ToString("X2"));
                        foreach (DeviceInfoCanNode device in DicoLssDevices.Values)
                        {
                           if (device.LssInfo.VendorId == _lssActualDevice.VendorId &&
                               device.LssInfo.ProductId == _lssActualDevice.ProductId &&
                               device.LssInfo.RevisionNumber == _dichoRevisionMin &&
                               device.LssInfo.SerialNumber == _dichoSerialMin)
                           {
                              _newidtoassign = device.LssInfo.NodeId;
                              // The slave already carries its saved id, so no ConfigureNodeId is
                              // sent. The ack count is set to 1 so the next state proceeds as if
                              // the slave had answered.
                              if (_newidtoassign == _lastInquireNodeIdValue)
                              {
                                 _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Node already configured with " + _newidtoassign + " - GOTO " + LssState.LssConfiguringNodeIdSuccess);
                                 _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Need to continue the search");

                                 // These values set where the next search starts in
                                 // InitConfigurationOfNextSearch.
                                 _lastFoundSerial = _dichoSerialMin;
                                 _lastFoundRev = _dichoRevisionMin;
                                 //Mettre le ReallyConfigured à true même si l'id est 255
                                 device.LssInfo.ReallyConfigured = true;
                                 _myLssState = LssState.LssConfiguringNodeIdSuccess;
                                 _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Fake configure node id");
                                 _ackConfigureNodeIdProtocol = 1;
                                 _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(_timeOutFastMs));
                                 // Leaves the foreach, not the switch.
                                 break;
                              }


                              else if (_lastInquireNodeIdValue == 0xFF)
                              {
                                 // 0xFF is the id every slave got at StartInventory, so this slave
                                 // still needs its saved id.
                                 ConfigureNodeId(_newidtoassign);
                                 _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "NEW Node configured with " + _newidtoassign + " - GOTO " + LssState.LssConfiguringNodeIdSuccess);
                                 _lastFoundSerial = _dichoSerialMin;
                                 _lastFoundRev = _dichoRevisionMin;
                                 device.LssInfo.ReallyConfigured = true;
                                 _myLssState = LssState.LssConfiguringNodeIdSuccess;
                                 break;
                              }
                              else
                              {
                                 //strange
                                 _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Strange - id has changed ?? - Starting new inventory and return!");
                                 // A known identity answering with an id other than its saved one
                                 // or 0xFF drops the whole inventory and restarts it. The return
                                 // skips the rest of this state.
                                 ClearActualInventory();
                                 StartInventory();
                                 return;
                              }
                           }
                        }

                        if (_newidtoassign == 0)
                        {
                           _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "ID to assign not found is 0");
                           // Only an unconfigured slave (0xFF) gets a fresh id, except in the
                           // non-standard mode, where the inquired value is not checked.
                           if (NonStandardModeForCordex3kw || _lastInquireNodeIdValue == 0xFF)
                           {
                              _newidtoassign = GetLssNodeId();
                              ConfigureNodeId(_newidtoassign);
                              _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Configuring new Node " + _newidtoassign + " and add device to inventory - GOTO " + LssState.LssConfiguringNodeIdSuccess);
                              // Added as configured right away and keyed by the new id, so
                              // GetLssNodeId will not hand that id out again.
                              var device = new DeviceInfoCanNode(new LssDeviceInfo(0, _lssActualDevice.VendorId, _lssActualDevice.ProductId, _dichoRevisionMin, _dichoSerialMin, _newidtoassign, 0)) { LssInfo = { ReallyConfigured = true } };
                              DicoLssDevices.Add(_newidtoassign, device);
                              //on enregistre le dernier device configuré pour l'inventaire sur le même device.
                              _lastFoundSerial = _dichoSerialMin;
                              _lastFoundRev = _dichoRevisionMin;
                              _myLssState = LssState.LssConfiguringNodeIdSuccess;

                           }
                           else
                           {
                              _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "STRANGE ERROR !!!! Node is not at address 0xFF - restarting inventory");
                              StartInventory();
                           }
                        }
                     }
                     else
                     {
                        //il y a de l'id à configurer dans la liste le _lssDeviceToConfigure = serait relatif à un _lssActualDevice avec comme label celui ci 

                        _myLssState = LssState.LssConfiguringNodeIdSuccess;
                        // Reconfigures a saved device to its saved id. The state is set before the
                        // request is sent.
                        ConfigureNodeId(_lssDeviceToConfigure.NodeId);
                        _newidtoassign = _lssDeviceToConfigure.NodeId;
                        _lssDeviceToConfigure.ReallyConfigured = true;
                        _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Node to configure is null - " + _lssDeviceToConfigure.VendorId.ToString("X2") + "/" + _lssDeviceToConfigure.ProductId.ToString("X2") + "/" + _lssDeviceToConfigure.RevisionNumber.ToString("X2") + "/" + _lssDeviceToConfigure.SerialNumber.ToString("X2"));
                        _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Device to configure is not NULL; Configuring Saved Node " + _newidtoassign + "  - GOTO " + LssState.LssConfiguringNodeIdSuccess);
                     }
                  }
               }
               else
               {
                  //pas d'ack, on a débranché le device
                  if (_lssDeviceToConfigure != null)
                  {
                     _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "NoAckReceived; device not there anymore; - GOTO " + LssState.LssSearchingIfSlaveToAssign);
                     _myLssState = LssState.LssSearchingIfSlaveToAssign;
                     ConfigureForNextDeviceSearch(false);
                     IdentifyNonConfiguredRemoteSlaves(_timeOutLimitMs);
                  }
                  else
                  {
                     _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "Strange - NoAckReceived; and _lssDeviceToConfigure is null - restarting inventory");
                     StartInventory();
                  }
               }
               break;

            case LssState.LssConfiguringNodeIdSuccess:
               if (_ackConfigureNodeIdProtocol > 0)
               {
                  _ackConfigureNodeIdProtocol = 0; //reset du compteur de réponse ACK.
                  _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "NodeID configured - GOTO " + LssState.LssSettingNewNodeToOperational);
                  _myLssState = LssState.LssSettingNewNodeToOperational;
                  // Returns all slaves to waiting mode. The 150 ms wait starts when the frame is
                  // sent and leaves time for the boot-up message.
                  SwitchModeGlobal(0, 150);
               }

               else
               {
                  // No ConfigureNodeId answer: the device is dropped from this pass and the search
                  // moves on without restarting.
                  _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "STRANGE ERROR !!!! NO ACK_CONFIGURE_NODE_ID_Protocol ACK - GOTO " + LssState.LssSearchingIfSlaveToAssign);
                  _myLssState = LssState.LssSearchingIfSlaveToAssign;
                  ConfigureForNextDeviceSearch(false);
                  IdentifyNonConfiguredRemoteSlaves(_timeOutLimitMs);
               }
               break;

            case LssState.LssSettingNewNodeToOperational:
               // Only boot-ups from _newidtoassign are counted. Without one, the node is neither
               // started nor added, but the search still goes on.
               if (NonStandardModeForCordex3kw || _ackBootUpMessage > 0)
               {
                  _ackBootUpMessage = 0;
                  canOpenMgr.NmtGoOperational(_newidtoassign); // c'est la seule chose à faire, on met le device en Nmt Op
                  _compasMonitoringGlobals.CanMgr.Logger.Notice(stateMsg + "New Node BootUp - add to dico - GOTO " + LssState.LssSearchingIfSlaveToAssign);
                  // The dictionary indexer requires _newidtoassign to be a key of DicoLssDevices
                  // here.
                  canOpenMgr.AddNodeLss(DicoLssDevices[_newidtoassign]);
               }
               // connection check realized by can_open MGR using the haertbeat comm timeout property

               //ajouter a la liste si yen avait aucun de configuré correctement sinon on a rien fait : appel de l'ajout d'un nouveau device.
               if (_lssDeviceToConfigure != null)
               {
                  // The saved device is done. The next pending saved device, or the next device
                  // type, is loaded without rebuilding the check list.
                  _lssDeviceToConfigure = null;
                  //on passe au suivant mais ici on garde la liste telle quelle
                  ConfigureForNextDeviceSearch(false);
               }
               else
               {
                  // After a newly found device, search the next serial of the same revision.
                  InitConfigurationOfNextSearch(false);
               }
               // Cleared after use so later boot-ups are no longer counted for this node.
               _newidtoassign = 0;
               _ackBootUpMessage = 0;
               _myLssState = LssState.LssSearchingIfSlaveToAssign;
               IdentifyNonConfiguredRemoteSlaves(_timeOutLimitMs);
               break;
         }
      }

      /// <summary> Updates the search revision and serial values.</summary>
      /// <param name="hasReceivedAck"> true to Has received acknowledge.</param>
      /// <returns>Indicates if this method succeeded or not. true if it succeeds, false if it fails.</returns>
      private bool UpdateSearchRevisionAndSerialValues(bool hasReceivedAck)
      {
         var stepDescription = (hasReceivedAck ? "ACK" : "NAK") + " for " + _lssActualDevice.VendorId + "-" + _lssActualDevice.ProductId + " *** " + _dichoRevisionMin.ToString("X2") + "/" + _dichoRevisionMax.ToString("X2") + " / " + _dichoSerialMin.ToString("X6") + " - " + _dichoSerialMax.ToString("X6");
         _compasMonitoringGlobals.CanMgr.Logger.Notice(stepDescription);
         if ((PlatformMgr.CompasMode == CompasMode.PcEmulator) || (PlatformMgr.CompasMode == CompasMode.Pc))
         {
            Console.WriteLine(stepDescription);

         }

         if (hasReceivedAck)
         {
            _numberOfSearchWithoutAck = 0;
            // Remember the window that did answer. A later NAK on its lower half can then jump to
            // the matching upper half instead of returning to the full range.
            _dichoRevisionLastFoundMax = _dichoRevisionMax;
            _dichoSerialLastFoundMax = _dichoSerialMax;

            if (_dichoRevisionMin != _dichoRevisionMax)
            {
               // An answer means at least one slave lies in the window, so the window is halved.
               // Revisions are split first: 0..0xFF becomes 0..0x7F (0 + 255/2 = 127). Serials are
               // split only once the revision is a single value.
               _dichoRevisionMax = _dichoRevisionMin + (_dichoRevisionMax - _dichoRevisionMin) / 2;
            }
            else
            {
               // Taking max - min before halving keeps the sum at or below max, so it cannot
               // overflow. Example: 0..0xFFFFFFFF becomes 0..0x7FFFFFFF.
               _dichoSerialMax = _dichoSerialMin + (_dichoSerialMax - _dichoSerialMin) / 2;
            }
         }
         else
         {
            _numberOfSearchWithoutAck++;
            // More than 50 consecutive NAKs end the search for this device type; any answer resets
            // the count.
            if ((_numberOfSearchWithoutAck > 50))
            {
               _compasMonitoringGlobals.CanMgr.Logger.Notice("NACK FOR 50 TIMES, System is looping, Switch to the " +
                                                             "next device and sleep for 15 seconds.");
               _numberOfSearchWithoutAck = 0;
               return ConfigureForNextDeviceSearch(false);
            }
            // A NAK for the whole 0..0xFF revision and 0..uint.MaxValue serial window means no
            // slave of this type is left unconfigured.
            if ((_dichoRevisionMin == 0) && (_dichoRevisionMax == 0xFF) && (_dichoSerialMin == 0) &&
                (_dichoSerialMax == uint.MaxValue))
            {
               //passer à l'id suivant
               _compasMonitoringGlobals.CanMgr.Logger.Notice("No ACK For the full range of the device, Switch to the next device.");
               return ConfigureForNextDeviceSearch(false);
            }
            // A NAK moves to the next revision block while the revision is still a range, or is a
            // single value below the last answered bound. Example: 0..0x7F unanswered with a last
            // answered max of 0xFF gives 0x80..0xFF.
            if ((_dichoRevisionMin != _dichoRevisionMax) || (_dichoRevisionMax != _dichoRevisionLastFoundMax))
            {
               //on borne la recherche
               _dichoRevisionMin = _dichoRevisionMax + 1;
               //on remet la valeur précédente
               _dichoRevisionMax = _dichoRevisionLastFoundMax;

               // No revision is left under the last answered bound, so this device type is
               // finished.
               if (_dichoRevisionMin > _dichoRevisionLastFoundMax)
               {
                  //passer à l'id suivant
                  return ConfigureForNextDeviceSearch(false);
               }
            }
            else
            {
               // uint addition wraps in C#'s default unchecked context, so overRunSerial is true
               // exactly when the serial window already ends at uint.MaxValue (0xFFFFFFFF + 1 ==
               // 0).
               var overRunSerial = _dichoSerialMax + 1 == 0;

               // Also taken when the unanswered block already reaches the last answered bound,
               // that is, the upper half got no answer either.
               if (overRunSerial || (_dichoSerialMax >= _dichoSerialLastFoundMax))
               {
                  //qd on dépasse le max on ne prend pas les cas de 0;0 non trouvé, le device n'existe pas
                  _compasMonitoringGlobals.CanMgr.Logger.Notice("overRunSerial(" + overRunSerial + ") Serial min bigger than Last discovery serial (" + (_dichoSerialMin > _dichoSerialLastFoundMax) + ") (" + _dichoSerialMin.ToString("X2") + "-" + _dichoSerialMax.ToString("X2") + "), Going to next revision");
                  _numberOfSearchWithoutAck = 0;
                  // Below revision 0xFF the search restarts one revision above _lastFoundRev with
                  // the full serial range. At 0xFF there is no next revision.
                  if (_dichoRevisionMax != 0xFF)
                  {
                     // Passer à la revision suivante
                     InitConfigurationOfNextSearch(true);

                  }
                  else
                  {
                     // DEVICE TERMINATED
                     return ConfigureForNextDeviceSearch(false);
                  }
               }

               // On a NAK the lower half holds no slave, so the search moves to the matching upper
               // half. Example: 0..0x7FFFFFFF got no answer and the last answered max is
               // 0xFFFFFFFF, so the next window is 0x80000000..0xFFFFFFFF. After
               // InitConfigurationOfNextSearch(true) these two lines keep 0..uint.MaxValue,
               // because uint.MaxValue + 1 wraps to 0.
               _dichoSerialMin = _dichoSerialMax + 1;
               _dichoSerialMax = _dichoSerialLastFoundMax;
            }

         }

         return true;
      }


      #region Attributes

      #region Static Attributes

      /// <summary> Value between the first time-out detected and the device configuration. For EMG 3.8kW devices. 5 ms is not enough for emulator or PC, bug, 2014/07/03, Version emg3.8kw</summary>
      private uint _timeOutLimitMs = 35;

      /// <summary> Value between the configuration of an address and the next command to the same device. For Emg3.8kW devices.</summary>
      private uint _timeOutFastMs = 15;


      /// <summary> Le device en cours pour la simulation lss  </summary>
      private LssDev _lssActualDevice;

      /// <summary> Valeur mini du dicotomique recherche des serial sur les aggiuadeurs.  </summary>
      private uint _dichoSerialMin;

      /// <summary> Valeur max du dicotomique recherche des serial sur les aggiuadeurs.  </summary>
      private uint _dichoSerialMax = uint.MaxValue;

      /// <summary> Valeur max du dicotomique lors de la dernière trouvaille pour les serial aggiuadeurs.  </summary>
      private uint _dichoSerialLastFoundMax = uint.MaxValue;

      /// <summary> Valeur mini du dicotomique recherche des revisions sur les aggiuadeurs.  </summary>
      private uint _dichoRevisionMin;

      /// <summary> Valeur max du dicotomique recherche des revisions sur les aggiuadeurs.  </summary>
      private uint _dichoRevisionMax = 0xFF;

      /// <summary> Valeur max du dicotomique lors de la dernière trouvaille pour les Revisions aggiuadeurs.  </summary>
      private uint _dichoRevisionLastFoundMax = 0xFF;

      /// <summary> Devra-t'on tester le premier serial number du premier label trouvé. </summary>
      private bool _firstTryNextSerialNumber;


      /// <summary>Last found serial number.</summary>
      private uint _lastFoundSerial;

      /// <summary>Last found revision number.</summary>
      private uint _lastFoundRev;

      /// <summary> Value of the NodeId to assign. </summary>
      private byte _newidtoassign;


      #region variables pour cpt aggregated protocol avec avec ack des trames

      /// <summary> Nombre de réponses en attente pour l'ack 0x44 </summary>
      private uint _ackSwitchModeSelective;

      /// <summary> Nombre de réponses en attente pour l'ack 0x11 </summary>
      private uint _ackConfigureNodeIdProtocol;

      /// <summary> Nombre de réponses en attente pour l'ack 0x5E </summary>
      private uint _ackInquireNodeIdProtocol;

      /// <summary> Nombre de réponses en attente pour l'ack 0x4F </summary>
      private uint _ackLssIdentifySlaveProtocol;

      #endregion



      #endregion

      #region Properties

      /// <summary> The timeout too long. </summary>
      private WaitForTicks _timeoutTooLong;

      #endregion
      /// <summary> The LSS device to configure. </summary>
      private LssDeviceInfo _lssDeviceToConfigure;

      /// <summary> The id in list. </summary>
      private int _idInList;

      /// <summary> The dico identifier to check. </summary>
      private List<byte> _dicoIdToCheck = new List<byte>();

      /// <summary> true to is discovering new devices. </summary>
      private bool _isDiscoveringNewDevices;

      /// <summary> true to has reset to 0x ff. </summary>
      private bool _hasResetTo0XFf;

      /// <summary>
      /// Consecutive NAKs in UpdateSearchRevisionAndSerialValues; any answer resets it to 0.
      /// </summary>
      private uint _numberOfSearchWithoutAck = 0;

      #endregion
   }
}
