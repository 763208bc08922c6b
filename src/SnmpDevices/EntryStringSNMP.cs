/*
 * Wraps an SNMP value as a string entry: the constructor passes device, key and OID to the base,
 * and Value returns ObjSNMP.Value.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.SnmpDevices
{
  //############################## EntryStringSNMP #################################
  public class EntryStringSNMP : EntrySNMP, IEntryString, IEntry
  {
    public EntryStringSNMP(SnmpDevice snmpDev, string key, string oid)
      : base(snmpDev, key, oid)
    {
    }
    public string Value
    {
      get { return ObjSNMP.Value; }
    }
  }
}
