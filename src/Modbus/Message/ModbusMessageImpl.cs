/*
 * Holds a message's fields and builds its bytes on demand. Fields other than the address and
 * function code are nullable, and null means the field takes no bytes at all, not zero.
 * ProtocolDataUnit writes the function code and then each set field in a fixed order: exception
 * code, start address, number of points, byte count and data. MessageFrame puts the slave address
 * in front of that. TransactionId is stored here but never written into either array.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Modbus.Data;
using ZalmeMex.Modbus.Utility;

namespace ZalmeMex.Modbus.Message
{
    /// <summary>
    /// The fields a message may carry; the protocol data unit holds those that are set, in the
    /// order of the Modbus specification.
    /// </summary>
    internal class ModbusMessageImpl
    {
        public ModbusMessageImpl()
        {
        }

        public ModbusMessageImpl(byte slaveAddress, byte functionCode)
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
        }

        /// <summary>
        /// A byte count that is set but equal to 0 still adds one byte to the protocol data unit;
        /// only null leaves it out.
        /// </summary>
        public byte? ByteCount { get; set; }

        public byte? ExceptionCode { get; set; }

        public ushort TransactionId { get; set; }

        public byte FunctionCode { get; set; }

        public ushort? NumberOfPoints { get; set; }

        public byte SlaveAddress { get; set; }

        public ushort? StartAddress { get; set; }

        public IModbusMessageDataCollection Data { get; set; }

        public byte[] MessageFrame
        {
            get
            {
                // The frame is rebuilt on every get, so a change to any field shows in the next
                // read.
                var frame = new List<byte>();
                frame.Add(SlaveAddress);
                frame.AddRange(ProtocolDataUnit);
                return frame.ToArray();
            }
        }

        public byte[] ProtocolDataUnit
        {
            get
            {
                // Example: function code 3, StartAddress 0x0010 and NumberOfPoints 2 give 03 00 10
                // 00 02; with slave address 1, MessageFrame is 01 03 00 10 00 02.
                var pdu = new List<byte>();
                pdu.Add(FunctionCode);
                if (ExceptionCode.HasValue)
                {
                    pdu.Add(ExceptionCode.Value);
                }
                if (StartAddress.HasValue)
                {
                    // Both 16-bit fields are written high byte first, as Modbus sends them.
                    pdu.AddRange(ModbusUtility.HostToNetworkBytes(StartAddress.Value));
                }
                if (NumberOfPoints.HasValue)
                {
                    pdu.AddRange(ModbusUtility.HostToNetworkBytes(NumberOfPoints.Value));
                }
                if (ByteCount.HasValue)
                {
                    pdu.Add(ByteCount.Value);
                }
                if (Data != null)
                {
                    pdu.AddRange(Data.NetworkBytes);
                }
                return pdu.ToArray();
            }
        }

        /// <summary>
        /// Reads only bytes 0 and 1. Every other field keeps its earlier value until
        /// ModbusMessage.Initialize has InitializeUnique parse the rest.
        /// </summary>
        public void Initialize(byte[] frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException("frame");
            }
            if (frame.Length < 2)
            {
                throw new FormatException("Message frame must contain at least two bytes of data.");
            }
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
        }
    }
}
