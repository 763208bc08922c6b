using System;
using System.IO;
using System.Runtime.CompilerServices;
using ZalmeMex.Modbus.Utility;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.SerialBus;

namespace ZalmeMex.ModbusDevice
{
    /// <summary>
    /// The Modbus RTU master of the RS485 devices: builds RTU frames (address, function, data,
    /// CRC) and exchanges them on the serial port shared through LowLevelSerialDriver. A request
    /// made while another user holds the port returns null; one that gets no valid answer throws
    /// (the devices' RefreshData counts that as a lost communication, LastReadTimeOut).
    /// </summary>
    public class ModbusRtuSerialLight
    {
        private const byte ReadHoldingRegistersFunction = 3;
        private const byte WriteSingleRegisterFunction = 6;
        private const int MinimalMsBetweenRequests = 20;

        private static readonly ConditionalWeakTable<CompasGlobals, ModbusRtuSerialLight> Masters = new ConditionalWeakTable<CompasGlobals, ModbusRtuSerialLight>();

        private readonly CompasGlobals _compasGlobals;
        private LowLevelSerialDriver _serialDriver;

        private ModbusRtuSerialLight(CompasGlobals compasGlobals)
        {
            _compasGlobals = compasGlobals;
        }

        /// <summary>
        /// The one master of the controller, shared by all its RS485 Modbus devices.
        /// </summary>
        public static ModbusRtuSerialLight CreateOrGetModbusMaster(CompasGlobals compasGlobals)
        {
            lock (Masters)
            {
                return Masters.GetValue(compasGlobals, g => new ModbusRtuSerialLight(g));
            }
        }

        public bool SerialPortIsAvailable
        {
            get { return _serialDriver != null && _serialDriver.SerialPortIsAvailable; }
        }

        /// <summary>
        /// Takes the controller's serial port: the driver of its own RS485 bus (bus 1, COM6), whose
        /// manager (CompasGlobals.SerialMgr, as DeviceInfoRs485.GetSerialMgr names it for driver 0)
        /// holds the port's settings; made on first need and shared by every user of the port.
        /// </summary>
        public void InitPort()
        {
            lock (Masters)
            {
                SerialMgr serialMgr = _compasGlobals.SerialMgr ?? (_compasGlobals.SerialMgr = new SerialMgr(_compasGlobals, 1));
                _serialDriver = LowLevelSerialDriver.CreateOrGetSerialMaster(serialMgr);
            }
        }

        /// <summary>
        /// Reads numberOfPoints holding registers; null when the port is held by another user or the
        /// answer has another byte count.
        /// </summary>
        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            byte[] response = Exchange(slaveAddress, ReadHoldingRegistersFunction, startAddress, numberOfPoints, 5 + numberOfPoints * 2);
            if (response == null || response[2] != numberOfPoints * 2)
            {
                return null;
            }
            var registers = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                registers[i] = (ushort)((response[3 + i * 2] << 8) | response[4 + i * 2]);
            }
            return registers;
        }

        /// <summary>
        /// Writes one holding register; false when the port is held by another user or the device
        /// echoed another value.
        /// </summary>
        public bool WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value)
        {
            byte[] response = Exchange(slaveAddress, WriteSingleRegisterFunction, registerAddress, value, 8);
            return response != null && ((response[4] << 8) | response[5]) == value;
        }

        /// <summary>
        /// Sends a request of two 16-bit fields and reads a response of responseLength bytes, CRC
        /// included; null on no access to the port; throws on no answer, a bad CRC or another
        /// address or function.
        /// </summary>
        private byte[] Exchange(byte slaveAddress, byte functionCode, ushort field1, ushort field2, int responseLength)
        {
            if (_serialDriver == null)
            {
                InitPort();
            }
            if (!_serialDriver.GetExclusiveAccess(MinimalMsBetweenRequests))
            {
                return null;
            }
            try
            {
                var request = new byte[8];
                request[0] = slaveAddress;
                request[1] = functionCode;
                request[2] = (byte)(field1 >> 8);
                request[3] = (byte)(field1 & 0xFF);
                request[4] = (byte)(field2 >> 8);
                request[5] = (byte)(field2 & 0xFF);
                byte[] crc = ModbusUtility.CalculateCrc(request, 6);
                request[6] = crc[0];
                request[7] = crc[1];
                _serialDriver.Write(request);

                byte[] response = _serialDriver.ReadBytesIfAtLeast(responseLength);
                if (response == null || response[0] != slaveAddress || response[1] != functionCode)
                {
                    throw new TimeoutException("No valid answer from RS485 device " + slaveAddress);
                }
                byte[] responseCrc = ModbusUtility.CalculateCrc(response, responseLength - 2);
                if (responseCrc[0] != response[responseLength - 2] || responseCrc[1] != response[responseLength - 1])
                {
                    throw new IOException("Bad CRC from RS485 device " + slaveAddress);
                }
                return response;
            }
            finally
            {
                _serialDriver.ReleaseExlusiveAccess();
            }
        }
    }
}
