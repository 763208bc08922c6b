/*
 * Authenticates one incoming HTTP request while the object is being constructed, and leaves the
 * outcome in AuthID and AuthLogin for the caller. The constructor reads the Authorization header.
 * A Basic header is base64-decoded and checked through the authentication manager. A Digest header
 * is parsed field by field with GetComaValueInDigest, then its MD5 response is recomputed and
 * checked for uri, nonce age and registered use. AuthID is 0 when web security is off or the file
 * is exempt, -1 when authentication fails or no accepted scheme is present, and otherwise the
 * manager's result.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.WebSrv
{
	/// <summary>
	/// Every member reads from MyRequest, which the constructor assigns before any authentication
	/// check runs.
	/// </summary>
	public class HttpProcessorWebRequest
	{
		private readonly string _authLogin;
		private readonly string _authPassword;
		/// <summary>
		/// Starts at -1 and stays -1 unless a branch below assigns another value.
		/// </summary>
		private readonly int _authId;
		protected string DigestUsername;
		protected string DigestRealm;
		protected string DigestNonce;
		protected string DigestUri;
		protected string DigestCnonce;
		protected string DigestNc;
		protected string DigestResponse;
		protected string DigestQop;
		protected string DigestOpaque;
		/// <summary>
		/// Becomes true once the digest hash, the uri and the nonce length all match. This happens
		/// before the nonce age check, so it can be true while AuthID is -1.
		/// </summary>
		public bool DigestOk;
		/// <summary>
		/// The same instance computes all three digest hashes in turn.
		/// </summary>
		protected MD5CryptoServiceProvider Md5;
		public ResponseHttp TheResponse;

		private AuthenticationMgr.AuthenticationMode _auth;

		public AuthenticationMgr.AuthenticationMode Auth
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _auth; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private set { _auth = value; }
		}

		/// <summary>
		/// Auth is recorded before the early returns, so it reflects the configured mode even when
		/// security is off.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public HttpProcessorWebRequest(Request request, CompasGlobals compasMonitoringGlobals)
		{
			_authLogin = "";
			_authPassword = "";
			_authId = -1;
			DigestUsername = "";
			DigestRealm = "";
			DigestNonce = "";
			DigestUri = "";
			DigestCnonce = "";
			DigestNc = "";
			DigestResponse = "";
			DigestQop = "";
			DigestOpaque = "";
			Md5 = new MD5CryptoServiceProvider();
			TheResponse = new ResponseHttp(this);

			MyRequest = request;
			
			Auth = compasMonitoringGlobals.AuthenticationMgr.TheAuthenticationMode;

			// Before everything, check is there is Web security on
			if (!compasMonitoringGlobals.AuthenticationMgr.WebSecurityEnabled.Value)
			{
				// With web security disabled, every request gets id 0 and no header is read.
				_authId = 0;
				return;
			}

			// Requests for these two exact file names get id 0 without any credentials.
			if ((MyRequest.UrlFile == "ES202336_ToXLS.xslt") || (MyRequest.UrlFile == "ssh_info.txt"))
			{
				_authId = 0;
				return;
			}

			string aUmList = "";
			if (MyRequest.Headers.Contains("authorization"))
			{
				aUmList = (string)MyRequest.Headers["authorization"];
			}

			// When both spellings are present, the capitalised header is checked second and
			// overwrites the lowercase one.
			if (MyRequest.Headers.Contains("Authorization"))
			{
				aUmList = (string)MyRequest.Headers["Authorization"];
			}

			// Try to log on with Basic mode
			if (aUmList.StartsWith("Basic "))
			{
				if ((compasMonitoringGlobals.AuthenticationMgr.TheAuthenticationMode == AuthenticationMgr.AuthenticationMode.BasicLocalAccess) ||
					(compasMonitoringGlobals.AuthenticationMgr.TheAuthenticationMode == AuthenticationMgr.AuthenticationMode.RadiusAndBasic))
				{
					// A Basic header is acted on only in the two Basic-capable modes; in any other
					// mode the code falls through and AuthID stays -1.
					string credentials = aUmList.Substring("Basic ".Length);

					// If credentials are only 'xxx', it means that the server wants to remain in 'is logged in' mode
					if (credentials != "xxx")
					{
						// The password is in Base64, we have to decode it
						byte[] Credints = Convert.FromBase64String(credentials);
						// The split limit of 2 keeps any later colons in the password. For
						// example, "bob:pa:ss" gives the login "bob" and the password "pa:ss". An
						// invalid base64 value makes FromBase64String throw, and that exception is
						// not caught here.
						string[] credentialString = Encoding.UTF8.GetString(Credints, 0, Credints.Length).Split(new[] { ':' }, 2);
						if (credentialString.Length > 0)
							_authLogin = credentialString[0];
						if (credentialString.Length > 1)
							_authPassword = credentialString[1];
					}

					// For the "xxx" case, the login and password are still empty strings when
					// passed on.
					_authId = compasMonitoringGlobals.AuthenticationMgr.Authenticate(_authLogin, _authPassword);
					return;
				}
			}

			if (aUmList.StartsWith("Digest "))
			{
				if (compasMonitoringGlobals.AuthenticationMgr.TheAuthenticationMode == AuthenticationMgr.AuthenticationMode.DigestAccess)
				{
					string credentials = aUmList.Substring("Digest ".Length);
					
					string[] re2 = credentials.Split(',');

					// Each field keeps the first non-empty value found among the comma-separated
					// pieces.
					for (int index = 0; index < re2.Length; index++)
					{
						if (string.IsNullOrEmpty(DigestUsername))
							DigestUsername = GetComaValueInDigest(re2[index], "username");
						if (string.IsNullOrEmpty(DigestRealm))
							DigestRealm = GetComaValueInDigest(re2[index], "realm");
						if (string.IsNullOrEmpty(DigestNonce))
							DigestNonce = GetComaValueInDigest(re2[index], "nonce");
						if (string.IsNullOrEmpty(DigestUri))
							DigestUri = GetComaValueInDigest(re2[index], "uri");
						if (string.IsNullOrEmpty(DigestCnonce))
							DigestCnonce = GetComaValueInDigest(re2[index], "cnonce");
						if (string.IsNullOrEmpty(DigestNc))
							DigestNc = GetComaValueInDigest(re2[index], "nc");
						if (string.IsNullOrEmpty(DigestResponse))
							DigestResponse = GetComaValueInDigest(re2[index], "response");
						if (string.IsNullOrEmpty(DigestQop))
							DigestQop = GetComaValueInDigest(re2[index], "qop");
						if (string.IsNullOrEmpty(DigestOpaque))
							DigestOpaque = GetComaValueInDigest(re2[index], "opaque");
					}

					_authLogin = DigestUsername;
				
					int ID = compasMonitoringGlobals.AuthenticationMgr.GetUserNameId(DigestUsername);

					// Have an account
					if ((ID != -1) && (DigestRealm == "Compas"))
					{
						// The realm must be exactly "Compas". The response is then rebuilt as
						// MD5(HA1:nonce:nc:cnonce:qop:HA2), where HA1 is MD5(user:realm:password)
						// and HA2 is MD5(method:uri). Each part uses lowercase hex.
						byte[] h1bytes = Md5.ComputeHash(AuthenticationMgr.Encoding.GetBytes(DigestUsername + ":" + DigestRealm + ":" + compasMonitoringGlobals.AuthenticationMgr.CompasUsers[ID].Password));
						// Convert the binary hash to Hex
						string myh1 = UserInfo.BytesToHex(h1bytes).ToLower();

						byte[] h2bytes = Md5.ComputeHash(AuthenticationMgr.Encoding.GetBytes(MyRequest.Headers["method"] + ":" + DigestUri));
						string myh2 = UserInfo.BytesToHex(h2bytes).ToLower();

						byte[] myresponsebytes = Md5.ComputeHash(AuthenticationMgr.Encoding.GetBytes(myh1 + ":" + DigestNonce + ":" + DigestNc + ":" + DigestCnonce + ":" + DigestQop + ":" + myh2));
						string myresponse = UserInfo.BytesToHex(myresponsebytes).ToLower();

						// The answer holds for the uri it names, which must be this request's own.
						if ((DigestResponse == myresponse) && (DigestUri == (string)MyRequest.Headers["url"]) && (DigestNonce.Length == 16))
						{
							DigestOk = true;

							// The 16 digit nonce holds the tick count for time management
							string hex = DigestNonce;
							// The nonce is read as a 16-digit hex tick count. Convert.ToInt64
							// throws on non-hex characters.
							Int64 value = Convert.ToInt64(hex, 16);
							Int64 dt = TimeMgr.CachedNow.Ticks - value;

							DigestOk = true;
							// The nonce must be no older than 300000000 ticks, which is 30 seconds
							// for DateTime ticks. It must not lie in the future. RegisterDigestUse
							// must also accept the nonce:nc:cnonce key.
							if (dt >= 0 && dt < 300000000 && ZalmeMex.WebSrv.HttpProcessorWebRequest.RegisterDigestUse(DigestNonce + ":" + DigestNc + ":" + DigestCnonce, value, TimeMgr.CachedNow.Ticks))
							{
								_authId = compasMonitoringGlobals.AuthenticationMgr.GetUserNameId(DigestUsername);
								return;
							}
							_authId = -1;
							return;
						}
						_authId = -1;
						return;
					}
					_authId = -1;
					return;
				}
			}
		}

		/// <summary>
		/// Returns an empty string when the name is absent or when any exception occurs. For
		/// example, the piece ` realm="Compas"` gives a start of 1+7=8 and an end quote at 14,
		/// which yields "Compas". For an unquoted piece, the value runs to the end of the text.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetComaValueInDigest(string text, string aname)
		{
			try
			{
				int index = text.IndexOf(aname + "=", StringComparison.Ordinal);

				if (index != -1)
				{
					int StartQuote;
					int EndQuote;

					// if there is no quote
					if (text.IndexOf('\"') == -1)
					{
						StartQuote = index + (aname + "=").Length;
						EndQuote = text.Length;
					}
					else
					{
						StartQuote = index + (aname + "=\"").Length;
						EndQuote = text.LastIndexOf('\"');
					}

					// Any quote in the text switches to quoted mode, and the value ends at the
					// last quote in the piece.
					return text.Substring(StartQuote, (EndQuote - StartQuote));
				}
				return "";
			}
			catch
			{
				return "";
			}
		}

		public string AuthLogin
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _authLogin; }
		}

		public int AuthID
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _authId; }
		}

		public Request MyRequest
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _myRequest;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				_myRequest = value;
			}
		}

		/// <summary>
		/// Requests without a "method" header are reported as GET.
		/// </summary>
		public string Method
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (MyRequest.Headers.Contains("method"))
					return (string)MyRequest.Headers["method"];
				return "GET";
			}
		}

		private Request _myRequest;
	}
}
