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
    /// The equipment tree of the running program (site emulation 1, started in-process as Program.cs starts it): the DC
    /// system of the discovered MCU stands under energy system 1 with its proxy's tables.
    /// Same collection as every test that starts the program (ports, static state).
    /// </summary>
    [Collection("Program")]
    public class SiteTreeJobTests
    {
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Job: the default tree (Site, EnergySystem1) with the DC systems under it.
        [Fact]
        public void DcSystemOfTheDiscoveredMcuStandsUnderEnergySystem1WithItsTables()
        {
            var drivers = new List<ICanDriverPhy> { new CanDriverEmulated(0), new CanDriverEmulated(1) };
            CompasStaticVars.CompasMode = CompasMode.PcEmulator;
            var monitoring = new CompasMonitoring(new OsPlatformComputer(drivers));
            monitoring.StartApplication(new[] { FreePort().ToString(), FreePort().ToString(), "1" });
            try
            {
                var site = monitoring.CompasMonitoringGlobals.Site;
                Func<DcSystem> dc = () => site.EnergySystem1.DicoDCSystems.ContainsKey(1) ? site.EnergySystem1.DicoDCSystems[1] : null;
                var sw = Stopwatch.StartNew();
                // The proxy adds the cold start as the last step of its set-up (ProxyDcSystemCar.InitWithNodeMcu).
                Func<bool> started = () => dc() != null && dc().ProxyDCSystemCar != null &&
                    dc().TableEvent.Any(e => e.EventType == SomeEnum.EventType.ColdStart);
                while (!started() && sw.Elapsed < TimeSpan.FromSeconds(90))
                    Thread.Sleep(500);

                Assert.Same(site, site.EnergySystem1.ParentEquipment);
                Assert.NotNull(dc());
                Assert.Same(site.EnergySystem1, dc().ParentEquipment);
                Assert.NotNull(dc().ProxyDCSystemCar.MyNodeMcuMaster);
                // The proxy's set-up ran to its end: the system's cold start is logged and its tables are built.
                Assert.True(started());
                Assert.NotEmpty(dc().TableAlarm);
            }
            finally
            {
                monitoring.StopApplication();
            }
        }
    }
}
