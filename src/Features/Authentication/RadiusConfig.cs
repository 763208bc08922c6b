using ZalmeMex.Features.Log;

namespace ZalmeMex.Features.Authentication
{
	/// <summary>
	/// Where NRadiusClient sends its requests: a primary server, an optional secondary one tried
	/// when the primary gives no reply, and the secret shared with them. Log, when set, receives
	/// the client's debug lines.
	/// </summary>
	public class RadiusConfig
	{
		public string ServerMaster = "";
		public int ServerPortMaster = 1812;
		public string ServerSecondary = "";
		public int ServerPortSecondary = 1812;
		public string PassPhrase = "";
		public CircularLog Log;
	}
}
