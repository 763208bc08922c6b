using System;
using ZalmeMex.Modbus.Message;

namespace ZalmeMex.Modbus
{
    /// <summary>
    /// Raised on the master when a slave answers a request with a Modbus exception response.
    /// </summary>
    public class SlaveException : Exception
    {
        private readonly SlaveExceptionResponse _slaveExceptionResponse;

        public SlaveException()
        {
        }

        public SlaveException(string message) : base(message)
        {
        }

        internal SlaveException(SlaveExceptionResponse slaveExceptionResponse)
        {
            _slaveExceptionResponse = slaveExceptionResponse;
        }

        public override string Message
        {
            get
            {
                return _slaveExceptionResponse != null ? base.Message + Environment.NewLine + _slaveExceptionResponse : base.Message;
            }
        }

        public byte FunctionCode
        {
            get { return _slaveExceptionResponse != null ? _slaveExceptionResponse.FunctionCode : (byte)0; }
        }

        public byte SlaveExceptionCode
        {
            get { return _slaveExceptionResponse != null ? _slaveExceptionResponse.SlaveExceptionCode : (byte)0; }
        }

        public byte SlaveAddress
        {
            get { return _slaveExceptionResponse != null ? _slaveExceptionResponse.SlaveAddress : (byte)0; }
        }

        /// <summary>
        /// Whether the connection is worth opening again after this answer: only when a gateway
        /// reports that it cannot reach its target (exception codes 10, gateway path unavailable,
        /// and 11, gateway target device failed to respond); any other exception comes from a slave
        /// that answered, over a link that works.
        /// </summary>
        public bool ShouldResetConnectionOnFailure()
        {
            return SlaveExceptionCode == 10 || SlaveExceptionCode == 11;
        }
    }
}
