/*
 * Implements a boolean entry whose own stored value counts only while the override timer is in
 * override mode. Otherwise reads fall back to the default entry. Every write calls Reset on the
 * timer, stores the value and then calls OnChange.
 */
namespace ZalmeMex.Entry
{
    public class EntBoolCfWithDefaultOverride : IEntryBool, IEntry
    {
        public DelOnChange OnChange;

        public readonly EntIntCfAsOverrideTimer EntTimeOutSeconds;

        private bool _value;

        public bool Value
        {
            get
            {
                // Outside override mode, the stored value is ignored and the default entry's value
                // is returned.
                return (EntTimeOutSeconds.IsInOverrideMode()) ? _value : EntValueDefault.Value;
            }
            set
            {
                // The timer is reset before the new value is stored, on every write.
                EntTimeOutSeconds.Reset();
                _value = value;
                if (OnChange != null)
                {
                    OnChange();
                }
            }
        }

        public EntBoolCf EntValueDefault { get; private set; }

        public EntBoolCfWithDefaultOverride (EntBoolCf entDefaultValue)
        {
            EntTimeOutSeconds = new EntIntCfAsOverrideTimer (20);
            EntValueDefault = entDefaultValue;
            // Copies the default value in through the setter, so the timer is reset. OnChange is
            // still null at this point, so no callback fires.
            Value = EntValueDefault.Value;
        }

        public EntBoolCfWithDefaultOverride ()
        {
            EntTimeOutSeconds = new EntIntCfAsOverrideTimer (20);
        }

        public string ValueString // IEntry
        {
            get { return Value.ToString(); }
        }

        public object Obj // IEntry
        {
            get { return Value; }
        }

        public EEntState EntState // IEntry
        {
            get { return EEntState.Valid; }
        }
    }
}
