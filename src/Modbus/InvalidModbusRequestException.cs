using System;

namespace ZalmeMex.Modbus
{
    /// <summary>
    /// Raised on the slave for a request it can't serve; the slave answers it with an exception
    /// response carrying ExceptionCode.
    /// </summary>
    public class InvalidModbusRequestException : Exception
    {
        public InvalidModbusRequestException(byte exceptionCode) : base("Modbus exception code " + exceptionCode + ".")
        {
            ExceptionCode = exceptionCode;
        }

        public byte ExceptionCode { get; private set; }
    }
}
