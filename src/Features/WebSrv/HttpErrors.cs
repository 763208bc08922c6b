/*
 * Builds the HTML pages the web server sends for errors, for logout and for moving a client to
 * HTTPS. Each public method writes a whole page into ResponseHttp.ContentStr and sets the HTML
 * content type. Some methods also set the status code. All pages share one inline style and the
 * Body template, whose {0} string.Format fills with the caller's text.
 */
using System.Net;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Features.WebSrv
{
    public static class HttpErrors
    {
        /// <summary>
        /// Returns a format template, not finished HTML: {0} is the message slot. The default page
        /// path is spliced in before formatting, so a path containing { or } would make
        /// string.Format throw.
        /// </summary>
        private static string Body()
        {
            return string.Concat("<body>",
                "<center>",
                "<p>{0}<br/></p>",
                "<FONT size=\"1\">Compas Web Server</FONT></p>",
                "<p><a href ='", WebServer.DefaultPageForPlatform, "'>Click Here to go to Default Page<a></p>",
                "</center>",
                "</body>",
                "</html>");
        }

        public static string RedirectHttpsScript(uint httpsPort)
        {
            return string.Concat("<script type=\"text/javascript\">\r\n"
                + "    if (window.location.protocol == \"http:\") {\r\n"
                + " window.location = \"https://\" + window.location.hostname +':",
                httpsPort, "'"
                + "+ window.location.pathname + window.location.search;\r\n"
                + "    }\r\n"
                + "</script>");
        }

        public static void RedirectToHttps(ResponseHttp resp, string message, uint port)
        {
            // The redirect script sits between head and body, so it runs while the page loads; a
            // client without scripting sees only the message.
            resp.ContentStr = string.Concat(
                "<html>",
                "<head>",
                "<title>Example Vendor - Compas Web Server</title>",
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
                "IMG",
                "{",
                "border:none;",
                "}",
                "</STYLE>",
                "</head>",
                RedirectHttpsScript(port),
                string.Format(Body(), message));
            resp.SetStdContentTypeFor("html");
            // The status is 503, not a redirect code, so the move to https relies on the script
            // alone.
            resp.StatusCode = HttpStatusCode.ServiceUnavailable;
        }

        /// <summary>
        /// StatusCode is left untouched, so the response keeps whatever code the caller set before.
        /// </summary>
        public static void Error(ResponseHttp resp, string message)
        {
            resp.ContentStr = string.Concat(
                "<html>",
                "<head>",
                "<title>Example Vendor - Compas Web Server</title>",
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
                "IMG",
                "{",
                "border:none;",
                "}",
                "</STYLE>",
                "</head>",
                string.Format(Body(), message));
            resp.SetStdContentTypeFor("html");
        }

        /// <summary>
        /// Same page as Error, but it also marks the response 503.
        /// </summary>
        public static void ErrorServiceUnavailable(ResponseHttp resp, string message)
        {
            resp.ContentStr = string.Concat(
                "<html>",
                "<head>",
                "<title>Example Vendor - Compas Web Server</title>",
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
                "IMG",
                "{",
                "border:none;",
                "}",
                "</STYLE>",
                "</head>",
                string.Format(Body(), message));
            resp.SetStdContentTypeFor("html");
            resp.StatusCode = HttpStatusCode.ServiceUnavailable;
        }

        /// <summary>
        /// serverErrorDesc becomes the shown text and serverErrorCode the status, so the caller
        /// picks the code.
        /// </summary>
        public static void Logout(ResponseHttp resp, string serverErrorDesc, HttpStatusCode serverErrorCode)
        {
            resp.ContentStr = string.Concat(
                "<html>",
                "<head>",
                "<title>Example Vendor - Compas Web Server</title>",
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
                "IMG",
                "{",
                "border:none;",
                "}",
                "</STYLE>",
                "</head>",
                string.Format(Body(), serverErrorDesc));
            resp.SetStdContentTypeFor("html");
            resp.StatusCode = serverErrorCode;
        }

        /// <summary>
        /// Like Error, this sets no status; the code already on the response goes out with the
        /// page.
        /// </summary>
        public static void InternalServerError(ResponseHttp resp, string message)
        {
            resp.ContentStr = string.Concat(
                "<html>",
                "<head>",
                "<title>Example Vendor - Compas Web Server</title>",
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
                "IMG",
                "{",
                "border:none;",
                "}",
                "</STYLE>",
                "</head>",
                string.Format(Body(), message));
            resp.SetStdContentTypeFor("html");
        }
    }
}
