/*
 * Passes a transport's reads, writes and timeouts straight to the NetworkStream of a connected
 * TcpClient, which is taken afresh from GetStream on each call.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace ZalmeMex.Modbus.IO
{
    /// <summary>
    /// The stream of a connected TcpClient.
    /// </summary>
    internal class TcpClientAdapter : IStreamResource
    {
        private TcpClient _tcpClient;

        public TcpClientAdapter(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                throw new ArgumentNullException("tcpClient");
            }
            _tcpClient = tcpClient;
        }

        public int InfiniteTimeout
        {
            get { return Timeout.Infinite; }
        }

        public int ReadTimeout
        {
            // In milliseconds; a read that runs past it throws IOException from the stream.
            get { return _tcpClient.GetStream().ReadTimeout; }
            set { _tcpClient.GetStream().ReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return _tcpClient.GetStream().WriteTimeout; }
            set { _tcpClient.GetStream().WriteTimeout = value; }
        }

        public void Write(byte[] buffer, int offset, int size)
        {
            _tcpClient.GetStream().Write(buffer, offset, size);
        }

        public int Read(byte[] buffer, int offset, int size)
        {
            // May return fewer bytes than size, and 0 once the peer closed;
            // ModbusIpTransport.ReadExactly loops on this until a frame is complete.
            return _tcpClient.GetStream().Read(buffer, offset, size);
        }

        public void DiscardInBuffer()
        {
            _tcpClient.GetStream().Flush();
        }

        public void Dispose()
        {
            // Closing the client also closes its stream; nulling the field makes a second Dispose
            // do nothing.
            if (_tcpClient != null)
            {
                _tcpClient.Close();
                _tcpClient = null;
            }
        }
    }
}
