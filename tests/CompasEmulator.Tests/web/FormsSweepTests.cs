using System.IO;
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
                string url = "http://127.0.0.1:" + site.Globals.Webserver.Port + "/";
                string path = "/site/1/energy_system/1/dc_system/1/config_table/config/111";
                Assert.True(EmulatedSite.Until(() => Read(url + "get.txt?path=" + path + "/value") == "False"), "no DC system");
                string page = Send(url + "SetValueAndRefresh.cgi", "path=" + path + "\r\nvalue=2 >= 1\r\n", url + "index2.html");
                Assert.Contains("REFRESH", page);
                Assert.Equal("2 >= 1", Read(url + "get.txt?path=" + path + "/value"));
            }
        }

        private static string Read(string url)
        {
            try
            {
                return Send(url, null, null).Trim();
            }
            catch (WebException)
            {
                return null;
            }
        }

        private static string Send(string url, string body, string referer)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Headers["Authorization"] = "Basic " + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(
                WebServerFixture.User + ":" + WebServerFixture.Password));
            request.KeepAlive = false;
            request.Timeout = 20000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "text/plain";
                request.Referer = referer;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentLength = bytes.Length;
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(bytes, 0, bytes.Length);
                }
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
