/*
 * Measures a fixed timeout from the moment of construction. The constructor stores the current
 * CompasStaticVars.CachedTickCount and a limit in milliseconds, and TimeIsUp compares the ticks
 * elapsed since then with that limit at each check.
 */
using System;
using ZalmeMex.Monitoring;

namespace ZalmeMex.TimeLib
{
    /// <summary>
    /// Measures a timeout against the tick count of CompasStaticVars.
    /// </summary>
    public class WaitForTicks
    {
        ///<summary>The Tick Count when the wait started</summary>
        private readonly Int32 _startTicks;
        /// <summary>
        /// Timeout in milliseconds, limited by the constructor to Int32.MaxValue.
        /// </summary>
        private readonly UInt32 _maxTicks;

        public Int32 StartTicks { get { return _startTicks; } }

        public WaitForTicks(TimeSpan time)
        {
            Double totalMilliseconds = time.TotalMilliseconds;
            if (totalMilliseconds>Int32.MaxValue)
            {
                throw new ArgumentOutOfRangeException("time", "Cannot wait for more than Int32.MaxValue milliseconds");
            }
            // The cast drops fractional milliseconds, so 1.9 ms waits 1 ms, and a zero span is up
            // at once.
            _maxTicks = (UInt32)totalMilliseconds;
            _startTicks = CompasStaticVars.CachedTickCount;
        }

        public bool TimeIsUp
        {
            get
            {
                // The unsigned difference keeps elapsed time correct across the Int32 wrap of the
                // tick counter.
                UInt32 passedTime = (UInt32)(CompasStaticVars.CachedTickCount - _startTicks);
                return passedTime >= _maxTicks;
            }
        }
    }
}
