/*
 * Runs a small MQTT broker on raw TCP. Start opens a listener whose background accept thread gives
 * each new connection its own thread running MqttBrokerClient.Serve. Serve reads the CONNECT
 * packet, checks the user through the broker, answers with CONNACK and only then registers the
 * client, after which it loops over incoming packets. PUBLISH packets go to OnPublish, which
 * raises the event and then Dispatch sends a copy to every registered client with a matching
 * filter. The client list is shared under _clientsLock, each client's filters under their own
 * lock, and each client's socket writes under _writeLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZalmeMex.CustLibs.Mqtt.Messages;
using ZalmeMex.Monitoring;

namespace ZalmeMex.CustLibs.Mqtt
{
    public delegate void MqttClientConnectedEventHandler(MqttBrokerClient client);

    public delegate void MqttClientDisconnectedEventHandler(MqttBrokerClient client);

    /// <summary>
    /// Tells whether a user name and password may connect.
    /// </summary>
    public delegate bool MqttUserAuthenticationDelegate(string username, string password);

    /// <summary>
    /// A small MQTT 3.1.1 broker: clients connect over TCP, subscribe with + and # filters, and
    /// each published message goes to the subscribers of its topic (at QoS 0) and to
    /// MqttMsgPublishReceivedDirectHandler.
    /// </summary>
    public class MqttBroker
    {
        /// <summary>
        /// Guards _clients; callers copy the list under it and then send or close outside the lock.
        /// </summary>
        private readonly object _clientsLock = new object();
        /// <summary>
        /// Holds only clients that passed CONNECT and authentication: OnClientConnected adds them
        /// and OnClientDisconnected removes them.
        /// </summary>
        private readonly List<MqttBrokerClient> _clients = new List<MqttBrokerClient>();
        private readonly int _port;
        private TcpListener _listener;
        private Thread _acceptThread;
        /// <summary>
        /// Volatile so the accept thread sees Stop's false, though the loop usually ends because
        /// the stopped listener makes AcceptTcpClient throw.
        /// </summary>
        private volatile bool _running;

        public MqttBroker(CompasGlobals compasGlobals, int port)
        {
            CompasGlobals = compasGlobals;
            _port = port;
        }

        /// <summary>
        /// Raised on the client's own serve thread, after its CONNACK has been sent and it has
        /// joined the client list.
        /// </summary>
        public event MqttClientConnectedEventHandler ClientConnected;

        /// <summary>
        /// Raised on the client's serve thread, once per registered client, after its socket is
        /// closed.
        /// </summary>
        public event MqttClientDisconnectedEventHandler ClientDisconnected;

        /// <summary>
        /// Raised for each message a client publishes.
        /// </summary>
        public event MqttMsgPublishEventHandler MqttMsgPublishReceivedDirectHandler;

        /// <summary>
        /// Checks the user of each CONNECT; null lets everybody in.
        /// </summary>
        public MqttUserAuthenticationDelegate UserAuth;

        public CompasGlobals CompasGlobals { get; private set; }

        /// <summary>
        /// The port listened on (the one given, or the one taken when 0 was given).
        /// </summary>
        public int Port
        {
            // Before Start this is the port given; after Start it is the listener's real port, so
            // a broker built with 0 reports the port the system chose.
            get { return _listener != null ? ((IPEndPoint)_listener.LocalEndpoint).Port : _port; }
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Any, _port);
            _listener.Start();
            _running = true;
            // A background thread, so it does not keep the process alive.
            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "MqttBroker" };
            _acceptThread.Start();
        }

        public void Stop()
        {
            // Stopping the listener makes the blocked AcceptTcpClient throw, which ends
            // AcceptLoop.
            _running = false;
            if (_listener != null)
            {
                _listener.Stop();
            }
            // Closes a copy because each closed client's Serve ends in OnClientDisconnected, which
            // removes it from _clients.
            List<MqttBrokerClient> clients;
            lock (_clientsLock)
            {
                clients = new List<MqttBrokerClient>(_clients);
            }
            foreach (MqttBrokerClient client in clients)
            {
                client.Close();
            }
        }

        /// <summary>
        /// Sends a message from the broker itself to the subscribers of the topic.
        /// </summary>
        public void DirectPublish(string topic, byte[] payload)
        {
            // Unlike OnPublish, this does not raise MqttMsgPublishReceivedDirectHandler.
            Dispatch(topic, payload, false);
        }

        public void AppendDebugInfo(StringBuilder strb)
        {
            // The lock is held while writing so the list cannot change; Subscriptions returns its
            // own copy.
            lock (_clientsLock)
            {
                strb.Append("MQTT broker on port " + Port + ", " + _clients.Count + " client(s)\r\n");
                foreach (MqttBrokerClient client in _clients)
                {
                    strb.Append(client.ClientId + " (" + client.RemoteEndPoint + ")");
                    strb.Append(" subscriptions: " + string.Join(", ", client.Subscriptions.ToArray()) + "\r\n");
                }
            }
        }

        /// <summary>
        /// Any of the three listener exceptions ends the loop for good; nothing restarts it.
        /// </summary>
        private void AcceptLoop()
        {
            while (_running)
            {
                TcpClient tcpClient;
                try
                {
                    tcpClient = _listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (InvalidOperationException)
                {
                    break;
                }
                MqttBrokerClient client;
                try
                {
                    // The constructor reads the remote end point, which throws when the peer has
                    // already reset the connection.
                    client = new MqttBrokerClient(this, tcpClient);
                }
                catch (SocketException)
                {
                    // Reset by the peer before it was accepted: it has no remote end point left.
                    tcpClient.Close();
                    continue;
                }
                // The client is not in _clients yet; Serve adds it only after a successful
                // CONNECT.
                new Thread(client.Serve) { IsBackground = true, Name = "MqttBroker client" }.Start();
            }
        }

        internal bool Authenticate(string username, string password)
        {
            // Read once into a local so a concurrent change cannot leave the check calling a null
            // delegate.
            MqttUserAuthenticationDelegate auth = UserAuth;
            return auth == null || auth(username, password);
        }

        internal void OnClientConnected(MqttBrokerClient client)
        {
            lock (_clientsLock)
            {
                _clients.Add(client);
            }
            // Called outside the lock so a handler may use the broker without deadlocking.
            MqttClientConnectedEventHandler handler = ClientConnected;
            if (handler != null)
            {
                handler(client);
            }
        }

        internal void OnClientDisconnected(MqttBrokerClient client)
        {
            bool removed;
            lock (_clientsLock)
            {
                removed = _clients.Remove(client);
            }
            MqttClientDisconnectedEventHandler handler = ClientDisconnected;
            // Raising only when the client was found keeps the event at most once per client.
            if (removed && handler != null)
            {
                handler(client);
            }
        }

        internal void OnPublish(MqttBrokerClient sender, string topic, byte[] message, byte qosLevel, bool retain)
        {
            MqttMsgPublishEventHandler handler = MqttMsgPublishReceivedDirectHandler;
            if (handler != null)
            {
                // The event fires before delivery; the sender also gets its own message back if
                // one of its filters matches.
                handler(sender, new MqttMsgPublishEventArgs(topic, message, false, qosLevel, retain));
            }
            Dispatch(topic, message, retain);
        }

        private void Dispatch(string topic, byte[] message, bool retain)
        {
            List<MqttBrokerClient> clients;
            lock (_clientsLock)
            {
                // Sending to a slow client can block, so the lock covers only the copy, never the
                // writes.
                clients = new List<MqttBrokerClient>(_clients);
            }
            foreach (MqttBrokerClient client in clients)
            {
                // One match is enough, so overlapping filters still give the client a single copy.
                if (client.IsSubscribed(topic))
                {
                    client.SendPublish(topic, message);
                }
            }
        }
    }

    /// <summary>
    /// One client connected to the broker.
    /// </summary>
    public class MqttBrokerClient
    {
        private readonly MqttBroker _broker;
        private readonly TcpClient _tcpClient;
        private readonly Stream _stream;
        private readonly object _writeLock = new object();
        /// <summary>
        /// Filters exactly as the client sent them, without duplicates. They are locked on the list
        /// itself because dispatch threads read them while the serve thread changes them.
        /// </summary>
        private readonly List<string> _subscriptions = new List<string>();

        internal MqttBrokerClient(MqttBroker broker, TcpClient tcpClient)
        {
            _broker = broker;
            _tcpClient = tcpClient;
            _stream = tcpClient.GetStream();
            RemoteEndPoint = tcpClient.Client.RemoteEndPoint.ToString();
            // Stays empty until the CONNECT packet is read.
            ClientId = string.Empty;
        }

        public string ClientId { get; private set; }

        public string Username { get; private set; }

        public string RemoteEndPoint { get; private set; }

        public List<string> Subscriptions
        {
            get { lock (_subscriptions) { return new List<string>(_subscriptions); } }
        }

        internal bool IsSubscribed(string topic)
        {
            lock (_subscriptions)
            {
                foreach (string filter in _subscriptions)
                {
                    if (MqttPacket.TopicMatches(filter, topic))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal void Serve()
        {
            bool connected = false;
            try
            {
                MqttPacket connect = MqttPacket.Read(_stream);
                // Any first packet other than CONNECT closes the connection without a CONNACK.
                if (connect == null || connect.Type != MqttPacket.Connect)
                {
                    return;
                }
                int offset = 0;
                MqttPacket.ReadString(connect.Body, ref offset);
                // The protocol level, then the flags (a truncated packet throws IOException).
                byte flags = (byte)MqttPacket.ReadUInt16(connect.Body, ref offset);
                // The keep-alive interval, read and ignored; no timeout is applied.
                MqttPacket.ReadUInt16(connect.Body, ref offset);
                ClientId = MqttPacket.ReadString(connect.Body, ref offset);
                // Flag 0x04 is the will flag: the will topic and will message are skipped, not
                // kept.
                if ((flags & 0x04) != 0)
                {
                    MqttPacket.ReadString(connect.Body, ref offset);
                    MqttPacket.ReadString(connect.Body, ref offset);
                }
                // Flags 0x80 and 0x40 mark a user name and a password; when absent, Authenticate
                // receives null for them.
                string username = (flags & 0x80) != 0 ? MqttPacket.ReadString(connect.Body, ref offset) : null;
                string password = (flags & 0x40) != 0 ? MqttPacket.ReadString(connect.Body, ref offset) : null;
                Username = username;
                if (!_broker.Authenticate(username, password))
                {
                    // Return code 4: bad user name or password.
                    Send(new MqttPacket(MqttPacket.ConnAck, 0, new byte[] { 0, 4 }));
                    return;
                }
                Send(new MqttPacket(MqttPacket.ConnAck, 0, new byte[] { 0, 0 }));
                // Set before registering so that the finally block unregisters the client on every
                // later exit.
                connected = true;
                _broker.OnClientConnected(this);

                while (true)
                {
                    MqttPacket packet = MqttPacket.Read(_stream);
                    // A null packet or DISCONNECT ends the loop normally; IOException and
                    // ObjectDisposedException end it silently through the catches below.
                    if (packet == null || packet.Type == MqttPacket.Disconnect)
                    {
                        break;
                    }
                    switch (packet.Type)
                    {
                        case MqttPacket.Publish:
                            string topic;
                            byte[] message;
                            // When ParsePublish returns an acknowledgement, it is sent before the
                            // message is passed on.
                            MqttPacket ack = packet.ParsePublish(out topic, out message);
                            if (ack != null)
                            {
                                Send(ack);
                            }
                            _broker.OnPublish(this, topic, message, packet.QosLevel, packet.Retain);
                            break;
                        case MqttPacket.PubRel:
                            int relOffset = 0;
                            // PUBREL is answered with PUBCOMP carrying the same packet id.
                            Send(MqttPacket.WithId(MqttPacket.PubComp, 0, MqttPacket.ReadUInt16(packet.Body, ref relOffset)));
                            break;
                        case MqttPacket.Subscribe:
                            {
                                int o = 0;
                                ushort id = MqttPacket.ReadUInt16(packet.Body, ref o);
                                var granted = new List<byte>();
                                MqttPacket.AddUInt16(granted, id);
                                // Each filter is followed by one requested-QoS byte, skipped by
                                // o++, and each is granted QoS 0; two filters give a SUBACK body
                                // of the two id bytes, then 0, 0.
                                while (o < packet.Body.Length)
                                {
                                    string filter = MqttPacket.ReadString(packet.Body, ref o);
                                    o++;
                                    lock (_subscriptions)
                                    {
                                        if (!_subscriptions.Contains(filter))
                                        {
                                            _subscriptions.Add(filter);
                                        }
                                    }
                                    granted.Add(0);
                                }
                                Send(new MqttPacket(MqttPacket.SubAck, 0, granted.ToArray()));
                                break;
                            }
                        case MqttPacket.Unsubscribe:
                            {
                                int o = 0;
                                ushort id = MqttPacket.ReadUInt16(packet.Body, ref o);
                                while (o < packet.Body.Length)
                                {
                                    string filter = MqttPacket.ReadString(packet.Body, ref o);
                                    lock (_subscriptions)
                                    {
                                        // Filters are compared as exact strings; removing an
                                        // unknown filter does nothing.
                                        _subscriptions.Remove(filter);
                                    }
                                }
                                Send(MqttPacket.WithId(MqttPacket.UnsubAck, 0, id));
                                break;
                            }
                        // Other packet types, such as PUBACK, are read and ignored.
                        case MqttPacket.PingReq:
                            Send(new MqttPacket(MqttPacket.PingResp, 0, null));
                            break;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                // Runs on every exit, including a failed authentication, so the socket is always
                // closed.
                Close();
                if (connected)
                {
                    _broker.OnClientDisconnected(this);
                }
            }
        }

        /// <summary>
        /// Called from dispatching threads. A write failure closes the socket, which makes this
        /// client's next read in Serve fail and so unregisters it.
        /// </summary>
        internal void SendPublish(string topic, byte[] message)
        {
            try
            {
                Send(MqttPacket.MakePublish(topic, message, 0, false, 0));
            }
            catch (IOException)
            {
                Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// The whole packet is built first and written under the lock, so packets from the serve
        /// thread and from dispatching threads never interleave on the stream.
        /// </summary>
        private void Send(MqttPacket packet)
        {
            byte[] bytes = packet.ToBytes();
            lock (_writeLock)
            {
                _stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Called from Stop, from Serve's finally block and after a failed send, so it can run more
        /// than once for the same client.
        /// </summary>
        internal void Close()
        {
            _tcpClient.Close();
        }
    }
}
