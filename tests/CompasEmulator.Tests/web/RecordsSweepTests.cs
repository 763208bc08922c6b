using System.Net;
using Xunit;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by turning records on at sites 1, 21 and 41 and reading the web's record pages.
    /// </summary>
    [Collection("Program")]
    public class WebRecordsSweepTests
    {
        [Fact]
        public void ChartDataWithAPeriodButNoPathAnswers()
        {
            // chart_data.xml without a path shows the default record; a period in the request was added a second
            // time (ArgumentException) and the connection dropped.
            using (var site = new EmulatedSite("1"))
            {
                var answer = WebServerFixture.Send(WebServerFixture.Request(site.Globals.Webserver.Port, "/chart_data.xml?period=minute"));
                Assert.Equal(HttpStatusCode.OK, answer.Status);
                Assert.Contains("<?xml", answer.Text);
            }
        }
    }
}
