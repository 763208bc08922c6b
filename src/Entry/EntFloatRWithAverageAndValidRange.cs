/*
 * Adds an inclusive valid range to a timed float reading, so callers can tell a recent in-range
 * value from a recent out-of-range or NaN one. When the reading is not recent, both checks return
 * false.
 */
using System;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Entry
{
    public class EntFloatRWithAverageAndValidRange : EntFloatRWithAverage
    {
        public float MinValid;
        public float MaxValid;

        public EntFloatRWithAverageAndValidRange(IDevice dev,
                                                 string uid,
                                                 string format,
                                                 float minValid,
                                                 float maxValid) : base(dev, uid, format)
        {
            MinValid = minValid;
            MaxValid = maxValid;
        }

        public bool IsRecentAndValid()
        {
            // Both bounds are inclusive, so with 0..100 the value 100 passes and 100.5 fails.
            return IsRecent && Value >= MinValid && Value <= MaxValid && !Single.IsNaN(Value);
        }

        public bool IsRecentAndInvalid()
        {
            // The NaN test is needed here because every comparison with NaN is false. Without it,
            // a recent NaN would count as neither valid nor invalid.
            return IsRecent && (Value < MinValid || Value > MaxValid || Single.IsNaN(Value));
        }
    }
}
