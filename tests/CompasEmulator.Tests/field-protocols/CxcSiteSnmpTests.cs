using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// A CXC site of devices.xml (an SNMP device of type CXC_SITE, linked to no equipment) is made by
    /// DeviceInfoSNMP.GetCorrespondingDevice as SnmpDeviceCxcForSite (Devices/Ethernet/Telletia),
    /// handed to a new monitored site by the inventory's slow refresh, polled over SNMP, and its identity read from the
    /// controller's 1.3.6.1.4.1.7309.4.1.2 subtree is the monitored site's description (ProxySiteCXC). The agent is
    /// the test's, on 127.0.0.1.
    /// </summary>
    [Collection("Program")]
    public class CxcSiteSnmpTests : IDisposable
    {
        private const string DevicesXml = "c:\\COMPAS_FLASH\\User\\devices.xml";
        private readonly SnmpTestAgent _agent = new SnmpTestAgent();

        public void Dispose()
        {
            _agent.Dispose();
            File.Delete(DevicesXml);
        }

        [Fact]
        public void TheIdentityOfACxcSiteReadOverSnmpDescribesItsMonitoredSite()
        {
            File.WriteAllText(DevicesXml,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Devices>\n" +
                "<SnmpTable><Snmp Index=\"1\" EquIndex=\"\" IpAddress=\"127.0.0.1\" Port=\"" + _agent.Port +
                "\" ReadCommunity=\"public\" Type=\"CXC_SITE\" SubType=\"\" /></SnmpTable>\n</Devices>\n");
            _agent.Set("1.3.6.1.4.1.7309.4.1.2.1.0", SnmpVarBind.TagOctetString, "North Station");
            _agent.Set("1.3.6.1.4.1.7309.4.1.2.2.0", SnmpVarBind.TagOctetString, "Ghent");
            _agent.Set("1.3.6.1.4.1.7309.4.1.2.11.0", SnmpVarBind.TagOctetString, "4.2.7");

            CompasGlobals globals = null;
            Func<string, string> description = name =>
            {
                Site monitored = globals == null || !globals.Site.DicoMonitoredSites.ContainsKey(1) ? null : globals.Site.DicoMonitoredSites[1];
                var d = monitored == null ? null : monitored.TableDescription.FirstOrDefault(e => e.Name == name);
                return d == null ? null : d.ValueString;
            };
            try
            {
                StartedProgram.Run(g => globals = g, () => description("Site Name") == "North Station"
                                                          && description("Software Version") == "4.2.7", "0");
            }
            finally
            {
                if (globals != null && globals.SnmpTrapManager.trapmgr1 != null)
                    globals.SnmpTrapManager.trapmgr1.Active = false; // the trap receiver the SNMP devices start
            }

            Assert.Equal("North Station", description("Site Name"));
            Assert.Equal("Ghent", description("City"));
            Assert.Equal("4.2.7", description("Software Version"));
            Assert.True(_agent.Requests > 0);
        }
    }
}
