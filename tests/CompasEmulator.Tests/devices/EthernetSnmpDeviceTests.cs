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
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using ZalmeMex.OsPlatform.Windows;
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

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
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
            _agentThread.Start();

            CompasStaticVars.CompasMode = CompasMode.PcEmulator;
            var monitoring = new CompasMonitoring(new OsPlatformComputer(new List<ICanDriverPhy> { new CanDriverEmulated(0) }));
            monitoring.StartApplication(new[] { FreePort().ToString(), FreePort().ToString(), "0" });
            try
            {
                var globals = monitoring.CompasMonitoringGlobals;
                Func<DcSystem> dcSystem = () =>
                {
                    EnergySystem es = globals.Site.EnergySystem1;
                    return es != null && es.DicoDCSystems.ContainsKey(1) ? es.DicoDCSystems[1] : null;
                };
                Func<uint, ElementData> data = id =>
                {
                    DcSystem dc = dcSystem();
                    return dc == null ? null : dc.TableData.FirstOrDefault(d => d.Id == id);
                };
                var sw = Stopwatch.StartNew();
                while (sw.Elapsed < TimeSpan.FromSeconds(40))
                {
                    ElementData vbat = data(11);
                    if (vbat != null && Equals(vbat.GetObject(), 54.12f)) break;
                    Thread.Sleep(250);
                }

                Assert.NotNull(dcSystem());
                Assert.Single(globals.Devices.DicoSnmpDevice);
                Assert.Same(dcSystem(), globals.Devices.DicoSnmpDevice.Values.First().EquipmentSimpleLink);
                Assert.Equal(54.12f, data(11).GetObject());
                Assert.Equal(-2.5f, data(61).GetObject());
                Assert.True(dcSystem().Present);
                Assert.True(_requests > 0);
            }
            finally
            {
                monitoring.StopApplication();
                // The trap receiver the SNMP device started (SnmpTrapMgr, UDP 162) is not stopped by the program.
                if (monitoring.CompasMonitoringGlobals.SnmpTrapManager.trapmgr1 != null)
                    monitoring.CompasMonitoringGlobals.SnmpTrapManager.trapmgr1.Active = false;
            }
        }
    }
}
