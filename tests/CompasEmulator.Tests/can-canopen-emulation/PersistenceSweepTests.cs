using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalmeMex.Emulation.System;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// A fault of site 41's emulation found by a persistence sweep (saved, stopped and started again), through the
    /// program's own classes on a flash folder of the test's own.
    /// </summary>
    [Collection("CompasStaticVars")]
    public class EmulationPersistenceSweepTests : FlashFolderTest
    {
        // Site 41 after a restart: the up converter systems come back one by one; the emulation set the relations of
        // up converters 1 to 5 as soon as there was one, threw on each slow pass, and the pass (inventory, refresh
        // of the tree) never ran again.
        [Fact]
        public void TheRemoteFeedingEmulationWaitsForItsFiveUpConverterSystems()
        {
            var globals = new CompasGlobals(new List<ICanDriverPhy> { new CanDriverEmulated(0) });
            globals.SiteEmulator = new ZalmeMex.Emulation.Site.SiteEmulation(globals); // as CompasMonitoring.StartApplication
            EquipmentConfig.LoadAllFilesAtStartup(globals);
            globals.Devices.LoadInventory();
            var es = globals.Site.EnergySystem1;
            var rpfs = es.MyRemotePowerFeedingSystem = RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(globals, es, 1, 0);
            var emulation = new EmulatedSystemRemotePowerFeeding(globals);
            for (uint id = 1; id <= 3; id++)
                UpConverterSystem.CreateOrGetFromDeviceInventory(globals, rpfs, id, 0);

            emulation.RefreshEmulation();

            for (uint id = 4; id <= 5; id++)
                UpConverterSystem.CreateOrGetFromDeviceInventory(globals, rpfs, id, 0);
            emulation.RefreshEmulation();
            Assert.Equal(5u, rpfs.DicoUpConverterSystem[1].ProxyTyped.RackSiteRelation[0, 0]);
            Assert.Equal(25u, rpfs.DicoUpConverterSystem[5].ProxyTyped.RackSiteRelation[0, 0]);
        }
    }
}
