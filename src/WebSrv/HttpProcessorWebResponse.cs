/*
 * Builds an HTTP response header, joins it with the body and writes both to a client socket. It
 * adds a Basic or Digest authentication challenge depending on the global authentication mode.
 * SendToClient sets ContentLength from the encoded body before it builds the header, so the
 * content headers match the bytes actually sent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ZalmeMex.Authentication;
using System.Text;

namespace ZalmeMex.WebSrv
{
    public class HttpProcessorWebResponse
    {
        public HttpStatusCode StatusCode;
        public string StatusDescription;
        public string ContentType;
        public int ContentLength;
        public string ContentEncoding;

        /// <summary>
        /// Every header line ends with a space before CRLF, and a final empty CRLF ends the header.
        /// </summary>
        private string GenerateHeader(bool addStaleTrue)
        {
            string header;

            if (Authenticator.TheAuthenticationMode == Authenticator.AuthenticationMode.BasicAccess)
            {
                header = "HTTP/1.1 " + (int)StatusCode + " " + StatusDescription + " \r\n" +
                         "WWW-Authenticate: Basic realm=\"Compas\" " + "\r\n" +
                         "Expires: Mon, 26 Jul 1997 05:00:00 GMT \r\n" +
                         "Server: Compas \r\n";
            }
            else
            {
                // Work out what the nonce is locally then give it to the generator.
                // This is only used in response to the request for user id and pwd.
                string toBeEncrypted;
                // The nonce is the local clock's tick count written as 16 hex digits, so it
                // changes on every call.
                long i = DateTime.Now.Ticks;
                toBeEncrypted = i.ToString("x16");

                header = "HTTP/1.1 " + (int)StatusCode + " " + StatusDescription + " \r\n";

                // In Digest authentication, stale="true" tells the client that only the nonce was
                // rejected, so it can retry with the new nonce without asking the user again.
                if (addStaleTrue == true)
                {
                    header = header + "WWW-Authenticate: Digest realm=\"Compas\",qop=\"auth,auth-int\"," + "nonce=\"" + toBeEncrypted + "\"" +
                    ",opaque=\"5ccc069c403ebaf9f0171e9517f40e41\",stale=\"true\"" + "\r\n";
                }
                else
                {
                    header = header + "WWW-Authenticate: Digest realm=\"Compas\",qop=\"auth,auth-int\"," + "nonce=\"" + toBeEncrypted + "\"" +
                    ",opaque=\"5ccc069c403ebaf9f0171e9517f40e41\"" + "\r\n";
                }


                // An Expires date in the past marks the response as already expired, so clients do
                // not cache it.
                header = header + "Expires: Mon, 26 Jul 1997 05:00:00 GMT \r\n";
                header = header + "Server: Compas \r\n";
            }

            // The content headers are added only for a non-empty body; ContentLength must already
            // be set by the caller.
            if (ContentLength > 0)
            {
                header = header + "Content-Type: " + ContentType + " \r\n";
                header = header + "Content-Length: " + ContentLength + " \r\n";
                header = header + "Content-Encoding: " + ContentEncoding + " \r\n";      

            }
            header += "\r\n";
            return header;
        }

        public void SendToClient(string sendData, SocketManager aSocketManager, bool addStaleTrue)
        {
            try
            {
                // The length is counted in UTF-8 bytes, not characters; for example, "é" counts as
                // 2.
                byte[] encodedBody = Encoding.UTF8.GetBytes(sendData);
                ContentLength = encodedBody.Length;
                byte[] encodedHeader = Encoding.UTF8.GetBytes(GenerateHeader(addStaleTrue));
                SendData(encodedHeader, encodedBody, aSocketManager);
            }
            catch
            {

            }

        }

        /// <summary>
        /// Unlike the string overload, this one has no catch of its own, so errors from building
        /// the header reach the caller.
        /// </summary>
        public void SendToClient(byte[] sendData, SocketManager aSocketManager, bool addStaleTrue)
        {
            ContentLength = sendData.Length;
            byte[] encodedHeader = Encoding.UTF8.GetBytes(GenerateHeader(addStaleTrue));
            SendData(encodedHeader, sendData, aSocketManager);
        }

        private void SendData(byte[] headerData, byte[] sendData, SocketManager aSocketManager)
        {
            try
            {
                // When the socket is not connected, nothing is sent and no error is raised.
                if (aSocketManager.WorkingSocket.Connected)
                {
                    // Copy the data to be sent into a larger array (speed)
                    var databytes = new byte[headerData.Length + sendData.Length];
                    headerData.CopyTo(databytes, 0);
                    sendData.CopyTo(databytes, headerData.Length);
                    // Header and body go out in a single Send call.
                    aSocketManager.WorkingSocket.Send(databytes);
                }
            }
            catch
            {
                // An exception is thrown here when the client browser (IE) aborts an attempt to get a
                // a .css file or an image. It doesn't appear to cause a problem to catch the exception and
                // ignore it, so do that !
                GC.KeepAlive(aSocketManager);
            }

        }

        /// <summary>
        /// The defaults give a 200 OK HTML response in UTF-8 with an empty Content-Encoding.
        /// </summary>
        public HttpProcessorWebResponse()
        {
            StatusDescription = "OK";
            StatusCode = HttpStatusCode.OK;
            ContentType = "text/html; charset=utf-8";
            ContentEncoding = "";
        }

    }

}
