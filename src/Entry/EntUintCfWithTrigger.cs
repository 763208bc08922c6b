using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;
using System;
using System.Runtime.CompilerServices;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Entry
{
    /// <summary>
    /// Configuration entry holding a whole-number value bounded by Min and Max, which calls
    /// OnChange when a parsed string changes the stored value.
    /// </summary>
    public class EntUintCfWithTrigger : IEntryW, IEntryUInt, IEntryK, IEntry
    {
        public DelOnChange OnChange;
        public uint Min;
        public uint Max;

        private IStrPtr key; public IStrPtr Key
        {
            // please keep the NoInlining to ease debugging
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return key; }
            // please keep the NoInlining to ease debugging
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { key = value; }
        }
        private UInt32 val; public UInt32 Value
        {
            // please keep the NoInlining to ease debugging
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return val; }
            // please keep the NoInlining to ease debugging
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { val = value; }
        }

        public string ValueString
        {
            // please keep the NoInlining to ease debugging
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Value.ToString(CompasStaticVars.TheNumberFormat); }
        }

        public EEntState EntState
        {
            get { return EEntState.Valid; }
        }

        public object Obj
        {
            // please keep the NoInlining to ease debugging
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Value; }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SetValueCode SetFromString(string value)
        {
            uint newvalue = 0;

            // Parsing and range checks are done by TryParseAndWriteUInt against Min and Max; on
            // failure the stored value is left as it was and InvalidData is returned.
            if (
                SomeFunctions.TryParseAndWriteUInt(value, ref newvalue, Min, Max))
            {
                // OnChange fires only when the value differs, so writing the same value again
                // triggers nothing but still returns Ok.
                if (Value != newvalue)
                {
                    Value = newvalue;
                    if (OnChange != null) {OnChange();}
                }
                else
                {
                    Value = newvalue;
                }

                return SetValueCode.Ok;
            }
            else
            {
                return SetValueCode.InvalidData; 
            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EntUintCfWithTrigger
          (IDevice dev, string uid /* permanent*/, uint value, uint min, uint max, DelOnChange onchange)
        {
            // The constructor assigns Value directly and never calls OnChange, so the initial
            // value triggers nothing.
            OnChange = onchange;

            Key = InternalStr.New(uid);
            Value = value;
            Min = min;
            Max = max;

            // A device may hold only one entry per key, so an entry with the same key is removed
            // before this one is added, and the newest entry replaces it.
            if (dev != null)
            {
                //remove the old one first
                if (dev.Entries.Contains(Key))
                {
                    dev.Entries.Remove(Key);
                }
            }

            // With a null device the entry is built but not registered anywhere.
            if (dev != null)
            {
                dev.Entries.Add(this);
            }
        }
    }
}
