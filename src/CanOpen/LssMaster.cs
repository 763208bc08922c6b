namespace ZalmeMex.CanOpen
{
    using System;
    using System.Collections.Generic;

    using ZalmeMex.Can;
    using ZalmeMex.CanOpen.Nodes;
    using ZalmeMex.Inventory;
    using ZalmeMex.Models;
    using ZalmeMex.Monitoring;
    using ZalmeMex.Features.Platform;
    using ZalmeMex.TimeLib;
    using LssDeviceInfo = ZalmeMex.Features.CanOpen.Lss.LssDeviceInfo;
    using CanMsg = ZalmeMex.Features.CanBus.CanMsg;

    /// <summary>
    /// The LSS protocol is base on the dichotomy.
    /// </summary>
    public class LssMaster
    {
        #region Constants

        /// <summary>
        /// The ID to answer to the network for the LSS communication.
        /// </summary>
        private const uint MlssAdress = 2021;

        /// <summary>
        /// The LSS command to configure the network
        /// </summary>
        private const byte LssConfNodeID = 0x11;

        /// <summary>
        /// Timeout to wait before considering than no one have not answered.
        /// </summary>
        private const uint TimeOutLimitMs = 20;

        #endregion

        #region Fields

        /// <summary>
        /// List of all device info that are discovered
        /// </summary>
        public Dictionary<byte, DeviceInfoCanOpenNode> DicoLssDevices = new Dictionary<byte, DeviceInfoCanOpenNode>();

        /// <summary>
        /// List of all device info that have to be discovered
        /// </summary>
        public List<LssDeviceInfo> ListOfSavedLssDevices = new List<LssDeviceInfo>();

        /// <summary>
        /// Timeout to wait before considering than no one have not answered.
        /// </summary>
        public WaitForTicks WaitTimeOut = new WaitForTicks(new TimeSpan(500));

        /// <summary>
        /// Store the actual state of LSS.
        /// </summary>
        private LssState _myLssState;

        /// <summary>
        /// The CAN network class.
        /// </summary>
        private PhysicalCANChannel _physicalCANChannel;

        /// <summary>
        /// Be sure to talk to the good CAN Network anyway.
        /// </summary>
        private CANOpen _CANOpen;

        /// <summary>
        /// The variables for the compas emulator.
        /// </summary>
        private readonly CompasGlobals _compasMonitoringGlobals;

        /// <summary>
        /// We can scan a range of ID.
        /// </summary>
        public byte StartID;

        /// <summary>
        /// We can scan a range of ID.
        /// </summary>
        public byte EndID;

        /// <summary>
        /// Variables to store the device to monitor.
        /// </summary>
        private LssDev _lssActualDevice;

        /// <summary>
        /// Min serial number actual device type: Dicho Search value
        /// </summary>
        private uint _dichoSerialMin;

        /// <summary>
        /// Max serial number actual device type: Dicho Search value
        /// </summary>
        private uint _dichoSerialMax = uint.MaxValue;

        /// <summary>
        /// Max serial number actual device type: Dicho Search value
        /// </summary>
        private uint _dichoSerialPreviousMax = uint.MaxValue;

        /// <summary>
        /// Min product rev. number actual device type: Dicho Search value
        /// </summary>
        private uint _dichoRevisionNumberMin;

        /// <summary>
        /// Max product rev. number actual device type: Dicho Search value
        /// </summary>
        private uint _dichoRevisionNumberMax = 0xFF;

        /// <summary>
        /// Max product rev. number actual device type: Dicho Search value
        /// </summary>
        private uint _dichoRevisionNumberPreviousMax = 0xFF;

        /// <summary>
        /// We need to resend a new inventory
        /// </summary>
        public bool MustStartNewInventory;

        /// <summary>
        /// We do not know which one are we looking for
        /// </summary>
        public bool FirstTryToFindDevice = true;

        /// <summary>
        /// We do not know which one are we looking for
        /// </summary>
        public bool FirstTryNextSerialNumber = true;

        /// <summary>
        /// The last found serial
        /// </summary>
        public uint LastFoundSerial;

        /// <summary>
        /// The last found serial
        /// </summary>
        public uint LastFoundRev;

        /// <summary>
        ///  Variables to store the id to assign.
        /// </summary>
        private byte _newidtoassign;

        /// <summary>
        /// Switch mode command acknowledgement: We have to received only one !
        /// Variables are here to check the transmission error.
        /// </summary>
        private uint _ackSwitchModeSelective;

        /// <summary>
        /// Switch mode command acknowledgement: We have to received only one !
        /// Variables are here to check the transmission error.
        /// </summary>
        private uint _ackSwitchModeSelectiveUnconfigured;

        /// <summary>
        /// Switch mode command acknowledgement: We have to received only one !
        /// Variables are here to check the transmission error.
        /// </summary>
        private uint _ackConfigureNodeIDProtocol;

        /// <summary>
        /// Switch mode command acknowledgement: We have to received only one !
        /// Variables are here to check the transmission error.
        /// </summary>
        private uint _ackInquireNodeIDProtocol;

        /// <summary>
        /// Switch mode command acknowledgement: We have to received only one !
        /// Variables are here to check the transmission error.
        /// </summary>
        private uint _ackLssIdentifySlaveProtocol;

        /// <summary>
        /// Switch mode command acknowledgement: We have to received only one !
        /// Variables are here to check the transmission error.
        /// </summary>
        private uint _ackLssIdentifyNonConfiguredSlaveProtocol;

        /// <summary>
        /// Switch mode command acknowledgement: We have to received only one !
        /// Variables are here to check the transmission error.
        /// </summary>
        private uint _ackBootUpMessage;

        /// <summary>
        /// This value is store when we ask a a inquire node id command.
        /// </summary>
        private byte _lastInquireNodeIDValue;

        /// <summary>
        /// Store the node that is being key
        /// </summary>
        private LssDeviceInfo _lssDeviceToConfigure;

        /// <summary>
        /// Index of the device in the list of target devices.
        /// </summary>
        private int _idInList;

        /// <summary>
        /// We have to ask to all slaves that have not been configured
        /// </summary>
        private List<byte> _dicoIDToCheck = new List<byte>();

        /// <summary>
        /// We store if we have to ask slave at 0xFF
        /// </summary>
        private bool _isDiscoveringNewDevices;

        /// <summary>
        /// Set once the reset-to-0xFF step has run and the identify-non-configured request has been
        /// sent. It is never cleared in this class, so it only tells a caller that at least one
        /// full reset has happened.
        /// </summary>
        public bool HasResetTo0XFf;

        /// <summary>
        /// We need to transform this value because after too many, we consider that the same is needed to update all
        /// NACK
        /// </summary>
        private uint _nackCounter;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of the LssMaster class. The LssMaster is the class that does all the job to
        /// assign Node Id to all device that has only the Lss Support: reply to Inquire Id and does not listen to
        /// any kind of command
        /// </summary>
        public LssMaster(
            PhysicalCANChannel newPhysicalCANChannel,
            CANOpen newCANOpen,
            CompasGlobals compasMonitoringGlobals)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
            _lssActualDevice = LssDevs.List[0];
            _CANOpen = newCANOpen;

            _physicalCANChannel = newPhysicalCANChannel;
        }

        #endregion

        #region Public Methods and Operators

        public bool IsDiscoveringDevices()
        {
            return _isDiscoveringNewDevices;
        }

        public string GetStringOfActualLssDevices()
        {
            string curLssInfo = "";
            foreach (DeviceInfoCanOpenNode dev in DicoLssDevices.Values)
            {
                if (dev.LssInfo.ReallyConfigured)
                {
                    if (curLssInfo != "")
                    {
                        curLssInfo += ";";
                    }

                    curLssInfo += dev.LssInfo.GetLssDeviceStringInfo();
                }
            }

            return curLssInfo;
        }

        /// <summary>
        ///   Sets the Saved devices as the ones actually configured.
        /// </summary>
        public void SaveLssActualConfig()
        {
            string newConfig = GetStringOfActualLssDevices();
            LoadSavedLssDevicesFromString(newConfig);
        }

        public string GetStringOfSavedLssDevices()
        {
            string savedLssInfo = "";
            foreach (LssDeviceInfo dev in this.ListOfSavedLssDevices)
            {
                if (savedLssInfo != "")
                {
                    savedLssInfo += ";";
                }

                savedLssInfo += dev.GetLssDeviceStringInfo();
            }

            return savedLssInfo;
        }

        /// <summary>
        /// Loads the lss device from from memory.
        /// </summary>
        public bool LoadSavedLssDevicesFromString(string value)
        {
            string[] listOfLssDevices = value.Split(new[] { ';' });
            List<LssDeviceInfo> tmpList = new List<LssDeviceInfo>();

            ////Set default values
            if (value != "")
            {
                // Search for the ones configured in memory
                for (int deviceId = 0; deviceId < listOfLssDevices.Length; deviceId++)
                {
                    LssDeviceInfo tmpDev = LssDeviceInfo.GetLssDeviceInfo(listOfLssDevices[deviceId]);
                    if (tmpDev != null)
                    {
                        tmpList.Add(tmpDev);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            this.ListOfSavedLssDevices.Clear();
            this.ListOfSavedLssDevices = tmpList;

            return true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Get the first available node ID in the range.
        /// </summary>
        /// <returns>
        /// The <see cref="byte"/>.
        /// </returns>
        public byte GetLssNodeId()
        {
            // Both bounds at 0 means no range was configured, so the range 1 to 100 is written
            // into the public fields and kept for later calls.
            if (this.StartID == 0 && this.EndID == 0)
            {
                this.StartID = 1;

                /*
                Even if CANOpen specify that 127 devices are manageable simultaneously, we give the possibility
                to configure less.
                */
                this.EndID = 100;
            }

            // If EndID is 255 the byte counter wraps to 0 and this loop never ends. A return of 0
            // means every ID in the range is taken.
            for (byte id = this.StartID; id <= this.EndID; id++)
            {
                if (!this.DicoLssDevices.ContainsKey(id))
                {
                    return id;
                }
            }

            // This method never checks for 0. A caller that passes it on to ConfigureNodeId tries
            // to assign node ID 0.
            return 0;
        }

        /// <summary>
        /// Switch mode.
        /// </summary>
        /// <param name="mode">
        /// 0x00: Operation mode
        /// 0x01: Configuration mode
        /// </param>
        /// <param name="timeout">
        /// The timeout.
        /// </param>
        private void SwitchModeGlobal(byte mode, uint timeout)
        {
            CanMsg msg0 = new CanMsg { Length = 8, Id = MlssAdress };
            msg0.Data[0] = 0x04;
            msg0.Data[1] = mode;
            if (timeout != 0)
            {
                // The timeout starts only when the message has actually been sent, not when it is
                // queued. A timeout of 0 leaves WaitTimeOut untouched.
                msg0.OnSentDelegate = delegate
                    {
                        this.WaitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(timeout));
                    };
            }

            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg0);
        }

        /// <summary>
        /// Enquire ID.
        /// </summary>
        private void InquireNodeID()
        {
            // The value is cleared so that a missing reply cannot leave the previous node's ID in
            // place.
            this._lastInquireNodeIDValue = 0;

            CanMsg msg1 = new CanMsg { Length = 8, Id = MlssAdress };
            msg1.Data[0] = 0x5E;
            msg1.OnSentDelegate = delegate
                {
                    this.WaitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(TimeOutLimitMs));
                };

            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg1);
        }

        private void ConfigureNodeId(byte nodeid)
        {
            CanMsg msg0 = new CanMsg { Length = 8, Id = MlssAdress };
            msg0.Data[0] = LssConfNodeID;
            msg0.Data[1] = nodeid;
            msg0.OnSentDelegate = delegate
                {
                    this.WaitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(TimeOutLimitMs));
                };

            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg0);
        }

        public void IdentifyNonConfiguredRemoteSlaves(uint timeout)
        {
            this._ackLssIdentifyNonConfiguredSlaveProtocol = 0;

            CanMsg msg0 = new CanMsg { Length = 8, Id = MlssAdress };
            msg0.Data[0] = 0x4C;
            msg0.OnSentDelegate = delegate
                    {
                        this.WaitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(timeout));
                    };

            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg0);
        }

        public void BootUpMessageReceived(uint nodeid)
        {
            if (nodeid == this._newidtoassign)
            {
                this._ackBootUpMessage++;
            }
        }

        public void IdentifyRemoteSlaves(
            uint vendorID,
            uint productCode,
            uint revisionNumberLow,
            uint revisionNumberHigh,
            uint serialNumberLow,
            uint serialNumberHigh)
        {
            CanMsg msg0 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg0.Data[0] = 0x46;
            msg0.Data[1] = (byte)(vendorID & 0xFF);
            msg0.Data[2] = (byte)((vendorID >> 8) & 0xFF);
            msg0.Data[3] = (byte)((vendorID >> 16) & 0xFF);
            msg0.Data[4] = (byte)((vendorID >> 24) & 0xFF);

            CanMsg msg1 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg1.Data[0] = 0x47;
            msg1.Data[1] = (byte)(productCode & 0xFF);
            msg1.Data[2] = (byte)((productCode >> 8) & 0xFF);
            msg1.Data[3] = (byte)((productCode >> 16) & 0xFF);
            msg1.Data[4] = (byte)((productCode >> 24) & 0xFF);

            CanMsg msg2 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg2.Data[0] = 0x48;
            msg2.Data[1] = (byte)(revisionNumberLow & 0xFF);
            msg2.Data[2] = (byte)((revisionNumberLow >> 8) & 0xFF);
            msg2.Data[3] = (byte)((revisionNumberLow >> 16) & 0xFF);
            msg2.Data[4] = (byte)((revisionNumberLow >> 24) & 0xFF);

            CanMsg msg3 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg3.Data[0] = 0x49;

            // Should never be more than 0xffffffff...
            msg3.Data[1] = (byte)(revisionNumberHigh & 0xFF);
            msg3.Data[2] = (byte)((revisionNumberHigh >> 8) & 0xFF);
            msg3.Data[3] = (byte)((revisionNumberHigh >> 16) & 0xFF);
            msg3.Data[4] = (byte)((revisionNumberHigh >> 24) & 0xFF);

            CanMsg msg4 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg4.Data[0] = 0x4A;
            msg4.Data[1] = (byte)(serialNumberLow & 0xFF);
            msg4.Data[2] = (byte)((serialNumberLow >> 8) & 0xFF);
            msg4.Data[3] = (byte)((serialNumberLow >> 16) & 0xFF);
            msg4.Data[4] = (byte)((serialNumberLow >> 24) & 0xFF);

            CanMsg msg5 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg5.Data[0] = 0x4B;
            msg5.Data[1] = (byte)(serialNumberHigh & 0xFF);
            msg5.Data[2] = (byte)((serialNumberHigh >> 8) & 0xFF);
            msg5.Data[3] = (byte)((serialNumberHigh >> 16) & 0xFF);
            msg5.Data[4] = (byte)((serialNumberHigh >> 24) & 0xFF);

            // Only the last of the six queued frames arms the timeout. The reply window therefore
            // starts after the whole identify sequence has gone out.
            msg5.OnSentDelegate = delegate
                    {
                        this.WaitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(TimeOutLimitMs));
                    };

            // The last message resets the timeout.
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg0);
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg1);
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg2);
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg3);
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg4);
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg5);
        }

        /// <summary>
        /// Identifyies the selective.
        /// </summary>
        /// <param name="vendorId">The vendor id.</param>
        /// <param name="productCode">The product code.</param>
        /// <param name="revisionNumber">The revision number.</param>
        /// <param name="serialNumber">The serial number.</param>
        public void SwitchModeSelective(uint vendorId, uint productCode, uint revisionNumber, uint serialNumber)
        {
            CanMsg msg0 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg0.Data[0] = 0x40;
            msg0.Data[1] = (byte)(vendorId & 0xFF);
            msg0.Data[2] = (byte)((vendorId >> 8) & 0xFF);
            msg0.Data[3] = (byte)((vendorId >> 16) & 0xFF);
            msg0.Data[4] = (byte)((vendorId >> 24) & 0xFF);

            CanMsg msg1 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg1.Data[0] = 0x41;
            msg1.Data[1] = (byte)(productCode & 0xFF);
            msg1.Data[2] = (byte)((productCode >> 8) & 0xFF);
            msg1.Data[3] = (byte)((productCode >> 16) & 0xFF);
            msg1.Data[4] = (byte)((productCode >> 24) & 0xFF);

            CanMsg msg2 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg2.Data[0] = 0x42;
            msg2.Data[1] = (byte)(revisionNumber & 0xFF);
            msg2.Data[2] = (byte)((revisionNumber >> 8) & 0xFF);
            msg2.Data[3] = (byte)((revisionNumber >> 16) & 0xFF);
            msg2.Data[4] = (byte)((revisionNumber >> 24) & 0xFF);

            CanMsg msg3 = new CanMsg { Id = MlssAdress, Length = 8 };
            msg3.Data[0] = 0x43;
            msg3.Data[1] = (byte)(serialNumber & 0xFF);
            msg3.Data[2] = (byte)((serialNumber >> 8) & 0xFF);
            msg3.Data[3] = (byte)((serialNumber >> 16) & 0xFF);
            msg3.Data[4] = (byte)((serialNumber >> 24) & 0xFF);

            // As in IdentifyRemoteSlaves, only the last of the four frames arms the timeout.
            msg3.OnSentDelegate = delegate
                    {
                        this.WaitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(TimeOutLimitMs));
                    };

            // The last message resets the timeout.
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg0);
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg1);
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg2);
            this._physicalCANChannel.AddToPrioritySendMessageQueue(msg3);
        }

        /// <summary>
        /// Clears the actual known list of slaves.
        /// </summary>
        public void ClearActualInventory()
        {
            try
            {
                // Nodes are removed from CANOpen and from the monitored device list, but not from
                // this dictionary while it is being enumerated. Any exception raised here is
                // swallowed, and the remaining nodes in the loop are skipped.
                foreach (byte nodeID in this.DicoLssDevices.Keys)
                {
                    // if the canId/Node is already managed, don't post of the message anymore
                    if (this._CANOpen.DicoCanOpenNode.ContainsKey(nodeID))
                    {
                        CanOpenNode myNode = this._CANOpen.DicoCanOpenNode[nodeID];
                        this._CANOpen.RemoveCanOpenNode(nodeID);
                        this._compasMonitoringGlobals.Devices.Remove(myNode);
                    }
                }
            }
            catch
            {
            }

            // We erase what we may already have stored.
            if (this.DicoLssDevices.Count > 0)
            {
                this.DicoLssDevices.Clear();
            }

            // The saved list is also emptied, so the next StartInventory assigns every node from
            // scratch.
            this.ListOfSavedLssDevices.Clear();
        }

        /// <summary>
        /// Removes the known slaves that no longer respond.
        /// </summary>
        public void RemoveMissingLssDevices()
        {
            try
            {
                // Only the CANopen node is removed. The entry stays in DicoLssDevices, so its
                // saved ID stays reserved.
                foreach (byte nodeID in this.DicoLssDevices.Keys)
                {
                    // if the canId/Node is already managed, don't post of the message anymore
                    if (this._CANOpen.DicoCanOpenNode.ContainsKey(nodeID)
                        && this._CANOpen.DicoCanOpenNode[nodeID].DeviceIsNotRespondingSince(10000))
                    {
                        this._CANOpen.RemoveCanOpenNode(nodeID);
                        this._compasMonitoringGlobals.Debug.AddToListDebug(
                            "Removed missing device node id: CAN" + this._CANOpen.CANDriverID + ":"
                            + nodeID.ToString(CompasStaticVars.TheCultureInfo));
                    }
                }
            }
            catch
            {
            }
        }

        public void StartInventory()
        {
            this._ackSwitchModeSelective = 0;
            this._ackSwitchModeSelectiveUnconfigured = 0;
            this._ackConfigureNodeIDProtocol = 0;
            this._ackInquireNodeIDProtocol = 0;
            this._ackLssIdentifySlaveProtocol = 0;
            this._ackLssIdentifyNonConfiguredSlaveProtocol = 0;
            this._ackBootUpMessage = 0;
            if (CompasStaticVars.CompasMode != CompasMode.PcEmulator)
            {
                this.DicoLssDevices.Clear();
            }

            // Saved devices are placed back at their saved node IDs. This lets GetLssNodeId skip
            // those IDs, and lets a rediscovered device get its old ID again. In PcEmulator mode
            // the dictionary is not cleared first; a saved device replaces any entry already held
            // under its NodeId.
            for (int deviceId = 0; deviceId < this.ListOfSavedLssDevices.Count; deviceId++)
            {
                this.DicoLssDevices[this.ListOfSavedLssDevices[deviceId].NodeId] =
                    new DeviceInfoCanOpenNode(this.ListOfSavedLssDevices[deviceId]);
            }

            // Reset the timeout
            this.WaitTimeOut = null;

            // first: all slaves to configuration state
            this.SwitchModeGlobal(0, 0);
            this.SwitchModeGlobal(1, 0);

            // second: say to all slaves to configure themselves at 0xFF
            this.ConfigureNodeId(0xFF);

            // third: set all this device as with Reset,
            this._compasMonitoringGlobals.Debug.AddToListDebugCAN("Configuring Nodes to 0xFF");
            // No timeout is armed here. The next state is only reached once a WaitTimeOut is set
            // elsewhere, because CheckTimeOut ignores a null WaitTimeOut.
            this._myLssState = LssState.LssResetAllNodesTo0XFf;
        }

        /// <summary>
        /// Searches for the next device with the same manufacturer number and same revision number.
        /// </summary>
        public void InitConfigurationOfNextOneWithSameManufDeviceRev()
        {
            this.FirstTryToFindDevice = true;

            // The revision minimum is kept at the last found revision, because further devices of
            // this type may share it. The revision range is therefore searched from there upward.
            this._dichoRevisionNumberMin = this.LastFoundRev;
            this._dichoRevisionNumberMax = 0xFF;
            this._dichoRevisionNumberPreviousMax = 0xFF;

            // The search restarts just above the last found serial. If that serial was
            // uint.MaxValue this wraps to 0, and FirstTryNextSerialNumber is then left unchanged.
            this._dichoSerialMin = this.LastFoundSerial + 1;
            this._dichoSerialMax = uint.MaxValue;
            this._dichoSerialPreviousMax = uint.MaxValue;
            if (this._dichoSerialMin != 0)
            {
                this.FirstTryNextSerialNumber = true;
            }

            string ack = "NEW INIT CONFIGURATION SAME DEVICE TYPE:  " + this._dichoRevisionNumberMin + "-"
                         + this._dichoRevisionNumberMax + " *** " + this._dichoSerialMin + "/" + this._dichoSerialMax;
            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(ack);
        }

        /// <summary>
        /// Processes the LSS message.
        /// </summary>
        /// <param name="canMsg">
        /// The can Msg.
        /// </param>
        public void ProcessLssMessage(CanMsg canMsg)
        {
            // Only frames with ID 2020 are treated as LSS replies. Each known reply code only
            // raises a counter, and ProcessTimeout acts on those counters when the timeout
            // expires.
            if (canMsg.Id == 2020)
            {
                // The slave we have configured has been switched to OPERATIONAL STATE
                if (canMsg.Data[0] == 0x44)
                {
                    this._ackSwitchModeSelective++;

                    // The switch mode selective of some device that are already configured
                    if (canMsg.Data[1] == 0x01)
                    {
                        this._ackSwitchModeSelectiveUnconfigured++;
                    }
                }
                else if (canMsg.Data[0] == LssConfNodeID)
                {
                    this._ackConfigureNodeIDProtocol++;
                }
                else if (canMsg.Data[0] == 0x5E)
                {
                    // This stores the ID the slave reports for itself. 255 means the slave has no
                    // ID yet.
                    this._lastInquireNodeIDValue = canMsg.Data[1];
                    this._ackInquireNodeIDProtocol++;
                }
                else if (canMsg.Data[0] == 0x4F)
                {
                    this._ackLssIdentifySlaveProtocol++;
                }
                else if (canMsg.Data[0] == 0x50)
                {
                    this._ackLssIdentifyNonConfiguredSlaveProtocol++;
                }
            }
        }

        /// <summary>
        /// Called every milliseconds, check the state of the network.
        /// </summary>
        /// <returns>
        /// true on timeout
        /// </returns>
        public bool CheckTimeOut()
        {
            if (this._myLssState == LssState.LssDisabled)
            {
                return false;
            }

            // State changes only happen through ProcessTimeout, so every step of the state machine
            // waits for the current reply window to close.
            if (this.WaitTimeOut != null && this.WaitTimeOut.TimeIsUp)
            {
                // Timed out
                this.ProcessTimeout();
                return true;
            }

            return false;
        }

        public bool ConfigureForNextDeviceSearch(bool startFrom0)
        {
            this._lssDeviceToConfigure = null;

            // When startFrom0 is true, the list of saved nodes to recheck is rebuilt, and the scan
            // over device types starts again at the first entry of LssDevs.List.
            if (startFrom0)
            {
                this._idInList = 0;

                this._dicoIDToCheck = new List<byte>();

                // We look for the one not configured
                foreach (byte nodeId in this.DicoLssDevices.Keys)
                {
                    // A saved node counts as configured only when CANopen knows it, it has
                    // answered within the last 10000 ms, and it is not the node the bootloader is
                    // handling. Every other saved node is queued so it can be given its saved ID
                    // again.
                    if (this._CANOpen.DicoCanOpenNode.ContainsKey(this.DicoLssDevices[nodeId].NodeId))
                    {
                        if (this._CANOpen.DicoCanOpenNode[this.DicoLssDevices[nodeId].NodeId]
                              .DeviceIsNotRespondingSince(10000))
                        {
                            this.DicoLssDevices[nodeId].LssInfo.ReallyConfigured = false;
                        }
                        else if (this.DicoLssDevices[nodeId].NodeId == this._CANOpen._Bootloader.TheNodeId)
                        {
                            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                "ConfigureForNextDeviceSearch 2: ReallyConfigured is set to false.  ");
                            this.DicoLssDevices[nodeId].LssInfo.ReallyConfigured = false;
                        }
                        else
                        {
                            this.DicoLssDevices[nodeId].LssInfo.ReallyConfigured = true;
                        }
                    }
                    else
                    {
                        this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                            "ConfigureForNextDeviceSearch 3: ReallyConfigured is set to false.  ");
                        this.DicoLssDevices[nodeId].LssInfo.ReallyConfigured = false;
                    }

                    if (!this.DicoLssDevices[nodeId].LssInfo.ReallyConfigured)
                    {
                        this._dicoIDToCheck.Add(nodeId);
                    }
                }
            }

            // Saved nodes that still need their ID are handled before any blind search for new
            // devices. The first one becomes _lssDeviceToConfigure and is removed from the queue.
            if (this._dicoIDToCheck.Count > 0)
            {
                byte nextNodeId = this._dicoIDToCheck[0];
                this._lssDeviceToConfigure = this.DicoLssDevices[nextNodeId].LssInfo;
                this._dicoIDToCheck.Remove(nextNodeId);
                return true;
            }

            this._lssDeviceToConfigure = null;

            // Once no saved nodes are left, the method moves to the next device type and resets
            // both ranges to their full span. It returns false and wraps the index back to 0 only
            // after every type has been tried.
            if (this._idInList < LssDevs.List.Count)
            {
                this.FirstTryToFindDevice = true;
                this._lssActualDevice = LssDevs.List[this._idInList];
                this._idInList++;

                this._dichoSerialMin = 0;
                this._dichoSerialMax = uint.MaxValue;
                this._dichoSerialPreviousMax = uint.MaxValue;

                this._dichoRevisionNumberMin = 0;
                this._dichoRevisionNumberMax = 0xFF;
                this._dichoRevisionNumberPreviousMax = 0xFF;

                return true;
            }

            this._idInList = 0;
            return false;
        }

        /// <summary>
        /// LSS state machine management - when something is not working.
        /// </summary>
        public void ProcessTimeout()
        {
            string ack = "State : " + this._myLssState;
            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(ack);

            switch (this._myLssState)
            {
                case LssState.LssResetAllNodesTo0XFf:

                    // All nodes are at 0xFF address. We can assign address
                    // Give all slaves a new NodeId
                    this.SwitchModeGlobal(0, 0x00);

                    // Like this, if we have hightly loaded network, we make sure
                    // that all devices have been configured at 0
                    this.SwitchModeGlobal(0, 0x00);

                    // Resetthe timeout in Limitms because if not
                    // the comment is sent
                    this.WaitTimeOut = null;

                    // Then we can look for past (annex A.6)
                    // But first, in oridre to speed up inventory, we look if
                    // There is no device at 0XFF
                    this.IdentifyNonConfiguredRemoteSlaves(TimeOutLimitMs);

                    // First we have to check if no one answers 0xFF:
                    this._myLssState = LssState.LssSearchingIfSlaveToAssign;

                    // First address to check
                    this.ConfigureForNextDeviceSearch(true);
                    this.HasResetTo0XFf = true;
                    break;

                case LssState.LssSearchingIfSlaveToAssign:
                    // The bootloader hold set in the saved-node branch below is released on the
                    // next pass through this state.
                    if (this._CANOpen._Bootloader.WaitBeforeTryingToLaunchNextBootload)
                    {
                        this._CANOpen._Bootloader.WaitBeforeTryingToLaunchNextBootload = false;
                    }

                    // LSS answered: we have to check if the slave to configure was not at 0xFF
                    if (this._ackLssIdentifyNonConfiguredSlaveProtocol == 0)
                    {
                        // No slave at 0xFF: we can check for other slaves
                        this._isDiscoveringNewDevices = false;
                        this._myLssState = LssState.LssSearchingIfSlaveToAssign;
                        this.ConfigureForNextDeviceSearch(true);
                        this.WaitTimeOut = null;
                        this.IdentifyNonConfiguredRemoteSlaves(1000 * 4);
                    }
                    else if (this._ackLssIdentifyNonConfiguredSlaveProtocol > 0
                             && !this._CANOpen._Bootloader.WaitBeforeBeingDetectedByLss)
                    {
                        // Some slave have answered to our request,
                        this._isDiscoveringNewDevices = true;
                        this._ackLssIdentifyNonConfiguredSlaveProtocol = 0;
                        if (this._lssDeviceToConfigure == null)
                        {
                            // we look for no configured devices
                            this.WaitTimeOut = null;

                            // We start getting precise devices already known in Devices config
                            this._myLssState = LssState.LssSearchingWithSelective;

                            // We identify all slaves with selective
                            if (this.FirstTryNextSerialNumber)
                            {
                                // If there is no more serials of these kind, just say it...
                                this.IdentifyRemoteSlaves(
                                    this._lssActualDevice.VendorId,
                                    this._lssActualDevice.ProductId,
                                    this._dichoRevisionNumberMin,
                                    this._dichoRevisionNumberMin,
                                    this._dichoSerialMin,
                                    this._dichoSerialMin);
                            }
                            else
                            {
                                this.IdentifyRemoteSlaves(
                                    this._lssActualDevice.VendorId,
                                    this._lssActualDevice.ProductId,
                                    this._dichoRevisionNumberMin,
                                    this._dichoRevisionNumberMax,
                                    this._dichoSerialMin,
                                    this._dichoSerialMax);
                            }
                        }
                        else
                        {
                            // We have a configured slave at 0xFF: configure it with the saved device.
                            // Stop the bootloader - these slaves are configured and will start up again soon ? (is it the case?)
                            // Wait for node to bootup later
                            if (this._CANOpen._Bootloader.TheNodeId != 0)
                            {
                                this._CANOpen._Bootloader.WaitBeforeTryingToLaunchNextBootload = true;
                                this._CANOpen._Bootloader.TheNodeId = 0;
                                this._CANOpen._Bootloader.State = ZalmeMex.Can.Bootloader.Bootloader.States.WaitingBootloaderSetup;
                            }

                            this.WaitTimeOut = null;
                            this._myLssState = LssState.LssWaitingAckSwitchMode;
                            this.SwitchModeSelective(
                                this._lssDeviceToConfigure.VendorId,
                                this._lssDeviceToConfigure.ProductId,
                                this._lssDeviceToConfigure.RevisionNumber,
                                this._lssDeviceToConfigure.SerialNumber);
                            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                "Switch selective - " + this._lssDeviceToConfigure.RevisionNumber + "/"
                                + this._lssDeviceToConfigure.SerialNumber);
                        }
                    }

                    break;

                case LssState.LssSearchingWithSelective:
                    // there was no NAK for the first selective order

                    if (this.FirstTryNextSerialNumber)
                    {
                        // We do not know what was the situation before the loop
                        if (this._ackLssIdentifySlaveProtocol > 0)
                        {
                            // There are no more devices of these kind !

                            // Slave has been identified correctly
                            this._myLssState = LssState.LssUniqueSlaveFoundToGiveId;

                            // We waite a bit before totally re-enabling the bootup message
                            this.WaitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(2));

                            this._ackLssIdentifySlaveProtocol = 0;

                            // No need to update the dicho
                            this._dichoRevisionNumberMax = this._dichoRevisionNumberMin;
                            this._dichoSerialMax = this._dichoSerialMin;
                        }
                        else
                        {
                            // The next one was NAK !
                            this.WaitTimeOut = null;

                            // We restart with the correct values
                            this.IdentifyRemoteSlaves(
                                this._lssActualDevice.VendorId,
                                this._lssActualDevice.ProductId,
                                this._dichoRevisionNumberMin,
                                this._dichoRevisionNumberMax,
                                this._dichoSerialMin,
                                this._dichoSerialMax);

                            // We have done the work once...
                        }

                        this.FirstTryNextSerialNumber = false;
                    }
                    else
                    {
                        // A device counts as unique only when both ranges have narrowed to a
                        // single value and a device still acknowledged that exact pair.
                        if (this._dichoRevisionNumberMin == this._dichoRevisionNumberMax
                            && this._dichoSerialMin == this._dichoSerialMax && this._ackLssIdentifySlaveProtocol > 0)
                        {
                            // Slave has been identified correctly
                            this._myLssState = LssState.LssUniqueSlaveFoundToGiveId;

                            // We waite a bit before totally renabling the bootup message
                            this.WaitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(2));

                            // No need to update the dicho
                            this._ackLssIdentifySlaveProtocol = 0;
                        }
                        else
                        {
                            this.UpdateDichoSerialValues(this._ackLssIdentifySlaveProtocol != 0);

                            // We restart the dicho
                            this.WaitTimeOut = null;
                            // Both counters are cleared before the next query. Otherwise
                            // acknowledgements left over from the previous range would count
                            // toward the new one.
                            this._ackLssIdentifySlaveProtocol = 0;
                            this.IdentifyRemoteSlaves(
                                this._lssActualDevice.VendorId,
                                this._lssActualDevice.ProductId,
                                this._dichoRevisionNumberMin,
                                this._dichoRevisionNumberMax,
                                this._dichoSerialMin,
                                this._dichoSerialMax);
                        }
                    }

                    break;

                case LssState.LssUniqueSlaveFoundToGiveId:
                    this.WaitTimeOut = null;

                    // End of the Dicho ! We found the final one...
                    this.SwitchModeSelective(
                        this._lssActualDevice.VendorId,
                        this._lssActualDevice.ProductId,
                        this._dichoRevisionNumberMin,
                        this._dichoSerialMin);
                    this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                        "FOUND UNIQUE - Switch selective - " + this._dichoRevisionNumberMin.ToString("X2") + "/"
                        + this._dichoSerialMin.ToString("X2"));

                    // We can ask a slave its ID
                    this._myLssState = LssState.LssWaitingAckSwitchMode;
                    break;

                case LssState.LssWaitingAckSwitchMode:
                    if (this._ackSwitchModeSelective > 0)
                    {
                        // More than one slave answered a selective switch, so the selection is
                        // ambiguous, and the whole inventory starts again.
                        if (this._ackSwitchModeSelective > 1)
                        {
                            // This case should never happen
                            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                "STRANGE ERROR !!!! Received more than one switch mode selective ack - restarting inventory");
                            GC.KeepAlive(this._ackSwitchModeSelective);
                            this.StartInventory();
                        }
                        else
                        {
                            this._ackSwitchModeSelective = 0;

                            // We can ask a slave its node id
                            this._myLssState = LssState.LssInquiringNodeId;

                            // We reset the error do it must start again from 0
                            this.WaitTimeOut = null;
                            this.InquireNodeID();
                        }
                    }
                    else
                    {
                        // This may happen... Device correctly configured
                        if (this._lssDeviceToConfigure != null)
                        {
                            this._myLssState = LssState.LssSearchingIfSlaveToAssign;
                            this.ConfigureForNextDeviceSearch(false);
                            this.WaitTimeOut = null;
                            this.IdentifyNonConfiguredRemoteSlaves(TimeOutLimitMs);
                        }
                        else
                        {
                            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                "STRANGE ERROR !!!! No Inquire Node Id ACK - restarting inventory");
                            this.StartInventory();
                        }
                    }

                    break;

                case LssState.LssInquiringNodeId:

                    if (this._ackInquireNodeIDProtocol > 0)
                    {
                        if (this._ackInquireNodeIDProtocol > 1)
                        {
                            // This case should never happen
                            GC.KeepAlive(this._ackInquireNodeIDProtocol);
                            this.StartInventory();
                        }
                        else
                        {
                            this._ackInquireNodeIDProtocol = 0;
                            this._newidtoassign = 0;

                            // A device found by the halving search that matches a saved device
                            // gets its saved ID back.
                            if (this._lssDeviceToConfigure == null)
                            {
                                // Do not look for a node Id already assigned...
                                foreach (DeviceInfoCanOpenNode lssDev in this.DicoLssDevices.Values)
                                {
                                    if (lssDev.LssInfo.VendorId == this._lssActualDevice.VendorId
                                        && lssDev.LssInfo.ProductId == this._lssActualDevice.ProductId
                                        && lssDev.LssInfo.RevisionNumber == this._dichoRevisionNumberMin
                                        && lssDev.LssInfo.SerialNumber == this._dichoSerialMin)
                                    {
                                        this._newidtoassign = lssDev.LssInfo.NodeId;

                                        // We reset the error do it must start again from 0
                                        this.WaitTimeOut = null;

                                        // The device already has its saved ID. A configure
                                        // acknowledgement is faked with a short timer, so the flow
                                        // goes straight to the switch to operation.
                                        if (this._newidtoassign == this._lastInquireNodeIDValue)
                                        {
                                            // Do not reconfigure what is already initialised
                                            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                                "Node already configured: " + this._newidtoassign);
                                            this.LastFoundSerial = this._dichoSerialMin;
                                            this.LastFoundRev = this._dichoRevisionNumberMin;
                                            lssDev.LssInfo.ReallyConfigured = true;
                                            this._myLssState = LssState.LssConfiguringNodeIdSuccess;
                                            this.WaitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(5));
                                            // Set by hand, because no configure command was sent.
                                            this._ackConfigureNodeIDProtocol = 1;
                                        }
                                        else if (this._lastInquireNodeIDValue == 255)
                                        {
                                            // No Node Id to this node ? - but was already at another ID Id
                                            // That is strange...
                                            this.ConfigureNodeId(this._newidtoassign);
                                            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                                "Configuring Node " + this._newidtoassign);
                                            this.LastFoundSerial = this._dichoSerialMin;
                                            this.LastFoundRev = this._dichoRevisionNumberMin;
                                            lssDev.LssInfo.ReallyConfigured = true;
                                            this._myLssState = LssState.LssSettingNewNodeToOperational;
                                            this._ackBootUpMessage = 1;
                                        }
                                        else
                                        {
                                            // Reset everything
                                            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                                "Strange - id has changed ?? - Starting new inventory");
                                            this.ClearActualInventory();
                                            this.StartInventory();
                                        }

                                        // This break only leaves the foreach. The newidtoassign
                                        // check that follows is skipped, because the value is
                                        // already nonzero.
                                        break;
                                    }
                                }

                                // We want the answers from the slaves on 0xFF...
                                if (this._newidtoassign == 0)
                                {
                                    if (this._lastInquireNodeIDValue == 255)
                                    {
                                        // Not a previously configured device...connect it with next lss node id
                                        this._newidtoassign = this.GetLssNodeId();

                                        // We reset the error do it must start again from 0
                                        this.WaitTimeOut = null;
                                        this.ConfigureNodeId(this._newidtoassign);
                                        this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                            "Configuring new Node " + this._newidtoassign);

                                        DeviceInfoCanOpenNode lssDev = new DeviceInfoCanOpenNode(
                                            new LssDeviceInfo(
                                                this._lssActualDevice.VendorId,
                                                this._lssActualDevice.ProductId,
                                                this._dichoRevisionNumberMin,
                                                this._dichoSerialMin,
                                                this._newidtoassign,
                                                0));
                                        lssDev.LssInfo.ReallyConfigured = true;
                                        // The device is recorded at the new ID, so later
                                        // GetLssNodeId calls skip it. Add throws if the ID is
                                        // already a key.
                                        this.DicoLssDevices.Add(this._newidtoassign, lssDev);
                                        this.LastFoundSerial = this._dichoSerialMin;
                                        this.LastFoundRev = this._dichoRevisionNumberMin;
                                        this._myLssState = LssState.LssConfiguringNodeIdSuccess;
                                    }
                                    else
                                    {
                                        // This case should never happen
                                        this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                            "STRANGE ERROR !!!! Node is not at address 0xFF - restarting inventory");
                                        this.StartInventory();
                                    }
                                }
                            }
                            else
                            {
                                // a configured device is found at 0xFF, we reconfigure it identically
                                // We reset the error do it must start again from 0
                                this.WaitTimeOut = null;
                                this._myLssState = LssState.LssConfiguringNodeIdSuccess;

                                // The state is set before the configure command goes out, so the
                                // acknowledgement is checked on the next timeout.
                                this.ConfigureNodeId(this._lssDeviceToConfigure.NodeId);
                                this._newidtoassign = this._lssDeviceToConfigure.NodeId;
                                this._lssDeviceToConfigure.ReallyConfigured = true;
                                this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                    "Configuring Saved Node " + this._newidtoassign);
                            }
                        }
                    }
                    else
                    {
                        // This may happen... Device correctly configured
                        if (this._lssDeviceToConfigure != null)
                        {
                            this._myLssState = LssState.LssSearchingIfSlaveToAssign;
                            this.ConfigureForNextDeviceSearch(false);
                            this.WaitTimeOut = null;
                            this.IdentifyNonConfiguredRemoteSlaves(TimeOutLimitMs);
                        }
                        else
                        {
                            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                                "STRANGE ERROR !!!! No Inquire Node Id ACK - restarting inventory");
                            this.StartInventory();
                        }
                    }

                    break;

                case LssState.LssConfiguringNodeIdSuccess:
                    if (this._ackConfigureNodeIDProtocol > 0)
                    {
                        this._ackConfigureNodeIDProtocol = 0;

                        // The configure ID command has been received: Device is now waiting to receive
                        // the enter OPERATIONAL STATE command:
                        this._myLssState = LssState.LssSettingNewNodeToOperational;

                        // We reset the error do it must start again from 0
                        this.WaitTimeOut = null;
                        // The configure acknowledgement arrived, and a 100 ms window is given for
                        // the switch to operation.
                        this.SwitchModeGlobal(0, 100);
                    }
                    else
                    {
                        this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                            "STRANGE ERROR !!!! NO ACK_CONFIGURE_NODE_ID_Protocol ACK");
                        // If the acknowledgement is missing, the device is skipped and the search
                        // goes on. No retry is made.
                        this._myLssState = LssState.LssSearchingIfSlaveToAssign;
                        this.ConfigureForNextDeviceSearch(false);
                        this.WaitTimeOut = null;
                        this.IdentifyNonConfiguredRemoteSlaves(TimeOutLimitMs);
                    }

                    break;

                case LssState.LssSettingNewNodeToOperational:
                    if (this._ackBootUpMessage > 0)
                    {
                        this._ackBootUpMessage = 0;
                        // The node goes to operational and is registered only once its boot-up has
                        // been seen. If the boot-up is missing, the search still moves on and the
                        // node is left unregistered.
                        this._CANOpen.NmtGoOperationnal(this._newidtoassign);
                        // The dictionary lookup throws if newidtoassign is not a key. That can
                        // happen when GetLssNodeId returned 0 and the Add above failed.
                        this._CANOpen.AddNodeLss(this.DicoLssDevices[this._newidtoassign]);
                    }
                    else
                    {
                        // This case should never happen
                        GC.KeepAlive(this._ackBootUpMessage);
                    }

                    if (this._lssDeviceToConfigure != null)
                    {
                        this._lssDeviceToConfigure = null;
                        this.ConfigureForNextDeviceSearch(false);
                    }
                    else
                    {
                        // After a device found by searching, the next query looks just past its
                        // serial, within the same type and revision.
                        this.InitConfigurationOfNextOneWithSameManufDeviceRev();
                    }

                    // Reset values
                    this._newidtoassign = 0;
                    this._ackBootUpMessage = 0;
                    this._myLssState = LssState.LssSearchingIfSlaveToAssign;

                    // We reset the error do it must start again from 0
                    this.WaitTimeOut = null;
                    this.IdentifyNonConfiguredRemoteSlaves(TimeOutLimitMs);
                    break;
            }
        }

        /// <summary>
        /// Code 0x50 Update dicho according to the received ack  / no ack.
        /// </summary>
        /// <param name="hasReceivedAck">
        /// The has received ack.
        /// </param>
        public void UpdateDichoSerialValues(bool hasReceivedAck)
        {
            string ack = "ACK";
            if (!hasReceivedAck)
            {
                ack = "NAK";
            }

            string asci = ack + " for " + this._dichoRevisionNumberMin.ToString("X2") + " - "
                          + this._dichoRevisionNumberMax.ToString("X2") + " / "
                          + this._dichoSerialMin.ToString("X6") + " - " + this._dichoSerialMax.ToString("X6");
            this._compasMonitoringGlobals.Debug.AddToListDebugCAN(asci);

            // LSS answered
            if (hasReceivedAck)
            {
                this.FirstTryToFindDevice = false;

                // Several products of this type are here !
                if (this._dichoRevisionNumberMin != this._dichoRevisionNumberMax)
                {
                    this._dichoRevisionNumberPreviousMax = this._dichoRevisionNumberMax;
                    // Takes the lower half of the revision range, because at least one device
                    // acknowledged inside it. For example, min 0 and max 0xFF give a new max of
                    // 0x7F, and the old max 0xFF is kept as the upper bound for a later NAK.
                    this._dichoRevisionNumberMax = this._dichoRevisionNumberMin
                                                   + ((this._dichoRevisionNumberMax - this._dichoRevisionNumberMin)
                                                      / 2);
                }
                else
                {
                    // We have found the product version and manuf code : we can search for serial numbers
                    this._dichoRevisionNumberPreviousMax = this._dichoRevisionNumberMax;
                    this._dichoSerialPreviousMax = this._dichoSerialMax;
                    // The revision is pinned to a single value, so the halving moves on to the
                    // serial range. For example, min 0 and max uint.MaxValue give a new max of
                    // 0x7FFFFFFF. The subtraction is done before the addition so the sum cannot
                    // overflow.
                    this._dichoSerialMax = this._dichoSerialMin
                                            + ((this._dichoSerialMax - this._dichoSerialMin) / 2);
                }

                this._nackCounter = 0;
            }
            else
            {
                // A NAK on the first query of a fresh range means no device of the current type is
                // left, so the search skips straight to the next one.
                if (this.FirstTryToFindDevice)
                {
                    // NACK received the first time !
                    this.FirstTryToFindDevice = false;

                    // no need to update the dicho
                    this._compasMonitoringGlobals.Debug.AddToListDebugCAN("NO MORE DEVICES OF THIS TYPE");

                    // We configured for the next one
                    this.ConfigureForNextDeviceSearch(false);

                    // Nack counter
                    this._nackCounter = 0;
                    return;
                }

                if (this._dichoRevisionNumberMin != this._dichoRevisionNumberMax
                    || this._dichoRevisionNumberMax != this._dichoRevisionNumberPreviousMax)
                {
                    // A NAK means no device lies in the lower half, so the search moves to the
                    // upper half. For example, min 0, max 0x7F and previous max 0xFF give min 0x80
                    // and max 0x80 + (0xFF - 0x80) / 2 = 0xBF.
                    this._dichoRevisionNumberMin = this._dichoRevisionNumberMax + 1;
                    this._dichoRevisionNumberMax = this._dichoRevisionNumberMin
                                                   + ((this._dichoRevisionNumberPreviousMax
                                                       - this._dichoRevisionNumberMin) / 2);
                    if (this._dichoRevisionNumberMax > 0xFF)
                    {
                        // This case should never happen
                        GC.KeepAlive(this._dichoRevisionNumberMax);
                    }
                }
                else
                {
                    // The serial range moves to the upper half after a NAK. The +1 on the previous
                    // max makes the step round up. For example, max 0x7FFFFFFF and previous max
                    // 0xFFFFFFFF give min 0x80000000, and previous max + 1 wraps to 0. The uint
                    // arithmetic still gives 0x80000000 / 2 = 0x40000000, so max becomes
                    // 0xBFFFFFFF. If max was already uint.MaxValue, min wraps to 0 and the next
                    // check ends the search.
                    this._dichoSerialMin = this._dichoSerialMax + 1;
                    this._dichoSerialMax = this._dichoSerialMin
                                           + ((this._dichoSerialPreviousMax + 1 - this._dichoSerialMin) / 2);
                }

                // The search ends once the serial bounds cross, or once the revision leaves the
                // 0..0xFF range that the initial max of 0xFF implies. The search then moves on to
                // the next saved device or device type.
                if (this._dichoSerialMin > this._dichoSerialMax || this._dichoRevisionNumberMin > 0xFF
                    || this._dichoRevisionNumberMax > 0xFF)
                {
                    this.ConfigureForNextDeviceSearch(false);

                    this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                        "serial min bigger than serial max ("
                        + this._dichoSerialMin.ToString(CompasStaticVars.TheCultureInfo) + "-"
                        + this._dichoSerialMax.ToString(CompasStaticVars.TheCultureInfo) + ")");
                    return;
                }

                if (this._dichoRevisionNumberMin > this._dichoRevisionNumberMax)
                {
                    this.ConfigureForNextDeviceSearch(false);
                    this._compasMonitoringGlobals.Debug.AddToListDebugCAN(
                        "serial min bigger than serial max ("
                        + this._dichoRevisionNumberMax.ToString(CompasStaticVars.TheCultureInfo) + "-"
                        + this._dichoRevisionNumberMin.ToString(CompasStaticVars.TheCultureInfo) + ")");
                    return;
                }

                this._nackCounter++;

                // This situation is obviously not working: just reset the dicho search with the correct value.
                if (this._nackCounter > 50)
                {
                    this._compasMonitoringGlobals.Debug.AddToListDebugCAN("NACK FOR 50 TIMES !!!!!");
                    if (this.ConfigureForNextDeviceSearch(false))
                    {
                        this._nackCounter = 0;
                    }
                }
            }

            if (CompasStaticVars.CompasMode == CompasMode.PcEmulator
                || CompasStaticVars.CompasMode == CompasMode.Pc)
            {
                System.Console.WriteLine(asci);
            }
        }

        #endregion

        /// <summary>
        /// The LSS State.
        /// </summary>
        public enum LssState
        {
            LssDisabled,

            LssResetAllNodesTo0XFf,

            LssSearchingIfSlaveToAssign,

            LssSearchingWithSelective,

            LssUniqueSlaveFoundToGiveId,

            LssWaitingAckSwitchMode,

            LssInquiringNodeId,

            LssConfiguringNodeIdSuccess,

            LssSettingNewNodeToOperational
        }
    }
}
