using System.Linq;
using Xunit;
using ZalmeMex.CanOpen.Nodes;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Site 101 (CAN0: three Cordex 4 kW rectifiers and two UCC MCUs, 111 and 112; CAN1: three more Cordex rectifiers,
    /// node ids 1 to 3 again): the nodes of both buses in the CAN bus node list of the logical channel.
    /// </summary>
    [Collection("Program")]
    public class MultiChannelSiteTests
    {
        [Fact]
        public void NodesOfBothBusesAreListed()
        {
            using (var site = new EmulatedSiteFixture("101"))
            {
                var channel = site.Globals.CANChannels[0];
                System.Func<int> onCan1 = () =>
                {
                    lock (channel.DicoCanOpenNode)
                        return channel.DicoCanOpenNode.Values.Count(n => n is NodeRectifierCordex && n.CANOpen.CANDriverID == 1);
                };
                Assert.True(EmulatedSiteFixture.WaitFor(() => onCan1() == 3 && channel.DicoCanOpenNode.Count == 8), string.Join(",", channel.DicoCanOpenNode.Keys));

                // The advanced page's CAN bus node list: channel id (bus * 1000 + node id), bus and node id of each node.
                var html = site.Globals.Site.GetDojoCANOpenInfoBodyForChannel(0, channel, true).ToString();
                Assert.Contains("<td>0</td><td>1001</td><td>CAN1</td><td>1</td>", html);
                Assert.Contains("<td>0</td><td>1</td><td>CAN0</td><td>1</td>", html);
                Assert.Contains("<td>0</td><td>112</td><td>CAN0</td><td>112</td>", html);
            }
        }
    }
}
