using Xunit;
using ZalmeMex.Features.CanOpen.Lss;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The LSS master reads the saved LSS devices back with GetLssDeviceInfo (LoadSavedLssDevicesFromString): a text
    /// that is no device is refused. The round trip of the configured devices: Site52EmulationJobTests. The CAN system
    /// definition (site setting 93) finds the DC system that lists an SA node.
    /// </summary>
    public class LssDeviceInfoTests
    {
        [Fact]
        public void TextThatIsNoDeviceReadsAsNull()
        {
            // Five fields at least; the sixth (additional information) may be missing.
            Assert.Equal(0u, LssDeviceInfo.GetLssDeviceInfo("(7,1,2,3,4)").AdditionalInformation);
            Assert.Null(LssDeviceInfo.GetLssDeviceInfo("(7,1,2,3)"));
            Assert.Null(LssDeviceInfo.GetLssDeviceInfo("(7,1,x,3,4)"));
        }

        [Fact]
        public void ADcSystemWithoutSaIdsDoesNotHideTheOneListingTheSa()
        {
            var definition = new ZalmeMex.Inventory.SystemDefinition(null);
            Assert.True(definition.LoadFromString("es1_dc1(1-0);es1_dc2(1-0,111)"));
            uint position = 9;
            Assert.Equal(2u, definition.GetDCConfigWithSaNodeId(111, ref position).DCSystemID);
            Assert.Equal(0u, position);
        }

        [Fact]
        public void ANodeFoundInTheLssRangeIsCopiedWithItsLssInfo()
        {
            // A node booting in the LSS cabling range is made with DevDefault(nodeId, true); its LssInfo was null, so
            // its copy (and its save in devices.xml) stopped on a NullReferenceException.
            var copy = ZalmeMex.Inventory.DeviceInfoCanOpenNode.DevDefault(51, true).GetCopy();
            Assert.Equal(51, copy.LssInfo.NodeId);
        }
    }
}
