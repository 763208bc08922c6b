/*
 * Holds the per-connection state for receiving one HTTP request and producing its response. Bytes
 * read into Buffer are fed to ProcessReceivedBytes. It gathers ASCII header text until the
 * end-of-header pattern appears and decodes it into HttpReq. It then counts body bytes against
 * Content-Length and streams them to a post parser, while ReceivedComplete and RemainingBytes
 * report progress. Once the request is complete, GetResponseHttp builds the response.
 * ResetForKeepAlive clears the state so the same object and socket can read the next request, and
 * Dispose completes the parser and closes the response streams.
 */
using System;
using System.Net.Sockets;
using System.Text;
using ZalmeMex.Collections;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Features.WebSrv
{
    public sealed class StateObjectHttpRequest : IDisposable
    {
        public readonly WebServer WebServer;

        private readonly HttpRequestProcessor _httpRequestProcessor;
        private IPostParser _parser;

        /// <summary>
        /// Default 2 KB receive buffer; SetBufferSize and ResetForKeepAlive allocate a new array at
        /// the current size.
        /// </summary>
        private int _bufferSize = 2*1024;
        public Byte[] Buffer;

        private StringBuilder sbHeaders = new StringBuilder();
        public HttpReq HttpReq;
        private bool _headerDecoded;
        /// <summary>
        /// -1 means the header is not decoded yet or no body is expected; IndexContent counts body
        /// bytes received so far and stays -1 until a body is expected.
        /// </summary>
        private int _contentLength = -1;
        public int IndexContent = -1;

        private CompasSocket _compasSocket;

        public StateObjectHttpRequest(WebServer webServer, HttpRequestProcessor httpRequestProcessor)
        {
            WebServer = webServer;
            _httpRequestProcessor = httpRequestProcessor;
            Buffer = new Byte[_bufferSize];
            HttpReq = new HttpReq(webServer);
        }

        /// <summary>
        /// Starts a fresh request on the same connection: the client IP is carried over to the new
        /// HttpReq, every flag and counter returns to its initial value, and the parser is dropped
        /// without Complete being called.
        /// </summary>
        public void ResetForKeepAlive()
        {
            CompasSocket.ReuseCounter++;
            Buffer = new Byte[_bufferSize];
            HttpReq = new HttpReq(WebServer)
            {
                IpAddress = HttpReq.IpAddress
            };
            _headerDecoded = false;
            _contentLength = -1;
            IndexContent = - 1;
            sbHeaders = new StringBuilder();
            _parser = null;
        }

        private WebServer LinkedWebServer
        {
            get { return _httpRequestProcessor.WebServer; }
        }

        /// <summary>
        /// Records the request on the server, then asks the processor for a response while
        /// BusyProcessing is set. An exception is logged and yields null, and BusyProcessing is
        /// cleared in both cases.
        /// </summary>
        public ResponseHttp GetResponseHttp()
        {
            ResponseHttp response = null;
            try
            {
                LinkedWebServer.UpdateOnNewRequest(HttpReq.IpAddress, HttpReq.AuthLogin);
                CompasSocket.BusyProcessing = true;
                response = _httpRequestProcessor.GetResponse(HttpReq);
            }
            catch (Exception ex)
            {
                WebServer.Logger.Exception(ex);
            }
            CompasSocket.BusyProcessing = false;
            return response;
        }

        public CompasSocket CompasSocket
        {
            get { return _compasSocket; }
            set { _compasSocket = value; }
        }

        public int BufferSize
        {
            get { return _bufferSize; }
        }

        /// <summary>
        /// Replaces Buffer with a new array, so bytes held in the old one are no longer reachable
        /// through it.
        /// </summary>
        public void SetBufferSize(int size)
        {
            _bufferSize = size;
            Buffer = new byte[_bufferSize];
        }

        /// <summary>
        /// True once the header is decoded and either no body is expected (length 0 or -1) or the
        /// count of received body bytes equals Content-Length; for example, a length of 500 with
        /// IndexContent at 500 is complete.
        /// </summary>
        public bool ReceivedComplete
        {
            get
            {
                if (!_headerDecoded)
                {
                    return false; //state: I'm still receiving header
                }
                if (_contentLength <= 0) return true;
                if (_contentLength == IndexContent) return true;
                return false;
            }
        }

        /// <summary>
        /// -1 until the header is decoded; after that, Content-Length minus the bytes received, for
        /// example 500 - 200 = 300.
        /// </summary>
        public int RemainingBytes
        {
            get
            {
                if (!_headerDecoded) return -1;
                return _contentLength - IndexContent;
            }
        }

        public void ProcessReceivedBytes(int byteRead)
        {
            // Each call refreshes the socket's last-activity time.
            CompasSocket.ResetLastCom();
            if (!_headerDecoded)
            {
                //check if buffer contains EndHeaderPattern
                int indexEndHeader = Buffer.GetIndexOf(HttpReq.EndHeaderPattern, 0);

                // Without the pattern, the whole read is appended as header text and the next read
                // continues the search.
                if (indexEndHeader != -1)
                {
                    //index is at the beginning of the pattern, increase index to point to the end
                    indexEndHeader += 4;
                    //decode header
                    sbHeaders.Append(Encoding.ASCII.GetString(Buffer, 0, indexEndHeader));
                    // Header text from earlier reads plus this read, up to the end of the
                    // terminator, is decoded as one string.
                    HttpReq.DecodeHttpRequestHeader(sbHeaders.ToString());
                    _headerDecoded = true;
                    _contentLength = HttpReq.ContentSize;

                    // With no matching route the body is not read: the length is set to -1, so
                    // ReceivedComplete becomes true at once.
                    if (HttpReq.Route == null)
                    {
                        _contentLength = -1;
                        return;
                    }

                    // Only a positive length leads to the size check, the content array and the
                    // parser. A body larger than UseDiskOverByteSize gets an array of just that
                    // size.
                    if (_contentLength > 0)
                    {
                        //check contentLength
                        if (_contentLength > WebServer.MaxContentSize)
                        {
                            WebServer.Logger.Error("Invalid Web Request - content-length too large (>" + WebServer.MaxContentSize + "bytes)");
                            throw new Exception("Content too big");
                        }

                        if (_contentLength > WebServer.UseDiskOverByteSize)
                        {
                            HttpReq.ContentArray = new Byte[WebServer.UseDiskOverByteSize];                            
                        }
                        else
                        {
                            HttpReq.ContentArray = new Byte[_contentLength];                                                        
                        }
                        _parser = HttpReq.GetPostParser(WebServer.CompasGlobals);                        
                        // Body bytes that came in the same read after the header are copied into
                        // ContentArray and written to the parser; for example, 2048 bytes read
                        // with the header ending at 300 gives IndexContent 1748.
                        if (byteRead > indexEndHeader)
                        {
                            //add the bytes to the content
                            IndexContent = byteRead - indexEndHeader;
                            Array.Copy(Buffer, indexEndHeader, HttpReq.ContentArray, 0, IndexContent);
                            if (_parser != null)
                            {
                                _parser.Write(Buffer,indexEndHeader,IndexContent);    
                            }
                            // If the whole body came with the header, the parser is completed at
                            // once.
                            if (ReceivedComplete && _parser != null) _parser.Complete();
                        }
                        else
                        {
                            IndexContent = 0;
                        }
                    }
                }
                else
                {
                    //store in buffer
                    sbHeaders.Append(Encoding.ASCII.GetString(Buffer, 0, byteRead));
                }

                // Checked after each header read: more than 2048 characters of gathered header
                // text ends the request with an exception.
                if (sbHeaders.Length > 2 * 1024)
                {
                    //headers too big
                    throw new Exception("Header too big");
                }

            }
            else //Header decoded
            {
                // Rejects a read that would take the body past Content-Length; for example, with a
                // length of 1000 and 900 received, a 150-byte read throws.
                if (byteRead > _contentLength - IndexContent)
                {
                    WebServer.Logger.Error("Invalid Web Request - content-length do not match");
                    throw new Exception("Content Size does not match");                    
                }
                IndexContent += byteRead;
                // The parser gets the first byteRead bytes of ContentArray and is completed once
                // the count reaches Content-Length.
                if (_parser != null) _parser.Write(HttpReq.ContentArray,0,byteRead);
                if (ReceivedComplete && _parser != null) _parser.Complete();
            }
        }

        /// <summary>
        /// Completes and drops the parser, then has HttpReq clean up uploaded data; any exception
        /// is logged and not rethrown.
        /// </summary>
        public void CancelTempFile()
        {
            try
            {
                if (_parser != null) _parser.Complete();
                _parser = null;
                HttpReq.CleanupUploaded();                
            }
            catch (Exception ex2)
            {
                WebServer.Logger.Error(ex2.Message);
            }
        }

        #region IDisposable
        
        /// <summary>
        /// Completes a parser that is still set, then closes and clears the response's memory
        /// streams and its string builder.
        /// </summary>
        public void Dispose()
        {
            if (_parser != null)
            {
                _parser.Complete();
            }
            if (HttpReq.TheResponse != null)
            {
                if (HttpReq.TheResponse.ContentMemoryStream != null)
                {
                    HttpReq.TheResponse.ContentMemoryStream.Close();
                    HttpReq.TheResponse.ContentMemoryStream = null;
                }
                if (HttpReq.TheResponse.SecondaryMemoryStreamToSend != null)
                {
                    HttpReq.TheResponse.SecondaryMemoryStreamToSend.Close();
                    HttpReq.TheResponse.SecondaryMemoryStreamToSend = null;
                }
                HttpReq.TheResponse.ContentStrb = null;
            }
        }

        #endregion
    }
}
