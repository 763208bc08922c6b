/*
 * Wraps HttpWebRequest so that GET and POST calls return a SimpleHttpReponse instead of throwing.
 * Each public builder creates a request for one URL and sets its timeout, method, content headers,
 * proxy and keep-alive. It then adds any credentials or token header and hands the request to
 * ProcessHttpGetRequest or ProcessHttpPostRequest. Those two methods send the request and read the
 * body as UTF-8 text on a success status. They turn WebException and other failures into a status
 * code and WebExceptionStatus on the result, so callers check StatusCode rather than catching
 * exceptions.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace ZalmeMex.Helpers
{
    /// <summary>
    /// Simple class that returns the response for a commannd included the HttpStatusCode
    /// </summary>
    public class SimpleHttpReponse
    {

        /// <summary>
        /// Stays ServiceUnavailable when a WebException carries no response and is not a timeout,
        /// for example a name resolution failure; the process methods overwrite it in every other
        /// case they handle.
        /// </summary>
        public HttpStatusCode StatusCode = HttpStatusCode.ServiceUnavailable;
        /// <summary>
        /// Keeps the enum's zero value, Success, when no exception occurred; otherwise it is copied
        /// from the caught WebException, or set to ConnectFailure for any other exception.
        /// </summary>
        public WebExceptionStatus ExceptionStatus;
        /// <summary>
        /// Body text read as UTF-8. It stays null when the status is not one the process method
        /// reads (only OK for GET, OK or Accepted for POST), and is an empty string when the
        /// response had no stream.
        /// </summary>
        public string Response;

        public Exception Ex;

        /// <summary>
        /// Builds a result carrying the given text as its body without sending any request; the
        /// other fields keep their initial values.
        /// </summary>
        public static SimpleHttpReponse GetFakeOk(string resp)
        {
            return new SimpleHttpReponse() { Response = resp };
        }
    }


    /// <summary>
    /// Helper static class to do simple HTTP GET/POST requests to server.
    /// Do not require any 3rd party library.
    /// </summary>
    public static class WebRequestSimple
    {
        /// <summary>
        /// Assigned to each request's Proxy; a null proxy makes HttpWebRequest connect directly
        /// instead of going through the system proxy.
        /// </summary>
        public static readonly WebProxy NoProxy = null;

        #region Public Methods
        /// <summary>
        /// Process the web request and return SimpleHttpReponse
        /// </summary>
        public static SimpleHttpReponse ProcessHttpGetRequest(HttpWebRequest myReq)
        {
            SimpleHttpReponse retval = new SimpleHttpReponse();

            try
            {
                // GetResponse throws WebException for error statuses such as 404 or 500, so only
                // statuses that complete normally reach this block, and of those only OK has its
                // body read.
                using (var httpResponse = (HttpWebResponse)myReq.GetResponse())
                {
                    retval.StatusCode = httpResponse.StatusCode;
                    if (retval.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream responseStream = httpResponse.GetResponseStream())
                        {
                            if (responseStream != null)
                            {
                                using (StreamReader stream = new StreamReader(responseStream, Encoding.UTF8))
                                {
                                    string resultyResult = stream.ReadToEnd();
                                    responseStream.Close();
                                    retval.Response = resultyResult;
                                }
                            }
                            else
                                retval.Response = "";
                        }
                    }
                    httpResponse.Close();
                }
            }
            catch (WebException exceptionQ)
            {
                // ExceptionStatus tells transport failures such as Timeout or ConnectFailure apart
                // from ProtocolError, where the server did answer but with an error status.
                retval.ExceptionStatus = exceptionQ.Status;

                if (exceptionQ.Response != null)
                {
                    // An error reply such as 404 still carries a response; its status code becomes
                    // the result's, and the response is closed to release the connection, ignoring
                    // any error raised while closing.
                    retval.StatusCode = ((HttpWebResponse)exceptionQ.Response).StatusCode;
                    try
                    {
                        exceptionQ.Response.Close();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Without a response only a timeout is mapped, to RequestTimeout (408); any
                    // other transport failure leaves StatusCode at ServiceUnavailable.
                    if (retval.ExceptionStatus == WebExceptionStatus.Timeout)
                        retval.StatusCode = HttpStatusCode.RequestTimeout;
                }
            }
            catch (Exception)
            {
                // Any non-web failure is reported as a connect failure with RequestTimeout, so
                // these fields alone cannot separate it from a real connection failure.
                retval.ExceptionStatus = WebExceptionStatus.ConnectFailure;
                retval.StatusCode = HttpStatusCode.RequestTimeout;
            }
            finally
            {
                // Ends the request on every path, success or failure, after the response has been
                // disposed.
                myReq.Abort();
            }
            return retval;
        }

        /// <summary>
        /// A NetworkCredential is sent by HttpWebRequest in answer to the server's authentication
        /// challenge, not with the first request.
        /// </summary>
        public static SimpleHttpReponse GetJsonSimple(string url, string login, string password,  int timeoutMs)
        {
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.ContentType = "application/json";
            myReq.Accept = "application/json";
            myReq.Method = "GET";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;
            myReq.Credentials = new NetworkCredential(login, password);

            return ProcessHttpGetRequest(myReq);
        }


        /// <summary>
        /// Same request as the credentialed overload, but sent anonymously.
        /// </summary>
        public static SimpleHttpReponse GetJsonSimple(string url,  int timeoutMs)
        {
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.ContentType = "application/json";
            myReq.Accept = "application/json";
            myReq.Method = "GET";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;
            return ProcessHttpGetRequest(myReq);
        }


        /// <summary>
        /// XML counterpart of GetJsonSimple(url, timeoutMs); only the ContentType and Accept
        /// headers differ.
        /// </summary>
        public static SimpleHttpReponse GetXmlSimple(string url,  int timeoutMs)
        {
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.ContentType = "application/xml";
            myReq.Accept = "application/xml";
            myReq.Method = "GET";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;
            return ProcessHttpGetRequest(myReq);
        }

        /// <summary>
        /// A CredentialCache lets the caller supply different credentials per URI prefix and
        /// authentication scheme, and the request uses the one that matches.
        /// </summary>
        public static SimpleHttpReponse GetJsonSimpleWithCredentials(string url, int timeoutMs, CredentialCache cache)
        {
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.ContentType = "application/json";
            myReq.Accept = "application/json";
            myReq.Method = "GET";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;
            myReq.Credentials = cache;

            return ProcessHttpGetRequest(myReq);
        }

        public static SimpleHttpReponse GetSimpleBasicAuth(string url, string login, string password, int timeoutMs)
        {
            var myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.Method = "GET";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;
            myReq.Accept = "*/*";
            if (!string.IsNullOrEmpty(login))
            {
                string auth = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(login + ":" + password));
                myReq.Headers.Add("Authorization", "Basic " + auth);
            }
            return ProcessHttpGetRequest(myReq);
        }

        /// <summary>
        /// The token header is added only for a non-empty token; otherwise the GET is sent without
        /// it.
        /// </summary>
        public static SimpleHttpReponse GetJsonSimpleWithGarderaToken(string url, string garderaToken, int timeoutMs)
        {
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.ContentType = "application/json";
            myReq.Accept = "application/json";
            myReq.Method = "GET";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;
            if (!string.IsNullOrEmpty(garderaToken))
                myReq.Headers.Add("GARDERA_TOKEN", garderaToken);
            return ProcessHttpGetRequest(myReq);
        }

        /// <summary>
        /// Sends the bytes unchanged as application/octet-stream. A null array fails inside
        /// ProcessHttpPostRequest and is reported there as ConnectFailure.
        /// </summary>
        public static SimpleHttpReponse PostRawBody(string url, byte[] data, int timeoutMs)
        {
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.ContentType = "application/octet-stream";
            myReq.Accept = "application/json";
            myReq.Method = "POST";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;

            return ProcessHttpPostRequest(myReq, data);
        }



        /// <summary>
        /// Convenience overload with no credentials and a 3000 ms timeout.
        /// </summary>
        public static SimpleHttpReponse PostJsonSimple(string url, string content)
        {
            return PostJsonSimple(url, content, null, 3000);
        }


        /// <summary>
        /// Writes the whole body and closes the request stream before GetResponse is called,
        /// because the body must be complete before the reply is awaited. Failures on either step
        /// go to the same catch blocks.
        /// </summary>
        public static SimpleHttpReponse ProcessHttpPostRequest(HttpWebRequest myReq, byte[] bytes)
        {
            SimpleHttpReponse retval = new SimpleHttpReponse();

            try
            {
                // GetRequestStream opens the connection, so name resolution and connect failures
                // can already surface here as WebException.
                using (Stream postStream = myReq.GetRequestStream())
                {
                    postStream.Write(bytes, 0, bytes.Length);
                    postStream.Flush();
                    postStream.Close();
                }
                using (var httpResponse = (HttpWebResponse)myReq.GetResponse())
                {
                    retval.StatusCode = httpResponse.StatusCode;
                    // Unlike the GET path, 202 Accepted also has its body read.
                    if (retval.StatusCode == HttpStatusCode.OK || retval.StatusCode == HttpStatusCode.Accepted)
                    {
                        using (Stream responseStream = httpResponse.GetResponseStream())
                        {
                            if (responseStream != null)
                            {
                                using (StreamReader stream = new StreamReader(responseStream, Encoding.UTF8))
                                {
                                    string resultyResult = stream.ReadToEnd();
                                    retval.Response = resultyResult;
                                }
                            }
                            else
                                retval.Response = "";
                        }
                    }
                    httpResponse.Close();
                }
            }
            catch (WebException exceptionQ)
            {
                // Same mapping as the GET path: a server error status is copied from the response,
                // and a timeout without a response becomes RequestTimeout.
                retval.ExceptionStatus = exceptionQ.Status;

                if (exceptionQ.Response != null)
                {
                    retval.StatusCode = ((HttpWebResponse)exceptionQ.Response).StatusCode;
                    try
                    {
                        exceptionQ.Response.Close();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    if (retval.ExceptionStatus == WebExceptionStatus.Timeout)
                        retval.StatusCode = HttpStatusCode.RequestTimeout;
                }
                // Abort is called only on the failure paths here, and any error it raises is
                // swallowed so that the result is still returned.
                try
                {
                    myReq.Abort();
                }
                catch(Exception ex)
                {
                    GC.KeepAlive(ex);
                }
            }
            catch
            {
                // Non-web failures, including a null body array, are reported as ConnectFailure
                // with RequestTimeout.
                retval.ExceptionStatus = WebExceptionStatus.ConnectFailure;
                retval.StatusCode = HttpStatusCode.RequestTimeout;
                try
                {
                    myReq.Abort();
                }
                catch
                {
                }
            }

            return retval;
        }

        /// <summary>
        /// Encodes content as UTF-8 and sets ContentLength to the byte count, not the character
        /// count: "a=é" is 3 characters but 4 bytes. A null content makes GetBytes throw
        /// ArgumentNullException here, before any request is sent and outside the error handling.
        /// </summary>
        public static SimpleHttpReponse PostFormUrlEncodedSimple(string url, string content, AuthInfo authInfo, int timeoutMs)
        {
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.ContentType = "application/x-www-form-urlencoded";
            myReq.Method = "POST";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;
            // With authInfo null the request is anonymous; otherwise Login and Password become a
            // NetworkCredential.
            if (authInfo != null)
            {
                myReq.Credentials = new NetworkCredential(authInfo.Login, authInfo.Password);
            }
            byte[] sentData = Encoding.UTF8.GetBytes(content);
            myReq.ContentLength = sentData.Length;
            return ProcessHttpPostRequest(myReq, sentData);
        }

        /// <summary>
        /// JSON counterpart of PostFormUrlEncodedSimple, with the same encoding, length and
        /// credential handling plus an Accept header for JSON replies.
        /// </summary>
        public static SimpleHttpReponse PostJsonSimple(string url, string content, AuthInfo authInfo, int timeoutMs)
        {
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.ContentType = "application/json";
            myReq.Accept = "application/json";
            myReq.Method = "POST";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;
            if (authInfo != null)
            {
                myReq.Credentials = new NetworkCredential(authInfo.Login, authInfo.Password);
            }
            byte[] sentData = Encoding.UTF8.GetBytes(content);
            myReq.ContentLength = sentData.Length;
            return ProcessHttpPostRequest(myReq, sentData);
        }

        /// <summary>
        /// The token header is added only for a non-empty token; body encoding and length match
        /// PostJsonSimple.
        /// </summary>
        public static SimpleHttpReponse PostJsonSimpleGarderaToken(string url, string content, string garderaToken, int timeoutMs)
        {
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(url);
            myReq.Timeout = timeoutMs;
            myReq.ContentType = "application/json";
            myReq.Accept = "application/json";
            myReq.Method = "POST";
            myReq.Proxy = NoProxy;
            myReq.KeepAlive = false;
            if (!string.IsNullOrEmpty(garderaToken))
                myReq.Headers.Add("GARDERA_TOKEN", garderaToken);

            byte[] sentData = Encoding.UTF8.GetBytes(content);
            myReq.ContentLength = sentData.Length;
            return ProcessHttpPostRequest(myReq, sentData);
        }

        /// <summary>
        /// Plain holder for a login and password, which the POST builders turn into a
        /// NetworkCredential.
        /// </summary>
        public class AuthInfo
        {
            public string Login;
            public string Password;
            public AuthInfo(string log, string pass)
            {
                Login = log;
                Password = pass;
            }
        }


        #endregion Public Methods
    }
}
