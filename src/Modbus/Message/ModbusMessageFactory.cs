/*
 * Turns a raw frame (slave address first, function code second) into a typed message.
 * CreateModbusMessage builds the type with new T() and calls Initialize, which checks that type's
 * MinimumFrameSize, reads the address and function code, and then lets the subclass parse its own
 * fields. CreateModbusRequest checks a three-byte floor and chooses the request type from the
 * function code, with each pair of read codes sharing one class.
 */
using System;

namespace ZalmeMex.Modbus.Message
{
    /// <summary>
    /// Builds messages from frames (slave address first).
    /// </summary>
    public static class ModbusMessageFactory
    {
        /// <summary>
        /// This is only the factory's floor; each type then enforces its own MinimumFrameSize in
        /// Initialize. A three-byte frame with function code 1 passes here and then throws
        /// FormatException there, because ReadRequest needs 6 bytes.
        /// </summary>
        private const int MinRequestFrameLength = 3;

        public static T CreateModbusMessage<T>(byte[] frame) where T : IModbusMessage, new()
        {
            var message = new T();
            message.Initialize(frame);
            return message;
        }

        /// <summary>
        /// The request of the frame's function code; an unknown code gives IllegalFunctionRequest.
        /// </summary>
        public static IModbusMessage CreateModbusRequest(byte[] frame)
        {
            if (frame == null || frame.Length < MinRequestFrameLength)
            {
                throw new FormatException("Argument 'frame' must have a length of at least " + MinRequestFrameLength + " bytes.");
            }

            IModbusMessage request;
            // Byte 0 is the slave address, so byte 1 is the function code. Initialize stores that
            // code, which is how codes 1 and 2 (or 3 and 4) can share one request class.
            switch (frame[1])
            {
                case Modbus.ReadCoils:
                case Modbus.ReadInputs:
                    request = CreateModbusMessage<ReadCoilsInputsRequest>(frame);
                    break;
                case Modbus.ReadHoldingRegisters:
                case Modbus.ReadInputRegisters:
                    request = CreateModbusMessage<ReadHoldingInputRegistersRequest>(frame);
                    break;
                case Modbus.WriteSingleCoil:
                    request = CreateModbusMessage<WriteSingleCoilRequestResponse>(frame);
                    break;
                case Modbus.WriteSingleRegister:
                    request = CreateModbusMessage<WriteSingleRegisterRequestResponse>(frame);
                    break;
                case Modbus.WriteMultipleCoils:
                    request = CreateModbusMessage<WriteMultipleCoilsRequest>(frame);
                    break;
                case Modbus.WriteMultipleRegisters:
                    request = CreateModbusMessage<WriteMultipleRegistersRequest>(frame);
                    break;
                default:
                    // Any other code, one with the high bit set included, gives a request that
                    // keeps only the slave address and the function code.
                    request = CreateModbusMessage<IllegalFunctionRequest>(frame);
                    break;
            }
            return request;
        }
    }

    /// <summary>
    /// A request whose function code the slave does not serve.
    /// </summary>
    internal class IllegalFunctionRequest : ModbusMessage
    {
        public override int MinimumFrameSize
        {
            // Two bytes, the address and the function code, are all it reads, so every frame that
            // passed the factory's three-byte check is accepted.
            get { return 2; }
        }

        protected override void InitializeUnique(byte[] frame)
        {
        }
    }
}
