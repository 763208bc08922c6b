using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Emulation;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Equipments;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The program started in this process on the site emulation given (EmulatedSite), for one test or (as a class
    /// fixture) for the tests of one class, with its CANopen nodes.
    /// </summary>
    public class EmulatedSiteFixture : EmulatedSite
    {
        public EmulatedSiteFixture(string site) : base(site)
        {
        }

        /// <summary>The CANopen nodes the device inventory holds now.</summary>
        public List<CanOpenNode> Nodes()
        {
            lock (Globals.Devices.DicoCanOpenNode)
                return Globals.Devices.DicoCanOpenNode.Values.ToList();
        }

        /// <summary>Waits (at most 90 s) until the condition holds; returns it.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            var sw = Stopwatch.StartNew();
            while (!condition() && sw.Elapsed < TimeSpan.FromSeconds(90))
                Thread.Sleep(500);
            return condition();
        }

        public string Describe()
        {
            return string.Join(", ", Nodes().Select(x => x.GetType().Name + "@" + x.MyNodeId + "->" + (x.EquipmentSimpleLink == null ? "none" : x.EquipmentSimpleLink.GetType().Name)));
        }
    }

    public sealed class Site1Fixture : EmulatedSiteFixture
    {
        public Site1Fixture() : base("1") { }
    }

    public sealed class Site52Fixture : EmulatedSiteFixture
    {
        public Site52Fixture() : base("52") { }
    }

    /// <summary>
    /// LIST, through the program itself (mono CompasEmulator.exe PORT PORT LIST): the catalogue and the choice; then the
    /// sites of one test each. Same collection as every test that starts the program (ports, static state).
    /// </summary>
    [Collection("Program")]
    public class SiteEmulationJobTests
    {
        [Fact]
        public void ListPrintsTheCatalogueAndTakesTheChoice()
        {
            var text = ProgramProcess.Run(StartedProgram.FreePort() + " " + StartedProgram.FreePort() + " LIST", "0");
            Assert.Contains("List of available site emulation:", text);
            Assert.Contains("1   - " + "1x CAPTIN FA/BW 850W".PadRight(30) + " - MCU0948 + 4xCAR0948 + SAM0948", text);
            Assert.Contains("53  - ", text);
            Assert.Contains("Please enter your choice", text);
            Assert.DoesNotContain("Invalid System Number", text);
        }

        /// <summary>Site 31 (one T2S inverter module, an LSS node): linked to an inverter system.</summary>
        [Fact]
        public void T2SIsLinkedToAnInverterSystem()
        {
            using (var site = new EmulatedSiteFixture("31"))
                Assert.True(EmulatedSiteFixture.WaitFor(() => site.Nodes().Any(x => x is NodeT2S && x.EquipmentSimpleLink is InverterSystem)), site.Describe());
        }

        /// <summary>
        /// Site 11 (three MCU 6x2600W: 101 master, 102 and 103 slaves in DC mode 4, and CAR2648 rectifiers): the slave
        /// boards' digital inputs in the DC system.
        /// </summary>
        [Fact]
        public void SlaveMcuDigitalInputsShowInTheDcSystem()
        {
            using (var site = new EmulatedSiteFixture("11"))
            {
                // Slave 102 joins the DC system of MCU 101 as its board 2: its inputs 1 to 8 are the DC system's data 501 to 508.
                Func<DcSystem> dc = () => site.Nodes().OfType<NodeMcu>().Where(x => x.MyNodeId == 102 && x.IsAssignedAsSlave)
                    .Select(x => x.EquipmentSimpleLink as DcSystem).FirstOrDefault();
                DcSystem dcs = null;
                Assert.True(EmulatedSiteFixture.WaitFor(() => (dcs = dc()) != null && dcs.TableData.Contains(501)), site.Describe());
                Assert.Equal("0", dcs.TableData[501].ValueString);

                // The emulated slave closes its input 1; the monitor reads the board's digital inputs by SDO.
                var slave = (EmulatedMcu3048)site.Globals.CANChannels[0].EmulationOfNodes.ListOfNodes[new ListOfNodesKey(0, 102)];
                slave.MyNode.CoDigitalInputs.EmulValue(0x1000);
                Assert.True(EmulatedSiteFixture.WaitFor(() => dcs.TableData[501].ValueString == "1"), dcs.TableData[501].ValueString);
                Assert.Equal("0", dcs.TableData[502].ValueString);
            }
        }

        /// <summary>
        /// Site 5 (MCU0948 + 2 CAR0948 + SAM0948), a site of its own because a started upgrade resets the MCU: the bootload
        /// status that advanced.html shows (CANChannels[0].GetHTMLBootloaderInfo), through the site's controls 91 and 92.
        /// </summary>
        [Fact]
        public void BootloadStatusFollowsAStartedAndCancelledUpgrade()
        {
            using (var running = new EmulatedSiteFixture("5"))
            {
                var site = running.Globals.Site;
                Assert.True(EmulatedSiteFixture.WaitFor(() => running.Nodes().Any(x => x is NodeMcu && x.MyNodeId == 101)), running.Describe());
                Func<string> status = () => running.Globals.CANChannels[0].GetHTMLBootloaderInfo(false).ToString();
                Assert.Contains("<td>Bootloader Actif</td><td>False</td>", status());

                // A firmware file for the MCU in the user's firmware folder (Intel HEX: upper address 0, one 8-byte line).
                const string file = "SOFT_000030_99.txt";
                File.WriteAllText(running.Globals.GetFullPathUser("\\firmware\\" + file), ":020000040000FA\r\n:080000000102030405060708D4\r\n");
                try
                {
                    Assert.Equal(ZalmeMex.Elements.SomeEnum.SetValueCode.CommandExecuting,
                        site.SetValue(site.GetAbolutePath() + "/control_table/control/91", "101," + file, 0));
                    var active = status();
                    Assert.Contains("<td>Bootloader Actif</td><td>True", active);
                    Assert.Contains("<td>Node</td><td>101</td>", active);
                    Assert.Contains("<td>Line Sent /Total Line </td><td>0/1</td>", active);
                    Assert.Contains("<td>File Name</td><td>" + file + "</td>", active);

                    Assert.Equal(ZalmeMex.Elements.SomeEnum.SetValueCode.CommandExecuted,
                        site.SetValue(site.GetAbolutePath() + "/control_table/control/92", "1", 0));
                    Assert.Contains("<td>Bootloader Actif</td><td>False</td>", status());
                    Assert.Contains("<td>State</td><td>99</td>", status());
                }
                finally
                {
                    File.Delete(running.Globals.GetFullPathUser("\\firmware\\" + file));
                }
            }
        }
    }

    /// <summary>
    /// Site 1 (MCU0948 + 4 CAR0948 + SAM0948 on the emulated CAN bus): SDO answers and heartbeats, discovery and linking.
    /// </summary>
    [Collection("Program")]
    public class Site1EmulationJobTests : IClassFixture<Site1Fixture>
    {
        private readonly Site1Fixture _site;

        public Site1EmulationJobTests(Site1Fixture site)
        {
            _site = site;
        }

        [Fact]
        public void EmulatedNodesAnswerSdoRequestsAndSendHeartbeats()
        {
            Func<NodeMcu> mcu = () => _site.Nodes().OfType<NodeMcu>().FirstOrDefault();
            Assert.True(EmulatedSiteFixture.WaitFor(() => mcu() != null && mcu().MsBetweenHeartBeat > 0), _site.Describe());
            // The node's type and software string came from the SDO answers of the emulated MCU (MCU0948M4's software).
            Assert.StartsWith("SOFT 000030", mcu().SwInfo);
            // Each heartbeat (0x700 + id, CANOpen.DecodeCANOpenMsg) restarts the node's heartbeat wait and measures the
            // interval since the last one; without heartbeats the wait runs out.
            Assert.False(mcu().HeartBeatTimeOut);
            Assert.True(mcu().IsAvailable);
        }

        [Fact]
        public void McuRectifiersAndSamAreDiscoveredAndLinked()
        {
            Func<bool> done = () =>
            {
                var n = _site.Nodes();
                return n.Count(x => x is NodeMcu && x.EquipmentSimpleLink is DcSystem) == 1
                    && n.Count(x => x is NodeRectifierCar && x.EquipmentSimpleLink is Rectifier) == 4
                    && n.Count(x => x is NodeExtensionSam && x.EquipmentSimpleLink is SensorsAndActuators) == 1;
            };
            Assert.True(EmulatedSiteFixture.WaitFor(done), _site.Describe());

            var nodes = _site.Nodes();
            var dcSystem = (DcSystem)nodes.OfType<NodeMcu>().Single().EquipmentSimpleLink;
            // The rectifiers stand in the MCU's DC system, the SAM under the site (node 111: SensorsAndActuators 1).
            Assert.All(nodes.OfType<NodeRectifierCar>(), r => Assert.Same(dcSystem, r.EquipmentSimpleLink.ParentEquipment));
            var sam = nodes.OfType<NodeExtensionSam>().Single().EquipmentSimpleLink;
            Assert.Same(_site.Globals.Site, sam.ParentEquipment);
            Assert.Equal(1u, sam.Id);
            // The DC system's proxy ended its init on the MCU (its tables are built last).
            Assert.NotNull(dcSystem.ProxyDCSystemCar);
            Assert.NotEmpty(dcSystem.TableData);
            // Discovery raised its event for the nodes.
            Assert.Contains(_site.Globals.Site.GetLastEvents(1000), e => e.Name.StartsWith("CAN Bus Node Detected : CAN0:101"));
        }

        /// <summary>
        /// The SAM's cabinet tilt X (0x2002 sub 6, signed tenths of a degree) below zero: the emulated SAM is tilted by -2.5
        /// degrees (again on each pass, as the site's emulation cycle puts its 5 degrees back); the monitor reads it by SDO
        /// into the SAM's data 21.
        /// </summary>
        [Fact]
        public void SamTiltBelowZeroIsReadAsSent()
        {
            var emulated = (EmulatedExtensionSam)_site.Globals.CANChannels[0].EmulationOfNodes.ListOfNodes[new ListOfNodesKey(0, 111)];
            Func<Equipment> sam = () => _site.Nodes().OfType<NodeExtensionSam>().Select(x => x.EquipmentSimpleLink).FirstOrDefault(x => x != null);
            Assert.True(EmulatedSiteFixture.WaitFor(() => sam() != null && sam().TableData.Contains(21)), _site.Describe());
            Assert.True(EmulatedSite.Until(() => { emulated.MyNode.OdTiltX.EmulValue(-2.5f); return EmulatedSite.Data(sam(), 21) == "-2.5"; }),
                EmulatedSite.Data(sam(), 21));
        }
    }

    /// <summary>
    /// Site 52 (an 8R8D extension, node 50, and a shunt mux, node 51, both LSS devices): extensions and the LSS inventory.
    /// </summary>
    [Collection("Program")]
    public class Site52EmulationJobTests : IClassFixture<Site52Fixture>
    {
        private readonly Site52Fixture _site;

        public Site52EmulationJobTests(Site52Fixture site)
        {
            _site = site;
        }

        [Fact]
        public void ExtensionsAreLinkedToSensorsAndActuators()
        {
            Func<bool> done = () =>
            {
                var n = _site.Nodes();
                return n.Any(x => x is NodeExtension8R8D && x.EquipmentSimpleLink is SensorsAndActuators)
                    && n.Any(x => x is NodeExtensionShuntMux && x.EquipmentSimpleLink is SensorsAndActuators);
            };
            Assert.True(EmulatedSiteFixture.WaitFor(done), _site.Describe());
            var relays = _site.Nodes().OfType<NodeExtension8R8D>().Single().EquipmentSimpleLink;
            Assert.Same(_site.Globals.Site, relays.ParentEquipment);
            Assert.Equal(50u, relays.Id);
        }

        [Fact]
        public void LssMasterInventoriesTheLssNodes()
        {
            var lss = _site.Globals.CANChannels[0].CANOpenChannels[0].LSSMaster;
            // driver * 1000 + node id, vendor, product, revision, serial, phase of each configured LSS device.
            Assert.True(EmulatedSiteFixture.WaitFor(() => lss.GetStringOfActualLssDevices().Split(';').Length == 2), "LSS: '" + lss.GetStringOfActualLssDevices() + "'");
            var devices = lss.GetStringOfActualLssDevices().Split(';');
            Assert.StartsWith("(50,", devices.Single(d => d.StartsWith("(50,")));
            Assert.StartsWith("(51,", devices.Single(d => d.StartsWith("(51,")));
            // Saving the actual configuration makes it the saved one (what the program keeps for the next start).
            lss.SaveLssActualConfig();
            Assert.Equal(lss.GetStringOfActualLssDevices(), lss.GetStringOfSavedLssDevices());
        }
    }

}
