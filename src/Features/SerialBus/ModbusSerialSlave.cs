using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Log;
using ZalmeMex.Modbus;
using ZalmeMex.Modbus.Device;
using ZalmeMex.Modbus.IO;
using ZalmeMex.Modbus.Message;
using ZalmeMex.Modbus.Utility;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.SerialBus
{
    /// <summary>
    /// The controller's Modbus RTU slave on an RS485 bus (SerialMgr's MODBUS_RTU_SLAVE mode): it
    /// answers the requests a master sends on the port with the same registers and coils as the
    /// Modbus TCP slave (ModbusTcpSlave: units 1 to 4 are the first four DC systems, any other
    /// unit the site), a frame ending at a silence of three and a half characters. Broadcasts
    /// (unit 0) get no answer.
    /// </summary>
    public class ModbusSerialSlave : ModbusSlave
    {
        private readonly CompasGlobals _compasGlobals;
        private readonly SerialPort _port;
        private readonly CircularLog _logger;

        /// <summary>
        /// Listen runs while this is set; SerialMgr clears it to stop the slave.
        /// </summary>
        public volatile bool MustRun = true;

        private ModbusSerialSlave(CompasGlobals compasGlobals, SerialPort port, CircularLog logger)
            : base(0, new UnusedSlaveTransport())
        {
            _compasGlobals = compasGlobals;
            _port = port;
            _logger = logger;
        }

        public static ModbusSerialSlave Create(CompasGlobals compasGlobals, SerialPort port, CircularLog logger)
        {
            return new ModbusSerialSlave(compasGlobals, port, logger);
        }

        private int SilentIntervalMs
        {
            get { return _port.BaudRate > 19200 ? 2 : (int)Math.Ceiling(35000.0 / _port.BaudRate); }
        }

        /// <summary>
        /// Body of the slave's thread: gathers the bytes of each request and answers it, until
        /// MustRun is cleared.
        /// </summary>
        public override void Listen()
        {
            var frame = new List<byte>();
            int lastByteTick = Environment.TickCount;
            while (MustRun)
            {
                try
                {
                    if (_port == null || !_port.IsOpen)
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    int available = _port.BytesToRead;
                    if (available > 0)
                    {
                        var buffer = new byte[available];
                        int read = _port.Read(buffer, 0, available);
                        for (int i = 0; i < read; i++)
                        {
                            frame.Add(buffer[i]);
                        }
                        lastByteTick = Environment.TickCount;
                    }
                    else if (frame.Count > 0 && Environment.TickCount - lastByteTick >= SilentIntervalMs)
                    {
                        byte[] response = Serve(frame.ToArray());
                        frame.Clear();
                        if (response != null)
                        {
                            _port.Write(response, 0, response.Length);
                        }
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
                catch (Exception e)
                {
                    _logger.Exception(e);
                    frame.Clear();
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// The answer (with its CRC) to one received frame, or null for a frame too short or with a
        /// bad CRC, a broadcast, or a function this slave does not know.
        /// </summary>
        private byte[] Serve(byte[] frame)
        {
            if (frame.Length < 4)
            {
                return null;
            }
            byte[] crc = ModbusUtility.CalculateCrc(frame, frame.Length - 2);
            if (crc[0] != frame[frame.Length - 2] || crc[1] != frame[frame.Length - 1])
            {
                _logger.Error("Modbus RTU slave: bad CRC");
                return null;
            }
            var message = new byte[frame.Length - 2];
            Array.Copy(frame, message, message.Length);
            IModbusMessage request;
            try
            {
                request = ModbusMessageFactory.CreateModbusRequest(message);
            }
            catch (ArgumentException e)
            {
                _logger.Error("Modbus RTU slave: " + e.Message);
                return null;
            }

            Equipment equipment = ModbusTcpSlave.EquipmentOfUnit(_compasGlobals, request.SlaveAddress);
            if (equipment != null)
            {
                DataStore = equipment.ModbusDataStore;
                EquipmentModbusSlave.UpdateModbusDatabase(equipment);
            }
            IModbusMessage response = ApplyRequest(request);
            if (equipment != null && (request.FunctionCode == Modbus.Modbus.WriteSingleCoil || request.FunctionCode == Modbus.Modbus.WriteMultipleCoils))
            {
                EquipmentModbusSlave.ExecuteModbusCoil(equipment);
            }
            if (request.SlaveAddress == 0)
            {
                return null;
            }
            byte[] responseFrame = response.MessageFrame;
            var answer = new byte[responseFrame.Length + 2];
            Array.Copy(responseFrame, answer, responseFrame.Length);
            byte[] answerCrc = ModbusUtility.CalculateCrc(answer, responseFrame.Length);
            answer[responseFrame.Length] = answerCrc[0];
            answer[responseFrame.Length + 1] = answerCrc[1];
            return answer;
        }
    }
}
