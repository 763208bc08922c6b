using System.Net;
using System.Net.Sockets;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Telnet
{
	public class ServerTelnetD
	{
		private const int PortNumber = 4001;
		private const int BacklogSize = 20;
		public CompasGlobals CompasMonitoringGlobals;
		public bool KeepRunning;
		public ServerTelnetD(CompasGlobals compasMonitoringGlobals)
		{
			this.KeepRunning = true;
			this.CompasMonitoringGlobals = compasMonitoringGlobals;
		}
		public void InitServer()
		{
			this.KeepRunning = true;
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socket.Bind(new IPEndPoint(IPAddress.Any, PortNumber));
			socket.Listen(BacklogSize);
			while (this.KeepRunning)
			{
				Socket aClientSocket = socket.Accept();
				new TelnetConnection(aClientSocket, this.CompasMonitoringGlobals);
			}
		}
	}
}
