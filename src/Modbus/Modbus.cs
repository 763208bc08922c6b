/*
 * Constants of the Modbus protocol used by the message classes and the factory: function codes,
 * exception codes, limits on points, and values for coils.
 */
namespace ZalmeMex.Modbus
{
    /// <summary>
    /// Function codes, exception codes and sizes of the Modbus application protocol.
    /// </summary>
    internal static class Modbus
    {
        public const byte ReadCoils = 1;
        public const byte ReadInputs = 2;
        public const byte ReadHoldingRegisters = 3;
        public const byte ReadInputRegisters = 4;
        public const byte WriteSingleCoil = 5;
        public const byte WriteSingleRegister = 6;
        public const byte WriteMultipleCoils = 15;
        public const byte WriteMultipleRegisters = 16;

        /// <summary>
        /// SlaveExceptionResponse rejects any function code at or below this value.
        /// </summary>
        public const byte ExceptionOffset = 128;

        public const byte IllegalFunction = 1;
        public const byte IllegalDataAddress = 2;
        public const byte IllegalDataValue = 3;
        public const byte SlaveDeviceFailure = 4;

        /// <summary>
        /// WriteSingleCoilRequestResponse sends CoilOn for true and CoilOff for false as the
        /// register value.
        /// </summary>
        public const ushort CoilOn = 0xFF00;
        public const ushort CoilOff = 0x0000;

        /// <summary>
        /// ReadCoilsInputsRequest uses this as its cap, and the NumberOfPoints error message says
        /// "coils" when the cap equals it.
        /// </summary>
        public const int MaximumDiscreteRequestResponseSize = 2040;
        public const int MaximumRegisterRequestResponseSize = 127;

        public const int MbapHeaderSize = 6;
        public const int DefaultTimeout = 1000;

        public const byte DefaultIpSlaveUnitId = 0;
    }
}
