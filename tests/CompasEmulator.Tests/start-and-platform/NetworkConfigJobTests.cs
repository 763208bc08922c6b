using System.Net;
using Xunit;
using ZalmeMex.Elements;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The network settings of the running program (CompasGlobals.NetworkConfig, Features/Network/NetworkConfig): the
    /// spreadsheet form of the site XML links its stylesheet at the controller's wanted address, which the setting
    /// takes only as a dotted IPv4 address.
    /// </summary>
    [Collection("Program")]
    public class NetworkConfigJobTests
    {
        [Fact]
        public void TheSpreadsheetXmlLinksTheStylesheetAtTheWantedAddress()
        {
            using (var site = new EmulatedSite("1"))
            {
                var network = site.Globals.NetworkConfig;
                Assert.Equal(SomeEnum.SetValueCode.Ok, network.EntWantedIpAddress.SetFromString("10.20.30.40"));
                Assert.Equal(SomeEnum.SetValueCode.BadArgument, network.EntWantedIpAddress.SetFromString("10.20.300.40"));

                var answer = WebServerFixture.Send(WebServerFixture.Request(site.Globals.Webserver.Port, "/site.xml.xls?level=1"));
                Assert.Equal(HttpStatusCode.OK, answer.Status);
                Assert.Contains("href=\"http://10.20.30.40/ES202336_ToXLS.xslt\"", answer.Text);
            }
        }
    }
}
