/*
 * Builds a site in-process, hands an accepted loopback socket to a TelnetConnection, writes the
 * control-table dump followed by an "end" marker line, and reads the client side until that marker
 * arrives to check that the first control's name was printed.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;
using ZalmeMex.Telnet;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by running each site of the catalogue and asking its Telnet dump every table.
    /// </summary>
    public class FieldProtocolsSweepFaultTests
    {
        [Fact]
        public void TelnetDumpOfTheControlsListsThoseNeverExecuted()
        {
            // "control" with the site's controls, none executed yet: the unhandled error ended the whole program.
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            // Fills the site's default inventory, which gives TableControl the entries asserted
            // below.
            globals.Devices.InitDefaultIfNoInventory();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                var connection = new TelnetConnection(listener.AcceptSocket(), globals);
                listener.Stop();
                Assert.NotEmpty(globals.Site.TableControl);
                EquipmentTelnet.OutputTableControl(globals.Site, connection);
                // The marker line tells the read loop where the dump ends.
                connection.Writer.WriteLine("end");
                // A read that waits longer than 5 s throws instead of hanging the test.
                client.ReceiveTimeout = 5000;
                var text = new StringBuilder();
                var buffer = new byte[4096];
                // The dump can arrive in several chunks, so text accumulates until the marker is
                // seen.
                while (!text.ToString().Contains("end\r\n"))
                {
                    int n = client.GetStream().Read(buffer, 0, buffer.Length);
                    // A zero-byte read means the server side closed before the marker arrived.
                    Assert.True(n > 0);
                    text.Append(Encoding.UTF8.GetString(buffer, 0, n));
                }
                Assert.Contains(globals.Site.TableControl.List[0].Name, text.ToString());
            }
        }
    }
}
