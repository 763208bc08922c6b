/*
 * Holds an alarm state that callers set directly and reports it unchanged.
 */
namespace ZalmeMex.Entry
{
    public class AlarmStateValue : IAlarmLiveState
    {
        public bool Value;

        public bool AlarmValue ()
        {
            return Value;
        }
    }
}
