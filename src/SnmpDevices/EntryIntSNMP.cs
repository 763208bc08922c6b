using ZalmeMex.Entry;
using ZalmeMex.Elements;

namespace ZalmeMex.SnmpDevices
{
    /// <summary>
    /// Integer view of the raw SNMP value of an SnmpDevice entry, with an optional int to int
    /// conversion.
    /// </summary>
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

        public static IntToIntDelegate IntToIntNoConversion = new IntToIntDelegate(value => value, avalue => avalue);

        public IntToIntDelegate GetSetIntDelegate;

        public EntryIntSNMP(SnmpDevice snmpDev, string key, string oid, IntToIntDelegate anOnGetSet)
            : base(snmpDev, key, oid)
        {
            GetSetIntDelegate = anOnGetSet;
        }

        public EntryIntSNMP(SnmpDevice snmpDev, string key, string oid)
            : this(snmpDev, key, oid, IntToIntNoConversion)
        {
        }

        /// <summary>
        /// An empty or unparsable value reads as 0.
        /// </summary>
        public int Value
        {
            get
            {
                int value = 0;
                if (!string.IsNullOrEmpty(ObjSNMP.Value) && SomeFunctions.TryParseAndWriteInt(ObjSNMP.Value, ref value, true, int.MinValue, int.MaxValue) && GetSetIntDelegate.GetDelegate != null)
                {
                    return GetSetIntDelegate.GetDelegate(value);
                }
                return 0;
            }
        }

        public override string ValueString
        {
            get { return Value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }

        public override object Obj
        {
            get { return Value; }
        }
    }
}
