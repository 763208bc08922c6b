/*
 * SNMP protocol versions, numbered 1 to 3 for v1, v2c and v3.
 */
namespace ZalmeMex.Features.Ethernet.DevSnmp
{
	public enum ESnmpVersion
	{
		V1 = 1,
		V2c = 2,
		V3 = 3
	}
}
