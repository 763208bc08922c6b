using System.Net;
using System.Text;
using Xunit;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by posting the web pages' own forms back as a browser does.
    /// </summary>
    [Collection("Program")]
    public class FormsSweepTests
    {
        [Fact]
        public void ConfigFormWritesAValueThatHoldsAnEqualSign()
        {
            // The page without JavaScript (index2.html?config=true) posts each setting as a text/plain form to
            // SetValueAndRefresh.cgi; a boolean condition such as "2 >= 1" was dropped (empty page, value kept).
            using (var site = new EmulatedSite("1"))
            {
                int port = site.Globals.Webserver.Port;
                string path = "/site/1/energy_system/1/dc_system/1/config_table/config/111";
                Assert.True(EmulatedSite.Until(() => Read(port, "/get.txt?path=" + path + "/value") == "False"), "no DC system");
                string page = Post(port, "/SetValueAndRefresh.cgi", "path=" + path + "\r\nvalue=2 >= 1\r\n", "http://127.0.0.1:" + port + "/index2.html");
                Assert.Contains("REFRESH", page);
                Assert.Equal("2 >= 1", Read(port, "/get.txt?path=" + path + "/value"));
            }
        }

        [Fact]
        public void ControlFormMarksTheConfigurationForSaving()
        {
            // A command executed from the page's form marks the configuration for saving, as SetValue.cgi does.
            using (var site = new EmulatedSite("1"))
            {
                int port = site.Globals.Webserver.Port;
                string path = "/site/1/energy_system/1/dc_system/1/control_table/control/1";
                Assert.True(EmulatedSite.Until(() => Read(port, "/get.txt?path=" + path + "/name") == "Back To Float"), "no DC system");
                site.Globals.ConfigurationMustBeSaved = false;
                Post(port, "/SetValueAndRefresh.cgi", "path=" + path + "/value\r\nvalue=1\r\n", "http://127.0.0.1:" + port + "/index2.html");
                Assert.True(site.Globals.ConfigurationMustBeSaved);
            }
        }

        private static string Read(int port, string pathAndQuery)
        {
            try
            {
                return WebServerFixture.Send(WebServerFixture.Request(port, pathAndQuery)).Text.Trim();
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>The page's form posted as the browser posts it: text/plain, with the page as Referer.</summary>
        private static string Post(int port, string pathAndQuery, string body, string referer)
        {
            var request = WebServerFixture.Request(port, pathAndQuery, "POST");
            request.ContentType = "text/plain";
            request.Referer = referer;
            return WebServerFixture.Send(request, Encoding.UTF8.GetBytes(body)).Text;
        }
    }
}
