using System;

namespace ZalmeMex.Modbus.IO
{
    /// <summary>
    /// The stream a transport reads and writes: a TCP connection, a UDP client or a serial port.
    /// </summary>
    public interface IStreamResource : IDisposable
    {
        int InfiniteTimeout { get; }

        int ReadTimeout { get; set; }

        int WriteTimeout { get; set; }

        void DiscardInBuffer();

        int Read(byte[] buffer, int offset, int count);

        void Write(byte[] buffer, int offset, int count);
    }
}
