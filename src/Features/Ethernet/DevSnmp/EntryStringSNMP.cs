/*
 * Exposes the SNMP value as raw text with no conversion, using the same two base registrations;
 * Value is null until the first reply.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public class EntryStringSNMP : EntrySNMP, IEntryString
    {
        public EntryStringSNMP(EthernetSnmpDevice ethernetSnmpDev, string key, string oid)
            : base(ethernetSnmpDev, key, oid)
        {
        }

        public EntryStringSNMP(SnmpDevices.SnmpDevice snmpDev, string key, string oid)
            : base(snmpDev, key, oid)
        {
        }

        public string Value
        {
            get { return (ObjSNMPAsString); }
        }
    }
}
