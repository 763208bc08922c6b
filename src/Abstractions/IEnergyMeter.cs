using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
	/// <summary>
	/// The measures of an energy meter; a measure the meter does not give is null.
	/// </summary>
	public interface IEnergyMeter : ISystem
	{
		IEntryFloatR EntCurrent { get; }

		IEntryFloatR EntVoltage { get; }

		IEntryFloatR EntPower { get; }

		IEntryFloatR EntNetEnergy { get; }

		IEntryFloatR EntImportEnergy { get; }

		IEntryFloatR EntExportEnergy { get; }

		IEntryFloatR EntReactivePower { get; }

		IEntryFloatR EntApparentPower { get; }

		IEntryFloatR EntFrequency { get; }

		IEntryFloatR EntCosPhi { get; }

		IEntryFloatR EntNetApparentEnergy { get; }

		IEntryFloatR EntImportApparentEnergy { get; }

		IEntryFloatR EntExportApparentEnergy { get; }

		IEntryFloatR EntNetReactiveEnergy { get; }

		IEntryFloatR EntImportReactiveEnergy { get; }

		IEntryFloatR EntExportReactiveEnergy { get; }
	}
}
