/*
 * Builds the HTTP response for one parsed request by running checks in a fixed order: HTTPS
 * redirect, flash-access block, root redirect, route matching, static file lookup for GET, the
 * authentication fallback, a retry without a leading custom folder, and finally 404. It fills and
 * returns the request's own TheResponse object instead of creating a new one, so each step sees
 * what earlier steps wrote into it.
 */
using System.Net;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Features.WebSrv
{
	public class HttpRequestProcessor
	{
		#region private members

		/// <summary>
		/// compas globals
		/// </summary>
		private readonly CompasGlobals _compasMonitoringGlobals;

		/// <summary>
		/// web server
		/// </summary>
		public WebServer WebServer { get; private set; }

		#endregion

		#region constructor

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="compasMonitoringGlobals"></param>
		/// <param name="webServer"></param>
		public HttpRequestProcessor(CompasGlobals compasMonitoringGlobals, WebServer webServer)
		{
			_compasMonitoringGlobals = compasMonitoringGlobals;

			WebServer = webServer;
		}

		#endregion

		#region Process

		/// <summary>
		/// Get http response
		/// </summary>
		/// <param name="httpReq"></param>
		/// <returns></returns>
		public ResponseHttp GetResponse(HttpReq httpReq)
		{
			if (!httpReq.IsOverMqtt && _compasMonitoringGlobals.Webserver.EntRedirectHttps.Value && 
				_compasMonitoringGlobals.HttpsServer.WebHttpsPort.Value != 0 && httpReq.IpAddress != "127.0.0.1")
			{
				HttpErrors.RedirectToHttps(httpReq.TheResponse, "Http Website disabled. Please use https", _compasMonitoringGlobals.HttpsServer.WebHttpsPort.Value);
				return httpReq.TheResponse;
			}

			if (_compasMonitoringGlobals.FileMgr.DisableFlashUsageForNow)
			{
				HttpErrors.ErrorServiceUnavailable(httpReq.TheResponse, "Website disabled to avoid flash memory access, please refresh later. This status occurs during OS upgrade process.");
				return httpReq.TheResponse;
			}

			// Root redirection via InternalValue
			if (httpReq.Path == WebServer.DefaultPage && !string.IsNullOrEmpty(WebServer.RedirectLocation.Value))
			{
				httpReq.TheResponse.StatusCode = System.Net.HttpStatusCode.Found;
				httpReq.TheResponse.AddExtraHeader("Location", WebServer.RedirectLocation.Value);
				return httpReq.TheResponse;
			}

			var httpRequestFound = false;

			// An empty or "/" path skips both route and file lookup, so httpRequestFound stays
			// false and the request reaches the authentication check below.
			if (httpReq.Path != "" && httpReq.Path != "/")
			{
				// Unauthenticated root
				_compasMonitoringGlobals.ContentMgr.ProcessIfAnyHttpRouteMatch(httpReq);

				if (!httpReq.TheResponse.HasBeenProcessed)
				{
					if (httpReq.Method == HttpMethod.Get)
					{
						_compasMonitoringGlobals.FileMgr.ProcessFileRequest(httpReq, 0);
					}
				}
				else
				{
					httpRequestFound = true;
				}
			}

			// A file response flagged Unprotected lets an anonymous request through as the
			// unprotected user, so the block below does not replace it with a login response.
			if (!httpRequestFound && httpReq.User == null && httpReq.TheResponse.Unprotected)
			{
				httpReq.User = AuthenticationMgr.UserUnprotected;
			}

			// Because && binds tighter than ||, this reads as (nothing found and no user) or a
			// status already set to Unauthorized; either case clears the content before
			// redirecting or logging out.
			if (!httpRequestFound && httpReq.User == null || httpReq.TheResponse.StatusCode == HttpStatusCode.Unauthorized)
			{

				// Unauthenticated resource : we need to log 
				httpReq.TheResponse.ContentBytes = null;
				httpReq.TheResponse.ContentStr = string.Empty;

				// Redirection
				if (WebServer.WebAuthentication.TheAuthenticationMode == WebAuthentication.AuthenticationMode.Token)
				{
					httpReq.Redirect("login.html");
				}
				else
				{
					HttpErrors.Logout(httpReq.TheResponse, "Unauthorized", HttpStatusCode.Unauthorized);
				}
			}

			// Retry with custom files (XXX-94)
			if (!httpReq.TheResponse.ResponseContentExists && httpReq.DirectorySplit.Length > 0)
			{
				if ((httpReq.DirectorySplit[0] == "custom" || httpReq.DirectorySplit[0] == "custom2"))
				{
					// RetryCounter caps this at two recursive calls; Replace removes every
					// occurrence of the folder name followed by "/", e.g. "custom/index.html"
					// becomes "index.html".
					if (httpReq.RetryCounter < 2)
					{
						httpReq.RetryCounter++;

						httpReq.ModifyRequestedFile(httpReq.Path.Replace(httpReq.DirectorySplit[0] + "/", ""));

						return GetResponse(httpReq);
					}
				}
			}

			// Whichever branch ran above, a response still not marked as processed is returned as
			// 404.
			if (!httpReq.TheResponse.HasBeenProcessed)
			{
				httpReq.TheResponse.StatusCode = HttpStatusCode.NotFound;
			}

			return httpReq.TheResponse;
		}

		#endregion
	}
}
