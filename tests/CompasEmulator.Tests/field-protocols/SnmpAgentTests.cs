using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using nsoftware.IPWorksSSNMP;
using Xunit;
using ZalmeMex.Monitoring;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The SNMP agent ZalmeMex.SnmpLib.Snmp: the form of the alarm trap.
    /// </summary>
    public class SnmpAgentTests
    {
        static CompasGlobals Globals()
        {
            // A CompasGlobals without its constructor: the agent reads only Debug (on errors) and Site (traps).
            var globals = (CompasGlobals)FormatterServices.GetUninitializedObject(typeof(CompasGlobals));
            globals.Debug = new CompasDebug(globals);
            return globals;
        }

        [Fact]
        public void TheAlarmTrapReachesATrapReceiver()
        {
            using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                receiver.Client.ReceiveTimeout = 5000;
                var agent = new Snmp(Globals());
                agent.TrapPort = ((IPEndPoint)receiver.Client.LocalEndPoint).Port;
                var objects = new List<SNMPObject>
                {
                    new SNMPObject { Oid = Snmp.RootOid + "1.2.12.2.1.5", Value = "Major", ObjectType = SNMPObjectTypes.otOctetString }
                };

                // As Equipment-NEW.cs sends an alarm's trap: its relative oid + "18.0.1", to the equipment's targets.
                agent.SendAlarmTrap("1.2.18.0.1", objects, "127.0.0.1");

                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data = receiver.Receive(ref from);
                SnmpPacket trap = SnmpPacket.Decode(data, data.Length);
                Assert.Equal(SnmpPacket.TrapV2, trap.PduType);
                Assert.Equal("public", trap.Community);
                Assert.Equal("1.3.6.1.6.3.1.1.4.1.0", trap.VarBinds[1].Oid);
                Assert.Equal(Snmp.RootOid + "1.2.18.0.1", trap.VarBinds[1].ValueAsText);
                Assert.Equal("Major", trap.VarBinds[2].ValueAsText);
            }
        }
    }
}
