/*
 * Builds the raw bytes of an HTTP/1.1 response. A caller sets the status, content type and one of
 * several content sources, and GetMemoryStream turns these into a header followed by the body.
 * Body sources are taken in a fixed order: a stream, then an existing memory stream, then a
 * string, StringBuilder or JSON-serialized object; a file is only measured here, not read. The
 * header is generated after the body so that Content-Length is known. It also carries
 * authentication challenges, the token cookie, caching and redirect lines taken from the
 * associated HttpReq.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using ZalmeMex.CustLibs.jsonCF;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.WebSrv
{
    public class ResponseHttp
    {
        public HttpStatusCode StatusCode;
        public string ContentType;

        /// <summary>
        /// Set only by GetMemoryStream, from the body or file length, and written into the
        /// Content-Length header.
        /// </summary>
        private int _contentLength;
        public int ContentLength { get { return _contentLength; } }

        /// <summary>
        /// Raw header lines, each already ending in CRLF, appended verbatim after the standard
        /// headers.
        /// </summary>
        public string ExtraHeader;
        /// <summary>
        /// Zero means no-cache. Any other value becomes a max-age, except for html files.
        /// </summary>
        public int ExpiresInXDays;

        public string ContentStr;
        
        public MemoryStream ContentMemoryStream;
        public Stream ContentStream;
        public StringBuilder ContentStrb;
        public Object ContentObject;
        public FileInfo ContentFileInfo;

        public bool Unprotected;
        public bool KeepAlive;
        readonly HttpReq _httpReq;

        public void AddExtraHeader(string name, string value)
        {
            // For example, ("X-A", "1") appends "X-A: 1\r\n". Repeated names are not merged.
            ExtraHeader += name + ": " + value + "\r\n";
        }

        public byte[] ContentBytes
        {
            set
            {
                // A null value closes and drops any existing body stream.
                if (value == null)
                {
                    if (ContentMemoryStream != null) ContentMemoryStream.Close();
                    ContentMemoryStream = null;
                    return;
                }
                // Leaves the stream positioned at its end; GetMemoryStream seeks back to 0 before
                // copying.
                ContentMemoryStream = new MemoryStream(value.Length);
                ContentMemoryStream.Write(value, 0, value.Length);
            }
        }

        public bool HasBeenProcessed
        {
            get
            {
                // A response counts as handled once it has any content, a status other than 200,
                // or a pending redirect.
                if (ResponseContentExists) return true;
                if (StatusCode != HttpStatusCode.OK) return true;
                if (_httpReq.NeedToAddLocation) return true;
                return false;
            }
        }

        public bool ResponseContentExists
        {
            get
            {
                if (ContentMemoryStream != null) return true;
                if (ContentStream != null) return true;
                if (ContentStr != null) return true;
                if (ContentStrb != null) return true;
                if (ContentObject != null) return true;
                if (ContentFileInfo != null) return true;
                return false;
            }
        }

        public bool UseChunked;
        /// <summary>
        /// Size threshold of 100 KiB (102,400 bytes), shared by all instances.
        /// </summary>
        public static uint ChunkIfSizeOver = 1024 * 100;

        /// <summary>
        /// Receives a body over 128 KiB that GetMemoryStream splits off. The returned stream then
        /// carries only the header, and this body has to be sent after it.
        /// </summary>
        public MemoryStream SecondaryMemoryStreamToSend;
        
        public ResponseHttp(HttpReq httpReq)
        {
            StatusCode = HttpStatusCode.OK;
            ContentType = "";
            ExtraHeader = "";
            
            _httpReq = httpReq;
        }

        void GenerateContentBytes()
        {
            // The first non-null source wins: ContentStr, then ContentStrb, then ContentObject
            // serialized to JSON, each encoded as UTF-8. A ContentFileInfo alone clears the memory
            // stream.
            if (ContentStr != null)
            {
                ContentBytes = Encoding.UTF8.GetBytes(ContentStr);
                return;
            }
            if (ContentStrb != null)
            {
                ContentBytes = Encoding.UTF8.GetBytes(ContentStrb.ToString());
                return;
            }
            if (ContentObject != null)
            {
                ContentBytes = Encoding.UTF8.GetBytes(JsonConverter.Serialize(ContentObject, true));
                return;
            }
            if (ContentFileInfo != null)
            {
                ContentBytes = null;
            }
        }

        byte[] GetHeaderBytes()
        {
            // Encodes the header as ASCII, and passes DigestOk as the stale flag of a digest
            // challenge.
            return Encoding.ASCII.GetBytes(GenerateHeader(_httpReq.DigestOk).ToString());
        }

        public static void CopyStream(Stream input, Stream output)
        {
            // Copies in 4 KiB blocks from the input's current position until Read returns 0.
            // Neither stream is rewound or closed.
            var buffer = new byte[4096];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        public MemoryStream GetMemoryStream()
        {
            if (ContentFileInfo == null) // no FileInfo
            {
                if (ContentStream != null)
                {
                    // A "zip" request wraps the stream in an archive named after the requested
                    // file; otherwise the stream is copied as is.
                    if (_httpReq.Compression == "zip")
                    {
                        var mem = CompressionHelper.GenerateZipFileOf(ContentStream, _httpReq.FileName);
                        ContentMemoryStream = mem;
                    }
                    else
                    {
                        ContentMemoryStream = new MemoryStream();
                        CopyStream(ContentStream, ContentMemoryStream);
                    }
                }
                if (ContentMemoryStream == null)
                {
                    GenerateContentBytes();
                    if (ContentMemoryStream == null)
                    {
                        // When there is no body and the status is 404 or 403, HttpErrors.Error is
                        // asked for error content and the string sources are converted again.
                        if (StatusCode == HttpStatusCode.NotFound || StatusCode == HttpStatusCode.Forbidden)
                        {
                            HttpErrors.Error(this, StatusCode.ToString());
                            GenerateContentBytes();
                        }
                    }
                }
                if (ContentMemoryStream != null)
                {
                    // The ContentStream check keeps a stream already zipped above from being
                    // zipped twice. The unzipped stream is closed once it is replaced.
                    if (_httpReq.Compression == "zip" && ContentStream == null)
                    {
                        var mem = CompressionHelper.GenerateZipFileOf(ContentMemoryStream, _httpReq.FileName);
                        ContentMemoryStream.Close();
                        ContentMemoryStream = mem;
                    }

                    _contentLength = (int)ContentMemoryStream.Length;
                    // Example: a 200,000-byte body sent over HTTP exceeds 131,072, so it moves to
                    // SecondaryMemoryStreamToSend. Content-Length still reports 200,000 because
                    // the length was taken first. Responses over MQTT keep the body inline.
                    if (!_httpReq.IsOverMqtt && _contentLength > 1024 * 128)
                    {
                        SecondaryMemoryStreamToSend = ContentMemoryStream;
                        ContentMemoryStream = null;
                    }
                }
            }
            else
            {
                // For a file, only the length is recorded, and the returned stream holds the
                // header alone.
                _contentLength = (int)ContentFileInfo.Length;
            }

            var headerBytes = GetHeaderBytes();
            // Sized exactly for the header plus any inline body. GetBuffer is read only up to
            // Length, since the buffer may be larger.
            var mms = new MemoryStream((int)(headerBytes.Length + (ContentMemoryStream == null ? 0L : ContentMemoryStream.Length)));
            mms.Write(headerBytes, 0, headerBytes.Length);
            if (ContentMemoryStream != null)
            {
                ContentMemoryStream.Seek(0, SeekOrigin.Begin);
                mms.Write(ContentMemoryStream.GetBuffer(), 0, (int)ContentMemoryStream.Length);
            }
            return mms;
        }


        StringBuilder GenerateHeader(bool addStaleTrue)
        {
            // An unset ContentType is derived from the request's file extension, defaulting to
            // JSON when there is none.
            if (ContentType == "")
            {
                if (_httpReq.FileNameExtension == "")
                    SetStdContentTypeFor("json");
                else
                    SetStdContentTypeFor(_httpReq.FileNameExtension);
            }

            // A redirect overrides whatever status was set, so it must be applied before the
            // status line is written.
            if (_httpReq.NeedToAddLocation)
                StatusCode = HttpStatusCode.Found;

            var header = new StringBuilder();
            header.Append("HTTP/1.1 " + (int)StatusCode + " " + StatusCode + " \r\n");

            if (KeepAlive)
                header.Append("Connection: Keep-Alive\r\n");
            else
                header.Append("Connection: close\r\n");


            // Challenges are added on 401 or 403, or when the client sent Authorization. In these
            // cases any mode other than basic, RADIUS-and-basic or digest throws.
            if (StatusCode == HttpStatusCode.Forbidden || StatusCode == HttpStatusCode.Unauthorized || _httpReq.Headers.ContainsKey("Authorization"))
            {
                switch (_httpReq.Auth)
                {
                    case WebAuthentication.AuthenticationMode.BasicAccess:
                    case WebAuthentication.AuthenticationMode.RadiusAndBasic:
                        // The basic challenge is sent only when no usable token is present. The
                        // text "undefined" counts as no token, matching the cookie value written
                        // below for rejected tokens.
                        if (String.IsNullOrEmpty(_httpReq.Token) || _httpReq.Token == "undefined")
                        {
                            header.Append("WWW-Authenticate: Basic realm=\"Compas\" \r\n");
                        }
                        break;

                    case WebAuthentication.AuthenticationMode.DigestAccess:
                        // The nonce is the cached current time in ticks, written as 16 hex digits,
                        // so it changes with the clock.
                        var nonce = TimeMgr.CachedNow.Ticks.ToString("x16");
                        if (addStaleTrue)
                            header.Append("WWW-Authenticate: Digest realm=\"Compas\",qop=\"auth,auth-int\",nonce=\"" + nonce + "\",opaque=\"5ccc069c403ebaf9f0171e9517f40e41\",stale=\"true\"\r\n");
                        else
                            header.Append("WWW-Authenticate: Digest realm=\"Compas\",qop=\"auth,auth-int\",nonce=\"" + nonce + "\",opaque=\"5ccc069c403ebaf9f0171e9517f40e41\"\r\n");
                        break;

                    default:
                        throw new Exception("Invalid Authenticator");
                }
            }
            header.Append("X-Frame-Options: SAMEORIGIN\r\n");

            if (!String.IsNullOrEmpty(_httpReq.Token))
            {
                // On 401 or 403 with an invalid token, the browser's cookie is overwritten with
                // "undefined". Otherwise the token is sent back to refresh the cookie.
                if ((StatusCode == HttpStatusCode.Forbidden || StatusCode == HttpStatusCode.Unauthorized) &&
                    !_httpReq.TokenIsValid)
                {
                    header.Append("Set-Cookie: GARDERA-TOKEN=undefined;path=/;HttpOnly\r\n");
                }
                else
                {
                    header.Append("Set-Cookie: GARDERA-TOKEN=" + _httpReq.Token + ";path=/;HttpOnly\r\n");
                }
            }

            // Example: ExpiresInXDays = 7 gives max-age=604800 seconds. Html is never given a
            // max-age.
            if (ExpiresInXDays != 0 && _httpReq.FileNameExtension != "html")
                header.Append("Cache-Control: max-age=" + (ExpiresInXDays * 3600 * 24) + "\r\n");
            else
                header.Append("Cache-Control: no-cache \r\n");

            header.Append("Server: Compas \r\n");

            if (_httpReq.NeedToAddLocation)
                header.Append("Location: ./" + _httpReq.Headers["url"] + "\r\n");

            // Content-Type is omitted for an empty body unless chunked transfer is used.
            if (_contentLength > 0 || UseChunked)
                header.Append("Content-Type: " + ContentType + " \r\n");

            if (UseChunked)
            {
                header.Append("Transfer-Encoding: chunked\r\n");
            }
            else
            {
                header.Append("Content-Length: " + _contentLength + " \r\n");
            }

            if (KeepAlive)
            {
                header.Append("Keep-Alive: timeout=5\r\n");
            }

            // Appended to the ExtraHeader field itself, so the line stays on the object after this
            // call.
            if (_httpReq.Compression == "zip" || _httpReq.FileNameExtension == "xls")
            {
                ExtraHeader += "Set-Cookie: fileDownload=true; path=/\r\n";
            }

            if (!String.IsNullOrEmpty(ExtraHeader))
                header.Append(ExtraHeader);

            header.Append("\r\n");

            return header;
        }

        public void SetStdContentTypeFor(string extension)
        {
            // Keeps the text from the first dot on: "report.xls" becomes ".xls", while "json" has
            // no dot and passes unchanged.
            var i = extension.IndexOf(".");
            if (i != -1)
            {
                extension = extension.Substring(i);
            }
            ContentType = MediaTypes.GetMimeTypeForFileExtension(extension);
        }
    }
}
