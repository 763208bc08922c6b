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
