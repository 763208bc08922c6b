/*
 * Pairs an SNMP object's value, kept as a string, with its SnmpagentObjTypes2 type.
 */
using ZalmeMex.Features.Snmp;

namespace ZalmeMex.SnmpLib {
    public class SnmpObjectCompas {
        public string ObjValue;
        public SnmpagentObjTypes2 ObjType;

        public SnmpObjectCompas(string aobjValue, SnmpagentObjTypes2 aobjType) {
            ObjType = aobjType;
            ObjValue = aobjValue;
        }
    }
}
