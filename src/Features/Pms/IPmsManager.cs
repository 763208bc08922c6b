/*
 * Manager feature for Pms features. It holds a logger and an energy system, registers features,
 * finds an enabled feature by name, builds the enabled list from a string, and schedules or
 * cancels periodic functions by a period in milliseconds.
 */
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Scheduler;

namespace ZalmeMex.Features.Pms
{
	public interface IPmsManager : ICompasFeature
	{
		CircularLog Logger { get; }

		EnergySystem Es { get; }

		void RegisterFeature(IPmsFeature feature);

		IPmsFeature GetPmsFeatureInEnabled(string featureName);

		void InitListOfEnabled(string val);

		ScheduledFunction RegisterScheduledFunction(string name, ScheduledFunction.TheFunction function,int periodMs);

		void UnRegisterScheduledFunction(ScheduledFunction sf);
	}
}
