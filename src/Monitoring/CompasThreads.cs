using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZalmeMex.Can;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.EthernetDevices;
using ZalmeMex.Modbus.Device;
using ZalmeMex.Devices.Rs485.Gemprox;
using System.Diagnostics;

namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// List of monitoring threads
    /// </summary>
    public class CompasThreads
    {
        /// <summary>
        /// The monitor globals
        /// </summary>
        private readonly CompasGlobals _compasMonitoringGlobals;

        private readonly List<CompasThread> _listOfThreads;



        /// <summary>
        /// Thread to process scheduled tasks
        /// </summary>
        private CompasThread _threadProcessScheduledTasks;

        /// <summary>
        /// Thread to decode changes of the can bus
        /// </summary>
        private CompasThread _threadDecodeCanMsg;

        /// <summary>
        /// Thread for handling web requests
        /// </summary>
        private CompasThread _threadWebServer;

        /// <summary>
        /// Thread for handling snmp request
        /// </summary>
        private CompasThread _threadSnmpAgent;

        /// <summary>
        /// Thread for handling modbus slave requests
        /// </summary>
        private CompasThread _threadModbusSlave;

        /// <summary>
        /// Thread for handling modbus master requests
        /// </summary>
        private CompasThread _threadSerialMaster;

        /// <summary>
        /// Thread for handling ethernet modbus master requests
        /// </summary>
        private CompasThread _threadEthModbusDevice;

        /// <summary>
        /// Thread for handling one wire modbus devices
        /// </summary>
        private CompasThread _threadOneWireDevice;

        /// <summary>
        /// Thread for automatic saving files
        /// </summary>
        private CompasThread _threadAutomaticSaveFiles;

        /// <summary>
        /// Thread for sending xml post messages
        /// </summary>
        private CompasThread _threadXmlPosting;

        /// <summary>
        /// Thread for sending emails
        /// </summary>
        private CompasThread _threadSendEmails;

        /// <summary>
        /// Thread for background scripts
        /// </summary>
        private CompasThread _threadLuaScriting;

        /// <summary>
        /// Thread for mqtt
        /// </summary>
        private CompasThread _threadMqtt;

        /// <summary>
        /// Counter of serial master threads processings
        /// </summary>
        private int _countSerialMaster;

        private TcpListenerExtended _tcpListenerModbusSlave;

        internal bool KeepRunningModbusSlave;


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CompasThreads" /> class.
        /// </summary>
        /// <param name="compasGlobals">Global compas structure</param>
        public CompasThreads(CompasGlobals compasGlobals)
        {
            _listOfThreads = new List<CompasThread>();
            _compasMonitoringGlobals = compasGlobals;
        }
        #endregion

        /// <summary>
        /// Stops all threads.
        /// </summary>
        public void StopAllThreads()
        {
            foreach (var thread in _listOfThreads)
            {
                thread.Stop();
            }
        }

        /// <summary>
        /// Appends the info.
        /// </summary>
        /// <param name="strB">The string builder.</param>
        public void AppendToStringBuilder(StringBuilder strB)
        {
            foreach (var thread in _listOfThreads)
            {
                strB.Append(thread.AppendTextInfo() + "\r\n");
            }
        }



        /// <summary>
        /// Gets the thread process scheduled tasks.
        /// </summary>
        /// <value>
        /// The thread process scheduled tasks.
        /// </value>
        public CompasThread ThreadProcessScheduledTasks
        {
            // Each thread is created on first access and registered then, so a thread never
            // accessed does not appear in StopAllThreads or the status text.
            get { return _threadProcessScheduledTasks ?? (_threadProcessScheduledTasks = new CompasThread(_listOfThreads, "ProcessScheduledTasks", _compasMonitoringGlobals.ScheduledFunctions.ProcessScheduledTasks, 20, ThreadPriority.Normal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread decode can MSG.
        /// </summary>
        /// <value>
        /// The thread decode can MSG.
        /// </value>
        public CompasThread ThreadDecodeCanMsg
        {
            get
            {
                int value = 10;
                // In PC mode the CAN thread sleeps 1 ms between cycles instead of 10 ms.
                if (CompasStaticVars.CompasMode == CompasMode.Pc)
                {
                    value = 1;
                }
                return _threadDecodeCanMsg ?? ( _threadDecodeCanMsg = new CompasThread(_listOfThreads, "Decode Can Msg", DecodeNewCanMsgAndSendNewMsg, value, ThreadPriority.AboveNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions) );
            }
        }

        /// <summary>
        /// Gets the thread web server.
        /// </summary>
        /// <value>
        /// The thread web server.
        /// </value>
        public CompasThread ThreadWebServer
        {
            get { return _threadWebServer ?? (_threadWebServer = new CompasThread(_listOfThreads, "Web Server", _compasMonitoringGlobals.Webserver.Activate, 100, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread snmp agent.
        /// </summary>
        /// <value>
        /// The thread snmp agent.
        /// </value>
        public CompasThread ThreadSnmpAgent
        {
            // Period -1: Snmp.Init runs once on its own thread.
            get { return _threadSnmpAgent ?? (_threadSnmpAgent = new CompasThread(_listOfThreads, "Snmp Agent", _compasMonitoringGlobals.Snmp.Init, -1, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread modbus slave.
        /// </summary>
        /// <value>
        /// The thread modbus slave.
        /// </value>
        public CompasThread ThreadModbusSlave
        {
            // Period -1: ModbusLoopSlave runs once and loops on KeepRunningModbusSlave itself.
            get { return _threadModbusSlave ?? (_threadModbusSlave = new CompasThread(_listOfThreads, "Modbus Slave", ModbusLoopSlave, -1, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread serial master.
        /// </summary>
        /// <value>
        /// The thread serial master.
        /// </value>
        public CompasThread ThreadSerialMaster
        {
            // With a 1000 ms period, the every-fifth-call check in SerialMasterProcess gives
            // roughly five-second RS485 and Modbus refreshes.
            get { return _threadSerialMaster ?? (_threadSerialMaster = new CompasThread(_listOfThreads, "SerialMaster", SerialMasterProcess, 1000, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread ethernet modbus master.
        /// </summary>
        /// <value>
        /// The thread ethernet modbus master.
        /// </value>
        public CompasThread ThreadEthModbusDevice
        {
            get { return _threadEthModbusDevice ?? (_threadEthModbusDevice = new CompasThread(_listOfThreads, "Ethernet Modbus Device Polling", EthernetModbusDevicesProcess, 5000, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread for one wire devices.
        /// </summary>
        /// <value>
        /// The thread for one wire devices.
        /// </value>
        public CompasThread ThreadOneWireDevice
        {
            get { return _threadOneWireDevice ?? (_threadOneWireDevice = new CompasThread(_listOfThreads, "One Wire Device Polling", OneWireDevicesProcess, 5000, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread automatic save files.
        /// </summary>
        /// <value>
        /// The thread automatic save files.
        /// </value>
        public CompasThread ThreadAutomaticSaveFiles
        {
            get { return _threadAutomaticSaveFiles ?? (_threadAutomaticSaveFiles = new CompasThread(_listOfThreads, "Events Autosave", SaveNecessaryFiles, 1000, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Saves the necessary files.
        /// </summary>
        public void SaveNecessaryFiles()
        {
            _compasMonitoringGlobals.XMLGenerator.SaveFilesIfNecessary();
            // An exception in one record's flash write is logged and the other records still run.
            for (int i = 0; i < _compasMonitoringGlobals.ElementDataRecords.Count; i++)
            {
                ElementDataRecord edr = _compasMonitoringGlobals.ElementDataRecords[i];
                if (edr.DeltaDataRecord != null)
                {
                    try
                    {
                        edr.DeltaDataRecord.ManageFlashWrite();
                    }
                    catch (Exception e)
                    {
                        _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the thread xml posting.
        /// </summary>
        /// <value>
        /// The thread xml posting.
        /// </value>
        public CompasThread ThreadXmlPosting
        {
            get { return _threadXmlPosting ?? (_threadXmlPosting = new CompasThread(_listOfThreads, "XML Posting", _compasMonitoringGlobals.XmlEventPoster.PostIfNecessary, 1500, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread send emails.
        /// </summary>
        /// <value>
        /// The thread for email sending.
        /// </value>
        public CompasThread ThreadSendEmails
        {
            get { return _threadSendEmails ?? (_threadSendEmails = new CompasThread(_listOfThreads, "Email Sending", _compasMonitoringGlobals.MailerInfo.SendMailIfNecessary, 5000, ThreadPriority.Lowest, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread lua scripting.
        /// </summary>
        /// <value>
        /// The thread lua scripting.
        /// </value>
        public CompasThread ThreadLuaScripting
        {
            get { return _threadLuaScriting ?? (_threadLuaScriting = new CompasThread(_listOfThreads, "Lua Scripting", _compasMonitoringGlobals.CompasScripting.RunBackgroundScripts, 1000, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Gets the thread mqtt.
        /// </summary>
        /// <value>
        /// The thread mqtt.
        /// </value>
        public CompasThread ThreadMqtt
        {
            // Period -1: the MQTT loop runs once and manages its own looping.
            get { return _threadMqtt ?? (_threadMqtt = new CompasThread(_listOfThreads, "MQTT", _compasMonitoringGlobals.CompasMqtt.MqttThreadLoop, -1, ThreadPriority.BelowNormal, _compasMonitoringGlobals.Debug.DebugStringsExceptions)); }
        }

        /// <summary>
        /// Processes  SimpliCITI modbus serial device and Gemplus Block protocol devices
        /// </summary>
        public void SerialMasterProcess()
        {
            // Counts calls so that only every fifth call polls the RS485 and Modbus serial
            // devices; the Gemplus check runs on every call.
            _countSerialMaster++;
            if (_countSerialMaster % 5 == 0)
            {
                // toutes les 5 secondes on regarde les devices SimpliCITI
                lock (_compasMonitoringGlobals.Devices.DicoRs485SerialDevice)
                {
                    foreach (var key in _compasMonitoringGlobals.Devices.DicoRs485SerialDevice)
                    {
                        key.RefreshData();
                    }
                }

                if (_compasMonitoringGlobals.Devices.ModbusSerialDriver != null)
                {
                    _compasMonitoringGlobals.Devices.ModbusSerialDriver.AskNecessaryRefreshs();
                }
            }
            if (GemplusBlockProtocolOverSerial.IsGemplusBlockProtocolDriverCreated())
            {
                GemplusBlockProtocolOverSerial gemplusBlockProtocolDriver = GemplusBlockProtocolOverSerial.GetGemplusBlockProtocolDriver(_compasMonitoringGlobals); 
                gemplusBlockProtocolDriver.GetFirstAddressForAll();
            }
        }

        /// <summary>
        /// Process modbus ethernet device 
        /// </summary>
        private void EthernetModbusDevicesProcess()
        {
            // Device polling happens while holding the collection lock, so a slow device delays
            // changes to the collection.
            lock (_compasMonitoringGlobals.Devices.DicoModbusEthDevice)
            {
                foreach (EthernetModbusDevice device in _compasMonitoringGlobals.Devices.DicoModbusEthDevice)
                {
                    device.RefreshData();
                }
            }
        }

        /// <summary>
        /// Process one wire devices
        /// </summary>
        public void OneWireDevicesProcess()
        {
            if (_compasMonitoringGlobals.Devices.OneWireController != null)
            {
                _compasMonitoringGlobals.Devices.OneWireController.RefreshData();
            }
        }

        /// <summary>
        /// Stops the modbus trhead if started
        /// </summary>
        public void StopModbusIfStarted()
        {
            if (KeepRunningModbusSlave)
            {
                try
                {
                    // The flag is cleared before stopping the listener so ModbusLoopSlave does not
                    // create a new listener when the old one fails.
                    KeepRunningModbusSlave = false;
                    ThreadModbusSlave.Stop();
                    if (_tcpListenerModbusSlave != null)
                    {
                        try
                        {
                            // Shutdown may throw when the socket is not connected; that is ignored
                            // so Stop still runs.
                            _tcpListenerModbusSlave.Server.Shutdown(SocketShutdown.Both);
                        }
                        catch (Exception)
                        {
                            
                        }
                        _tcpListenerModbusSlave.Stop();
                    }
                }
                catch (Exception e)
                {
                    _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddString("Modbus Slave - Exception in stopping tcpListener :" + e.ToString());
                }
                try
                {
                    // ModbusLoopSlave may be blocked in Listen or Sleep, so the thread is also
                    // aborted.
                    _compasMonitoringGlobals.Threads.ThreadModbusSlave.ForceStop();
                }
                catch (Exception)
                {
                }
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddString("Modbus Slave - Stopped");
            }
            else
            {
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddString("Modbus Slave - Not Running");
            }
        }

        /// <summary>
        /// Starts the modbus thread if not started
        /// </summary>
        public void StartModbusIfNotStarted()
        {
            // The flag is set before starting so ModbusLoopSlave's while condition is true on
            // entry.
            if ((ThreadModbusSlave != null)  && (!KeepRunningModbusSlave))
            {
                KeepRunningModbusSlave = true;
                _compasMonitoringGlobals.Debug.DebugStrings.AddString("Starting Modbus Slave Agent", true);
                ThreadModbusSlave.Start();
            }
        }

        /// <summary>
        /// Just Waits for clients
        /// </summary>
        private void ModbusLoopSlave()
        {
            while (KeepRunningModbusSlave)
            {
                // A listener is created when there is no slave, no listener or an inactive one; on
                // failure it is retried on the next pass with no delay.
                if ((_compasMonitoringGlobals.TheModbusSlave == null) || (_tcpListenerModbusSlave == null) || (_tcpListenerModbusSlave.Active == false))
                {
                    try
                    {
                        _tcpListenerModbusSlave = new TcpListenerExtended(IPAddress.Any, _compasMonitoringGlobals.ModbusPort);
                        _compasMonitoringGlobals.TheModbusSlave = new ModbusTcpSlave(_compasMonitoringGlobals, 1, _tcpListenerModbusSlave);
                        _compasMonitoringGlobals.TheModbusSlave.Listen();
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            if (_tcpListenerModbusSlave != null) _tcpListenerModbusSlave.Stop();
                        }
                        catch
                        {
                            _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddString("Modbus Slave - Exception in stopping tcpListener");
                        }
                        _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddString("Modbus Slave - Restarting Thread/tcplister");
                        _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(e);
                    }
                }
                else
                {
                    // While the listener is active the loop just checks every five seconds.
                    System.Threading.Thread.Sleep(5000);
                }
            }
        }

        /// <summary>
        /// Determines whether [is left time for can message processing].
        /// </summary>
        /// <param name="startTickLoop">The start tick loop.</param>
        /// <returns>
        ///   <c>true</c> if [is left time for can message processing] [the specified start tick loop]; otherwise, <c>false</c>.
        /// </returns>
        private bool TimeLeftForCANMessageProcessing(int startTickLoop)
        {
            // Extra CAN passes are only made within 2 ms of the cycle start.
            const int maximumMsForCanMessageProcessing = 2;
            int nowTick = Environment.TickCount;
            // Subtracting tick values keeps the difference correct when TickCount wraps past
            // int.MaxValue.
            return nowTick - startTickLoop < maximumMsForCanMessageProcessing;
        }

        /// <summary>
        /// Decodes the new can MSG and send new MSG.
        /// </summary>
        public void DecodeNewCanMsgAndSendNewMsg()
        {
            CompasStaticVars.RefreshCachedEnvironment();
            // Taken after the refresh; TimeLeftForCANMessageProcessing compares it with the live
            // Environment.TickCount.
            int nowTick = CompasStaticVars.CachedTickCount;
            DecodeNewCanMsgAndSendNewMsgOnce(_compasMonitoringGlobals.CANChannel);
            if (_compasMonitoringGlobals.CANChannel.TimeToProcessLssMessages())
            {
                if (TimeLeftForCANMessageProcessing(nowTick))
                {
                    DecodeNewCanMsgAndSendNewMsgOnce(_compasMonitoringGlobals.CANChannel);
                    // Up to 3 more passes, each after a 1 ms sleep, while high-priority messages
                    // are waiting.
                    int rateLimiter  = 3;
                    while(_compasMonitoringGlobals.CANChannel.HighPriorityMessageToSend() && rateLimiter > 0)  // try to fit with the production since we have a lot of LSS messages to send. limited to 3 times
                    {
                        Thread.Sleep(1);
                        rateLimiter--;
                        DecodeNewCanMsgAndSendNewMsgOnce(_compasMonitoringGlobals.CANChannel);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the new can MSG and send new MSG.
        /// </summary>
        private void DecodeNewCanMsgAndSendNewMsgOnce(LogicalCANChannel canChannel)
        {
            try
            {
                canChannel.ReadWriteCANMsgs();
                // Reads all received messages; one failing message is logged and the rest are
                // still handled.
                while (canChannel.IsMessageReceived())
                {
                    try
                    {
                        canChannel.ProcessCANMessage();
                    }
                    catch (Exception e)
                    {
                        _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(e);
                    }
                }
            }
            catch (Exception e)
            {
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(e);
            }
        }
    }
}
