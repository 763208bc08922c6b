/*
 * Exposes a web service with one web method, published under the message name HelloWorld, that
 * takes no input, touches no state and returns a fixed greeting.
 */
using System.Web.Services;
using ZalmeMex.Monitoring;



namespace ZalmeMex.Features.WebSrv
{
	//====================================================================================================
	public class MonitoringWs
	//====================================================================================================
	{
		#region Methods

		//================================================================================================
		[WebMethod(MessageName = "HelloWorld")]
		//================================================================================================
		public string HelloWorld()
		{
			// The reply is constant, so a matching response only shows the service was reached and
			// answered.
			return "Hello World !";
		}

		#endregion
	}
}
