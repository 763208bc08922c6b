using System;

namespace ZalmeMex.PmsFeatures.PowerPlan
{
    /// <summary>
    /// One command of a power plan: the power asked from Start (inclusive) to End (exclusive),
    /// both UTC, and when the request carrying it was received.
    /// </summary>
    public class PowerPlanEntry
    {
        public DateTime Start;
        public DateTime End;
        public int Power;
        public DateTime RequestTime;

        public PowerPlanEntry(DateTime startUtc, DateTime endUtc, int power, DateTime requestTime)
        {
            Start = startUtc;
            End = endUtc;
            Power = power;
            RequestTime = requestTime;
        }
    }
}
