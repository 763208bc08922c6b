using System;
using System.Collections;
using System.Net;

namespace ZalmeMex.WebSrv
{
    public class InfoForResponseGeneration
    {
        public Hashtable Hash;
        public HttpStatusCode HttpStatus;

        public bool formatIsXls;

        public string Lang
        {
            get
            {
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
            get { return Hash.Contains("help") && Hash["help"].ToString() == "true"; }
        }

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
            Hash = new Hashtable();
            HttpStatus = HttpStatusCode.OK;
            AskedFile = "";
            AskedFileWithPath = "";
        }
    }
}
