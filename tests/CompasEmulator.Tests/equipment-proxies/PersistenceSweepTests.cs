using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults of devices.xml's reload found by a persistence sweep (sites 1 and 21 saved, stopped and started again):
    /// equipments loaded absent that no proxy marked present again,
    /// through the start chain's steps on a flash folder of the test's own.
    /// </summary>
    [Collection("CompasStaticVars")]
    public class ProxyPersistenceSweepTests : FlashFolderTest
    {
        // Site 1: the site and its energy system (no device links them) stayed absent after a restart.
        [Fact]
        public void TheSiteAndItsEnergySystemArePresentAgainAfterARestart()
        {
            var first = StartFilesInventoryAndLinks();
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, first.Site.SetValue("site/control_table/control/60", "1", 0));

            var site = StartFilesInventoryAndLinks().Site;
            site.RefreshSlow(); // CxcHpThreads' slow pass
            Assert.True(site.Present);
            Assert.True(site.EnergySystem1.Present);
        }

        // Site 21: a Cordex DC system stayed absent after a restart though its rectifiers were linked again.
        [Fact]
        public void ACordexDcSystemIsPresentAgainAfterARestart()
        {
            var first = StartFilesInventoryAndLinks();
            DcSystem.CreateOrGetFromDeviceInventory(first, first.Site.EnergySystem1, 1, 0).CheckProxyCordex();
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, first.Site.SetValue("site/control_table/control/60", "1", 0));

            var dc = StartFilesInventoryAndLinks().Site.EnergySystem1.DicoDCSystems[1];
            Assert.False(dc.Present);
            dc.CheckProxyCordex(); // as a Cordex rectifier linked again does (Rectifier.NotifyNewIDevice)
            dc.RefreshSlow();
            Assert.True(dc.Present);
        }

        // Site 61: the energy system of a site monitored through a CXC stayed absent after a restart.
        [Fact]
        public void TheEnergySystemOfAMonitoredCxcSiteIsPresentAgainAfterARestart()
        {
            using (var agent = new SnmpTestAgent())
            {
                // As site 61 saves it: the monitored site 1 (index 4) under the site, its energy system, the CXC.
                File.WriteAllText(CompasStaticVars.FlashPath + @"\User\devices.xml",
                    "<Devices><SnmpTable><Snmp Index=\"1\" EquIndex=\"4\" IpAddress=\"127.0.0.1\" Port=\"" + agent.Port +
                    "\" ReadCommunity=\"public\" Type=\"CXC_SITE\" SubType=\"\" /></SnmpTable><EquTable>" +
                    "<Equ Index=\"1\" Tag=\"site\" Id=\"1\" ParentIndex=\"0\" />" +
                    "<Equ Index=\"3\" Tag=\"energy_system\" Id=\"1\" ParentIndex=\"1\" />" +
                    "<Equ Index=\"4\" Tag=\"site\" Id=\"1\" ParentIndex=\"1\" />" +
                    "<Equ Index=\"5\" Tag=\"energy_system\" Id=\"1\" ParentIndex=\"4\" /></EquTable></Devices>");
                var globals = StartFilesInventoryAndLinks();
                try
                {
                    var monitored = globals.Site.DicoMonitoredSites[1];
                    Assert.False(monitored.EnergySystem1.Present);
                    monitored.RefreshSlow();
                    Assert.True(monitored.Present);
                    Assert.True(monitored.EnergySystem1.Present);
                }
                finally
                {
                    if (globals.SnmpTrapManager.trapmgr1 != null)
                        globals.SnmpTrapManager.trapmgr1.Active = false; // the trap receiver the SNMP devices start
                }
            }
        }

        // Site 41: the remote power feeding system stayed absent after a restart though its centrals were linked again.
        [Fact]
        public void TheRemotePowerFeedingSystemIsPresentAgainAfterARestart()
        {
            var first = StartFilesInventoryAndLinks();
            RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(first, first.Site.EnergySystem1, 1, 0);
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, first.Site.SetValue("site/control_table/control/60", "1", 0));

            var globals = StartFilesInventoryAndLinks();
            var rpfs = RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(globals, globals.Site.EnergySystem1, 1, 0);
            Assert.False(rpfs.Present);
            rpfs.RefreshSlow();
            Assert.True(rpfs.Present);
        }
    }
}
