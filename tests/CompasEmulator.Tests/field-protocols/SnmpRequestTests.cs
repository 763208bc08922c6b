using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xunit;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The SNMP polling of an Ethernet device (SnmpDevice.RefreshEntries asks its OIDs through
    /// SnmpRequest), against the tests' SNMP agent on 127.0.0.1 (SnmpTestAgent).
    /// </summary>
    public class SnmpRequestTests
    {
        [Fact]
        public void ReadsTheValuesOfTheAskedOidsFromTheDevice()
        {
            // A DC system's battery voltage (hundredths of a volt) and the site's name.
            using (var agent = new SnmpTestAgent())
            {
                agent.Set("1.3.6.1.4.1.7309.4.1.1.1.0", SnmpVarBind.TagInteger, "5412");
                agent.Set("1.3.6.1.4.1.7309.4.1.2.1.0", SnmpVarBind.TagOctetString, "North Hill");
                var request = new SnmpRequest("127.0.0.1", (uint)agent.Port, "public");
                List<nsoftware.IPWorksSSNMP.SNMPObject> result = request.MakeSnmpRequest(new List<string> { "1.3.6.1.4.1.7309.4.1.1.1.0", "1.3.6.1.4.1.7309.4.1.2.1.0" });

                Assert.Equal("public", agent.Community);
                Assert.Equal(2, result.Count);
                Assert.Equal("1.3.6.1.4.1.7309.4.1.1.1.0", result[0].Oid);
                Assert.Equal("5412", result[0].Value);
                Assert.Equal("1.3.6.1.4.1.7309.4.1.2.1.0", result[1].Oid);
                Assert.Equal("North Hill", result[1].Value);
            }
        }

        [Fact]
        public void ASilentDeviceGivesAnEmptyListAfterTheTimeout()
        {
            // A port that never answers: the request gives up after its 2 s timeout, without throwing.
            using (var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var request = new SnmpRequest("127.0.0.1", (uint)((IPEndPoint)silent.Client.LocalEndPoint).Port, "public");
                Assert.Empty(request.MakeSnmpRequest(new List<string> { "1.3.6.1.4.1.7309.4.1.1.1.0" }));
            }
        }
    }
}
