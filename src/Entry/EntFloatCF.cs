/*
 * Wraps one float value with a key, a Min/Max range, a sign flag and a format string, and adds
 * itself to a device's entry list when a device is given. Text input goes through
 * SomeFunctions.TryParseAndWriteFloat with the current Min and Max. On success SetFromString
 * stores the value; otherwise it reports the range, formatted with the same Format and number
 * format that ValueString uses. GetArrayCf builds one entry per array element, keyed by a prefix
 * plus a one-based index.
 */
using System;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
    public class EntFloatCf : IEntryFloat, IEntryW, IEntryK, IEntry, IKey, IFormat
    {
        private IStrPtr key;
        public IStrPtr Key { get { return key; } set { key = value; } }

        private float val;
        public float Value { get {return val; } set { val = value; } }

        public string ValueString { get { return Value.ToString(Format, CompasStaticVars.TheNumberFormat); } }

        public object Obj { get { return Value; } }

        public float Min = float.MinValue;
        public float Max = float.MaxValue;
        public bool Signed = true;
        public string Format { get; set; } = "";

        public EEntState EntState { get; set; }

        public EntFloatCf(IDevice dev, string uid, float value, float min, float max, bool signed, string format)
        {
            Key = InternalStr.New(uid);
            Value = value;
            this.Min = min;
            this.Max = max;
            this.Signed = signed;
            this.Format = format;
            if (dev != null) dev.Entries.Add(this);
        }

        /// <summary>
        /// Leaves Key null and registers with no device, while Signed keeps its default of true.
        /// </summary>
        public EntFloatCf(float value, float min, float max, string format)
        {
            Value = value;
            this.Min = min;
            this.Max = max;
            this.Format = format;
        }

        /// <summary>
        /// Signed is derived from the lower bound, so min -5 gives signed true and min 0 gives
        /// false.
        /// </summary>
        public EntFloatCf(IDevice dev, string uid, float value, float min, float max, string format)
            : this(dev, uid, value, min, max, min < 0, format)
        {
        }

        /// <summary>
        /// Only writes into converted through the parse helper, and Value is left untouched.
        /// </summary>
        public bool Convert(string value, ref float converted)
        {
            return SomeFunctions.TryParseAndWriteFloat(value, ref converted, Min, Max);
        }

        public virtual SomeEnum.SetValueCode SetFromString(string value)
        {
            // This local shadows the field, so the field changes only through Value after a
            // successful parse.
            float val = 0;
            if (SomeFunctions.TryParseAndWriteFloat(value, ref val, Min, Max))
            {
                this.Value = val;
                return SomeEnum.SetValueCode.Ok;
            }
            else
            {
                return SomeEnum.SetValueCode.InvalidData.NotInValidRange(Min.ToString(Format, CompasStaticVars.TheNumberFormat), Max.ToString(Format, CompasStaticVars.TheNumberFormat));
            }
        }

        /// <summary>
        /// vMin and vMax are ints widened to float; prefix "T" with three values yields keys T1, T2
        /// and T3, each registered on dev.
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
