using ZalmeMex.Devices;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Snmp;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Csv;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// Second is 0 and each following member is one step coarser.
	/// </summary>
	public enum RecordResolution
	{
		Second = 0,
		Minute,
		Hour,
		Day
	}
	/// <summary>
	/// DisabledByDefault is 0 and EnabledByDefault is 2, so the declaration order does not follow
	/// the numbers; DefaultLongForEnergyMeter is implicitly 4, one after MandatoryForBatTest.
	/// </summary>
	public enum RecordMode
	{
		Mandatory = 1,
		EnabledByDefault,
		DisabledByDefault = 0,
		MandatoryForBatTest = 3,
		DefaultLongForEnergyMeter,
		/// <summary>
		/// Recorded like the modes above (an energy meter's total active power that events are made from).
		/// </summary>
		EventProductionOnly
	}
}
