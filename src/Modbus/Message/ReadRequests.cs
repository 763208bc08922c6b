/*
 * Read requests. ReadRequest reads the start address and the number of points from frame bytes 2
 * to 5, and accepts a response only if its byte count equals ExpectedByteCount. The two subclasses
 * supply that count and the cap on points. Coils and inputs pack eight points to a byte, while
 * each register takes two bytes. The cap is enforced by ModbusMessage's NumberOfPoints setter,
 * both when the request is built and when a frame is parsed.
 */
namespace ZalmeMex.Modbus.Message
{
    /// <summary>
    /// Read coils (1) or discrete inputs (2).
    /// </summary>
    public class ReadCoilsInputsRequest : ReadRequest
    {
        public ReadCoilsInputsRequest()
        {
        }

        public ReadCoilsInputsRequest(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints) : base(functionCode, slaveAddress, startAddress, numberOfPoints)
        {
        }

        internal override int MaximumNumberOfPoints
        {
            // With this cap, the NumberOfPoints setter throws ArgumentOutOfRangeException above
            // 2040, and its message says "coils".
            get { return Modbus.MaximumDiscreteRequestResponseSize; }
        }

        internal override int ExpectedByteCount
        {
            // Rounds up to whole bytes: 10 points give (10 + 7) / 8 = 2, 16 give 2, and 17 give 3.
            // The ushort is widened to int, so adding 7 cannot wrap.
            get { return (NumberOfPoints + 7) / 8; }
        }
    }

    /// <summary>
    /// Read holding registers (3) or input registers (4).
    /// </summary>
    public class ReadHoldingInputRegistersRequest : ReadRequest
    {
        public ReadHoldingInputRegistersRequest()
        {
        }

        public ReadHoldingInputRegistersRequest(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints) : base(functionCode, slaveAddress, startAddress, numberOfPoints)
        {
        }

        internal override int MaximumNumberOfPoints
        {
            get { return Modbus.MaximumRegisterRequestResponseSize; }
        }

        internal override int ExpectedByteCount
        {
            // Example: 3 registers give 6 bytes; the cap of 127 registers gives 254, which still
            // fits the one-byte count of the response.
            get { return NumberOfPoints * 2; }
        }
    }

    /// <summary>
    /// A read: the start address and the number of points; its response carries the bytes they take.
    /// </summary>
    public abstract class ReadRequest : ModbusMessage, IModbusRequest
    {
        internal ReadRequest()
        {
        }

        /// <summary>
        /// The base constructor takes the slave address first, while this one takes the function
        /// code first, so the arguments are swapped on purpose in the call.
        /// </summary>
        internal ReadRequest(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints) : base(slaveAddress, functionCode)
        {
            StartAddress = startAddress;
            NumberOfPoints = numberOfPoints;
        }

        public override int MinimumFrameSize
        {
            // Slave address, function code, two-byte start address and two-byte count: 1 + 1 + 2 +
            // 2 = 6.
            get { return 6; }
        }

        /// <summary>
        /// The byte count the response to this request must give.
        /// </summary>
        internal abstract int ExpectedByteCount { get; }

        public void ValidateResponse(IModbusMessage response)
        {
            // The cast throws InvalidCastException for a response that is not a ModbusMessage.
            // ByteCount throws InvalidOperationException when the response has no byte count set.
            byte byteCount = ((ModbusMessage)response).ByteCount;
            if (ExpectedByteCount != byteCount)
            {
                throw new System.IO.IOException("Unexpected byte count. Expected " + ExpectedByteCount + ", received " + byteCount + ".");
            }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            // Initialize has already checked that the frame has at least 6 bytes, so bytes 2 to 5
            // are present.
            InitializeStartAndNumberOfPoints(frame);
        }
    }
}
