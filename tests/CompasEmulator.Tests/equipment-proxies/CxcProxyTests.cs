using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZalmeMex.Equipments;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Site 61 (CXC Monitoring with SNMP) polls a CXC controller on port 161 of the host its setting names (the tests'
    /// App.config: 127.0.0.1). The test runs a small SNMP agent there, as SnmpRequestTests does, answering every asked
    /// OID: the DC system bus voltage and battery current with the values below, every other OID with 0.
    /// </summary>
    [Collection("Program")]
    public class CxcProxyTests : IDisposable
    {
        private readonly UdpClient _agent;
        private readonly Thread _agentThread;
        private volatile bool _stop;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>
        {
            { "1.3.6.1.4.1.7309.4.1.1.1.0", "5412" },   // battery (bus) voltage, hundredths of a volt
            { "1.3.6.1.4.1.7309.4.1.1.3.0", "-250" },   // battery current, hundredths of an ampere
        };

        public CxcProxyTests()
        {
            _agent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 161));
            _agent.Client.ReceiveTimeout = 500;
            _agentThread = new Thread(Answer) { IsBackground = true };
            _agentThread.Start();
        }

        private void Answer()
        {
            while (!_stop)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = _agent.Receive(ref from);
                    SnmpPacket request = SnmpPacket.Decode(data, data.Length);
                    var response = new SnmpPacket
                    {
                        Version = request.Version,
                        Community = request.Community,
                        PduType = SnmpPacket.GetResponse,
                        RequestId = request.RequestId
                    };
                    foreach (SnmpVarBind vb in request.VarBinds)
                    {
                        string value;
                        response.VarBinds.Add(SnmpVarBind.FromText(vb.Oid, SnmpVarBind.TagInteger, _values.TryGetValue(vb.Oid, out value) ? value : "0"));
                    }
                    byte[] answer = response.Encode();
                    _agent.Send(answer, answer.Length, from);
                }
                catch (SocketException)
                {
                    // receive timeout: look at the stop flag again
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        public void Dispose()
        {
            _stop = true;
            _agentThread.Join(5000);
            _agent.Close();
        }

        [Fact]
        public void CxcProxiesFillTheMonitoredSiteAndItsDcSystemFromTheControllersSnmpValues()
        {
            using (var site = new EmulatedSite("61"))
            {
                DcSystem dc = site.Equipment<DcSystem>();                   // /site/1/site/1/energy_system/1/dc_system/1
                Assert.NotNull(dc);
                Assert.NotNull(dc.ProxyDcSystemCxc);
                Site monitored = site.Globals.Site.DicoMonitoredSites[1];
                Assert.NotNull(monitored.ProxyCXC);
                Assert.Equal("127.0.0.1", EmulatedSite.Data(monitored, 1));     // the controller's address

                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(dc, 11) == "54.1"));
                Assert.Equal("-2.5", EmulatedSite.Data(dc, 61));

                _values["1.3.6.1.4.1.7309.4.1.1.1.0"] = "5350";                  // the next poll follows the controller
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(dc, 11) == "53.5"));
            }
        }
    }
}
