using System;
using System.Collections;
using System.Net;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.WebSrv
{
    /// <summary>
    /// Data of one web request used to build its response. The query parameters sit in Hash and are
    /// read by the properties below, with a default when a key is missing.
    /// </summary>
    public class InfoForResponseGeneration
    {
        public Hashtable Hash;
        public HttpStatusCode HttpStatus;

        public bool formatIsXls;

        public string Lang
        {
            get
            {
                // English when no ?lang= is given. The value is taken as is, case included.
                string val = "EN";
                if (Hash.Contains("lang"))
                    val = Hash["lang"].ToString();
                return val;
            }
        }

        /// <summary>
        /// The page mode asked by ?mode= (config, rename ...), or "" (as RequestInfo.Mode of the Features version).
        /// </summary>
        public string Mode
        {
            get { return Hash.Contains("mode") ? Hash["mode"].ToString() : ""; }
        }

        /// <summary>
        /// The page asked by ?page=, or "" (as RequestInfo.Page of the Features version).
        /// </summary>
        public string Page
        {
            get { return Hash.Contains("page") ? Hash["page"].ToString() : ""; }
        }

        /// <summary>
        /// The subpage asked by ?subpage=, or "" (as RequestInfo.SubPage of the Features version).
        /// </summary>
        public string SubPage
        {
            get { return Hash.Contains("subpage") ? Hash["subpage"].ToString() : ""; }
        }

        /// <summary>
        /// The view asked by ?view=, or "" (as RequestInfo.View of the Features version).
        /// </summary>
        public string View
        {
            // This uses a cast rather than ToString, as do Group, Subgroup and EquPath, so a value
            // under these keys must be a string or the cast throws.
            get { return Hash.Contains("view") ? (string)Hash["view"] : ""; }
        }

        /// <summary>
        /// The view asked, among InternalStr.IntStrViews: the dashboard on the site page when none
        /// is asked, Unknown when the name is none of them (as RequestInfo.EquView of the Features
        /// version).
        /// </summary>
        public InternalStr EquView
        {
            get
            {
                var view = View;
                // Only the site page falls back to the dashboard. An empty view on any other page
                // goes through the list like any name.
                if (String.IsNullOrEmpty(view) && Page == "site")
                {
                    return InternalStr.IntStrViews.Dashboard;
                }
                foreach (var iv in InternalStr.IntStrViews.List)
                {
                    if (iv.Str == view)
                    {
                        return iv;
                    }
                }
                return InternalStr.IntStrViews.Unknown;
            }
        }

        /// <summary>
        /// True when the file asked holds "config", or ?mode=config is asked (as RequestInfo.ConfigMode
        /// of the Features version).
        /// </summary>
        public bool ConfigMode
        {
            // This is an ordinal substring test, so any file name containing "config" counts.
            // AskedFile must not be null.
            get { return AskedFile.IndexOf("config", StringComparison.Ordinal) != -1 || Mode == "config"; }
        }

        /// <summary>
        /// The group asked by ?group=, or "" (as RequestInfo.Group of the Features version).
        /// </summary>
        public string Group
        {
            get { return Hash.Contains("group") ? (string)Hash["group"] : ""; }
        }

        /// <summary>
        /// The subgroup asked by ?subgroup=, or "" (as RequestInfo.Subgroup of the Features version).
        /// </summary>
        public string Subgroup
        {
            get { return Hash.Contains("subgroup") ? (string)Hash["subgroup"] : ""; }
        }

        /// <summary>
        /// True when ?help=true is asked (as RequestInfo.Help of the Features version).
        /// </summary>
        public bool Help
        {
            // Only the exact lowercase "true" turns help on.
            get { return Hash.Contains("help") && Hash["help"].ToString() == "true"; }
        }

        private InfoFilteringElem _infoFilteringElem;
        /// <summary>
        /// The element filters of this request, made on first use (as RequestInfo.InfoFilteringElem
        /// of the Features version).
        /// </summary>
        public InfoFilteringElem InfoFilteringElem
        {
            // Later calls return the same instance, even if Hash changes afterwards.
            get { return _infoFilteringElem ?? (_infoFilteringElem = new InfoFilteringElem(this)); }
        }

        private InfoFilteringEqu _infoFilteringEqu;
        /// <summary>
        /// The equipment filters of this request, made on first use (as RequestInfo.InfoFilteringEqu
        /// of the Features version).
        /// </summary>
        public InfoFilteringEqu InfoFilteringEqu
        {
            get { return _infoFilteringEqu ?? (_infoFilteringEqu = new InfoFilteringEqu(this)); }
        }

        /// <summary>
        /// The path of the equipment asked by ?equPath=, or "" (as RequestInfo.EquPath of the Features
        /// version).
        /// </summary>
        public string EquPath
        {
            get { return Hash.Contains("equPath") ? (string)Hash["equPath"] : ""; }
        }

        /// <summary>
        /// True when ?fullscreen is asked, whatever its value (as RequestInfo.FullScreen of the Features
        /// version).
        /// </summary>
        public bool FullScreen
        {
            get { return Hash.Contains("fullscreen"); }
        }

        /// <summary>
        /// The login of the user the request authenticated, or "" (as RequestInfo.Login of the Features
        /// version).
        /// </summary>
        public string Login = "";

        public string AskedFile;
        public string AskedFileWithPath;
        int _authID;
        public int AuthID
        {
            set { _authID = value; }
            get { return _authID; }
        }

        public InfoForResponseGeneration()
        {
            // AskedFile starts as "" so ConfigMode works before a file is set. The status defaults
            // to 200 OK.
            Hash = new Hashtable();
            HttpStatus = HttpStatusCode.OK;
            AskedFile = "";
            AskedFileWithPath = "";
        }
    }
}
