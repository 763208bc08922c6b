using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
	/// <summary>
	/// An energy meter of three phases: besides the totals, the measures of each phase, the neutral current and the
	/// average line-to-line voltage (each null when the meter does not give it).
	/// </summary>
	public interface IEnergyMeterThreePhase : IEnergyMeter
	{
		AcPhase AcPhaseA { get; }

		AcPhase AcPhaseB { get; }

		AcPhase AcPhaseC { get; }

		IEntryFloatR EntCurrentN { get; }

		IEntryFloatR EntVoltageLL { get; }
	}
}
