using System.Text;

namespace ZalmeMex.WebSrv
{
    /// <summary>
    /// The sockets of the web server as the threads report shows them: the port it listens on.
    /// </summary>
    public class CompasSockets
    {
        private readonly WebServer _webServer;

        public CompasSockets(WebServer webServer)
        {
            _webServer = webServer;
        }

        public void AppendDebugInfo(StringBuilder strB)
        {
            strB.Append("Web Server listening on port " + _webServer.Port + "\r\n");
        }
    }
}
