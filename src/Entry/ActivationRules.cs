/*
 * Adapts a delegate to IAlarmLiveState, calling it again on every AlarmValue request so the alarm
 * state is always computed live.
 */
namespace ZalmeMex.Entry
{
    public class ActivationRules : IAlarmLiveState
    {
        private readonly EntryDelegates.ActivationRules _activationsRules;

        public ActivationRules (EntryDelegates.ActivationRules actRule)
        {
            _activationsRules = actRule;
        }

        public bool AlarmValue ()
        {
            return _activationsRules ();
        }
    }
}
