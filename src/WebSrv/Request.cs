/*
 * Parses raw HTTP request bytes. It finds the blank line that ends the headers and copies the
 * bytes after it into RequestDataBytes as the body. It then cuts the caller's list down to the
 * header bytes, decodes them as ASCII, and stores the request line and each header in a Hashtable.
 * Host plus url is then split into host, port, path, query, directory and file. Valid is false
 * when the input is empty, has no end of headers, or throws while parsing; an exception is logged
 * to the debug list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Monitoring;

namespace ZalmeMex.WebSrv
{
    public class Request
    {
        readonly Hashtable _headers;

        string _urlAbsolutePath;
        string _urlAbsoluteUri;
        string _urlHost;
        string _urlPort;
        string _urlDir;
        string _urlFile;
        string _urlAbsolutePathNoparam;
        string _urlParameters;
        public bool Valid = false;
        public string RequestString;

        /// <summary>
        /// Index of the first byte of the CR LF CR LF sequence that ends the headers.
        /// </summary>
        readonly int _indexEndHeaders = -1;

        readonly List<byte> _requestHeadersBytes;

        /// <summary>
        /// Stays null when the constructor returns before splitting off the body. Read it only when
        /// Valid is true.
        /// </summary>
        public readonly List<byte> RequestDataBytes;

        public byte[] endHeaderPattern= new byte[]{13,10,13,10};
        public byte[] backRn=new byte[]{13,10};

        public int GetRequestDataBytesIndexOf(byte[] find, int from)
        {
            return GetIndexOf(find, RequestDataBytes, from);
        }

        /// <summary>
        /// Returns the first index at or after from where every byte of find matches, or -1 if
        /// there is none. For "GET / HTTP/1.1\r\n\r\n" and the end-of-headers pattern it returns
        /// 14.
        /// </summary>
        public int GetIndexOf(byte[] find, List<byte> InList, int from)
        {
            for (int i = from; i <= InList.Count - find.Length; i++)
            {
                int j = 0;
                // The loop has no body. It stops at the first mismatch, so j reaching find.Length
                // means a full match.
                for (; j < find.Length && InList[i + j] == find[j]; j++);
                if (j == find.Length)
                    return i;
            }
            return -1;
        }

        public Request(List<byte> readbytes, CompasGlobals compasMonitoringGlobals)
        {
            _headers = new Hashtable();
            _urlAbsolutePath = "";
            _urlAbsoluteUri = "";
            _urlHost = "";
            _urlPort = "80";
            _urlDir = "";
            _urlFile = "";
            _urlAbsolutePathNoparam = "";
            _urlParameters = "";
            RequestString = "";
            try
            {
                // The caller's list is kept by reference, so the RemoveRange below shortens the
                // caller's own list.
                _requestHeadersBytes = readbytes;

                if (_requestHeadersBytes.Count == 0)
                {
                    Valid = false;
                    return;
                }

                _indexEndHeaders = GetIndexOf(endHeaderPattern, _requestHeadersBytes, 0);
                if (_indexEndHeaders == -1)
                {
                    Valid = false;
                    return;
                }

                Valid = true;


                // The 4 counts the terminator bytes. With 100 bytes and the terminator at 60, the
                // body is 36 bytes, starting at index 64.
                int RequestDataLength = _requestHeadersBytes.Count - _indexEndHeaders - 4;

                RequestDataBytes = new List<byte>(RequestDataLength);
                RequestDataBytes.Capacity += RequestDataLength;
                for (int i = 0; i < RequestDataLength; i++)
                    RequestDataBytes.Add(_requestHeadersBytes[_indexEndHeaders + 4 + i]);

                // Removes the terminator and the body, leaving only the header lines.
                _requestHeadersBytes.RemoveRange(_indexEndHeaders, _requestHeadersBytes.Count - _indexEndHeaders);

                // Bytes above 127 are decoded as '?'.
                string headersString = Encoding.ASCII.GetString(_requestHeadersBytes.ToArray(), 0, _indexEndHeaders);

                // Splitting on LF alone leaves a CR at the end of each line. Header values trim it
                // below.
                string[] lines = headersString.Split(new char[] { '\n' });

                // Without "HTTP" in the first line, no method or url is stored, and
                // DisectUriString gets only the host.
                if (lines[0].IndexOf("HTTP") > -1)
                {
                    string[] parameters = lines[0].Split(new char[] { ' ' });
                    // A request line with fewer than two space-separated parts throws here. The
                    // catch then marks the request invalid.
                    _headers.Add("method", parameters[0].ToUpper());
                    _headers.Add("url", parameters[1]);
                }

                for (int i = 1; i < lines.Length; i++)
                {
                    int index = lines[i].IndexOf(":");
                    if (index > -1)
                    {
                        // The header name is lowercased. The value starts two characters after the
                        // colon, which assumes one space. A header name seen twice makes Add
                        // throw, so the request becomes invalid.
                        _headers.Add(lines[i].Substring(0, index).ToLower(), lines[i].Substring(index + 2).TrimEnd(new char[] { '\r' }));
                    }
                }

                // For example, "myhost:8080" + "/dir/page.htm?x=1".
                DisectUriString(((string)Headers["host"]) + ((string)Headers["url"]));
            }
            catch(Exception ex)
            {
                compasMonitoringGlobals.Debug.AddToListExceptions(ex);
                Valid = false;
            }
        }

        /// <summary>
        /// Traced on "myhost:8080/dir/page.htm?x=1": host "myhost", port "8080", path
        /// "/dir/page.htm?x=1". If the first slash is at index 0 or absent, host and path keep
        /// their earlier values, so the path stays "".
        /// </summary>
        string GrabHost(string uriString)
        {
            _urlAbsoluteUri = uriString;
            //remove http:// if present
            int intIndexOfHttp = uriString.IndexOf("http://", 0);
            if (intIndexOfHttp >= 0)
                uriString = uriString.Substring(intIndexOfHttp + 7, uriString.Length - (intIndexOfHttp + 7));
            
            //grab host
            int intIndexOfSlash = uriString.IndexOf("/");
            if(intIndexOfSlash > 0)
            {
                _urlHost = uriString.Substring(0, intIndexOfSlash);
                _urlAbsolutePath = uriString.Substring(intIndexOfSlash);
                int ind = _urlHost.IndexOf(":");
                if (ind > 0)
                {
                    _urlPort = _urlHost.Substring(ind+1);
                    _urlHost = _urlHost.Substring(0, ind);
                }
            }

            // Equals the full path until DisectUriString removes the query.
            _urlAbsolutePathNoparam = _urlAbsolutePath;
            
            return _urlAbsolutePath;
        }


        void DisectUriString(string uriString)
        {
            uriString = GrabHost(uriString);
            if (uriString.Length > 0)
            {
                // A path with no dot after index 0 is treated as a directory. "/dir?x=1" gives
                // parameters "x=1" and "/dir/".
                if (uriString.IndexOf(".") < 1)
                {
                    string[] splitPath = uriString.Split(new char[] { '?' });
                    if (splitPath.Length == 2)
                        _urlParameters = splitPath[1];
                    uriString = splitPath[0];
                    _urlAbsolutePathNoparam = splitPath[0];
                    if(!uriString.EndsWith("/"))
                        uriString += "/";
                }
                else if (uriString.IndexOf(".") > 0)
                {
                    string[] splitUri = uriString.Split(new char[] { '?' });
                    _urlParameters = "";
                    if (splitUri.Length > 1)
                    {
                        if (splitUri.Length == 2)
                            _urlParameters = splitUri[1];
                    }

                    uriString = splitUri[0];
                    _urlAbsolutePathNoparam = splitUri[0];

                    // "/dir/page.htm" gives 5 here, so the file is "page.htm".
                    int localIndex = uriString.LastIndexOf("/") + 1;

                    if (localIndex != -1)
                        _urlFile = uriString.Substring(localIndex);
                    else
                        _urlFile = "";

                    // Cuts the file name, leaving "/dir/".
                    uriString = uriString.Remove(uriString.LastIndexOf("/") + 1, _urlFile.Length);
                }
                try
                {
                    if (!uriString.Equals("") && uriString.IndexOf("/") != -1 && uriString.Length>1)
                    {
                        // For "/dir/", first slash 0 and last slash 4 give Substring(1, 3) =
                        // "dir". For "/a/b/" it gives "a/b". A path that does not start with '/'
                        // can throw, which leaves _urlDir empty.
                        _urlDir = uriString.Substring(uriString.IndexOf("/") + 1,uriString.LastIndexOf("/") -1);
                    }
                    else
                    {
                        _urlDir = "";
                    }
                }
                catch (Exception) { }
            }
        }

        public string DataUtf8
        {
            get { return Encoding.UTF8.GetString(RequestDataBytes.ToArray(), 0, RequestDataBytes.Count); }
        }

        /// <summary>
        /// Copies count bytes starting at start. A range past the body makes the List indexer
        /// throw.
        /// </summary>
        public byte[] GetPartOfRequestDataBytesFrom(int start, int count)
        {
            byte[] Buf = new byte[count];
            for (int i = 0; i < count; i++)
                Buf[i] = RequestDataBytes[start + i];
            return Buf;
        }


#region INTERNALS

        /// <summary>
        /// The keys are lowercase header names plus "method" and "url" from the request line.
        /// </summary>
        public Hashtable Headers { get { return _headers;} }

        public string UrlAbsolutePath { get { return _urlAbsolutePath; } }

        public string UrlAbsolutePathNoParam { get { return _urlAbsolutePathNoparam; } }

        public string UrlAbsoluteUri { get { return _urlAbsoluteUri; } }

        public string UrlParameters { get { return _urlParameters; } }

        public string UrlHost { get { return _urlHost; } }

        public string UrlDir { get { return _urlDir; } }

        public string UrlFile { get { return _urlFile; } }


#endregion
    }
}
