/*
 * Holds one command: a power value for the window from Start to End, plus RequestTime, used to
 * rank overlapping commands.
 */
using System;

namespace ZalmeMex.SpecificLic.Syneno
{
    public class SynenoCommandDetail
    {
        public int Power;
        public DateTime Start;
        public DateTime End;
        public DateTime RequestTime;

        public SynenoCommandDetail(DateTime start, DateTime end, int power, DateTime requestTime)
        {
            Power = power;
            Start = start;
            End = end;
            RequestTime = requestTime;
        }
    }
}
