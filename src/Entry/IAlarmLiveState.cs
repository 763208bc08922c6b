/*
 * Contract for objects that report the present value of their alarm as a bool.
 */
namespace ZalmeMex.Entry
{
	public interface IAlarmLiveState
	{
		bool AlarmValue();
	}
}
