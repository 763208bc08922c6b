/*
 * Presents an SNMP value as a float. The stored text is parsed as an int, then turned into a float
 * by the get half of a delegate pair chosen at construction. The stock pairs scale by 1000, 100 or
 * 10, or leave the value as it is, and the setter half scales back the other way.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public class EntryFloatSnmp : EntrySNMP, IEntryFloatK
    {
        public delegate float GetFloatFromIntDelegate(int value);
        public delegate int SetIntFromFloatDelegate(float avalue);

        /// <summary>
        /// Pairs a read conversion with its inverse for writing; either half may be null.
        /// </summary>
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

        /// <summary>
        /// Reads 1234 as 1.234; writing multiplies by 1000, and the int cast truncates toward zero,
        /// so 2.5 becomes 2500.
        /// </summary>
        public static FloatToIntDelegate FloatToIntDivideBy1000 = new FloatToIntDelegate(
            value => value / 1000f,
            avalue => (int)(avalue * 1000));

        public static FloatToIntDelegate FloatToIntDivideBy100 = new FloatToIntDelegate(
            value => value / 100f,
            avalue => (int)(avalue * 100));

        public static FloatToIntDelegate FloatToIntDivideBy10 = new FloatToIntDelegate(
            value => value / 10f,
            avalue => (int)(avalue * 10));

        /// <summary>
        /// The Int16 cast keeps only the low 16 bits, so a raw 65526 reads as -10 and then -1.0,
        /// which lets a signed 16-bit value stored unsigned come out negative.
        /// </summary>
        public static FloatToIntDelegate FloatToInt16DivideBy10 = new FloatToIntDelegate(
            value => (Int16)value / 10f,
            avalue => (Int16)(avalue * 10));

        public static FloatToIntDelegate FloatToIntNoConversion = new FloatToIntDelegate(
            value => value,
            avalue => (int)avalue);

        private FloatToIntDelegate _onGetSetDelegate;

        /// <summary>
        /// Entries of an Ethernet SNMP device show two decimal places.
        /// </summary>
        public EntryFloatSnmp(EthernetSnmpDevice ethernetSnmpDev, string key, string oid, FloatToIntDelegate anOnGetSet)
            : base(ethernetSnmpDev, key, oid)
        {
            Format = "F2";
            _onGetSetDelegate = anOnGetSet;
        }

        /// <summary>
        /// The inventory's SNMP devices show their values with one decimal place.
        /// </summary>
        public EntryFloatSnmp(SnmpDevices.SnmpDevice snmpDev, string key, string oid, FloatToIntDelegate anOnGetSet)
            : base(snmpDev, key, oid)
        {
            Format = "F1";
            _onGetSetDelegate = anOnGetSet;
        }

        #region IEntryFloat Members

        public float Value
        {
            get
            {
                // Returns 0 when no text has arrived, when the text is not an integer, or when the
                // get delegate is null; "235" with FloatToIntDivideBy10 gives 23.5.
                if (!string.IsNullOrEmpty(ObjSNMPAsString))
                {
                    int value = 0;
                    if (SomeFunctions.TryParseAndWriteInt(ObjSNMPAsString, ref value, true, int.MinValue, int.MaxValue))
                    {
                        float valuefloat = 0;
                        if (_onGetSetDelegate.GetDelegate != null)
                        {
                            valuefloat = _onGetSetDelegate.GetDelegate(value);
                        }
                        return valuefloat;
                    }
                }
                return 0;
            }
        }

        #endregion

        #region IEntry

        private string _format;

        /// <summary>
        /// Set by the constructor and changeable afterwards; ValueString uses it.
        /// </summary>
        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public override string ValueString
        {
            // With Format "F2", 23.5 becomes "23.50", using the separators of
            // StringMgr.TheNumberFormat.
            get { return Value.ToString(Format, StringMgr.TheNumberFormat); }
        }

        public override object Obj
        {
            // Boxes the converted float, not the stored text.
            get { return Value; }
        }

        #endregion
    }
}
