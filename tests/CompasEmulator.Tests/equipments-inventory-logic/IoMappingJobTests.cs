using System.Linq;
using Xunit;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Emulation;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Equipments;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The I/O mapping of the running version: Features/IoMgr stays out (nothing of any version in the tree makes
    /// its entries), the running one is the ADIO extensions' own: each digital input a named alarm (LinkableObject.DigitalInput),
    /// each output relay driven by a boolean condition of the equipment (LinkableObject.OutputRelay, written to the module's
    /// outputs by NodeExtensionAdio10Mcu.RefreshSlow), and on the MCU each alarm's relay number naming the relay it drives
    /// (Equipment.GetRelayVector, written to the MCU by ProxyDcSystemCar). The program started on site 51 (ADIO 7, 8, 9 and 10)
    /// and site 1 (MCU0948 with its rectifiers).
    /// </summary>
    [Collection("Program")]
    public class IoMappingJobTests
    {
        [Fact]
        public void AnAdioInputBecomesANamedAlarmThatARelayFollows()
        {
            using (var site = new EmulatedSiteFixture("51"))
            {
                NodeExtensionAdio10Mcu node = null;
                Assert.True(EmulatedSiteFixture.WaitFor(() => (node = site.Nodes().OfType<NodeExtensionAdio10Mcu>()
                    .FirstOrDefault(x => x.EquipmentSimpleLink != null && x.EquipmentSimpleLink.TableConfig.Contains(121))) != null), site.Describe());
                var equ = node.EquipmentSimpleLink;
                var module = (EmulatedAdio10)site.Globals.CANChannels[0].EmulationOfNodes.ListOfNodes[new ListOfNodesKey(0, 114)];

                // Input 1 named: its alarm takes the name; relay 1 set to follow that alarm.
                Assert.Equal(SomeEnum.SetValueCode.Ok, equ.TableConfig[71].Set("Door Open"));
                Assert.Equal("Door Open", equ.TableAlarm[71].Name);
                Assert.Equal(SomeEnum.SetValueCode.Ok, equ.TableConfig[121].Set("@(alarm71)"));
                Assert.False(equ.TableAlarm[71].IsOn);

                // The module closes input 1 (normally closed by default: the alarm is on); the monitor then writes relay 1
                // energized into the module's outputs (0x6201 sub 1, the node's OdGpo; the emulated module takes no write
                // but to 0x2021, so the value seen is the one the monitor wrote, the module's own stays 0).
                module.MyNode.OdGpi.EmulValue(1);
                Assert.True(EmulatedSiteFixture.WaitFor(() => equ.TableAlarm[71].IsOn), "alarm 71 off");
                Assert.Equal(SomeEnum.SeverityType.Warning, equ.TableAlarm[71].SeverityType);
                Assert.True(EmulatedSiteFixture.WaitFor(() => (node.OdGpo.Value & 1) == 1), "DO " + node.OdGpo.Value);
                Assert.Equal(0u, node.OdGpo.Value & 2);
                Assert.Equal(0u, module.MyNode.OdGpo.Value);

                // Input 1 set normally open: the same closed input is now its normal state and the alarm clears.
                Assert.Equal(SomeEnum.SetValueCode.Ok, equ.TableConfig[72].Set("False"));
                Assert.True(EmulatedSiteFixture.WaitFor(() => !equ.TableAlarm[71].IsOn), "alarm 71 on");
            }
        }

        [Fact]
        public void AnMcuAlarmDrivesTheRelayItsRelayNumberNames()
        {
            using (var site = new EmulatedSiteFixture("1"))
            {
                NodeMcu mcu = null;
                Assert.True(EmulatedSiteFixture.WaitFor(() => (mcu = site.Nodes().OfType<NodeMcu>().FirstOrDefault(x => x.EquipmentSimpleLink is DcSystem
                    && x.EquipmentSimpleLink.TableAlarm.Contains(6) && x.CoVectorRelays.Valid)) != null), site.Describe());
                var dc = mcu.EquipmentSimpleLink;
                var module = (EmulatedMcu0948)site.Globals.CANChannels[0].EmulationOfNodes.ListOfNodes[new ListOfNodesKey(0, 101)];

                // Mains Failure drives relay 4 by default; its relay number set to 1.
                Assert.Equal(4, dc.TableAlarm[6].RelayNumber);
                Assert.Equal(SomeEnum.SetValueCode.Ok, dc.TableAlarm[6].SetRelayNumber("1"));
                Assert.Equal(SomeEnum.SetValueCode.BadArgument, dc.TableAlarm[6].SetRelayNumber("5"));

                // The emulated MCU loses its mains (its alarm vector raises Mains Failure): the monitor writes relay 1 alone into the
                // MCU's relay vector (0x2006, as the ADIO's outputs: the value the monitor wrote, the module's own stays 0).
                module.ACFailure = true;
                Assert.True(EmulatedSiteFixture.WaitFor(() => dc.TableAlarm[6].IsOn), "alarm 6 off");
                Assert.True(EmulatedSiteFixture.WaitFor(() => mcu.CoVectorRelays.Value == 1), "relays " + mcu.CoVectorRelays.Value);
                Assert.Equal(0u, ((NodeMcu)module.MyCanOpenNode).CoVectorRelays.Value);
            }
        }

        // The ADIO's LVD mapping: a relay named twice, through overlapping ranges, is mapped once.
        [Fact]
        public void AnLvdMappingWithOverlappingRangesMapsEachRelayOnce()
        {
            var lvd = new ZalmeMex.EquLinkables.Ixdefen.LinkableLvdMapping(8, null);
            lvd.InitAndGetCollection(null, 0, 180, 0, 180, 0);
            Assert.Equal(SomeEnum.SetValueCode.Ok, lvd.OfType<ElementConfig>().Single().Set("1-3,2"));
            Assert.Equal(7u, lvd.MappingValue);
        }
    }
}
