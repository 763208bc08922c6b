/*
 * Holds the Modbus register entries of one energy meter and turns them into published elements,
 * then hides the ones the meter's wiring mode does not use. InitEquTables creates an element for
 * each entry that is not null and records each data element in _elements, keyed by its entry.
 * SwitchMode turns the wiring mode into four flags and passes groups of entries to Enable, which
 * sets Disabled on the elements recorded for them. SwitchMode can only act on entries that
 * InitEquTables has already recorded, so it must run after InitEquTables. Identity texts become
 * ElementDescription objects that are never recorded, so SwitchMode leaves them alone.
 */
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.Strings;
using MeterMode = ZalmeMex.Elements.SomeEnum.MeterMode;

namespace ZalmeMex.Devices.Rs485.EnergyMeter
{
	/// <summary>
	/// The register entries of one Modbus energy meter. A meter class fills the entries its
	/// registers hold and leaves the others null; InitEquTables publishes each entry that is set as
	/// an element, with the ids the energy meter equipment uses, and SwitchMode disables the
	/// elements that the wiring mode read from the meter does not use.
	/// </summary>
	public class EntMeterEntries
	{
		/// <summary>
		/// Polling period of the tables that may change their period, in milliseconds.
		/// </summary>
		public int RefreshSpeedMsFast = 1000;
		/// <summary>
		/// Polling period of the identity, configuration and energy tables, in milliseconds.
		/// </summary>
		public readonly uint RefreshSpeedMsSlow = 10000;

		// Wiring mode
		public ModbusHoldingRegEntUint Mode;
		public Dictionary<uint, MeterMode> ModeMapping;

		// Identity
		public ModbusHoldingRegEntText MeterModel;
		public ModbusHoldingRegEntText MeterManufacturer;
		public ModbusHoldingRegEntText MeterFirmware;
		public ModbusHoldingRegEntUint MeterSerialNumber;
		/// <summary>
		/// Set only when MeterModel is not null. InitEquTables never clears it, so if MeterModel is
		/// null on a later call, this keeps the description from the earlier call.
		/// </summary>
		public ElementDescription EdMeterModel;

		// Currents
		public ModbusHoldingRegEntFloat I1;
		public ModbusHoldingRegEntFloat I2;
		public ModbusHoldingRegEntFloat I3;
		public ModbusHoldingRegEntFloat In;
		public ModbusHoldingRegEntFloat Iavg;

		// Voltages
		public ModbusHoldingRegEntFloat U12;
		public ModbusHoldingRegEntFloat U23;
		public ModbusHoldingRegEntFloat U31;
		public ModbusHoldingRegEntFloat UllAvg;
		public ModbusHoldingRegEntFloat U1N;
		public ModbusHoldingRegEntFloat U2N;
		public ModbusHoldingRegEntFloat U3N;
		public ModbusHoldingRegEntFloat UlnAvg;

		// Powers
		public ModbusHoldingRegEntFloat Pi1;
		public ModbusHoldingRegEntFloat Pi2;
		public ModbusHoldingRegEntFloat Pi3;
		public ModbusHoldingRegEntFloat Ptoti;
		public ModbusHoldingRegEntFloat Qi1;
		public ModbusHoldingRegEntFloat Qi2;
		public ModbusHoldingRegEntFloat Qi3;
		public ModbusHoldingRegEntFloat Qtoti;
		public ModbusHoldingRegEntFloat Pmax;
		public ModbusHoldingRegEntFloat PowerFactorToti;
		public ModbusHoldingRegEntFloat Frequencyi;

		// Energies
		public ModbusHoldingRegEntFloat EnergyActiveImportGlobal;
		public ModbusHoldingRegEntFloat EnergyActiveExportGlobal;
		public ModbusHoldingRegEntFloat EnergyReactiveImportGlobal;
		public ModbusHoldingRegEntFloat EnergyReactiveExportGlobal;
		public ModbusHoldingRegEntFloat EnergyActiveImportGlobalResetable;
		public ModbusHoldingRegEntFloat EnergyActiveImportP1Resetable;
		public ModbusHoldingRegEntFloat EnergyActiveImportP2Resetable;
		public ModbusHoldingRegEntFloat EnergyActiveImportP3Resetable;

