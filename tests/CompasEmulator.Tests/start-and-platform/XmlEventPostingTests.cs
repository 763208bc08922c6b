/*
 * Tests event posting and the HTTPS trust check without starting the program. Each test builds
 * only the part of CompasGlobals it uses. The fallback test fills an XmlEventPoster's pending
 * bytes through reflection, points its primary URL at a port where nothing listens, and expects
 * OneRequestHttpServer to receive the bytes at the secondary URL. The trust test runs a
 * one-connection TLS server on a background thread with a certificate from SelfSignedCertificate,
 * and expects TrustStoreMgr.TestServer to refuse it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;
using ZalmeMex.Features.TrustStore;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    public class XmlEventPostingTests
    {
        static XmlEventPoster NewPoster()
        {
            // GetUninitializedObject skips the CompasGlobals constructor, so every field starts at
            // its default; only Debug is set here.
            var globals = (CompasGlobals)FormatterServices.GetUninitializedObject(typeof(CompasGlobals));
            globals.Debug = new CompasDebug(globals);
            // 5000 is the same figure the test later waits for the request with Received(5000).
            return new XmlEventPoster(globals) { PostTimeout = 5000 };
        }

        /// <summary>
        /// The private field is found by its name; if it is renamed, GetField returns null and
        /// SetValue throws a NullReferenceException.
        /// </summary>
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
                // FreePort stops its listener before returning, so nothing listens on this port
                // and the connection to the primary URL is refused.
                poster.PostTargetUrlPrimary = "http://127.0.0.1:" + StartedProgram.FreePort() + "/events/";
                poster.PostTargetUrlSecondary = server.Url;
                SetPendingEvents(poster, Encoding.UTF8.GetBytes("<events/>"));

                poster.PostIfNecessay();
                // True only once the server thread has taken a request and read its body, so Body
                // is set before it is compared.
                Assert.True(server.Received(5000));
                Assert.Equal("<events/>", server.Body);
            }
        }

        [Fact]
        public void WithAnEmptyTrustStoreASelfSignedServerIsNotTakenAsSecured()
        {
            // The HTTPS posting's TLS client (ManagedTlsClient), as the command TEST_HTTPS_SERVER tries it, on a server of
            // 127.0.0.1 whose certificate signs itself: no CA in the trust store, and none of the platform's.
            var globals = (CompasGlobals)FormatterServices.GetUninitializedObject(typeof(CompasGlobals));
            // Only TrustStoreMgr is filled; the globals' other members keep their defaults.
            globals.TrustStoreMgr = new TrustStoreMgr(globals);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var certificate = SelfSignedCertificate("127.0.0.1");
            // The thread accepts one connection and runs the server side of the handshake. The
            // client's refusal makes AuthenticateAsServer throw, which is swallowed so the thread
            // just ends; as a background thread it cannot keep the test process alive.
            var server = new Thread(() =>
            {
                try
                {
                    using (var tcp = listener.AcceptTcpClient())
                    using (var ssl = new SslStream(tcp.GetStream()))
                    {
                        ssl.AuthenticateAsServer(certificate);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true };
            server.Start();
            try
            {
                string result;
                // The port is read from the listener bound to port 0. The result text must name
                // the TLS alert unknown_ca: the issuer is neither in the empty trust store nor
                // among the platform's CAs.
                Assert.False(globals.TrustStoreMgr.TestServer("https://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/", out result));
                Assert.Contains("unknown_ca", result);
            }
            finally
            {
                // Stopping the listener first makes a thread still blocked in AcceptTcpClient
                // throw and end; Join then waits at most 5 s.
                listener.Stop();
                server.Join(5000);
            }
        }

        /// <summary>
        /// Issuer and subject carry the same name and the certificate is signed with its own
        /// private key. Its validity runs from one day before now to one day after. The key and
        /// certificate go through an in-memory PKCS#12 store with the password "pfx", so the
        /// X509Certificate2 keeps the private key that AuthenticateAsServer needs.
        /// </summary>
        static X509Certificate2 SelfSignedCertificate(string name)
        {
            var random = new SecureRandom();
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.One);
            generator.SetIssuerDN(new X509Name("CN=" + name));
            generator.SetSubjectDN(new X509Name("CN=" + name));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(keys.Public);
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private, random));
            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry(name, new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "pfx".ToCharArray(), random);
                return new X509Certificate2(pfx.ToArray(), "pfx");
            }
        }
    }

    /// <summary>An HTTP server on 127.0.0.1 that takes one request at its path and keeps its body and headers.</summary>
    sealed class OneRequestHttpServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Thread _thread;
        /// <summary>
        /// The port is chosen when the field is initialised; the constructor then appends the path.
        /// The path must end in "/", as HttpListener prefixes do.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + StartedProgram.FreePort();
        /// <summary>
        /// Written by the server thread and read by the test thread after Received.
        /// </summary>
        public volatile string Body, Authorization, ContentType;

        public OneRequestHttpServer(string path)
        {
            Url += path;
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Only one request is taken. When Dispose closes the listener before any request
            // arrives, GetContext throws one of the two caught exceptions and the thread ends.
            _thread = new Thread(() =>
            {
                try
                {
                    var ctx = _listener.GetContext();
                    Authorization = ctx.Request.Headers["Authorization"];
                    ContentType = ctx.Request.ContentType;
                    using (var r = new StreamReader(ctx.Request.InputStream)) Body = r.ReadToEnd();
                    // Closing the response sends the answer, so the poster's request completes.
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
            // Thread.Join returns true only if the thread has ended, that is, once a request was
            // read or the listener was closed.
            return _thread.Join(milliseconds);
        }

        public void Dispose()
        {
            // The listener is closed before the join, so a thread still waiting in GetContext is
            // released.
            _listener.Close();
            _thread.Join(5000);
        }
    }
}
