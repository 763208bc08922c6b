using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
	/// <summary>
	/// The measures of one phase of a three-phase energy meter, set by the meter; a measure it does not give stays
	/// null.
	/// </summary>
	public class AcPhase
	{
		public IEntryFloatR EntCurrent { get; set; }

		public IEntryFloatR EntVoltageLN { get; set; }

		public IEntryFloatR EntVoltageLL { get; set; }

		public IEntryFloatR EntPower { get; set; }

		public IEntryFloatR EntReactivePower { get; set; }

		public IEntryFloatR EntApparentPower { get; set; }

		public IEntryFloatR EntFrequency { get; set; }

		public IEntryFloatR EntCosPhi { get; set; }

		public IEntryFloatR EntNetEnergy { get; set; }

		public IEntryFloatR EntImportEnergy { get; set; }

		public IEntryFloatR EntExportEnergy { get; set; }

		public IEntryFloatR EntNetApparentEnergy { get; set; }

		public IEntryFloatR EntImportApparentEnergy { get; set; }

		public IEntryFloatR EntExportApparentEnergy { get; set; }

		public IEntryFloatR EntNetReactiveEnergy { get; set; }

		public IEntryFloatR EntImportReactiveEnergy { get; set; }

		public IEntryFloatR EntExportReactiveEnergy { get; set; }
	}
}
