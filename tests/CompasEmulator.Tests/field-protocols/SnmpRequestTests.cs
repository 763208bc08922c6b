using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using ZalmeMex.Features.Ethernet.DevModbus;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.Features.Log;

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

    /// <summary>
    /// The Modbus TCP polling of an Ethernet device (EthernetModbusDriver) when the device takes the connection but
    /// does not answer.
    /// </summary>
    public class EthernetModbusDriverTests
    {
        [Fact]
        public void ASilentDeviceFailsTheReadAfterTheTimeout()
        {
            // A port that accepts the connection and never answers: the read gives up after the driver's 1 s timeout.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                var driver = EthernetModbusDriver.GetOrCreate("127.0.0.1", (uint)((IPEndPoint)silent.LocalEndpoint).Port, new CircularLog("modbus", 10));
                Assert.True(driver.ModbusInitConnection());
                Task<ushort[]> read = Task.Run(() => driver.ReadMultipleHolidngRegisters(1, 0, 1));
                Assert.True(((IAsyncResult)read).AsyncWaitHandle.WaitOne(10000));
                Assert.IsAssignableFrom<IOException>(read.Exception.InnerException);
            }
            finally
            {
                silent.Stop();
            }
        }
    }
}
