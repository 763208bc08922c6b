using Xunit;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by a sweep of the SNMP agent against the MIB, on the program started as FieldProtocolsProgramFixture
    /// starts it (site 1), through the agent's own ProcessRequest.
    /// </summary>
    [Collection("Program")]
    public class ModbusSweepSnmpTests : IClassFixture<FieldProtocolsProgramFixture>
    {
        private readonly FieldProtocolsProgramFixture _program;

        public ModbusSweepSnmpTests(FieldProtocolsProgramFixture program)
        {
            _program = program;
        }

        private SnmpPacket Process(byte pduType, string oid, int maxRepetitions = 0)
        {
            var request = new SnmpPacket { Community = FieldProtocolsProgramFixture.Community, PduType = pduType, RequestId = 7, ErrorIndex = maxRepetitions };
            request.VarBinds.Add(new SnmpVarBind(oid, SnmpVarBind.TagNull, null));
            byte[] answer = _program.Monitoring.CompasMonitoringGlobals.Snmp.ProcessRequest(request.Encode());
            return SnmpPacket.Decode(answer, answer.Length);
        }

        [Fact]
        public void AWalkGivesASettingMadeAfterAHigherOne()
        {
            // The site makes setting 93 before 24; the MIB lists both; the walk of the settings starts at 24.
            SnmpPacket answer = Process(SnmpPacket.GetNextRequest, Snmp.RootOid + "15.3");
            Assert.Equal(Snmp.RootOid + "15.3.24.0", answer.VarBinds[0].Oid);
        }

        [Fact]
        public void AGetBulkTooLargeForADatagramAnswersTheBindingsThatFit()
        {
            SnmpPacket answer = Process(SnmpPacket.GetBulkRequest, Snmp.RootOid.TrimEnd('.'), 200);
            Assert.Equal(SnmpPacket.NoError, answer.ErrorStatus);
            Assert.InRange(answer.VarBinds.Count, 2, 199);
            Assert.Equal(Snmp.RootOid + "1.0", answer.VarBinds[0].Oid);
        }
    }
}
