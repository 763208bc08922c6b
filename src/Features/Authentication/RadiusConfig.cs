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

		/// <summary>
		/// The settings of Authentication/Radius/LinkableRadiusInfo (Radius Server, Radius Port and
		/// Radius Secret): the servers and the ports as one comma-separated text each, and the
		/// secret kept encrypted. Nothing of this version makes them (they stay null): the running
		/// client reads the fields above, and no file gives the encryption of PassPhraseEnctrypted.
		/// </summary>
		public ZalmeMex.Entry.EntStringCf Server;
		public ZalmeMex.Entry.EntStringCf Port;
		public ZalmeMex.Entry.EntStringCf PassPhraseEnctrypted;
	}
}
