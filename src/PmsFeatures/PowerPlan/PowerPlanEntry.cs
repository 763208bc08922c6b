/*
 * One power value for the span Start to End, with its request time; the constructor takes power
 * after both times.
 */
using System;

namespace ZalmeMex.PmsFeatures.PowerPlan
{
    public class PowerPlanEntry
    {
        public int Power;
        public DateTime Start;
        public DateTime End;
        public DateTime RequestTime;

        public PowerPlanEntry(DateTime start, DateTime end, int power, DateTime requestTime)
        {
            Power = power;
            Start = start;
            End = end;
            RequestTime = requestTime;
        }
    }
}
