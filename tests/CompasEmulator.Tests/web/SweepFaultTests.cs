using System.Net;
using Xunit;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by running each site of the catalogue and crawling its web pages.
    /// </summary>
    [Collection("Program")]
    public class WebSweepFaultTests
    {
        [Fact]
        public void DataRecordCsvAnswersOnASiteWithoutDcSystem()
        {
            using (var site = new EmulatedSite("0"))
            {
                var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + site.Globals.Webserver.Port + "/data_record.csv");
                request.Headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
                    WebServerFixture.User + ":" + WebServerFixture.Password));
                request.KeepAlive = false;
                request.Timeout = 20000;
                var e = Assert.Throws<WebException>(() => request.GetResponse());
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
            }
        }
    }
}
