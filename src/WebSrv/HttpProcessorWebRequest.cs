/*
 * Authenticates one incoming HTTP request when it is built and then holds that request, its socket
 * manager and a pending response for the code that answers it. The constructor reads the
 * Authorization header and checks Basic or Digest credentials through Authenticator, depending on
 * the configured mode, and leaves the outcome in AuthID. Digest checks also require a fresh nonce
 * and use RegisterDigestUse, whose static table is shared by every instance, to refuse a repeated
 * nonce:nc:cnonce triple. SendErrorPage builds an error page and writes it out through the same
 * response object that GetResponse returns.
 */
using System;
using ZalmeMex.Authentication;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
namespace ZalmeMex.WebSrv
{
    #region API PROCESSOR CLASSS

    public class HttpProcessorWebRequest
    {
        /// <summary>
        /// Digest fields start empty and are filled from the header pieces; an empty value means
        /// the field has not been found yet.
        /// </summary>
        protected string DigestUsername;
        protected string DigestRealm;
        protected string DigestNonce;
        protected string DigestUri;
        protected string DigestCnonce;
        protected string DigestNc;
        protected string DigestResponse;
        protected string DigestQop;
        protected string DigestOpaque;
        /// <summary>
        /// Set true once the response hash and uri match and the nonce has 16 characters, even if
        /// the age or replay check then fails; it is passed on when sending an error page.
        /// </summary>
        public bool DigestOk;

        protected System.Security.Cryptography.MD5CryptoServiceProvider Md5;
        protected HttpProcessorWebResponse HttpResponse;
        protected SocketManager SocketManager;
        private string _mimeType;

        private readonly string _authLogin;

        private readonly string _authPassword;

        private readonly int _authID;

        private Request _myRequest;

        /// <summary>
        /// Maps each nonce:nc:cnonce key to its nonce timestamp in ticks, shared across all
        /// requests and only touched under its own lock.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, long> UsedDigests = new System.Collections.Generic.Dictionary<string, long>();

        public string AuthLogin
        {
            get { return _authLogin; }
        }

        public int AuthID
        {
            get { return _authID; }
        }

        public Request MyRequest
        {
            get { return _myRequest; }
            set { _myRequest = value; }
        }

        public SocketManager WorkingSocketManager
        {
            get { return SocketManager; }
        }

        public string MimeType
        {
            get { return _mimeType; }

            set
            {
                // A blank value is ignored, so the type keeps its default of
                // application/octet-stream or its last non-blank value.
                if (value.Trim() != "")
                    _mimeType = value;
            }
        }

        public bool IsSoapAction
        {
            get
            {
                return MyRequest.Headers.Contains("soapaction");
            }
        }

        public string Method
        {
            get
            {
                // Falls back to GET when no method header was stored.
                if (MyRequest.Headers.Contains("method"))
                    return (string)MyRequest.Headers["method"];
                return "GET";
            }
        }

