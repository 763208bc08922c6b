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
