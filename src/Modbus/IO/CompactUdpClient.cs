/*
 * Adapts a UdpClient for a platform without socket timeouts: both timeouts read as -1, meaning no
 * timeout, and setting either one throws InvalidOperationException.
 */
using System;
using System.Net.Sockets;

namespace ZalmeMex.Modbus.IO
{
    internal class CompactUdpClient : CrossPlatformUdpClient
    {
        public CompactUdpClient(UdpClient udpClient) : base(udpClient) { }

        public override int ReadTimeout
        {
            get
            {
                return -1;
            }
            // Any assignment throws, even assigning -1, so callers must not set a timeout on this
            // client.
            set
            {
                throw new InvalidOperationException("Resources.TimeoutNotSupported");
            }
        }

        public override int WriteTimeout
        {
            get
            {
                return -1;
            }
            set
            {
                throw new InvalidOperationException("Resources.TimeoutNotSupported");
            }
        }
    }
}
