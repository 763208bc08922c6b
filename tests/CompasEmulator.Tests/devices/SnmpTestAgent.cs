/*
 * A test SNMP responder: a background thread receives each UDP datagram, decodes it, and replies
 * to the sender with a GetResponse carrying the request's version, community and request id. Each
 * requested OID is answered from the table filled by Set, or from Default when it is absent. Set
 * and the reply loop share that table under one lock. Dispose raises the stop flag, waits for the
 * thread, then closes the socket.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// A small SNMP agent of the tests on 127.0.0.1 (port 0: a free one): it answers each get with the values set in it,
    /// and the other OIDs with Default (noSuchObject), until disposed (at most 120 s).
    /// </summary>
    public sealed class SnmpTestAgent : IDisposable
    {
        private readonly UdpClient _udp;
        private readonly Thread _thread;
        private readonly Dictionary<string, SnmpVarBind> _mib = new Dictionary<string, SnmpVarBind>();
        private volatile bool _stop;
        /// <summary>
        /// Called under the table lock for each unset OID, so replacing it changes later replies.
        /// </summary>
        public Func<string, SnmpVarBind> Default = oid => new SnmpVarBind(oid, SnmpVarBind.TagNoSuchObject, null);
        public int Requests;
        public string Community;

        public SnmpTestAgent(int port = 0)
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            // Without this timeout Receive would block until the next datagram, and the stop flag
            // would go unseen.
            _udp.Client.ReceiveTimeout = 500;
            _thread = new Thread(Answer) { IsBackground = true };
            _thread.Start();
        }

        public int Port
        {
            // With port 0 the OS picks a free port; this reads back the one actually bound.
            get { return ((IPEndPoint)_udp.Client.LocalEndPoint).Port; }
        }

        public void Set(string oid, byte tag, string text)
        {
            lock (_mib) _mib[oid] = SnmpVarBind.FromText(oid, tag, text);
        }

        private void Answer()
        {
            var sw = Stopwatch.StartNew();
            while (!_stop && sw.Elapsed < TimeSpan.FromSeconds(120))
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = _udp.Receive(ref from);
                    SnmpPacket request = SnmpPacket.Decode(data, data.Length);
                    // Holds only the last request's community, for tests to check what the caller
                    // sent.
                    Community = request.Community;
                    var response = new SnmpPacket
                    {
                        Version = request.Version,
                        Community = request.Community,
                        PduType = SnmpPacket.GetResponse,
                        RequestId = request.RequestId
                    };
                    lock (_mib)
                    {
                        // Replies keep request order; a repeated OID is answered once per
                        // occurrence.
                        foreach (SnmpVarBind vb in request.VarBinds)
                            response.VarBinds.Add(_mib.ContainsKey(vb.Oid) ? _mib[vb.Oid] : Default(vb.Oid));
                    }
                    byte[] answer = response.Encode();
                    _udp.Send(answer, answer.Length, from);
                    // Counted after the send, so a test that waits on Requests sees answers
                    // already delivered.
                    Interlocked.Increment(ref Requests);
                }
                catch (SocketException)
                {
                    // the receive timeout: look at the stop flag again
                }
                catch (ObjectDisposedException)
                {
                    // Reached when Dispose closes the socket during a Receive.
                    return;
                }
            }
        }

        public void Dispose()
        {
            _stop = true;
            _thread.Join(5000);
            _udp.Close();
        }
    }
}
