/*
 * Wraps one CAN driver as a channel that queues outgoing messages, collects incoming ones and
 * reports bus health. DiscoverPhysicalCANChannels builds one channel per driver and runs Init,
 * which records whether the driver is smart or CE, and that choice picks the rest of the path.
 * With a smart driver, sends go straight out and a poll thread started by InitPollThread fills the
 * receive queue. With other drivers, senders append to high, medium or low lists, and
 * ReadWriteCANMsgs, called repeatedly, hands the lists to the driver (or to node emulation) and
 * reads incoming frames. Consumers take frames with GetQueuedMsg, and UpdateStats refreshes the
 * figures behind CanBusProblem and GetHtmlCanInfoV2.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using ZalmeMex.Entry;
using ZalmeMex.Features.Logging;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Threads;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.CanBus
{
    /// <summary>
    /// The constructor is private, so instances come only from DiscoverPhysicalCANChannels. Each
    /// instance wraps one driver plus the optional smart or CE view of it that Init sets.
    /// </summary>
    public class PhysicalCANChannel
    {
        /// <summary>
        /// Sets the driver rate and confirms it by reading CanKbps back. For example, asking for
        /// 500 while the driver keeps 250 returns false. With no driver attached it returns false
        /// without trying.
        /// </summary>
        public bool ChangeBaudRateKbps(uint kbps)
        {
            if (_canDriverPhy == null)
                return false;
            Console.WriteLine("Changing CAN Baudrate");
            _canDriverPhy.CanKbps = kbps;
            return _canDriverPhy.CanKbps == kbps;
        }

        /// <summary>
        /// Reports 0 when no driver is attached.
        /// </summary>
        public uint BaudrateKbps
        {
            get
            {
                if (_canDriverPhy == null)
                    return 0;
                return _canDriverPhy.CanKbps;
            }
        }


        private ICanDriverPhy _canDriverPhy;


        /// <summary>
        /// Set by Init only when the driver implements the smart interface. When set, sending
        /// becomes an immediate SmartSend, and bus-state rows are added to the HTML table.
        /// </summary>
        private ICanDriverPhySmart _canDriverSmart;
        /// <summary>
        /// Set by Init only for CE drivers that are not smart. UpdateStats reads the error-flag
        /// counters and statistics through it, and the HTML table shows them.
        /// </summary>
        private ICanDriverPhyCE _canDriverPhyCe;


        /// <summary>
        /// Outgoing lists used with non-smart drivers. Each is filled under its own lock by the
        /// AddTo methods and drained front-first by ReadWriteCANMsgs, and a message stays at the
        /// front until the driver accepts it.
        /// </summary>
        private readonly List<CanMsg> _theLowPrioritySendCanMsgQueue;
        private readonly List<CanMsg> _theMediumPrioritySendCanMsgQueue;
        private readonly List<CanMsg> _theHighPrioritySendCanMsgQueue;

        /// <summary>
        /// Incoming frames from the driver read, the poll thread or AddSimulatedReceivedMsg, taken
        /// one at a time through GetQueuedMsg.
        /// </summary>
        private readonly Queue<CanMsg> _theReceivedCanMsgQueue;
        private bool _isReady;
        /// <summary>
        /// Counted by this channel for each message sent or received, alongside the driver's own
        /// totals in EflgCounter.
        /// </summary>
        public int SentCounterCompas;
        public int ReceivedCounterCompas;

        /// <summary>
        /// Reads the driver directly, so a driver must have been set by Init.
        /// </summary>
        public byte CanDriverId
        {
            get { return _canDriverPhy.CANDriverId; }
        }

        /// <summary>
        /// Set true by the constructor and by Init, and nothing in this class sets it false. The
        /// priority senders and AddSimulatedReceivedMsg drop their input when it is false.
        /// </summary>
        public bool IsReady
        {
            get { return _isReady; }
            private set { _isReady = value; }
        }

        /// <summary>
        /// Clearing KeepPolling lets SmartPollMessage leave its loop once its current wait returns,
        /// while the driver itself is stopped right away.
        /// </summary>
        public void Stop()
        {
            KeepPolling = false;
            _canDriverPhy.Stop();
        }

        /// <summary>
        /// Checked by every AddTo method to decide whether a message is sent immediately or queued.
        /// </summary>
        private bool _isSmart = false;

        public bool IsSmart
        {
            get { return _isSmart; }
        }

        /// <summary>
        /// Resets the error-flag counters and marks the channel ready before the null check, so a
        /// null driver still leaves IsReady true but returns false. The smart interface is tested
        /// first, so a driver that implements both interfaces is treated only as smart. The result
        /// is the driver's own Init.
        /// </summary>
        private bool Init(ICanDriverPhy ican)
        {
            var res = false;
            _canDriverPhy = ican;

            TheEflgCounter.Rx1Ovr = 0;
            TheEflgCounter.Rx0Ovr = 0;
            TheEflgCounter.Txb0= 0;
            TheEflgCounter.Txep= 0;
            TheEflgCounter.Rxep= 0;
            TheEflgCounter.Txwar= 0;
            TheEflgCounter.Rxwar= 0;
            TheEflgCounter.Ewarn= 0;
            IsReady =  true ;
            
            if (_canDriverPhy != null)
            {
                if (ican is ICanDriverPhySmart)
                {
                    _canDriverSmart = (ICanDriverPhySmart)ican;
                    _isSmart = true;
                }
                else if (ican is ICanDriverPhyCE)
                {
                    _canDriverPhyCe = (ICanDriverPhyCE)ican;
                }
                res = _canDriverPhy.Init();
            }
            return res;
        }

        /// <summary>
        /// Error-flag counters filled by the CE driver in UpdateStats, plus the driver's own sent
        /// and received totals taken from its statistics.
        /// </summary>
        public struct EflgCounter
        {
            public  int  Rx1Ovr;
            public  int  Rx0Ovr;
            public int Txb0;
            public int  Txep;
            public int  Rxep;
            public int  Txwar;
            public int  Rxwar;
            public int  Ewarn;

            public int SentCounterDriver;
            public int ReceivedCounterDriver;
        }

        /// <summary>
        /// A mutable struct field, so UpdateStats can pass its members by ref straight into the
        /// driver.
        /// </summary>
        public EflgCounter TheEflgCounter;

        /// <summary>
        /// Sends at once, then counts the message, runs its sent callback and frees it. Any
        /// exception is swallowed, so a send that throws skips the counter, the callback and
        /// FreeRessource.
        /// </summary>
        public void SmartSend(CanMsg theMsg)
        {
            try
            {
                if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                    _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(theMsg,"TX"+ CanDriverId);
                // Priority 0 is used here, while queued sends use 1 to 3.
                _canDriverPhy.SendCanMsg(theMsg, 0);
                SentCounterCompas++;
                if (theMsg.OnSentDelegate != null)
                    theMsg.OnSentDelegate();
                theMsg.FreeRessource();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Hands the message straight to the driver, with no queue, logging, counter, callback or
        /// FreeRessource.
        /// </summary>
        internal void SendMsgUnmanaged(CanMsg msg)
        {
            _canDriverPhy.SendCanMsg(msg, 0);
        }

        /// <summary>
        /// With a smart driver the message is sent on the caller's thread; otherwise it is queued
        /// as medium or low. StopWaiting is called in every case, even for a null message. Unlike
        /// the priority variants, this method does not check IsReady.
        /// </summary>
        public void AddToSendMessageQueue(CanMsg theMsg, bool priorityIsMedium)
        {
            if (theMsg != null)
            {
                if (_isSmart)
                    SmartSend(theMsg);
                else
                {
                    if (priorityIsMedium)
                    {
                        lock (_theMediumPrioritySendCanMsgQueue)
                        {
                            _theMediumPrioritySendCanMsgQueue.Add(theMsg);
                        }
                    }
                    else
                    {
                        lock (_theLowPrioritySendCanMsgQueue)
                        {
                            _theLowPrioritySendCanMsgQueue.Add(theMsg);
                        }
                    }
                }
            }
            _compasMonitoringGlobals.CanMgr.StopWaiting();
        }

        /// <summary>
        /// Drops the message when the channel is not ready or the message is null. Otherwise it
        /// sends at once on smart drivers, or appends to the high list, which the driver path of
        /// ReadWriteCANMsgs drains first.
        /// </summary>
        public void AddToPrioritySendMessageQueue(CanMsg theMsg)
        {
            if(!IsReady)
                return;
            if (theMsg == null)
                return;
            if (_isSmart)
                SmartSend(theMsg);
            else
            {
                lock (_theHighPrioritySendCanMsgQueue)
                {
                    _theHighPrioritySendCanMsgQueue.Add(theMsg);
                }
            }
        }

        /// <summary>
        /// Builds the message itself. A null payload becomes one zero byte, and each payload byte
        /// is copied to the same index of Data, so the payload must fit in Data; len is used only
        /// by CreateFactory. Example: datas null with len 0 gives Data[0] = 0.
        /// </summary>
        public void AddToPrioritySendMessageQueue(uint id, byte len, byte[] datas, byte msgType)
        {
            if (!IsReady)
                return;
            var theMsg = CanMsg.CreateFactory(id, len);
           
            theMsg.MsgType = msgType;
            if (datas == null)
            {
                datas = new byte[1];
                datas[0] = 0;
            }
            for (var i = 0; i < datas.Length; i++)
            {
                theMsg.Data[i] =  datas[i];
            }
            if (_isSmart)
                SmartSend(theMsg);
            else
            {
                lock (_theHighPrioritySendCanMsgQueue)
                {
                    _theHighPrioritySendCanMsgQueue.Add(theMsg);
                }
            }
        }

        /// <summary>
        /// Same as the four-argument form, with message type 0.
        /// </summary>
        public void AddToPrioritySendMessageQueue(uint id, byte len, byte[] datas)
        {
            AddToPrioritySendMessageQueue(id, len, datas, 0);
        }


        /// <summary>
        /// True only after UpdateStats has judged the bus not fine. It starts false because the
        /// constructor sets _canBusOk.
        /// </summary>
        public bool CanBusProblem
        {
            get
            {
                var res= !_canBusOk;
                return res;
            }
        }


        /// <summary>
        /// The driver fields stay null until DiscoverPhysicalCANChannels calls Init right after
        /// construction.
        /// </summary>
        private PhysicalCANChannel(CompasGlobals compasMonitoringGlobals)
        {
            _theLowPrioritySendCanMsgQueue = new List<CanMsg>();
            _theMediumPrioritySendCanMsgQueue = new List<CanMsg>();
            _theHighPrioritySendCanMsgQueue = new List<CanMsg>();
            _theReceivedCanMsgQueue = new Queue<CanMsg>();        
            _isReady = true;
            _canBusOk = true;
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }


        /// <summary>
        /// Receive loop for smart drivers, run on the thread from InitPollThread. Each pass waits
        /// with a timeout of 2000 for a frame, queues it under the receive lock and signals the
        /// manager. Exceptions are logged and the loop goes on, so only clearing KeepPolling ends
        /// it.
        /// </summary>
        public void SmartPollMessage()
        {
            _compasMonitoringGlobals.CanMgr.Logger.Notice(
                "Starting CAN polling for driver:" + CanDriverId);
            KeepPolling = true;
            // A non-smart driver has nothing to wait on, so the loop is never entered.
            var icanDriverPhySmart = _canDriverPhy as ICanDriverPhySmart;
            if (icanDriverPhySmart == null)
            {
                _compasMonitoringGlobals.CanMgr.Logger.Notice(
                    "FAILED Starting CAN polling for driver:" + CanDriverId);
                return;
            }
            while (KeepPolling)
            {
                try
                {
                    // A null result means the wait ran out, and the loop then rechecks
                    // KeepPolling.
                    var canMsg = icanDriverPhySmart.WaitForCanMsg(2000);
                    if (canMsg != null)
                    {
                        if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                            _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(canMsg, "RX" + CanDriverId);
                        lock (_theReceivedCanMsgQueue)
                        {
                            _theReceivedCanMsgQueue.Enqueue(canMsg);
                        }
                        ReceivedCounterCompas++;

                        // Called for each frame after it is already in the queue, so whatever
                        // StopWaiting releases can find the frame there.
                        _compasMonitoringGlobals.CanMgr.StopWaiting();
                    }
                }
                catch (Exception e)
                {
                    _compasMonitoringGlobals.CanMgr.Logger.Exception(e);
                    
                }
            }
        }

        
        /// <summary>
        /// Only useful for smart drivers. With any other driver, SmartPollMessage logs a failure
        /// and the thread ends at once.
        /// </summary>
        public void InitPollThread()
        {
            _pollThread = CompasThreads.CreateThread(SmartPollMessage, ThreadPriority.Normal, "SmartPoll CanMessage");
            _pollThread.Start();
        }

        private Thread _pollThread;

        /// <summary>
        /// Read by the poll loop on its own thread, and written by Stop and SmartPollMessage.
        /// </summary>
        public bool KeepPolling;

        readonly CompasGlobals _compasMonitoringGlobals;

        /// <summary>
        /// Starts true. UpdateStats sets it from the CE state byte or from the smart driver's bus
        /// state.
        /// </summary>
        private bool _canBusOk ;
                

        /// <summary>
        /// Called repeatedly to move traffic. In emulation mode, or with an emulated driver, no
        /// driver send happens: each queued message is logged, its callback run, passed to
        /// EmulationOfNodes.Decode with this channel's id, then freed, and nothing is read back.
        /// Otherwise the lists are offered to the driver in high, medium, low order with priorities
        /// 1, 2 and 3, and then incoming frames are read.
        /// </summary>
        public void ReadWriteCANMsgs()
        {
            if (PlatformMgr.IsEmulationMode || _canDriverPhy is CanDriverEmulated)
            {
                // In emulation the low and medium lists are emptied fully in one call, while the
                // high list further down is capped at 10 messages per call.
                if (_theLowPrioritySendCanMsgQueue.Count >0)
                {
                    lock (_theLowPrioritySendCanMsgQueue)
                    {
                        while(_theLowPrioritySendCanMsgQueue.Count>0)
                        {
                            var msg = _theLowPrioritySendCanMsgQueue[0];
                            if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(msg, "TXLP");
                            _theLowPrioritySendCanMsgQueue.RemoveAt(0);
                            if (msg.OnSentDelegate != null)
                                msg.OnSentDelegate();
                            
                            _compasMonitoringGlobals.EmulationOfNodes.Decode(msg,CanDriverId);
                            msg.FreeRessource();
                            SentCounterCompas++;
                        }
                    }
                }
           
            if (_theMediumPrioritySendCanMsgQueue.Count > 0)
            {
                lock (_theMediumPrioritySendCanMsgQueue)
                    {
                        while (_theMediumPrioritySendCanMsgQueue.Count > 0)
                        {
                            var msg = _theMediumPrioritySendCanMsgQueue[0];
                            if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(msg, "TXMP");
                            _theMediumPrioritySendCanMsgQueue.RemoveAt(0);
                            if (msg.OnSentDelegate != null)
                                msg.OnSentDelegate();
                            _compasMonitoringGlobals.EmulationOfNodes.Decode(msg, CanDriverId);
                            msg.FreeRessource();
                            SentCounterCompas++;
                        }
                    }
                }
                if (_theHighPrioritySendCanMsgQueue.Count > 0)
                {
                    lock (_theHighPrioritySendCanMsgQueue)
                    {
                        // i-- is tested before it decreases, so the body runs at most 10 times.
                        // With 15 queued, 10 go now and 5 stay for the next call.
                        var i = 10;
                        while (_theHighPrioritySendCanMsgQueue.Count > 0 && (i--) > 0)
                        {
                            var msg = _theHighPrioritySendCanMsgQueue[0];
                            if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(msg, "TXHP");
                            _theHighPrioritySendCanMsgQueue.RemoveAt(0);
                            if (msg.OnSentDelegate != null)
                                msg.OnSentDelegate();
                            _compasMonitoringGlobals.EmulationOfNodes.Decode(msg, CanDriverId);
                            msg.FreeRessource();
                            SentCounterCompas++;
                        }
                    }
                }
            }
            else
            {
                // One handler covers all three lists and the read, so a throw skips the remaining
                // steps until the next call.
                try
                {
                    if (_theHighPrioritySendCanMsgQueue.Count > 0)
                    {
                        lock (_theHighPrioritySendCanMsgQueue)
                        {
                            // A single message goes through SendCanMsg; a larger backlog goes
                            // through the batch call.
                            if (_theHighPrioritySendCanMsgQueue.Count == 1)
                            {
                                var msg = _theHighPrioritySendCanMsgQueue[0];
                                // A return of -1 means the driver did not take the message, so it
                                // stays at the front and is retried on the next call. Only an
                                // accepted message is counted, called back, logged, removed and
                                // freed.
                                if (_canDriverPhy.SendCanMsg(msg,1) != -1)
                                {
                                    SentCounterCompas++;
                                    // A failing callback is ignored, so the message is still
                                    // removed and freed.
                                    try
                                    {
                                        if (msg.OnSentDelegate !=null)
                                            msg.OnSentDelegate();
                                    }
                                    catch
                                    { }
                                   
                                    if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                        _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(msg, "TX" + CanDriverId + "HP");
                                    _theHighPrioritySendCanMsgQueue.RemoveAt(0);
                                   
                                    msg.FreeRessource();
                                }
                            }
                            else
                            {
                                // High-priority batches hold at most 10 messages, while medium and
                                // low batches hold at most 5. With 12 queued, the first 10 are
                                // offered and 2 remain.
                                var nbToSend = _theHighPrioritySendCanMsgQueue.Count;
                                if (nbToSend > 10)
                                    nbToSend = 10;
                                var msgs = new CanMsg[nbToSend];
                                for (var i = 0; i < nbToSend; i++)
                                {
                                    msgs[i] = _theHighPrioritySendCanMsgQueue[i];
                                }
                                // The batch is taken or refused as a whole; on -1 the whole batch
                                // stays queued.
                                if(_canDriverPhy.SendCanMsgs(msgs,1)!=-1)
                                {
                                    
                                 for (var i = 0; i < nbToSend; i++)
                                {
                                    SentCounterCompas++;
                                    try
                                    {
                                        // Each pass removes index 0, and adding needs this lock,
                                        // so the front element here is the same message as
                                        // msgs[i].
                                        if (_theHighPrioritySendCanMsgQueue[0].OnSentDelegate != null)
                                            _theHighPrioritySendCanMsgQueue[0].OnSentDelegate();
                                    }
                                    catch
                                    { }
                                    if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                        _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(_theHighPrioritySendCanMsgQueue[0], "TX" + CanDriverId + "HP");
                                    _theHighPrioritySendCanMsgQueue.RemoveAt(0);
                                    
                                    msgs[i].FreeRessource();
                                }
                                }
                                
                            }
                        }
                    }
                    // Medium runs after high in the same call, with priority 2 and batches of at
                    // most 5.
                    if (_theMediumPrioritySendCanMsgQueue.Count > 0)
                    {
                        lock (_theMediumPrioritySendCanMsgQueue)
                        {
                            if (_theMediumPrioritySendCanMsgQueue.Count == 1)
                            {
                                var msg = _theMediumPrioritySendCanMsgQueue[0];

                                if (_canDriverPhy.SendCanMsg(msg,2) != -1)
                                {
                                    SentCounterCompas++;
                                    try
                                    {
                                        if (msg.OnSentDelegate != null)
                                            msg.OnSentDelegate();
                                    }
                                    catch
                                    { }

                                    if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                        _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(msg, "TX" + CanDriverId + "MP");
                                    _theMediumPrioritySendCanMsgQueue.RemoveAt(0);
                                    msg.FreeRessource();
                                }
                            }
                            else
                            {
                                var nbToSend = _theMediumPrioritySendCanMsgQueue.Count;
                                if (nbToSend > 5)
                                    nbToSend = 5;
                                var msgs = new CanMsg[nbToSend];
                                for (int i = 0; i < nbToSend; i++)
                                {
                                    msgs[i] = _theMediumPrioritySendCanMsgQueue[i];
                                }
                                if (_canDriverPhy.SendCanMsgs(msgs,2) != -1)
                                {
                                for (int i = 0; i < nbToSend; i++)
                                    {
                                        SentCounterCompas++;
                                        try
                                        {
                                            if (_theMediumPrioritySendCanMsgQueue[0].OnSentDelegate != null)
                                                _theMediumPrioritySendCanMsgQueue[0].OnSentDelegate();
                                        }
                                        catch
                                        { }
                                        if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                            _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(_theMediumPrioritySendCanMsgQueue[0], "TX" + CanDriverId + "MP");
                                        _theMediumPrioritySendCanMsgQueue.RemoveAt(0);
                                        msgs[i].FreeRessource();
                                    }

                                }
                            }
                        }
                    }
                    // Low runs last, with priority 3 and batches of at most 5.
                    if (_theLowPrioritySendCanMsgQueue.Count > 0)
                    {
                        lock (_theLowPrioritySendCanMsgQueue)
                        {
                            if (_theLowPrioritySendCanMsgQueue.Count == 1)
                            {
                                var msg = _theLowPrioritySendCanMsgQueue[0];

                                if (_canDriverPhy.SendCanMsg(msg, 3) != -1)
                                {
                                    SentCounterCompas++;
                                    try
                                    {
                                        if (msg.OnSentDelegate != null)
                                            msg.OnSentDelegate();
                                    }
                                    catch
                                    { }
                                    if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                        _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(msg, "TX" + CanDriverId + "LP");
                                    _theLowPrioritySendCanMsgQueue.RemoveAt(0);
                                    msg.FreeRessource();
                                }
                            }
                            else
                            {
                                var nbToSend = _theLowPrioritySendCanMsgQueue.Count;
                                if (nbToSend > 5)
                                    nbToSend = 5;
                                var msgs = new CanMsg[nbToSend];
                                for (int i = 0; i < nbToSend; i++)
                                {
                                    msgs[i] = _theLowPrioritySendCanMsgQueue[i];
                                }
                                if (_canDriverPhy.SendCanMsgs(msgs,3) != -1)
                                {
                                {
                                    for (int i = 0; i < nbToSend; i++)
                                    {
                                        SentCounterCompas++;
                                        try
                                        {
                                            if (_theLowPrioritySendCanMsgQueue[0].OnSentDelegate != null)
                                                _theLowPrioritySendCanMsgQueue[0].OnSentDelegate();
                                        }
                                        catch
                                        { }

                                        if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                            _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(_theLowPrioritySendCanMsgQueue[0], "TX" + CanDriverId + "LP");
                                        _theLowPrioritySendCanMsgQueue.RemoveAt(0);
                                        msgs[i].FreeRessource();
                                    }
                                }
                                }
                                
                            }
                        }
                    }
                    // Frames are read after sending, on every call; a null result means there is
                    // nothing to add.
                    var tabMsg = _canDriverPhy.ReadCanMsgs();
                    if (tabMsg != null)
                    {
                        // All frames from one read are queued under a single lock, in the order
                        // the driver returned them.
                        lock (_theReceivedCanMsgQueue)
                        {
                            foreach (var t in tabMsg)
                            {
                                if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                                    _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(t, "RX" + CanDriverId + " ");
                                _theReceivedCanMsgQueue.Enqueue(t);
                                ReceivedCounterCompas++;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _compasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Injects a frame as if it had been received, subject to the same IsReady and null checks
        /// as the priority senders, and logs and counts it like a real frame.
        /// </summary>
        public void AddSimulatedReceivedMsg(CanMsg aCANMsg)
        {
            if(!IsReady)
                return;
            if (aCANMsg == null)
                return;

            lock (_theReceivedCanMsgQueue)
            {
                _theReceivedCanMsgQueue.Enqueue(aCANMsg);
                if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug)
                    _compasMonitoringGlobals.CanMgr.LogCanRawAll.DebugCan(aCANMsg, "RX" + CanDriverId + " ");
                ReceivedCounterCompas++;
            }
        }

        /// <summary>
        /// Decides by the driver's runtime class name: 1 for CanUsbLib, otherwise 0. UpdateStats
        /// copies the driver's load into the CPU usage entry only when this returns 0.
        /// </summary>
        public int GetTypeOfDriver()
        {
            if (_canDriverPhy.GetType().Name == "CanUsbLib")
                return 1;
            return 0;
        }

        /// <summary>
        /// Returns null instead of throwing when nothing is waiting.
        /// </summary>
        public CanMsg GetQueuedMsg()
        {
            lock (_theReceivedCanMsgQueue)
            {
                if (_theReceivedCanMsgQueue.Count > 0)
                    return _theReceivedCanMsgQueue.Dequeue();
            }
            return null;
        }
        /// <summary>
        /// Reads Count without taking the queue lock, so the value is only a snapshot.
        /// </summary>
        public int GetQueuedMsgSize()
        {
            return _theReceivedCanMsgQueue.Count;
        }
        public int GetQueuedMsgToSendHpSize()
        {
            return _theHighPrioritySendCanMsgQueue.Count;
        }

        /// <summary>
        /// Writes one row per string array and one cell per string, inserting each string as it is.
        /// </summary>
        private void AppendTableBodyFromDico(StringBuilder b, IEnumerable<string[]> list)
        {
            b.Append("<tbody>");
            foreach (var e in list)
            {
                b.Append("<tr>");
                foreach (var e2 in e)
                {
                    b.Append("<td>" + e2 + "</td>");
                }
                b.Append("</tr>");
            }
            b.Append("</tbody>");
        }

        /// <summary>
        /// Returns an HTML table of channel status. Baud rate and queued sends come first, then
        /// either the CE driver counters or plain TX/RX counters, then bus-state counters for smart
        /// drivers.
        /// </summary>
        public StringBuilder GetHtmlCanInfoV2()
        {
            int nbMsgMed;
            lock (_theLowPrioritySendCanMsgQueue)
            {
                // Counts only the low and medium lists, leaving out high-priority messages, and
                // holds only the low list's lock.
                nbMsgMed = _theLowPrioritySendCanMsgQueue.Count + _theMediumPrioritySendCanMsgQueue.Count;
            }

           
            var b = new StringBuilder("<table class=\"table table-condensed table-responsive\">");

            var table = new List < string[] > {
                new[]{"Baudrate", _canDriverPhy.CanKbps + "kbps"},
                new[]{"TX Queued", nbMsgMed.ToString(CultureInfo.InvariantCulture)},
            };
            if (_canDriverPhyCe !=null)
            {
                
                // CE rows show the driver's count and this channel's count as "driver / channel",
                // for example "120 / 118".
                table.AddRange(new List<string[]>{
                new[]{"Sent Msg", 
                 TheEflgCounter.SentCounterDriver.ToString(StringMgr.TheCultureInfo)+
                " / "+
                SentCounterCompas.ToString(StringMgr.TheCultureInfo)},
                    new[]{"Received Msg", 
                          TheEflgCounter.ReceivedCounterDriver.ToString(StringMgr.TheCultureInfo)+
                  " / "+
                  ReceivedCounterCompas.ToString(StringMgr.TheCultureInfo)},
                    new[]{"RX1OVR counter", TheEflgCounter.Rx1Ovr.ToString(StringMgr.TheCultureInfo)},
                    new[]{"RX0OVR counter", TheEflgCounter.Rx0Ovr.ToString(StringMgr.TheCultureInfo)},
                    new[]{"TXB0 counter", TheEflgCounter.Txb0.ToString(StringMgr.TheCultureInfo)},
                    new[]{"TXEP counter", TheEflgCounter.Txep.ToString(StringMgr.TheCultureInfo)},
                    new[]{"RXEP counter", TheEflgCounter.Rxep.ToString(StringMgr.TheCultureInfo)},
                    new[]{"TXWAR counter", TheEflgCounter.Txwar.ToString(StringMgr.TheCultureInfo)},
                    new[]{"RXWAR counter", TheEflgCounter.Rxwar.ToString(StringMgr.TheCultureInfo)},
                    new[]{"EXWAR counter", TheEflgCounter.Ewarn.ToString(StringMgr.TheCultureInfo)}
                    });
            }
            else
            {
                table.AddRange(new List<string[]>
                    {
                        new[]
                            {
                                "TX Counter",
                                SentCounterCompas.ToString(StringMgr.TheCultureInfo)
                            },
                        new[]
                            {
                                "RX Counter",
                                ReceivedCounterCompas.ToString(StringMgr.TheCultureInfo)
                            }
                    });
            }
            // Smart drivers add rows from their CanDeviceStats, with the state shown through its
            // display-text table.
            if (_canDriverSmart != null)
            {

                var s = _canDriverSmart.Stats;
                table.AddRange(new List<string[]>{
                    new[]{"State", s.BusState.ValueString},
                    new[]{"#Bus Error", s.BusError.ValueString},
                    new[]{"#Error Warning", s.ErrorWarning.ValueString},
                    new[]{"#Error Passive", s.ErrorPassive.ValueString},
                    new[]{"#Bus Off", s.BusOff.ValueString},
                    new[]{"#Arbitration Lost", s.ArbitrationLost.ValueString},
                    new[]{"#Restarts", s.Restarts.ValueString}
                });
            }

            AppendTableBodyFromDico(b, table);

            b.Append("</table>");

            return b;

        }

        /// <summary>
        /// Creates one channel per driver and keeps only those whose Init returned true. A null
        /// list returns an empty list without logging; a non-null list with no working driver logs
        /// an error.
        /// </summary>
        public static List<PhysicalCANChannel> DiscoverPhysicalCANChannels(
            CompasGlobals compasMonitoringGlobals, IEnumerable<ICanDriverPhy> possibleCANDrivers)
        {
            var c = new List<PhysicalCANChannel>();
            if (possibleCANDrivers != null)
            {
                foreach (var t in possibleCANDrivers)
                {
                    var canPhy = new PhysicalCANChannel(compasMonitoringGlobals);
                    if(canPhy.Init(t))
                        c.Add(canPhy);
                }
                if (c.Count == 0)
                {
                    compasMonitoringGlobals.LogMgr.Logger.Error("No physical CAN channels found");
                }
            }
            return c;
        }



        /// <summary>
        /// For CE drivers it pulls the error-flag counters by ref, then state, sent, received and
        /// load; a state byte above 0 marks the bus fine. For smart drivers the bus counts as fine
        /// only in ErrorActive, ErrorWarning or ErrorPassive, so BusOff, Stopped, Sleeping or
        /// Unknown flag CanBusProblem. With neither kind of driver, nothing changes.
        /// </summary>
        public void UpdateStats()
        {
            if (_canDriverPhyCe != null)
            {
               _canDriverPhyCe.GetEflgCounter(ref TheEflgCounter.Rx0Ovr, ref TheEflgCounter.Rx1Ovr, ref TheEflgCounter.Txb0,
                                               ref TheEflgCounter.Txep, ref TheEflgCounter.Rxep, ref TheEflgCounter.Txwar, ref TheEflgCounter.Rxwar,
                                               ref TheEflgCounter.Ewarn);
                byte state;
                int sent, received;
                float load;
                _canDriverPhyCe.GetStatistics(out state, out sent, out received, out load);
                if(this.GetTypeOfDriver()==0)
                {
                    PlatformMgr.EntCpuUsage.Value = load;
                }
                _canBusOk = state > 0;
                TheEflgCounter.SentCounterDriver = sent;
                TheEflgCounter.ReceivedCounterDriver = received;
            }
            else if (_canDriverSmart != null)
            {
                _canDriverSmart.UpdateStats();
                _canBusOk = _canDriverSmart.Stats.BusState.Value==can_state.ErrorActive 
                    || _canDriverSmart.Stats.BusState.Value==can_state.ErrorWarning
                    || _canDriverSmart.Stats.BusState.Value==can_state.ErrorPassive;
            }
        }

    }
}
