/*
 * Serves the web interface over HTTP. Activate creates a request extractor on Port and subscribes
 * ProcessData, which is then called for each completed request. ProcessData rejects unauthorised
 * requests, derives an extension from the request path with GetFileExtension, and sets the
 * response MIME type from it. It then hands the request to a new HttpFileProcessor, or to a
 * SoapProcessor for asmx. The three delegate dictionaries, filled through the AddVirtualFile
 * methods, register virtual files whose content is built from code. The class also exposes the
 * globals, a lazily created log, authentication settings and diagnostics helpers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv.SoapModule;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using static ZalmeMex.Elements.Unit;

namespace ZalmeMex.WebSrv
{
    public class WebServer
    {
        private const string RootDir = "";

        /// <summary>
        /// The listening port passed to the extractor; a change takes effect on the next Activate
        /// or Restart.
        /// </summary>
        public int Port = 80;

        public string CompasHomePage = @"CompasRedirect.html";
        public string CXCHPHomePage = @"CXCHPRedirect.html";

        /// <summary>
        /// Delegate definition for creating memory-stream based content according to http get request.
        /// </summary>
        /// <returns>A memory stream which contains http response content. (Null if error.)</returns>
        public delegate MemoryStream MemoryStreamFromInfoDelegate(InfoForResponseGeneration info);

        /// <summary>
        /// Delegate definition for creating content as string for a http get request.
        /// </summary>
        /// <param name="strB">Content encoded in a string builder.</param>
        /// <param name="info">Information for creating the string content.</param>
        public delegate void StringBuilderFromInfoDelegate(ref StringBuilder strB, InfoForResponseGeneration info);

        public delegate XmlDocument XmlDocumentFromInfoDelegate(InfoForResponseGeneration info);


        /// <summary>
        /// Keys are virtual file names, and each dictionary holds one content builder per name; all
        /// three start empty in the constructor.
        /// </summary>
        public Dictionary<string, StringBuilderFromInfoDelegate> StrBuilderDelegates;
        public Dictionary<string, MemoryStreamFromInfoDelegate> MemStreamBuilderDelegates;
        public Dictionary<string, XmlDocumentFromInfoDelegate> XmlDocBuilderDelegates;

        private HttpRequestExtractor _httpRequestExtractor;

        public CompasGlobals CompasMonitoringGlobals;

        /// <summary>
        /// The resource holder of web files served before the default ones
        /// (CompasStaticVars.DefaultWebFolder), or null: this server serves the default ones.
        /// </summary>
        public string PrimaryRessource;

        /// <summary>
        /// The page that a single-page web application answers for paths without extension, or
        /// empty.
        /// </summary>
        public string SinglePageAppIndex = "";

        /// <summary>
        /// The web users' sessions as the diagnostics list them: this server keeps none.
        /// </summary>
        public StringBuilder GetWebUserInfosTxt()
        {
            return new StringBuilder("No user session's connected");
        }

        /// <summary>
        /// The web users' sessions as the controller page's table shows them (IP address, login, count, last
        /// request, browsing): its header, with no row, since this server keeps none.
        /// </summary>
        public StringBuilder GetWebUserInfosHtmlTable(string lang)
        {
            var strbResult = new StringBuilder();
            strbResult.Append("<table class=\"table table-condensed table-responsive\">");
            strbResult.Append("<thead><tr>");
            // The IP address and login headers are translated into lang, while the other three
            // headers are fixed English text and the body stays empty.
            strbResult.Append("<th>" + CStrGeneric.IpAddress.Translate(lang) + "</th>");
            strbResult.Append("<th>" + CStrGeneric.Login.Translate(lang) + "</th>");
            strbResult.Append("<th>Count</th>");
            strbResult.Append("<th>Last Request</th>");
            strbResult.Append("<th>Is Browsing</th>");
            strbResult.Append("</tr></thead>");
            strbResult.Append("<tbody>");
            strbResult.Append("</tbody></table>");
            return strbResult;
        }

        /// <summary>
        /// The server's sockets as the threads report shows them.
        /// </summary>
        public CompasSockets CompasSockets
        {
            // A new CompasSockets wrapping this server is built on every read.
            get { return new CompasSockets(this); }
        }

        /// <summary>
        /// The globals under the name the Features web classes (HttpReq ...) read them.
        /// </summary>
        public CompasGlobals CompasGlobals
        {
            get { return CompasMonitoringGlobals; }
        }

        public static string DefaultPageForPlatform = "index.html?page=site";

        private string _defaultPage = DefaultPageForPlatform;
        public string DefaultPage
        {
            get { return _defaultPage; }
            // An empty or null value falls back to DefaultPageForPlatform.
            set { _defaultPage = string.IsNullOrEmpty(value) ? DefaultPageForPlatform : value; }
        }

        private CircularLog _logger;
        public CircularLog Logger
        {
            // The log is created on first read, so a server that never logs allocates none.
            get { return _logger ?? (_logger = new CircularLog("web_server", 200)); }
        }

        public WebAuthentication WebAuthentication;

        /// <summary>
        /// Temperature unit setting that defaults to Celsius, with each unit mapped to its display
        /// string.
        /// </summary>
        public readonly EntStringEnumCf<TemperatureUnit> EntTemperatureUnit = new EntStringEnumCf<TemperatureUnit>(TemperatureUnit.Celsius,
                            new Dictionary<TemperatureUnit, IStrPtr> {
                                {TemperatureUnit.Celsius, CStrGeneric.Celsius},
                                {TemperatureUnit.Fahrenheit, CStrGeneric.Fahrenheit}
                            }, null);

        public void AddVirtualFileStringBuilder(string vfile, StringBuilderFromInfoDelegate strBuildFromInfo)
        {
            // Dictionary.Add throws ArgumentException when the same virtual file name is
            // registered twice, here and in the two methods below. Names that differ only by case
            // are separate keys.
            StrBuilderDelegates.Add(vfile, strBuildFromInfo);
        }

        public void AddVirtualFileMemStream(string vfile, MemoryStreamFromInfoDelegate memBuildFromInfo)
        {
            MemStreamBuilderDelegates.Add(vfile, memBuildFromInfo);
        }

        public void AddVirtualFileXmlDoc(string vfile, XmlDocumentFromInfoDelegate xmlBuildFromInfo)
        {
            XmlDocBuilderDelegates.Add(vfile, xmlBuildFromInfo);
        }

        public WebServer(CompasGlobals compasMonitoringGlobals)
        {
            this.StrBuilderDelegates = new Dictionary<string, StringBuilderFromInfoDelegate>();
            this.MemStreamBuilderDelegates = new Dictionary<string, MemoryStreamFromInfoDelegate>();
            this.XmlDocBuilderDelegates = new Dictionary<string, XmlDocumentFromInfoDelegate>();

            this.CompasMonitoringGlobals = compasMonitoringGlobals;
        }

        public void Activate()
        {
            try
            {
                // Each call builds a new extractor and subscribes ProcessData to it; Restart
                // terminates the previous extractor before calling this.
                _httpRequestExtractor = new HttpRequestExtractor(this.CompasMonitoringGlobals);
                _httpRequestExtractor.OnProcessCompletion +=
                    new CompleteRequestDelegate(ProcessData);
                _httpRequestExtractor.Activate(this.Port);
            }
            catch (Exception e)
            {
                this.CompasMonitoringGlobals.Debug.AddToListExceptions(e);
                // A failed start is logged only: the Web Server thread of CxcHpThreads calls
                // Activate again after its 100 ms period.
            }
        }

        public void Restart()
        {
            // Does nothing until Activate has assigned an extractor. After that it terminates the
            // extractor and activates a new one on the current Port.
            if (_httpRequestExtractor != null)
            {
                Terminate();
                Activate();
            }
        }

        public void ProcessData(object sender, ExtractorEventArgs e)
        {
            HttpProcessorWebRequest httpReq = e.ProcessorWebRequest;

            // A request without a processor object is dropped with no response.
            if (httpReq == null) return;

            // An AuthID of -1 is answered with 401 before the path is examined.
            if (httpReq.AuthID == -1)
            {
                httpReq.SendErrorPage("Unauthorized", System.Net.HttpStatusCode.Unauthorized);
                return;
            }

            string file_name = httpReq.MyRequest.UrlAbsolutePathNoParam;

            // The root and the two application roots map to index.html only for choosing the
            // extension and MIME type; the request itself is passed on unchanged.
            if (file_name == "/" || file_name == "" || file_name == @"/CXCHP" || file_name == @"/Compas")
            {
                file_name = "index.html";
            }

            // Traced through GetFileExtension: /index.html?page=site gives html, /log.xml.zip
            // gives xml.zip because the cut starts after the first dot, and /api gives the empty
            // string.
            string file_ext = GetFileExtension(file_name).ToLower();


            // Every listed extension except cgi, the empty one and asmx goes to
            // StartNewHttpFileProcessor; anything else gets a 500 error page.
            switch (file_ext)
            {
                //Responses should have the correct response body (MimeType)
                case "html":
                    httpReq.MimeType = "text/html; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "js":
                    httpReq.MimeType = "text/javascript; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "jpg":
                    httpReq.MimeType = "image/jpeg";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "gif":
                    httpReq.MimeType = "image/gif";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "png":
                    httpReq.MimeType = "image/png";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "txt":
                    httpReq.MimeType = "text/plain; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "xml":
                    httpReq.MimeType = "text/xml; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                // Compound extensions match because the extension runs from the first dot. A name
                // like /report.v2.zip gives v2.zip and falls to the default case.
                case "xml.zip":
                    httpReq.MimeType = "application/x-gzip; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "xml.xls":
                    httpReq.MimeType = "application/vnd.ms-excel; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "zip":
                    httpReq.MimeType = "application/x-gzip";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "xslt":
                    httpReq.MimeType = "text/xsl; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "css":
                    httpReq.MimeType = "text/css; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "mib":
                    httpReq.MimeType = "text/plain; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "swf":
                    httpReq.MimeType = "application/x-shockwave-flash";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "exe":
                    httpReq.MimeType = "application/x-exe";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "csv":
                    httpReq.MimeType = "text/plain; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                // cgi and extensionless paths are accepted only as POST; a GET or any other method
                // gets the 500 page.
                case "cgi":
                    if (httpReq.Method == "POST")
                    {
                        httpReq.MimeType = "application/octet-stream";
                        StartNewHttpFileProcessor(httpReq);
                    }
                    else
                    {
                        httpReq.SendErrorPage("Unsupported extension", System.Net.HttpStatusCode.InternalServerError);
                    }
                    break;

                case "json":
                    httpReq.MimeType = "text/plain; charset=utf-8";
                    StartNewHttpFileProcessor(httpReq);
                    break;

                case "":
                    if (httpReq.Method == "POST")
                    {
                        httpReq.MimeType = "application/octet-stream";
                        StartNewHttpFileProcessor(httpReq);
                    }
                    else
                    {
                        httpReq.SendErrorPage("Unsupported extension", System.Net.HttpStatusCode.InternalServerError);
                    }
                    break;

                case "asmx":
                    httpReq.MimeType = "text/xml; charset=utf-8";

                    // SOAP requests get their own processor; methods other than GET and POST
                    // receive no response from this branch.
                    SoapProcessor spc = new SoapProcessor(this);
                    if (httpReq.Method == "GET")
                    {
                        spc.ActivateGET(httpReq);
                    }
                    else if (httpReq.Method == "POST")
                    {
                        spc.ActivatePOST(httpReq);
                    }
                    break;

                default:
                    httpReq.SendErrorPage("Unsupported extension", System.Net.HttpStatusCode.InternalServerError);
                    break;
            }
        }

        public void Terminate()
        {
            if (_httpRequestExtractor != null)
            {
                // Does nothing when no extractor was ever created. The field keeps its value, so
                // Restart still works after Terminate.
                _httpRequestExtractor.Terminate();
            }
        }

        private void StartNewHttpFileProcessor(HttpProcessorWebRequest httpReq)
        {
            // A new processor is created per request. Only GET and POST are forwarded; other
            // methods return without any call.
            HttpFileProcessor hfp = new HttpFileProcessor(this.CompasMonitoringGlobals);
            if (httpReq.Method == "GET")
            {
                hfp.ActivateGet(httpReq);
                return;
            }
            if (httpReq.Method == "POST")
            {
                hfp.ActivatePost(httpReq);
            }
        }

        public string GetRelativeAddress(string uri)
        {
            // Cuts the path at the first slash or space after the first dot, lowercases it, turns
            // slashes into backslashes and drops one leading backslash. For /Web/page.html
            // HTTP/1.1 the first dot is at 9, so the search starts at 10. The space at 14 comes
            // before the slash at 19, which gives web\page.html. With no dot the search starts at
            // 0.
            int l = uri.IndexOf(".") + 1;
            int m = uri.IndexOf("/", l);
            int n = uri.IndexOf(" ", l);
            int actual;

            if (m == -1 && n == -1)
                actual = uri.Length;
            else if (m == -1)
                actual = n;
            else if (n == -1)
                actual = m;
            else if (m < n)
                actual = m;
            else
                actual = n;

            String relPath = uri.Substring(0, actual).ToLower().Replace('/', '\\');
            if (relPath.Length > 0 && relPath[0] == '\\')
            {
                relPath = relPath.Substring(1, relPath.Length - 1);
            }

            return (string.Empty + relPath).Trim();
        }

        public static string GetFileExtension(string uri)
        {
            // l is one past the first dot, or 0 when there is none. The extension ends at the
            // earlier of the first slash after l (or, failing that, the first question mark) and
            // the first space; with neither, it runs to the end of the string.
            int l = uri.IndexOf(".") + 1;
            int m = uri.IndexOf("/", l);
            if (m < 0) m = uri.IndexOf("?", l);//if the parameters exist, then the file can end with a . character
            int n = uri.IndexOf(" ", l);
            int actual;

            if (m == -1 && n == -1)
                actual = uri.Length;
            else if (m == -1)
                actual = n;
            else if (n == -1)
                actual = m;
            else if (m < n)
                actual = m;
            else
                actual = n;

            // For /api there is no dot, so l is 0 and the slash at 0 ends the cut at once. The
            // result is the empty string that ProcessData accepts only for POST.
            return uri.Substring(l, actual - l).ToLower();
        }

    }
}
