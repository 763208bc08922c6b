using System;
using System.IO;
using System.Net;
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
        static XmlEventPoster NewPoster()
        {
            // GetUninitializedObject runs no constructor, so every field of CompasGlobals is null
            // or zero; Debug is the only one filled in here.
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
        public void WhenThePrimaryServerIsDownTheEventsGoToTheSecondary()
        {
            using (var server = new OneRequestHttpServer("/backup/"))
            {
                var poster = NewPoster();
                // Nothing is started on this port, so the connection to the primary is refused and
                // the events have to reach the secondary.
                poster.PostTargetUrlPrimary = "http://127.0.0.1:" + StartedProgram.FreePort() + "/events/";
                poster.PostTargetUrlSecondary = server.Url;
                SetPendingEvents(poster, Encoding.UTF8.GetBytes("<events/>"));

                poster.PostIfNecessay();
                // Waits up to 5 s for the one request the secondary can take; the body must then
                // be the pending bytes unchanged.
                Assert.True(server.Received(5000));
                Assert.Equal("<events/>", server.Body);
            }
        }
    }

    /// <summary>An HTTP server on 127.0.0.1 that takes one request at its path and keeps its body and headers.</summary>
    sealed class OneRequestHttpServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Thread _thread;
        /// <summary>
        /// Built before the constructor body runs; the path is appended there.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + StartedProgram.FreePort();
        public volatile string Body, Authorization, ContentType;

        public OneRequestHttpServer(string path)
        {
            // HttpListener prefixes must end in "/", so the path given has to end in one too, as
            // "/backup/" does.
            Url += path;
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // A background thread, so a listener still waiting in GetContext cannot keep the test
            // process alive.
            _thread = new Thread(() =>
            {
                try
                {
                    // Blocks until the first request; only that one is answered, and later ones
                    // find no thread taking them.
                    var ctx = _listener.GetContext();
                    Authorization = ctx.Request.Headers["Authorization"];
                    ContentType = ctx.Request.ContentType;
                    // The request is fully read before the response is closed, so Body is set
                    // before the thread ends.
                    using (var r = new StreamReader(ctx.Request.InputStream)) Body = r.ReadToEnd();
                    ctx.Response.Close();
                }
                catch (HttpListenerException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>Waits at most the time given for the request; returns whether it has come.</summary>
        public bool Received(int milliseconds)
        {
            // The thread ends only after the request has been read and answered, or after the
            // listener failed, so true means the fields are final.
            return _thread.Join(milliseconds);
        }

        public void Dispose()
        {
            // Closing the listener makes a waiting GetContext throw, which the thread swallows;
            // the Join then returns quickly.
            _listener.Close();
            _thread.Join(5000);
        }
    }
}
