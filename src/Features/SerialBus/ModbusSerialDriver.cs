using System;
using System.Collections.Generic;
using System.IO;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Modbus.Utility;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.SerialBus
{
    /// <summary>
    /// The Modbus RTU master of one RS485 bus (SerialMgr): it polls the register tables of the
    /// devices registered with it, as they come due, and reads, writes and identifies slaves on
    /// request, each exchange framed with the slave address and CRC on the bus's serial port.
    /// </summary>
    public class ModbusSerialDriver : IModbusDriver
    {
        /// <summary>
        /// The code a table or entry gets for no answer, as ModbusInputRegisterEntry names it.
        /// </summary>
        public const byte TimeoutErrorCode = 238;

        private const byte ReadHoldingRegistersFunction = 3;
        private const byte ReadInputRegistersFunction = 4;
        private const byte WriteSingleRegisterFunction = 6;
        private const byte WriteMultipleRegistersFunction = 16;
        private const byte ReportServerIdFunction = 17;

        private readonly SerialMgr _serialMgr;
        private readonly List<IModbusDevice> _modbusDevices = new List<IModbusDevice>();
        private bool _busy;

        public CircularLog Logger;

        private ModbusSerialDriver(SerialMgr serialMgr)
        {
            _serialMgr = serialMgr;
            Logger = serialMgr.Logger;
        }

        /// <summary>
        /// The master of the bus serialMgr drives, made on first use.
        /// </summary>
        public static ModbusSerialDriver CreateOrGetModbusMaster(SerialMgr serialMgr)
        {
            lock (serialMgr)
            {
                if (serialMgr.ModbusSerialDriver == null)
                {
                    serialMgr.ModbusSerialDriver = new ModbusSerialDriver(serialMgr);
                }
                return serialMgr.ModbusSerialDriver;
            }
        }

        /// <summary>
        /// The master of the controller's own RS485 bus (CompasGlobals.SerialMgr); logger, when
        /// given, takes its messages.
        /// </summary>
        public static ModbusSerialDriver CreateOrGetModbusMaster(CompasGlobals compasGlobals, CircularLog logger)
        {
            ModbusSerialDriver driver = CreateOrGetModbusMaster(compasGlobals.SerialMgr);
            if (logger != null)
            {
                driver.Logger = logger;
            }
            return driver;
        }

        private LowLevelSerialDriver SerialDriver
        {
            get { return LowLevelSerialDriver.CreateOrGetSerialMaster(_serialMgr); }
        }

        #region IModbusDriver Members

        public List<IModbusDevice> ListModbusDevices
        {
            get { return _modbusDevices; }
        }

        public IModbusDriver AddModbusDeviceToDriver(IModbusDevice modbusDeviceToAdd)
        {
            lock (_modbusDevices)
            {
                if (!_modbusDevices.Contains(modbusDeviceToAdd))
                {
                    _modbusDevices.Add(modbusDeviceToAdd);
                }
            }
            return this;
        }

        public void RemoveModbusDeviceFromDriver(IModbusDevice modbusDeviceToRemove)
        {
            lock (_modbusDevices)
            {
                _modbusDevices.Remove(modbusDeviceToRemove);
            }
        }

        public void ForceNecessaryRefresh()
        {
            AskNecessaryRefreshs();
        }

        public bool WriteSingleRegister(byte slaveAddress, ushort startAddress, ushort data)
        {
            byte error;
            byte[] response = Exchange(slaveAddress, new[] { WriteSingleRegisterFunction, Hi(startAddress), Lo(startAddress), Hi(data), Lo(data) }, 8, out error);
            return response != null;
        }

        public bool WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            var pdu = new byte[6 + data.Length * 2];
            pdu[0] = WriteMultipleRegistersFunction;
            pdu[1] = Hi(startAddress);
            pdu[2] = Lo(startAddress);
            pdu[3] = Hi((ushort)data.Length);
            pdu[4] = Lo((ushort)data.Length);
            pdu[5] = (byte)(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                pdu[6 + i * 2] = Hi(data[i]);
                pdu[7 + i * 2] = Lo(data[i]);
            }
            byte error;
            return Exchange(slaveAddress, pdu, 8, out error) != null;
        }

        public ushort[] ReadMultipleHolidngRegisters(byte slaveAddress, ushort startAddress, ushort size)
        {
            byte error;
            return ReadRegisters(ReadHoldingRegistersFunction, slaveAddress, startAddress, size, out error);
        }

        public ushort[] ReadMultipleInputRegisters(byte slaveAddress, ushort startAddress, ushort size)
        {
            byte error;
            return ReadRegisters(ReadInputRegistersFunction, slaveAddress, startAddress, size, out error);
        }

        /// <summary>
        /// The slave's identification (function 17: its id, run indicator and device data), or
        /// null when it does not answer.
        /// </summary>
        public byte[] ReportServerId(byte slaveAddress)
        {
            byte error;
            byte[] response = Exchange(slaveAddress, new[] { ReportServerIdFunction }, -1, out error);
            if (response == null)
            {
                return null;
            }
            var data = new byte[response[2]];
            Array.Copy(response, 3, data, 0, data.Length);
            return data;
        }

        public bool IsDriverBusy()
        {
            return _busy;
        }

        public string GetTypeOfCommunication()
        {
            return "RS485";
        }

        public string DriverKey()
        {
            return "RS485_" + _serialMgr.DriverId;
        }

        #endregion

        /// <summary>
        /// Reads every register table that is due, device by device: a table read fills it
        /// (UpdateUShort) and counts as an answer of its device, a table not read gets the error
        /// (RequestError) and marks its device's last read as timed out when nothing answered.
        /// </summary>
        public void AskNecessaryRefreshs()
        {
            IModbusDevice[] devices;
            lock (_modbusDevices)
            {
                devices = _modbusDevices.ToArray();
            }
            _busy = true;
            try
            {
                foreach (IModbusDevice device in devices)
                {
                    foreach (ModbusTable table in device.RegisterTables.ToArray())
                    {
                        if (!table.NeedRefresh())
                        {
                            continue;
                        }
                        byte function = table is ModbusInputRegTable ? ReadInputRegistersFunction : ReadHoldingRegistersFunction;
                        byte error;
                        device.ResetTickLastRequest();
                        ushort[] values = ReadRegisters(function, table.DeviceAddress, table.StartAddress, (ushort)table.Size, out error);
                        if (values != null)
                        {
                            table.UpdateUShort(values);
                            device.ResetTickLastReceveid();
                            device.LastReadTimeOut = false;
                        }
                        else
                        {
                            table.RequestError(error);
                            device.LastReadTimeOut = error == TimeoutErrorCode;
                        }
                    }
                }
            }
            finally
            {
                _busy = false;
            }
        }

        private ushort[] ReadRegisters(byte function, byte slaveAddress, ushort startAddress, ushort size, out byte error)
        {
            byte[] response = Exchange(slaveAddress, new[] { function, Hi(startAddress), Lo(startAddress), Hi(size), Lo(size) }, 5 + size * 2, out error);
            if (response == null)
            {
                return null;
            }
            var registers = new ushort[size];
            for (int i = 0; i < size; i++)
            {
                registers[i] = (ushort)((response[3 + i * 2] << 8) | response[4 + i * 2]);
            }
            return registers;
        }

        /// <summary>
        /// Sends pdu to the slave and returns its answer (address, pdu, CRC), of responseLength
        /// bytes, or of the length its byte count gives when responseLength is -1; null with the
        /// slave's exception code, or TimeoutErrorCode when the port is missing or busy, nothing
        /// (complete) came back, or the CRC, address or function is not the request's.
        /// </summary>
        private byte[] Exchange(byte slaveAddress, byte[] pdu, int responseLength, out byte error)
        {
            error = TimeoutErrorCode;
            LowLevelSerialDriver serial = SerialDriver;
            if (serial == null || !serial.SerialPortIsAvailable || !serial.GetExclusiveAccess(serial.ModbusSilentIntervalMs))
            {
                return null;
            }
            try
            {
                var request = new byte[pdu.Length + 3];
                request[0] = slaveAddress;
                Array.Copy(pdu, 0, request, 1, pdu.Length);
                byte[] crc = ModbusUtility.CalculateCrc(request, request.Length - 2);
                request[request.Length - 2] = crc[0];
                request[request.Length - 1] = crc[1];
                serial.DiscardAllBufferRx();
                serial.Write(request);

                byte[] head = serial.ReadBytesIfAtLeast(3);
                if (head == null || head[0] != slaveAddress || (head[1] & 0x7F) != pdu[0])
                {
                    return null;
                }
                int length = (head[1] & 0x80) != 0 ? 5 : responseLength < 0 ? 5 + head[2] : responseLength;
                byte[] rest = serial.ReadBytesIfAtLeast(length - 3);
                if (rest == null)
                {
                    return null;
                }
                var response = new byte[length];
                Array.Copy(head, response, 3);
                Array.Copy(rest, 0, response, 3, rest.Length);
                byte[] responseCrc = ModbusUtility.CalculateCrc(response, length - 2);
                if (responseCrc[0] != response[length - 2] || responseCrc[1] != response[length - 1])
                {
                    Logger.Error("Bad CRC from RS485 device " + slaveAddress);
                    return null;
                }
                if ((head[1] & 0x80) != 0)
                {
                    error = head[2];
                    return null;
                }
                error = 0;
                return response;
            }
            catch (IOException e)
            {
                Logger.Exception(e);
                return null;
            }
            catch (TimeoutException)
            {
                return null;
            }
            finally
            {
                serial.ReleaseExlusiveAccess();
            }
        }

        private static byte Hi(ushort value)
        {
            return (byte)(value >> 8);
        }

        private static byte Lo(ushort value)
        {
            return (byte)(value & 0xFF);
        }
    }
}
