using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using ZalmeMex.Modbus.IO;
using ZalmeMex.Modbus.Message;

namespace ZalmeMex.Modbus.Device
{
    /// <summary>
    /// A Modbus TCP slave: accepts masters on a TcpListener and answers each one on its own thread.
    /// </summary>
    public partial class ModbusTcpSlave : ModbusSlave
    {
        private readonly object _mastersLock = new object();
        private readonly Dictionary<string, ModbusMasterTcpConnection> _masters = new Dictionary<string, ModbusMasterTcpConnection>();
        private readonly object _serveLock = new object();
        private TcpListener _server;

        private ModbusTcpSlave(byte unitId, TcpListener tcpListener) : base(unitId, new UnusedSlaveTransport())
        {
            if (tcpListener == null)
            {
                throw new ArgumentNullException("tcpListener");
            }
            _server = tcpListener;
        }

        /// <summary>
        /// A slave serving its own default data store on the listener.
        /// </summary>
        public static ModbusTcpSlave CreateTcp(byte unitId, TcpListener tcpListener)
        {
            return new ModbusTcpSlave(unitId, tcpListener);
        }

        /// <summary>
        /// The masters connected now, by remote end point.
        /// </summary>
        public ReadOnlyCollectionOfTcpClients Masters
        {
            get
            {
                lock (_mastersLock)
                {
                    var clients = new List<TcpClient>();
                    foreach (ModbusMasterTcpConnection connection in _masters.Values)
                    {
                        clients.Add(connection.TcpClient);
                    }
                    return new ReadOnlyCollectionOfTcpClients(clients);
                }
            }
        }

        /// <summary>
        /// Starts the listener and accepts masters in the background; returns at once.
        /// </summary>
        public override void Listen()
        {
            _server.Start();
            _server.BeginAcceptTcpClient(AcceptCompleted, _server);
        }

        private void AcceptCompleted(IAsyncResult ar)
        {
            var listener = (TcpListener)ar.AsyncState;
            TcpClient client;
            try
            {
                client = listener.EndAcceptTcpClient(ar);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                return;
            }
            catch (InvalidOperationException)
            {
                return;
            }

            var connection = new ModbusMasterTcpConnection(client, this);
            connection.ModbusMasterTcpConnectionClosed += OnMasterConnectionClosed;
            lock (_mastersLock)
            {
                _masters[connection.EndPoint] = connection;
            }
            connection.Start();

            try
            {
                listener.BeginAcceptTcpClient(AcceptCompleted, listener);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void OnMasterConnectionClosed(object sender, EventArgs e)
        {
            var connection = (ModbusMasterTcpConnection)sender;
            lock (_mastersLock)
            {
                _masters.Remove(connection.EndPoint);
            }
        }

        /// <summary>
        /// Applies a request received by a connection; partial so a host can feed the data store
        /// before the request and act on what it wrote after. One request at a time, as the host
        /// may point DataStore at another store for each.
        /// </summary>
        internal IModbusMessage ServeRequest(IModbusMessage request)
        {
            lock (_serveLock)
            {
                OnRequestReceived(request);
                IModbusMessage response = ApplyRequest(request);
                OnRequestApplied(request);
                return response;
            }
        }

        partial void OnRequestReceived(IModbusMessage request);

        partial void OnRequestApplied(IModbusMessage request);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_server != null)
                {
                    _server.Stop();
                    _server = null;
                }
                List<ModbusMasterTcpConnection> connections;
                lock (_mastersLock)
                {
                    connections = new List<ModbusMasterTcpConnection>(_masters.Values);
                    _masters.Clear();
                }
                foreach (ModbusMasterTcpConnection connection in connections)
                {
                    connection.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A snapshot of the connected masters.
    /// </summary>
    public class ReadOnlyCollectionOfTcpClients : System.Collections.ObjectModel.ReadOnlyCollection<TcpClient>
    {
        public ReadOnlyCollectionOfTcpClients(IList<TcpClient> list) : base(list)
        {
        }
    }
}
