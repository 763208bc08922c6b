/*
 * Holds one float reading from a 1-Wire sensor along with the tick counts of its last request and
 * update. The value starts as NaN, and `Valid` and `EntState` report invalid until a reading
 * replaces it. Every assignment to `Value` stamps the update time from
 * `CompasStaticVars.CachedTickCount`.
 */
using System.Globalization;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.OneWire
{
    public class OneWireData : IEntryFloat, IEntry, IRefresh
    {
        public OneWireData(IStrPtr key)
        {
            _value = float.NaN;
            _lastRequestTime = CompasStaticVars.CachedTickCount;
            _lastUpdateTime = CompasStaticVars.CachedTickCount;
            Key = key;
        }

        public IStrPtr Key { get; private set; }
        /// <summary>
        /// Formats with two decimals in invariant culture; an unread value prints as NaN.
        /// </summary>
        public string ValueString => Value.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
        public object Obj => Value;
        float _value;
        public float Value
        {
            get => _value;
            // The time is stamped even when NaN is assigned, so `OneWireDevice`'s constructor sets
            // `LastUpdateTime` while the value stays invalid.
            set
            {
                LastUpdateTime = CompasStaticVars.CachedTickCount;
                _value = value;
            }
        }

        int _lastRequestTime;
        int _lastUpdateTime;
        public int LastRequestTime { get => _lastRequestTime; set => _lastRequestTime = value; }
        public int LastUpdateTime { get => _lastUpdateTime; set => _lastUpdateTime = value; }
        /// <summary>
        /// Both ages are plain differences of cached tick counts in milliseconds.
        /// </summary>
        public int TimeMsSinceLastRequest { get { return CompasStaticVars.CachedTickCount - LastRequestTime; } }
        public int TimeMsSinceLastUpdate { get { return CompasStaticVars.CachedTickCount - LastUpdateTime; } }

        /// <summary>
        /// Exposes the same age to `IRefresh` cast to unsigned.
        /// </summary>
        uint IRefresh.TimeMsSinceLastUpdate { get { return (uint)TimeMsSinceLastUpdate; } }

        /// <summary>
        /// Valid once a real value has come (the value starts as NaN).
        /// </summary>
        public bool Valid { get { return !float.IsNaN(_value); } }

        public EEntState EntState { get { return Valid ? EEntState.Valid : EEntState.Invalid; } }
    }
}
