/*
 * Runs the controller's recurring work on named CxcHpThread workers and holds the methods those
 * workers call. Each worker property builds its CxcHpThread on first read, passing ListOfThreads,
 * the list that StopAllThreads and AppendToStringBuilder walk, along with a method, a period
 * number and a priority. ProcessScheduledTasks is the central pass. It refreshes the cached time,
 * then runs the fast, slow, CAN-node, data-record and event-posting checks in that order. It
 * writes each step's duration and peak into the Tick* fields of CompasGlobals. Separate workers
 * decode CAN traffic, poll Modbus and one-wire devices, and keep the Modbus TCP slave listening.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ZalmeMex.Can;
using ZalmeMex.ModbusDevice;
using ZalmeMex.TimeLib;
using ZalmeMex.Modbus.Device;
using ZalmeMex.Elements;
using ZalmeMex.Features.Platform;

namespace ZalmeMex.Monitoring
{
	public class CxcHpThreads
	{
		/// <summary>
		/// Shared state for every worker here: devices, CAN channels, debug log, and the Tick*
		/// timing fields that each check fills with a last duration and a peak.
		/// </summary>
		private readonly CompasGlobals _compasMonitoringGlobals;
		/// <summary>
		/// Handed to every CxcHpThread built by the properties below; StopAllThreads and
		/// AppendToStringBuilder go through it in list order.
		/// </summary>
		public List<CxcHpThread> ListOfThreads;
        /// <summary>
        /// Each of these fields stays null until its matching property is first read, and later
        /// reads return that same worker.
        /// </summary>
        private CxcHpThread _threadProcessScheduledTasks;
        private CxcHpThread _threadDecodeCanMsg;
		private CxcHpThread _threadWebServer;
	    private CxcHpThread _threadSnmpAgent;
		private CxcHpThread _threadModbusSlave;
		private CxcHpThread _threadModbusMaster;
		private CxcHpThread _threadAutomaticSaveFiles;
		private CxcHpThread _threadXmlPosting;
		private CxcHpThread _threadTelnetServer;
		private CxcHpThread _threadSendEmails;
		private CxcHpThread _threadOneWireDevice;
		private CxcHpThread _threadMqtt;
		/// <summary>
		/// Counts slow-refresh passes in CheckProcessSlowTasks; the one-wire controller is looked
		/// for on passes 10, 20, 30 and so on.
		/// </summary>
		private int _slowCounter;
        public bool KeepRunningModbusLoopMaster = true;

		// This is the socket that is waiting for connections
		private TcpListener _tcpListenerModbusSlave;

		// this flag is turned to false when the thread is told to shut down
		internal bool KeepRunningModbusSlave = true;

		// maintains a count value for each of the connections, so that the response packet shows "real" data.
		private int _counter;


		/// <summary>
		/// The list starts empty; workers appear only as their properties are read, so creation
		/// order follows the order of first reads.
		/// </summary>
		public CxcHpThreads(CompasGlobals compasGlobals)
		{
			ListOfThreads = new List<CxcHpThread>();
			_compasMonitoringGlobals = compasGlobals;
		}

        /// <summary>
        /// Stops all threads
        /// </summary>
		public void StopAllThreads()
        {
			// Stops the workers in list order, so only workers created through a property read (or
			// added to the public list) are stopped.
			foreach (var cxcHpThreadsItem in ListOfThreads)
			{
				cxcHpThreadsItem.Stop();
			}
		}

		/// <summary>
		/// Runs the handler of a web route of low priority (ContentMgr) on a thread of lowest
		/// priority.
		/// </summary>
		public void RunInLowestPriorityThread(ZalmeMex.Features.Content.ContentMgr.ProcessRequestDelegate del, ZalmeMex.Features.WebSrv.HttpReq httpReq)
		{
			// A new thread for every call, outside ListOfThreads, so StopAllThreads does not reach
			// it; as a background thread it does not keep the process alive on exit.
			var thread = new Thread(() => del(httpReq)) { Priority = ThreadPriority.Lowest, IsBackground = true, Name = "RunInLowestPriorityThread" };
			thread.Start();
		}

		/// <summary>
        /// Appends strB with the description of all threads
		/// </summary>
		/// <param name="strB"></param>
		public void AppendToStringBuilder(StringBuilder strB)
		{
			foreach (var cxcHpThreadsItem in ListOfThreads)
			{
				// One text line per worker, each ended with CRLF.
				strB.Append(cxcHpThreadsItem.AppendTextInfo() + "\r\n");
			}
		}

		private ZalmeMex.Features.Threads.CompasThreads _compasThreads;

		/// <summary>
		/// The thread manager of the Features files (CompasFeatureWithThread and the others reach
		/// it as CompasGlobals.Threads), made on first use.
		/// </summary>
		public ZalmeMex.Features.Threads.CompasThreads CompasThreads
		{
			// Built with the same globals on the first read; every later read returns the same
			// instance.
			get { return _compasThreads ?? (_compasThreads = new ZalmeMex.Features.Threads.CompasThreads(_compasMonitoringGlobals)); }
		}

		/// <summary>
		/// Goes through the CompasThreads property, so the first registration also creates that
		/// manager.
		/// </summary>
		public ZalmeMex.Features.Threads.CompasThread RegisterThread(string name, ThreadStart method, int periodMs, ThreadPriority threadPriority)
		{
			return CompasThreads.RegisterThread(name, method, periodMs, threadPriority);
		}

		public void RunInNormalPriorityThreadNonBlocking(ZalmeMex.Features.Threads.CompasThreads.FunctionToRun function, string functionName)
		{
			CompasThreads.RunInNormalPriorityThreadNonBlocking(function, functionName);
		}

		public StringBuilder GetTextThreads()
		{
			// This listing comes from the debug object, not from ListOfThreads.
			return _compasMonitoringGlobals.Debug.GetTextThreads();
		}

        public CxcHpThread ThreadProcessScheduledTasks
		{
			get
			{
                if (_threadProcessScheduledTasks == null)
				{
                    // The scheduler worker, at Normal priority with a period argument of 20;
                    // ProcessScheduledTasks below is its method.
                    _threadProcessScheduledTasks = new CxcHpThread(ListOfThreads, "ProcessScheduledTasks",ProcessScheduledTasks, 20, ThreadPriority.Normal);
				}
                return _threadProcessScheduledTasks;
			}
		}

        public CxcHpThread ThreadDecodeCanMsg
		{
			get
			{
                if (_threadDecodeCanMsg == null)
				{
                    // The CAN worker gets the smallest period argument here (10) and the only
                    // AboveNormal priority.
                    _threadDecodeCanMsg = new CxcHpThread(ListOfThreads, "Decode Can Msg", DecodeNewCanMsgAndSendNewMsg, 10, ThreadPriority.AboveNormal);
				}
                return _threadDecodeCanMsg;
			}
		}

        public CxcHpThread ThreadWebServer
        {
            get
            {
                if (_threadWebServer == null)
                {
                    _threadWebServer = new CxcHpThread(ListOfThreads, "Web Server", _compasMonitoringGlobals.Webserver.Activate, 100, ThreadPriority.BelowNormal);
                }
                return _threadWebServer;
            }
        }

	    public CxcHpThread ThreadSnmpAgent
	    {
	        get
	        {
	            if (_threadSnmpAgent == null)
	            {
                    // Like the Modbus slave below, this worker is given -1 instead of a repeating
                    // period.
                    _threadSnmpAgent = new CxcHpThread(ListOfThreads, "Snmp Agent", _compasMonitoringGlobals.Snmp.Init, -1, ThreadPriority.BelowNormal);
	            }
	            return _threadSnmpAgent;
	        }
	    }

	    public CxcHpThread ThreadModbusSlave
		{
			get
			{
				if (_threadModbusSlave == null)
				{
					// ModbusLoopSlave recovers from its own failures by calling itself again, so
					// the worker method may stay inside one long call.
					_threadModbusSlave = new CxcHpThread(ListOfThreads, "Modbus Slave", ModbusLoopSlave, -1, ThreadPriority.BelowNormal);
				}
				return _threadModbusSlave;
			}
		}

		/// <summary>
		/// The Telnet table dump (ServerTelnetD, port 4001); a bind failure is logged and retried after 5 s.
		/// </summary>
		public CxcHpThread ThreadTelnetServer
		{
			get
			{
				if (_threadTelnetServer == null)
				{
					_threadTelnetServer = new CxcHpThread(ListOfThreads, "Telnet Server", _compasMonitoringGlobals.TelnetServer.InitServer, 5000, ThreadPriority.BelowNormal);
				}
				return _threadTelnetServer;
			}
		}

		public CxcHpThread ThreadModbusMaster
		{
			get
			{
				if (_threadModbusMaster == null)
				{
					// Polls every RS-485 Modbus device through ModbusMasterProcess with a period
					// argument of 5000.
					_threadModbusMaster = new CxcHpThread(ListOfThreads, "Modbus Master", ModbusMasterProcess, 5000, ThreadPriority.BelowNormal);
				}
				return _threadModbusMaster;
			}
		}

		public CxcHpThread ThreadAutomaticSaveFiles
		{
			get
			{
				if (_threadAutomaticSaveFiles == null)
				{
					// Saving runs only as far as XMLGenerator judges necessary on each run.
					_threadAutomaticSaveFiles = new CxcHpThread(ListOfThreads, "Events Autosave", _compasMonitoringGlobals.XMLGenerator.SaveFilesIfNecessary, 1000, ThreadPriority.BelowNormal);
				}
				return _threadAutomaticSaveFiles;
			}
		}

		public CxcHpThread ThreadXmlPosting
		{
			get
			{
				if (_threadXmlPosting == null)
				{
					// Sends the buffers that CheckProcessEventPosting prepares on the scheduler
					// worker.
					_threadXmlPosting = new CxcHpThread(ListOfThreads, "XML Posting", _compasMonitoringGlobals.XmlEventPoster.PostIfNecessay, 1000, ThreadPriority.BelowNormal);
				}
				return _threadXmlPosting;
			}
		}

		public CxcHpThread ThreadSendEmails
		{
			get
			{
				if (_threadSendEmails == null)
				{
					// Mail sending has the lowest priority of all the workers set up here.
					_threadSendEmails = new CxcHpThread(ListOfThreads, "Email Sending", _compasMonitoringGlobals.MailerInfo.SendMailIfNecessary, 5000, ThreadPriority.Lowest);
				}
				return _threadSendEmails;
			}
		}

		public CxcHpThread ThreadOneWireDevice
		{
			get
			{
				if (_threadOneWireDevice == null)
				{
					// Polling does nothing until CheckProcessSlowTasks has created the one-wire
					// controller.
					_threadOneWireDevice = new CxcHpThread(ListOfThreads, "One Wire Device Polling", OneWireDevicesProcess, 5000, ThreadPriority.BelowNormal);
				}
				return _threadOneWireDevice;
			}
		}

		/// <summary>
		/// The MQTT link (CompasMqtt): one pass of its connection management each second.
		/// </summary>
		private CxcHpThread _threadLuaScripting;

		/// <summary>
		/// Runs the background Lua scripts (CompasGlobals.LuaScripting) each second, made on first
		/// read; nothing of the start reads it.
		/// </summary>
		public CxcHpThread ThreadLuaScripting
		{
			get
			{
				if (_threadLuaScripting == null)
				{
					_threadLuaScripting = new CxcHpThread(ListOfThreads, "Lua Scripting", _compasMonitoringGlobals.LuaScripting.RunBackgroundScripts, 1000, ThreadPriority.BelowNormal);
				}
				return _threadLuaScripting;
			}
		}

		public CxcHpThread ThreadMqtt
		{
			get
			{
				if (_threadMqtt == null)
				{
					// One pass of CompasMqtt.ThreadFunction per run, with a period argument of
					// 1000.
					_threadMqtt = new CxcHpThread(ListOfThreads, "MQTT", _compasMonitoringGlobals.CompasMqtt.ThreadFunction, 1000, ThreadPriority.BelowNormal);
				}
				return _threadMqtt;
			}
		}

		/// <summary>
		/// Process one wire devices
		/// </summary>
		public void OneWireDevicesProcess()
		{
			// The controller is null until CheckProcessSlowTasks finds its hardware id, so early
			// runs do nothing.
			if (_compasMonitoringGlobals.Devices.OneWireController != null)
			{
				_compasMonitoringGlobals.Devices.OneWireController.RefreshData();
			}
		}

		public void ModbusMasterProcess()
		{
			try
			{
					// One exception ends the whole pass: any devices after the failing one wait
					// for the next run.
					foreach (Rs485ModbusDevice modbusDevice in _compasMonitoringGlobals.Devices.DicoRs485ModbusDevice.Values)
                    { 
                        modbusDevice.RefreshData();
                    }
			}
			catch (Exception e)
			{
				// Logged, not rethrown, so the worker keeps running.
				_compasMonitoringGlobals.Debug.AddToListExceptions(e);
			}
		}

		public void ModbusLoopSlave()
		{
			try
			{
				// The port is CompasGlobals.ModbusPort, 502 by default (the standard Modbus TCP port);
				// binding on IPAddress.Any accepts connections on every interface.
				_tcpListenerModbusSlave = new TcpListener(IPAddress.Any, _compasMonitoringGlobals.ModbusPort); // Modbus TCP/IP Port
                // The slave is stored in the globals so that other code can reach it; Listen runs
                // on this worker's thread.
                _compasMonitoringGlobals.TheModbusSlave = new ModbusTcpSlave(_compasMonitoringGlobals, 1, _tcpListenerModbusSlave);
                _compasMonitoringGlobals.TheModbusSlave.Listen();
			}
			catch (Exception ex)
			{
				try
				{
					// If the listener constructor itself failed, the field still holds the
					// previous listener or null, and a failing Stop is caught just below.
					_tcpListenerModbusSlave.Stop();
				}
				catch
				{
					// Only this message is logged here; the original failure is logged below,
					// before the restart.
					_compasMonitoringGlobals.Debug.AddToListExceptions("Modbus Slave - Exception in stopping tcpListener");
				}
				// The loop restarts only while KeepRunningModbusSlave is still true, so shutdown
				// ends it by clearing that flag. Each restart, 5 s after the failure, calls this
				// method again on the same thread, building a fresh listener and slave, and each
				// failure adds one level of nesting.
				if (KeepRunningModbusSlave)
				{
					_compasMonitoringGlobals.Debug.AddToListExceptions("Modbus Slave - Restarting Thread/tcplister");
					_compasMonitoringGlobals.Debug.AddToListExceptions(ex);
					System.Threading.Thread.Sleep(5000);
					ModbusLoopSlave();
				}
			}
		}

        /// <summary>
        /// This thread reads incoming CAN messages and sends new ones
        /// </summary>
        public void DecodeNewCanMsgAndSendNewMsg()
        {
            // One time budget covers all the channels in this pass, not one budget per channel.
            int startTickLoop = Environment.TickCount;
            foreach (LogicalCANChannel canChannel in _compasMonitoringGlobals.CANChannels)
            {
                // Every channel gets at least this one read/write-and-drain pass, whatever the
                // time.
                DecodeNewCanMsgAndSendNewMsgOnce(canChannel);

                // The extra LSS pass happens only while under 2 ms have passed since the loop
                // began. Example: start 1000, now 1001 gives 1 < 2, true; at 1002 it is false, so
                // later channels get only their first pass.
                if (TimeLeftForCANMessageProcessing(startTickLoop) && canChannel.TimeToProcessLSSMessages())
                {
                    DecodeNewCanMsgAndSendNewMsgOnce(canChannel);  // give priority to the LSS messages 
                    // This loop has no time check, so a steady flow of high-priority messages can
                    // stretch the pass past the 2 ms budget.
                    while (canChannel.HighPriorityMessageToSend()) // always give priority to high priority messages
                    {
                        Thread.Sleep(1); // to let CPU read the message arrived
                        DecodeNewCanMsgAndSendNewMsgOnce(canChannel);
                    }
                }
            }
        }

	    public void DecodeNewCanMsgAndSendNewMsgOnce(LogicalCANChannel canChannel)
		{
			try
			{
	            // Reads and writes first, then processes every message now queued.
	            canChannel.ReadWriteCANMsgs();

			    while (canChannel.IsMessageReceived())
			    {
					// The inner try keeps one bad message from stopping the drain; the outer try
					// catches failures of ReadWriteCANMsgs and IsMessageReceived.
					try
					{
                        canChannel.ProcessCANMessage();
					}
					catch (Exception exception)
					{
						_compasMonitoringGlobals.Debug.AddToListExceptions(exception);
					}
			    }
			}
			catch (Exception exception)
			{
				_compasMonitoringGlobals.Debug.AddToListExceptions(exception);
			}
		}

        private bool TimeLeftForCANMessageProcessing(int startTickLoop)
        {
            // Int subtraction wraps the same way TickCount does, so the difference stays right
            // across the wrap from int.MaxValue to negative.
            return Environment.TickCount - startTickLoop < 2;
        }

		/// <summary>
		/// This thread perform all required actions that are not real time critical
		/// </summary>
		public void ProcessScheduledTasks()
		{
			// The cached time that the Features classes read (TimeMgr.CachedTickCount, CachedNow) moves on with each
			// pass, as the Features scheduler refreshes it before its functions run.
			Features.Time.TimeMgr.RefreshCachedEnvironment();

			// This condition resets Max values periodically
			if ((Environment.TickCount - _compasMonitoringGlobals.TickStartMax) > _compasMonitoringGlobals.TickDelayMax)
			{
				// Opens a new peak window. Example: if TickDelayMax were 60000 and TickStartMax
				// 10000, the peaks below reset once TickCount passes 70000.
				_compasMonitoringGlobals.TickStartMax = Environment.TickCount;
				_compasMonitoringGlobals.TickLoopThreadRedreshMax = 0;
				_compasMonitoringGlobals.TickAskCANOpenRefreshMax = 0;
				_compasMonitoringGlobals.TickCheckNodesMax = 0;
				_compasMonitoringGlobals.TickSlowRefreshMax = 0;
				_compasMonitoringGlobals.TickRecordsLastShiftSecondsMax = 0;
				_compasMonitoringGlobals.TickRecordsLastShiftMinutesMax = 0;
				_compasMonitoringGlobals.TickRecordsLastShiftHoursMax = 0;
				_compasMonitoringGlobals.TickRecordsLastShiftDaysMax = 0;
				_compasMonitoringGlobals.TickSendPostEventsMax = 0;
			}
			// The time between the start of the last pass and the start of this one, e.g. 5000
			// then 5020 gives 20.
			_compasMonitoringGlobals.TickLoopThreadRedresh = Environment.TickCount - _compasMonitoringGlobals.TickLoopThreadRedreshStart;
			_compasMonitoringGlobals.TickLoopThreadRedreshStart = Environment.TickCount;
			if (_compasMonitoringGlobals.TickLoopThreadRedresh > _compasMonitoringGlobals.TickLoopThreadRedreshMax)
			{
				_compasMonitoringGlobals.TickLoopThreadRedreshMax = _compasMonitoringGlobals.TickLoopThreadRedresh;
			}
		    try
		    {
		        // The order is fixed; an exception in one check skips the remaining checks for
		        // this pass and is only logged.
		        CheckProcessFastTasks();
                CheckProcessSlowTasks();
                CheckProcessManageCanDevices();
                CheckProcessDataRecords();
                CheckProcessEventPosting();
		    }
		    catch (Exception e)
		    {
		        _compasMonitoringGlobals.Debug.AddToListExceptions(e);
		    }
		}

		public void CheckProcessFastTasks()
		{
			// TickTemp is a shared scratch start time that each check overwrites before measuring
			// its own step.
			_compasMonitoringGlobals.TickTemp = Environment.TickCount;
			// Restarts the AskCanOpenRefresh wait on every pass, unconditionally.
			_compasMonitoringGlobals.WaitTicks.ResetAskCanOpenRefresh();
            // The LED and status update runs on every fifth pass: counter values 0, 5, 10 and so
            // on.
            if (_counter % 5 == 0)
            {
                _compasMonitoringGlobals.Site.ProxyS.SetLedAndStatus();
            }
            _counter++;
            // Timed together with the LED update; the result goes into TickAskCANOpenRefresh.
            RefreshCANChannelDevices();
			_compasMonitoringGlobals.TickAskCANOpenRefresh = Environment.TickCount - _compasMonitoringGlobals.TickTemp;
			if (_compasMonitoringGlobals.TickAskCANOpenRefresh > _compasMonitoringGlobals.TickAskCANOpenRefreshMax)
			{
				_compasMonitoringGlobals.TickAskCANOpenRefreshMax = _compasMonitoringGlobals.TickAskCANOpenRefresh;
			}
		}

		public void CheckProcessSlowTasks()
		{
			if (_compasMonitoringGlobals.WaitTicks.WaitSlowRefresh.TimeIsUp)
			{
				_compasMonitoringGlobals.TickTemp = Environment.TickCount;
				// The wait restarts at the start of the work, so the slow-refresh interval is
				// measured from start to start.
				_compasMonitoringGlobals.WaitTicks.ResetSlowRefresh();
				_slowCounter++;
				if (_compasMonitoringGlobals.MustStartNewInventory)
				{
					// The request is consumed once, and the inventory runs on channel 0 only. With
					// no channels, the index throws and the rest of this pass is skipped.
					_compasMonitoringGlobals.MustStartNewInventory = false;
					_compasMonitoringGlobals.CANChannels[0].StartNewInventory();
				}
				CheckForNewDiscoveredDevices();
				if (CompasStaticVars.CompasMode == CompasMode.PcEmulator)
				{
					// Emulation is refreshed only in PC emulator mode.
					_compasMonitoringGlobals.SiteEmulator.RefreshEmulation();
				}
				_compasMonitoringGlobals.Devices.ManageUnlinkNodes(true);
				_compasMonitoringGlobals.Parts.ManageUnlinkedParts();
				_compasMonitoringGlobals.Site.RecursiveRefreshSlow();
				// following lines order should be preserved
				if (_compasMonitoringGlobals.Snmp.AuthenticationFailure)
				{
					// The flag is cleared only after the trap call returns, so a trap that throws
					// leaves the flag set for the next slow pass.
					_compasMonitoringGlobals.Snmp.SendTrapAuthenticationfailure();
					_compasMonitoringGlobals.Snmp.AuthenticationFailure = false;
				}
				//Creation required for OneWire : try until we find one wire controller hardware id and then create the controller...
				if (0 == _slowCounter % 10)
				{
					if (null == _compasMonitoringGlobals.Devices.OneWireController)
					{
						Int32 oneWireControllerHardwareId = ZalmeMex.OneWire.OneWireController.ControllerHardwareComId;
						// An id of 0 means no controller has been found yet, so the check repeats
						// on the next tenth pass.
						if (0 != oneWireControllerHardwareId)
						{
							_compasMonitoringGlobals.Devices.OneWireController = new ZalmeMex.OneWire.OneWireController(oneWireControllerHardwareId, _compasMonitoringGlobals);
							// Once the controller is set, the null check above prevents a second
							// one from being created.
							_compasMonitoringGlobals.Devices.Manage(_compasMonitoringGlobals.Devices.OneWireController);
						}
					}
				}
				_compasMonitoringGlobals.TickSlowRefresh = Environment.TickCount - _compasMonitoringGlobals.TickTemp;
				if (_compasMonitoringGlobals.TickSlowRefresh > _compasMonitoringGlobals.TickSlowRefreshMax)
				{
					_compasMonitoringGlobals.TickSlowRefreshMax = _compasMonitoringGlobals.TickSlowRefresh;
				}
			}
		}

		public void CheckProcessManageCanDevices()
		{
			if (_compasMonitoringGlobals.WaitTicks.WaitCheckNodes.TimeIsUp)
			{
				_compasMonitoringGlobals.TickTemp = Environment.TickCount;
				_compasMonitoringGlobals.WaitTicks.ResetCheckNodes();
				ManageCANDevices();
				_compasMonitoringGlobals.TickCheckNodes = Environment.TickCount - _compasMonitoringGlobals.TickTemp;
				if (_compasMonitoringGlobals.TickCheckNodes > _compasMonitoringGlobals.TickCheckNodesMax)
				{
					_compasMonitoringGlobals.TickCheckNodesMax = _compasMonitoringGlobals.TickCheckNodes;
				}
			}
		}


        public void CheckProcessDataRecords()
        {
            // Records shift every second
            if ((DateTime.Now - _compasMonitoringGlobals.RecordsLastShiftSeconds).TotalSeconds >= 1)
            {
                _compasMonitoringGlobals.TickTemp = Environment.TickCount;
                // The stamp is taken before shifting, so time spent shifting does not push back
                // the next shift.
                _compasMonitoringGlobals.RecordsLastShiftSeconds = DateTime.Now; // No need for lock
                foreach (ElementDataRecord eclElementDataRecord in _compasMonitoringGlobals.ElementDataRecords)
                {
                    eclElementDataRecord.ShiftSeconds();
                }
                _compasMonitoringGlobals.TickRecordsLastShiftSeconds = Environment.TickCount - _compasMonitoringGlobals.TickTemp;
                if (_compasMonitoringGlobals.TickRecordsLastShiftSeconds > _compasMonitoringGlobals.TickRecordsLastShiftSecondsMax)
                {
                    _compasMonitoringGlobals.TickRecordsLastShiftSecondsMax = _compasMonitoringGlobals.TickRecordsLastShiftSeconds;
                }
            }

            // Records shift every minute
            if (DateTime.Now.Minute != _compasMonitoringGlobals.RecordsLastShiftMinutes.Minute)
            {
                _compasMonitoringGlobals.TickTemp = Environment.TickCount;
                _compasMonitoringGlobals.RecordsLastShiftMinutes = DateTime.Now; // No need for lock
                foreach (ElementDataRecord eclElementDataRecord in _compasMonitoringGlobals.ElementDataRecords)
                {
                    // Each record gets the same new stamp, so all records agree on the minute they
                    // moved into.
                    eclElementDataRecord.ShiftMinutes(_compasMonitoringGlobals.RecordsLastShiftMinutes);
                }
                _compasMonitoringGlobals.TickRecordsLastShiftMinutes = Environment.TickCount - _compasMonitoringGlobals.TickTemp;
                if (_compasMonitoringGlobals.TickRecordsLastShiftMinutes > _compasMonitoringGlobals.TickRecordsLastShiftMinutesMax)
                {
                    _compasMonitoringGlobals.TickRecordsLastShiftMinutesMax = _compasMonitoringGlobals.TickRecordsLastShiftMinutes;
                }
            }

            // Records shift hours
            if (DateTime.Now.Hour != _compasMonitoringGlobals.RecordsLastShiftHours.Hour)
            {
                _compasMonitoringGlobals.TickTemp = Environment.TickCount;
                _compasMonitoringGlobals.RecordsLastShiftHours = DateTime.Now; // No need for lock
                foreach (ElementDataRecord eclElementDataRecord in _compasMonitoringGlobals.ElementDataRecords)
                {
                    eclElementDataRecord.ShiftHours(_compasMonitoringGlobals.RecordsLastShiftHours);
                }
                _compasMonitoringGlobals.TickRecordsLastShiftHours = Environment.TickCount - _compasMonitoringGlobals.TickTemp;
                if (_compasMonitoringGlobals.TickRecordsLastShiftHours > _compasMonitoringGlobals.TickRecordsLastShiftHoursMax)
                {
                    _compasMonitoringGlobals.TickRecordsLastShiftHoursMax = _compasMonitoringGlobals.TickRecordsLastShiftHours;
                }
                // Counts hour changes; an AutoArchivePeriodInHour of 0 or less turns archiving
                // off.
                _compasMonitoringGlobals.AutoArchivePeriodInHourCounter++;
                if (_compasMonitoringGlobals.AutoArchivePeriodInHour > 0 && _compasMonitoringGlobals.AutoArchivePeriodInHourCounter >= _compasMonitoringGlobals.AutoArchivePeriodInHour)
                {
                    _compasMonitoringGlobals.XMLGenerator.ArchiveRecords();
                }
            }

            // Records shift every day
            if (DateTime.Now.Day != _compasMonitoringGlobals.RecordsLastShiftDays.Day)
            {
                _compasMonitoringGlobals.TickTemp = Environment.TickCount;
                _compasMonitoringGlobals.RecordsLastShiftDays = DateTime.Now; // No need for lock
                foreach (ElementDataRecord eclElementDataRecord in _compasMonitoringGlobals.ElementDataRecords)
                {
                    eclElementDataRecord.ShiftDays(_compasMonitoringGlobals.RecordsLastShiftDays);
                }
                _compasMonitoringGlobals.TickRecordsLastShiftDays = Environment.TickCount - _compasMonitoringGlobals.TickTemp;
                if (_compasMonitoringGlobals.TickRecordsLastShiftDays > _compasMonitoringGlobals.TickRecordsLastShiftDaysMax)
                {
                    _compasMonitoringGlobals.TickRecordsLastShiftDaysMax = _compasMonitoringGlobals.TickRecordsLastShiftDays;
                }
                // The daily save is skipped in emulator mode; a failure is logged without undoing
                // the shift already done.
                if (CompasStaticVars.CompasMode != CompasMode.PcEmulator)
                {
                    try
                    {
                        _compasMonitoringGlobals.XMLGenerator.SaveRecords("", true);
                    }
                    catch (Exception exception)
                    {
                        _compasMonitoringGlobals.Debug.AddToListExceptions(exception);
                    }


                }
            }
        }

        public void CheckProcessEventPosting()
        {
            if (_compasMonitoringGlobals.WaitTicks.WaitSendPostEvents.TimeIsUp)
            {
                // This runs before TickTemp is set, so its time is not counted in
                // TickSendPostEvents.
                _compasMonitoringGlobals.Devices.DiscoverPointers();
                _compasMonitoringGlobals.TickTemp = Environment.TickCount;
				_compasMonitoringGlobals.WaitTicks.ResetSendPostEvents();
				// Only prepares the byte buffers; the XML Posting worker does the sending.
				_compasMonitoringGlobals.XmlEventPoster.PrepareNextPostIfNecessary();
				_compasMonitoringGlobals.TickSendPostEvents = Environment.TickCount - _compasMonitoringGlobals.TickTemp;
                if (_compasMonitoringGlobals.TickSendPostEvents > _compasMonitoringGlobals.TickSendPostEventsMax)
                {
                    _compasMonitoringGlobals.TickSendPostEventsMax = _compasMonitoringGlobals.TickSendPostEvents;
                }
            }
        }

		public void RefreshCANChannelDevices()
		{
			foreach (LogicalCANChannel canChannel in _compasMonitoringGlobals.CANChannels)
			{
				// Channels still discovering devices are not asked for refreshes in this pass.
				if (!canChannel.IsDiscoveringDevices())
				{
					canChannel.AskNecessaryRefreshs();
				}
			}
		}

		public void ManageCANDevices()
		{
            foreach (LogicalCANChannel canChannel in _compasMonitoringGlobals.CANChannels)
			{
			    // Runs only when WaitCheckNodes has expired, through CheckProcessManageCanDevices.
			    canChannel.ManageDevices();
			}
		}

		public void CheckForNewDiscoveredDevices()
		{
			foreach (LogicalCANChannel canChannel in _compasMonitoringGlobals.CANChannels)
			{
			    // Called from the slow pass for each channel, after any inventory request is
			    // handled.
			    canChannel.CheckForNewDiscoveredDevices();
			}
		}

		public void StartCanDeviceDiscovery()
		{
			foreach (LogicalCANChannel canChannel in _compasMonitoringGlobals.CANChannels)
			{
			    // Starts discovery on all channels, which makes RefreshCANChannelDevices skip them
			    // while it lasts.
			    canChannel.StartDeviceDiscovery();
			}
		}


	}
}
