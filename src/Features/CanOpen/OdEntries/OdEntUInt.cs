/*
 * Presents a CANopen entry as a uint through a pair of delegates that convert between the number
 * and the raw stored CoEntValue; reads convert on the fly, writes go out through Write, and Update
 * or EmulValue change the value locally.
 */
using System;

using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.CanOpen.OdEntries
{
    public class OdEntUInt : OdEnt, IEntryUIntR, IEntryUIntK, IEntryUInt, IEntryK, IEntry, IKey, IRefresh
                             /* uint input */
    {
        /// <summary>
        /// Conversion pair; Value guards each delegate against null, but Update and EmulValue call
        /// SetDelegate unguarded.
        /// </summary>
        public SomeDelegates.OdUIntDelegate OnGetSetUIntDelegate;

        public OdEntUInt(CanOpenNode canOpenNode, string key, UInt16 anIndex, byte aSubIndex, byte alength, int aRefreshTimeMilliseconds, SomeDelegates.OdUIntDelegate anOnGetSetDelegate)
            : base(canOpenNode, key, anIndex, aSubIndex, alength, aRefreshTimeMilliseconds)
        {
            this.OnGetSetUIntDelegate = anOnGetSetDelegate;
        }

        /// <summary>
        /// Reads return 0 without a get converter; a set without a set converter is ignored.
        /// </summary>
        public uint Value
        {
            get
            {
                if (OnGetSetUIntDelegate.GetDelegate != null)
                    return OnGetSetUIntDelegate.GetDelegate(CoEntValue);
                return 0;
            }
            set
            {
                if (OnGetSetUIntDelegate.SetDelegate != null)
                    Write(OnGetSetUIntDelegate.SetDelegate(value));
            }
        }

        /// <summary>
        /// Stores locally and marks Valid without writing to the node.
        /// </summary>
        public void Update(uint val)
        {
            CoEntValue = OnGetSetUIntDelegate.SetDelegate(val); 
            Valid = true;
        }

        // Needed by interface
        public void EmulValue(uint avalue)
        {
            CoEntValue = OnGetSetUIntDelegate.SetDelegate(avalue); 
            Valid = true;
        }

        // Needed by interface
        public override string GetString
        {
            get
            {
                return Value.ToString(StringMgr.TheNumberFormat);
            }
        }

        // Needed by interface
        public override object GetObject
        {
            get
            {
                return Value;
            }
        }

        public override string ToString()
        {
            return Value.ToString(StringMgr.TheNumberFormat);
        }

    }
}
