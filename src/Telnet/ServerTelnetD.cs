/*
 * Runs a blocking TCP accept loop on PortNumber over all IPv4 interfaces and hands each accepted
 * socket to a new TelnetConnection. Stop ends the loop by clearing KeepRunning and closing the
 * socket InitServer stored.
 */
using System.Net;
using System.Net.Sockets;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Telnet
{
	public class ServerTelnetD
	{
		public int PortNumber = 4001;
		private const int BacklogSize = 20;
		public CompasGlobals CompasMonitoringGlobals;
		public bool KeepRunning;
		private Socket _socket;
		public ServerTelnetD(CompasGlobals compasMonitoringGlobals)
		{
			this.KeepRunning = true;
			this.CompasMonitoringGlobals = compasMonitoringGlobals;
		}
		public void InitServer()
		{
			this.KeepRunning = true;
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			_socket = socket;
			socket.Bind(new IPEndPoint(IPAddress.Any, PortNumber));
			socket.Listen(BacklogSize);
			// KeepRunning is only checked after Accept returns, so clearing it alone would leave
			// the thread waiting for one more client.
			while (this.KeepRunning)
			{
				Socket aClientSocket = socket.Accept();
				new TelnetConnection(aClientSocket, this.CompasMonitoringGlobals);
			}
		}

		/// <summary>
		/// Closes the listening socket: the waiting Accept ends and InitServer returns by an exception.
		/// </summary>
		public void Stop()
		{
			this.KeepRunning = false;
			if (_socket != null)
			{
				_socket.Close();
			}
		}
	}
}
