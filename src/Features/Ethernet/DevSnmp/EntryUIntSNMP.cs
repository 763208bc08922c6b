/*
 * Exposes an SNMP value as an unsigned number. The raw text is parsed as an int and passed through
 * a pair of get/set conversion delegates chosen at construction. Constructors given no converter
 * use the pass-through pair. The divide-by-1000 pair scales down on read and multiplies back up on
 * write.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public class EntryUIntSNMP : EntrySNMP, IEntryUInt
    {
        public static UintToIntDelegate UIntToIntNoConversion = new UintToIntDelegate(value => (uint)value, value => (int)value);

        /// <summary>
        /// Reads divide after the cast, so a raw 12345 reads as 12. Writes multiply, so 12 becomes
        /// 12000.
        /// </summary>
        public static UintToIntDelegate UIntToIntDivideBy1000 = new UintToIntDelegate(value => (uint)value/1000, value => (int)value*1000);

        public UintToIntDelegate GetSetUIntDelegate;

        public uint Value
        {
            get
            {
                if (!string.IsNullOrEmpty(ObjSNMPAsString))
                {
                    int intValue = 0;
                    // The full int range is accepted. Empty text, a failed parse and a null get
                    // delegate all fall through to 0, so a reading of 0 does not tell these cases
                    // apart from a real zero.
                    if (Elements.SomeFunctions.TryParseAndWriteInt(ObjSNMPAsString, ref intValue, true, int.MinValue, int.MaxValue))
                    {
                        if (GetSetUIntDelegate.GetDelegate != null)
                        {
                            return GetSetUIntDelegate.GetDelegate(intValue);
                        }
                    }
                }
                return 0;
            }
        }

        public override string ValueString
        {
            get
            {
                return Value.ToString();
            }
        }

        public override object Obj
        {
            get { return Value; }
        }

        public EntryUIntSNMP(EthernetSnmpDevice ethernetSnmpDev, string key, string oid, UintToIntDelegate anOnGetSet) : base(ethernetSnmpDev, key, oid)
        {
            GetSetUIntDelegate = anOnGetSet;
        }

        public EntryUIntSNMP(EthernetSnmpDevice ethernetSnmpDev, string key, string oid) : base(ethernetSnmpDev, key, oid)
        {
            GetSetUIntDelegate = UIntToIntNoConversion;
        }

        public EntryUIntSNMP(SnmpDevices.SnmpDevice snmpDev, string key, string oid, UintToIntDelegate anOnGetSet) : base(snmpDev, key, oid)
        {
            GetSetUIntDelegate = anOnGetSet;
        }

        public EntryUIntSNMP(SnmpDevices.SnmpDevice snmpDev, string key, string oid) : base(snmpDev, key, oid)
        {
            GetSetUIntDelegate = UIntToIntNoConversion;
        }

        /// <summary>
        /// Pairs the read conversion (device int to uint) with the write conversion (uint to device
        /// int). A default instance has both delegates null, which makes Value read 0.
        /// </summary>
        public struct UintToIntDelegate
        {
            public GetUIntFromIntDelegate GetDelegate;
            public SetIntFromUIntDelegate SetDelegate;

            public UintToIntDelegate(GetUIntFromIntDelegate aGetDelegate, SetIntFromUIntDelegate aSetDelegate)
            {
                GetDelegate = aGetDelegate;
                SetDelegate = aSetDelegate;
            }
        }

        public delegate uint GetUIntFromIntDelegate(int value);

        public delegate int SetIntFromUIntDelegate(uint avalue);
    }
}
