/*
 * Starts the program as a separate process on a free web port and a free SNMP port with site 1,
 * and builds requests to it that log in with Basic authentication. The constructor polls until the
 * process has printed its Enter prompt and GET / answers 200, giving up after 90 s. Dispose ends
 * the process. Send turns every HTTP answer, error statuses included, into an Answer holding the
 * status, content type, encoding and raw bytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Starts the program (ProgramProcess: mono CompasEmulator.exe WEBPORT SNMPPORT 1) once for the web tests, waits until
    /// it has ended its start and its web server answers on 127.0.0.1, and stops it at the end.
    /// </summary>
    public sealed class WebServerFixture : IDisposable
    {
        /// <summary>
        /// The default login for Request; passing a null user sends no Authorization header.
        /// </summary>
        public const string User = "admin";
        public const string Password = "<default-admin-password>";

        /// <summary>
        /// A field initializer runs before the constructor body, so Port is already set when the
        /// argument line is built.
        /// </summary>
        public readonly int Port = StartedProgram.FreePort();
        private readonly ProgramProcess _program;

        public WebServerFixture()
        {
            // The argument line is the web port, then a second free port for SNMP, then site 1.
            _program = new ProgramProcess(Port + " " + StartedProgram.FreePort() + " 1");
            var sw = Stopwatch.StartNew();
            while (true)
            {
                // A WebException means the server is not answering yet; it is swallowed and the
                // loop retries every 200 ms.
                try
                {
                    // && checks WaitFor first, so no request is sent before the prompt has
                    // appeared.
                    if (_program.WaitFor("Press Enter To Stop Application") && Get("/").Status == HttpStatusCode.OK) return;
                }
                catch (WebException)
                {
                }
                if (sw.Elapsed > TimeSpan.FromSeconds(90))
                {
                    // The process is ended before throwing, because a constructor that throws
                    // leaves no object for the caller to dispose.
                    Dispose();
                    throw new InvalidOperationException("The program's web server did not start on port " + Port);
                }
                Thread.Sleep(200);
            }
        }

        public HttpWebRequest Request(string pathAndQuery, string method = "GET", string user = User, string password = null)
        {
            return Request(Port, pathAndQuery, method, user, password);
        }

        /// <summary>
        /// A request to the web server on the given port (a program started in-process, EmulatedSite), logged in as user.
        /// </summary>
        public static HttpWebRequest Request(int port, string pathAndQuery, string method = "GET", string user = User, string password = null)
        {
            // KeepAlive off gives each request its own connection, and AllowAutoRedirect off lets
            // tests see redirect statuses themselves.
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + pathAndQuery);
            request.Method = method;
            request.KeepAlive = false;
            request.Timeout = 20000;
            request.ReadWriteTimeout = 20000;
            request.AllowAutoRedirect = false;
            if (user != null)
            {
                // Basic authentication is the base64 of "user:password" in UTF-8; for example,
                // user a with password b gives "YTpi".
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + (password ?? Password)));
            }
            return request;
        }

        /// <summary>
        /// Sends the request (with the body, if any) and returns the status, content type and body.
        /// </summary>
        public static Answer Send(HttpWebRequest request, byte[] body = null)
        {
            // ContentLength must be set before GetRequestStream, and the body must be written
            // before GetResponse is called.
            if (body != null)
            {
                request.ContentLength = body.Length;
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(body, 0, body.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            // Disposing the response closes its stream, so the body is copied out first to outlive
            // it.
            using (response)
            using (var ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                // Authenticate holds the WWW-Authenticate header, or null when the server sends
                // none.
                return new Answer(response.StatusCode, response.ContentType, response.Headers["Content-Encoding"], ms.ToArray())
                {
                    Authenticate = response.Headers["WWW-Authenticate"]
                };
            }
        }

        public Answer Get(string pathAndQuery)
        {
            return Send(Request(pathAndQuery));
        }

        /// <summary>
        /// Defaults to a URL-encoded form; the body is always sent as UTF-8.
        /// </summary>
        public Answer Post(string pathAndQuery, string body, string contentType = "application/x-www-form-urlencoded")
        {
            var request = Request(pathAndQuery, "POST");
            request.ContentType = contentType;
            return Send(request, Encoding.UTF8.GetBytes(body));
        }

        public void Dispose()
        {
            _program.Dispose();
        }

        /// <summary>
        /// Keeps the raw bytes; Text decodes them as UTF-8 on each read, whatever charset
        /// ContentType names.
        /// </summary>
        public sealed class Answer
        {
            public readonly HttpStatusCode Status;
            public readonly string ContentType;
            public readonly string ContentEncoding;
            public readonly byte[] Bytes;
            public string Authenticate;

            public Answer(HttpStatusCode status, string contentType, string contentEncoding, byte[] bytes)
            {
                Status = status;
                ContentType = contentType;
                ContentEncoding = contentEncoding;
                Bytes = bytes;
            }

            public string Text
            {
                get { return Encoding.UTF8.GetString(Bytes); }
            }
        }
    }
}
