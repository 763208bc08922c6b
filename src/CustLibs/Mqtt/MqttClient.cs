/*
 * Runs an MQTT session over a TCP stream, wrapped in TLS when secure. Connect opens the stream,
 * starts a background receive thread on it and then sends CONNECT. The two threads meet through a
 * reset event and a shared return code, which the receive thread fills in when CONNACK arrives.
 * Once the broker accepts, a one-second timer sends a ping whenever nothing has been written for
 * half the keep-alive period. Every write goes through Send under one lock, which callers, the
 * timer and the receive thread's acknowledgements all share. Close is reached from all of them;
 * its null checks make repeat calls skip what is already released.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using ZalmeMex.CustLibs.Mqtt.Messages;

namespace ZalmeMex.CustLibs.Mqtt
{
    /// <summary>
    /// Chooses the TLS version for a secure connection. ToSslProtocols maps TLSv1_0 and TLSv1_1 to
    /// their own versions and every other value, None and SSLv3 included, to TLS 1.2.
    /// </summary>
    public enum MqttSslProtocols
    {
        None,
        SSLv3,
        TLSv1_0,
        TLSv1_1,
        TLSv1_2
    }

    /// <summary>
    /// An MQTT 3.1.1 client over TCP, or TLS when secure: connects, subscribes, publishes at QoS 0
    /// and raises MqttMsgPublishReceived for each message the broker sends.
    /// </summary>
    public class MqttClient
    {
        /// <summary>
        /// Sent in CONNECT. KeepAlive sends a ping once more than half of it (60 × 500 = 30 000 ms)
        /// passes with no write.
        /// </summary>
        private const ushort KeepAlivePeriodSeconds = 60;
        /// <summary>
        /// How long Connect waits for CONNACK before it closes the connection and throws.
        /// </summary>
        private const int ConnAckTimeoutMs = 10000;

        /// <summary>
        /// Serializes writes to _stream and its replacement by null in Close, so packets from
        /// callers, the keep-alive timer and the receive thread do not interleave on the wire.
        /// </summary>
        private readonly object _writeLock = new object();
        private readonly string _brokerHostName;
        private readonly int _brokerPort;
        private readonly bool _secure;
        private readonly X509Certificate _caCert;
        private readonly X509Certificate _clientCert;
        private readonly MqttSslProtocols _sslProtocol;
        private TcpClient _tcpClient;
        private Stream _stream;
        private Thread _receiveThread;
        private Timer _keepAliveTimer;
        /// <summary>
        /// The last packet id handed out; only NextMessageId changes it, atomically.
        /// </summary>
        private int _messageId;
        /// <summary>
        /// Environment.TickCount of the last write, set by Send and read by KeepAlive.
        /// </summary>
        private int _lastSendTick;
        /// <summary>
        /// Set by the receive thread on CONNACK and again when the thread ends, so Connect stops
        /// waiting as soon as the connection drops.
        /// </summary>
        private readonly ManualResetEvent _connAckReceived = new ManualResetEvent(false);
        /// <summary>
        /// Written by the receive thread before it sets _connAckReceived; 0xFF here means no usable
        /// CONNACK was seen.
        /// </summary>
        private byte _connAckReturnCode;

        /// <summary>
        /// The client of the broker at brokerHostName:brokerPort; logger is the owner's log, kept
        /// for it.
        /// </summary>
        public MqttClient(object logger, string brokerHostName, int brokerPort, bool secure, X509Certificate caCert, X509Certificate clientCert, MqttSslProtocols sslProtocol)
        {
            Logger = logger;
            _brokerHostName = brokerHostName;
            _brokerPort = brokerPort;
            _secure = secure;
            _caCert = caCert;
            _clientCert = clientCert;
            _sslProtocol = sslProtocol;
        }

        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        public event EventHandler ConnectionClosed;

        public object Logger { get; private set; }

        /// <summary>
        /// True only between an accepted CONNACK and the next Close.
        /// </summary>
        public bool IsConnected { get; private set; }

        public string ClientId { get; private set; }

        /// <summary>
        /// Connects and returns the broker's CONNACK return code (0: accepted).
        /// </summary>
        public byte Connect(string clientId, string username, string password)
        {
            ClientId = clientId;
            _tcpClient = new TcpClient();
            _tcpClient.Connect(_brokerHostName, _brokerPort);
            Stream stream = _tcpClient.GetStream();
            if (_secure)
            {
                // The callback also accepts a broker certificate with chain errors, provided the
                // configured CA appears in its chain.
                var ssl = new SslStream(stream, false, ValidateServerCertificate);
                var clientCerts = new X509CertificateCollection();
                if (_clientCert != null)
                {
                    clientCerts.Add(_clientCert);
                }
                // Authenticates against the broker host name at the protocol ToSslProtocols picks,
                // offering the client certificate if one was given; the final false skips the
                // revocation check.
                ssl.AuthenticateAsClient(_brokerHostName, clientCerts, ToSslProtocols(_sslProtocol), false);
                stream = ssl;
            }
            _stream = stream;

            // Builds the CONNECT variable header and payload in the order the protocol fixes: the
            // protocol name, level 4 (3.1.1), the flags and the keep-alive, then the client id,
            // username and password.
            var body = new List<byte>();
            MqttPacket.AddString(body, "MQTT");
            body.Add(4);
            // 0x02 asks for a clean session, and 0x80 and 0x40 announce the username and password
            // fields written below, so each flag must stay in step with its field. With both given
            // the flags are 0xC2.
            byte flags = 0x02;
            if (username != null)
            {
                flags |= 0x80;
            }
            if (password != null)
            {
                flags |= 0x40;
            }
            body.Add(flags);
            MqttPacket.AddUInt16(body, KeepAlivePeriodSeconds);
            MqttPacket.AddString(body, clientId);
            if (username != null)
            {
                MqttPacket.AddString(body, username);
            }
            if (password != null)
            {
                MqttPacket.AddString(body, password);
            }

            // Reset and seeded before the thread starts, so an answer from an earlier attempt
            // isn't taken for this one, and a drop without CONNACK returns 0xFF.
            _connAckReceived.Reset();
            _connAckReturnCode = 0xFF;
            // The thread takes the stream as its argument, so it keeps reading this connection
            // even after Close nulls _stream.
            _receiveThread = new Thread(ReceiveLoop) { IsBackground = true, Name = "MqttClient " + clientId };
            // Started before CONNECT is sent, so the CONNACK is read as soon as it arrives.
            _receiveThread.Start(stream);
            Send(new MqttPacket(MqttPacket.Connect, 0, body.ToArray()));

            // On timeout the connection is torn down and an exception thrown. A dropped connection
            // instead sets the event early and falls through with code 0xFF, which is then closed
            // and returned.
            if (!_connAckReceived.WaitOne(ConnAckTimeoutMs))
            {
                Close();
                throw new IOException("No CONNACK from " + _brokerHostName + ":" + _brokerPort + ".");
            }
            // Only code 0 marks the client connected and starts the timer. Any refusal closes the
            // connection but still returns the broker's code to the caller.
            if (_connAckReturnCode == 0)
            {
                IsConnected = true;
                // Ticks every second, starting after one second; KeepAlive itself decides whether
                // a ping is due.
                _keepAliveTimer = new Timer(KeepAlive, null, 1000, 1000);
            }
            else
            {
                Close();
            }
            return _connAckReturnCode;
        }

        /// <summary>
        /// Sends one SUBSCRIBE for all topics, each with the QoS at the same index, so qosLevels
        /// needs at least as many entries as topics. It returns the packet id; ReceiveLoop has no
        /// case that matches it to a SUBACK.
        /// </summary>
        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            ushort messageId = NextMessageId();
            var body = new List<byte>();
            MqttPacket.AddUInt16(body, messageId);
            for (int i = 0; i < topics.Length; i++)
            {
                MqttPacket.AddString(body, topics[i]);
                body.Add(qosLevels[i]);
            }
            // MQTT 3.1.1 requires flags 0x02 on SUBSCRIBE.
            Send(new MqttPacket(MqttPacket.Subscribe, 0x02, body.ToArray()));
            return messageId;
        }

        /// <summary>
        /// Publishes at QoS 0, not retained.
        /// </summary>
        public ushort Publish(string topic, byte[] message)
        {
            // QoS 0 carries no packet id, hence the 0 passed and returned.
            Send(MqttPacket.MakePublish(topic, message, 0, false, 0));
            return 0;
        }

        /// <summary>
        /// Sending DISCONNECT is best effort. If the stream is already gone, Send throws
        /// IOException, which is swallowed so that Close still runs.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                Send(new MqttPacket(MqttPacket.Disconnect, 0, null));
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Close();
        }

        /// <summary>
        /// Serializes the packet before taking the lock, so only the write and flush are held under
        /// it. It throws IOException once Close has nulled _stream.
        /// </summary>
        private void Send(MqttPacket packet)
        {
            byte[] bytes = packet.ToBytes();
            lock (_writeLock)
            {
                if (_stream == null)
                {
                    throw new IOException("Not connected.");
                }
                _stream.Write(bytes, 0, bytes.Length);
                _stream.Flush();
                // Any write counts as activity, so publishes and acknowledgements also put off the
                // next ping.
                _lastSendTick = Environment.TickCount;
            }
        }

        /// <summary>
        /// Increments atomically, keeps the low 16 bits and skips 0, which MQTT does not allow as a
        /// packet id. When the counter reaches 65536 the masked value is 0, so the method recurses
        /// and returns 1, from 65537.
        /// </summary>
        private ushort NextMessageId()
        {
            int id = Interlocked.Increment(ref _messageId) & 0xFFFF;
            return id == 0 ? NextMessageId() : (ushort)id;
        }

        private void KeepAlive(object state)
        {
            // Runs every second. With a 60 s keep-alive, a ping goes out once more than 30 000 ms
            // have passed since the last write, and a failed send closes the connection.
            if (IsConnected && Environment.TickCount - _lastSendTick > KeepAlivePeriodSeconds * 500)
            {
                try
                {
                    Send(new MqttPacket(MqttPacket.PingReq, 0, null));
                }
                catch (Exception)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Runs on the background thread of one connection, reading packets until the stream ends
        /// or fails and handling each by type. Other types, such as SUBACK and PINGRESP, are read
        /// and dropped.
        /// </summary>
        private void ReceiveLoop(object state)
        {
            var stream = (Stream)state;
            try
            {
                while (true)
                {
                    MqttPacket packet = MqttPacket.Read(stream);
                    // Null means the broker closed the stream between packets.
                    if (packet == null)
                    {
                        break;
                    }
                    switch (packet.Type)
                    {
                        case MqttPacket.ConnAck:
                            // The return code is CONNACK's second body byte; a body shorter than
                            // two bytes counts as no answer.
                            _connAckReturnCode = packet.Body.Length > 1 ? packet.Body[1] : (byte)0xFF;
                            _connAckReceived.Set();
                            break;
                        case MqttPacket.Publish:
                            string topic;
                            byte[] message;
                            // The QoS 1 or 2 acknowledgement is sent before the handler runs, so
                            // it goes out however long the handler takes.
                            MqttPacket ack = packet.ParsePublish(out topic, out message);
                            if (ack != null)
                            {
                                Send(ack);
                            }
                            // Copied to a local so that a handler removed on another thread
                            // between the check and the call isn't invoked as null.
                            MqttMsgPublishEventHandler handler = MqttMsgPublishReceived;
                            if (handler != null)
                            {
                                // Handlers run on the receive thread, and no further packet is
                                // read until they return.
                                handler(this, new MqttMsgPublishEventArgs(topic, message, packet.Dup, packet.QosLevel, packet.Retain));
                            }
                            break;
                        case MqttPacket.PubRel:
                            int offset = 0;
                            // Answers PUBREL with a PUBCOMP of the same id, the last step of a QoS
                            // 2 receipt begun by the PUBREC that ParsePublish built.
                            Send(MqttPacket.WithId(MqttPacket.PubComp, 0, MqttPacket.ReadUInt16(packet.Body, ref offset)));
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
                // Wakes a Connect that is still waiting; it then finds 0xFF unless a CONNACK came.
                _connAckReceived.Set();
                // Read before Close clears it, so ConnectionClosed is raised only when an accepted
                // connection ends, not after a refused CONNACK or a Connect timeout.
                bool wasConnected = IsConnected;
                Close();
                EventHandler closed = ConnectionClosed;
                if (wasConnected && closed != null)
                {
                    closed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears IsConnected first, then releases the timer and stream under null checks, so a
        /// second call finds nothing left to release. The stream is nulled under the write lock, so
        /// a Send in progress finishes before it goes.
        /// </summary>
        private void Close()
        {
            IsConnected = false;
            if (_keepAliveTimer != null)
            {
                _keepAliveTimer.Dispose();
                _keepAliveTimer = null;
            }
            lock (_writeLock)
            {
                if (_stream != null)
                {
                    _stream.Close();
                    _stream = null;
                }
            }
            if (_tcpClient != null)
            {
                _tcpClient.Close();
            }
        }

        /// <summary>
        /// Accepts a clean validation outright. Otherwise it needs a configured CA and a chain, and
        /// looks for a chain element whose raw length and hash string equal the CA's. If one is
        /// found, only chain errors are forgiven: RemoteCertificateChainErrors alone returns true,
        /// but adding RemoteCertificateNameMismatch returns false, as does a CA missing from the
        /// chain.
        /// </summary>
        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            if (_caCert == null || chain == null)
            {
                return false;
            }
            foreach (X509ChainElement element in chain.ChainElements)
            {
                if (element.Certificate.RawData.Length == _caCert.GetRawCertData().Length && element.Certificate.GetCertHashString() == _caCert.GetCertHashString())
                {
                    return (sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.None;
                }
            }
            return false;
        }

        private static SslProtocols ToSslProtocols(MqttSslProtocols protocol)
        {
            switch (protocol)
            {
                case MqttSslProtocols.TLSv1_0:
                    return SslProtocols.Tls;
                case MqttSslProtocols.TLSv1_1:
                    return SslProtocols.Tls11;
                default:
                    return SslProtocols.Tls12;
            }
        }
    }
}
