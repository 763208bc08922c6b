using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xunit;
using ZalmeMex.Features.Ethernet.DevSnmp;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The SNMP polling of an Ethernet device (SnmpDevice.RefreshEntries asks its OIDs through
    /// SnmpRequest) when the device does not answer. The values read from an answering device:
    /// devices/EthernetSnmpDeviceTests.
    /// </summary>
    public class SnmpRequestTests
    {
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
