namespace ZalmeMex.Features.WebSrv
{
	/// <summary>
	/// The TLS versions of the HTTPS server, in a file of its own so that the platform (SetHttps, WinStunnel)
	/// sees them while the rest of HttpsServer is not built.
	/// </summary>
	public enum TlsVersion
	{
		TLS_UNKNOWN = -1,
		SSLv2 = 0,
		SSLv3 = 1,
		TLS_1_0 = 2,
		TLS_1_1 = 3,
		TLS_1_2 = 4,
	}
}
