/*
 * Re-exposes TcpListener's protected Active flag as a public read-only property, so callers can
 * check whether listening started.
 */
using System.Net;
using System.Net.Sockets;

namespace ZalmeMex.Monitoring
{
    public class TcpListenerExtended : TcpListener
    {
        public TcpListenerExtended(IPEndPoint localEndPoint) : base(localEndPoint)
        {
        }

        public TcpListenerExtended(IPAddress localAddress, int port) : base(localAddress, port)
        {
        }

        public new bool Active
        {
            get { return base.Active; }
        }
    }
}
