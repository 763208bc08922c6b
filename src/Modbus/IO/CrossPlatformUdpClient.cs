/*
 * Gives a connected UdpClient the stream shape that transports read and write. Write sends its
 * bytes as one datagram. Read receives a datagram into _pending only when the previous one is used
 * up, then hands it out over as many calls as the callers' counts need, with _pendingOffset
 * marking the next byte.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ZalmeMex.Modbus.IO
{
    /// <summary>
    /// A connected UdpClient as a stream: each Write sends one datagram, a Read takes the next
    /// datagram and hands out its bytes.
    /// </summary>
    internal class CrossPlatformUdpClient : IStreamResource
    {
        private UdpClient _udpClient;
        /// <summary>
        /// Starts empty, so the first Read receives a datagram.
        /// </summary>
        private byte[] _pending = new byte[0];
        private int _pendingOffset;

        public CrossPlatformUdpClient(UdpClient udpClient)
        {
            if (udpClient == null)
            {
                throw new ArgumentNullException("udpClient");
            }
            _udpClient = udpClient;
        }

        public int InfiniteTimeout
        {
            get { return Timeout.Infinite; }
        }

        public virtual int ReadTimeout
        {
            get { return _udpClient.Client.ReceiveTimeout; }
            set { _udpClient.Client.ReceiveTimeout = value; }
        }

        public virtual int WriteTimeout
        {
            get { return _udpClient.Client.SendTimeout; }
            set { _udpClient.Client.SendTimeout = value; }
        }

        /// <summary>
        /// Drops only the unread rest of the current datagram; datagrams already queued in the
        /// socket stay there.
        /// </summary>
        public void DiscardInBuffer()
        {
            _pending = new byte[0];
            _pendingOffset = 0;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (_pendingOffset >= _pending.Length)
            {
                // Blocks until a datagram arrives or ReadTimeout passes.
                IPEndPoint remote = null;
                _pending = _udpClient.Receive(ref remote);
                _pendingOffset = 0;
            }
            // With a 12-byte datagram and two reads of 7, the first copies 7 bytes and the second
            // the remaining 5; a third Read receives a new datagram. An empty datagram makes Read
            // return 0.
            int n = Math.Min(count, _pending.Length - _pendingOffset);
            Buffer.BlockCopy(_pending, _pendingOffset, buffer, offset, n);
            _pendingOffset += n;
            return n;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            // Copied to its own array because UdpClient.Send sends from index 0 of the array it
            // gets.
            var datagram = new byte[count];
            Buffer.BlockCopy(buffer, offset, datagram, 0, count);
            _udpClient.Send(datagram, count);
        }

        public void Dispose()
        {
            if (_udpClient != null)
            {
                _udpClient.Close();
                _udpClient = null;
            }
        }
    }
}