        public HttpProcessorWebRequest(Request request, SocketManager socketManager, CompasGlobals compasMonitoringGlobals)
        {
            _authLogin = "";
            _authPassword = "";
            // -1 means not authenticated; it stays -1 when the header is missing, has another
            // scheme, or does not match the configured mode.
            _authID = -1;
            DigestUsername = "";
            DigestRealm = "";
            DigestNonce = "";
            DigestUri = "";
            DigestCnonce = "";
            DigestNc = "";
            DigestResponse = "";
            DigestQop = "";
            DigestOpaque = "";
            Md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            MyRequest = request;
            SocketManager = socketManager;
            _mimeType = "application/octet-stream";
            HttpResponse = new HttpProcessorWebResponse();

            // With web security disabled, or for the one named xslt file, every request gets ID 0
            // without looking at credentials.
            if (!compasMonitoringGlobals.WebSecurityEnabled)
            {
                _authID = 0;
                return;
            }
            if (MyRequest.UrlFile == "ES202336_ToXLS.xslt")
            {
                _authID = 0;
                return;
            }
            // Basic authentification
            var authLine = "";
            if (MyRequest.Headers.Contains("authorization"))
                authLine = (string)MyRequest.Headers["authorization"];
            // If both spellings are present, the capitalised header's value wins because it is
            // read last.
            if (MyRequest.Headers.Contains("Authorization"))
                authLine = (string)MyRequest.Headers["Authorization"];
            if (authLine.StartsWith("Basic ") && Authenticator.TheAuthenticationMode == Authenticator.AuthenticationMode.BasicAccess)
            {
                string authb64 = authLine.Substring("Basic ".Length);
                byte[] authbytes = System.Convert.FromBase64String(authb64);
                string authString = System.Text.Encoding.UTF8.GetString(authbytes, 0, authbytes.Length);
                // Splitting into at most two parts keeps any further colons in the password.
                string[] authSplited = authString.Split(new[] { ':' }, 2);
                _authLogin = authSplited[0];
                _authPassword = authSplited[1];
                _authID = Authenticator.Authenticate(_authLogin, _authPassword);
                return;
            }
            // Digest authentication
            if (authLine.StartsWith("Digest ") && Authenticator.TheAuthenticationMode == Authenticator.AuthenticationMode.DigestAccess)
            {
                var authLineDigest = authLine.Substring("Digest ".Length);
                var tmpArray = authLineDigest.Split(',');
                // Each comma piece is tried against every name, and a field keeps the first value
                // found, so a later piece cannot overwrite it.
                for (var i = 0; i < tmpArray.Length; i++)
                {
                    if (DigestUsername == "")
                        DigestUsername = GetComaValueInDigest(tmpArray[i], "username");
                    if (DigestRealm == "")
                        DigestRealm = GetComaValueInDigest(tmpArray[i], "realm");
                    if (DigestNonce == "")
                        DigestNonce = GetComaValueInDigest(tmpArray[i], "nonce");
                    if (DigestUri == "")
                        DigestUri = GetComaValueInDigest(tmpArray[i], "uri");
                    if (DigestCnonce == "")
                        DigestCnonce = GetComaValueInDigest(tmpArray[i], "cnonce");
                    if (DigestNc == "")
                        DigestNc = GetComaValueInDigest(tmpArray[i], "nc");
                    if (DigestResponse == "")
                        DigestResponse = GetComaValueInDigest(tmpArray[i], "response");
                    if (DigestQop == "")
                        DigestQop = GetComaValueInDigest(tmpArray[i], "qop");
                    if (DigestOpaque == "")
                        DigestOpaque = GetComaValueInDigest(tmpArray[i], "opaque");
                }
                _authLogin = DigestUsername;
                var authUserId = Authenticator.GetUserNameId(DigestUsername);
                // The user must exist and the realm must be exactly the literal Compas before any
                // hash is computed.
                if (authUserId != -1 && DigestRealm == "Compas")
                {
                    // HA1 is the lowercase hex MD5 of username:realm:stored password.
                    var prehashA1 = DigestUsername + ":" + DigestRealm + ":" + Authenticator.CompasUsers[authUserId].Password;
                    var byteA1 = Md5.ComputeHash(Authenticator.Encoding.GetBytes(prehashA1));
                    var hashA1 = Authenticator.BytesToHex(byteA1).ToLower();

                    // Uses the raw method header, not the Method property, so a missing header
                    // gives no GET default.
                    var prehashA2 = MyRequest.Headers["method"] + ":" + DigestUri;
                    var byteA2 = Md5.ComputeHash(Authenticator.Encoding.GetBytes(prehashA2));
                    var hashA2 = Authenticator.BytesToHex(byteA2).ToLower();

                    // The expected answer is MD5 of HA1:nonce:nc:cnonce:qop:HA2, compared below as
                    // lowercase hex.
                    var preHash = hashA1 + ":" + DigestNonce + ":" + DigestNc + ":" + DigestCnonce + ":" + DigestQop + ":" + hashA2;
                    var byteHash = Md5.ComputeHash(Authenticator.Encoding.GetBytes(preHash));
                    var hash = Authenticator.BytesToHex(byteHash).ToLower();
                    // The answer holds for the uri it names, which must be this request's own.
                    if (DigestResponse == hash && DigestUri == (string)MyRequest.Headers["url"])
                    {
                        if (DigestNonce.Length == 16)
                        {
                            DigestOk = true;
                            var nonce = DigestNonce;
                            // The 16-character nonce is read as hexadecimal ticks; a non-hex nonce
                            // makes this conversion throw.
                            var timestamp = System.Convert.ToInt64(nonce, 16);
                            var now = System.DateTime.Now.Ticks;
                            var elapsedTime = now - timestamp;
                            // 30 s Validity
                            DigestOk = true;
                            // The nonce must be under 30 s old (300,000,000 ticks): a nonce at
                            // tick T seen at T+250,000,000 passes, at T+300,000,000 fails, and a
                            // negative age also fails.
                            if (elapsedTime >= 0 && elapsedTime < 30 * 10000000L && RegisterDigestUse(DigestNonce + ":" + DigestNc + ":" + DigestCnonce, timestamp, now))
                            {
                                _authID = Authenticator.GetUserNameId(DigestUsername);
                                return;
                            }
                            _authID = -1;
                            return;
                        }
                        _authID = -1;
                        return;
                    }
                    _authID = -1;
                    return;
                }
                _authID = -1;
                return;
            }

        }

