/*
 * Presents an SNMP value as an int. The stored text is parsed, then passed through the get half of
 * an int-to-int delegate pair. Constructors given no pair use the identity pair, so the raw number
 * comes through unchanged.
 */
using ZalmeMex.Entry;
using ZalmeMex.Elements;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public class EntryIntSNMP : EntrySNMP, IEntryInt
    {
        public delegate int GetIntFromIntDelegate(int value);
        public delegate int SetIntFromIntDelegate(int avalue);

        public struct IntToIntDelegate
        {
            public GetIntFromIntDelegate GetDelegate;
            public SetIntFromIntDelegate SetDelegate;

            public IntToIntDelegate(GetIntFromIntDelegate aGetDelegate, SetIntFromIntDelegate asetDelegate)
            {
                GetDelegate = aGetDelegate;
                SetDelegate = asetDelegate;
            }
        }

        /// <summary>
        /// Identity pair: reads and writes the value unchanged.
        /// </summary>
        public static IntToIntDelegate IntToIntNoConversion = new IntToIntDelegate(
            value => value,
            avalue => avalue);

        /// <summary>
        /// Public, so the conversion can be swapped after construction; a null GetDelegate makes
        /// Value return 0.
        /// </summary>
        public IntToIntDelegate GetSetIntDelegate;

        public EntryIntSNMP(EthernetSnmpDevice ethernetSnmpDev, string key, string oid, IntToIntDelegate anOnGetSet)
            : base(ethernetSnmpDev, key, oid)
        {
            GetSetIntDelegate = anOnGetSet;
        }

        /// <summary>
        /// The constructors that take no pair fall back to IntToIntNoConversion.
        /// </summary>
        public EntryIntSNMP(EthernetSnmpDevice ethernetSnmpDev, string key, string oid)
            : base(ethernetSnmpDev, key, oid)
        {
            GetSetIntDelegate = IntToIntNoConversion;
        }

        public EntryIntSNMP(SnmpDevices.SnmpDevice snmpDev, string key, string oid, IntToIntDelegate anOnGetSet)
            : base(snmpDev, key, oid)
        {
            GetSetIntDelegate = anOnGetSet;
        }

        public EntryIntSNMP(SnmpDevices.SnmpDevice snmpDev, string key, string oid)
            : base(snmpDev, key, oid)
        {
            GetSetIntDelegate = IntToIntNoConversion;
        }

        #region IEntryInt Members

        public int Value
        {
            get
            {
                // Returns 0 when no text has arrived, when it does not parse, or when GetDelegate
                // is null; "42" with the identity pair gives 42.
                if (!string.IsNullOrEmpty(ObjSNMPAsString))
                {
                    int value = 0;
                    if (SomeFunctions.TryParseAndWriteInt(ObjSNMPAsString, ref value, true, int.MinValue, int.MaxValue))
                    {
                        if (GetSetIntDelegate.GetDelegate != null)
                        {
                            return GetSetIntDelegate.GetDelegate(value);
                        }
                    }
                }
                return 0;
            }
        }

        #endregion

        #region IEntry

        public override string ValueString
        {
            // Formats the converted int, not the stored text.
            get { return Value.ToString(""); }
        }

        public override object Obj
        {
            get { return Value; }
        }

        #endregion
    }
}
