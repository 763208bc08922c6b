using System;
using ZalmeMex.Modbus.Data;
using ZalmeMex.Modbus.Utility;

namespace ZalmeMex.Modbus.Message
{
    /// <summary>
    /// Write single coil (5): the request and its echo. The coil is on with 0xFF00 and off with 0.
    /// </summary>
    internal class WriteSingleCoilRequestResponse : WriteSingleRequestResponse
    {
        public WriteSingleCoilRequestResponse()
        {
        }

        public WriteSingleCoilRequestResponse(byte slaveAddress, ushort startAddress, bool coilState) : base(slaveAddress, Modbus.WriteSingleCoil, startAddress, coilState ? Modbus.CoilOn : Modbus.CoilOff)
        {
        }
    }

    /// <summary>
    /// Write single register (6): the request and its echo.
    /// </summary>
    internal class WriteSingleRegisterRequestResponse : WriteSingleRequestResponse
    {
        public WriteSingleRegisterRequestResponse()
        {
        }

        public WriteSingleRegisterRequestResponse(byte slaveAddress, ushort startAddress, ushort registerValue) : base(slaveAddress, Modbus.WriteSingleRegister, startAddress, registerValue)
        {
        }
    }

    /// <summary>
    /// A write of one coil or register: the request and its echo, the address then the value.
    /// </summary>
    internal abstract class WriteSingleRequestResponse : ModbusMessageWithData<RegisterCollection>, IModbusRequest
    {
        protected WriteSingleRequestResponse()
        {
        }

        protected WriteSingleRequestResponse(byte slaveAddress, byte functionCode, ushort startAddress, ushort value) : base(slaveAddress, functionCode)
        {
            StartAddress = startAddress;
            Data = new RegisterCollection(value);
        }

        public override int MinimumFrameSize
        {
            get { return 6; }
        }

        public void ValidateResponse(IModbusMessage response)
        {
            var typedResponse = (WriteSingleRequestResponse)response;
            if (StartAddress != typedResponse.StartAddress || Data[0] != typedResponse.Data[0])
            {
                throw new System.IO.IOException("Response does not echo the request.");
            }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            StartAddress = ModbusUtility.NetworkToHostUInt16(frame, 2);
            Data = new RegisterCollection(ModbusUtility.NetworkToHostUInt16(frame, 4));
        }
    }

    /// <summary>
    /// Write multiple coils (15).
    /// </summary>
    internal class WriteMultipleCoilsRequest : WriteMultipleRequest<DiscreteCollection>
    {
        public WriteMultipleCoilsRequest()
        {
        }

        public WriteMultipleCoilsRequest(byte slaveAddress, ushort startAddress, DiscreteCollection data) : base(slaveAddress, Modbus.WriteMultipleCoils, startAddress, data.ByteCount, data)
        {
        }

        protected override DiscreteCollection DataOf(byte[] bytes)
        {
            var bits = new DiscreteCollection(bytes);
            return new DiscreteCollection(CollectionUtility.Slice(bits, 0, Math.Min(NumberOfPoints, bits.Count)));
        }
    }

    /// <summary>
    /// Write multiple registers (16).
    /// </summary>
    internal class WriteMultipleRegistersRequest : WriteMultipleRequest<RegisterCollection>
    {
        public WriteMultipleRegistersRequest()
        {
        }

        public WriteMultipleRegistersRequest(byte slaveAddress, ushort startAddress, RegisterCollection data) : base(slaveAddress, Modbus.WriteMultipleRegisters, startAddress, (byte)(data.Count * 2), data)
        {
        }

        internal override int MaximumNumberOfPoints
        {
            get { return Modbus.MaximumRegisterRequestResponseSize; }
        }

        protected override RegisterCollection DataOf(byte[] bytes)
        {
            return new RegisterCollection(bytes);
        }
    }

    /// <summary>
    /// A write of several coils or registers: the start address, the number of points, the byte
    /// count, then the data.
    /// </summary>
    internal abstract class WriteMultipleRequest<TData> : ModbusMessageWithData<TData>, IModbusRequest where TData : IModbusMessageDataCollection, System.Collections.ICollection
    {
        protected WriteMultipleRequest()
        {
        }

        protected WriteMultipleRequest(byte slaveAddress, byte functionCode, ushort startAddress, byte byteCount, TData data) : base(slaveAddress, functionCode)
        {
            StartAddress = startAddress;
            NumberOfPoints = (ushort)data.Count;
            ByteCount = byteCount;
            Data = data;
        }

        public override int MinimumFrameSize
        {
            get { return 7; }
        }

        /// <summary>
        /// The data the byte-count bytes of a frame hold.
        /// </summary>
        protected abstract TData DataOf(byte[] bytes);

        public void ValidateResponse(IModbusMessage response)
        {
            ValidateStartAndNumberOfPoints(response);
        }

        protected override void InitializeUnique(byte[] frame)
        {
            if (frame.Length < MinimumFrameSize + frame[6])
            {
                throw new FormatException("Message frame does not contain enough bytes.");
            }
            InitializeStartAndNumberOfPoints(frame);
            ByteCount = frame[6];
            Data = DataOf(CollectionUtility.Slice(frame, 7, ByteCount));
        }
    }

    /// <summary>
    /// Answer to a write of multiple coils (15).
    /// </summary>
    internal class WriteMultipleCoilsResponse : WriteMultipleResponse
    {
        public WriteMultipleCoilsResponse()
        {
        }

        public WriteMultipleCoilsResponse(byte slaveAddress, ushort startAddress, ushort numberOfPoints) : base(slaveAddress, Modbus.WriteMultipleCoils, startAddress, numberOfPoints)
        {
        }
    }

    /// <summary>
    /// Answer to a write of multiple registers (16).
    /// </summary>
    internal class WriteMultipleRegistersResponse : WriteMultipleResponse
    {
        public WriteMultipleRegistersResponse()
        {
        }

        public WriteMultipleRegistersResponse(byte slaveAddress, ushort startAddress, ushort numberOfPoints) : base(slaveAddress, Modbus.WriteMultipleRegisters, startAddress, numberOfPoints)
        {
        }
    }

    /// <summary>
    /// Answer to a write of several coils or registers: the start address and the number of points.
    /// </summary>
    internal abstract class WriteMultipleResponse : ModbusMessage
    {
        protected WriteMultipleResponse()
        {
        }

        protected WriteMultipleResponse(byte slaveAddress, byte functionCode, ushort startAddress, ushort numberOfPoints) : base(slaveAddress, functionCode)
        {
            StartAddress = startAddress;
            NumberOfPoints = numberOfPoints;
        }

        public override int MinimumFrameSize
        {
            get { return 6; }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            InitializeStartAndNumberOfPoints(frame);
        }
    }
}
