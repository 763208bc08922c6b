using System.Linq;
using Xunit;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by a sweep of the SNMP agent's v1/v2c answers and the users' rights, on the program started as
    /// FieldProtocolsProgramFixture starts it (site 1), through the agent's own ProcessRequest.
    /// </summary>
    [Collection("Program")]
    public class SweepSnmpV1V2Tests : IClassFixture<FieldProtocolsProgramFixture>
    {
        private const string User1 = "user1:<default-admin-password>";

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

        [Fact]
        public void AUserWithoutWriteRightsCannotRunAControl()
        {
            // Site control 511, "Add Event": the admin's text becomes an event; user1 (a read user only) gets noAccess
            // and no event, as for a setting.
            string control = Snmp.RootOid + "16.3.511.0";
            SnmpPacket admin = Process(SnmpPacket.VersionV2c, FieldProtocolsProgramFixture.Community, SnmpPacket.SetRequest,
                SnmpVarBind.FromText(control, SnmpVarBind.TagOctetString, "sweep event by admin"));
            Assert.Equal(SnmpPacket.NoError, admin.ErrorStatus);
            SnmpPacket user = Process(SnmpPacket.VersionV2c, User1, SnmpPacket.SetRequest,
                SnmpVarBind.FromText(control, SnmpVarBind.TagOctetString, "sweep event by user1"));
            Assert.Equal(SnmpPacket.NoAccess, user.ErrorStatus);
            var site = _program.Monitoring.CompasMonitoringGlobals.Site;
            lock (site.TableEvent)
            {
                Assert.Contains(site.TableEvent.List, e => e.Name == "sweep event by admin");
                Assert.DoesNotContain(site.TableEvent.List, e => e.Name == "sweep event by user1");
            }
        }
    }
}
