using System;
using System.Collections.Generic;
using System.Diagnostics;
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

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The CANopen DC system of site emulation 1 (MCU0948 + 4 x CAR0948 on the emulated CAN bus): the running
    /// version's DC system and rectifier proxies (EquipmentProxy/ProxyDcSystemCar, ProxyRectifierCar, made when
    /// the inventory links the discovered MCU and rectifier nodes) fill the DC system and its rectifiers.
    /// </summary>
    [Collection("Program")]
    public class CanOpenDcSystemTests
    {
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void TheEmulatedCarDcSystemFillsItsDcSystemAndRectifiers()
        {
            CompasStaticVars.CompasMode = CompasMode.PcEmulator;
            var drivers = new List<ICanDriverPhy> { new CanDriverEmulated(0), new CanDriverEmulated(1) };
            var monitoring = new CompasMonitoring(new OsPlatformComputer(drivers));
            monitoring.StartApplication(new[] { FreePort().ToString(), FreePort().ToString(), "1" });
            try
            {
                var globals = monitoring.CompasMonitoringGlobals;
                Func<DcSystem> dcSystem = () =>
                {
                    EnergySystem es = globals.Site.EnergySystem1;
                    return es != null && es.DicoDCSystems.ContainsKey(1) ? es.DicoDCSystems[1] : null;
                };
                Func<float> busVoltage = () =>
                {
                    DcSystem dc = dcSystem();
                    ElementData vbus = dc == null ? null : dc.TableData.FirstOrDefault(d => d.Id == 11);
                    object value = vbus == null ? null : vbus.GetObject();
                    return value is float ? (float)value : 0f;
                };
                var sw = Stopwatch.StartNew();
                while (sw.Elapsed < TimeSpan.FromSeconds(120)
                       && (dcSystem() == null || dcSystem().ProxyDCSystemCar == null || dcSystem().DicoOfRectifiers.Count < 4 || busVoltage() <= 0f))
                    Thread.Sleep(500);

                DcSystem dcs = dcSystem();
                Assert.NotNull(dcs);
                Assert.NotNull(dcs.ProxyDCSystemCar);
                Assert.Equal(4, dcs.DicoOfRectifiers.Count);
                Assert.All(dcs.DicoOfRectifiers.Values, r => Assert.NotNull(r.Proxy));
                Assert.InRange(busVoltage(), 40f, 60f);
            }
            finally
            {
                monitoring.StopApplication();
            }
        }
    }
}
