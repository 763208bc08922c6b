/*
 * Turns one CAN driver into a channel with three outgoing priority lists and one incoming queue.
 * Producers on any thread add messages under the lock of the list they use. A periodic caller of
 * ReadWriteCANMsgs then moves traffic in one of two ways. With a real driver it sends the high,
 * then medium, then low list, pulls received frames into the incoming queue and copies error
 * counters and statistics. In emulation it hands each outgoing message to the emulation handler
 * instead. Init must run before ReadWriteCANMsgs, m_EmulationHandler must be set before emulated
 * runs, and the error-flag counters are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Text;

using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Can
{
    public class PhysicalCANChannel : IPhysicalCANChannel
    {
        /// <summary>
        /// Set only by Init; until then every member that reads the driver (CANDriverID,
        /// ReadWriteCANMsgs in real mode, GetTypeOfDriver) would throw a NullReferenceException.
        /// </summary>
        private ICanDriverPhy _canDriverPhy;
        /// <summary>
        /// The three send lists are used as FIFOs: new messages are appended at the end and
        /// ReadWriteCANMsgs always takes from index 0, so order inside one priority is kept.
        /// </summary>
        public readonly List<CanMsg> _theLowPrioritySendCanMsgQueue;
        public readonly List<CanMsg> _theMediumPrioritySendCanMsgQueue;
        public readonly List<CanMsg> _theHighPrioritySendCanMsgQueue;
        /// <summary>
        /// Filled by ReadWriteCANMsgs (real frames) and AddSimulatedReceivedMsg, drained by
        /// GetQueuedMsg; every access that changes it locks on the queue itself.
        /// </summary>
        public readonly Queue<CanMsg> _theReceivedCanMsgQueue;

        private bool _isReady;

        /// <summary>
        /// The two driver counters are copied from the driver statistics and stay 0 for drivers
        /// that do not implement ICanDriverPhyCE.
        /// </summary>
        public int _sentCounterDriver;
        public int _receivedCounterDriver;
        /// <summary>
        /// The two local counters count what this class handed to the driver or emulator and what
        /// it enqueued as received; GetHTMLCanInfo shows them next to the driver counters.
        /// </summary>
        public int _sentCounterCompas;
        public int _receivedCounterCompas;

        public uint CANDriverID
        {
            // Reads the same driver property as CanDriverId below, exposed here as uint instead of
            // byte.
            get { return _canDriverPhy.CANDriverId; }
        }

        private Emulation.EmulationOfNodes _emulationHandler;
        /// <summary>
        /// Public setter, private getter: outside code only injects the handler, and only the
        /// emulation branch of ReadWriteCANMsgs uses it, calling Decode on it.
        /// </summary>
        public Emulation.EmulationOfNodes m_EmulationHandler
        {
            private get { return _emulationHandler; }
            set { _emulationHandler = value; }
        }

        /// <summary>
        /// Gates AddToPrioritySendMessageQueue and AddSimulatedReceivedMsg; the low and medium path
        /// in AddToSendMessageQueueIfNotExist does not check it.
        /// </summary>
        public bool IsReady
        {
            get { return _isReady; }
            set { _isReady = value; }
        }

        /// <summary>
        /// Only an emulated driver answers; with any other driver, or none, the three ref arguments
        /// are left exactly as the caller passed them.
        /// </summary>
        public void OsGetBspVersionInfoWithKernel(ref int versionId, ref int versionMaj, ref int versionMin)
        {
            ZalmeMex.Features.CanBus.CanDriverEmulated canDriverEmulated = _canDriverPhy as ZalmeMex.Features.CanBus.CanDriverEmulated;
            if (canDriverEmulated != null)
                canDriverEmulated.OsGetBspVersionInfoWithKernel(ref versionId, ref versionMaj, ref versionMin);
        }

        public void SetMajorMinorStatus(byte minorMajorStatus)
        {
            // The drivers of ZalmeMex.Features.CanBus have no major/minor status output: nothing to
            // pass on.
        }

        /// <summary>
        /// Returns false when ican is null or its own Init fails; DiscoverPhysicalCANChannels
        /// relies on this to drop such drivers.
        /// </summary>
        public bool Init(ICanDriverPhy ican)
        {
            bool res = false;

            _canDriverPhy = ican;
            // _theEflgCounter is static, so these resets clear the counters seen by every channel,
            // not just this one.
            _theEflgCounter.Rx1Ovr = 0;
            _theEflgCounter.Rx0Ovr = 0;
            _theEflgCounter.Txb0 = 0;
            _theEflgCounter.Txep = 0;
            _theEflgCounter.Rxep = 0;
            _theEflgCounter.Txwar = 0;
            _theEflgCounter.Rxwar = 0;
            _theEflgCounter.Ewarn = 0;

            // Set before the driver is initialised and regardless of the result, so the channel
            // accepts messages even when Init returns false.
            IsReady = true;

            if (_canDriverPhy != null)
                res = _canDriverPhy.Init();

            return (res);
        }

        /// <summary>
        /// Appends without looking for an equal message already queued, so the same message can be
        /// queued twice; a null message is ignored.
        /// </summary>
        public void AddToSendMessageQueueIfNotExist(CanMsg theMsg, bool priorityIsMedium)
        {
            if (theMsg == null)
                return;

            if (priorityIsMedium)
            {
                // Each list is locked on itself, the same object ReadWriteCANMsgs locks while
                // sending, so an append never interleaves with a batch being removed.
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

        public void AddToPrioritySendMessageQueue(CanMsg theMsg)
        {
            if (!IsReady) return;

            if (theMsg == null) return;

            lock (_theHighPrioritySendCanMsgQueue)
            {
                _theHighPrioritySendCanMsgQueue.Add(theMsg);
            }
        }

        /// <summary>
        /// Builds a message from raw parts. A null payload becomes a single zero byte, so id 0x100,
        /// len 2, datas null gives Data[0] = 0 and Length 2. Length is taken from len and is never
        /// derived from the payload size.
        /// </summary>
        public void AddToPrioritySendMessageQueue(UInt32 id, byte len, byte[] datas)
        {
            if (!IsReady) return;

            CanMsg theMsg = new CanMsg();

            theMsg.Id = id;
            theMsg.Length = len;

            if (datas == null)
            {
                datas = new byte[1];
                datas[0] = 0;
            }

            // Copies datas.Length bytes starting at Data[0]; theMsg.Data must therefore be at
            // least as long as datas.
            for (int i = 0; i < datas.Length; i++)
                theMsg.Data[i] = datas[i];

            lock (_theHighPrioritySendCanMsgQueue)
            {
                _theHighPrioritySendCanMsgQueue.Add(theMsg);
            }
        }

        public PhysicalCANChannel(CompasGlobals compasMonitoringGlobals)
        {
            _theLowPrioritySendCanMsgQueue = new List<CanMsg>();
            _theMediumPrioritySendCanMsgQueue = new List<CanMsg>();
            _theHighPrioritySendCanMsgQueue = new List<CanMsg>();
            _theReceivedCanMsgQueue = new Queue<CanMsg>();
            _isReady = true;
            // Starts in the good state (1), so CanBusProblem reads false until a driver with
            // statistics reports otherwise.
            _canBusOk = 1;
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }

        private byte _canBusOk;
        /// <summary>
        /// True for any value other than 1 written by the statistics step in ReadWriteCANMsgs; with
        /// drivers lacking statistics it keeps its constructor value.
        /// </summary>
        public bool CanBusProblem
        {
            get { return (_canBusOk != 1); }
        }

        /// <summary>
        /// Eight error-flag counters, filled in one call to GetEflgCounter and shown row by row in
        /// GetHTMLCanInfo.
        /// </summary>
        public struct EflgCounter
        {
            public int Rx1Ovr;
            public int Rx0Ovr;
            public int Txb0;
            public int Txep;
            public int Rxep;
            public int Txwar;
            public int Rxwar;
            public int Ewarn;
        }

        /// <summary>
        /// Static and written by reference from the driver, so the last channel to run
        /// ReadWriteCANMsgs or Init decides what every instance shows.
        /// </summary>
        public static EflgCounter _theEflgCounter;

        /// <summary>
        /// Called repeatedly; each call sends at most one batch per priority list, reads what the
        /// driver received and refreshes the bus statistics.
        /// </summary>
        public void ReadWriteCANMsgs()
        {
            // Emulation branch: nothing reaches a driver; messages are taken low, then medium,
            // then high, and given to the emulation handler with this channel's driver id.
            if (CompasStaticVars.IsEmulatingCan)
            {
                if (_theLowPrioritySendCanMsgQueue.Count > 0)
                {
                    lock (_theLowPrioritySendCanMsgQueue)
                    {
                        int i = 5;
                        while ((_theLowPrioritySendCanMsgQueue.Count > 0) && (i > 0))
                        {
                            CanMsg theMsg = _theLowPrioritySendCanMsgQueue[0];
                            _theLowPrioritySendCanMsgQueue.RemoveAt(0);
                            // Here the sent callback runs before Decode and without a try, so an
                            // exception from it propagates out of ReadWriteCANMsgs with the
                            // message already removed.
                            if (theMsg.OnSentDelegate != null)
                                theMsg.OnSentDelegate();
                            m_EmulationHandler.Decode(theMsg, CANDriverID);
                            _sentCounterCompas++;
                        }
                    }
                }

                if (_theMediumPrioritySendCanMsgQueue.Count > 0)
                {
                    lock (_theMediumPrioritySendCanMsgQueue)
                    {
                        int j = 5;
                        while ((_theMediumPrioritySendCanMsgQueue.Count > 0) && (j > 0))
                        {
                            CanMsg theMsg = _theMediumPrioritySendCanMsgQueue[0];
                            _theMediumPrioritySendCanMsgQueue.RemoveAt(0);
                            if (theMsg.OnSentDelegate != null)
                                theMsg.OnSentDelegate();
                            m_EmulationHandler.Decode(theMsg, CANDriverID);
                            _sentCounterCompas++;
                        }
                    }
                }

                if (_theHighPrioritySendCanMsgQueue.Count > 0)
                {
                    lock (_theHighPrioritySendCanMsgQueue)
                    {
                        int k;
                        // High priority is limited to 10 messages per call by k; anything beyond
                        // waits for the next call.
                        for (k = 10; (_theHighPrioritySendCanMsgQueue.Count > 0) && (k > 0); k--)
                        {
                            CanMsg theMsg = _theHighPrioritySendCanMsgQueue[0];
                            _theHighPrioritySendCanMsgQueue.RemoveAt(0);
                            if (theMsg.OnSentDelegate != null)
                                theMsg.OnSentDelegate();
                            m_EmulationHandler.Decode(theMsg, CANDriverID);
                            _sentCounterCompas++;
                        }
                    }
                }
            }
            else
            {
                // Real-driver branch: high, medium and low are sent in that order, so higher
                // priorities reach the driver first within one call. Any exception is logged and
                // skips the rest of this call, including receiving and statistics.
                try
                {
                    if (_theHighPrioritySendCanMsgQueue.Count > 0)
                    {
                        lock (_theHighPrioritySendCanMsgQueue)
                        {
                            // A single waiting message goes through SendCanMsg; two or more go
                            // through SendCanMsgs as one batch.
                            if (_theHighPrioritySendCanMsgQueue.Count == 1)
                            {
                                CanMsg theMsg = _theHighPrioritySendCanMsgQueue[0];
                                // A result of -1 means not sent: the message stays at index 0 and
                                // is retried on the next call, so order is kept.
                                if (_canDriverPhy.SendCanMsg(theMsg, CanDriverMsgIndex.FIFO_PRIO) != -1)
                                {
                                    _sentCounterCompas++;
                                    // A failing sent callback is swallowed so it cannot block
                                    // logging and removal of a message the driver already took.
                                    try
                                    {
                                        if (theMsg.OnSentDelegate != null)
                                            theMsg.OnSentDelegate();
                                    }
                                    catch { }
                                    _compasMonitoringGlobals.Debug.AddToListDebugCanAll(theMsg, "TXHP");
                                    // Removed only after a successful send, while the lock is
                                    // still held, so index 0 is still the message that was sent.
                                    _theHighPrioritySendCanMsgQueue.RemoveAt(0);
                                }
                            }
                            else
                            {
                                int length = _theHighPrioritySendCanMsgQueue.Count;

                                // Batches are capped at 10 for high priority. Example: with 12
                                // queued, this call sends 10 and leaves 2; the next call sends
                                // those 2 as a batch, since the count is not 1.
                                if (length > 10)
                                    length = 10;

                                int[] ids = new int[length];
                                byte[] lens = new byte[length];
                                byte[] datas = new byte[length * 8];
                                byte[] types = new byte[length];

                                for (int i = 0; i < length; i++)
                                {
                                    ids[i] = (int)_theHighPrioritySendCanMsgQueue[i].Id;
                                    lens[i] = _theHighPrioritySendCanMsgQueue[i].Length;
                                    for (int j = 0; j < 8; j++)
                                        datas[i * 8 + j] = _theHighPrioritySendCanMsgQueue[i].Data[j];
                                    types[i] = _theHighPrioritySendCanMsgQueue[i].MsgType;
                                }
                                // The batch is the first length entries in queue order. If the
                                // driver returns -1, nothing is removed and the same batch is
                                // offered again next call.
                                if (_canDriverPhy.SendCanMsgs(_theHighPrioritySendCanMsgQueue.GetRange(0, length).ToArray(), CanDriverMsgIndex.FIFO_PRIO) != -1)
                                {
                                    // Removes length messages from the head, one by one; this
                                    // matches the batch only because the lock has been held since
                                    // GetRange.
                                    for (int j = 0; j < length; j++)
                                    {
                                        _sentCounterCompas++;
                                        try
                                        {
                                            if (_theHighPrioritySendCanMsgQueue[0].OnSentDelegate != null)
                                                _theHighPrioritySendCanMsgQueue[0].OnSentDelegate();
                                        }
                                        catch { }
                                        _compasMonitoringGlobals.Debug.AddToListDebugCanAll(_theHighPrioritySendCanMsgQueue[0], "TXHP");
                                        _theHighPrioritySendCanMsgQueue.RemoveAt(0);
                                    }
                                }
                            }
                        }
                    }

                    // Medium and low follow the same single-or-batch pattern with the FIFO_MEDIUM
                    // and FIFO_LOW driver slots, but cap each batch at 5.
                    if (_theMediumPrioritySendCanMsgQueue.Count > 0)
                    {
                        lock (_theMediumPrioritySendCanMsgQueue)
                        {
                            if (_theMediumPrioritySendCanMsgQueue.Count == 1)
                            {
                                CanMsg theMsg = _theMediumPrioritySendCanMsgQueue[0];
                                if (_canDriverPhy.SendCanMsg(theMsg, CanDriverMsgIndex.FIFO_MEDIUM) != -1)
                                {
                                    _sentCounterCompas++;
                                    try
                                    {
                                        if (theMsg.OnSentDelegate != null)
                                            theMsg.OnSentDelegate();
                                    }
                                    catch { }
                                    _compasMonitoringGlobals.Debug.AddToListDebugCanAll(theMsg, "TXMP");
                                    _theMediumPrioritySendCanMsgQueue.RemoveAt(0);
                                }
                            }
                            else
                            {
                                int length = _theMediumPrioritySendCanMsgQueue.Count;

                                // Example: with 7 medium messages queued, 5 go out this call and 2
                                // the next.
                                if (length > 5)
                                    length = 5;

                                int[] ids = new int[length];
                                byte[] lens = new byte[length];
                                byte[] datas = new byte[length * 8];
                                byte[] types = new byte[length];
                                for (int i = 0; i < length; i++)
                                {
                                    ids[i] = (int)_theMediumPrioritySendCanMsgQueue[i].Id;
                                    lens[i] = _theMediumPrioritySendCanMsgQueue[i].Length;
                                    for (int j = 0; j < 8; j++)
                                        datas[i * 8 + j] = _theMediumPrioritySendCanMsgQueue[i].Data[j];
                                    types[i] = _theMediumPrioritySendCanMsgQueue[i].MsgType;
                                }
                                if (_canDriverPhy.SendCanMsgs(_theMediumPrioritySendCanMsgQueue.GetRange(0, length).ToArray(), CanDriverMsgIndex.FIFO_MEDIUM) != -1)
                                {
                                    for (int j = 0; j < length; j++)
                                    {
                                        _sentCounterCompas++;
                                        try
                                        {
                                            if (_theMediumPrioritySendCanMsgQueue[0].OnSentDelegate != null)
                                                _theMediumPrioritySendCanMsgQueue[0].OnSentDelegate();
                                        }
                                        catch { }
                                        _compasMonitoringGlobals.Debug.AddToListDebugCanAll(_theMediumPrioritySendCanMsgQueue[0], "TXMP");
                                        _theMediumPrioritySendCanMsgQueue.RemoveAt(0);
                                    }
                                }
                            }
                        }
                    }

                    // Low priority is sent last in each call, after high and medium have had their
                    // turn.
                    if (_theLowPrioritySendCanMsgQueue.Count > 0)
                    {
                        lock (_theLowPrioritySendCanMsgQueue)
                        {
                            if (_theLowPrioritySendCanMsgQueue.Count == 1)
                            {
                                CanMsg theMsg = _theLowPrioritySendCanMsgQueue[0];
                                if (_canDriverPhy.SendCanMsg(theMsg, CanDriverMsgIndex.FIFO_LOW) != -1)
                                {
                                    _sentCounterCompas++;
                                    try
                                    {
                                        if (theMsg.OnSentDelegate != null)
                                            theMsg.OnSentDelegate();
                                    }
                                    catch { }
                                    _compasMonitoringGlobals.Debug.AddToListDebugCanAll(theMsg, "TXLP");
                                    _theLowPrioritySendCanMsgQueue.RemoveAt(0);
                                }
                            }
                            else
                            {
                                int length = _theLowPrioritySendCanMsgQueue.Count;

                                if (length > 5)
                                    length = 5;

                                int[] ids = new int[length];
                                byte[] lens = new byte[length];
                                byte[] datas = new byte[length * 8];
                                byte[] types = new byte[length];
                                for (int i = 0; i < length; i++)
                                {
                                    ids[i] = (int)_theLowPrioritySendCanMsgQueue[i].Id;
                                    lens[i] = _theLowPrioritySendCanMsgQueue[i].Length;
                                    for (int j = 0; j < 8; j++)
                                        datas[i * 8 + j] = _theLowPrioritySendCanMsgQueue[i].Data[j];
                                    types[i] = _theLowPrioritySendCanMsgQueue[i].MsgType;
                                }
                                if (_canDriverPhy.SendCanMsgs(_theLowPrioritySendCanMsgQueue.GetRange(0, length).ToArray(), CanDriverMsgIndex.FIFO_LOW) != -1)
                                {
                                    for (int j = 0; j < length; j++)
                                    {
                                        _sentCounterCompas++;
                                        try
                                        {
                                            if (_theLowPrioritySendCanMsgQueue[0].OnSentDelegate != null)
                                                _theLowPrioritySendCanMsgQueue[0].OnSentDelegate();
                                        }
                                        catch { }
                                        _compasMonitoringGlobals.Debug.AddToListDebugCanAll(_theLowPrioritySendCanMsgQueue[0], "TXLP");
                                        _theLowPrioritySendCanMsgQueue.RemoveAt(0);
                                    }
                                }
                            }
                        }
                    }

                    // The driver hands over what it received since the last call, or null when
                    // nothing came in.
                    List<CanMsg> receivedCanMsgs = _canDriverPhy.ReadCanMsgs();
                    // Each received frame is logged with the four-character tag "RX  ", the same
                    // width as TXHP, TXMP and TXLP.
                    if (receivedCanMsgs != null)
                    {
                        foreach (CanMsg receivedCanMsg in receivedCanMsgs)
                        {
                            // The lock is taken per frame, so a consumer in GetQueuedMsg can
                            // dequeue between two enqueues of the same batch.
                            lock (_theReceivedCanMsgQueue)
                            {
                                _compasMonitoringGlobals.Debug.AddToListDebugCanAll(receivedCanMsg, "RX  ");
                                _theReceivedCanMsgQueue.Enqueue(receivedCanMsg);
                                _receivedCounterCompas++;
                            }
                        }
                    }

                    // Only drivers with error counters and statistics (ICanDriverPhyCE) report
                    // them; for the others the bus keeps its last state.
                    ICanDriverPhyCE canDriverPhyCe = _canDriverPhy as ICanDriverPhyCE;
                    if (canDriverPhyCe != null)
                    {
                    // Writes straight into the static struct; note the driver's first two
                    // arguments are Rx0Ovr then Rx1Ovr, the reverse of the struct's field order.
                    canDriverPhyCe.GetEflgCounter(ref _theEflgCounter.Rx0Ovr,
                                                   ref _theEflgCounter.Rx1Ovr,
                                                   ref _theEflgCounter.Txb0,
                                                   ref _theEflgCounter.Txep,
                                                   ref _theEflgCounter.Rxep,
                                                   ref _theEflgCounter.Txwar,
                                                   ref _theEflgCounter.Rxwar,
                                                   ref _theEflgCounter.Ewarn);
                    // Local defaults are overwritten by the out parameters before they are stored.
                    byte canBusOk = 0;
                    int sentCounterDriver = 0;
                    int receivedCounterDriver = 0;
                    float cpuLoad = 0f;
                    canDriverPhyCe.GetStatistics(out canBusOk,
                                           out sentCounterDriver,
                                           out receivedCounterDriver,
                                           out cpuLoad);

                    // The driver-reported CPU load goes to the monitoring globals, not to this
                    // channel.
                    _compasMonitoringGlobals.Site.ProxyS.CpuUsage = cpuLoad;

                    // This is the only place the bus state changes after construction; it feeds
                    // CanBusProblem.
                    _canBusOk = canBusOk;
                    _sentCounterDriver = sentCounterDriver;
                    _receivedCounterDriver = receivedCounterDriver;
                    }
                }
                catch (Exception ex)
                {
                    // Reached for driver errors and for exceptions from debug logging; sent
                    // callbacks cannot reach it because each one runs inside its own empty catch.
                    _compasMonitoringGlobals.Debug.AddToListExceptions(ex);
                }
            }
        }

        /// <summary>
        /// Injects a message as if the bus had delivered it: it lands in the same queue
        /// GetQueuedMsg reads and counts as received, but is not written to the debug log.
        /// </summary>
        public void AddSimulatedReceivedMsg(CanMsg aCANMsg)
        {
            if (!IsReady) return;

            if (aCANMsg != null)
            {
                lock (_theReceivedCanMsgQueue)
                {
                    _theReceivedCanMsgQueue.Enqueue(aCANMsg);
                    _receivedCounterCompas++;
                }
            }
        }

        /// <summary>
        /// Returns the oldest received message, or null when the queue is empty, so callers can
        /// loop until null.
        /// </summary>
        public CanMsg GetQueuedMsg()
        {
            CanMsg reqMsg;
            lock (_theReceivedCanMsgQueue)
            {
                if (_theReceivedCanMsgQueue.Count > 0)
                {
                    reqMsg = _theReceivedCanMsgQueue.Dequeue();
                }
                else
                    reqMsg = null;
            }
            return (reqMsg);
        }

        /// <summary>
        /// Takes no lock; the count is a snapshot that the sender loop or another consumer may
        /// change right after it is read.
        /// </summary>
        public int GetQueuedMsgSize()
        {
            return (_theReceivedCanMsgQueue.Count);
        }

        /// <summary>
        /// Counts only the high-priority list, the same snapshot caveat applying.
        /// </summary>
        public int GetQueuedMsgToSendHPSize()
        {
            return (_theHighPrioritySendCanMsgQueue.Count);
        }

        #region IPhysicalCANChannel
        public byte CanDriverId
        {
            get { return _canDriverPhy.CANDriverId; }
        }

        /// <summary>
        /// This region implements IPhysicalCANChannel by forwarding to the members above under the
        /// interface's spelling.
        /// </summary>
        public int GetQueuedMsgToSendHpSize()
        {
            return GetQueuedMsgToSendHPSize();
        }

        public StringBuilder GetHtmlCanInfo()
        {
            return GetHTMLCanInfo();
        }

        /// <summary>
        /// 1 for the "CanUsbLib" driver, 0 for every other one.
        /// </summary>
        public int GetTypeOfDriver()
        {
            // Compares only the simple runtime type name, so a subclass under another name, or a
            // namespace difference, does not matter to the test; only that exact name yields 1.
            if (_canDriverPhy.GetType().Name == "CanUsbLib")
                return 1;
            return 0;
        }

        /// <summary>
        /// Bus state details come only from smart drivers.
        /// </summary>
        public bool HaveBusDetails()
        {
            // Also true for any driver class that implements ICanDriverPhySmart through
            // inheritance.
            return _canDriverPhy is ICanDriverPhySmart;
        }
        #endregion IPhysicalCANChannel

        /// <summary>
        /// Builds an HTML table with one label and one value cell per row, all written as th
        /// elements with the cell_left class. Numbers are formatted with
        /// CompasStaticVars.TheCultureInfo.
        /// </summary>
        public StringBuilder GetHTMLCanInfo()
        {
            StringBuilder sb = new StringBuilder("<table class=\"centered-table\">");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">To Send Message Queue Length</th>");
            lock (_theLowPrioritySendCanMsgQueue)
            {
                // Sums low and medium only; high-priority messages are not in this figure.
                sb.Append("<th class=\"cell_left\">" + (_theLowPrioritySendCanMsgQueue.Count + _theMediumPrioritySendCanMsgQueue.Count) + "</th>");
            }
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">Sent Msg</th>");
            // Shown as "driver / local". For example, "120 / 118" means the driver reports 120
            // sent and this class handed over 118. For a driver without statistics the left value
            // stays 0.
            sb.Append("<th class=\"cell_left\">" + _sentCounterDriver.ToString(CompasStaticVars.TheCultureInfo) + " / " + _sentCounterCompas.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">Received Msg</th>");
            sb.Append("<th class=\"cell_left\">" + _receivedCounterDriver.ToString(CompasStaticVars.TheCultureInfo) + " / " + _receivedCounterCompas.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">RX1OVR counter</th>");
            // The eight counter rows read the static struct, so they show whichever channel last
            // refreshed or reset it.
            sb.Append("<th class=\"cell_left\">" + _theEflgCounter.Rx1Ovr.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">RX0OVR counter</th>");
            sb.Append("<th class=\"cell_left\">" + _theEflgCounter.Rx0Ovr.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">TXB0 counter</th>");
            sb.Append("<th class=\"cell_left\">" + _theEflgCounter.Txb0.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">TXEP counter</th>");
            sb.Append("<th class=\"cell_left\">" + _theEflgCounter.Txep.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">RXEP counter</th>");
            sb.Append("<th class=\"cell_left\">" + _theEflgCounter.Rxep.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">TXWAR counter</th>");
            sb.Append("<th class=\"cell_left\">" + _theEflgCounter.Txwar.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">RXWAR counter</th>");
            sb.Append("<th class=\"cell_left\">" + _theEflgCounter.Rxwar.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<th class=\"cell_left\">EWARN counter</th>");
            sb.Append("<th class=\"cell_left\">" + _theEflgCounter.Ewarn.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
            sb.Append("</tr>");

            sb.Append("</table>");

            return (sb);
        }

        /// <summary>
        /// Set once in the constructor and used for debug logs, exception logs and CPU usage in
        /// ReadWriteCANMsgs.
        /// </summary>
        private readonly CompasGlobals _compasMonitoringGlobals;

        /// <summary>
        /// Creates one channel per driver and keeps only those whose Init returns true. A null
        /// entry fails Init and is dropped, and a null list gives an empty result with nothing
        /// logged.
        /// </summary>
        public static List<PhysicalCANChannel> DiscoverPhysicalCANChannels(CompasGlobals compasMonitoringGlobals, List<ICanDriverPhy> possibleCANDrivers)
        {
            List<PhysicalCANChannel> res = new List<PhysicalCANChannel>();

            if (possibleCANDrivers != null)
            {
                foreach (ICanDriverPhy can in possibleCANDrivers)
                {
                    PhysicalCANChannel can1 = new PhysicalCANChannel(compasMonitoringGlobals);
                    // Every candidate, kept or not, runs Init, and each Init resets the shared
                    // static error counters.
                    if (can1.Init(can))
                        res.Add(can1);
                }
                // The message is logged only when a list was given but none of its drivers
                // initialised.
                if (res.Count == 0)
                {
                    compasMonitoringGlobals.Debug.AddToListDebug("No physical CAN channels found");
                }
            }
            return (res);
        }
    }
}
