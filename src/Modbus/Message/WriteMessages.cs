using System;
using ZalmeMex.Modbus.Data;
using ZalmeMex.Modbus.Utility;

namespace ZalmeMex.Modbus.Message
{
    /// <summary>
    /// Write single coil (5): the request and its echo. The coil is on with 0xFF00 and off with 0.
    /// </summary>
    internal class WriteSingleCoilRequestResponse : ModbusMessageWithData<RegisterCollection>, IModbusRequest
    {
        public WriteSingleCoilRequestResponse()
        {
        }

        public WriteSingleCoilRequestResponse(byte slaveAddress, ushort startAddress, bool coilState) : base(slaveAddress, Modbus.WriteSingleCoil)
        {
            StartAddress = startAddress;
            Data = new RegisterCollection(coilState ? Modbus.CoilOn : Modbus.CoilOff);
        }

        public ushort StartAddress
        {
            get { return MessageImpl.StartAddress.Value; }
            set { MessageImpl.StartAddress = value; }
        }

        public override int MinimumFrameSize
        {
            get { return 6; }
        }

        public void ValidateResponse(IModbusMessage response)
        {
            var typedResponse = (WriteSingleCoilRequestResponse)response;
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
    /// Write single register (6): the request and its echo.
    /// </summary>
    internal class WriteSingleRegisterRequestResponse : ModbusMessageWithData<RegisterCollection>, IModbusRequest
    {
        public WriteSingleRegisterRequestResponse()
        {
        }

        public WriteSingleRegisterRequestResponse(byte slaveAddress, ushort startAddress, ushort registerValue) : base(slaveAddress, Modbus.WriteSingleRegister)
        {
            StartAddress = startAddress;
            Data = new RegisterCollection(registerValue);
        }

        public ushort StartAddress
        {
            get { return MessageImpl.StartAddress.Value; }
            set { MessageImpl.StartAddress = value; }
        }

        public override int MinimumFrameSize
        {
            get { return 6; }
        }

        public void ValidateResponse(IModbusMessage response)
        {
            var typedResponse = (WriteSingleRegisterRequestResponse)response;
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
    internal class WriteMultipleCoilsRequest : ModbusMessageWithData<DiscreteCollection>, IModbusRequest
    {
        public WriteMultipleCoilsRequest()
        {
        }

        public WriteMultipleCoilsRequest(byte slaveAddress, ushort startAddress, DiscreteCollection data) : base(slaveAddress, Modbus.WriteMultipleCoils)
        {
            StartAddress = startAddress;
            NumberOfPoints = (ushort)data.Count;
            ByteCount = data.ByteCount;
            Data = data;
        }

        public ushort StartAddress
        {
            get { return MessageImpl.StartAddress.Value; }
            set { MessageImpl.StartAddress = value; }
        }

        public ushort NumberOfPoints
        {
            get { return MessageImpl.NumberOfPoints.Value; }
            set { MessageImpl.NumberOfPoints = value; }
        }

        public byte ByteCount
        {
            get { return MessageImpl.ByteCount.Value; }
            set { MessageImpl.ByteCount = value; }
        }

        public override int MinimumFrameSize
        {
            get { return 7; }
        }

        public void ValidateResponse(IModbusMessage response)
        {
            var typedResponse = (WriteMultipleCoilsResponse)response;
            if (StartAddress != typedResponse.StartAddress || NumberOfPoints != typedResponse.NumberOfPoints)
            {
                throw new System.IO.IOException("Response does not match the request.");
            }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            if (frame.Length < MinimumFrameSize + frame[6])
            {
                throw new FormatException("Message frame does not contain enough bytes.");
            }
            StartAddress = ModbusUtility.NetworkToHostUInt16(frame, 2);
            NumberOfPoints = ModbusUtility.NetworkToHostUInt16(frame, 4);
            ByteCount = frame[6];
            var bits = new DiscreteCollection(CollectionUtility.Slice(frame, 7, ByteCount));
            Data = new DiscreteCollection(CollectionUtility.Slice(bits, 0, Math.Min(NumberOfPoints, bits.Count)));
        }
    }

    /// <summary>
    /// Answer to a write of multiple coils (15).
    /// </summary>
    internal class WriteMultipleCoilsResponse : ModbusMessage
    {
        public WriteMultipleCoilsResponse()
        {
        }

        public WriteMultipleCoilsResponse(byte slaveAddress, ushort startAddress, ushort numberOfPoints) : base(slaveAddress, Modbus.WriteMultipleCoils)
        {
            StartAddress = startAddress;
            NumberOfPoints = numberOfPoints;
        }

        public ushort StartAddress
        {
            get { return MessageImpl.StartAddress.Value; }
            set { MessageImpl.StartAddress = value; }
        }

        public ushort NumberOfPoints
        {
            get { return MessageImpl.NumberOfPoints.Value; }
            set { MessageImpl.NumberOfPoints = value; }
        }

        public override int MinimumFrameSize
        {
            get { return 6; }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            StartAddress = ModbusUtility.NetworkToHostUInt16(frame, 2);
            NumberOfPoints = ModbusUtility.NetworkToHostUInt16(frame, 4);
        }
    }

    /// <summary>
    /// Write multiple registers (16).
    /// </summary>
    internal class WriteMultipleRegistersRequest : ModbusMessageWithData<RegisterCollection>, IModbusRequest
    {
        public WriteMultipleRegistersRequest()
        {
        }

        public WriteMultipleRegistersRequest(byte slaveAddress, ushort startAddress, RegisterCollection data) : base(slaveAddress, Modbus.WriteMultipleRegisters)
        {
            StartAddress = startAddress;
            NumberOfPoints = (ushort)data.Count;
            ByteCount = (byte)(data.Count * 2);
            Data = data;
        }

        public ushort StartAddress
        {
            get { return MessageImpl.StartAddress.Value; }
            set { MessageImpl.StartAddress = value; }
        }

        public ushort NumberOfPoints
        {
            get { return MessageImpl.NumberOfPoints.Value; }
            set
            {
                if (value > Modbus.MaximumRegisterRequestResponseSize)
                {
                    throw new ArgumentOutOfRangeException("NumberOfPoints", "Maximum amount of data " + Modbus.MaximumRegisterRequestResponseSize + " registers.");
                }
                MessageImpl.NumberOfPoints = value;
            }
        }

        public byte ByteCount
        {
            get { return MessageImpl.ByteCount.Value; }
            set { MessageImpl.ByteCount = value; }
        }

        public override int MinimumFrameSize
        {
            get { return 7; }
        }

        public void ValidateResponse(IModbusMessage response)
        {
            var typedResponse = (WriteMultipleRegistersResponse)response;
            if (StartAddress != typedResponse.StartAddress || NumberOfPoints != typedResponse.NumberOfPoints)
            {
                throw new System.IO.IOException("Response does not match the request.");
            }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            if (frame.Length < MinimumFrameSize + frame[6])
            {
                throw new FormatException("Message frame does not contain enough bytes.");
            }
            StartAddress = ModbusUtility.NetworkToHostUInt16(frame, 2);
            NumberOfPoints = ModbusUtility.NetworkToHostUInt16(frame, 4);
            ByteCount = frame[6];
            Data = new RegisterCollection(CollectionUtility.Slice(frame, 7, ByteCount));
        }
    }

    /// <summary>
    /// Answer to a write of multiple registers (16).
    /// </summary>
    internal class WriteMultipleRegistersResponse : ModbusMessage
    {
        public WriteMultipleRegistersResponse()
        {
        }

        public WriteMultipleRegistersResponse(byte slaveAddress, ushort startAddress, ushort numberOfPoints) : base(slaveAddress, Modbus.WriteMultipleRegisters)
        {
            StartAddress = startAddress;
            NumberOfPoints = numberOfPoints;
        }

        public ushort StartAddress
        {
            get { return MessageImpl.StartAddress.Value; }
            set { MessageImpl.StartAddress = value; }
        }

        public ushort NumberOfPoints
        {
            get { return MessageImpl.NumberOfPoints.Value; }
            set { MessageImpl.NumberOfPoints = value; }
        }

        public override int MinimumFrameSize
        {
            get { return 6; }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            StartAddress = ModbusUtility.NetworkToHostUInt16(frame, 2);
            NumberOfPoints = ModbusUtility.NetworkToHostUInt16(frame, 4);
        }
    }
}
