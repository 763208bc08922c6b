/*
 * Integer whose set value overrides a default only for a while. The setter restarts the
 * EntTimeOutSeconds timer and raises OnChange, and the getter returns the set value while that
 * timer is in override mode, then ValueDefault afterwards. The timer starts at 20 and can itself
 * be set to 0 (no override) or -1 (override never expires).
 */
namespace ZalmeMex.Entry
{
    public class EntIntWithDefaultOverride : IEntryInt,
                                             IEntry
    {
        public DelOnChange OnChange;

        public readonly EntIntCfAsOverrideTimer EntTimeOutSeconds;

        int _value;

        public int Value
        {
            get
            {
                // For example, with default 3 and Value set to 5, reads give 5 until the timer
                // expires, then 3 until Value is set again.
                if (EntTimeOutSeconds.IsInOverrideMode())
                {
                    return _value;
                }
                return ValueDefault;
            }
            set
            {
                // Reset comes first so that the new value starts a fresh override window.
                EntTimeOutSeconds.Reset();
                _value = value;
                if (OnChange != null)
                {
                    OnChange();
                }
            }
        }

        int _defaultValue;
        public int ValueDefault
        {
            get => this._defaultValue;
            set => this._defaultValue = value;
        }

        public EntIntWithDefaultOverride(int defaultValue)
        {
            EntTimeOutSeconds = new EntIntCfAsOverrideTimer(20);
            // This assignment starts an override window that holds the default. OnChange is still
            // null here, so no callback runs.
            Value = defaultValue;
            ValueDefault = defaultValue;
        }

        public EntIntWithDefaultOverride()
        {
            // No Reset happens and the timer starts timed out, so Value reads ValueDefault until
            // the first assignment.
            EntTimeOutSeconds = new EntIntCfAsOverrideTimer(20);
        }

        public string ValueString => Value.ToString();

        public object Obj => Value;

        EEntState _recordValidity;
        public EEntState EntState
        {
            get => this._recordValidity;
            set => this._recordValidity = value;
        }
    }
}
