/*
 * Integer setting that acts as an override timer, with range -1..86400. A value of 0 means never
 * in override and -1 means always. A positive value is a time limit counted from the last Reset.
 */
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Entry
{
    public class EntIntCfAsOverrideTimer : EntIntCf

    {
        /// <summary>
        /// Latched flag. Once set, IsInOverrideMode stays false for a positive Value until Reset
        /// clears it.
        /// </summary>
        bool _hasTimeout;

        public int TickLastRest { get; private set; }

        public void Reset()
        {
            TickLastRest = CompasStaticVars.CachedTickCount;
            _hasTimeout = false;
        }

        public EntIntCfAsOverrideTimer(int valuedef) : base(valuedef,
                                                            -1,
                                                            86400)
        {
            // Starts timed out, so a positive Value gives no override until the first Reset.
            _hasTimeout = true;
        }

        public bool IsInOverrideMode()
        {
            if (Value == 0)
            {
                return false;
            }
            if (Value == -1)
            {
                return true;
            }
            if (_hasTimeout)
            {
                return false;
            }
            // The limit passed is Value * 1000 (20 gives 20000), measured from TickLastRest.
            if (CompasStaticVars.CachedTimeIsUp(TickLastRest,
                                       Value * 1000))
            {
                _hasTimeout = true;
            }
            return !_hasTimeout;
        }
    }
}
