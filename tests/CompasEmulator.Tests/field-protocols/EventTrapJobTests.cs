using System.Net;
using System.Net.Sockets;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// From the program's start (site 1): a new event of an equipment sends its trap to the site's trap targets
    /// (setting 611, which every equipment inherits).
    /// </summary>
    [Collection("Program")]
    public class EventTrapJobTests
    {
        [Fact]
        public void ANewAlarmEventSendsItsTrapToTheSiteTrapTargets()
        {
            using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                receiver.Client.ReceiveTimeout = 20000;
                SnmpPacket trap = null;
                ElementAlarm alarm = null;
                StartedProgram.Run(globals =>
                {
                    globals.Snmp.TrapPort = ((IPEndPoint)receiver.Client.LocalEndPoint).Port;
                    foreach (ElementConfig config in globals.Site.TableConfig.ItemsCopyCached)
                    {
                        if (config.Id == 611)
                            Assert.Equal(SomeEnum.SetValueCode.Ok, config.Set("127.0.0.1"));
                    }
                    alarm = EventNotificationJobTests.SetAnAlarm(globals.Site);
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    while (trap == null || trap.VarBinds[1].ValueAsText == "1.3.6.1.6.3.1.1.5.1")
                    {
                        byte[] data = receiver.Receive(ref from);
                        trap = SnmpPacket.Decode(data, data.Length);
                    }
                }, () => true);

                Assert.EndsWith("18.0.1", trap.VarBinds[1].ValueAsText);
                Assert.Contains(trap.VarBinds, v => v.ValueAsText.Contains(alarm.Name));
            }
        }
    }
}
