using System;
using System.Collections.Generic;
using ZalmeMex.Modbus.Data;
using ZalmeMex.Modbus.Utility;

namespace ZalmeMex.Modbus.Message
{
    /// <summary>
    /// Answer to a read of coils or discrete inputs: a byte count, then the bits packed.
    /// </summary>
    internal class ReadCoilsInputsResponse : ReadResponse<DiscreteCollection>
    {
        public ReadCoilsInputsResponse()
        {
        }

        public ReadCoilsInputsResponse(byte functionCode, byte slaveAddress, byte byteCount, DiscreteCollection data) : base(slaveAddress, functionCode)
        {
            ByteCount = byteCount;
            Data = data;
        }

        protected override DiscreteCollection DataOf(byte[] bytes)
        {
            return new DiscreteCollection(bytes);
        }
    }

    /// <summary>
    /// Answer to a read of holding or input registers: a byte count, then the registers.
    /// </summary>
    internal class ReadHoldingInputRegistersResponse : ReadResponse<RegisterCollection>
    {
        public ReadHoldingInputRegistersResponse()
        {
        }

        public ReadHoldingInputRegistersResponse(byte functionCode, byte slaveAddress, RegisterCollection data) : base(slaveAddress, functionCode)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            ByteCount = data.ByteCount;
            Data = data;
        }

        protected override RegisterCollection DataOf(byte[] bytes)
        {
            return new RegisterCollection(bytes);
        }
    }

    /// <summary>
    /// Answer to a read: a byte count, then the data.
    /// </summary>
    internal abstract class ReadResponse<TData> : ModbusMessageWithData<TData> where TData : IModbusMessageDataCollection
    {
        protected ReadResponse()
        {
        }

        protected ReadResponse(byte slaveAddress, byte functionCode) : base(slaveAddress, functionCode)
        {
        }

        public override int MinimumFrameSize
        {
            get { return 3; }
        }

        /// <summary>
        /// The data the byte-count bytes of a frame hold.
        /// </summary>
        protected abstract TData DataOf(byte[] bytes);

        protected override void InitializeUnique(byte[] frame)
        {
            if (frame.Length < 3 + frame[2])
            {
                throw new FormatException("Message frame data segment does not contain enough bytes.");
            }
            ByteCount = frame[2];
            Data = DataOf(CollectionUtility.Slice(frame, 3, ByteCount));
        }
    }

    /// <summary>
    /// Exception response: the function code with its high bit set, then the exception code.
    /// </summary>
    public class SlaveExceptionResponse : ModbusMessage
    {
        public SlaveExceptionResponse()
        {
        }

        public SlaveExceptionResponse(byte slaveAddress, byte functionCode, byte exceptionCode) : base(slaveAddress, functionCode)
        {
            SlaveExceptionCode = exceptionCode;
        }

        public byte SlaveExceptionCode
        {
            get { return MessageImpl.ExceptionCode.Value; }
            set { MessageImpl.ExceptionCode = value; }
        }

        public override int MinimumFrameSize
        {
            get { return 3; }
        }

        public override string ToString()
        {
            return "Function Code: " + FunctionCode + Environment.NewLine + "Exception Code: " + SlaveExceptionCode;
        }

        protected override void InitializeUnique(byte[] frame)
        {
            if (FunctionCode <= Modbus.ExceptionOffset)
            {
                throw new FormatException("Invalid function code value for SlaveExceptionResponse.");
            }
            SlaveExceptionCode = frame[2];
        }
    }
}
