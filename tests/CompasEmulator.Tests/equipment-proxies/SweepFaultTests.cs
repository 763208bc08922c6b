using Xunit;
using ZalmeMex.Equipments;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by running each site of the catalogue.
    /// </summary>
    [Collection("Program")]
    public class ProxySweepFaultTests
    {
        [Fact]
        public void InverterSystemOfSite31GivesItsSnmpAlarmSummary()
        {
            // The summary (also sent in each event trap) is sized from the last alarm row; the T2S's emulated
            // "Specific Alarm" (255) is on.
            using (var site = new EmulatedSite("31"))
            {
                InverterSystem inverters = null;
                Assert.True(EmulatedSite.Until(() => (inverters = site.Equipment<InverterSystem>()) != null
                    && inverters.TableAlarm.Contains(255) && inverters.TableAlarm.GetByKeyNullIfNotFound(255).IsOn));
                Assert.NotEmpty(inverters.GetSNMPAlarmBitVector());
            }
        }

        [Fact]
        public void InverterSystemOfSite31ShowsTheT2SPowersWhole()
        {
            // The emulated T2S gives 2000 W out of 10 modules of 1000 W; its output phase's power entries are four bytes.
            using (var site = new EmulatedSite("31"))
            {
                InverterSystem inverters = null;
                Assert.True(EmulatedSite.Until(() => (inverters = site.Equipment<InverterSystem>()) != null
                    && EmulatedSite.Data(inverters, 19) == "10"));
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(inverters, 15) != "0"));
                Assert.Equal("2000", EmulatedSite.Data(inverters, 3));  // output power
                Assert.Equal("10000", EmulatedSite.Data(inverters, 15)); // installed power in W
            }
        }

        [Fact]
        public void ConverterStartDelayTakesBackTheValueItShows()
        {
            // configuration.xml keeps each setting as it is shown and restores it through its setter.
            using (var site = new EmulatedSite("22"))
            {
                DCSystemConverter system = site.Equipment<DCSystemConverter>();
                ZalmeMex.Elements.ElementConfig startDelay = null;
                Assert.True(EmulatedSite.Until(() => (startDelay = system.TableConfig.GetByKeyNullIfNotFound(43)) != null));
                Assert.Equal(ZalmeMex.Elements.SomeEnum.SetValueCode.Ok, startDelay.Set("5"));
                Assert.Equal(ZalmeMex.Elements.SomeEnum.SetValueCode.Ok, startDelay.Set(startDelay.Get()));
                Assert.Equal("5", startDelay.Get());
            }
        }
    }
}
