namespace ZalmeMex.Modbus.Data
{
    /// <summary>
    /// Data carried in a Modbus message: discretes packed in bits or registers in big-endian words.
    /// </summary>
    public interface IModbusMessageDataCollection
    {
        /// <summary>
        /// The data as sent on the wire.
        /// </summary>
        byte[] NetworkBytes { get; }

        /// <summary>
        /// Number of bytes of NetworkBytes.
        /// </summary>
        byte ByteCount { get; }
    }
}
