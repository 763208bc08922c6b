using System.Text;
using Xunit;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by sweeping the web server's logins and users' rights on the running program (each path that writes a setting).
    /// </summary>
    [Collection("Program")]
    public class WebAuthSweepTests
    {
        [Fact]
        public void CustomPageShowsTheValuesTheUserMayRead()
        {
            // A /custom/ page's "<#compas# data=PATH>" tags are filled with Site.GetValue under the user's rights; a value
            // read (Ok) was shown as "PATH NOT EXISTS".
            using (var site = new EmulatedSite("1"))
            {
                int port = site.Globals.Webserver.Port;
                const string tag = "<#compas# data=site/config_table/config/601/value>";
                Assert.Equal("[100]", Custom(port, "admin", "[" + tag + "]"));
                Assert.Equal("OK", Post(port, "/SetValue.cgi", "admin", "path=site/config_table/config/521/value\r\nvalue=2", "text/plain"));
                Assert.Equal("[ACCESS_DENIED]", Custom(port, "user1", "[" + tag + "]"));
                Assert.Equal("[100]", Custom(port, "user2", "[" + tag + "]"));
            }
        }

        [Fact]
        public void ProcessXmlCgiLoadsTheConfigurationFileTheProgramServes()
        {
            // configuration.xml is written with a byte order mark; posted back to ProcessXML.cgi it answered "success" and
            // loaded nothing (the reader over the posted text met the mark as text before the site).
            using (var site = new EmulatedSite("1"))
            {
                int port = site.Globals.Webserver.Port;
                string configuration = Encoding.UTF8.GetString(WebServerFixture.Send(WebServerFixture.Request(port, "/configuration.xml")).Bytes);
                const string length = "<config id=\"601\" name=\"Event Table Length\" group=\"Event\">";
                Assert.Contains(length + "100<", configuration);
                Assert.Equal("success", Post(port, "/ProcessXML.cgi", "admin", configuration.Replace(length + "100<", length + "177<"), "text/xml"));
                Assert.Equal("177", WebServerFixture.Send(WebServerFixture.Request(port, "/get.txt?path=site/config_table/config/601/value")).Text.Trim());
            }
        }

        /// <summary>A text file posted to /custom/ as a multipart form; the answer is the text with its tags filled.</summary>
        private static string Custom(int port, string user, string text)
        {
            const string boundary = "----compasauth";
            string body = "--" + boundary + "\r\n" +
                          "Content-Disposition: form-data; name=\"page\"; filename=\"page.html\"\r\n" +
                          "Content-Type: text/plain\r\n\r\n" + text +
                          "\r\n--" + boundary + "--\r\n";
            return Post(port, "/custom/page.html", user, body, "multipart/form-data; boundary=" + boundary);
        }

        private static string Post(int port, string pathAndQuery, string user, string body, string contentType)
        {
            var request = WebServerFixture.Request(port, pathAndQuery, "POST", user);
            request.ContentType = contentType;
            return WebServerFixture.Send(request, Encoding.UTF8.GetBytes(body)).Text;
        }
    }
}
