using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// An Ethernet device configured by IP and port in devices.xml (a CXC DC system read over SNMP)
    /// is polled by the running program and fills its equipment: DeviceInventory.LoadInventory ->
    /// DeviceInfoSNMP.GetCorrespondingDevice -> SnmpDeviceCXCForDCSystem, linked by its EquIndex to
    /// the DC system (ProxyDcSystemCxc), polled from the slow refresh. The SNMP agent is the test's,
    /// on 127.0.0.1.
    /// </summary>
    [Collection("Program")]
    public class EthernetSnmpDeviceTests : IDisposable
    {
        private const string OidVBat = "1.3.6.1.4.1.7309.4.1.1.1.0";
        private const string OidIBat = "1.3.6.1.4.1.7309.4.1.1.3.0";
        private const string OidRectAlarm1Active = "1.3.6.1.4.1.7309.4.1.5.1.2.1.3.1";
        private const string OidRectAlarm1Name = "1.3.6.1.4.1.7309.4.1.5.1.2.1.4.1";
        private const string OidSiteName = "1.3.6.1.4.1.7309.4.1.2.1.0";

        private readonly UdpClient _agent;
        private readonly Thread _agentThread;
        private readonly Dictionary<string, SnmpVarBind> _mib = new Dictionary<string, SnmpVarBind>();
        // The inventory file of a PC emulator run (CompasGlobals.UpdateFlashPath: "c:\\COMPAS_FLASH", then
        // DeviceInventory.LoadInventory: FlashPath + "\\User\\devices.xml"), relative to the working folder on Mono.
        private const string DevicesXml = "c:\\COMPAS_FLASH\\User\\devices.xml";
        private volatile bool _stop;
        private int _requests;

        public EthernetSnmpDeviceTests()
        {
            _agent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            _agent.Client.ReceiveTimeout = 500;
            _agentThread = new Thread(Answer) { IsBackground = true };
        }

        /// <summary>
        /// Answers each get with the values of its MIB, noSuchObject for the other OIDs.
        /// </summary>
        private void Answer()
        {
            var sw = Stopwatch.StartNew();
            while (!_stop && sw.Elapsed < TimeSpan.FromSeconds(120))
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
                    lock (_mib)
                    {
                        foreach (SnmpVarBind vb in request.VarBinds)
                        {
                            response.VarBinds.Add(_mib.ContainsKey(vb.Oid) ? _mib[vb.Oid] : new SnmpVarBind(vb.Oid, SnmpVarBind.TagNoSuchObject, null));
                        }
                    }
                    byte[] answer = response.Encode();
                    _agent.Send(answer, answer.Length, from);
                    Interlocked.Increment(ref _requests);
                }
                catch (SocketException)
                {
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
            if (_agentThread.IsAlive)
            {
                _agentThread.Join(5000);
            }
            _agent.Close();
            File.Delete(DevicesXml);
        }

        [Fact]
        public void ACxcDcSystemOfDevicesXmlIsPolledOverSnmpAndFillsItsDcSystem()
        {
            int agentPort = ((IPEndPoint)_agent.Client.LocalEndPoint).Port;
            // The inventory as the program saves it: site 1 / energy system 1 / DC system 1 (index 3), and the SNMP
            // device linked to index 3.
            File.WriteAllText(DevicesXml,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Devices>\n" +
                "<EquTable><Equ Index=\"1\" Tag=\"site\" Id=\"1\" ParentIndex=\"0\" />" +
                "<Equ Index=\"2\" Tag=\"energy_system\" Id=\"1\" ParentIndex=\"1\" />" +
                "<Equ Index=\"3\" Tag=\"dc_system\" Id=\"1\" ParentIndex=\"2\" /></EquTable>\n" +
                "<SnmpTable><Snmp Index=\"1\" EquIndex=\"3\" IpAddress=\"127.0.0.1\" Port=\"" + agentPort +
                "\" ReadCommunity=\"public\" Type=\"CXC_DC\" SubType=\"\" /></SnmpTable>\n</Devices>\n");
            // Battery voltage and current in hundredths (EntryFloatSnmp.FloatToIntDivideBy100).
            _mib[OidVBat] = SnmpVarBind.FromText(OidVBat, SnmpVarBind.TagInteger, "5412");
            _mib[OidIBat] = SnmpVarBind.FromText(OidIBat, SnmpVarBind.TagInteger, "-250");
            // Row 1 of the controller's rectifier alarm table: active, with its name.
            _mib[OidRectAlarm1Active] = SnmpVarBind.FromText(OidRectAlarm1Active, SnmpVarBind.TagInteger, "1");
            _mib[OidRectAlarm1Name] = SnmpVarBind.FromText(OidRectAlarm1Name, SnmpVarBind.TagOctetString, "Rectifier Fail");
            _agentThread.Start();

            CompasGlobals globals = null;
            Func<DcSystem> dcSystem = () =>
            {
                EnergySystem es = globals == null ? null : globals.Site.EnergySystem1;
                return es != null && es.DicoDCSystems.ContainsKey(1) ? es.DicoDCSystems[1] : null;
            };
            Func<uint, ElementData> data = id =>
            {
                DcSystem dc = dcSystem();
                return dc == null ? null : dc.TableData.FirstOrDefault(d => d.Id == id);
            };
            Func<ElementAlarm> alarm1 = () =>
            {
                DcSystem dc = dcSystem();
                return dc == null ? null : dc.TableAlarm.FirstOrDefault(a => a.Id == 1);
            };
            try
            {
                StartedProgram.Run(g => globals = g, () => data(11) != null && Equals(data(11).GetObject(), 54.12f)
                                                          && alarm1() != null && alarm1().IsOn, "0");
            }
            finally
            {
                StopTrapReceiver(globals);
            }

            Assert.NotNull(dcSystem());
            Assert.Single(globals.Devices.DicoSnmpDevice);
            Assert.Same(dcSystem(), globals.Devices.DicoSnmpDevice.Values.First().EquipmentSimpleLink);
            Assert.Equal(54.12f, data(11).GetObject());
            Assert.Equal(-2.5f, data(61).GetObject());
            Assert.True(dcSystem().Present);
            // The controller's alarm rows become the DC system's alarms, named as the controller names them.
            Assert.True(alarm1().IsOn);
            Assert.Equal("Rectifier Fail", alarm1().Name);
            Assert.False(dcSystem().TableAlarm.First(a => a.Id == 2).IsOn);
            Assert.True(_requests > 0);
        }

        [Fact]
        public void UnlinkedCxcSiteAndDcSystemGetAMonitoredSiteAndItsDcSystem()
        {
            int agentPort = ((IPEndPoint)_agent.Client.LocalEndPoint).Port;
            // Two SNMP devices of one CXC controller, linked to nothing: the inventory's default rules give the site a
            // monitored site (ProxySiteCXC), then the DC system a DC system of that site's energy system.
            File.WriteAllText(DevicesXml,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Devices>\n<SnmpTable>" +
                "<Snmp Index=\"1\" IpAddress=\"127.0.0.1\" Port=\"" + agentPort + "\" ReadCommunity=\"public\" Type=\"CXC_SITE\" SubType=\"\" />" +
                "<Snmp Index=\"2\" IpAddress=\"127.0.0.1\" Port=\"" + agentPort + "\" ReadCommunity=\"public\" Type=\"CXC_DC\" SubType=\"\" />" +
                "</SnmpTable>\n</Devices>\n");
            _mib[OidSiteName] = SnmpVarBind.FromText(OidSiteName, SnmpVarBind.TagOctetString, "North Hill");
            _mib[OidVBat] = SnmpVarBind.FromText(OidVBat, SnmpVarBind.TagInteger, "5388");
            _agentThread.Start();

            CompasGlobals globals = null;
            Func<Site> site = () => globals == null ? null : globals.Site.DicoMonitoredSites.Values.FirstOrDefault();
            Func<string> siteName = () =>
            {
                Site s = site();
                ElementDescription name = s == null ? null : s.TableDescription.FirstOrDefault(d => d.Id == 2);
                return name == null ? null : name.ValueString;
            };
            Func<object> vbat = () =>
            {
                Site s = site();
                DcSystem dc = s == null || s.EnergySystem1 == null ? null : s.EnergySystem1.DicoDCSystems.Values.FirstOrDefault();
                ElementData d = dc == null ? null : dc.TableData.FirstOrDefault(e => e.Id == 11);
                return d == null ? null : d.GetObject();
            };
            try
            {
                StartedProgram.Run(g => globals = g, () => siteName() == "North Hill" && Equals(vbat(), 53.88f), "0");
            }
            finally
            {
                StopTrapReceiver(globals);
            }

            Assert.NotNull(site());
            Assert.NotNull(site().ProxyCXC);
            Assert.Equal("North Hill", siteName());
            Assert.Equal(53.88f, vbat());
            Assert.All(globals.Devices.DicoSnmpDevice.Values, d => Assert.NotNull(d.EquipmentSimpleLink));
        }

        /// <summary>
        /// The trap receiver the SNMP devices start (SnmpTrapMgr, UDP 162) is not stopped by the program.
        /// </summary>
        private static void StopTrapReceiver(CompasGlobals globals)
        {
            if (globals != null && globals.SnmpTrapManager.trapmgr1 != null)
                globals.SnmpTrapManager.trapmgr1.Active = false;
        }
    }
}
