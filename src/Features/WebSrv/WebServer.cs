/*
 * Runs an HTTP server as a feature on its own thread. The constructor builds the configurable
 * entries (port, default page, date format, temperature unit, HTTPS redirect) and the
 * authentication helper. InitFeature schedules periodic socket cleanup, and ThreadFunction calls
 * Activate, which opens the firewall port and starts an HttpRequestListener. A port change passes
 * CheckHttpPort, then a background thread waits two seconds and, if the port really differs, stops
 * the listener, closes sockets and notifies the HTTPS server. Per-client request statistics live
 * in a locked dictionary keyed by IP plus login and are reported as HTML, JSON, text or an
 * active-user list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using static ZalmeMex.Elements.Unit;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Json;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Threads;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;
using ZalmeMex.OsPlatform;

namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// The WebServer Feature is a thread
    /// The port of the web site is configurable (If this port is 0, no web site is opened)
    /// The web server is typically used for product (Website bound to Monitoring),
    ///             it can also be used for the emulator , in that case it is bound to the emulation
    /// </summary>
    public class WebServer : CompasFeatureWithThread, IGenerateContent
    {
        public override string FeatureDescription() { return "Web Server"; }
        public readonly WebAuthentication WebAuthentication;
        public readonly CompasSockets CompasSockets;

        /// <summary>
        /// HTTP port entry, range 0 to 65535, starting at DefaultWebPort; every write is checked by
        /// CheckHttpPort first and a change then runs OnchangePort.
        /// </summary>
        public EntUintCfWithOnChange EntPort;

        #region Delegates

        /// <summary>
        /// Getter/setter pair that lets config element 31 read and write DefaultPage; the setter
        /// always reports Ok because DefaultPage itself handles empty input.
        /// </summary>
        private EntStringCfDelegates DefaultPageDelegates;

        #endregion

        public static string DefaultPageForPlatform = "index.html?page=site";

        private string _defaultPage;
        public string DefaultPage
        {
            get { return _defaultPage; }
            // Null or empty input falls back to DefaultPageForPlatform, so the getter never
            // returns an empty page once set through here.
            set { _defaultPage = string.IsNullOrEmpty(value) ? DefaultPageForPlatform : value; }
        }

        public static string DefaultWebFolder = "Compas";
        /// <summary>
        /// 25 * 1024 * 1024 = 26,214,400 bytes.
        /// </summary>
        public static int MaxContentSize = 25 * 1024 * 1024; // 25 MB

        /// <summary>
        /// 2 MB
        /// </summary>
        public static int UseDiskOverByteSize = 2097152;

        private void InitDelegates()
        {
            DefaultPageDelegates = new EntStringCfDelegates(() => DefaultPage, value => { DefaultPage = value; return SetValueCode.Ok; });
        }

        public WebServer(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals, "Web Server", null, 100, System.Threading.ThreadPriority.Normal)
        {
            _defaultPage = DefaultPageForPlatform;

            CompasSockets = new CompasSockets();
            _webUserInfos = new Dictionary<string, WebUserInfo>();

            EntDateTimeFormat = new EntStringCf("YYYY/MM/DD HH:mm:ss");
            RedirectLocation = new EntStringCf(string.Empty);

            EntTemperatureUnit = new EntStringEnumCf<TemperatureUnit>(TemperatureUnit.Celsius,
                            new Dictionary<TemperatureUnit, IStrPtr> {
                                {TemperatureUnit.Celsius, CStrGeneric.Celsius},
                                {TemperatureUnit.Fahrenheit, CStrGeneric.Fahrenheit}
                            });

            SinglePageAppIndex = "";
            EntRedirectHttps = new EntBoolCf(false);

            // The precheck runs before a new value is accepted; a rejected value never reaches
            // OnchangePort.
            EntPort = new EntUintCfWithOnChange(DefaultWebPort, 0, 65535, OnchangePort).WithPrecheck(CheckHttpPort);

            InitLogger("web_server", 200);
            WebAuthentication = new WebAuthentication(this, compasMonitoringGlobals.AuthenticationMgr, compasMonitoringGlobals);
            NeedDedicatedThreadForMassEmulation = true;
            InitDelegates();
        }

        /// <summary>
        /// Validates a new HTTP port. Zero is refused on Inview and accepted elsewhere, where it
        /// means port 80 (see HttpPortOr80If0) or loopback (see IsLoopBack). Any non-zero value
        /// below 40 is refused, as are 161, 443 and 502. Examples: 8080 gives Ok, 39 gives
        /// BadArgument, 443 gives BadArgument, 0 on a non-Inview platform gives Ok.
        /// </summary>
        private SetValueCode CheckHttpPort(uint newValue)
        {
            if (newValue == 0)
            {
                if (PlatformMgr.IsRunningOnInview) { return SetValueCode.BadArgument; }
            }
            else
            {
                if (newValue < 40) { return SetValueCode.BadArgument; }
                switch (newValue)
                {
                    case 161:
                    case 443:
                    case 502:
                        return SetValueCode.BadArgument;
                }
            }
            return SetValueCode.Ok;
        }

        private void OnchangePort()
        {
            // Non-blocking, so the configuration write returns at once and the slow restart
            // happens on another thread.
            CompasGlobals.Threads.RunInNormalPriorityThreadNonBlocking(Wait2SecondsAndRestart, "RestartWebSever");
        }

        public void Wait2SecondsAndRestart()
        {
            // The two-second pause lets quick successive edits settle: if the port goes from 80 to
            // 8080 and back to 80 within that time, the comparison below finds no change and
            // nothing restarts.
            System.Threading.Thread.Sleep(2000);
            // _actualPortConfig is the port the running listener was started with, recorded by
            // Activate.
            if (_actualPortConfig != EntPort.Value)
            {
                // Restart only tears the listener down; the HTTPS server is told about the new
                // HTTP port afterwards.
                Restart();
                CompasGlobals.HttpsServer.OnHttpPortChange();
            }
        }

        public AuthenticationMgr AuthenticationMgr
        {
            get { return CompasGlobals.AuthenticationMgr; }
        }

        /// <summary>
        /// Web Server port = 0 => LoopBack-Https
        /// </summary>
        /// <returns></returns>
        public bool IsLoopBack()
        {
            // On CF, HTTP port 0 with a non-zero HTTPS port counts as loopback; in display mode,
            // only port 58263 does.
            if (PlatformMgr.IsRunningOnCf && EntPort.Value == 0 && CompasGlobals.HttpsServer.WebHttpsPort.Value != 0)
            {
                return true;
            }
            if (_isForDisplay && EntPort.Value == 58263) { return true; }
            return false;
        }

        protected override void InitFeature()
        {
            // Display mode turns web security off and forces the port to 58263 on Inview,
            // otherwise 3000.
            if (_isForDisplay)
            {
                WebAuthentication.WebSecurityEnabled.Value = false;
                EntPort.Value = (uint)(PlatformMgr.IsRunningOnInview ? 58263 : 3000);
            }

            CompasThread.LogOnSleep = true;

            // CleanSockets is registered under a name that includes FeatureName, with period 1000,
            // for the life of the feature.
            CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Clean Sock " + FeatureName, CleanSockets, 1000);
        }

        private void CleanSockets()
        {
            CompasSockets.CleanSocket(Logger);
        }


        public override void ThreadFunction()
        {
            Activate();
        }

        /// <summary>
        /// The port the listener actually binds: a configured 0 becomes 80, any other value is used
        /// unchanged (8080 stays 8080).
        /// </summary>
        public uint HttpPortOr80If0
        {
            get
            {
                return (EntPort.Value == 0) ? 80 : EntPort.Value;
            }
        }

        private HttpRequestListener _httpRequestListener;
        /// <summary>
        /// Activate returns immediately in mass emulation mode once this exceeds 5.
        /// </summary>
        public int BindFailureCounter;
        private void Activate()
        {
            if (CompasThreadsForMassEmulation.MassEmulationMode && BindFailureCounter > 5) { return; }
            // Skips starting while Terminate is tearing down the previous listener.
            if (isStopping) { return; }
            try
            {
                // Recorded before starting so that Wait2SecondsAndRestart can tell whether the
                // configuration has moved away from the running port.
                _actualPortConfig = (int)EntPort.Value;
                if (!_isForDisplay)
                {
                    // Skipped in display mode; otherwise port 80 is configured with false when the
                    // setting is 0, and the configured port with true otherwise.
                    if (EntPort.Value == 0)
                        PlatformMgr.OsPlatformInterface.OsFirewall.ConfigureTcpPort("HTTP", HttpPortOr80If0, false);
                    else
                        PlatformMgr.OsPlatformInterface.OsFirewall.ConfigureTcpPort("HTTP", HttpPortOr80If0, true);
                }
                _httpRequestListener = new HttpRequestListener(CompasGlobals, this);
                // A configured 0 still listens on port 80. Any exception is logged and swallowed,
                // so the thread function returns without a listener.
                _httpRequestListener.StartListening((int)HttpPortOr80If0);
            }
            catch (Exception ex)
            {
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
            }
        }

        private void Restart()
        {
            // Does nothing if no listener was ever created; it stops the current one but does not
            // start a new one itself.
            if (_httpRequestListener != null)
            {
                Terminate();
            }
        }

        protected override void StopFeature()
        {
            // The thread is stopped before the listener and sockets are torn down.
            CompasThread.StopThread();
            Terminate();
        }

        private void Terminate()
        {
            // The flag blocks Activate during teardown. Each step has its own try so that a
            // failing StopListening still lets ForceCloseAll run; the flag is cleared when both
            // are done.
            isStopping = true;
            try
            {
                if (_httpRequestListener != null)
                {
                    _httpRequestListener.StopListening();
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }

            try
            {
                CompasSockets.ForceCloseAll();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            isStopping = false;
        }

        public static string GetFileExtension(string url)
        {
            // Example: "/img/logo.min.png?v=2" loses the query to give "/img/logo.min.png", keeps
            // the last segment "logo.min.png", and returns "png" from the last dot. No dot returns
            // "", and a trailing slash leaves an empty last segment, which also returns "".
            url = url.Split('?')[0];
            var relativeSplit = url.Split('/');
            url = relativeSplit[relativeSplit.Length - 1];

            if (url.IndexOf(".", StringComparison.Ordinal) == -1) //file extension not present
            {
                return "";
            }
            return url.Substring(url.LastIndexOf('.') + 1);
        }

        /// <summary>
        /// Keyed by IP and login concatenated; the dictionary also serves as the lock for all
        /// access below.
        /// </summary>
        private readonly Dictionary<string, WebUserInfo> _webUserInfos;

        public void UpdateOnNewRequest(string ip, string login)
        {
            WebUserInfo webUserInfo;
            lock (_webUserInfos)
            {
                // The lookup key is built the same way as GetKey, so a new entry is found again on
                // the next request.
                if (_webUserInfos.ContainsKey(ip + login))
                {
                    webUserInfo = _webUserInfos[ip + login];
                    webUserInfo.LastRequestTime = TimeMgr.CachedNow;
                    webUserInfo.RequestCounter++;
                }
                else
                {
                    // A new entry starts at counter 0, so RequestCounter counts the requests after
                    // the first one.
                    webUserInfo = new WebUserInfo(ip, login);
                    _webUserInfos.Add(webUserInfo.GetKey(), webUserInfo);
                }
                // Past 100 entries the whole table is emptied, including the entry just added,
                // rather than removing older ones.
                if (_webUserInfos.Count > 100)
                {
                    _webUserInfos.Clear();
                }
            }
        }

        /// <summary>
        /// Builds an HTML table of all tracked clients; the header cells for IP and login are
        /// translated into lang, the others stay fixed.
        /// </summary>
        public StringBuilder GetWebUserInfosHtmlTable(string lang)
        {
            var strbResult = new StringBuilder();
            strbResult.Append("<table class=\"table table-condensed table-responsive\">");
            strbResult.Append("<thead><tr>");
            strbResult.Append("<th>" + CStrGeneric.IpAddress.Translate(lang) + "</th>");
            strbResult.Append("<th>" + CStrGeneric.Login.Translate(lang) + "</th>");
            strbResult.Append("<th>Count</th>");
            strbResult.Append("<th>Last Request</th>");
            strbResult.Append("<th>Is Browsing</th>");
            strbResult.Append("</tr></thead>");
            strbResult.Append("<tbody>");
            lock (_webUserInfos)
            {
                foreach (var webUserInfo in _webUserInfos.Values)
                {
                    strbResult.Append("<tr>");
                    strbResult.Append("<td>" + webUserInfo.IpAddress + "</td>");
                    strbResult.Append("<td>" + webUserInfo.Login + "</td>");
                    strbResult.Append("<td>" + webUserInfo.RequestCounter + "</td>");
                    strbResult.Append("<td>" + webUserInfo.LastRequestTime + "</td>");
                    strbResult.Append("<td>" + webUserInfo.IsBrowsing + "</td>");
                    strbResult.Append("</tr>");
                }
            }
            strbResult.Append("</tbody></table>");
            return strbResult;
        }

        private void ProcessGetWebUsers(HttpReq httpReq)
        {
            var listJson = new List<JsonSimple>();
            lock (_webUserInfos)
            {
                foreach (var webUserInfo in _webUserInfos.Values)
                {
                    var json = new JsonSimple();
                    json.Add("ipAddress", webUserInfo.IpAddress);
                    json.Add("user", webUserInfo.Login);
                    json.Add("requestCounter", webUserInfo.RequestCounter);
                    // "s" is the sortable pattern yyyy-MM-ddTHH:mm:ss.
                    json.Add("lastRequestDateTime", webUserInfo.LastRequestTime.ToString("s"));
                    json.Add("isActive", webUserInfo.IsBrowsing);
                    listJson.Add(json);
                }
            }
            // The JSON array is built from a snapshot taken under the lock, so serialization
            // happens outside it.
            httpReq.TheResponse.ContentStrb = JsonSimple.GetStringBuilderFromList(listJson, true);
        }

        public StringBuilder GetWebUserInfosTxt()
        {
            var res = new StringBuilder();
            lock (_webUserInfos)
            {
                foreach (var webUserInfo in _webUserInfos.Values)
                {
                    res.Append(webUserInfo + "\r\n");
                }
            }
            // An empty table yields a fixed message instead of an empty text.
            if (res.Length <= 0)
            {
                return new StringBuilder("No user session's connected");
            }
            return res;
        }

        /// <summary>
        /// Returns a new list, taken under the lock, of clients that made a request within the last
        /// 10 seconds and have a non-empty login.
        /// </summary>
        public List<WebUserInfo> ActiveWebUsers
        {
            get
            {
                lock (_webUserInfos)
                {
                    var list = new List<WebUserInfo>();
                    foreach (var webUserInfo in _webUserInfos.Values)
                    {
                        if (webUserInfo.IsBrowsing && webUserInfo.Login != "")
                        {
                            list.Add(webUserInfo);
                        }
                    }
                    return list;
                }
            }
        }

        public void RegisterContent()
        {
            // In display mode no routes or virtual files are registered.
            if (_isForDisplay) return;
            AddRoute(HttpRoute.Post("", "login", AuthLevel.None), Login);
            AddRoute(HttpRoute.Get("", "logout.html", AuthLevel.None), Logout);

            // Serves the fixed-width text table from GetWebUserInfosTxt.
            AddVirtualFileWithInfo("web_users.txt", (ref StringBuilder strB, RequestInfo info) => { strB.Append(GetWebUserInfosTxt()); });
            var fileName = "test1.svg";
            ContentMgr.StringBuilderFromInfoDelegate del = delegate (ref StringBuilder strB, RequestInfo info)
            {
                SvgTest.Test1(strB);
            };
            AddVirtualFileWithInfo(fileName, del);

            AddRoute(HttpRoute.Get("", "dash_std.svg", AuthLevel.None), SvgDashStd.DashStd);
            // Returns the per-client statistics as JSON and requires Expert level.
            AddRoute(HttpRoute.Get("/ws/web_server", "usage_summary", AuthLevel.Expert), ProcessGetWebUsers);
            AddRoute(HttpRoute.Get("", "favicon.ico", AuthLevel.None)
                , (httpReq) =>
                {
                    string webFolder = DefaultWebFolder;
                    // The primary resource folder is used unless the selected supplier is LorraNor,
                    // which always uses DefaultWebFolder.
                    if (CompasGlobals.WebServer.PrimaryRessource != null && CompasGlobals.ContentMgr.SelectedSupplier != CompasSuppliers.LorraNor)
                    {
                        webFolder = CompasGlobals.WebServer.PrimaryRessource;
                    }
                    // The icon is served with a two-day expiry and marked Unprotected.
                    httpReq.TheResponse.ContentBytes = EmbeddedRessourcesCached.GetRessource(webFolder, "favicon.ico", false);
                    httpReq.TheResponse.ExpiresInXDays = 2;
                    httpReq.TheResponse.Unprotected = true;
                }
                );
        }

        private void Login(HttpReq httpReq)
        {
            // Parses the URL-encoded POST body. The request is left unchanged when user or
            // password is missing or authentication returns no token; on success the token is
            // attached, marked valid, and the client is redirected to DefaultPage.
            var keys = WebPostApi.SplitPostEncoded(httpReq.DataUtf8);
            if (keys.ContainsKey("user") && keys.ContainsKey("password"))
            {
                var token = WebAuthentication.AuthenticateGetToken(keys["user"], keys["password"]);
                if (token != null)
                {
                    httpReq.Token = token.TokenStr;
                    httpReq.TokenIsValid = true;
                    httpReq.Redirect(DefaultPage);
                    httpReq.User = token.UserInfo;
                }
            }
        }

        private void Logout(HttpReq httpReq)
        {
            // Deletes the token carried by the request.
            CompasGlobals.AuthenticationMgr.TokenMgr.Delete(httpReq.Token);
        }

        private static string[] _dateTimeFormats;

        /// <summary>
        /// Created once on first call and reused; these ten patterns are the choices offered by
        /// config element 35.
        /// </summary>
        private static string[] DateTimeFormats()
        {
            return _dateTimeFormats ??
                (_dateTimeFormats = new[] {
                "DD-MM-YYYY hh:mm:ss a", "DD-MM-YYYY HH:mm:ss",
                "DD/MM/YYYY hh:mm:ss a", "DD/MM/YYYY HH:mm:ss",
                "MM-DD-YYYY hh:mm:ss a", "MM/DD/YYYY HH:mm:ss",
                "YYYY/MM/DD hh:mm:ss a", "YYYY/MM/DD HH:mm:ss",
                "YYYY-MM-DD hh:mm:ss a", "YYYY-MM-DD HH:mm:ss"});
        }

        /// <summary>
        /// Registers the web server settings on bindedEqu as config elements 22 to 27 and 31, plus
        /// 28 only when the OS supports TLS version configuration, 32 only in emulation mode, and
        /// 35 and 36 only when withLocalization is true.
        /// </summary>
        public void BindConfigElements21To36(Equipment bindedEqu, bool withLocalization)
        {
            #region SSL Certificate
            new ElementConfig(bindedEqu, 22, CStrSite.AuthenticationEnabled, CStrSite.WebServer, null, None, WebAuthentication.WebSecurityEnabled,
                @"This is a True/False parameter used to activate or deactivate the access control to the web server.");
            var eltHttpPort = new ElementConfig(bindedEqu, 23, CStrSite.HttpPort, CStrSite.WebServer, null, None, EntPort,
                @"This is an unsigned integer parameter used to configure the port at which the web server is accessible. By default, the port is 80. " +
                "If you change this port, you must be sure that the traffic is allowed by your switches and routers on this port.");
            // Help text shows the range 0 to 65535 with 80 as default.
            eltHttpPort.HelpRange = InternalStr.New(SomeFunctions.Range(0, 65535, 80));

            new ElementConfig(bindedEqu, 24, CStrSite.AuthenticationMethod, CStrSite.WebServer, null, None, WebAuthentication.EntAuthMode,
                @"The web access security can be managed with 4 authentication methods: " +
                "Basic Access, Digest Access, Basic with Radius or Token Access.");
            new ElementConfig(bindedEqu, 25, CStrSite.SessionTimeout, CStrSite.WebServer, null, Minute, CompasGlobals.AuthenticationMgr.TokenMgr.EntTokenTimeOutMinutes,
                @"The Timeout in minutes for token (Only used by Token Authentication)");

            new ElementConfig(bindedEqu, 26, CStrSite.HttpsPort, CStrSite.WebServer, null, None, CompasGlobals.HttpsServer.WebHttpsPort,
                              @"This is a port number to activate or deactivate the https web server - 0 or 443 by default", LicInfo.Https);

            new ElementConfig(bindedEqu, 27, InternalStr.New("Redirect Http to Https"), CStrSite.WebServer, null, None,
                              CompasGlobals.WebServer.EntRedirectHttps,
            "Redirect the Http request to Https", LicInfo.Https);

            if (PlatformMgr.OsPlatformInterface.HasOsFeature(ESupportedOsFeature.HttpsTlsVersionConfiguration))
            {
                new ElementConfig(bindedEqu, 28, InternalStr.New("Minimal TLS Version"), CStrSite.WebServer, null, NoneString, CompasGlobals.HttpsServer.EntTlsMinVersion, "", LicInfo.Https);
            }

            #endregion

            new ElementConfig(bindedEqu, 31, CStrSite.DefaultPage, CStrSite.WebServer, null, None, DefaultPageDelegates,
                              @"The default page displayed on logon (dashboard, site, summary, alarm_event, ...)");

            if (PlatformMgr.IsEmulationMode)
            {
                new ElementConfig(bindedEqu, 32, InternalStr.New("Theme"), CStrSite.WebServer, null, None,
                                  CompasGlobals.ContentMgr.EntSupplier,
                    @"The web theme to use");
            }
            if (withLocalization)
            {
                var eltDateTimeFormat = new ElementConfig(bindedEqu, 35, CStrGeneric.DateTimeFormat, CStrSite.WebServer, CStrGeneric.Localization, None, EntDateTimeFormat, "");
                // Restricts the date format element to the list from DateTimeFormats.
                eltDateTimeFormat.GetArrayOfChoices = DateTimeFormats;
                new ElementConfig(bindedEqu, 36, CStrGeneric.TemperatureUnit, CStrSite.WebServer, CStrGeneric.Localization, None, EntTemperatureUnit, "");
            }
        }

        /// <summary>
        /// Set to an empty string by the constructor.
        /// </summary>
        public string SinglePageAppIndex;

        /// <summary>
        /// Initial value of EntPort.
        /// </summary>
        public static uint DefaultWebPort = 80;

        /// <summary>
        /// Read by InitFeature, Activate, IsLoopBack and RegisterContent to switch to display
        /// behavior.
        /// </summary>
        private readonly bool _isForDisplay;

        public readonly EntStringCf EntDateTimeFormat;
        public readonly EntStringCf RedirectLocation;
        public readonly EntStringEnumCf<TemperatureUnit> EntTemperatureUnit;

        /// <summary>
        /// Port used by the last Activate call.
        /// </summary>
        int _actualPortConfig;
        private bool isStopping;
        /// <summary>
        /// When non-null, the favicon route serves its icon from this folder.
        /// </summary>
        public string PrimaryRessource;
        public EntBoolCf EntRedirectHttps;
    }
}
