/*
 * Parses one raw HTTP request held in a byte array into a header table, a body byte array and
 * several URL parts. The constructor finds the CR LF CR LF that ends the header block and copies
 * every byte after it into ContentArray. It decodes the header bytes as ASCII and stores the
 * request line's method and url plus each "name: value" line in a Hashtable. It then joins the
 * host and url headers and passes them through DisectUriString, which calls GrabHost first;
 * together they fill the path, parameter, file and directory fields behind the read-only
 * properties. Any exception during parsing is logged through the monitoring globals and leaves
 * Valid false.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// Holds the parsed request; the URL fields start empty and only change when DisectUriString
    /// runs, either from the byte-array constructor or from the public overload.
    /// </summary>
    public class Request
    {
        /// <summary>
        /// Keys are "method", "url" and the lower-cased header names. Hashtable.Add throws on a key
        /// that is already present, so a request with the same header twice ends in the
        /// constructor's catch with Valid false.
        /// </summary>
        private readonly Hashtable _headers;
        private string _urlAbsolutePath;
        private string _urlAbsoluteUri;
        private string _urlHost;
        private string _urlDir;
        private string _urlFile;
        private string _urlAbsolutePathNoparam;
        private string _urlParameters;
        /// <summary>
        /// Set to empty by both constructors and assigned nowhere else in this class.
        /// </summary>
        public string IpAddress;
        /// <summary>
        /// Stays false after the parameterless constructor, after empty input and when no header
        /// terminator is found. It is set true before header parsing and reset to false if that
        /// parsing throws.
        /// </summary>
        public bool Valid;
        /// <summary>
        /// Null unless the constructor found a header terminator, so DataUtf8 and
        /// GetPartOfRequestDataBytesFrom throw in the other cases.
        /// </summary>
        public byte[] ContentArray;
        /// <summary>
        /// CR LF CR LF, the blank line that separates the header block from the body.
        /// </summary>
        public readonly byte[] EndHeaderPattern;
        public readonly byte[] BackRn;

        /// <summary>
        /// Searches the body only, starting at from, by passing ContentArray to
        /// StateObjectHttpRequest.GetIndexOf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetRequestDataBytesIndexOf(byte[] find, int from)
        {
            return StateObjectHttpRequest.GetIndexOf(find, ContentArray, from);
        }


        /// <summary>
        /// Plain byte-by-byte search that returns the first index at or after from where every byte
        /// of find matches, or -1 if there is none. stop keeps i + j inside inList; for example, a
        /// 4-byte pattern in 10 bytes is tried only at positions 0 to 6. An empty find matches at
        /// from whenever from &lt;= stop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetIndexOf(byte[] find, byte[] inList, int from)
        {
            var find_length = find.Length;
            var stop = inList.Length - find_length;

            for (var i = from; i <= stop; i++)
            {
                int j;
                // The loop has no body; j ends as the number of leading bytes that matched.
                for (j = 0; j < find_length && (inList[i + j] == find[j]); j++)
                {
                }
                if (j == find_length)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Leaves Valid false, ContentArray null and the header table empty, so a caller has to
        /// fill them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Request()
        {
            _headers = new Hashtable();
            _urlAbsolutePath = "";
            _urlAbsoluteUri = "";
            _urlHost = "";
            _urlDir = "";
            _urlFile = "";
            _urlAbsolutePathNoparam = "";
            _urlParameters = "";
            IpAddress = "";
            EndHeaderPattern = new byte[] {0x0D, 0x0A, 0x0D, 0x0A};
            BackRn = new byte[] {0x0D, 0x0A};
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Request(byte[] readbytes, CompasGlobals compasMonitoringGlobals)
        {
            _headers = new Hashtable();
            _urlAbsolutePath = "";
            _urlAbsoluteUri = "";
            _urlHost = "";
            _urlDir = "";
            _urlFile = "";
            _urlAbsolutePathNoparam = "";
            _urlParameters = "";
            IpAddress = "";
            EndHeaderPattern = new byte[] { 0x0D, 0x0A, 0x0D, 0x0A };
            BackRn = new byte[] { 0x0D, 0x0A };

            try
            {
                // Returns before Valid is touched, so empty input gives an invalid request without
                // an exception being logged.
                if (readbytes.Length == 0)
                {
                    return;
                }

                var headerEndIndex = GetIndexOf(EndHeaderPattern, readbytes, 0);
                if (headerEndIndex == -1)
                {
                    Valid = false;
                    return;
                }

                // Valid is set here, before parsing, so a later failure must reach the catch to
                // clear it.
                Valid = true;

                // Split the request data header from the rest of the data
                var lenContent = readbytes.Length - headerEndIndex - 4;

                // Body length is total minus header minus the 4 terminator bytes. For example, 100
                // bytes with the terminator at 60 gives a body at offsets 64 to 99, which is 36
                // bytes. A request that ends right at the terminator gets an empty array, not
                // null.
                ContentArray = new byte[lenContent];
                Array.Copy(readbytes, headerEndIndex + 4, ContentArray, 0, lenContent);


                // Decodes only the bytes before the terminator. Splitting on LF leaves a trailing
                // CR on each line, which the header loop trims.
                var strHeader = Encoding.ASCII.GetString(readbytes, 0, headerEndIndex);

                /////////////////////////////
                //Seperating the header text
                /////////////////////////////


                var arrHeaderLines = strHeader.Split('\x0A');

                //Add the request line to the headers
                if (arrHeaderLines[0].IndexOf("HTTP", StringComparison.Ordinal) > -1)
                {
                    //Split the request line into its bits and add them to the headers
                    var strStatusLine = arrHeaderLines[0].Split(' ');

                    // A request line with fewer than two space-separated parts throws here and
                    // ends in the catch. If the first line has no "HTTP", method and url are never
                    // added, and the url lookup used later returns null, which concatenates as
                    // empty.
                    _headers.Add("method", strStatusLine[0].ToUpper());
                    _headers.Add("url", strStatusLine[1]);
                }

                //Skip the first line, it is the request line
                for (var i = 1; i < arrHeaderLines.Length; i++)
                {
                    //Split the headers into key value pairs
                    var pos = arrHeaderLines[i].IndexOf(":", StringComparison.Ordinal);
                    // Lines with no colon, such as the request line if it were reached, are
                    // skipped.
                    if (pos <= -1)
                    {
                        continue;
                    }

                    var key = arrHeaderLines[i].Substring(0, pos).ToLower();
                    // Skips the colon and exactly one following character. For example, "Host:
                    // a.b:8080\r" gives the key "host" and the value "a.b:8080". A line that ends
                    // right after its colon makes Substring throw.
                    var value = arrHeaderLines[i].Substring(pos + 2).TrimEnd('\x0D'); //Note:this does not affect character '\x20' aka <SPACE>
                    _headers.Add(key, value);
                }

                //Disect the URL into its bits and add to the hash headers
                DisectUriString((string)Headers["host"] + (string)Headers["url"]);

            }
            catch (Exception exc)
            {
                // Fields that were filled before the failure keep their values.
                compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(exc);

                Valid = false;

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GrabHost(string uriString)
        {

            _urlAbsoluteUri = uriString;
            var pos1 = uriString.IndexOf("http://", 0, StringComparison.Ordinal);
            if (pos1 >= 0)
            {
                uriString = uriString.Substring(pos1 + 7, uriString.Length - (pos1 + 7));
            }
            //Strip out the host name
            if ((pos1 = uriString.IndexOf("/", StringComparison.Ordinal)) > 0)
            {
                _urlHost = uriString.Substring(0, pos1);
                _urlAbsolutePath = uriString.Substring(pos1);

                //Now strip out the port number if it exists
                if ((pos1 = _urlHost.IndexOf(":", StringComparison.Ordinal)) > 0)
                {
                    _urlHost = _urlHost.Substring(0, pos1);
                }
            }
            // The path is first copied whole; DisectUriString later removes the query part.
            _urlAbsolutePathNoparam = _urlAbsolutePath;
            return _urlAbsolutePath;
        }

        /// <summary>
        /// Parses again from the current host and url entries, so changes a caller makes through
        /// Headers take effect. _urlFile is only overwritten when the new path contains a dot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisectUriString()
        {
            DisectUriString((string)Headers["host"] + (string)Headers["url"]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisectUriString(string uriString)
        {
            uriString = GrabHost(uriString);
            // An empty path leaves the parameter, file and directory fields unchanged.
            if (uriString.Length <= 0) return;

            var re = new string[2];
            // A path with no dot is treated as a directory. For example, "/dir?x=1" gives the
            // parameters "x=1" and the path "/dir", which the next step makes "/dir/". With more
            // than one '?', the parameters become empty.
            if (uriString.IndexOf(".", StringComparison.Ordinal) < 1)
            {
                //Remove any parameters in the url of a directory
                re = uriString.Split('?');
                _urlParameters = re.Length == 2 ? re[1] : "";
                uriString = re[0];
                _urlAbsolutePathNoparam = re[0];
            }
            if (uriString.IndexOf(".", StringComparison.Ordinal) < 1 && !uriString.EndsWith("/"))
            {
                //Make sure path ends in a /
                uriString += "/";
            }

            //Get the file name if there is one
            if (uriString.IndexOf(".", StringComparison.Ordinal) > 0)
            {
                //Remove any parameters in the url before getting filename
                re = uriString.Split('?');
                // Parameters are reset first, so a path with no '?' or with several '?' ends with
                // empty parameters.
                _urlParameters = "";
                if (re.Length > 1)
                {
                    if (re.Length == 2)
                    {
                        _urlParameters = re[1];
                    }
                }

                uriString = re[0];
                _urlAbsolutePathNoparam = re[0];

                //Strip off the file name
                var pos = uriString.LastIndexOf("/", StringComparison.Ordinal) + 1;
                // pos is the index just past the last '/'. For example, "/dir/page.htm" gives pos
                // 5, the file "page.htm", and leaves "/dir/" after the Remove.
                _urlFile = pos != -1 ? uriString.Substring(pos) : "";
                uriString = uriString.Remove(uriString.LastIndexOf("/", StringComparison.Ordinal) + 1,
                                                    _urlFile.Length);
            }

            //The remainder is a directory listing so grab it and work it backwards
            //until there is no more path
            try
            {
                //url stub
                if (!uriString.Equals("") && uriString.IndexOf("/", StringComparison.Ordinal) != -1 && uriString.Length > 1)
                {
                    // This relies on the path starting with '/' at index 0. For example, for
                    // "/dir/sub/" the first '/' is at 0 and the last at 8, so Substring(1, 7)
                    // gives "dir/sub", with no leading or trailing slash. For "/" the Length > 1
                    // test selects the empty branch.
                    _urlDir = uriString.Substring(uriString.IndexOf("/", StringComparison.Ordinal) + 1, uriString.LastIndexOf("/", StringComparison.Ordinal) - 1);
                }
                else
                {
                    _urlDir = "";
                }

            }
            catch (Exception)
            {
                // ignored
            }

        }

        /// <summary>
        /// Decodes the whole body again on every read.
        /// </summary>
        public string DataUtf8
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Encoding.UTF8.GetString(ContentArray, 0, ContentArray.Length); }
        }

        /// <summary>
        /// Array.Copy throws when start + count goes past the end of the body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] GetPartOfRequestDataBytesFrom(int start, int count)
        {
            var ret = new byte[count];
            Array.Copy(ContentArray, start, ret, 0, count);
            return ret;
        }

        /// <summary>
        /// Returns the live table, not a copy, so edits are seen by DisectUriString().
        /// </summary>
        public Hashtable Headers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _headers; }
        }

        /// <summary>
        /// Still includes any "?query" part.
        /// </summary>
        public string UrlAbsolutePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _urlAbsolutePath; }
        }
        public string UrlAbsolutePathNoParam
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _urlAbsolutePathNoparam; }
        }

        public string UrlParameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _urlParameters; }
        }

        /// <summary>
        /// Directory path with no leading or trailing slash, such as "dir/sub".
        /// </summary>
        public string UrlDir
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _urlDir; }
        }

        public string UrlFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _urlFile; }
        }
    }
}
