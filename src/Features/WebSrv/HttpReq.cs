/*
 * Turns a raw HTTP request into an object that the web server's routing, authentication and
 * response code read from. The byte-array constructor splits the buffer at the first blank line
 * and passes the header text to DecodeHttpRequestHeader, which fills a header table and then runs
 * DecodePath, DecodeAuthInfo and DecodeMultipart in that order before looking up a route and
 * creating the response. The body is kept in ContentArray, written to a post parser, or held in a
 * temporary file named by ContentFileTemp, and the read helpers pick the array or the file from
 * that path. Cookies, query parameters, the method and directory parts are parsed on first access
 * and cached. CleanupUploaded deletes the temporary body file and any multipart upload files, and
 * the finalizer also calls it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv;
using ZalmeMex.Authentication;

namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// Holds one parsed request; most string fields start as empty strings so later string calls
    /// don't meet null before the header is decoded.
    /// </summary>
    public class HttpReq
    {
        /// <summary>
        /// Keys are header names lower-cased during parsing, plus the pseudo-keys "method" and
        /// "url" taken from the request line; values are strings.
        /// </summary>
        readonly Hashtable _headers;
        /// <summary>
        /// Null until Cookies is first read, then holds the parsed cookie dictionary for the rest
        /// of the request.
        /// </summary>
        Dictionary<string, string> _cookies;

        /// <summary>
        /// The raw url with one trailing slash removed, or the server's default page when that
        /// leaves nothing; it still includes the query string.
        /// </summary>
        string _ressource;
        string _host;
        string _directory;
        string _fileName;
        string _path;
        string _queryString;
        /// <summary>
        /// Stays "none" unless DecodePath sees a file name ending in .xml.zip, .csv.zip or
        /// .txt.zip, which sets it to "zip".
        /// </summary>
        public string Compression;
        public bool CanCompressGzip;
        public string Token;
        public bool TokenIsValid;
        public string IpAddress;
        public bool Valid;
        /// <summary>
        /// Set from the content-length header only when that value parses; otherwise it keeps its
        /// default of 0.
        /// </summary>
        public int ContentSize;
        public byte[] ContentArray;
        /// <summary>
        /// The blank line that ends the header block; its four bytes are why the body is taken from
        /// endOfHeader + 4.
        /// </summary>
        public static readonly byte[] EndHeaderPattern = new byte[4] {13, 10, 13, 10}; //\r\n\r\n
        public static readonly byte[] BackRn = new byte[2] {13, 10}; //\r\n

        /// <summary>
        /// Set to true only by the byte-array constructor; KeepAlive returns false whenever it is
        /// set.
        /// </summary>
        public bool IsOverMqtt;

        string _authLogin;
        string _authPassword;
        UserInfo _user;

        /// <summary>
        /// Digest fields start empty and each is filled from the first comma-separated part of the
        /// Authorization header that yields a non-empty value for its name.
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
        /// Set once the computed response, uri and nonce length match; it stays true even when the
        /// nonce age or reuse check then sets the user to null.
        /// </summary>
        public bool DigestOk;

        public ResponseHttp TheResponse;

        /// <summary>
        /// Parsed from the cookie header on first access; the dictionary's keys compare without
        /// regard to case.
        /// </summary>
        public Dictionary<string, string> Cookies
        {
            get
            {
                if (_cookies == null)
                {
                    _cookies = GetCookieData();
                }
                return _cookies;
            }
        }

        string _contentFileTempPath;

        /// <summary>
        /// When set, the request body lives in this file, and GetRequestDataBytesIndexOf,
        /// ReadInTempFile and GetPartOfRequestDataBytesFrom read from it instead of ContentArray.
        /// </summary>
        public string ContentFileTemp
        {
            get
            {
                return _contentFileTempPath;
            }
            set
            {
                _contentFileTempPath = value;
            }
        }

        private bool _isMultipartPost;

        public bool IsMultipartPost
        {
            get
            {
                return _isMultipartPost;
            }
            private set
            {
                _isMultipartPost = value;
            }
        }

        /// <summary>
        /// True for a multipart POST or a body stored in a temporary file.
        /// </summary>
        public bool IsDirectWrite
        {
            get
            {
                return (IsMultipartPost || !string.IsNullOrEmpty(ContentFileTemp));
            }
        }

        private string _boundary;

        public string Boundary
        {
            get
            {
                return _boundary;
            }
            private set
            {
                _boundary = value;
            }
        }

        private IList<MultipartEntry> _multipartData;

        public IList<MultipartEntry> MultipartData
        {
            get
            {
                return _multipartData;
            }
            private set
            {
                _multipartData = value;
            }
        }


        private HttpRoute _route;

        public HttpRoute Route
        {
            get
            {
                return _route;
            }
            set
            {
                _route = value;
            }
        }

        /// <summary>
        /// Prefers the Accept header over Content-Type, so a request with both Accept: text/html
        /// and Content-Type: application/json yields text/html.
        /// </summary>
        public string ContentType
        {
            get
            {
                if (Headers.ContainsKey("accept"))
                {
                    return (string)Headers["accept"];
                }
                if (Headers.ContainsKey("content-type"))
                {
                    return (string)Headers["content-type"];
                }
                return "";
            }
        }

        public string AcceptEncoding
        {
            get
            {
                if (Headers.ContainsKey("accept-encoding"))
                {
                    return (string)Headers["accept-encoding"];
                }
                return "";
            }
        }

        public string UserAgent
        {
            get
            {
                if (Headers.ContainsKey("user-agent"))
                {
                    return (string)Headers["user-agent"];
                }
                return "";
            }
        }

        /// <summary>
        /// In the file case it reads one 1024-byte window starting at from, searches only within
        /// it, and adds from back to the match; for example from = 2000 and a match at 10 in the
        /// window returns 2010. In the array case it searches ContentArray starting at from.
        /// </summary>
        public int GetRequestDataBytesIndexOf(byte[] find, int from)
        {
            if (ContentFileTemp != null)
            {
                using (var source = File.OpenRead(ContentFileTemp))
                {
                    source.Seek(from, SeekOrigin.Begin);
                    var data = new byte[1024];
                    source.Read(data, 0, data.Length);

                    int indexOf = data.GetIndexOf(find, 0);
                    return indexOf == -1 ? -1 : from + indexOf;
                }
            }
            return ContentArray.GetIndexOf(find, from);
        }

        /// <summary>
        /// Returns null when the body is not in a temporary file; bytes of the buffer that lie past
        /// the end of the file stay zero.
        /// </summary>
        public byte[] ReadInTempFile(int from, int count)
        {
            if (ContentFileTemp != null)
            {
                using (var source = File.OpenRead(ContentFileTemp))
                {
                    source.Seek(from, SeekOrigin.Begin);
                    var data = new byte[count];
                    source.Read(data, 0, data.Length);
                    return data;
                }
            }
            return null;
        }

        private bool _securityDisabled;
        private WebAuthentication.AuthenticationMode _auth;
        public bool SecurityDisabled
        {
            get
            {
                return _securityDisabled;
            }
            private set
            {
                _securityDisabled = value;
            }
        }

        public WebAuthentication.AuthenticationMode Auth
        {
            get
            {
                return _auth;
            }
            private set
            {
                _auth = value;
            }
        }

        /// <summary>
        /// Falls back to "GET" when no request line has set "method".
        /// </summary>
        public string MethodString
        {
            get
            {
                return Headers.Contains("method") ? (string)Headers["method"] : "GET";
            }
        }

        HttpMethod _method = HttpMethod.Invalid;

        /// <summary>
        /// Computed once and cached, with Invalid serving as the not-yet-computed marker; any verb
        /// other than GET, POST, PUT or DELETE (for example HEAD) becomes Get. If this is read
        /// before the headers are parsed, Get is cached and not recomputed later.
        /// </summary>
        public HttpMethod Method
        {
            get
            {
                if (_method == HttpMethod.Invalid)
                {
                    var s = Headers.Contains("method") ? ((string)Headers["method"]).ToUpper() : "";
                    switch (s)
                    {
                        case "GET":
                            _method = HttpMethod.Get;
                            break;
                        case "POST":
                            _method = HttpMethod.Post;
                            break;
                        case "PUT":
                            _method = HttpMethod.Put;
                            break;
                        case "DELETE":
                            _method = HttpMethod.Delete;
                            break;

                        default:
                            _method = HttpMethod.Get;
                            break;
                    }
                }

                return _method;
            }
        }

        /// <summary>
        /// Supplies the authentication settings, logger, default page and route lookup used while
        /// decoding.
        /// </summary>
        WebServer _webServer;


        /// <summary>
        /// Only sets defaults; the caller must call DecodeHttpRequestHeader to fill the headers,
        /// path, user and route.
        /// </summary>
        public HttpReq(WebServer webServer)
        {
            _headers = new Hashtable();
            _ressource = "";
            _host = "";
            _directory = "";
            _fileName = "";
            _path = "";
            _queryString = "";
            Compression = "none";
            CanCompressGzip = true;
            IpAddress = "";

            _authLogin = "";
            _authPassword = "";
            DigestUsername = "";
            DigestRealm = "";
            DigestNonce = "";
            DigestUri = "";
            DigestCnonce = "";
            DigestNc = "";
            DigestResponse = "";
            DigestQop = "";
            DigestOpaque = "";
            _method = HttpMethod.Invalid;
            _webServer = webServer;
        }

        /// <summary>
        /// Deletes leftover upload files when the object is collected; exceptions are swallowed
        /// because an exception thrown from a finalizer would end the process.
        /// </summary>
        ~HttpReq()
        {
            try
            {
                CleanupUploaded();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resolves _user through a fixed order of checks: disabled security, one exempt file name,
        /// a token from a cookie or the query string, Basic, then Digest. It leaves _user null when
        /// nothing matches. It relies on DecodePath having run already, because it reads FileName
        /// and QueryHash.
        /// </summary>
        void DecodeAuthInfo()
        {
            // The mode is recorded even when security is disabled, so Auth always reflects the
            // configured mode.
            _auth = _webServer.WebAuthentication.TheAuthenticationMode;
            if (!_webServer.WebAuthentication.WebSecurityEnabled.Value)
            {
                SecurityDisabled = true;
                _user = AuthenticationMgr.UserNoSecurity;
                return;
            }
            // A request for this one file name gets the no-security user whatever credentials it
            // carries.
            if (FileName == "ES202336_ToXLS.xslt")
            {
                _user = AuthenticationMgr.UserNoSecurity;
                return;
            }
            // The cookie token is consulted only when Token is still empty; otherwise the query
            // parameter is tried.
            if (string.IsNullOrEmpty(Token) && Cookies.ContainsKey("GARDERA-TOKEN"))
            {
                ValidateToken(Cookies["GARDERA-TOKEN"]);
            }
            else if (QueryHash.ContainsKey("gardera-token"))
            {
                ValidateToken((string)QueryHash["gardera-token"]);
            }
            // A user found from a valid token ends the check, and the Authorization header is not
            // examined.
            if (_user != null)
            {
                return;
            }
            var val = Headers.Contains("authorization") ? (string)Headers["authorization"] : string.Empty;
            // A Basic header is used only in the BasicAccess or RadiusAndBasic modes; in any other
            // mode control falls through to the Digest check.
            if (val.StartsWith("Basic "))
            {
                if (_auth == WebAuthentication.AuthenticationMode.BasicAccess ||
                                _auth == WebAuthentication.AuthenticationMode.RadiusAndBasic)
                {
                    var basic = val.Substring("Basic ".Length);
                    // For this literal value nothing is decoded, and Authenticate receives the
                    // empty login and password set in the constructor.
                    if (basic != "xxx")
                    {
                        // A malformed Base64 string throws FormatException out of
                        // DecodeHttpRequestHeader; in the byte-array constructor that exception is
                        // caught and the request is marked invalid.
                        var result = Convert.FromBase64String(basic);
                        // Splits at the first colon only, so "bob:a:b" gives login "bob" and
                        // password "a:b".
                        var decoded = Encoding.UTF8.GetString(result, 0, result.Length).Split(new[] { ':' }, 2);
                        if (decoded.Length > 0)
                            _authLogin = decoded[0];
                        if (decoded.Length > 1)
                            _authPassword = decoded[1];
                    }
                    bool federatedUser;
                    bool globalUser;
                    // The federated and global flags returned by Authenticate are not used here.
                    _user = _webServer.WebAuthentication.Authenticate(_authLogin, _authPassword, out federatedUser, out globalUser);
                    return;
                }
            }
            if (val.StartsWith("Digest ") &&
                _auth == WebAuthentication.AuthenticationMode.DigestAccess)
            {
                var digest = val.Substring("Digest ".Length);
                // Every field name is tried against every comma-separated part, and a field keeps
                // the first non-empty value it finds.
                var ss = digest.Split(',');
                for (int i = 0; i < ss.Length; i++)
                {
                    if (string.IsNullOrEmpty(DigestUsername))
                        DigestUsername = GetComaValueInDigest(ss[i], "username");
                    if (string.IsNullOrEmpty(DigestRealm))
                        DigestRealm = GetComaValueInDigest(ss[i], "realm");
                    if (string.IsNullOrEmpty(DigestNonce))
                        DigestNonce = GetComaValueInDigest(ss[i], "nonce");
                    if (string.IsNullOrEmpty(DigestUri))
                        DigestUri = GetComaValueInDigest(ss[i], "uri");
                    if (string.IsNullOrEmpty(DigestCnonce))
                        DigestCnonce = GetComaValueInDigest(ss[i], "cnonce");
                    if (string.IsNullOrEmpty(DigestNc))
                        DigestNc = GetComaValueInDigest(ss[i], "nc");
                    if (string.IsNullOrEmpty(DigestResponse))
                        DigestResponse = GetComaValueInDigest(ss[i], "response");
                    if (string.IsNullOrEmpty(DigestQop))
                        DigestQop = GetComaValueInDigest(ss[i], "qop");
                    if (string.IsNullOrEmpty(DigestOpaque))
                        DigestOpaque = GetComaValueInDigest(ss[i], "opaque");
                }
                _authLogin = DigestUsername;
                var userInfo = _webServer.WebAuthentication.GetUserNameId(DigestUsername);
                // An unknown user or any realm other than this literal leads to _user being set to
                // null.
                if (userInfo != null && DigestRealm == "Compas")
                {
                    string compute;
                    // Builds the HTTP Digest response with qop: HA1 = MD5(user:realm:password),
                    // HA2 = MD5(method:uri), and response = MD5(HA1:nonce:nc:cnonce:qop:HA2), each
                    // written as lower-case hex.
                    using (var md5 = new MD5CryptoServiceProvider())
                    {
                        var mdp1 = md5.ComputeHash(HashHelper.Encoding.GetBytes(DigestUsername + ":" + DigestRealm + ":" + userInfo.DecryptedPassword));
                        var mdp2_1 = UserInfo.BytesToHex(mdp1).ToLower();
                        // The method string was upper-cased when the request line was parsed, so
                        // HA2 uses, for example, "POST:/x".
                        var mdp3 = md5.ComputeHash(HashHelper.Encoding.GetBytes(Headers["method"] + ":" + DigestUri));
                        var mdp2_2 = UserInfo.BytesToHex(mdp3).ToLower();
                        var mdp4 = md5.ComputeHash(HashHelper.Encoding.GetBytes(mdp2_1 + ":" + DigestNonce + ":" + DigestNc + ":" + DigestCnonce + ":" + DigestQop + ":" + mdp2_2));
                        compute = UserInfo.BytesToHex(mdp4).ToLower();
                    }

                    // The answer holds for the uri it names, which must be this request's own.
                    if (DigestResponse == compute && DigestUri == (string)Headers["url"] &&
                        DigestNonce.Length == 16)
                    {
                        DigestOk = true;
                        var l = DigestNonce;
                        // The nonce must hold 16 hex digits, which are read as a tick count; a
                        // nonce that is not hex throws FormatException. For example, a nonce 10
                        // seconds older than CachedNow gives diff = 100,000,000 ticks, which is
                        // below the 300,000,000-tick limit.
                        var digestTicks = Convert.ToInt64(l, 16);
                        var currentTicks = TimeMgr.CachedNow.Ticks;
                        var diff = currentTicks - digestTicks;
                        DigestOk = true;
                        // Accepts the nonce only if it is not in the future and is under 30
                        // seconds old. RegisterDigestUse is called only after the age check
                        // passes, and it must accept this nonce:nc:cnonce combination before the
                        // user is set.
                        if (diff >= 0 && diff < 30 * TimeSpan.TicksPerSecond && ZalmeMex.WebSrv.HttpProcessorWebRequest.RegisterDigestUse(DigestNonce + ":" + DigestNc + ":" + DigestCnonce, digestTicks, currentTicks))
                        {
                            _user = _webServer.WebAuthentication.GetUserNameId(DigestUsername);
                            return;
                        }
                        _user = null;
                        return;
                    }
                    _user = null;
                    return;
                }
                _user = null;
            }
        }

        /// <summary>
        /// Token is recorded even when validation fails, so TokenIsValid tells a rejected token
        /// apart from an accepted one. The token must also pass IsValidHashForRequest for this
        /// request.
        /// </summary>
        void ValidateToken(string tokenId)
        {
            Token = tokenId;
            Token token = _webServer.WebAuthentication.AuthenticateWithToken(tokenId);
            if (token != null)
            {
                if (token.IsValidHashForRequest(this))
                {
                    _authLogin = token.UserInfo.Username;
                    _user = token.UserInfo;
                    TokenIsValid = true;
                }
            }
        }

        /// <summary>
        /// MD5 of the client IP address joined with the user agent; if both are empty, the hash of
        /// an empty string is returned.
        /// </summary>
        public byte[] GetSessionHash()
        {
            return HashHelper.ComputeMd5(IpAddress + UserAgent);
        }

        /// <summary>
        /// Takes the text after name=; if the part contains any quote, it returns the text between
        /// name=" and the last quote. For example ` realm="abc"` gives abc and `nc=00000001` gives
        /// 00000001. Any exception, such as a negative substring length, returns "".
        /// </summary>
        string GetComaValueInDigest(string text, string aname)
        {
            try
            {
                int i = text.IndexOf(aname + "=", StringComparison.Ordinal);
                if (i != -1)
                {
                    int endIndex;
                    int beginIndex;
                    if (text.IndexOf('"') == -1)
                    {
                        beginIndex = i + (aname + "=").Length;
                        endIndex = text.Length;
                    }
                    else
                    {
                        beginIndex = i + (aname + "=\"").Length;
                        endIndex = text.LastIndexOf('"');
                    }
                    return text.Substring(beginIndex, endIndex - beginIndex);
                }
                return "";
            }
            catch
            {
                return "";
            }
        }


        public string AuthLogin
        {
            get
            {
                return _authLogin;
            }
        }

        public UserInfo User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
            }
        }

        /// <summary>
        /// Trailing semicolons are trimmed and the header is split on ';'. A value is only the text
        /// between the first and second '=', so "a=b=c" gives "b". A cookie with no '=' gets an
        /// empty value, and a later duplicate name overwrites an earlier one.
        /// </summary>
        Dictionary<string, string> GetCookieData()
        {
            var cookieData = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (Headers.ContainsKey("cookie") == false)
                return cookieData;

            string h = (string)Headers["cookie"];
            string h2 = h.TrimEnd(';');
            var cookies = h2.Split(';');
            foreach (string cookie in cookies)
            {
                string[] keyVal = cookie.Split('=');
                string value = keyVal.Length > 1 ? keyVal[1] : string.Empty;
                keyVal[0] = keyVal[0].TrimStart(' ');
                if (cookieData.ContainsKey(keyVal[0]))
                {
                    cookieData[keyVal[0]] = value;
                }
                else
                {
                    cookieData.Add(keyVal[0], value);
                }
            }
            return cookieData;
        }

        /// <summary>
        /// Parses a complete request held in one buffer, as received over MQTT; an empty buffer
        /// returns early with Valid left false.
        /// </summary>
        public HttpReq(byte[] readbytes, CompasGlobals compasMonitoringGlobals)
        {
            _headers = new Hashtable();
            _ressource = "";
            _host = "";
            _directory = "";
            _fileName = "";
            _path = "";
            _queryString = "";
            Compression = "none";
            CanCompressGzip = true;
            IpAddress = "";

            _authLogin = "";
            _authPassword = "";
            DigestUsername = "";
            DigestRealm = "";
            DigestNonce = "";
            DigestUri = "";
            DigestCnonce = "";
            DigestNc = "";
            DigestResponse = "";
            DigestQop = "";
            DigestOpaque = "";
            _method = HttpMethod.Invalid;

            IsOverMqtt = true;
            _webServer = compasMonitoringGlobals.Webserver;
            try
            {
                if (readbytes.Length == 0)
                {
                    return;
                }
                // Without a blank line the header never ends, so the request is marked invalid and
                // nothing else is parsed.
                int endOfHeader = readbytes.GetIndexOf(EndHeaderPattern, 0);
                if (endOfHeader == -1)
                {
                    Valid = false;
                    return;
                }
                Valid = true;
                // The header text excludes the final CRLFCRLF, so the last header line has no
                // trailing CRLF and is handled by the index2 == -1 branch of the header loop.
                string header = Encoding.ASCII.GetString(readbytes, 0, endOfHeader);
                DecodeHttpRequestHeader(header);
                // For example, a 100-byte buffer whose header ends at index 60 has 36 body bytes.
                int contentLength = readbytes.Length - endOfHeader - 4;
                // The body is routed normally only when its length equals content-length exactly.
                if (contentLength > 0 && ContentSize == contentLength)
                {
                    // When a post parser exists for this request, the body is written into it
                    // instead of being kept in ContentArray.
                    var postParser = this.GetPostParser(_webServer.CompasGlobals);
                    if (postParser != null)
                    {
                        postParser.Write(readbytes, endOfHeader + 4, contentLength);
                    }
                    else
                    {
                        ContentArray = new byte[contentLength];
                        Array.Copy(readbytes, endOfHeader + 4, ContentArray, 0, contentLength);
                    }
                }
                else if (contentLength > 0 || ContentSize > 0)
                {
                    // On a length mismatch the error is logged and the body is still copied; with
                    // no body bytes but a non-zero content-length, ContentArray becomes an empty
                    // array.
                    compasMonitoringGlobals.Webserver.Logger.Error("For request " + Path + ", content-length header does not match body length: " + ContentSize + " vs " + contentLength);
                    ContentArray = new byte[contentLength];
                    Array.Copy(readbytes, endOfHeader + 4, ContentArray, 0, contentLength);
                }
            }
            catch (Exception e)
            {
                // Any parsing or authentication exception is logged and marks the request invalid;
                // fields set before the failure keep their values.
                compasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(e);
                Valid = false;
            }
        }

        /// <summary>
        /// Clears the cached DirectorySplit so it is rebuilt after a new url. Example:
        /// "/a/b/page.xml.zip?x=1" gives query "x=1", path "/a/b/page.xml.zip", directory "a/b",
        /// extension "zip", Compression "zip" and file name "page.xml".
        /// </summary>
        void DecodePath()
        {
            _directorySplit = null;
            // Requires "url" to have been set from the request line.
            _ressource = (string)Headers["url"];
            // Only one trailing slash is removed, so "/" becomes "" and then the default page.
            if (_ressource.EndsWith("/"))
            {
                _ressource = _ressource.Substring(0, _ressource.Length - 1);
            }
            if (_ressource == "")
            {
                _ressource = _webServer.DefaultPage;
            }

            _host = (string)Headers["host"];
            var questionMarkPosition = _ressource.IndexOf('?');
            if (questionMarkPosition != -1)
            {
                if (_ressource.Length > questionMarkPosition)
                {
                    _queryString = _ressource.Substring(questionMarkPosition + 1);
                }
                else
                {
                    _queryString = "";
                }
                // Only the path is unescaped; the query string stays raw and QueryHash decodes
                // each key and value.
                _path = Uri.UnescapeDataString(_ressource.Substring(0, questionMarkPosition));
            }
            else
            {
                _queryString = "";
                _path = Uri.UnescapeDataString(_ressource);
            }
            var posMinusOne = _path.LastIndexOf("/", StringComparison.Ordinal);
            // Because pos is LastIndexOf + 1, a path with no slash gives pos 0 and the whole path
            // becomes the file name.
            var pos = posMinusOne + 1;
            if (pos != -1)
            {
                _fileName = _path.Substring(pos);
                var posPoint = _fileName.LastIndexOf('.');
                // The extension is the text after the last dot, "" when there is no dot, and also
                // "" when the name ends with a dot.
                if (posPoint != -1 && FileName.Length > posPoint)
                {
                    _fileNameExtension = _fileName.Substring(posPoint + 1);
                }
                else
                {
                    _fileNameExtension = "";
                }
                // The extension is taken before ".zip" is removed, so it stays "zip". Replace
                // removes every ".zip" occurrence in the name.
                if (_fileName.EndsWith(".xml.zip") || _fileName.EndsWith(".csv.zip") || _fileName.EndsWith(".txt.zip"))
                {
                    Compression = "zip";
                    _fileName = _fileName.Replace(".zip", "");
                }
            }
            else
            {
                _fileName = "";
            }

            try
            {
                // The directory is the text between the first and last slash; a path with a single
                // slash gives "".
                var pos1 = _path.IndexOf("/", StringComparison.Ordinal);
                var pos2 = _path.LastIndexOf("/", StringComparison.Ordinal);

                if ((pos1 != pos2) && (pos1 != -1) && (pos2 != -1))
                    _directory = _path.Substring((pos1 + 1), (pos2 - 1));
                else
                    _directory = "";
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Marks the request as multipart only for a POST whose content type is multipart/form-data
        /// and has a boundary parameter; MultipartData starts as an empty list.
        /// </summary>
        void DecodeMultipart()
        {
            if (Method != HttpMethod.Post)
            {
                return;
            }
            var contentType = Headers.Contains("content-type") ? (string)(Headers["content-type"]) : string.Empty;
            if (contentType.IndexOf("multipart/form-data") == -1)
            {
                return;
            }
            var boundary = string.Empty;
            foreach (var component in contentType.Split(';'))
            {
                var trimmed = component.TrimStart();
                if (!string.IsNullOrEmpty(trimmed) && trimmed.StartsWith("boundary"))
                {
                    // A boundary value containing '=' splits into more than two parts, and no
                    // boundary is taken.
                    var parts = trimmed.Split('=');
                    if (parts.Length != 2)
                    {
                        break;
                    }
                    boundary = parts[1];
                    // An unquoted value such as boundary=abc is used as it stands.
                    if (boundary.Length <= 1 || boundary[0] != '"')
                    {
                        break;
                    }
                    // Removes the first and last characters, so boundary="abc" becomes abc.
                    boundary = boundary.Substring(1, boundary.Length - 2);
                    break;
                }
            }
            if (string.IsNullOrEmpty(boundary))
            {
                return;
            }
            IsMultipartPost = true;
            Boundary = boundary;
            MultipartData = new List<MultipartEntry>();
        }

        /// <summary>
        /// Needs at least one CRLF. The request line is read only when it contains "HTTP", and its
        /// first two space-separated words become the method and the url. The order of the steps at
        /// the end matters: authentication reads FileName and QueryHash from DecodePath, multipart
        /// detection reads Method, and the route lookup sees the fully decoded request.
        /// </summary>
        public void DecodeHttpRequestHeader(string httpRequestHeader)
        {
            var indexFirstRn = httpRequestHeader.IndexOf("\r\n");
            if (indexFirstRn == -1)
            {
                return;
            }
            String firstLine = httpRequestHeader.Substring(0, indexFirstRn);
            if (firstLine.IndexOf("HTTP", StringComparison.Ordinal) > -1)
            {
                var aString = firstLine.Split(' ');
                Headers["method"] = aString[0].ToUpper();
                Headers["url"] = aString[1];
            }

            for (int offset = indexFirstRn + 2; offset > 0 && offset < httpRequestHeader.Length;)
            {
                int index2 = httpRequestHeader.IndexOf("\r\n", offset);
                // The last line has no CRLF, so its length runs to the end of the text.
                var lineSize = index2 == -1 ? httpRequestHeader.Length - offset : index2 - offset;
                // Each line splits at its first colon, so a value such as "localhost:8080" keeps
                // its own colons; a line with no colon is ignored.
                int dot = httpRequestHeader.IndexOf(':', offset, lineSize);
                if (dot != -1)
                {
                    string key = httpRequestHeader.Substring(offset, dot - offset).ToLower();
                    // The value length is the rest of the line after the colon: for "Host: x", the
                    // key "host" has length 4 and lineSize is 7, giving " x" and then "x".
                    var value = httpRequestHeader
                        .Substring(dot + 1, lineSize - key.Length - 1)
                        .TrimStart(' ')
                        ;
                    if (Headers.ContainsKey(key))
                    {
                        // A duplicated header is logged, and the last occurrence wins.
                        _webServer.Logger.Warning("Strange duplicated header " + key + " in " + httpRequestHeader);
                    }
                    Headers[key] = value;
                }
                // Moves past the CRLF; -1 ends the loop once the last line is handled.
                offset = index2 == -1 ? -1 : index2 + 2;
            }

            if (Headers.Contains("content-length"))
            {
                int size = 0;
                // ContentSize changes only when this call reports success.
                if (SomeFunctions.TryParseAndWriteInt(Headers["content-length"].ToString(), ref size, false, 0, int.MaxValue))
                {
                    ContentSize = size;
                }
            }
            DecodePath();
            DecodeAuthInfo();
            DecodeMultipart();

            Route = _webServer.CompasGlobals.ContentMgr.FindMatchingRoute(this);
            TheResponse = new ResponseHttp(this);
        }

        /// <summary>
        /// Returns "" when the body is not in ContentArray, for example when it went to a post
        /// parser or a temporary file.
        /// </summary>
        public string DataUtf8
        {
            get
            {
                return ContentArray == null ? "" : Encoding.UTF8.GetString(ContentArray, 0, ContentArray.Length);
            }
        }

        /// <summary>
        /// The array path throws if start + count runs past ContentArray; in the file path, bytes
        /// past the end of the file stay zero.
        /// </summary>
        public byte[] GetPartOfRequestDataBytesFrom(int start, int count)
        {
            var res = new byte[count];
            if (ContentFileTemp == null)
            {
                Array.Copy(ContentArray, start, res, 0, count);
            }
            else
            {
                using (var source = File.OpenRead(ContentFileTemp))
                {
                    source.Seek(start, SeekOrigin.Begin);
                    source.Read(res, 0, count);
                }
            }
            return res;
        }

        public Hashtable Headers
        {
            get
            {
                return _headers;
            }
        }

        public string Ressource
        {
            get
            {
                return _ressource;
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
        }

        public bool NeedToAddLocation;

        /// <summary>
        /// Changes only the url header and sets the flag; Path and FileName keep the values from
        /// the original request.
        /// </summary>
        public void Redirect(string path)
        {
            Headers["url"] = path;
            NeedToAddLocation = true;
        }

        /// <summary>
        /// Re-attaches the original query string and re-runs DecodePath, so Path, FileName,
        /// Directory and the extension follow the new url. Authentication and Route are not
        /// recomputed.
        /// </summary>
        public void ModifyRequestedFile(string path)
        {
            if (!String.IsNullOrEmpty(_queryString))
            {
                path = path + "?" + _queryString;
            }
            Headers["url"] = path;
            DecodePath();
        }

        public string QueryString
        {
            get
            {
                return _queryString;
            }
        }

        Hashtable _queryHash;

        /// <summary>
        /// Parsed once from the raw query string, splitting on '&amp;' and URL-decoding keys and
        /// values. The first occurrence wins, so "a=1&amp;a=2" gives a = "1", and a bare "flag"
        /// maps to "".
        /// </summary>
        public Hashtable QueryHash
        {
            get
            {
                if (_queryHash == null)
                {
                    _queryHash = new Hashtable();
                    if (!String.IsNullOrEmpty(QueryString))
                    {
                        var qString = QueryString;
                        var t = qString.Split('&');
                        for (int i = 0; i < t.Length; i++)
                        {
                            int indexOfEqual = t[i].IndexOf('=');
                            if (indexOfEqual > -1)
                            {
                                string key = HttpUtility.UrlDecode(t[i].Substring(0, indexOfEqual));
                                if (!_queryHash.Contains(key))
                                {
                                    _queryHash.Add(key, HttpUtility.UrlDecode(t[i].Substring(indexOfEqual + 1)));
                                }
                            }
                            else
                            {
                                string key = HttpUtility.UrlDecode(t[i]);
                                if (!_queryHash.Contains(key))
                                {
                                    _queryHash.Add(key, string.Empty);
                                }
                            }
                        }
                    }
                }

                return _queryHash;
            }
        }

        public string Directory
        {
            get
            {
                return _directory;
            }
        }

        string[] _directorySplit;

        /// <summary>
        /// An empty directory splits into one empty element, so LastDirectorySplit gives ""; "a/b"
        /// gives "b".
        /// </summary>
        public string[] DirectorySplit
        {
            get
            {
                if (_directorySplit == null)
                {
                    _directorySplit = _directory.Split('/');
                }

                return _directorySplit;
            }
        }

        public string LastDirectorySplit
        {
            get
            {
                return DirectorySplit.Length == 0 ? "" : DirectorySplit[DirectorySplit.Length - 1];
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        string _fileNameExtension;

        public string FileNameExtension
        {
            get
            {
                return _fileNameExtension;
            }
        }

        uint _retryCounter;

        public uint RetryCounter
        {
            get
            {
                return _retryCounter;
            }
            set
            {
                _retryCounter = value;
            }
        }

        /// <summary>
        /// Returns false over MQTT or when the listener does not manage keep-alive; otherwise the
        /// connection header must equal keep-alive, ignoring case.
        /// </summary>
        public bool KeepAlive
        {
            get
            {
                if (IsOverMqtt)
                {
                    // KeepAlive is not supported over MQTT
                    return false;
                }

                if (RequestListener.ManageKeepAlive == false)
                    return false;

                return (Headers.ContainsKey("connection") && ((string)(Headers["connection"])).ToLower() == "keep-alive");
            }
        }

        /// <summary>
        /// Check the URL to see if a custom storage path should be used. It must be available using the name "custom_storage".
        /// The storage is set in the HttpFileProcessor, and only to C:\test (its default) or a folder under it.
        /// </summary>
        public void CheckCustomStorage()
        {
            if (QueryHash.ContainsKey("custom_storage"))
            {
                // Forward slashes become backslashes, and a trailing backslash is added before the
                // folder check so that the folder itself counts as inside. CustomStorage is
                // static, so an accepted value applies beyond this request.
                string customStorage = ((string)QueryHash["custom_storage"]).Replace("/", @"\");
                if (HttpFileProcessor.IsInsideFolder(@"C:\test", customStorage + @"\"))
                    HttpFileProcessor.CustomStorage = customStorage;
            }
        }

        /// <summary>
        /// Builds the request summary used by content handlers, and calls CheckCustomStorage as a
        /// side effect.
        /// </summary>
        public RequestInfo GetRequestInfo()
        {
            var ret = new RequestInfo { User = User,
                                        IpAddress = IpAddress,
                                        Login = AuthLogin,
                                        AskedFile = HttpUtility.UrlDecode(FileName),
                                        AskedFileWithPath = Path,
                                        TemperatureUnit = _webServer.EntTemperatureUnit.Value, };

            // exclude initial slash
            if (ret.AskedFileWithPath.StartsWith("/"))
                ret.AskedFileWithPath = ret.AskedFileWithPath.Substring(1);

            // Filepath is set only when the resource begins with a slash, and it keeps any query
            // string.
            if (Ressource.StartsWith("/"))
            {
                ret.Filepath = Ressource;
                ret.Filepath = ret.Filepath.TrimStart('/');
            }

            // Matches ".xls" anywhere in the name, so "report.xlsx" becomes "report" with
            // FormatIsXls set.
            int index = ret.AskedFile.IndexOf(".xls", StringComparison.Ordinal);
            if (index != -1)
            {
                ret.FormatIsXls = true;
                ret.AskedFile = ret.AskedFile.Substring(0, index);
            }

            ret.Hash = QueryHash;
            CheckCustomStorage();
            return ret;
        }

        /// <summary>
        /// Deletes the temporary body file and each multipart entry marked as a file; the existence
        /// checks make a second call do nothing once the files are gone.
        /// </summary>
        internal void CleanupUploaded()
        {
            if (!string.IsNullOrEmpty(ContentFileTemp))
            {
                if (File.Exists(ContentFileTemp))
                    File.Delete(ContentFileTemp);
            }
            if (MultipartData != null)
            {
                foreach (var f in MultipartData)
                {
                    if (f.IsFile)
                    {
                        if (File.Exists(f.FilePath))
                            File.Delete(f.FilePath);
                    }
                }
            }
        }
    }
}
