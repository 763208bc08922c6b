/*
 * Presents an SNMP entry as a float. Value parses the text held by the underlying SNMP object as
 * an integer and runs it through the get half of the FloatToIntDelegate pair given at
 * construction. ValueString and Obj both read Value, so the text and object views share that
 * conversion and its fallback to 0.
 */
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;

namespace ZalmeMex.SnmpDevices
{
    public class EntryFloatSnmp : EntrySNMP, IEntryFloat
    {
        /// <summary>
        /// Get divides the raw integer by 100, so 2350 reads as 23.5. Set multiplies by 100 and the
        /// cast truncates toward zero, so 1.239 becomes 123.
        /// </summary>
        public static FloatToIntDelegate FloatToIntDivideBy100 = new FloatToIntDelegate(value => value / 100f, value => (int)(value * 100));
        public static FloatToIntDelegate FloatToIntNoConversion = new FloatToIntDelegate(value => value, value => (int)(value));

        public struct FloatToIntDelegate
        {
            public GetFloatFromIntDelegate GetDelegate;
            public SetIntFromFloatDelegate SetDelegate;
            public FloatToIntDelegate(GetFloatFromIntDelegate aGetDelegate, SetIntFromFloatDelegate aSetDelegate)
            {
                GetDelegate = aGetDelegate;
                SetDelegate = aSetDelegate;
            }
        }
        public delegate float GetFloatFromIntDelegate(int value);
        public delegate int SetIntFromFloatDelegate(float avalue);

        FloatToIntDelegate _onGetSetDelegate;

        public string FormatString;

        public EntryFloatSnmp(SnmpDevice snmpDev, string key, string oid, FloatToIntDelegate anOnGetSet)
            : base(snmpDev, key, oid)
        {
            FormatString = "F1";
            _onGetSetDelegate = anOnGetSet;
        }
        public float Value
        {
            get
            {
                // An empty string, a failed parse or a pair without a get delegate all yield 0, so
                // a missing reading looks the same as a real zero.
                if (ObjSNMP.Value != "")
                {
                    int i = 0;
                    if (ZalmeMex.Elements.SomeFunctions.TryParseAndWriteInt(ObjSNMP.Value, ref i, true, int.MinValue, int.MaxValue))
                    {
                        float ret = 0;

                        if (_onGetSetDelegate.GetDelegate != null)
                        {
                            ret = _onGetSetDelegate.GetDelegate(i);
                        }
                        return ret;
                    }
                }
                return 0;

            }
        }
        public override string ValueString
        {
            get
            {
                return Value.ToString(FormatString, CompasStaticVars.TheNumberFormat);
            }
        }
        public override object Obj
        {
            get { return Value; }
        }
    }
}
