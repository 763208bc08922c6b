/*
 * Asks the running program's web server for its pages, ETSI XML files, CGI commands, SOAP methods
 * and uploads, and checks the status, content type and text of each answer. Every test of
 * WebServerTests goes through the one WebServerFixture that xUnit gives the class. A site setting
 * one test changes, such as the readers list (config 521) or the login mode (config 24), would
 * therefore reach the tests after it, so those tests restore it in a finally block.
 * WebEventsSaveTests runs no web server: it saves events with the program's XmlGenerator into a
 * flash folder.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Xml;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The jobs of the web server, each asked of the running program on 127.0.0.1 as a browser or
    /// curl would (Basic login, realm "Compas").
    /// </summary>
    [Collection("Program")]
    public class WebServerTests : IClassFixture<WebServerFixture>
    {
        /// <summary>
        /// One fixture instance is shared by every test in the class, so each test should leave the
        /// site settings as it found them.
        /// </summary>
        private readonly WebServerFixture _web;

        public WebServerTests(WebServerFixture web)
        {
            _web = web;
        }

        /// <summary>
        /// A row's page is fetched and checked for status 200, a content type starting with the
        /// given text, and a body containing the given part. StartsWith("") and Contains("") are
        /// true for any text, so a row with an empty value checks only what its other columns give.
        /// </summary>
        [Theory]
        [InlineData("/", "text/html", "url=./index.html")]
        [InlineData("/?page=site", "text/html", "url=./index.html")]
        [InlineData("/index.html", "text/html", "lefttree")]
        [InlineData("/head.html", "text/html", "header1")]
        [InlineData("/content.html", "text/html", "</html>")]
        [InlineData("/config.html?path=/site/1", "text/html", "</html>")]
        [InlineData("/summary.html", "text/html", "Site Summary")]
        [InlineData("/advanced.html", "text/html", "</html>")]
        [InlineData("/rename.html", "text/html", "header1")]
        [InlineData("/manual.html", "text/html", "header1")]
        [InlineData("/logout.html", "text/html", "Back to main page")]
        [InlineData("/treeview.html", "text/html", "/site/1/emulator/1")]
        [InlineData("/leftmenu.html", "text/html", "/site/1/energy_system/1")]
        [InlineData("/custom/upload.html", "text/html", "multipart/form-data")]
        [InlineData("/threads.txt", "text/plain", "Web Server: ")]
        [InlineData("/exceptions.txt", "text/plain", "")]
        [InlineData("/debug_can.txt", "text/plain", "State : ")]
        [InlineData("/files.txt", "text/plain", "")]
        [InlineData("/devices.txt", "text/plain", "Equ_1")]
        [InlineData("/Compas.mib", "", "DEFINITIONS")]
        [InlineData("/translation.csv", "", "#LANGUAGE;")]
        public void PageAnswers(string page, string contentType, string part)
        {
            var answer = _web.Get(page);
            Assert.Equal(HttpStatusCode.OK, answer.Status);
            Assert.StartsWith(contentType, answer.ContentType);
            Assert.Contains(part, answer.Text);
        }

        /// <summary>
        /// The running server's error pages are those of Features/WebSrv/HttpErrors: an unknown
        /// extension is refused with 500 and its page, whose link goes to the platform's default page.
        /// </summary>
        [Fact]
        public void UnknownExtensionAnswersTheErrorPage()
        {
            // The file name's extension decides how the page is served; ".unknown" matches no
            // handler.
            var answer = _web.Get("/page.unknown");
            Assert.Equal(HttpStatusCode.InternalServerError, answer.Status);
            Assert.StartsWith("text/html", answer.ContentType);
            Assert.Contains("Unsupported extension", answer.Text);
            Assert.Contains("href ='index.html?page=site'", answer.Text);
        }

        /// <summary>
        /// Only the second row gives leftOut: with level=1, alarm=false and event=false, the answer
        /// must hold no "&lt;alarm".
        /// </summary>
        [Theory]
        [InlineData("/site.xml")]
        [InlineData("/site.xml?level=1&alarm=false&event=false", "<alarm")]
        [InlineData("/dc_system.xml")]
        [InlineData("/alarm.xml")]
        [InlineData("/event.xml")]
        [InlineData("/data.xml")]
        [InlineData("/data_record.xml?hour=true")]
        [InlineData("/config.xml")]
        [InlineData("/control.xml")]
        public void EtsiXmlFileIsXml(string file, string leftOut = null)
        {
            var answer = _web.Get(file);
            Assert.Equal(HttpStatusCode.OK, answer.Status);
            Assert.StartsWith("text/xml", answer.ContentType);
            // XmlDocument.Load throws on malformed XML, which fails the test. Loading from the
            // bytes lets the parser read the declared encoding itself.
            new XmlDocument().Load(new MemoryStream(answer.Bytes));
            if (leftOut != null)
            {
                Assert.DoesNotContain(leftOut, answer.Text); // what the query options leave out
            }
        }

        [Fact]
        public void EtsiXmlZipAndXlsForms()
        {
            // The .zip form must come back gzip-encoded, and the .xls form with the Excel content
            // type.
            var zip = _web.Get("/site.xml.zip");
            Assert.Equal(HttpStatusCode.OK, zip.Status);
            Assert.Equal("gzip", zip.ContentEncoding);
            var xls = _web.Get("/site.xml.xls");
            Assert.Equal(HttpStatusCode.OK, xls.Status);
            Assert.StartsWith("application/vnd.ms-excel", xls.ContentType);
        }

        [Fact]
        public void GetTxtReadsOneValueAndRefusesAWrongPath()
        {
            var status = _web.Get("/get.txt?path=site/status");
            Assert.Equal(HttpStatusCode.OK, status.Status);
            Assert.NotEqual("", status.Text);
            // An unknown path gets 400, unlike SetValue.cgi, which answers the text "NOT FOUND".
            Assert.Equal(HttpStatusCode.BadRequest, _web.Get("/get.txt?path=site/nothing_here").Status);

            // A user out of the site's read list gets 401.
            const string readers = "path=site/config_table/config/521/value\r\nvalue=";
            Assert.Equal("OK", _web.Post("/SetValue.cgi", readers + "2").Text);
            try
            {
                Assert.Equal(HttpStatusCode.Unauthorized, WebServerFixture.Send(_web.Request("/get.txt?path=site/status", user: "user1")).Status);
                Assert.Equal(HttpStatusCode.OK, WebServerFixture.Send(_web.Request("/get.txt?path=site/status", user: "user2")).Status);
            }
            finally
            {
                _web.Post("/SetValue.cgi", readers + "1,2,3,4,5");
            }
        }

        [Fact]
        public void WrongPasswordGets401()
        {
            // A wrong password and a request without credentials must both be refused with 401.
            var answer = WebServerFixture.Send(_web.Request("/index.html", password: "wrong"));
            Assert.Equal(HttpStatusCode.Unauthorized, answer.Status);
            var none = WebServerFixture.Send(_web.Request("/index.html", user: null));
            Assert.Equal(HttpStatusCode.Unauthorized, none.Status);
        }

        [Fact]
        public void DigestLoginOnceChosenInTheSiteConfiguration()
        {
            // Config 24 picks the login scheme by its text value: "Digest access" or "Basic
            // access".
            const string mode = "path=site/config_table/config/24/value\r\nvalue=";
            Assert.Equal("OK", _web.Post("/SetValue.cgi", mode + "Digest access").Text);
            try
            {
                // Basic is refused now; an answer to the Digest challenge (realm "Compas") gets in.
                Assert.Equal(HttpStatusCode.Unauthorized, _web.Get("/index.html").Status);
                var answer = WebServerFixture.Send(DigestRequest("/index.html", "GET", WebServerFixture.Password));
                Assert.Equal(HttpStatusCode.OK, answer.Status);
                Assert.Contains("lefttree", answer.Text);
                Assert.Equal(HttpStatusCode.Unauthorized, WebServerFixture.Send(DigestRequest("/index.html", "GET", "wrong")).Status);
                // The answer holds for the uri it names only: sent for another page it is refused.
                var other = _web.Request("/head.html", user: null);
                // A header computed for /index.html is copied onto a request for /head.html. The
                // uri it names and the hash over it no longer match the request, so the server
                // refuses it.
                other.Headers["Authorization"] = DigestRequest("/index.html", "GET", WebServerFixture.Password).Headers["Authorization"];
                Assert.Equal(HttpStatusCode.Unauthorized, WebServerFixture.Send(other).Status);
            }
            finally
            {
                // Basic is refused at this point, so the reset itself must be sent with Digest
                // credentials. The assert after the block checks that Basic works again.
                WebServerFixture.Send(DigestRequest("/SetValue.cgi", "POST", WebServerFixture.Password), Encoding.UTF8.GetBytes(mode + "Basic access"));
            }
            Assert.Equal(HttpStatusCode.OK, _web.Get("/index.html").Status);
        }

        /// <summary>
        /// A request with the Authorization header a browser or curl --digest computes (RFC 2617,
        /// qop auth) from the nonce of the program's challenge.
        /// </summary>
        private HttpWebRequest DigestRequest(string uri, string method, string password)
        {
            // Each call first sends a request without credentials to get the 401 challenge, then
            // takes a fresh nonce from its WWW-Authenticate header. Every DigestRequest therefore
            // costs two requests.
            var challenge = WebServerFixture.Send(_web.Request(uri, user: null));
            string nonce = System.Text.RegularExpressions.Regex.Match(challenge.Authenticate, "nonce=\"([^\"]*)\"").Groups[1].Value;
            // nc counts the uses of a nonce in hex; each nonce here is used once, so it stays
            // 00000001. The client nonce may be any fixed text.
            const string cnonce = "0a4f113b", nc = "00000001";
            string ha1 = Md5Hex(WebServerFixture.User + ":Compas:" + password);
            string ha2 = Md5Hex(method + ":" + uri);
            // HA1 hashes user, realm and password; HA2 hashes method and uri. The response hashes
            // HA1, nonce, nc, cnonce, qop and HA2, joined by colons, which the server recomputes
            // from the header.
            string response = Md5Hex(ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":auth:" + ha2);
            var request = _web.Request(uri, method, user: null);
            request.Headers["Authorization"] = "Digest username=\"" + WebServerFixture.User + "\", realm=\"Compas\", nonce=\"" + nonce +
                                               "\", uri=\"" + uri + "\", cnonce=\"" + cnonce + "\", nc=" + nc + ", qop=auth, response=\"" + response + "\"";
            return request;
        }

        private static string Md5Hex(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // BitConverter writes bytes as "AB-CD-..."; removing the dashes and lowering the
                // case gives the 32 lowercase hex digits that Digest compares.
                return System.BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }

        [Fact]
        public void AnotherUserReadsTheSiteButMayNotWrite()
        {
            // Users 1 to 5 read every equipment and write none until the equipment's access lists say so.
            var site = WebServerFixture.Send(_web.Request("/site.xml", user: "user1"));
            Assert.Equal(HttpStatusCode.OK, site.Status);
            new XmlDocument().Load(new MemoryStream(site.Bytes));
            var set = _web.Request("/SetValue.cgi", "POST", "user1");
            // The refusal comes in the body as ACCESS_DENIED, not as an HTTP status.
            Assert.Equal("ACCESS_DENIED", WebServerFixture.Send(set, Encoding.UTF8.GetBytes("path=site/config_table/config/24/value\r\nvalue=Basic access")).Text);
        }

        [Fact]
        public void SoapHelloWorldAnswers()
        {
            // GET form of the method with an empty query string.
            var get = _web.Get("/MonitoringWs.asmx/HelloWorld?");
            Assert.Contains("Hello World !", get.Text);

            var request = _web.Request("/MonitoringWs.asmx", "POST");
            request.ContentType = "text/xml; charset=utf-8";
            // SOAP 1.1 picks the method from the quoted SOAPAction header, which must match the
            // envelope's body element.
            request.Headers["SOAPAction"] = "\"http://tempuri.org/HelloWorld\"";
            var post = WebServerFixture.Send(request, Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<HelloWorld xmlns=\"http://tempuri.org/\" /></soap:Body></soap:Envelope>"));
            Assert.Equal(HttpStatusCode.OK, post.Status);
            Assert.Contains("<HelloWorldResult>Hello World !</HelloWorldResult>", post.Text);

            var wsdl = _web.Get("/MonitoringWs.asmx?wsdl");
            Assert.Contains("<wsdl:operation name=\"HelloWorld\">", wsdl.Text);
        }

        [Fact]
        public void SoapHelloWorldAnswersAnEnvelopeWithoutDeclarationAndAnUnusedParameter()
        {
            // "_=1.5" is a parameter the method does not take; the call must still answer.
            Assert.Contains("Hello World !", _web.Get("/MonitoringWs.asmx/HelloWorld?_=1.5").Text);

            var request = _web.Request("/MonitoringWs.asmx", "POST");
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"http://tempuri.org/HelloWorld\"";
            var post = WebServerFixture.Send(request, Encoding.UTF8.GetBytes(
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<HelloWorld xmlns=\"http://tempuri.org/\" /></soap:Body></soap:Envelope>"));
            Assert.Equal(HttpStatusCode.OK, post.Status);
            Assert.Contains("<HelloWorldResult>Hello World !</HelloWorldResult>", post.Text);
        }

        [Fact]
        public void SoapMethodCalledByAddressWithATrailingAmpersandAnswers()
        {
            // The empty piece after the "&" is a name with no value, not a null name that fails the request.
            Assert.Contains("Hello World !", _web.Get("/MonitoringWs.asmx/HelloWorld?_=1.5&").Text);
        }

        [Fact]
        public void DataRecordCsvAnswersAgain()
        {
            // Without a path it shows DC system 1, which the emulated CAN nodes bring in soon
            // after the start.
            for (int i = 0; i < 60 && !_web.Get("/site.xml?level=2&alarm=false&event=false").Text.Contains("<dc_system id=\"1\""); i++)
            {
                System.Threading.Thread.Sleep(500);
            }
            for (int i = 0; i < 2; i++)
            {
                var answer = _web.Get("/data_record.csv?period=minute");
                Assert.Equal(HttpStatusCode.OK, answer.Status);
                Assert.NotEqual("", answer.Text);
            }
        }

        [Fact]
        public void SetValueCgiWritesAndRefusesAnUnknownPath()
        {
            // The unknown path gets the text "NOT FOUND" rather than an HTTP error status.
            Assert.Equal("NOT FOUND", _web.Post("/SetValue.cgi", "path=site/nothing_here&value=1").Text);
            // The first configuration of the site, written back with its own value.
            var config = new XmlDocument();
            config.Load(new MemoryStream(_web.Get("/config.xml?level=1").Bytes));
            // The first <config> element in document order gives the id. Its current value is
            // written back unchanged, so the site is left as it was.
            var element = (XmlElement)config.SelectSingleNode("//config");
            string path = "site/config_table/config/" + element.GetAttribute("id");
            string value = _web.Get("/get.txt?path=" + path + "/value").Text;
            // A setting written answers OK (a command, COMMAND_EXECUTED).
            Assert.Equal("OK", _web.Post("/SetValue.cgi", "path=" + path + "/value\r\nvalue=" + value).Text);
        }

        [Fact]
        public void SetValueAndRefreshCgiSendsBackToTheReferer()
        {
            // The Referer tells the CGI which page to send the browser back to; the answer's
            // refresh URL must be that page.
            var request = _web.Request("/SetValueAndRefresh.cgi", "POST");
            request.Referer = "http://127.0.0.1:" + _web.Port + "/content.html";
            var answer = WebServerFixture.Send(request, Encoding.UTF8.GetBytes("path=site/nothing_here\r\nvalue=1"));
            Assert.Contains("url=http://127.0.0.1:" + _web.Port + "/content.html", answer.Text);
        }

        [Fact]
        public void ProcessXmlCgiLoadsAConfigurationAndRefusesBadXml()
        {
            Assert.Equal("invalid xml", _web.Post("/ProcessXML.cgi", "<not xml").Text);
            string configuration = _web.Get("/configuration.xml").Text;
            // The program's own configuration.xml is posted back unchanged and must load with
            // "success".
            Assert.Equal("success", _web.Post("/ProcessXML.cgi", configuration, "text/xml").Text);
        }

        [Fact]
        public void UploadedFileDownloadsFromFiles()
        {
            const string boundary = "----compasweb";
            // A "N"-formatted GUID gives 32 hex digits, so each run uploads to a file name no
            // earlier run used.
            string name = "upload" + System.Guid.NewGuid().ToString("N") + ".txt";
            // The file content runs from the blank line after the part headers to the CRLF before
            // the closing "--boundary--". That CRLF is not part of the content, so the download
            // must equal the two lines exactly.
            string body = "--" + boundary + "\r\n" +
                          "Content-Disposition: form-data; name=\"datafile\"; filename=\"" + name + "\"\r\n" +
                          "Content-Type: text/plain\r\n\r\n" +
                          "line one\r\nline two" +
                          "\r\n--" + boundary + "--\r\n";
            var answer = _web.Post("/upload.cgi", body, "multipart/form-data; boundary=" + boundary);
            Assert.Equal("COMMAND_EXECUTED", answer.Text);
            Assert.Equal("line one\r\nline two", _web.Get("/files/user/upload/" + name).Text);
        }

        [Fact]
        public void CustomPostOfAFileThatIsNotTextAnswers()
        {
            // The form of custom/upload.html posts the chosen file; a picture (no text part) threw and the
            // connection closed with no answer.
            const string boundary = "----compasweb";
            // A part whose content type is image/png carries no text; the server must still answer
            // 200.
            string body = "--" + boundary + "\r\n" +
                          "Content-Disposition: form-data; name=\"uploadedfile\"; filename=\"picture.png\"\r\n" +
                          "Content-Type: image/png\r\n\r\n" +
                          "picture" +
                          "\r\n--" + boundary + "--\r\n";
            Assert.Equal(HttpStatusCode.OK, _web.Post("/custom/toto.html", body, "multipart/form-data; boundary=" + boundary).Status);
        }

        [Fact]
        public void UploadNeedsTheAdmin()
        {
            // An almost empty multipart body is enough: user1 lacks the admin right and must be
            // refused.
            var request = _web.Request("/upload.cgi", "POST", "user1");
            request.ContentType = "multipart/form-data; boundary=x";
            Assert.Equal("ACCESS_DENIED", WebServerFixture.Send(request, Encoding.UTF8.GetBytes("--x\r\n\r\n--x--\r\n")).Text);
        }
    }

    /// <summary>
    /// The events are saved to events_flat.xml by the program's own XmlGenerator.
    /// </summary>
    [Collection("CompasStaticVars")]
    public class WebEventsSaveTests : FlashFolderTest
    {
        [Fact]
        public void EventsOfASaveThatFailedAreWrittenByTheNextSave()
        {
            // StartFilesAndInventory returns the globals whose XMLGenerator and Site the test
            // drives; the events file lies in CompasStaticVars.FlashPath under User.
            var globals = StartFilesAndInventory();
            string eventsFile = CompasStaticVars.FlashPath + @"\User\events_flat.xml";
            // A new event needs an id from GetUniqueEventId, and the next saves must write it.
            globals.Site.AddEvent(new ElementEvent(globals.Site.GetUniqueEventId(), "Door opened", SomeEnum.SeverityType.Major, SomeEnum.EventType.Information));
            // The file is locked while the first save runs, so that save fails.
            using (new FileStream(eventsFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                // FileShare.None keeps the save from opening the file while the stream is open, so
                // this first save fails.
                globals.XMLGenerator.ForceEventsSaveAsync();
                globals.XMLGenerator.SaveFilesIfNecessary();
            }
            // The lock is gone once the using block ends; this second save must still write the
            // event kept from the first.
            globals.XMLGenerator.ForceEventsSaveAsync();
            globals.XMLGenerator.SaveFilesIfNecessary();
            Assert.Contains(">Door opened</event>", File.ReadAllText(eventsFile));
        }
    }
}
