using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Starts the program (mono CompasEmulator.exe WEBPORT SNMPPORT SITE) once for the web tests, in
    /// a folder of its own, waits until its web port answers on 127.0.0.1, and stops it at the end
    /// (Enter, then a kill of that process if it is still running after 10 s).
    /// </summary>
    public sealed class WebServerFixture : IDisposable
    {
        public const string User = "admin";

        public readonly int Port;
        public readonly string Password;
        public readonly string WorkingFolder;
        private readonly Process _process;
        private volatile bool _started;

        public WebServerFixture()
        {
            Port = FreePort();
            int snmpPort = FreePort();
            Password = "<default-admin-password>";
            WorkingFolder = Path.Combine(Path.GetTempPath(), "compas-web-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(WorkingFolder);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompasEmulator.exe");
            _process = new Process
            {
                StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " " + snmpPort + " 1")
                {
                    WorkingDirectory = WorkingFolder,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                }
            };
            // Started once it has printed its last line of start-up (StartApplication has returned).
            _process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("Press Enter To Stop Application")) _started = true; };
            _process.ErrorDataReceived += (s, e) => { };
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            DateTime limit = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        if (_started) break;
                        if (DateTime.UtcNow > limit) throw new InvalidOperationException("The program did not finish its start");
                        Thread.Sleep(200);
                    }
                }
                catch (SocketException)
                {
                    if (_process.HasExited || DateTime.UtcNow > limit)
                    {
                        Dispose();
                        throw new InvalidOperationException("The program's web server did not start on port " + Port);
                    }
                    Thread.Sleep(200);
                }
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public HttpWebRequest Request(string pathAndQuery, string method = "GET", string user = User, string password = null)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + Port + pathAndQuery);
            request.Method = method;
            request.KeepAlive = false;
            request.Timeout = 20000;
            request.ReadWriteTimeout = 20000;
            request.AllowAutoRedirect = false;
            if (user != null)
            {
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + (password ?? Password)));
            }
            return request;
        }

        /// <summary>
        /// Sends the request (with the body, if any) and returns the status, content type and body.
        /// </summary>
        public Answer Send(HttpWebRequest request, byte[] body = null)
        {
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
            using (response)
            using (var ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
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

        public Answer Post(string pathAndQuery, string body, string contentType = "application/x-www-form-urlencoded")
        {
            var request = Request(pathAndQuery, "POST");
            request.ContentType = contentType;
            return Send(request, Encoding.UTF8.GetBytes(body));
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.StandardInput.WriteLine();
                    _process.StandardInput.Flush();
                    if (!_process.WaitForExit(10000))
                    {
                        _process.Kill();
                        _process.WaitForExit(5000);
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
            try
            {
                Directory.Delete(WorkingFolder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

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
