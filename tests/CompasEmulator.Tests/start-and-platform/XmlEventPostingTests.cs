using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    public class XmlEventPostingTests
    {
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static XmlEventPoster NewPoster()
        {
            var globals = (CompasGlobals)FormatterServices.GetUninitializedObject(typeof(CompasGlobals));
            globals.Debug = new CompasDebug(globals);
            return new XmlEventPoster(globals) { PostTimeout = 5000 };
        }

        static void SetPendingEvents(XmlEventPoster poster, byte[] bytes)
        {
            // What PrepareNextPostIfNecessary leaves for the posting thread: the bytes of the event document.
            typeof(XmlEventPoster).GetField("_bytesToPost1", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(poster, bytes);
        }

        [Fact]
        public void PendingEventsArePostedAsXmlWithBasicAuthenticationOnce()
        {
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/events/");
                listener.Start();
                string body = null, auth = null, contentType = null;
                var server = new Thread(() =>
                {
                    var ctx = listener.GetContext();
                    using (var r = new StreamReader(ctx.Request.InputStream)) body = r.ReadToEnd();
                    auth = ctx.Request.Headers["Authorization"];
                    contentType = ctx.Request.ContentType;
                    var ok = Encoding.UTF8.GetBytes("ok");
                    ctx.Response.OutputStream.Write(ok, 0, ok.Length);
                    ctx.Response.Close();
                }) { IsBackground = true };
                server.Start();

                var poster = NewPoster();
                poster.PostTargetUrlPrimary = "http://127.0.0.1:" + port + "/events/";
                poster.PostLoginPrimary = "compas";
                poster.PostPasswordPrimary = "secret";
                SetPendingEvents(poster, Encoding.UTF8.GetBytes("<site id=\"1\"/>"));

                poster.PostIfNecessay();
                Assert.True(server.Join(5000));

                Assert.Equal("<site id=\"1\"/>", body);
                Assert.Equal("text/xml", contentType);
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("compas:secret")), auth);
            }
        }

        [Fact]
        public void WhenThePrimaryServerIsDownTheEventsGoToTheSecondary()
        {
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/backup/");
                listener.Start();
                string body = null;
                var server = new Thread(() =>
                {
                    var ctx = listener.GetContext();
                    using (var r = new StreamReader(ctx.Request.InputStream)) body = r.ReadToEnd();
                    ctx.Response.Close();
                }) { IsBackground = true };
                server.Start();

                var poster = NewPoster();
                poster.PostTargetUrlPrimary = "http://127.0.0.1:" + FreePort() + "/events/";
                poster.PostTargetUrlSecondary = "http://127.0.0.1:" + port + "/backup/";
                SetPendingEvents(poster, Encoding.UTF8.GetBytes("<events/>"));

                poster.PostIfNecessay();
                Assert.True(server.Join(5000));
                Assert.Equal("<events/>", body);
            }
        }
    }
}