        /// <summary>
        /// Returns true only the first time a key is seen within its 30-second window and records
        /// it; a repeat returns false.
        /// </summary>
        internal static bool RegisterDigestUse(string key, long timestamp, long now)
        {
            lock (UsedDigests)
            {
                var expired = new System.Collections.Generic.List<string>();
                // Entries are purged by the nonce timestamp they store, so a key is only forgotten
                // once its nonce would be refused as too old anyway.
                foreach (var entry in UsedDigests)
                    if (now - entry.Value >= 30 * 10000000L)
                        expired.Add(entry.Key);
                // Removal is done after the scan because the dictionary cannot change while it is
                // being enumerated.
                foreach (var k in expired)
                    UsedDigests.Remove(k);
                if (UsedDigests.ContainsKey(key))
                    return false;
                UsedDigests.Add(key, timestamp);
                return true;
            }
        }

        /// <summary>
        /// Extracts the value after name= from one comma piece, or returns an empty string when the
        /// name is absent or extraction throws.
        /// </summary>
        private string GetComaValueInDigest(string text, string aname)
        {
            try
            {
                var index = text.IndexOf(aname + "=");
                if (index != -1)
                {
                    int beginIndex, endIndex;
                    // Without any quote the value runs to the end, so for nc=00000001 it starts at
                    // index 3 and gives 00000001.
                    if (text.IndexOf('"') == -1)
                    {
                        beginIndex = index + (aname + "=").Length;
                        endIndex = text.Length;
                    }
                    else
                    {
                        // With quotes the value runs from after name=" to the last quote: in '
                        // realm="Compas"' the name starts at 1, the value at 8 and the last quote
                        // is at 14, giving Compas.
                        beginIndex = index + (aname + "=\"").Length;
                        endIndex = text.LastIndexOf('"');
                    }
                    return text.Substring(beginIndex, endIndex - beginIndex);
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public HttpProcessorWebResponse GetResponse()
        {
            return HttpResponse;
        }

        /// <summary>
        /// Sends at once, on this request's socket, the error page of Features/WebSrv/HttpErrors with
        /// the status code given (the page is written on a ResponseHttp, of which only the body and
        /// its content type are read).
        /// </summary>
        public void SendErrorPage(string message, System.Net.HttpStatusCode statusCode)
        {
            var page = new ResponseHttp(null);
            // Only a 500 status gets the internal-error page; every other code uses the general
            // error page with the message.
            if (statusCode == System.Net.HttpStatusCode.InternalServerError)
            {
                HttpErrors.InternalServerError(page, message);
            }
            else
            {
                HttpErrors.Error(page, message);
            }
            HttpProcessorWebResponse response = GetResponse();
            response.StatusCode = statusCode;
            response.StatusDescription = message;
            response.ContentType = page.ContentType;
            // The page is sent straight away with the status set above, reusing the single
            // response object held by this request.
            response.SendToClient(page.ContentStr, WorkingSocketManager, DigestOk);
        }
    }

    #endregion

}
