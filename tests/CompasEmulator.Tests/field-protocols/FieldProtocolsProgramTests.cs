using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeMex.Authentication;
using ZalmeMex.Equipments;
using ZalmeMex.Modbus.Device;
using ZalmeMex.Monitoring;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Starts the program once, in this process, by StartedProgram (as Program.cs does: CompasMonitoring on the emulated
    /// CAN drivers, site 1), with free ports for the web server, the SNMP agent, the Modbus slave (CompasGlobals.ModbusPort, which
    /// has no argument) and the Telnet server (ServerTelnetD.PortNumber, 4001 by default), the traps sent to a
    /// receiver of the test, and the site's trap target 127.0.0.1 in the configuration it loads at its start.
    /// </summary>
    public sealed class FieldProtocolsProgramFixture : IDisposable
    {
        public const string Community = "admin:<default-admin-password>";

        public readonly CompasMonitoring Monitoring;
        public readonly int SnmpPort;
        public readonly int ModbusPort;
        public readonly int TelnetPort;
        public readonly UdpClient TrapReceiver;
        private readonly List<SnmpPacket> _traps = new List<SnmpPacket>();

        public FieldProtocolsProgramFixture()
        {
            TrapReceiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            ModbusPort = StartedProgram.FreePort();
            TelnetPort = StartedProgram.FreePort();
            Monitoring = StartedProgram.Start("1", globals =>
            {
                // The users' list is static: empty, as in a new process, before StartApplication adds the default users.
                Authenticator.CompasUsers.Clear();
                globals.ModbusPort = ModbusPort;
                globals.TelnetServer.PortNumber = TelnetPort;
                globals.Snmp.TrapPort = ((IPEndPoint)TrapReceiver.Client.LocalEndPoint).Port;
                // As configuration.xml gives it: the site's setting 611, "SNMP Trap Targets IP".
                globals.SiteConfig.SetFromXmlReaderEquipmentLoop(EquipmentConfig.GetXmlReaderAndGoToXpath(
                    new StringBuilder("<site id=\"1\"><config id=\"611\">127.0.0.1</config></site>"), "site"), true);
            });
            SnmpPort = Monitoring.CompasMonitoringGlobals.Snmp.AgentPort;

            // The agent and the slave run on threads of their own: wait until both answer.
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed < TimeSpan.FromSeconds(60) && Request(SnmpPacket.GetRequest, Snmp.RootOid + "1.0", 1000) == null)
            {
                Thread.Sleep(200);
            }
            while (sw.Elapsed < TimeSpan.FromSeconds(60) && !ModbusAnswers())
            {
                Thread.Sleep(200);
            }
        }

        private bool ModbusAnswers()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, ModbusPort);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// One SNMP v2c request to the agent's port on 127.0.0.1; null when nothing answers in time.
        /// </summary>
        public SnmpPacket Request(byte pduType, string oid, int timeoutMs = 5000, SnmpVarBind setValue = null, string community = Community)
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                udp.Client.ReceiveTimeout = timeoutMs;
                var request = new SnmpPacket { Community = community, PduType = pduType, RequestId = Environment.TickCount & 0xFFFF };
                request.VarBinds.Add(setValue ?? new SnmpVarBind(oid, SnmpVarBind.TagNull, null));
                byte[] data = request.Encode();
                udp.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, SnmpPort));
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] answer = udp.Receive(ref from);
                    return SnmpPacket.Decode(answer, answer.Length);
                }
                catch (SocketException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The first trap received with this snmpTrapOID and, when given, a binding of this text (the traps received
        /// are kept for the other tests).
        /// </summary>
        public SnmpPacket WaitForTrap(string trapOid, TimeSpan timeout, string boundText = null)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                lock (_traps)
                {
                    SnmpPacket found = _traps.Find(t => t.VarBinds.Count > 1 && t.VarBinds[1].ValueAsText == trapOid
                        && (boundText == null || t.VarBinds.Exists(vb => vb.ValueAsText == boundText)));
                    if (found != null)
                    {
                        return found;
                    }
                    int left = (int)(timeout - sw.Elapsed).TotalMilliseconds;
                    if (left <= 0)
                    {
                        return null;
                    }
                    TrapReceiver.Client.ReceiveTimeout = Math.Min(left, 1000);
                    try
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        byte[] data = TrapReceiver.Receive(ref from);
                        _traps.Add(SnmpPacket.Decode(data, data.Length));
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Raises the site's alarm "Monitoring Reboot Required" as a change needing a restart does, and waits until
        /// the alarm processing has it on.
        /// </summary>
        public ZalmeMex.Elements.ElementAlarm RaiseRebootAlarm()
        {
            Site site = Monitoring.CompasMonitoringGlobals.Site;
            site.ProxyS.MustReboot = true;
            ZalmeMex.Elements.ElementAlarm alarm = site.TableAlarm[1u];
            var sw = Stopwatch.StartNew();
            while (!alarm.IsOn && sw.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(100);
            }
            return alarm;
        }

        public void Dispose()
        {
            StartedProgram.Stop(Monitoring);
            TrapReceiver.Close();
        }
    }

    /// <summary>
    /// The field protocols of the running program: the SNMP agent (walk, get, set, MIB, traps), the Modbus TCP slave
    /// and the Telnet table dump.
    /// </summary>
    [Collection("Program")]
    public class FieldProtocolsProgramTests : IClassFixture<FieldProtocolsProgramFixture>
    {
        private readonly FieldProtocolsProgramFixture _program;

        public FieldProtocolsProgramTests(FieldProtocolsProgramFixture program)
        {
            _program = program;
        }

        [Fact]
        public void AManagerWalksTheTreeAndSetsASetting()
        {
            // The walk: get-next from the root until it leaves the subtree.
            var walked = new List<string>();
            string oid = Snmp.RootOid.TrimEnd('.');
            for (int i = 0; i < 5000; i++)
            {
                SnmpPacket answer = _program.Request(SnmpPacket.GetNextRequest, oid);
                Assert.NotNull(answer);
                SnmpVarBind vb = answer.VarBinds[0];
                if (vb.Type == SnmpVarBind.TagEndOfMibView || !vb.Oid.StartsWith(Snmp.RootOid, StringComparison.Ordinal))
                {
                    break;
                }
                walked.Add(vb.Oid);
                oid = vb.Oid;
            }
            Assert.Contains(Snmp.RootOid + "1.0", walked);
            Assert.Contains(Snmp.RootOid + "15.3.601.0", walked);
            Assert.Contains(walked, o => o.StartsWith(Snmp.RootOid + "20.1.", StringComparison.Ordinal));

            // The set of the site's setting 601, "Event Table Length", reaches the site.
            string lengthOid = Snmp.RootOid + "15.3.601.0";
            SnmpPacket set = _program.Request(SnmpPacket.SetRequest, lengthOid, 5000, SnmpVarBind.FromText(lengthOid, SnmpVarBind.TagOctetString, "150"));
            Assert.Equal(SnmpPacket.NoError, set.ErrorStatus);
            Assert.Equal(150u, _program.Monitoring.CompasMonitoringGlobals.Site._tableEventMaxLength);
            Assert.Equal("150", _program.Request(SnmpPacket.GetRequest, lengthOid).VarBinds[0].ValueAsText);

            // The name of a row is read-only.
            SnmpPacket readOnly = _program.Request(SnmpPacket.SetRequest, null, 5000, SnmpVarBind.FromText(Snmp.RootOid + "15.2.1.2.1", SnmpVarBind.TagOctetString, "x"));
            Assert.Equal(SnmpPacket.ReadOnly, readOnly.ErrorStatus);
        }

        [Fact]
        public void AUserWithoutWriteRightsReadsButCannotSet()
        {
            // user1 may read the site (its read users) but is not one of its write users.
            const string user1 = "user1:<default-admin-password>";
            string lengthOid = Snmp.RootOid + "15.3.601.0";
            SnmpPacket get = _program.Request(SnmpPacket.GetRequest, lengthOid, 5000, null, user1);
            Assert.Equal(SnmpPacket.NoError, get.ErrorStatus);
            string before = get.VarBinds[0].ValueAsText;

            SnmpPacket set = _program.Request(SnmpPacket.SetRequest, null, 5000, SnmpVarBind.FromText(lengthOid, SnmpVarBind.TagOctetString, "20"), user1);
            Assert.Equal(SnmpPacket.NoAccess, set.ErrorStatus);
            Assert.Equal(before, _program.Request(SnmpPacket.GetRequest, lengthOid).VarBinds[0].ValueAsText);
        }

        [Fact]
        public void TheMibNamesTheTablesWhereTheAgentServesThem()
        {
            var mib = new StringBuilder();
            _program.Monitoring.CompasMonitoringGlobals.Snmp.AddMibToStringBuilder(ref mib);
            Assert.Contains("siteConfig          OBJECT IDENTIFIER ::= { site 15 }", mib.ToString());

            SnmpPacket answer = _program.Request(SnmpPacket.GetNextRequest, Snmp.RootOid + "15");
            Assert.StartsWith(Snmp.RootOid + "15.1.0", answer.VarBinds[0].Oid);
        }

        [Fact]
        public void TheColdStartTrapReachesTheTrapReceiver()
        {
            SnmpPacket trap = _program.WaitForTrap("1.3.6.1.6.3.1.1.5.1", TimeSpan.FromSeconds(10));
            Assert.NotNull(trap);
            Assert.Equal(SnmpPacket.TrapV2, trap.PduType);
            Assert.Equal("1.3.6.1.2.1.1.3.0", trap.VarBinds[0].Oid);
        }

        [Fact]
        public void AWrongCommunityIsRefusedWithTheAuthenticationFailureTrap()
        {
            Assert.Null(_program.Request(SnmpPacket.GetRequest, Snmp.RootOid + "1.0", 1500, null, "admin:wrong"));
            // The slow pass of the scheduled tasks sends the trap.
            Assert.NotNull(_program.WaitForTrap("1.3.6.1.6.3.1.1.5.5", TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void AnAlarmOfTheSiteSendsItsTrap()
        {
            _program.RaiseRebootAlarm();
            // The event of the alarm goes out as the site's trap (its oid + "18.0.1") with the event's name.
            Assert.NotNull(_program.WaitForTrap(Snmp.RootOid + "18.0.1", TimeSpan.FromSeconds(20), "Monitoring Reboot Required"));
        }

        [Fact]
        public void AModbusMasterReadsTheAlarmsAndTheData()
        {
            Assert.True(_program.RaiseRebootAlarm().IsOn);
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, _program.ModbusPort);
                client.ReceiveTimeout = 5000;
                ModbusIpMaster master = ModbusIpMaster.CreateIp(client);
                // Units 1 to 4 are the DC systems; any other unit is the site.
                // Alarm id N is discrete input N (Modbus address N - 1): alarm 1 (reboot required) is on, alarm 2
                // (CAN addressing) off.
                Assert.Equal(new[] { true, false }, master.ReadInputs(100, 0, 2));
                // Input registers 5 to 10 (addresses 4 to 9): the site's date and time.
                ushort[] date = master.ReadInputRegisters(100, 4, 6);
                Assert.Equal(DateTime.Now.Year, date[2]);
                Assert.InRange(date[1], (ushort)1, (ushort)12);
            }
            // As any master sees it on the wire: the year (register 7) big-endian after the MBAP header.
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, _program.ModbusPort);
                client.ReceiveTimeout = 5000;
                NetworkStream stream = client.GetStream();
                // Transaction 0x0102, protocol 0, length 6, unit 100, function 4, address 6, one register.
                var request = new byte[] { 1, 2, 0, 0, 0, 6, 100, 4, 0, 6, 0, 1 };
                stream.Write(request, 0, request.Length);
                var response = new byte[11];
                for (int read = 0, n; read < response.Length; read += n)
                {
                    n = stream.Read(response, read, response.Length - read);
                    Assert.True(n > 0);
                }
                int year = DateTime.Now.Year;
                Assert.Equal(new byte[] { 1, 2, 0, 0, 0, 5, 100, 4, 2, (byte)(year >> 8), (byte)year }, response);
            }
        }

        [Fact]
        public void AModbusMasterWritesTheDcSystemsCoilAndItsControlRuns()
        {
            // Site 1's MCU 101 becomes DC system 1, with its controls open to Modbus (11: open the LVD, 12: close it).
            Func<DcSystem> dcSystem = () =>
            {
                DcSystem dc;
                EnergySystem es = _program.Monitoring.CompasMonitoringGlobals.Site.EnergySystem1;
                return es != null && es.DicoDcSystems.TryGetValue(1, out dc) && dc.ProxyDCSystemCar != null && dc.TableControl.Contains(11u) ? dc : null;
            };
            var sw = Stopwatch.StartNew();
            while (dcSystem() == null && sw.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(200);
            }
            Assert.NotNull(dcSystem());
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, _program.ModbusPort);
                client.ReceiveTimeout = 5000;
                ModbusIpMaster master = ModbusIpMaster.CreateIp(client);
                Assert.Equal(DateTime.Now.Year, master.ReadInputRegisters(1, 6, 1)[0]);
                // Data 32, the number of present rectifiers (a count), is input register 32.
                Assert.Equal(4, master.ReadInputRegisters(1, 31, 1)[0]);
                master.WriteSingleCoil(1, 10, true);
                Assert.True(dcSystem().ProxyDCSystemCar.TheBatteryVar.ForceOpenLvd);
                // The coil is cleared as its control runs.
                Assert.Equal(new[] { false }, master.ReadCoils(1, 10, 1));
                master.WriteSingleCoil(1, 11, true);
                Assert.False(dcSystem().ProxyDCSystemCar.TheBatteryVar.ForceOpenLvd);
            }
        }

        [Fact]
        public void TheTelnetDumpListsTheEquipmentsAndTheirTables()
        {
            _program.RaiseRebootAlarm();
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, _program.TelnetPort);
                client.ReceiveTimeout = 5000;
                var stream = client.GetStream();
                byte[] command = Encoding.ASCII.GetBytes("list\r\nalarm\r\nquit\r\n");
                stream.Write(command, 0, command.Length);
                var text = new StringBuilder();
                var buffer = new byte[4096];
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    text.Append(Encoding.UTF8.GetString(buffer, 0, n));
                }
                string dump = text.ToString();
                Assert.Contains("s1_es1_dc1_", dump);
                Assert.Contains("Monitoring Reboot Required", dump);
                Assert.Contains("Minor  True", dump);
                Assert.Contains("Bye.", dump);
            }
        }
    }
}
