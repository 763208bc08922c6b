using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Inventory.Physical;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults of devices.xml's reload found by a persistence sweep (sites 11 and 41 saved, stopped and started again),
    /// through the start chain's steps on a flash folder of the test's own.
    /// </summary>
    [Collection("CompasStaticVars")]
    public class InventoryPersistenceSweepTests : FlashFolderTest
    {
        // Site 41: the remote power feeding system saved in devices.xml is the one the central nodes find again
        // (it was looked up as a remote site, so a second one was made).
        [Fact]
        public void TheRemotePowerFeedingSystemSavedInDevicesXmlIsFoundAgainAfterARestart()
        {
            var first = StartFilesInventoryAndLinks();
            uint index = RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(first, first.Site.EnergySystem1, 1, 0).Info.Index;
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, first.Site.SetValue("site/control_table/control/60", "1", 0));

            var second = StartFilesInventoryAndLinks();
            var es = second.Site.EnergySystem1;
            var found = RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(second, es, 1, 0); // as ManageNodeCentral
            Assert.Equal(index, found.Info.Index);
            Assert.Single(es.ListOfSubEquipment.OfType<RemotePowerFeedingSystem>());
        }

        // Site 11: MCUs saved with their DC system are handed back to it before their mode is read; a slave MCU was
        // taken as the master (each in turn), so the DC system ran on the last one and its slaves were lost.
        [Fact]
        public void AnMcuReloadedFromDevicesXmlIsNotMadeMasterBeforeItsModeIsRead()
        {
            File.WriteAllText(CompasStaticVars.FlashPath + @"\User\devices.xml",
                "<Devices><CanTable>" +
                "<Can Index=\"1\" EquIndex=\"4\" Adressing=\"STATIC\" DriverId=\"0\" NodeId=\"101\" SoftwareCode=\"SOFT 000070 03\" SerialNbr=\"\" />" +
                "<Can Index=\"2\" EquIndex=\"4\" Adressing=\"STATIC\" DriverId=\"0\" NodeId=\"102\" SoftwareCode=\"SOFT 000070 03\" SerialNbr=\"\" />" +
                "</CanTable><EquTable>" +
                "<Equ Index=\"1\" Tag=\"site\" Id=\"1\" ParentIndex=\"0\" />" +
                "<Equ Index=\"3\" Tag=\"energy_system\" Id=\"1\" ParentIndex=\"1\" />" +
                "<Equ Index=\"4\" Tag=\"dc_system\" Id=\"1\" ParentIndex=\"3\" />" +
                "</EquTable></Devices>");

            var globals = StartFilesInventoryAndLinks();
            var dc = globals.Site.EnergySystem1.DicoDCSystems[1];
            Assert.Equal(2, globals.Devices.DicoNodeMCU.Count);
            Assert.True(dc.ProxyDCSystemCar == null || dc.ProxyDCSystemCar.MyNodeMcuMaster == null);
        }

        // Site 52: an 8R8D or shunt-mux extension's sensors and actuators took inventory index 1 or 2 (the site's and
        // the emulator's), which then dropped out of devices.xml; at the next start the extension's equipment named
        // itself as its parent and the load stopped there.
        [Fact]
        public void AShuntMuxExtensionsSensorsAndActuatorsTakeAnInventoryIndexOfTheirOwn()
        {
            File.WriteAllText(CompasStaticVars.FlashPath + @"\User\devices.xml",
                "<Devices><CanTable><Can Index=\"1\" EquIndex=\"\" Adressing=\"LSS\" DriverId=\"0\" NodeId=\"51\" VendorId=\"283\" " +
                "ProductCode=\"12346\" RevNbr=\"6\" SerialNbr=\"2\" /></CanTable></Devices>");

            var globals = StartFilesInventoryAndLinks();
            var sa = globals.Site.DicoOfSensorsAndActuators[51];
            Assert.NotEqual(globals.Site.Info.Index, sa.Info.Index);
            Assert.NotEqual(globals.Site.EquNodeEmulator.Info.Index, sa.Info.Index);
        }

        // An LSS node of the second CAN driver keeps its driver id through a reload and a save of devices.xml.
        [Fact]
        public void AnLssNodesDriverIdIsKeptThroughAReloadAndASaveOfDevicesXml()
        {
            File.WriteAllText(CompasStaticVars.FlashPath + @"\User\devices.xml",
                "<Devices><CanTable><Can Index=\"1\" EquIndex=\"\" Adressing=\"LSS\" DriverId=\"1\" NodeId=\"51\" VendorId=\"283\" " +
                "ProductCode=\"12346\" RevNbr=\"6\" SerialNbr=\"2\" /></CanTable></Devices>");

            var globals = StartFilesAndInventory();
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, globals.Site.SetValue("site/control_table/control/60", "1", 0));
            Assert.Contains("DriverId=\"1\" NodeId=\"51\"", File.ReadAllText(CompasStaticVars.FlashPath + @"\User\devices.xml"));
        }

        // The chassis (Physical.LoadInventory): those of the devices.xml the web server gives, put back on flash, come
        // back and the file can be saved again, and an entry without its Id is refused; it was added as chassis 0.
        [Fact]
        public void ChassisOfTheWebDevicesXmlComeBackAndOneWithoutItsIdIsRefused()
        {
            var first = StartFilesAndInventory();
            var factory = new ChassisFactory(first);
            var rack = factory.CreateRack(5);
            factory.CreateShelf(6).ParentId = rack.Id;
            File.WriteAllBytes(CompasStaticVars.FlashPath + @"\User\devices.xml", first.XMLGenerator.GetXmlTextWriterDevices().ToArray());
            var second = StartFilesAndInventory();
            second.Physical.LoadInventory();
            Assert.Equal(new[] { "5/0", "6/5" }, second.Physical.Collection.GetAll().Select(c => c.Id + "/" + c.ParentId));
            Assert.True(second.Devices.SaveInventory()); // the file read was left open, so its save failed

            File.WriteAllText(CompasStaticVars.FlashPath + @"\User\devices.xml",
                "<Devices><PhysicalTable><Chassis Index=\"0\" ParentIndex=\"0\" Tag=\"Rack\" /></PhysicalTable></Devices>");
            var third = new CompasGlobals(new List<ICanDriverPhy>());
            Assert.Throws<ApplicationException>(() => third.Physical.LoadInventory());
            Assert.Equal(0, third.Physical.Collection.Count);
        }
    }
}
