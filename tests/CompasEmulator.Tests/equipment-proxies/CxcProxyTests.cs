using Xunit;
using ZalmeMex.Equipments;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Site 61 (CXC Monitoring with SNMP) polls a CXC controller on port 161 of the host its setting names (the tests'
    /// App.config: 127.0.0.1). The test runs SnmpTestAgent there, answering every asked
    /// OID: the DC system bus voltage and battery current with the values below, every other OID with 0.
    /// </summary>
    [Collection("Program")]
    public class CxcProxyTests
    {
        [Fact]
        public void CxcProxiesFillTheMonitoredSiteAndItsDcSystemFromTheControllersSnmpValues()
        {
            using (var agent = new SnmpTestAgent(161))
            {
                agent.Default = oid => SnmpVarBind.FromText(oid, SnmpVarBind.TagInteger, "0");
                agent.Set("1.3.6.1.4.1.7309.4.1.1.1.0", SnmpVarBind.TagInteger, "5412");   // battery (bus) voltage, hundredths of a volt
                agent.Set("1.3.6.1.4.1.7309.4.1.1.3.0", SnmpVarBind.TagInteger, "-250");   // battery current, hundredths of an ampere
                using (var site = new EmulatedSite("61"))
                {
                    DcSystem dc = site.Equipment<DcSystem>();                   // /site/1/site/1/energy_system/1/dc_system/1
                    Assert.NotNull(dc);
                    Assert.NotNull(dc.ProxyDcSystemCxc);
                    Site monitored = site.Globals.Site.DicoMonitoredSites[1];
                    Assert.NotNull(monitored.ProxyCXC);
                    Assert.Equal("127.0.0.1", EmulatedSite.Data(monitored, 1));     // the controller's address

                    Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(dc, 11) == "54.1"));
                    Assert.Equal("-2.5", EmulatedSite.Data(dc, 61));

                    agent.Set("1.3.6.1.4.1.7309.4.1.1.1.0", SnmpVarBind.TagInteger, "5350");   // the next poll follows the controller
                    Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(dc, 11) == "53.5"));
                }
            }
        }
    }
}
