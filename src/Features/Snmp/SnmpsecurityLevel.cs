/*
 * SNMP access modes, from no authentication through community or v3 to not allowed.
 */
using ZalmeMex.Features.Authentication;

namespace ZalmeMex.Features.Snmp
{
	public enum SnmpSecurityLevel
	{
		NoAuthentication,
		V1Community,
		V2CCommunity,
		V3,
		NotAllowed
	}
}
