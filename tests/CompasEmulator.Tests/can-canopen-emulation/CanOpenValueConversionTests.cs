using System.Collections.Generic;
using Xunit;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The raw values an emulated node serves are written with an entry's set converter and read
    /// back by the monitor with its get converter. The entries stand in their node's maps by index
    /// and sub-index and by key.
    /// </summary>
    public class CanOpenValueConversionTests
    {
        [Fact]
        public void SignedSixteenBitValuesKeepTheirSignThroughTheRawValue()
        {
            var hundredths = SomeDelegates.FloatDivideBy100FromSint16;
            Assert.Equal(65436u, hundredths.SetDelegate(-1.00f));
            Assert.Equal(-1.00f, hundredths.GetDelegate(65436u));

            var tenths = SomeDelegates.FloatFromSint16DivBy10;
            Assert.Equal(0xFFF6u, tenths.SetDelegate(-1.0f));
            Assert.Equal(-1.0f, tenths.GetDelegate(0xFFF6u));
        }

        [Fact]
        public void TemperaturesOffsetBySixtyComeBackAsWritten()
        {
            var temperature = SomeDelegates.FloatDivideBy100Less60FromUint16;
            Assert.Equal(8500u, temperature.SetDelegate(25f));
            Assert.Equal(25f, temperature.GetDelegate(8500u));
            Assert.Equal(-60f, temperature.GetDelegate(0u));
        }

        [Fact]
        public void UnlinkingAReplacedEntryKeepsTheEntryThatReplacedIt()
        {
            var node = new CanOpenNode(new CompasGlobals(new List<ICanDriverPhy>()), null, new DeviceInfoCanOpenNode()) { NodeFullyCreated = true };
            var replaced = new OdEntUInt(node, "CfgTest", 0x2002, 6, 2, 1000);
            var replacing = new OdEntUInt(node, "CfgTest", 0x2002, 6, 2, 1000);
            replaced.UnLinkWithCoNode();
            Assert.Same(replacing, node.EntriesGlobalDico[0x200206]);
            Assert.Same(replacing, node.DicoEntries["CfgTest"]);
        }
    }
}