		// Configuration
		public ModbusHoldingRegEntFloat OperatingTime;
		public ModbusHoldingRegEntFloat CurrentTransformerRatio;
		public ModbusHoldingRegEntFloat VoltageTransformerRatio;
		public ModbusHoldingRegEntUint NumberOfPhases;
		public ModbusHoldingRegEntUint NumberOfWires;
		public ModbusHoldingRegEntUint NominalFrequency;

		/// <summary>
		/// The element made for each entry, so SwitchMode can disable it.
		/// </summary>
		private readonly Dictionary<IEntry, ElementData> _elements = new Dictionary<IEntry, ElementData>();

		/// <summary>
		/// Publishes every entry that is set. Data ids follow the energy meter equipment: voltages
		/// 1 to 8, frequency 21, currents 31 to 35, active powers 51 to 56, reactive powers 71 to
		/// 74, power factor 81, energies from 121.
		/// </summary>
		public void InitEquTables(LinkableElements linkableElements)
		{
			// Clearing first stops a repeated call from keeping the elements of an earlier call,
			// since an entry could otherwise still point to an element that is no longer in use.
			_elements.Clear();

			// The four identity entries become descriptions with their own ids 1 to 4. These ids
			// are separate from the data ids below, and none of these descriptions goes into
			// _elements.
			if (MeterModel != null)
				EdMeterModel = new ElementDescription(linkableElements, 1, CStrGeneric.ProductName, CStrGeneric.ProductInfo, null, MeterModel);
			if (MeterManufacturer != null)
				new ElementDescription(linkableElements, 2, CStrGeneric.Manufacturer, CStrGeneric.ProductInfo, null, MeterManufacturer);
			if (MeterFirmware != null)
				new ElementDescription(linkableElements, 3, CStrGeneric.FirmwareVersion, CStrGeneric.ProductInfo, null, MeterFirmware);
			if (MeterSerialNumber != null)
				new ElementDescription(linkableElements, 4, CStrGeneric.SerialNumber, CStrGeneric.ProductInfo, null, MeterSerialNumber);

			// Each AddData call does nothing for a null entry, so a meter that lacks a register
			// simply has no element at that id. The ids have gaps: 9 to 20, 55 and 57 to 70 are
			// never used.
			AddData(linkableElements, 1, CStrGeneric.AveragePhaseNeutral, CStrGeneric.Voltage, null, Unit.Volt, UlnAvg);
			AddData(linkableElements, 2, CStrGeneric.Phase1, CStrGeneric.Voltage, null, Unit.Volt, U1N);
			AddData(linkableElements, 3, CStrGeneric.Phase2, CStrGeneric.Voltage, null, Unit.Volt, U2N);
			AddData(linkableElements, 4, CStrGeneric.Phase3, CStrGeneric.Voltage, null, Unit.Volt, U3N);
			AddData(linkableElements, 5, CStrGeneric.AveragePhasePhase, CStrGeneric.Voltage, null, Unit.Volt, UllAvg);
			AddData(linkableElements, 6, CStrEnergyMeter.V12, CStrGeneric.Voltage, null, Unit.Volt, U12);
			AddData(linkableElements, 7, CStrEnergyMeter.V23, CStrGeneric.Voltage, null, Unit.Volt, U23);
			AddData(linkableElements, 8, CStrEnergyMeter.V31, CStrGeneric.Voltage, null, Unit.Volt, U31);

			AddData(linkableElements, 21, CStrGeneric.Global, CStrGeneric.Frequency, null, Unit.Hertz, Frequencyi);

			AddData(linkableElements, 31, CStrGeneric.Average, CStrGeneric.Current, null, Unit.Ampere, Iavg);
			AddData(linkableElements, 32, CStrGeneric.Phase1, CStrGeneric.Current, null, Unit.Ampere, I1);
			AddData(linkableElements, 33, CStrGeneric.Phase2, CStrGeneric.Current, null, Unit.Ampere, I2);
			AddData(linkableElements, 34, CStrGeneric.Phase3, CStrGeneric.Current, null, Unit.Ampere, I3);
			AddData(linkableElements, 35, CStrGeneric.Neutral, CStrGeneric.Current, null, Unit.Ampere, In);

			AddData(linkableElements, 51, CStrGeneric.Total, CStrGeneric.Power, CStrGeneric.Active, Unit.Watt, Ptoti);
			AddData(linkableElements, 52, CStrGeneric.Phase1, CStrGeneric.Power, CStrGeneric.Active, Unit.Watt, Pi1);
			AddData(linkableElements, 53, CStrGeneric.Phase2, CStrGeneric.Power, CStrGeneric.Active, Unit.Watt, Pi2);
			AddData(linkableElements, 54, CStrGeneric.Phase3, CStrGeneric.Power, CStrGeneric.Active, Unit.Watt, Pi3);
			AddData(linkableElements, 56, CStrGeneric.Maximum, CStrGeneric.Power, CStrGeneric.Active, Unit.Watt, Pmax);

			AddData(linkableElements, 71, CStrGeneric.Total, CStrGeneric.Power, CStrGeneric.Reactive, Unit.VoltAmpereReactive, Qtoti);
			AddData(linkableElements, 72, CStrGeneric.Phase1, CStrGeneric.Power, CStrGeneric.Reactive, Unit.VoltAmpereReactive, Qi1);
			AddData(linkableElements, 73, CStrGeneric.Phase2, CStrGeneric.Power, CStrGeneric.Reactive, Unit.VoltAmpereReactive, Qi2);
			AddData(linkableElements, 74, CStrGeneric.Phase3, CStrGeneric.Power, CStrGeneric.Reactive, Unit.VoltAmpereReactive, Qi3);

			AddData(linkableElements, 81, CStrGeneric.Global, CStrGeneric.Power, CStrGeneric.Factor, Unit.NoneNumber, PowerFactorToti);

			AddData(linkableElements, 121, CStrGeneric.Total, CStrGeneric.EnergyImport, CStrGeneric.Active, Unit.KiloWattHour, EnergyActiveImportGlobal);
			// The resettable import counters use the same group as the total import, but take
			// GroupConfigReset as their subgroup instead of Active. That is how ids 122 to 125
			// stand apart from id 121.
			AddData(linkableElements, 122, CStrGeneric.Total, CStrGeneric.EnergyImport, CStrEnergyMeter.GroupConfigReset, Unit.KiloWattHour, EnergyActiveImportGlobalResetable);
			AddData(linkableElements, 123, CStrGeneric.Phase1, CStrGeneric.EnergyImport, CStrEnergyMeter.GroupConfigReset, Unit.KiloWattHour, EnergyActiveImportP1Resetable);
			AddData(linkableElements, 124, CStrGeneric.Phase2, CStrGeneric.EnergyImport, CStrEnergyMeter.GroupConfigReset, Unit.KiloWattHour, EnergyActiveImportP2Resetable);
			AddData(linkableElements, 125, CStrGeneric.Phase3, CStrGeneric.EnergyImport, CStrEnergyMeter.GroupConfigReset, Unit.KiloWattHour, EnergyActiveImportP3Resetable);
			AddData(linkableElements, 131, CStrGeneric.Total, CStrGeneric.EnergyImport, CStrGeneric.Reactive, Unit.KiloVoltAmpereHourReactive, EnergyReactiveImportGlobal);
			AddData(linkableElements, 141, CStrGeneric.Total, CStrGeneric.EnergyExport, CStrGeneric.Active, Unit.KiloWattHour, EnergyActiveExportGlobal);
			AddData(linkableElements, 151, CStrGeneric.Total, CStrGeneric.EnergyExport, CStrGeneric.Reactive, Unit.KiloVoltAmpereHourReactive, EnergyReactiveExportGlobal);

			AddData(linkableElements, 161, CStrEnergyMeter.OperatingTime, CStrGeneric.Configuration, null, Unit.Hour, OperatingTime);
			AddData(linkableElements, 162, CStrEnergyMeter.CurrentTransformerRatio, CStrGeneric.Configuration, null, Unit.NoneNumber, CurrentTransformerRatio);
			AddData(linkableElements, 163, CStrEnergyMeter.VoltageTransformerRatio, CStrGeneric.Configuration, null, Unit.NoneNumber, VoltageTransformerRatio);
			AddData(linkableElements, 164, CStrEnergyMeter.PhasesNumber, CStrGeneric.Configuration, null, Unit.NoneNumber, NumberOfPhases);
			AddData(linkableElements, 165, CStrEnergyMeter.WiresNumber, CStrGeneric.Configuration, null, Unit.NoneNumber, NumberOfWires);
			AddData(linkableElements, 166, CStrEnergyMeter.NominalFrequency, CStrGeneric.Configuration, null, Unit.Hertz, NominalFrequency);
		}

