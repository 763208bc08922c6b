using Xunit;
using ZalmeMex.Features.CanBus;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The controller's own node on the CAN bus (Monitoring/NodeCompas, made by each CANOpen bus): its probe for
    /// another controller, node 127 reading object 0xFEFE sub 1, is taken as answered when node 127's upload
    /// response to that object comes in on the bus.
    /// </summary>
    [Collection("Program")]
    public class NodeCompasJobTests
    {
        [Fact]
        public void AnotherControllersAnswerToTheProbeIsDetected()
        {
            using (var site = new EmulatedSite("1"))
            {
                var bus = site.Globals.CANChannel.CanOpenBus0;
                var node = bus.NodeCompas;
                node.OtherNodeCompasDetected = false;
                node.AskToDetectOtherNode();

                // The other controller's expedited upload response (COB-ID 0x580 + 127): 4 bytes of object 0xFEFE/1.
                var answer = CanMsg.CreateFactory(0x580 + 127, 8);
                answer.Data[0] = 0x43;
                answer.Data[1] = 0xFE;
                answer.Data[2] = 0xFE;
                answer.Data[3] = 0x01;
                answer.Data[4] = 0x44;
                answer.Data[5] = 0x33;
                answer.Data[6] = 0x22;
                answer.Data[7] = 0x11;
                bus.AddSimulatedReceivedMsg(answer);

                Assert.True(EmulatedSiteFixture.WaitFor(() => node.OtherNodeCompasDetected));
            }
        }
    }
}
