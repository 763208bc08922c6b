/*
 * Runs the host's HTTPS endpoint: a port setting and a minimum TLS version setting, plus admin web
 * routes to upload a PEM certificate, to upload a private key on its own, and to delete the
 * certificate. CheckState opens or closes the firewall port and asks the platform to bind HTTPS
 * with whichever *.pem file sits in the user certificate folder. Setting changes and route actions
 * both go through OnChangeHttps, which reconfigures on a separate thread after a two-second pause.
 * A key uploaded alone is kept as key-pem.tmp and merged into the next certificate that arrives
 * without one.
 */
using ZalmeMex.Entry;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Threads;
using ZalmeMex.Monitoring;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ZalmeMex.Features.WebSrv
{
	public partial class HttpsServer : CompasFeature, IGenerateContent
	{
		/// <summary>
		/// Default is DefaultHttpsPort (0), and InitFeature skips startup while the value is 0.
		/// </summary>
		public EntUintCfWithOnChange WebHttpsPort;

		readonly CompasGlobals _compasGlobals;

		/// <summary>
		/// Labels for each TlsVersion, passed to EntTlsMinVersion as its choices.
		/// </summary>
		public static Dictionary<TlsVersion, IStrPtr> DicoTlsVersion = new Dictionary<TlsVersion, IStrPtr>()
		{
			{TlsVersion.SSLv2, InternalStr.New("SSL 2") },
			{TlsVersion.SSLv3, InternalStr.New("SSL 3") },
			{TlsVersion.TLS_1_0, InternalStr.New("TLS 1.0") },
			{TlsVersion.TLS_1_1, InternalStr.New("TLS 1.1") },
			{TlsVersion.TLS_1_2, InternalStr.New("TLS 1.2") },
		};

		public EntStringEnumCf<TlsVersion> EntTlsMinVersion;

		/// <summary>
		/// True only when the last SetHttps call succeeded outside a forced stop; OnHttpPortChange
		/// restarts only when it is set.
		/// </summary>
		bool _isStarted;

		public static uint DefaultHttpsPort = 0;

		protected override void StopFeature()
		{
			CheckState(true);
		}

		/// <summary>
		/// A configured HTTP port of 0 is reported as 80.
		/// </summary>
		uint HttpPort()
		{
			if (_compasGlobals.WebServer.EntPort.Value == 0)
			{
				return 80;
			}
			return _compasGlobals.WebServer.EntPort.Value;
		}

		/// <summary>
		/// With forceStop the platform gets port 0 and the firewall rule is disabled. The firewall
		/// call still uses the configured port so the same rule is addressed either way.
		/// </summary>
		void CheckState(bool forceStop)
		{
			try
			{
				var certpath = GetCustomCertPath();
				var port = forceStop ? 0 : WebHttpsPort.Value;
				PlatformMgr.OsPlatformInterface.OsFirewall.ConfigureTcpPort("HTTPS", WebHttpsPort.Value, !forceStop);

				// The "&& !forceStop" keeps _isStarted false after a stop even if SetHttps returns
				// true.
				_isStarted = PlatformMgr.OsPlatformInterface.SetHttps(port, _compasGlobals.WebServer.HttpPortOr80If0, certpath, EntTlsMinVersion.Value) && !forceStop;
				if (_isStarted)
				{
					Logger.Notice($"Https Configuration Success - port:{WebHttpsPort.Value} cert:{certpath}");
				}
				else if (!forceStop)
				{
					// Only a failed start is logged; a stop is expected to leave HTTPS off.
					Logger.Error($"Https Configuration Failure (2)");
				}
			}
			catch (Exception ex)
			{
				Logger.Error($"Https Configuration Failure (1)");
				Logger.Exception(ex);
			}
		}

		/// <summary>
		/// Returns the first *.pem in the user certificate folder, or "" if there is none.
		/// Directory.GetFiles gives no fixed order, which is why callers delete every .pem before
		/// installing a new one.
		/// </summary>
		public string GetCustomCertPath()
		{
			var certpath = "";
			var files = Directory.GetFiles(_compasGlobals.FileMgr.FlashPathUserCertificate, "*.pem");
			if (files.Length > 0)
				certpath = files[0];
			return certpath;
		}

		public void OnHttpPortChange()
		{
			if (_isStarted)
				RestartAsync();
		}

		public HttpsServer(CompasGlobals compasMonitoringGlobals) : base(compasMonitoringGlobals, "Https Server")
		{
			_compasGlobals = compasMonitoringGlobals;
			InitLogger("https");

			// Both settings share OnChangeHttps, so changing either one reconfigures HTTPS.
			EntTlsMinVersion = new EntStringEnumCf<TlsVersion>(TlsVersion.TLS_1_0, DicoTlsVersion, OnChangeHttps);
			WebHttpsPort = new EntUintCfWithOnChange(DefaultHttpsPort, 0, 1000, OnChangeHttps);
		}

		void OnChangeHttps()
		{
			// Before InitDone, changes are ignored; InitFeature applies the current values once.
			if (!InitDone)
				return;

			// Runs on another thread, so the setting change or web request that triggered it
			// returns without waiting for the delay.
			CompasGlobals.Threads.RunInNormalPriorityThreadNonBlocking(Wait2SecondsAndRestart, "RestartHttps");
		}

		void Wait2SecondsAndRestart()
		{
			System.Threading.Thread.Sleep(2000);
			CheckState(false);
		}

		/// <summary>
		/// A port of 0 means HTTPS is not started here.
		/// </summary>
		protected override void InitFeature()
		{
			if (WebHttpsPort.Value != 0)
			{
				CheckState(false);
			}
		}

		public void RegisterContent()
		{
			// All three routes sit under /ws/https and need AuthLevel.Admin.
			var httpRouteSetCert = HttpRoute.Post("/ws/https", "custom_certificate", AuthLevel.Admin, true);
			AddRoute(httpRouteSetCert.WithInfo(
				() => RouteInfo.OperationObjectInfo.Init("Https Server", "Upload pem cerficate", "If the certificate does not include the private key, it will search for key file previously uploaded.")
				.AddRequestBody(RouteInfo.RequestBodyInfo.MultiPartFileUploadDefault)
				.AddResponse(HttpStatusCode.Accepted, "text/plain", null, "This will restart the https server with the new certificate. Body content return 'Restarting Https service'")
				.AddResponseUnauthorizedHtml()
				), ProcessRequestSetCustomCertificate);

			var httpRouteSetCertPv = AddRoute(HttpRoute.Post("/ws/https", "custom_certificate_init_key", AuthLevel.Admin, true), ProcessRequestSetCustomCertificateInitKey);
			httpRouteSetCertPv.WithInfo(
				() => RouteInfo.OperationObjectInfo.Init("Https Server", "Upload next custom certificate private key", "The key file will be uploaded in the user/certificate folder if valid, and saved as 'key-pem.tmp'.")
				.AddRequestBody(RouteInfo.RequestBodyInfo.MultiPartFileUploadDefault)
				.AddResponse(HttpStatusCode.Accepted, "text/plain", null, "return 202 if valid and accepted")
				.AddResponseUnauthorizedHtml()
				);

			var httpRouteDeleteCert = AddRoute(HttpRoute.Delete("/ws/https", "custom_certificate", AuthLevel.Admin), ProcessRequestDeleteCustomCertificate);
			httpRouteDeleteCert.WithInfo(
				() => RouteInfo.OperationObjectInfo.Init("Https Server", "Delete actual custom certificate", "")
				.AddResponse(HttpStatusCode.Accepted, "text/plain", null, "Should return 'Restarting Https service'")
				.AddResponseUnauthorizedHtml()
				);
		}

		private void ProcessRequestSetCustomCertificate(HttpReq httpReq)
		{
			try
			{
				var destfilename = "";
				// A cert can be upload multiple times. In that case, old one are overwritten.
				if (CompasGlobals.WebPostApi.GetPostedFile(httpReq, out destfilename) && !string.IsNullOrEmpty(destfilename))
				{
					// The posted file is decoded once. The checks below need a certificate, plus a
					// private key either in the same file or in key-pem.tmp.
					var ownership = new HttpsPemFileDecoded(destfilename, Logger);
					if (ownership.x509Certificate == null)
					{
						httpReq.TheResponse.StatusCode = HttpStatusCode.BadRequest;
						httpReq.TheResponse.ContentStrb = new StringBuilder("This file does not contain a valid certificate");
						return;
					}

					if (ownership.privKey == null)
					{
						if (!File.Exists(PathToKeyPemTmp))
						{
							httpReq.TheResponse.StatusCode = HttpStatusCode.BadRequest;
							httpReq.TheResponse.ContentStrb = new StringBuilder("This file does not contain private key, and key-pem.tmp does not exists");
							// On each rejection below, the uploaded file is removed before
							// returning 400.
							File.Delete(destfilename);
							return;
						}
						var ownership2 = new HttpsPemFileDecoded(PathToKeyPemTmp, Logger);
						if (ownership2.privKey == null)
						{
							httpReq.TheResponse.StatusCode = HttpStatusCode.BadRequest;
							httpReq.TheResponse.ContentStrb = new StringBuilder("Temp key is invalid or corrupted");
							File.Delete(destfilename);
							return;
						}

						if (!HttpsPemFileDecoded.CertificateAndPrivateKeyAreCompatible(ownership2.privKey, ownership.x509Certificates))
						{
							httpReq.TheResponse.StatusCode = HttpStatusCode.BadRequest;
							httpReq.TheResponse.ContentStrb = new StringBuilder("Temp key is not related to certificate");
							File.Delete(destfilename);
							return;
						}

						// For example, "cert.pem" becomes "cert_withKey.pem". The combined file
						// replaces the upload, so the rest of the method handles one
						// self-contained file.
						var name = destfilename.Replace(".pem", "_withKey.pem");
						HttpsPemFileDecoded.CombineFiles(PathToKeyPemTmp, destfilename, name);

						File.Delete(destfilename);
						destfilename = name;

						// This message is kept; the restart notice is appended to it further down.
						httpReq.TheResponse.ContentStrb = new StringBuilder("Certificate has been associated with previously uploaded private key.");
					}


					// Removes .pem files until GetCustomCertPath finds none, so the moved file
					// becomes the only candidate.
					for (var path = GetCustomCertPath(); !string.IsNullOrEmpty(path); path = GetCustomCertPath())
					{
						File.Delete(path);
					}

					var fullDest = _compasGlobals.FileMgr.GetFullPathUser(@"\certificate\" + Path.GetFileName(destfilename));
					File.Move(destfilename, fullDest);

					// The reload happens later, on the thread started by OnChangeHttps; the 202
					// returns first.
					RestartAsync();

					httpReq.TheResponse.StatusCode = HttpStatusCode.Accepted;
					if (httpReq.TheResponse.ContentStrb == null)
						httpReq.TheResponse.ContentStrb = new StringBuilder("Restarting Https service");
					else
						httpReq.TheResponse.ContentStrb.Append("\r\nRestarting Https service");
					return;
				}
			}
			catch (Exception ex)
			{
				httpReq.TheResponse.ContentStrb = new StringBuilder("Error");
				Logger.Exception(ex);
			}
			// Reached when no file was posted or an exception was caught.
			httpReq.TheResponse.StatusCode = HttpStatusCode.InternalServerError;
		}

		/// <summary>
		/// The .tmp extension keeps this key out of the *.pem search in GetCustomCertPath, so it is
		/// never chosen as the certificate.
		/// </summary>
		string PathToKeyPemTmp
		{
			get
			{
				return _compasGlobals.FileMgr.GetFullPathUser(@"\certificate\" + Path.GetFileName("key-pem.tmp"));
			}
		}

		private void ProcessRequestSetCustomCertificateInitKey(HttpReq httpReq)
		{
			try
			{
				var destfilename = "";
				if (CompasGlobals.WebPostApi.GetPostedFile(httpReq, out destfilename) && !string.IsNullOrEmpty(destfilename))
				{
					var ownership = new HttpsPemFileDecoded(destfilename, Logger);
					// Accepts only a file with a private key and no certificate; anything else
					// gets 400.
					if (ownership.x509Certificate == null && ownership.privKey != null)
					{


						var path = PathToKeyPemTmp;
						// File.Move throws when the target exists, so any earlier key is deleted
						// first. The newest upload wins.
						if (File.Exists(path))
							File.Delete(path);

						File.Move(destfilename, path);

						httpReq.TheResponse.StatusCode = HttpStatusCode.Accepted;
						httpReq.TheResponse.ContentStrb = new StringBuilder("Private key is saved. It can be used with next certificate.");
					}
					else
					{
						httpReq.TheResponse.StatusCode = HttpStatusCode.BadRequest;
						httpReq.TheResponse.ContentStrb = new StringBuilder("This file is not valid. It should contain only a private key.");
					}
					return;
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
			httpReq.TheResponse.StatusCode = HttpStatusCode.InternalServerError;
		}

		private void ProcessRequestDeleteCustomCertificate(HttpReq httpreq)
		{
			try
			{
				// Same loop as in the upload handler. Afterwards GetCustomCertPath returns "", so
				// the restart passes an empty certificate path.
				for (var path = GetCustomCertPath(); !string.IsNullOrEmpty(path); path = GetCustomCertPath())
				{
					File.Delete(path);
				}

				RestartAsync();
				httpreq.TheResponse.StatusCode = HttpStatusCode.Accepted;
				return;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
			httpreq.TheResponse.StatusCode = HttpStatusCode.InternalServerError;
		}

		/// <summary>
		/// Logs the certificate path current at call time. It goes through OnChangeHttps, so it
		/// does nothing before InitDone.
		/// </summary>
		void RestartAsync()
		{
			Logger.Notice("Restarting https with certificate " + GetCustomCertPath());
			OnChangeHttps();
		}

		private void ProcessRequestGetCustomCertificate(HttpReq httpreq)
		{
			var path = GetCustomCertPath();
			// File.Exists catches a file deleted between the folder search and this check.
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				httpreq.TheResponse.StatusCode = HttpStatusCode.NotFound;
				return;
			}

			httpreq.TheResponse.ContentFileInfo = new FileInfo(path);
			httpreq.TheResponse.SetStdContentTypeFor("pem");
			httpreq.TheResponse.StatusCode = HttpStatusCode.OK;
		}

		/// <summary>
		/// Writes an HTML table of the current certificate, or "No Certificate". If the file holds
		/// no certificate, nothing is appended.
		/// </summary>
		internal void AppendCertificateInfoHtml(StringBuilder b)
		{
			try
			{
				var path = GetCustomCertPath();
				if (string.IsNullOrEmpty(path))
				{
					b.Append("No Certificate");
					return;
				}

				var pemFile = new HttpsPemFileDecoded(path, Logger);
				if (pemFile.x509Certificate != null)
				{
					// "Valid Private Key" is true only when a key in the same file matches the
					// certificate.
					var hasKey = HttpsPemFileDecoded.CertificateAndPrivateKeyAreCompatible(pemFile.privKey, pemFile.x509Certificates);
					X509Certificate certificate = pemFile.x509Certificate;
					b.Append("<table class=\"table table-condensed table-responsive\">");
					b.Append("<tbody>");
					b.Append("<tr><td><b>Issuer:</b></td><td>" + WebUtility.HtmlEncode(certificate.IssuerDN.ToString()) + "</td></tr>");
					b.Append("<tr><td><b>Subject:</b></td><td>" + WebUtility.HtmlEncode(certificate.SubjectDN.ToString()) + "</td></tr>");
					b.Append("<tr><td><b>Not Before:</b></td><td>" + certificate.NotBefore.ToString() + "</td></tr>");
					b.Append("<tr><td><b>Not After:</b></td><td>" + certificate.NotAfter.ToString() + "</td></tr>");
					b.Append("<tr><td><b>Valid Now:</b></td><td>" + certificate.IsValidNow.ToString() + "</td></tr>");
					b.Append("<tr><td><b>Valid Private Key:</b></td><td>" + hasKey.ToString() + "</td></tr>");
					b.Append("</tbody></table>");
				}
			}
			catch (Exception ex)
			{
				// Exceptions go into the page as HTML-encoded text instead of propagating.
				b.Append("Error: " + WebUtility.HtmlEncode(ex.ToString()));
			}
		}
	}
}
