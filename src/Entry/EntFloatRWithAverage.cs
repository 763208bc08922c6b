/*
 * Float reading that also tells whether it was updated recently, by comparing the time since the
 * last update with TimeoutMs (10000 by default).
 */
using System;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Entry
{
    public class EntFloatRWithAverage : EntFloatR,
                                        IFormat
    {
        public UInt32 TimeoutMs;

        public EntFloatRWithAverage(IDevice dev, string uid, string format) : base(dev, uid, format)
        {
            TimeoutMs = 10000;
        }

        public float ValueAvg
        {
            // Returns the base Value unchanged, so any averaging comes from how Value itself is
            // computed.
            get { return Value; }
        }

        public bool IsRecent
        {
            // The comparison is strict, so a reading exactly TimeoutMs old no longer counts as
            // recent.
            get { return (TimeMsSinceLastUpdate) < TimeoutMs; }
        }
    }
}
