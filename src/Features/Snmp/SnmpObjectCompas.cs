/*
 * Pairs an SNMP value, kept as text, with its agent object type.
 */
namespace ZalmeMex.Features.Snmp
{
	public class SnmpObjectCompas
	{
		public string ObjValue;

		public SnmpagentObjTypes2 ObjType;

		public SnmpObjectCompas(string aobjValue, SnmpagentObjTypes2 aobjType)
		{
			ObjType = aobjType;
			ObjValue = aobjValue;
		}
	}
}
