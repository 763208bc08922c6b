namespace ZalmeMex.Abstractions
{
	/// <summary>
	/// An energy meter of a single phase: its measures are those of <see cref="IEnergyMeter"/>.
	/// </summary>
	public interface IEnergyMeterSinglePhase : IEnergyMeter
	{
	}
}
