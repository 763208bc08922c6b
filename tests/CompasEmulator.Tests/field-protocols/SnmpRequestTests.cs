using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The SNMP polling of an Ethernet device (SnmpDevice.RefreshEntries asks its OIDs through
    /// SnmpRequest), against a small SNMP agent on 127.0.0.1 run by the test.
    /// </summary>
    public class SnmpRequestTests : IDisposable
    {
        private readonly UdpClient _agent;
        private readonly Thread _agentThread;
        private readonly Dictionary<string, SnmpVarBind> _mib = new Dictionary<string, SnmpVarBind>();
        private string _communityReceived;

        public SnmpRequestTests()
        {
            _agent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            _agent.Client.ReceiveTimeout = 5000;
            _agentThread = new Thread(AnswerOneRequest) { IsBackground = true };
        }

        private int AgentPort
        {
            get { return ((IPEndPoint)_agent.Client.LocalEndPoint).Port; }
        }

        private void AnswerOneRequest()
        {
            try
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data = _agent.Receive(ref from);
                SnmpPacket request = SnmpPacket.Decode(data, data.Length);
                _communityReceived = request.Community;
                var response = new SnmpPacket
                {
                    Version = request.Version,
                    Community = request.Community,
                    PduType = SnmpPacket.GetResponse,
                    RequestId = request.RequestId
                };
                foreach (SnmpVarBind vb in request.VarBinds)
                {
                    response.VarBinds.Add(_mib.ContainsKey(vb.Oid) ? _mib[vb.Oid] : new SnmpVarBind(vb.Oid, SnmpVarBind.TagNoSuchObject, null));
                }
                byte[] answer = response.Encode();
                _agent.Send(answer, answer.Length, from);
            }
            catch (SocketException)
            {
            }
        }

        public void Dispose()
        {
            _agent.Close();
            if (_agentThread.IsAlive)
            {
                _agentThread.Join(5000);
            }
        }

        [Fact]
        public void ReadsTheValuesOfTheAskedOidsFromTheDevice()
        {
            // A DC system's battery voltage (hundredths of a volt) and the site's name.
            _mib["1.3.6.1.4.1.7309.4.1.1.1.0"] = SnmpVarBind.FromText("1.3.6.1.4.1.7309.4.1.1.1.0", SnmpVarBind.TagInteger, "5412");
            _mib["1.3.6.1.4.1.7309.4.1.2.1.0"] = SnmpVarBind.FromText("1.3.6.1.4.1.7309.4.1.2.1.0", SnmpVarBind.TagOctetString, "North Hill");
            _agentThread.Start();

            var request = new SnmpRequest("127.0.0.1", (uint)AgentPort, "public");
            List<nsoftware.IPWorksSSNMP.SNMPObject> result = request.MakeSnmpRequest(new List<string> { "1.3.6.1.4.1.7309.4.1.1.1.0", "1.3.6.1.4.1.7309.4.1.2.1.0" });

            Assert.Equal("public", _communityReceived);
            Assert.Equal(2, result.Count);
            Assert.Equal("1.3.6.1.4.1.7309.4.1.1.1.0", result[0].Oid);
            Assert.Equal("5412", result[0].Value);
            Assert.Equal("1.3.6.1.4.1.7309.4.1.2.1.0", result[1].Oid);
            Assert.Equal("North Hill", result[1].Value);
        }

        [Fact]
        public void ASilentDeviceGivesAnEmptyListAfterTheTimeout()
        {
            // The agent never answers: the request gives up after its 2 s timeout, without throwing.
            var request = new SnmpRequest("127.0.0.1", (uint)AgentPort, "public");
            List<nsoftware.IPWorksSSNMP.SNMPObject> result = request.MakeSnmpRequest(new List<string> { "1.3.6.1.4.1.7309.4.1.1.1.0" });

            Assert.Empty(result);
        }
    }
}
