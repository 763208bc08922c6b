using System;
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
    /// Site 1's badge reader (the SAM0948 extension, node 111, SensorsAndActuators 1): the emulated SAM presents a badge
    /// (EmulatedExtensionSam.EmulateAccessRequest: the UID in its object dictionary, the access request in its first
    /// transmit PDO); the monitor's NodeExtensionSam reads the UID by SDO, records it and unlocks the electronic lock
    /// when the UID is allowed (settings "Access Control 1 ..."); the reader's failure raises alarm 51.
    /// </summary>
    [Collection("Program")]
    public class BadgeReaderTests
    {
        [Fact]
        public void PresentedBadgeIsRecordedAndOnlyAnAllowedUidOpensTheLock()
        {
            using (var site = new EmulatedSiteFixture("1"))
            {
                var node = LinkedSam(site);
                var sam = node.EquipmentSimpleLink;
                var emulated = (EmulatedExtensionSam)site.Globals.CANChannels[0].EmulationOfNodes.ListOfNodes[new ListOfNodesKey(0, 111)];

                // Access control 1 on, with two allowed UIDs (the list the node splits); the node asserts the lock 1 (its
                // lock object, 0x2008 sub 2: bit 0 lock 1, bit 1 lock 2).
                Assert.Equal(SomeEnum.SetValueCode.Ok, sam.TableConfig[41].Set("True"));
                Assert.Equal(SomeEnum.SetValueCode.Ok, sam.TableConfig[42].Set("1234;5678"));
                Func<bool> lock1Asserted = () => (node.OdAssertLock.Value & 1) == 1;
                Assert.True(EmulatedSite.Until(lock1Asserted), "assert lock: " + node.OdAssertLock.Value);
                // Only the events from now on (the site's own emulation cycle presents a badge too).
                var before = sam.GetLastEvents(1000).Select(e => e.Id).ToList();
                Func<string, bool> hasEvent = text => sam.GetLastEvents(1000).Any(e => e.Name == text && !before.Contains(e.Id));

                // An unknown badge: recorded (event, last UID, time), the lock stays asserted.
                emulated.EmulateAccessRequest(4321);
                Assert.True(EmulatedSite.Until(() => hasEvent("Access Request Badge Reader 1 : 4321")), Events(sam));
                Assert.Equal("4321", EmulatedSite.Data(sam, 41));
                Assert.True(DateTime.Now - DateTime.Parse(EmulatedSite.Data(sam, 42)) < TimeSpan.FromMinutes(1), EmulatedSite.Data(sam, 42));
                Assert.False(hasEvent("Electronic Lock 1 Disabled"), Events(sam));
                Assert.True(lock1Asserted());

                // The list ending with its separator: its empty entry allows no badge, not a badge reading 0.
                Assert.Equal(SomeEnum.SetValueCode.Ok, sam.TableConfig[42].Set("1234;5678;"));
                emulated.EmulateAccessRequest(0);
                Assert.True(EmulatedSite.Until(() => hasEvent("Access Request Badge Reader 1 : 0")), Events(sam));
                Assert.False(hasEvent("Electronic Lock 1 Disabled"), Events(sam));
                Assert.True(lock1Asserted());

                // An allowed badge, the list comma separated as its setting asks: recorded, and the node releases the lock 1.
                Assert.Equal(SomeEnum.SetValueCode.Ok, sam.TableConfig[42].Set("1234,5678"));
                emulated.EmulateAccessRequest(5678);
                Assert.True(EmulatedSite.Until(() => hasEvent("Access Request Badge Reader 1 : 5678")), Events(sam));
                Assert.True(EmulatedSite.Until(() => hasEvent("Electronic Lock 1 Disabled")), Events(sam));
                Assert.True(EmulatedSite.Until(() => !lock1Asserted()), "assert lock: " + node.OdAssertLock.Value);
            }
        }

        /// <summary>
        /// The reader's failure bit in the emulated SAM's access 1 status (0x2000 sub 2, bit 4; the monitor polls it) raises
        /// alarm 51; a status without it clears the alarm.
        /// </summary>
        [Fact]
        public void ReaderFailureBitRaisesAndClearsTheAlarm()
        {
            using (var site = new EmulatedSiteFixture("1"))
            {
                var sam = LinkedSam(site).EquipmentSimpleLink;
                var emulated = (EmulatedExtensionSam)site.Globals.CANChannels[0].EmulationOfNodes.ListOfNodes[new ListOfNodesKey(0, 111)];
                var alarm = sam.TableAlarm[51];
                Assert.False(alarm.IsOn);

                emulated.MyNode.OdAccess1.EmulValue(16 + 4);
                Assert.True(EmulatedSite.Until(() => alarm.IsOn), "alarm 51 stays off");
                emulated.MyNode.OdAccess1.EmulValue(4);
                Assert.True(EmulatedSite.Until(() => !alarm.IsOn), "alarm 51 stays on");
            }
        }

        private static NodeExtensionSam LinkedSam(EmulatedSiteFixture site)
        {
            NodeExtensionSam node = null;
            Assert.True(EmulatedSite.Until(() => (node = site.Nodes().OfType<NodeExtensionSam>()
                .FirstOrDefault(x => x.EquipmentSimpleLink is SensorsAndActuators && x.EquipmentSimpleLink.TableConfig.Contains(42))) != null),
                site.Describe());
            return node;
        }

        private static string Events(Equipment equ)
        {
            return string.Join(" | ", equ.GetLastEvents(1000).Select(e => e.Name));
        }
    }
}
