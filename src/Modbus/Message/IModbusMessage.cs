namespace ZalmeMex.Modbus.Message
{
    /// <summary>
    /// A Modbus request or response: the slave address, then the protocol data unit (function code
    /// and data).
    /// </summary>
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }

        byte SlaveAddress { get; set; }

        /// <summary>
        /// Slave address followed by the protocol data unit.
        /// </summary>
        byte[] MessageFrame { get; }

        /// <summary>
        /// Function code followed by the data.
        /// </summary>
        byte[] ProtocolDataUnit { get; }

        /// <summary>
        /// Transaction id of the MBAP header (Modbus TCP only).
        /// </summary>
        ushort TransactionId { get; set; }

        /// <summary>
        /// Fills the message from a frame (slave address first).
        /// </summary>
        void Initialize(byte[] frame);
    }

    /// <summary>
    /// A request, which can tell whether a response answers it.
    /// </summary>
    public interface IModbusRequest : IModbusMessage
    {
        void ValidateResponse(IModbusMessage response);
    }
}