		/// <summary>
		/// Every data element is created with RecordMode.DisabledByDefault. The dictionary is keyed
		/// by entry, so if one entry object were passed for two ids, both elements would be created
		/// but only the later one would be kept for SwitchMode.
		/// </summary>
		private void AddData(LinkableElements linkableElements, uint id, IStrPtr name, IStrPtr group, IStrPtr subgroup, Unit unit, IEntry entry)
		{
			if (entry == null)
				return;
			// Assigning through the indexer rather than calling Add means a repeated entry
			// replaces the stored element instead of throwing.
			_elements[entry] = new ElementData(linkableElements, id, name, group, subgroup, unit, entry, RecordMode.DisabledByDefault);
		}

		/// <summary>
		/// Enables the elements of the lines and the neutral that the wiring mode uses and disables
		/// the others. Unknown modes, and NoCurrentMode, keep every element enabled.
		/// </summary>
		public void SwitchMode(MeterMode mode)
		{
			// All flags start true, so any mode the switch does not name falls through and leaves
			// every element that Enable touches enabled.
			bool phase2 = true;
			bool phase3 = true;
			bool neutral = true;
			bool lineToLine = true;
			switch (mode)
			{
				// A single line with neutral: only the phase 1 current, power and energy remain,
				// along with U1N and UlnAvg. All line-to-line voltages are off.
				case MeterMode.MonophaseLN:
					phase2 = false;
					phase3 = false;
					lineToLine = false;
					break;
				// A single line measured between two lines: the neutral voltages and In are off,
				// while U12 and UllAvg stay on because lineToLine is still true.
				case MeterMode.MonophaseLL:
					phase2 = false;
					phase3 = false;
					neutral = false;
					break;
				// Two lines with neutral: phase 2 stays on, so U2N and U12 remain enabled. U23 and
				// U31 are turned off because they also need phase 3.
				case MeterMode.MonophaseLLN:
					phase3 = false;
					break;
				// Only lineToLine changes here, so U12, UllAvg, U23 and U31 are disabled, while
				// all three phases and the neutral stay enabled.
				case MeterMode.MonophaseLLLN:
					lineToLine = false;
					break;
				// Both three-wire modes share this case: only the neutral goes, which disables In,
				// U1N, U2N, U3N and UlnAvg.
				case MeterMode.TriphaseLLL:
				case MeterMode.TriphaseLLL2i:
					neutral = false;
					break;
			}

			// Each call sets the state both ways, so a later mode re-enables what an earlier mode
			// disabled. Phase 1 values, totals, frequency and configuration entries are never
			// passed here, so a mode change never touches them.
			Enable(phase2, I2, Pi2, Qi2, EnergyActiveImportP2Resetable);
			Enable(phase3, I3, Pi3, Qi3, EnergyActiveImportP3Resetable);
			// U1N and UlnAvg depend only on the neutral. U2N and U3N also need their own phase.
			// For example, MonophaseLN gives neutral true and phase2 false, so U1N stays on and
			// U2N goes off.
			Enable(neutral, In, U1N, UlnAvg);
			Enable(neutral && phase2, U2N);
			Enable(neutral && phase3, U3N);
			// U12 and UllAvg need only lineToLine. U23 and U31 also need phase 3, so MonophaseLLN
			// keeps U12 but drops U23 and U31.
			Enable(lineToLine, U12, UllAvg);
			Enable(lineToLine && phase3, U23, U31);
		}

		/// <summary>
		/// An entry that is null, or that has no recorded element (because it was null during
		/// InitEquTables or was set afterwards), is skipped without error.
		/// </summary>
		private void Enable(bool enabled, params IEntry[] entries)
		{
			foreach (IEntry entry in entries)
			{
				ElementData element;
				if (entry != null && _elements.TryGetValue(entry, out element))
					element.Disabled = !enabled;
			}
		}
	}
}
