using System.Linq;
using Xunit;
using ZalmeMex.CanOpen.Nodes;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Site 52 started (its shunt mux, node 51, linked to a SensorsAndActuators): what its settings offer.
    /// </summary>
    [Collection("Program")]
    public class ShuntMuxSettingsSweepTests : IClassFixture<Site52Fixture>
    {
        private readonly Site52Fixture _site;

        public ShuntMuxSettingsSweepTests(Site52Fixture site)
        {
            _site = site;
        }

        // The range the configuration page shows for a shunt size gave the whole table of sizes
        // ("0/100000 (System.Collections.Generic.Dictionary`2[...])") instead of the input's own.
        [Fact]
        public void AShuntSizeShowsItsOwnDefaultInItsRange()
        {
            Assert.True(EmulatedSiteFixture.WaitFor(() => _site.Nodes().OfType<NodeExtensionShuntMux>().Any(n => n.EquipmentSimpleLink != null)), _site.Describe());
            var equ = _site.Nodes().OfType<NodeExtensionShuntMux>().Single().EquipmentSimpleLink;
            var shuntSize = equ.TableConfig.GetByKeyNullIfNotFound(11);
            Assert.Equal("Shunt Size", shuntSize.Name);
            Assert.Equal("0/100000 (800)", shuntSize.HelpRange);
        }
    }
}
