using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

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
        // Job: the default tree (Site, EnergySystem1) with the DC systems under it.
        [Fact]
        public void DcSystemOfTheDiscoveredMcuStandsUnderEnergySystem1WithItsTables()
        {
            var monitoring = StartedProgram.Start("1");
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
                StartedProgram.Stop(monitoring);
            }
        }
    }
}
