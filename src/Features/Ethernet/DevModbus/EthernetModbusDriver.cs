/*
 * Shares one Modbus TCP connection per IP address and port among the devices that register on it.
 * The static registry hands out the existing driver for a known endpoint, so each endpoint has at
 * most one driver. ForceNecessaryRefresh is the polling pass: it connects on demand, reads each
 * register table that asks for a refresh, and stores the result in that table. On failure it
 * records the error and may drop the connection. _tcpClient and ModbusMaster are set and cleared
 * together, and the write and direct-read methods need a live ModbusMaster, which is null until
 * CheckConnection or ModbusInitConnection succeeds.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using ZalmeMex.Modbus;
using ZalmeMex.Modbus.Device;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.ModbusMaster;

namespace ZalmeMex.Features.Ethernet.DevModbus
{
    public class EthernetModbusDriver : IModbusDriver
    {
        /// <summary>
        /// Registry of every driver built; both the search in GetOrCreate and the insertion in the
        /// constructor lock on this list.
        /// </summary>
        private static readonly List<EthernetModbusDriver> EthModbuDrivers = new List<EthernetModbusDriver>();
        public CircularLog Logger;

        private int _readTimeOutMs = 1000;
        private int _writeTimeOutMs = 1000;

        public string IpAddress { get; private set; }
        public uint Port { get; private set; }

        private TcpClient _tcpClient;
        public ModbusIpMaster ModbusMaster;

        protected bool ModbusDisconnected;
        private bool _isBusy;
        private readonly List<IModbusDevice> _dicoModbusDevices = new List<IModbusDevice>();
        private int maxReadTime;

        public static EthernetModbusDriver GetOrCreate(string ipAddress, uint port, CircularLog logger)
        {
            lock (EthModbuDrivers)
            {
                foreach (var modbusDriver in EthModbuDrivers)
                {
                    if (modbusDriver.IpAddress == ipAddress && modbusDriver.Port == port) return modbusDriver;
                }
                return new EthernetModbusDriver(ipAddress, port, logger);
            }
        }

        /// <summary>
        /// The values only reach the socket in ModbusInitConnection, so new timeouts apply from the
        /// next connection onward.
        /// </summary>
        public void SetTimeouts(int readTimeOutMs, int writeTimeoutMs)
        {
            _readTimeOutMs = readTimeOutMs;
            _writeTimeOutMs = writeTimeoutMs;
        }

        private EthernetModbusDriver(string ipAddress, uint port, CircularLog logger)
        {
            Logger = logger;
            IpAddress = ipAddress;
            Port = port;
            // Locking again here is allowed because GetOrCreate already holds this monitor on the
            // same thread, and C# locks can be re-entered by the thread that holds them.
            lock (EthModbuDrivers)
            {
                EthModbuDrivers.Add(this);
            }
        }

        public string DriverKey()
        {
            return IpAddress + ":" + Port;
        }

        /// <summary>
        /// After this, IsConnected is false, so the next CheckConnection opens a fresh connection.
        /// </summary>
        public void ModbusForceDisconnection()
        {
            Logger.Notice("Forcing Modbus Disconnection on " + DriverKey());
            ModbusDisconnected = true;

            if (ModbusMaster != null || _tcpClient != null)
            {
                ModbusCloseConnection();
            }
        }

        public List<IModbusDevice> ListModbusDevices
        {
            get { return _dicoModbusDevices; }
        }

        /// <summary>
        /// Returns the driver so calls can be chained; adding a device already in the list does
        /// nothing.
        /// </summary>
        public IModbusDriver AddModbusDeviceToDriver(IModbusDevice modbusDeviceToAdd)
        {
            if (!_dicoModbusDevices.Contains(modbusDeviceToAdd))
            {
                _dicoModbusDevices.Add(modbusDeviceToAdd);
            }

            return this;
        }

        public void RemoveModbusDeviceFromDriver(IModbusDevice modbusDeviceToRemove)
        {
            if (_dicoModbusDevices.Contains(modbusDeviceToRemove))
            {
                _dicoModbusDevices.Remove(modbusDeviceToRemove);
            }
        }

        /// <summary>
        /// The polling pass. It returns at once for "EMU" addresses, when no device is registered,
        /// or when no connection can be made.
        /// </summary>
        public void ForceNecessaryRefresh()
        {
            if (IpAddress.StartsWith("EMU"))
            {
                return;
            }
            if (_dicoModbusDevices.Count == 0) return;
            if (!CheckConnection()) return;

            // Kept true for the whole pass so IsDriverBusy reports the driver as occupied while
            // reads are running.
            _isBusy = true;
            lock (_dicoModbusDevices)
            {
                // Iterates over a copy, so changes to the device list during the pass cannot break
                // the enumeration.
                foreach (var modbusDevice in _dicoModbusDevices.ToArray())
                {
                    foreach (var modbusTable in modbusDevice.RegisterTables)
                    {
                        if (modbusTable.NeedRefresh())
                        {
                            try
                            {
                                modbusDevice.ResetTickLastRequest();
                                ushort[] data;
                                if (modbusTable is ModbusHoldingRegTable)
                                {
                                    if (Logger.IsFullDebug) Logger.Debug("Read HoldingReg " + modbusTable.DeviceAddress + " at " + modbusTable.StartAddress + " length: " + modbusTable.Size);
                                    
                                    // Int subtraction of two tick counts still gives the right
                                    // span across wraparound: a start of 1000 and an end of 1250
                                    // give 250 ms, and maxReadTime keeps the largest span seen.
                                    int startTimeInMs = Environment.TickCount;
                                    data = ModbusMaster.ReadHoldingRegisters(modbusTable.DeviceAddress, modbusTable.StartAddress, (ushort)modbusTable.Size);
                                    int readTime = Environment.TickCount - startTimeInMs;
                                    if (readTime > maxReadTime)
                                    {
                                        maxReadTime = readTime;
                                    }
                                    if (Logger.IsFullDebug) Logger.Debug("Last read took " + readTime + "ms    Max(" + maxReadTime + ")");
                                    
                                }
                                else if (modbusTable is ModbusInputRegTable)
                                {
                                    if (Logger.IsFullDebug) Logger.Debug("Read InputReg " + modbusTable.DeviceAddress + " at " + modbusTable.StartAddress + " length: " + modbusTable.Size);
                                    data = ModbusMaster.ReadInputRegisters(modbusTable.DeviceAddress, modbusTable.StartAddress, (ushort)modbusTable.Size);
                                }
                                else
                                {
                                    // Tables that are neither holding nor input tables are skipped
                                    // without an update and without touching the device's receive
                                    // tick.
                                    continue;
                                }
                                // Reached only after a successful read, so the device's
                                // last-received tick moves only on real data.
                                modbusTable.UpdateUShort(data);

                                modbusDevice.ResetTickLastReceveid();
                            }
                            catch (Exception exp)
                            {
                                // Error handling
                                SlaveException slaveExp = exp as SlaveException;

                                if (Logger != null)
                                {
                                    string txt = "Failed modbus request " + IpAddress + " port:" + Port + " at address " + modbusTable.StartAddress + " on devAddress " + modbusTable.DeviceAddress;
                                    if (slaveExp != null)
                                        txt += " : " + slaveExp.Message.ToString();
                                    Logger.Notice(txt);
                                    if(slaveExp == null)
                                        Logger.Exception(exp);
                                }

                                // Passes the slave exception code, or 0 for failures that are not
                                // slave exceptions such as timeouts.
                                modbusTable.RequestError(slaveExp != null ? slaveExp.SlaveExceptionCode : (byte)0);

                                // Deconnect if there is only one device on the driver
                                if (ListModbusDevices.Count < 2)
                                {
                                    // With a single device, a slave exception that does not ask
                                    // for a reset keeps the connection and goes on to the next
                                    // table. Any other failure closes the connection, and break
                                    // skips the rest of this device's tables.
                                    if (slaveExp != null && !slaveExp.ShouldResetConnectionOnFailure())
                                    {
                                        continue;
                                    }

                                    Logger.Error("RESETTING MODBUS CONNECTION");
                                    ModbusForceDisconnection();
                                    break;
                                }
                                else if (exp.Message.IndexOf("Response slave address does not match request") != -1 ||
                                    exp.Message.IndexOf("Received response with unexpected Function Code") != -1)
                                {
                                    // Si on recoit des sous.d'adresses slaves du style, on deconnecte du driver ethernet // //Extended slave address] expected 1, received 255 [DeviceAddress expected 1, received 255]
                                    Logger.Error("ModbusForceDisconnection as reponse does not match request. Trying to reset. (happens with some gateway)");
                                    // With several devices sharing the connection, only these two
                                    // message texts cause a reset. The match is on exception text,
                                    // so a change in that wording would change this choice.
                                    ModbusForceDisconnection();
                                    break;
                                }
                                else
                                {
                                    // Otherwise the connection is kept and the loop goes on to the
                                    // next table.
                                    Logger.Error("SHOULD RESET CONNECTION ?");
                                }
                            }
                        }
                    }
                }
            }

            // Clears the busy flag once the pass ends normally.
            _isBusy = false;
        }

        /// <summary>
        /// Returns true whenever the library call returns; failures arrive as exceptions from
        /// ModbusMaster.
        /// </summary>
        public bool WriteSingleRegister(byte slaveAddress, ushort startAddress, ushort data)
        {
            ModbusMaster.WriteSingleRegister(slaveAddress, startAddress, data);

            return true;
        }

        public bool WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            ModbusMaster.WriteMultipleRegisters(slaveAddress, startAddress, data);

            return true;
        }

        /// <summary>
        /// Direct read for callers outside the polling pass; it needs an open connection.
        /// </summary>
        public ushort[] ReadMultipleHolidngRegisters(byte slaveAddress, ushort startAddress, ushort size)
        {
            return ModbusMaster.ReadHoldingRegisters(slaveAddress, startAddress, size);
        }

        public ushort[] ReadMultipleInputRegisters(byte slaveAddress, ushort startAddress, ushort size)
        {
            return ModbusMaster.ReadInputRegisters(slaveAddress, startAddress, size);
        }

        /// <summary>
        /// Returns an empty array without sending any request.
        /// </summary>
        public byte[] ReportServerId(byte slaveAddress)
        {
            return new byte[0];
        }

        public bool IsDriverBusy()
        {
            return _isBusy;
        }

        public string GetTypeOfCommunication()
        {
            return "ETH";
        }

        public bool CheckConnection()
        {
            // Short-circuits, so a reconnect is attempted only when IsConnected is false.
            return (IsConnected() || ModbusInitConnection());
        }

        public bool IsConnected()
        {
            if (IpAddress.StartsWith("EMU")) return true;
            // Socket.Connected reflects the state as of the last socket operation, so a silently
            // dropped peer shows up only after a read or write fails.
            return (ModbusMaster != null && _tcpClient != null && _tcpClient.Client.Connected);
        }

        public bool ModbusInitConnection()
        {
            try
            {
                if (IpAddress.StartsWith("EMU"))
                {
                    return true;
                }
                // IPAddress.Parse accepts only numeric addresses; a host name throws here and ends
                // in the catch, which returns false.
                IPAddress ipAddress = IPAddress.Parse(IpAddress);

                _tcpClient = new TcpClient();
                _tcpClient.ReceiveTimeout = _readTimeOutMs;
                _tcpClient.SendTimeout = _writeTimeOutMs;
                // Connect blocks the calling thread until the OS connect timeout; the read and
                // write timeouts set here apply only to reads and writes after connecting.
                _tcpClient.Connect(ipAddress, (int)Port);

                // The Modbus master is built on the connected client, so both fields become
                // non-null together.
                ModbusMaster = ModbusIpMaster.CreateIp(_tcpClient, Logger);

                Logger.Notice("Modbus Connection to " + ipAddress + ":" + Port + " established");

                return true;
            }
            catch (Exception exp)
            {
                if (Logger != null)
                {
                    Logger.NoticeAccurate("Failed Modbus Connection to " + IpAddress + ":" + Port + " #" + exp.Message);

                    // Refused or failed connects are logged only as a notice; any other failure is
                    // also logged as a full exception.
                    if (exp.Message.IndexOf("Connection refused") == -1 && exp.Message.IndexOf("Failed to connect") == -1)
                    {
                        Logger.Exception(exp);
                    }
                }

                // Clears any half-built client so IsConnected stays false and the next
                // CheckConnection tries again.
                if (_tcpClient != null)
                    _tcpClient.Close();
                _tcpClient = null;
                ModbusMaster = null;

                return false;
            }
        }

        /// <summary>
        /// Closes the stream, then the client, then disposes the master. If any step throws, both
        /// fields are still nulled so a later CheckConnection rebuilds the connection.
        /// </summary>
        private void ModbusCloseConnection()
        {
            try
            {
                // Closing Modbus

                if (_tcpClient == null) return;

                _tcpClient.GetStream().Close();

                _tcpClient.Close();
                _tcpClient = null;

                ModbusMaster.Dispose();
                ModbusMaster = null;
            }
            catch (Exception)
            {
                _tcpClient = null;
                ModbusMaster = null;
            }
        }
    }
}
