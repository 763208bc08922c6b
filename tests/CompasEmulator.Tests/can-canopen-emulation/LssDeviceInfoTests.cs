using Xunit;
using ZalmeMex.Features.CanOpen.Lss;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The LSS master keeps the configured LSS devices as text (GetLssDeviceStringInfo, joined by
    /// ';') and reads them back with GetLssDeviceInfo when the saved configuration is loaded.
    /// </summary>
    public class LssDeviceInfoTests
    {
        [Fact]
        public void SavedDeviceReadsBackOnItsDriverAndNode()
        {
            var saved = new LssDeviceInfo(2, 0x2A, 0x1234, 0x01020304, 987654, 5, 3).GetLssDeviceStringInfo();
            Assert.Equal("(2005,42,4660,16909060,987654,3)", saved);

            LssDeviceInfo loaded = LssDeviceInfo.GetLssDeviceInfo(saved);
            Assert.Equal(2, loaded.DriverId);
            Assert.Equal(5, loaded.NodeId);
            Assert.Equal(0x2Au, loaded.VendorId);
            Assert.Equal(0x1234u, loaded.ProductId);
            Assert.Equal(0x01020304u, loaded.RevisionNumber);
            Assert.Equal(987654u, loaded.SerialNumber);
            Assert.Equal(3u, loaded.Phase);
        }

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
