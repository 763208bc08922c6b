using Xunit;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by a sweep of the SNMP agent on nested equipments, on the program started as
    /// FieldProtocolsProgramFixture starts it (site 1: site, energy system 20.1, DC system 20.1.20.1, its rectifiers
    /// 20.1.20.1.20.N), through the agent's own ProcessRequest.
    /// </summary>
    [Collection("Program")]
    public class SweepSnmpNestedTests : IClassFixture<FieldProtocolsProgramFixture>
    {
        private readonly FieldProtocolsProgramFixture _program;

        public SweepSnmpNestedTests(FieldProtocolsProgramFixture program)
        {
            _program = program;
        }

        private SnmpVarBind Process(byte pduType, string oid)
        {
            var request = new SnmpPacket { Community = FieldProtocolsProgramFixture.Community, PduType = pduType, RequestId = 9 };
            request.VarBinds.Add(new SnmpVarBind(oid, SnmpVarBind.TagNull, null));
            byte[] answer = _program.Monitoring.CompasMonitoringGlobals.Snmp.ProcessRequest(request.Encode());
            return SnmpPacket.Decode(answer, answer.Length).VarBinds[0];
        }

        [Fact]
        public void GetNextInARectifiersTableGoesOnInThatTable()
        {
            // The walk from the root doesn't enter a rectifier (level 3), but the tree answers get-next inside it:
            // a manager reading the rectifier's data column (as snmptable does) gets its first row.
            string column = Snmp.RootOid + "20.1.20.1.20.1.13.2.1.2";
            Assert.True(EmulatedSite.Until(() => Process(SnmpPacket.GetRequest, column + ".1").Type == SnmpVarBind.TagOctetString));
            Assert.Equal(column + ".1", Process(SnmpPacket.GetNextRequest, column).Oid);
        }
    }
}
