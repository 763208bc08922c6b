/*
 * Fixed tag strings used in route information, and the kinds of value a route parameter can take,
 * with Undefined at zero.
 */
namespace ZalmeMex.Features.WebSrv.RouteInfo
{
	/// <summary>
	/// These are const strings, so their values are compiled into callers, and changing one
	/// requires callers to be rebuilt.
	/// </summary>
	public static class OpStdTags
	{
		public const string Files = "Files";
		public const string Site = "Site, Equipments and Elements";
		public const string Https = "Https Server";
        public const string TrustStore = "CA Trust Store (Used for XML events posting over HTTPS)";
    }

	public enum EParamType
	{
		Undefined = 0,
		Boolean,
		String,
		Number,
		Object,
		Array
	}
}
