using System;
using System.Net;

namespace ZalmeMex.WebSrv.SoapModule
{
    /// <summary>
    /// Answers a request to the web service (an .asmx address): the WSDL (GET x.asmx?wsdl), a web
    /// method called by HTTP GET (x.asmx/Method?a=1) or POST (form data), or a SOAP request (POST
    /// with a SOAPAction header and an envelope).
    /// </summary>
    public class SoapProcessor
    {
        private readonly WebServer _webServer;

        public SoapProcessor(WebServer webServer)
        {
            _webServer = webServer;
        }

        /// <summary>
        /// HTTP GET: the method and its parameters come from the address.
        /// </summary>
        public void ActivateGET(HttpProcessorWebRequest httpReq)
        {
            try
            {
                SoapDetails sd = new SoapDetails();
                string methodName = sd.GetMethodClassFromStream(httpReq);
                SoapDetails.RequestedParam reqParam = sd.GetParametersFromStream(httpReq);
                sd.RequestDetails(ref reqParam, httpReq, methodName);
                SendResponse(httpReq, sd.ResponseString);
            }
            catch (Exception e)
            {
                SendError(httpReq, e);
            }
        }

        /// <summary>
        /// HTTP POST: a SOAP envelope when the request has a SOAPAction header, else form data
        /// (a=1&amp;b=2) for the method named in the address.
        /// </summary>
        public void ActivatePOST(HttpProcessorWebRequest httpReq)
        {
            try
            {
                SoapDetails sd = new SoapDetails();
                if (httpReq.IsSoapAction)
                {
                    string soapMessage = sd.DissectPost(httpReq.MyRequest.DataUtf8);
                    string method;
                    string[] parameterNames;
                    string[] parameterValues;
                    SoapPacketExtractor spe = new SoapPacketExtractor();
                    spe.ProcessSoapPacket(soapMessage, out method, out parameterNames, out parameterValues);
                    sd.IsSoapPacket = true;
                    sd.RequestSoapDetails(method, parameterNames, parameterValues, sd.GetWebServicesFileLocation(httpReq), httpReq);
                }
                else
                {
                    string methodName = sd.GetMethodClassFromStream(httpReq);
                    string data = httpReq.MyRequest.DataUtf8.Trim();
                    string[] pairs = data == "" ? new string[0] : data.Split('&');
                    string[] names = new string[pairs.Length];
                    string[] values = new string[pairs.Length];
                    for (int i = 0; i < pairs.Length; i++)
                    {
                        int equalsAt = pairs[i].IndexOf('=');
                        names[i] = equalsAt < 0 ? pairs[i] : pairs[i].Substring(0, equalsAt);
                        values[i] = equalsAt < 0 ? "" : System.Web.HttpUtility.UrlDecode(pairs[i].Substring(equalsAt + 1));
                    }
                    sd.RequestSoapDetails(methodName, names, values, sd.GetWebServicesFileLocation(httpReq), httpReq);
                }
                SendResponse(httpReq, sd.ResponseString);
            }
            catch (Exception e)
            {
                SendError(httpReq, e);
            }
        }

        private static void SendResponse(HttpProcessorWebRequest httpReq, string content)
        {
            HttpProcessorWebResponse response = httpReq.GetResponse();
            response.StatusCode = HttpStatusCode.OK;
            response.StatusDescription = "OK";
            response.ContentType = httpReq.MimeType;
            response.SendToClient(content, httpReq.WorkingSocketManager, httpReq.DigestOk);
        }

        private void SendError(HttpProcessorWebRequest httpReq, Exception e)
        {
            _webServer.CompasMonitoringGlobals.Debug.AddToListExceptions(e);
            httpReq.SendErrorPage("Web service request failed", System.Net.HttpStatusCode.InternalServerError);
        }
    }
}
