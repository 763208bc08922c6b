using System;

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
    }
}
