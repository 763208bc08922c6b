using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Specific.Telvolor;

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
