using System;
using ZalmeMex.Modbus.Utility;

namespace ZalmeMex.Modbus.Message
{
    /// <summary>
    /// Read coils (1) or discrete inputs (2).
    /// </summary>
    public class ReadCoilsInputsRequest : ModbusMessage, IModbusRequest
    {
        public ReadCoilsInputsRequest()
        {
        }

        public ReadCoilsInputsRequest(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints) : base(slaveAddress, functionCode)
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
            set
            {
                if (value > Modbus.MaximumDiscreteRequestResponseSize)
                {
                    throw new ArgumentOutOfRangeException("NumberOfPoints", "Maximum amount of data " + Modbus.MaximumDiscreteRequestResponseSize + " coils.");
                }
                MessageImpl.NumberOfPoints = value;
            }
        }

        public override int MinimumFrameSize
        {
            get { return 6; }
        }

        public void ValidateResponse(IModbusMessage response)
        {
            var typedResponse = (ReadCoilsInputsResponse)response;
            int expectedByteCount = (NumberOfPoints + 7) / 8;
            if (expectedByteCount != typedResponse.ByteCount)
            {
                throw new System.IO.IOException("Unexpected byte count. Expected " + expectedByteCount + ", received " + typedResponse.ByteCount + ".");
            }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            StartAddress = ModbusUtility.NetworkToHostUInt16(frame, 2);
            NumberOfPoints = ModbusUtility.NetworkToHostUInt16(frame, 4);
        }
    }

    /// <summary>
    /// Read holding registers (3) or input registers (4).
    /// </summary>
    public class ReadHoldingInputRegistersRequest : ModbusMessage, IModbusRequest
    {
        public ReadHoldingInputRegistersRequest()
        {
        }

        public ReadHoldingInputRegistersRequest(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints) : base(slaveAddress, functionCode)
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
            set
            {
                if (value > Modbus.MaximumRegisterRequestResponseSize)
                {
                    throw new ArgumentOutOfRangeException("NumberOfPoints", "Maximum amount of data " + Modbus.MaximumRegisterRequestResponseSize + " registers.");
                }
                MessageImpl.NumberOfPoints = value;
            }
        }

        public override int MinimumFrameSize
        {
            get { return 6; }
        }

        public void ValidateResponse(IModbusMessage response)
        {
            var typedResponse = (ReadHoldingInputRegistersResponse)response;
            int expectedByteCount = NumberOfPoints * 2;
            if (expectedByteCount != typedResponse.ByteCount)
            {
                throw new System.IO.IOException("Unexpected byte count. Expected " + expectedByteCount + ", received " + typedResponse.ByteCount + ".");
            }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            StartAddress = ModbusUtility.NetworkToHostUInt16(frame, 2);
            NumberOfPoints = ModbusUtility.NetworkToHostUInt16(frame, 4);
        }
    }
}
