using System.IO;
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
                var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + site.Globals.Webserver.Port + "/chart_data.xml?period=minute");
                request.Headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
                    WebServerFixture.User + ":" + WebServerFixture.Password));
                request.KeepAlive = false;
                request.Timeout = 20000;
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                    Assert.Contains("<?xml", reader.ReadToEnd());
                }
            }
        }
    }
}
