using System;
using System.Threading;
using ZalmeMex.Modbus.Message;

namespace ZalmeMex.Modbus.IO
{
    /// <summary>
    /// The transport of a slave that reads and writes its requests itself (the Modbus TCP slave,
    /// where each master connection has its own transport, and the RTU slave of an RS485 bus, which
    /// reads its serial port): it is never used.
    /// </summary>
    internal class UnusedSlaveTransport : ModbusTransport
    {
        public UnusedSlaveTransport() : base(new NullStream())
        {
        }

        internal override byte[] ReadRequest()
        {
            throw new NotSupportedException();
        }

        internal override IModbusMessage ReadResponse<T>()
        {
            throw new NotSupportedException();
        }

        internal override byte[] BuildMessageFrame(IModbusMessage message)
        {
            throw new NotSupportedException();
        }

        internal override void Write(IModbusMessage message)
        {
            throw new NotSupportedException();
        }

        private class NullStream : IStreamResource
        {
            public int InfiniteTimeout
            {
                get { return Timeout.Infinite; }
            }

            public int ReadTimeout { get; set; }

            public int WriteTimeout { get; set; }

            public void DiscardInBuffer()
            {
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                return 0;
            }

            public void Write(byte[] buffer, int offset, int count)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
