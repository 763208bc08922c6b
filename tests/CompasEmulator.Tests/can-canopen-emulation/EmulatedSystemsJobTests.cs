using Xunit;
using ZalmeMex.Equipments;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The emulated systems and MCUs of Features.Emulation that the catalogue creates (on the running
    /// CANopen stack), seen through the DC system they make.
    /// </summary>
    [Collection("Program")]
    public class EmulatedSystemsJobTests
    {
        /// <summary>Site 12 (EmulatedSystemMCU1X6, CAR1848TN-1A): the MCU 1x6 gives its rectifiers' currents itself.</summary>
        [Fact]
        public void Mcu1X6GivesTheCurrentsOfItsRectifiers()
        {
            using (var site = new EmulatedSite("12"))
            {
                DcSystem dc = site.Equipment<DcSystem>();
                Assert.NotNull(dc);
                Assert.True(EmulatedSite.Until(() => dc.DicoOfRectifiers.Count == 4 && EmulatedSite.Data(dc.DicoOfRectifiers[3], 1) == "5.0"));
                Assert.Equal("5.0", EmulatedSite.Data(dc.DicoOfRectifiers[1], 1));
                Assert.Equal("0.0", EmulatedSite.Data(dc.DicoOfRectifiers[4], 1));
                Assert.Equal("15.0", EmulatedSite.Data(dc, 22));                  // rectifiers' output current
            }
        }

        /// <summary>Site 14 (EmulatedMcu30110 with its four 3000 W 110 V rectifiers): a 110 V DC system.</summary>
        [Fact]
        public void Mcu30110MakesA110VoltSystemOfFourRectifiers()
        {
            using (var site = new EmulatedSite("14"))
            {
                DcSystem dc = site.Equipment<DcSystem>();
                Assert.NotNull(dc);
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(dc, 11) == "110.0" && EmulatedSite.Data(dc, 32) == "4"));
                Assert.Equal("6", EmulatedSite.Data(dc, 31));                     // rectifiers the MCU takes
                Assert.True(EmulatedSite.Until(() => dc.DicoOfRectifiers.Count == 4 && EmulatedSite.Data(dc.DicoOfRectifiers[4], 3) == "110.0"));
            }
        }

        /// <summary>
        /// Site 41 (EmulatedSystemRemotePowerFeeding with six EmulatedCentral, CEM03): each up converter
        /// shelf shows its central's rack input voltage and temperature.
        /// </summary>
        [Fact]
        public void CentralsGiveTheRackValuesOfTheUpConverterShelves()
        {
            using (var site = new EmulatedSite("41"))
            {
                RemotePowerFeedingSystem feeding = null;
                Assert.True(EmulatedSite.Until(() => (feeding = site.Globals.Site.EnergySystem1.MyRemotePowerFeedingSystem) != null
                    && feeding.DicoUpConverterSystem.Count == 6 && EmulatedSite.Data(feeding.DicoUpConverterSystem[6], 1) == "54.2"));
                Assert.Equal("42", EmulatedSite.Data(feeding.DicoUpConverterSystem[6], 2));
            }
        }
    }
}
