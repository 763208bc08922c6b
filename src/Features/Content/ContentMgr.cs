using ZalmeMex.Entry;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.WebSrv.RouteInfo;
using ZalmeMex.Monitoring;
using System.Text;
using System.Collections.Generic; 
using ZalmeMex.Features.Authentication;
using System.IO;
using System.Net;

namespace ZalmeMex.Features.Content
{
    /// <summary>
    /// Holds the web routes and their handlers, checks access levels, builds the API description
    /// from route info and keeps supplier branding.
    /// </summary>
    public class ContentMgr : CompasFeature
    {
        readonly Dictionary<HttpRoute, ProcessRequestDelegate> _dicoRoutes;
        public SpecificDashboard Dashboard;
        public static string UrlCompany = "http://www.vendorsite.example";
        public static string IdLogo = "logo-alpha";
        private string _applicationName;
        private bool _removeFooterLogo;
        private string _footerClass;

        public override string FeatureDescription()
        {
            return "Generic holder of the virtual paths (routes) allowing the generation and processing of content managed by the Web Server";
        }

        /// <summary>
        /// Debug and API listings require the Admin level.
        /// </summary>
        protected override void InitFeature()
        {
            AddRoute(HttpRoute.Get("", "debug_content_mgr.txt", AuthLevel.Admin), ProcessDebug);
            AddRoute(HttpRoute.Get("", "openapi.json", AuthLevel.Admin), ProcessOpenApi);
        }

        /// <summary>
        /// Routes without route info are left out; routes that share a full path are merged under
        /// one path entry, one operation per route.
        /// </summary>
        void ProcessOpenApi(HttpReq httpReq)
        {
            OpenApi openApi = new OpenApi(CompasGlobals);
            // This enumeration takes no lock, unlike the other route accesses.
            foreach (var route in _dicoRoutes.Keys)
            {
                if (route.GetRouteInfo != null)
                {
                    OperationObjectInfo operationObjectInfo = route.GetRouteInfo.Invoke();
                    string fullPath = route.FullPath();
                    if (!openApi.paths.ContainsKey(fullPath))
                    {
                        openApi.paths.Add(fullPath, new OpenApiPath());
                    }

                    openApi.paths[fullPath].AddOperation(route, operationObjectInfo);

                }

            }

            httpReq.TheResponse.ContentObject = openApi;
        }

        void ProcessDebug(HttpReq requ)
        {
            StringBuilder strb = new StringBuilder();
            // Locked because routes can be added while the listing is built.
            lock (_dicoRoutes)
            {
                foreach (HttpRoute httpRoute in _dicoRoutes.Keys)
                {
                    strb.Append(httpRoute.RouteDebugInfo() + "\r\n");
                }
            }

            requ.TheResponse.ContentStrb = strb;
        }

        public delegate void ProcessRequestDelegate(HttpReq httpReq);

        public delegate void SpecificDashboard(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals);

        /// <summary>
        /// Adding a route that already exists throws from the dictionary; true is returned only on
        /// success.
        /// </summary>
        public bool AddRouteToDico(HttpRoute route, ProcessRequestDelegate processRequestDelegate)
        {
            lock (_dicoRoutes)
                _dicoRoutes.Add(route, processRequestDelegate);
            return true;
        }

        /// <summary>
        /// First match in dictionary enumeration order wins, so overlapping routes give no defined
        /// precedence.
        /// </summary>
        public HttpRoute FindMatchingRoute(HttpReq httpReq)
        {
            lock (_dicoRoutes)
            {
                foreach (HttpRoute httpRoute in _dicoRoutes.Keys)
                    if (httpRoute.Match(httpReq))
                        return httpRoute;

            }

            return null;
        }

        /// <summary>
        /// Returns true when the request was handled, including when refused as unauthorized; false
        /// means it should be served as a file.
        /// </summary>
        public bool ProcessIfAnyHttpRouteMatch(HttpReq httpReq)
        {
            HttpRoute httRoute = httpReq.Route;
            if (httRoute == null)
                return false;  // Absent, will be treated as a file read
            // Throws if the route attached to the request was never registered here.
            ProcessRequestDelegate processRequestDelegate = _dicoRoutes[httRoute];
            if (!ValidUserFor(httpReq, httRoute.AuthLevel))
            {
                httpReq.TheResponse.StatusCode = HttpStatusCode.Unauthorized;
                return true; // Unauthorized
            }
            if (processRequestDelegate != null)
            {
                // The usage counter counts only authorized dispatches.
                httRoute.UsageCounter += 1;
                // Low-priority routes run on another thread, so the handler may finish after this
                // method returns true.
                if(httRoute.InLowPriorityThread)
                    CompasGlobals.Threads.RunInLowestPriorityThread(processRequestDelegate, httpReq);
                else 
                    processRequestDelegate(httpReq);
                return true; // Found
            }
            return false; // Not found
        }

