using System.Net;

namespace ZalmeMex.WebSrv
{
    /// <summary>
    /// Error pages of the web server: each one is sent at once on the request's socket, with its
    /// status code. The page is the one of Features/WebSrv/HttpErrors, written on the request's
    /// HttpProcessorWebResponse instead of a ResponseHttp.
    /// </summary>
    public static class HttpErrors
    {
        private static string Page(string message)
        {
            return string.Concat(
                "<html>",
                "<head>",
                "<title>Compas Web Server</title>",
                "<STYLE>",
                "body",
                "{",
                "background-color:#003399;",
                "color:White;",
                "font-family:Verdana;",
                "}",
                "A",
                "{",
                "text-decoration:none;",
                "color:White;",
                "}",
                "A:hover",
                "{",
                "text-decoration:underline;",
                "color:White;",
                "}",
                "</STYLE>",
                "</head>",
                "<body>",
                "<center>",
                "<p>", message, "<br/></p>",
                "<FONT size=\"1\">Compas Web Server</FONT></p>",
                "<p><a href ='index.html'>Click Here to go to Default Page<a></p>",
                "</center>",
                "</body>",
                "</html>");
        }

        /// <summary>
        /// Sends an error page with the given status code.
        /// </summary>
        public static void Error(ref HttpProcessorWebRequest httpReq, string message, HttpStatusCode statusCode)
        {
            HttpProcessorWebResponse response = httpReq.GetResponse();
            response.StatusCode = statusCode;
            response.StatusDescription = message;
            response.ContentType = "text/html; charset=utf-8";
            response.SendToClient(Page(message), httpReq.WorkingSocketManager, httpReq.DigestOk);
        }

        /// <summary>
        /// Sends an error page with the status 500 (Internal Server Error).
        /// </summary>
        public static void InternalServerError(ref HttpProcessorWebRequest httpReq, string message)
        {
            Error(ref httpReq, message, HttpStatusCode.InternalServerError);
        }
    }
}
