/*
 * Validates the certificate chain a TLS server presents when this device connects out, against a
 * user-managed folder of CA certificates or, when that folder yields none, against the platform's
 * own trusted roots. The folder is parsed into a dictionary keyed by SHA-256 fingerprint.
 * TrustStoreMgr rebuilds it at feature start and after each admin upload, reload or delete,
 * swapping in a whole new instance. During a handshake ManagedTlsClient gives each connection a
 * ManagedTlsAuthentication, whose NotifyServerCertificate checks the leaf's host name, each
 * certificate's validity dates and then trust of the chain, throwing a TLS fatal alert on the
 * first failure. TestServer runs that same handshake against a URL and reports the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.WebSrv.RouteInfo;
using Org.BouncyCastle.Utilities.IO.Pem;
using Org.BouncyCastle.Tls;
using Org.BouncyCastle.Tls.Crypto;
using Org.BouncyCastle.Tls.Crypto.Impl.BC;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Upgrade;
using ZalmeMex.Monitoring;
namespace ZalmeMex.Features.TrustStore
{
   

   
    /// <summary>
    /// Client-side authentication for one handshake: it sends no client certificate and decides
    /// whether the server's chain is accepted. It holds the manager rather than its cache, so each
    /// check reads whichever cache instance is current.
    /// </summary>
    public class ManagedTlsAuthentication : TlsAuthentication
    { private string _serverName; 
        private readonly TlsContext m_context;
        private readonly TrustStoreMgr _trustStoreMgr;
        /// <summary>
        /// Messages from every connection go to the manager's single circular log.
        /// </summary>
        private Log.CircularLog Logger { get { return _trustStoreMgr.Logger; } }
        internal ManagedTlsAuthentication(TlsContext context, TrustStoreMgr trustStoreMgr,string serverName)
        {
            _trustStoreMgr = trustStoreMgr;
            this.m_context = context;
            _serverName = serverName;
        }
        public TlsCredentials GetClientCredentials(CertificateRequest certificateRequest)
        {
            // Returning null means no client certificate is sent, even if the server requests one.
            return null;
        }

        public void NotifyServerCertificate(TlsServerCertificate serverCertificate)
        {
            // An empty cache switches trust to PlatformTrusts further down; this line only logs
            // that choice.
            if (_trustStoreMgr.CertificatesCache.Count == 0)
            {
                Logger.Debug(_serverName+" : No CA configured, the platform's trusted CAs are used");
            }
            if (serverCertificate == null || serverCertificate.Certificate == null ||
                serverCertificate.Certificate.IsEmpty)
            {
                Logger.Error(_serverName + " : Bad Certificate");
                throw new TlsFatalAlert(AlertDescription.bad_certificate);
            }

            // Index 0 is the server's own certificate, and higher indices move toward the issuing
            // CA.
            var chain = serverCertificate.Certificate.GetCertificateList();
            if (Logger.IsFullDebug)
            {
                Logger.Debug(_serverName + " : TLS client received server certificate chain of length " +
                             chain.Length);
            }
            for (var i = 0; i != chain.Length; i++)
            {


                // Re-parsing the encoded bytes gives both the ASN.1 structure used for names and
                // dates and an X509Certificate used for the SAN and validity checks.
                var entry = X509CertificateStructure.GetInstance(chain[i].GetEncoded());

                var x509Certificate=new X509Certificate(entry);
                /*
                 * Fist check the IP/URI
                 */
                if (i == 0)
                {
                    var found = false;
                    var names1 = entry.Subject.GetValueList();
                    // The host is compared exactly and case-sensitively against every value in the
                    // Subject DN, not only the CN. A wildcard such as *.example.com is not
                    // expanded, so it matches only that literal string.
                    found = names1.Contains(_serverName);
                    if (found)
                        Logger.Debug(_serverName + " : found serverName in Subject");
                    if (found == false)
                    {
                        var names2 = X509ExtensionUtilities.GetSubjectAlternativeNames(x509Certificate);
                        foreach (var un in names2)
                        {
                            // Each SAN entry is a list of [type number, value]. Only the value at
                            // index 1 is compared, so DNS names and IP address strings are matched
                            // alike against the host.
                            var altNames = un as IList;
                            if (altNames != null && altNames.Count > 1)
                            {
                                var name = altNames[1].ToString();
                                if (name == _serverName)
                                {
                                    found = true;
                                    Logger.Debug(_serverName + " : found serverName in AlternativeNames");
                                    break;
                                }
                            }
                        }
                    }
                    if (found == false)
                    {
                        Logger.Error(_serverName + " : Certificate Subject or AltNames does not match URI host");
                        throw new TlsFatalAlert(AlertDescription.bad_certificate, "SSL_ERROR_BAD_CERT_DOMAIN");
                    }
                }
                // Runs for every certificate in the chain, using TimeMgr's cached clock. A single
                // expired intermediate fails the whole handshake with certificate_expired.
                if (!x509Certificate.IsValid(TimeMgr.CachedNow))
                {
                    Logger.Error(_serverName + " Certificate is only valid from " + entry.Subject + " from " +
                                 entry.StartDate.ToDateTime() + " to " + entry.EndDate.ToDateTime());
                    throw new TlsFatalAlert(AlertDescription.certificate_expired);
                }
                if (Logger.IsFullDebug)
                {
                    Logger.Debug(_serverName + " : Fingerprint:SHA-256 " + RootCertificatesCache.Fingerprint(entry) + " (" + entry.Subject + ")");
                }
            }
            {
                // Trust is decided once for the whole chain, after all per-certificate checks
                // pass. With no configured CA the platform store decides. Otherwise any
                // certificate in the chain whose fingerprint is in the cache, the leaf included,
                // is enough.
                var found = _trustStoreMgr.CertificatesCache.Count == 0 ? TrustStoreMgr.PlatformTrusts(chain) : _trustStoreMgr.FindMatchingCaTrusted(chain);
                if (found == false)
                {
                    Logger.Error(_serverName + " : Unknow CA");
                    throw new TlsFatalAlert(AlertDescription.unknown_ca);
                }
                // The peer signature-algorithm check runs only after trust is established, and it
                // can still throw and abort the handshake.
                TlsUtilities.CheckPeerSigAlgs(m_context, chain);
                Logger.Debug(_serverName + " : Trust of chain is validated");
            }

        }
    }

    public partial class ManagedTlsClient : DefaultTlsClient
    {
        private CompasGlobals CompasGlobals;
        private string _serverName;
       
        /// <summary>
        /// A new authentication object for each handshake carries this client's server name for the
        /// host check and log messages.
        /// </summary>
        public override TlsAuthentication GetAuthentication()
        {
            return new ManagedTlsAuthentication(m_context, CompasGlobals.TrustStoreMgr,_serverName);
        }

        protected override IList GetSniServerNames()
        {
            // Name type 0 is host_name in the SNI extension. The host is encoded as ASCII, so any
            // non-ASCII character would be sent as '?'.
            return new List<ServerName>
            {
                new ServerName(0, System.Text.Encoding.ASCII.GetBytes(_serverName))
            };

        }
    }

    /// <summary>
    /// Trusted CA certificates keyed by their colon-separated SHA-256 fingerprint; each value
    /// records the source file path and the subject text. Two files holding the same certificate
    /// collapse into one entry.
    /// </summary>
    public class RootCertificatesCache : Dictionary<string, CachedCertificate>
    {
        public void DeleteAllFiles(string folder)
        {
            // Deletes the files directly in the folder and leaves subfolders alone. A file that
            // can't be deleted is skipped silently, so the folder may not end up empty.
            var files = Directory.GetFiles(folder);
            foreach (var fileP in files)
            {
                try
                {
                    File.Delete(fileP);
                }
                catch
                {
                   
                }
                
            }
        }

        public void InitFromFolder(string folder)
        {
            // Starts from empty, so a reused instance keeps no entries for files that have since
            // been removed.
            Clear();
            var crypto = new BcTlsCrypto(new SecureRandom());
            var files = Directory.GetFiles(folder);
            foreach (var fileP in files)
            {
                try
                {
                    // A file that isn't a PEM certificate, or fails to parse, throws and is
                    // skipped, so one bad file doesn't stop the rest from loading.
                    var tlsCertificate = LoadCertificateResource(crypto, fileP);


                    var entry = X509CertificateStructure.GetInstance(tlsCertificate.GetEncoded());

                    // Uses the indexer rather than Add, so a duplicate fingerprint overwrites
                    // instead of throwing. The recorded path is then that of the last such file
                    // enumerated.
                    this[Fingerprint(entry)] = new CachedCertificate(fileP, entry.Subject.ToString());
                }
                catch
                {
                    // ignored
                }

            }
        }


        public string FindRelatedCA(TlsCertificate[] chain)
        {
            // Walks from the root end of the chain down to the leaf and returns the first
            // fingerprint found in the cache. It returns null when nothing matches or the chain is
            // empty.
            for (var i = chain.Length - 1; i >= 0; i--)
            {
                var entry = X509CertificateStructure.GetInstance(chain[i].GetEncoded());
                var fingerPrint = Fingerprint(entry);
                if (ContainsKey(fingerPrint))
                {
                    return fingerPrint;
                }
            }
            return null;
        }

        internal static PemObject LoadPemResource(string filePath)
        {
            Stream input = File.OpenRead(filePath);
            var pemReader = new PemReader(new StreamReader(input));
            // Only the first PEM block is read; any further certificates in the same file are
            // ignored.
            var pemObject = pemReader.ReadPemObject();
            // Closing the reader also closes the underlying file stream and releases the file
            // handle.
            pemReader.Reader.Close();
            return pemObject;
        }

        internal static TlsCertificate LoadCertificateResource(TlsCrypto crypto, string resource)
        {
            var pem = LoadPemResource(resource);
            // EndsWith accepts labels such as CERTIFICATE, X509 CERTIFICATE and TRUSTED
            // CERTIFICATE. A key or any other block is rejected with ArgumentException.
            if (pem.Type.EndsWith("CERTIFICATE")) return crypto.CreateCertificate(pem.Content);
            throw new ArgumentException("doesn't specify a valid certificate", "resource");
        }

        internal static byte[] Sha256DigestOf(byte[] input)
        {
            return DigestUtilities.CalculateDigest("SHA256", input);
        }

        internal static string ToUpperInvariant(string s)
        {
            return s.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Hashes the DER encoding with SHA-256, giving 32 bytes or 64 uppercase hex characters,
        /// then puts a colon between pairs. For example, bytes 0xAB 0x01 … become "AB:01:…", with
        /// 31 colons in all.
        /// </summary>
        public static string Fingerprint(X509CertificateStructure c)
        {
            var certificate = c.GetEncoded();
            var digest = Sha256DigestOf(certificate);
            var hex = Hex.Encode(digest);
            var sb = new StringBuilder(ToUpperInvariant(System.Text.Encoding.ASCII.GetString(hex, 0, hex.Length)));
            int i = 0, n = sb.Length;
            var fingerprint = new StringBuilder();
            fingerprint.Append(sb.ToString(i, 2));
            // i advances by 2 before each test. With n = 64 it appends the pairs at 2, 4, … 62 and
            // stops when i reaches 64.
            while ((i = i + 2) < n)
            {
                fingerprint.Append(':');
                fingerprint.Append(sb.ToString(i, 2));
            }
            return fingerprint.ToString();
        }
    }

    /// <summary>
    /// Owns the trust store: loads the cache, exposes admin web routes to add, reload and clear CA
    /// files, and offers a connection test.
    /// </summary>
    public class TrustStoreMgr : CompasFeature, IGenerateContent
    {
        /// <summary>
        /// After construction the cache is only ever replaced, never modified in place, so a reader
        /// holding the old reference still has a complete cache.
        /// </summary>
        RootCertificatesCache _certificatesCache;
        public RootCertificatesCache CertificatesCache => _certificatesCache;

        public TrustStoreMgr(CompasGlobals compasGlobals)
            : base(compasGlobals, "TrustStoreMgr")
        {
            _certificatesCache=new RootCertificatesCache();
            InitLogger("Trust Store", 50);

        }


        protected override void InitFeature()
        {
           // Loads the store folder once at feature start. Until then the cache is the empty one
           // from the constructor, which means platform trust applies.
           ReloadCache();
        }

        public void ReloadCache()
        {
            // The new cache is fully built before the single reference assignment, so a concurrent
            // handshake never sees a cleared or half-loaded cache.
            var newCache = new RootCertificatesCache();
            newCache.InitFromFolder(CompasGlobals.FileMgr.FlashPathUserTrustStore);
            _certificatesCache = newCache;
        }

        public bool FindMatchingCaTrusted(TlsCertificate[] chain)
        {
           var fingerPrint= CertificatesCache.FindRelatedCA(chain);
            return fingerPrint != null;
        }

        /// <summary>
        /// The platform's standard validation of the chain (its trusted root CAs, no revocation check).
        /// </summary>
        public static bool PlatformTrusts(TlsCertificate[] chain)
        {
            using (var x509Chain = new System.Security.Cryptography.X509Certificates.X509Chain())
            {
                x509Chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
                // Certificates after the leaf go into ExtraStore so they can serve as
                // intermediates on the path to a platform root; listing them there does not make
                // them trusted.
                for (var i = 1; i < chain.Length; i++)
                    x509Chain.ChainPolicy.ExtraStore.Add(new System.Security.Cryptography.X509Certificates.X509Certificate2(chain[i].GetEncoded()));
                // Build starts from the leaf in chain[0] and returns false when no path reaches a
                // trusted root or a certificate fails the platform's checks. The chain must be
                // non-empty, which NotifyServerCertificate ensures before calling.
                return x509Chain.Build(new System.Security.Cryptography.X509Certificates.X509Certificate2(chain[0].GetEncoded()));
            }
        }

        public void RegisterContent()
        {
            // All three routes share /ws/trustStore, are told apart by HTTP method and action
            // name, and require the Admin level.
            AddRoute(HttpRoute.Post("/ws/trustStore", "add", AuthLevel.Admin, true), ProcessRequestSetCustomCertificate)
                        .WithInfo(delegate
                        {
                            return OperationObjectInfo.Init("CA Trust Store (Used for XML events posting over HTTPS)",
                                "Upload CA pem cerficate in the trust store. The file will be saved only if valid. Internal cache is automatically updated.",
                                "Trust store is used for HTTPS XML event posting")
                                .AddRequestBody(RequestBodyInfo.MultiPartFileUploadDefault)
                                .AddResponse(HttpStatusCode.Accepted, "text/plain", null,
                                    "Certificate is valid and accepted")
                                .AddResponse(HttpStatusCode.BadRequest, "text/plain", null, "Cetificate is invalid")
                                .AddResponseUnauthorizedHtml();
                        }
                    );


            AddRoute(HttpRoute.Get("/ws/trustStore", "reload", AuthLevel.Admin), ProcessRequestReload)
                        .WithInfo(delegate
                        {
                            return OperationObjectInfo.Init("CA Trust Store (Used for XML events posting over HTTPS)",
                                "Reload the CA cache if you are managing the files without the API")
                                .AddResponse(HttpStatusCode.OK, "text/plain", null, "")
                                .AddResponseUnauthorizedHtml();
                        }
                    );

            AddRoute(HttpRoute.Delete("/ws/trustStore", "all", AuthLevel.Admin), DeleteAll)
                        .WithInfo(delegate
                        {
                            return OperationObjectInfo.Init("CA Trust Store (Used for XML events posting over HTTPS)",
                                "Delete all files in folder /user/trust_store ")
                                .AddResponse(HttpStatusCode.OK, "text/plain", null, "")
                                .AddResponseUnauthorizedHtml();
                        }
                    );
           
        }

        private void DeleteAll(HttpReq httpReq)
        {
            // Reloading after the deletion leaves an empty cache unless some file survived, so
            // outbound TLS falls back to platform trust.
            CertificatesCache.DeleteAllFiles(CompasGlobals.FileMgr.FlashPathUserTrustStore);
            ReloadCache();
            httpReq.TheResponse.SetStdContentTypeFor("txt");
            httpReq.TheResponse.ContentStrb = new StringBuilder("Trust store has been reset to empty");
        }
        private void ProcessRequestReload(HttpReq httpReq)
        {
            ReloadCache();
            httpReq.TheResponse.SetStdContentTypeFor("txt");
            httpReq.TheResponse.ContentStrb = new StringBuilder("Reload Done");
        }

        private void ProcessRequestSetCustomCertificate(HttpReq httpReq)
        {
            try
            {
                string recvFileName;
                // GetPostedFile saves the upload and reports its path in recvFileName. If it fails
                // or the name is empty, the handler returns with the response untouched.
                if (CompasGlobals.WebPostApi.GetPostedFile(httpReq, out recvFileName))
                {
                  
                    if (!string.IsNullOrEmpty(recvFileName))
                    {
                        // The file is checked before it enters the store. An invalid one is
                        // deleted so that a later reload can't pick it up.
                        var pem=new HttpsPemFileDecoded(recvFileName,Logger);
                        if (pem.x509Certificate == null)
                        {
                            httpReq.TheResponse.StatusCode = HttpStatusCode.BadRequest;
                            httpReq.TheResponse.ContentStrb = new StringBuilder("This file does not contain a valid certificate");
                            File.Delete(recvFileName);
                            return;
                        }
                        var recvFileInfo = new FileInfo(recvFileName);
                        // The uploaded file keeps its name. File.Move throws if a file of that
                        // name already exists in the store, which lands in the catch and gives a
                        // 500 response.
                        string destFileName = CompasGlobals.FileMgr.GetFullPathUser("\\trust_store\\" + recvFileInfo.Name);
                        File.Move(recvFileName, destFileName);
                        // Reloading right after the move puts the new CA into effect for the next
                        // handshake.
                        ReloadCache();
                        httpReq.TheResponse.ContentStrb = new StringBuilder("Certificate has been added to trust store");
                        httpReq.TheResponse.StatusCode = HttpStatusCode.OK;

                        return;
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception, whether from saving, decoding, moving or reloading, becomes a
                // generic 500, with the details only in the log.
                httpReq.TheResponse.StatusCode = HttpStatusCode.InternalServerError;
                httpReq.TheResponse.ContentStrb = new StringBuilder("Error");
                Logger.Exception(e);
            }

        }

        public bool TestServer(string url,out string result)
        {

            try
            {
                var uri=new Uri(url);
                // Only the host and port are taken from the URL. When no port is given, the
                // scheme's default applies, for example 443 for https.
                using (TcpClient tcpClient = new TcpClient(uri.Host, uri.Port))
                {
                    var protocol = new TlsClientProtocol(tcpClient.GetStream());
                    // Connect runs the full handshake, so the same NotifyServerCertificate checks
                    // decide trust, and a rejection surfaces as a TlsFatalAlert.
                    protocol.Connect(new ManagedTlsClient(CompasGlobals,uri.Host));
                    protocol.Close();
                }
                result = "Server is secured";
                return true;
            }
            catch (TlsFatalAlert tlsAlert)
            {
                // TLS alerts and other exceptions both return false with the exception message as
                // the result; only a completed handshake returns true.
                result = tlsAlert.Message;
                return false;
            }
            catch (Exception e)
            {
                result = e.Message;
                return false;
            }
        }
    }
}
