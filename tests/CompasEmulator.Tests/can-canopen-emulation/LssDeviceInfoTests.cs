using Xunit;
using ZalmeMex.Features.CanOpen.Lss;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The LSS master reads the saved LSS devices back with GetLssDeviceInfo (LoadSavedLssDevicesFromString): a text
    /// that is no device is refused. The round trip of the configured devices: Site52EmulationJobTests.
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
    }
}
