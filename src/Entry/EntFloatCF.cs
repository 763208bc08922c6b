using System;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using ZalmeMex.Inventory;

namespace ZalmeMex.Entry
{
    /// <summary>
    /// An editable float setting with limits that registers itself in the device's entries under
    /// its key when constructed.
    /// </summary>
    public class EntFloatCf : IEntryFloat, IEntryW, IEntry
    {
        private string key;
        public String Key { get { return key; } set { key = value; } }

        private float val;
        public float Value { get {return val; } set { val = value; } }

        /// <summary>
        /// Uses Format with the shared number format. An empty Format gives the general format.
        /// </summary>
        public string ValueString { get { return Value.ToString(Format, CompasStaticVars.TheNumberFormat); } }

        public object Obj { get { return Value; } }

        public float Min = float.MinValue;
        public float Max = float.MaxValue;
        public bool Signed = true;
        public string Format="";

        public EntFloatCf(IDevice dev, string uid, float value, float min, float max, bool signed, string format)
        {
            Key = uid;
            Value = value;
            this.Min = min;
            this.Max = max;
            this.Signed = signed;
            this.Format = format;
            dev.Entries.Add(Key, this);
        }

        public bool SetFromString(string value)
        {
            float val = 0;
            // Min and Max are passed to the parser. Value changes only when it returns true;
            // otherwise the old value is kept.
            if (SomeFunctions.TryParseAndWriteFloat(value, ref val, Min, Max))
            {
                this.Value = val;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Keys are the prefix plus a 1-based index, so prefix "V" with three values gives V1, V2,
        /// V3. The int limits widen to float.
        /// </summary>
        public static EntFloatCf[] GetArrayCf(IDevice dev, string uidPrefix, float[] vArray, int vMin, int vMax, bool signed, string format)
        {
            EntFloatCf[] theEntArray = new EntFloatCf[vArray.Length];
            for (int loop = 0; loop < vArray.Length; loop++)
            {
                theEntArray[loop] = new EntFloatCf(dev, uidPrefix + (loop + 1).ToString(), vArray[loop], vMin, vMax, signed, format);
            }
            return theEntArray;
        }


    }
}
