using System.Linq;
using Xunit;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by the sweep of the SNMP agent's v1/v2c answers and the users' rights, on the program started as
    /// FieldProtocolsProgramFixture starts it (site 1), through the agent's own ProcessRequest.
    /// </summary>
    [Collection("Program")]
    public class SweepSnmpV1V2Tests : IClassFixture<FieldProtocolsProgramFixture>
    {
        private readonly FieldProtocolsProgramFixture _program;

        public SweepSnmpV1V2Tests(FieldProtocolsProgramFixture program)
        {
            _program = program;
        }

        private SnmpPacket Process(int version, string community, byte pduType, params SnmpVarBind[] bindings)
        {
            var request = new SnmpPacket { Version = version, Community = community, PduType = pduType, RequestId = 11 };
            request.VarBinds.AddRange(bindings);
            byte[] answer = _program.Monitoring.CompasMonitoringGlobals.Snmp.ProcessRequest(request.Encode());
            return SnmpPacket.Decode(answer, answer.Length);
        }

        private static SnmpVarBind[] Names(params string[] relOids)
        {
            return relOids.Select(o => new SnmpVarBind(Snmp.RootOid + o, SnmpVarBind.TagNull, null)).ToArray();
        }

        [Fact]
        public void AV1ErrorAnswerCarriesAllTheRequestsBindings()
        {
            // A v1 get of three names, the second unknown: noSuchName at 2, with the three names of the request (a
            // manager drops the failed one and asks again for the others, as net-snmp's snmpget does).
            SnmpVarBind[] names = Names("1.0", "15.3.999.0", "15.3.601.0");
            SnmpPacket get = Process(SnmpPacket.VersionV1, FieldProtocolsProgramFixture.Community, SnmpPacket.GetRequest, names);
            Assert.Equal(SnmpPacket.NoSuchName, get.ErrorStatus);
            Assert.Equal(2, get.ErrorIndex);
            Assert.Equal(names.Select(vb => vb.Oid), get.VarBinds.Select(vb => vb.Oid));

            // A v1 get-next whose second name is past the tree: the request's names, not the next ones.
            names = new[] { names[0], new SnmpVarBind("1.3.6.1.4.1.26854.4", SnmpVarBind.TagNull, null), names[2] };
            SnmpPacket next = Process(SnmpPacket.VersionV1, FieldProtocolsProgramFixture.Community, SnmpPacket.GetNextRequest, names);
            Assert.Equal(SnmpPacket.NoSuchName, next.ErrorStatus);
            Assert.Equal(2, next.ErrorIndex);
            Assert.Equal(names.Select(vb => vb.Oid), next.VarBinds.Select(vb => vb.Oid));
        }
    }
}
