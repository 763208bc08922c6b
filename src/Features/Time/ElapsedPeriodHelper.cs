namespace ZalmeMex.Features.Time
{
    /// <summary>
    /// Tells when a period has passed: true the first time it is asked, then each time the period
    /// has passed since it last said true (the PMS health check publishes at that pace).
    /// </summary>
    public class ElapsedPeriodHelper
    {
        private bool _started;
        private int _lastTick;

        public bool IsElapsedOrNotStarted(long periodMs)
        {
            int now = TimeMgr.CachedTickCount;
            // The unsigned difference keeps the elapsed time right across the wrap of the tick count.
            if (!_started || (uint)(now - _lastTick) >= periodMs)
            {
                _started = true;
                _lastTick = now;
                return true;
            }
            return false;
        }
    }
}