        /// <summary>
        /// Routes of level None need no user; other levels need a logged-in user whose level is at least
        /// the route's, relying on the enum's ordering.
        /// </summary>
        public bool ValidUserFor(HttpReq httpReq, AuthLevel authLevel)
        {
            if (authLevel == AuthLevel.None)
                return true;
            if (httpReq.User == null)
                return false;
            return authLevel <= httpReq.User.AuthLevel;
        }

        public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        public bool RemoveFooterLogo
        {
            get { return _removeFooterLogo; }
            set { _removeFooterLogo = value; }
        }

        public string FooterClass
        {
            get { return _footerClass; }
            set { _footerClass = value; }
        }

        public EntStringListCf EntSupplier;
        public EntStringDelegate EntSupportMail;
        public EntStringDelegate EntSupplierWebsite;
        public CompasSuppliers.Supplier SelectedSupplier;

        public ContentMgr(CompasGlobals compasGlobals)
            : base(compasGlobals, "Content Mgr", null)
        {
            _dicoRoutes = new Dictionary<Features.WebSrv.HttpRoute, ProcessRequestDelegate>();
            _applicationName = "COMPAS";
            _footerClass = "footerB3L";
            // The supplier-derived mail and website are read lazily through delegates, so they
            // follow later supplier changes without rebuilding.
            SelectedSupplier = CompasSuppliers.GarderaPower;
            EntSupplier = new EntStringListCf(SelectedSupplier.Name, CompasSuppliers.SupplierList, OnChangeSupplier);
            EntSupportMail = new EntStringDelegate(() => SelectedSupplier.SupportMail);
            EntSupplierWebsite = new EntStringDelegate(() => SelectedSupplier.Website);
        }

        /// <summary>
        /// Runs when the supplier entry changes, keeping SelectedSupplier in step with the chosen
        /// name.
        /// </summary>
        void OnChangeSupplier()
        {
            SelectedSupplier = CompasSuppliers.GetSupplier(EntSupplier.Value);
        }

        /// <summary>
        /// Simplify the use of a builder delegate that returns the content to serve in the response in 
        /// the form of a StringBuilder
        /// </summary>
        /// <param name="httpReq">The HTTPREQuest that should be answered</param>
        /// <param name="strBuildFromInfo">the builder delegate that can build the string for the response</param>
        public static void ProcessStringBuilderFromInfo(HttpReq httpReq, StringBuilderFromInfoDelegate strBuildFromInfo)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuildFromInfo(ref strBuilder, httpReq.GetRequestInfo());
            // An empty builder is replaced by placeholder text so the response is never empty.
            if (strBuilder.Length == 0)
                strBuilder.Append("Empty File");
            httpReq.TheResponse.ContentStrb = strBuilder;  // Pass the HTTPREQ to the fonction that will allow it to populate the http response
        }
        /// <summary>
        /// Simplify the use of a builder delegate that returns the content to serve in the response in 
        /// the form of a StringBuilder
        /// </summary>
        /// <param name="httpReq">The HTTPREQuest that should be answered</param>
        /// <param name="strBuildFromInfo">the builder delegate that can build the string for the response</param>
        public static void ProcessStringBuilderFromInfo(HttpReq httpReq, StringBuilderDelegate strBuildFromInfo)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuildFromInfo(strBuilder);
            if (strBuilder.Length == 0)
                strBuilder.Append("Empty File");
            httpReq.TheResponse.ContentStrb = strBuilder;  // Pass the HTTPREQ to the fonction that will allow it to populate the http response
        }
        public HttpRoute AddVirtualFileStringBuilder(string vfile, StringBuilderFromInfoDelegate strBuildFromInfo)
        {
            return AddRoute(HttpRoute.Get("", vfile), http => ProcessStringBuilderFromInfo(http, strBuildFromInfo));
        }

        public delegate void StringBuilderFromInfoDelegate(ref StringBuilder strB, RequestInfo requestInfo);

        public delegate void StringBuilderDelegate(StringBuilder strB);



        /// <summary>
        /// Simplify the use of a builder delegate that returns the content to serve in the response in 
        /// the form of a MemoryStream
        /// </summary>
        /// <param name="httpReq">The HTTPREQuest that should be answered</param>
        /// <param name="memBuildFromInfo">the builder delegate that can build the string for the response</param>
        private void ProcessMemoryStreamBuilder(HttpReq httpReq, MemoryStreamFromInfoDelegate memBuildFromInfo)
        {
            RequestInfo requestInfo = httpReq.GetRequestInfo();
            MemoryStream ms = memBuildFromInfo(requestInfo);
            // A null stream from the builder is answered with status 500.
            if (ms != null)
            {
                httpReq.TheResponse.ContentMemoryStream = ms;  // Pass the MemoryStream to the http response
            }
            else
                httpReq.TheResponse.StatusCode = HttpStatusCode.InternalServerError;
        }

        public HttpRoute AddVirtualFileMemStream(string vfile, MemoryStreamFromInfoDelegate memBuildFromInfo)
        {
            return AddRoute(HttpRoute.Get("", vfile), http => ProcessMemoryStreamBuilder(http, memBuildFromInfo));
        }

        public delegate MemoryStream MemoryStreamFromInfoDelegate(RequestInfo requestInfo);

    }
}
