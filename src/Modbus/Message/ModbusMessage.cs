using System;
using ZalmeMex.Modbus.Utility;

namespace ZalmeMex.Modbus.Message
{
    /// <summary>
    /// Base of every request and response.
    /// </summary>
    public abstract class ModbusMessage : IModbusMessage
    {
        private readonly ModbusMessageImpl _messageImpl;

        internal ModbusMessage()
        {
            _messageImpl = new ModbusMessageImpl();
        }

        internal ModbusMessage(byte slaveAddress, byte functionCode)
        {
            _messageImpl = new ModbusMessageImpl(slaveAddress, functionCode);
        }

        internal ModbusMessageImpl MessageImpl
        {
            get { return _messageImpl; }
        }

        public ushort TransactionId
        {
            get { return _messageImpl.TransactionId; }
            set { _messageImpl.TransactionId = value; }
        }

        public byte FunctionCode
        {
            get { return _messageImpl.FunctionCode; }
            set { _messageImpl.FunctionCode = value; }
        }

        public byte SlaveAddress
        {
            get { return _messageImpl.SlaveAddress; }
            set { _messageImpl.SlaveAddress = value; }
        }

        /// <summary>
        /// The first coil or register named, in the messages that carry one.
        /// </summary>
        public ushort StartAddress
        {
            get { return _messageImpl.StartAddress.Value; }
            set { _messageImpl.StartAddress = value; }
        }

        /// <summary>
        /// How many coils or registers, in the messages that carry it; at most
        /// MaximumNumberOfPoints.
        /// </summary>
        public ushort NumberOfPoints
        {
            get { return _messageImpl.NumberOfPoints.Value; }
            set
            {
                if (value > MaximumNumberOfPoints)
                {
                    throw new ArgumentOutOfRangeException("NumberOfPoints", "Maximum amount of data " + MaximumNumberOfPoints
                        + (MaximumNumberOfPoints == Modbus.MaximumDiscreteRequestResponseSize ? " coils." : " registers."));
                }
                _messageImpl.NumberOfPoints = value;
            }
        }

        /// <summary>
        /// The most coils or registers a request may name (a read, a write of registers).
        /// </summary>
        internal virtual int MaximumNumberOfPoints
        {
            get { return ushort.MaxValue; }
        }

        /// <summary>
        /// The bytes of data that follow, in the messages that carry it.
        /// </summary>
        public byte ByteCount
        {
            get { return _messageImpl.ByteCount.Value; }
            set { _messageImpl.ByteCount = value; }
        }

        public byte[] MessageFrame
        {
            get { return _messageImpl.MessageFrame; }
        }

        public virtual byte[] ProtocolDataUnit
        {
            get { return _messageImpl.ProtocolDataUnit; }
        }

        /// <summary>
        /// Size of the shortest valid frame of this message, slave address included.
        /// </summary>
        public abstract int MinimumFrameSize { get; }

        public void Initialize(byte[] frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException("frame");
            }
            if (frame.Length < MinimumFrameSize)
            {
                throw new FormatException("Message frame must contain at least " + MinimumFrameSize + " bytes of data.");
            }
            _messageImpl.Initialize(frame);
            InitializeUnique(frame);
        }

        protected abstract void InitializeUnique(byte[] frame);

        /// <summary>
        /// Reads the start address and the number of points at bytes 2 and 4 of a frame.
        /// </summary>
        protected void InitializeStartAndNumberOfPoints(byte[] frame)
        {
            StartAddress = ModbusUtility.NetworkToHostUInt16(frame, 2);
            NumberOfPoints = ModbusUtility.NetworkToHostUInt16(frame, 4);
        }

        /// <summary>
        /// A write's response must name the start address and the number of points of its request.
        /// </summary>
        internal void ValidateStartAndNumberOfPoints(IModbusMessage response)
        {
            var typedResponse = (ModbusMessage)response;
            if (StartAddress != typedResponse.StartAddress || NumberOfPoints != typedResponse.NumberOfPoints)
            {
                throw new System.IO.IOException("Response does not match the request.");
            }
        }
    }
}
