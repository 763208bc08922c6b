#region Using Directives
using ZalmeMex.Can;
using ZalmeMex.Monitoring;
using System.Web;
using System.Web.Services;
#endregion

namespace ZalmeMex.WebSrv
{
    /// <summary>
    /// Interface for compas monitoring web service.
    /// </summary>
    public class MonitoringWs 
    {
        /// <summary>
        /// Returns a fixed greeting.
        /// </summary>
        [WebMethod(MessageName = "HelloWorld")]
        public string HelloWorld()
        {
            // Found by ClassExtractor through its WebMethod attribute; MessageName is copied into
            // the method catalogue.
            return "Hello World !";
        }
    }
}
