/*
 * Maps the holding registers of a three-phase energy meter onto shared meter entries and per-phase
 * views. The constructor only creates the three AcPhase objects. InitiateRegisteryData must run
 * afterwards: it builds the register tables, registers each entry and hands the phase-specific
 * entries to PhaseA, PhaseB and PhaseC. A powerTag flag switches between two layouts. In that mode
 * the model, manufacturer, average and configuration entries are skipped, the active-energy
 * registers move and power values stay unscaled. The interface properties read back from
 * MeterEntries, so they reflect registered entries only after initialisation has run.
 */
using System.Collections.Generic;

using ZalmeMex.Abstractions;
using ZalmeMex.Devices.Rs485.EnergyMeter;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Devices.Rs485.Schneider
{
	public class ModbusSchneiderIem3Xxx : IEnergyMeterThreePhase
	{
		/// <summary>
		/// Passed in by the caller; InitiateRegisteryData fills its fields, and the Ent properties
		/// below read from it.
		/// </summary>
		public EntMeterEntries MeterEntries;
		public AcPhase PhaseA;
		public AcPhase PhaseB;
		public AcPhase PhaseC;
		/// <summary>
		/// Set from the powerTag argument at the start of InitiateRegisteryData and tested
		/// alongside that argument for the rest of the method.
		/// </summary>
		bool PowerTagMode = false;

		public ModbusSchneiderIem3Xxx(EntMeterEntries entMeterEntries)
		{
			PhaseA = new AcPhase();
			PhaseB = new AcPhase();
			PhaseC = new AcPhase();

			MeterEntries = entMeterEntries;
		}

		/// <summary>
		/// Call once after construction. Each table groups a contiguous register block with a
		/// refresh speed; the slow tables fix their speed, while the measurement table allows it to
		/// change.
		/// </summary>
		public void InitiateRegisteryData(IModbusDevice modbusDevice, bool powerTag)
		{
			PowerTagMode = powerTag;

			if (!powerTag)
			{
				// Model and manufacturer are two 20-register text fields at 49 and 69, which
				// exactly fill the 40-register block from 49 (49 + 40 = 89).
				var tableDevice = new ModbusHoldingRegTable(modbusDevice, 49, 40, MeterEntries.RefreshSpeedMsSlow) { AllowChangeRefreshSpeed = false };
				MeterEntries.MeterModel = tableDevice.RegisterEntryText(49, 20, Encoding.UTF8);
				MeterEntries.MeterManufacturer = tableDevice.RegisterEntryText(69, 20, Encoding.UTF8);
			}

			var tableStatus = new ModbusHoldingRegTable(modbusDevice, 1636, 1, MeterEntries.RefreshSpeedMsSlow);
			MeterEntries.MeterFirmware = tableStatus.RegisterEntryText(1636, 1, Encoding.SchneiderVersionAsUShortXYTTT);

			// One 86-register block from 2999 covers every measurement below. The last one, power
			// factor at 3083 with width 2, ends at 3084, inside 2999 + 86 = 3085. Each float takes
			// two registers, so per-phase values sit 2 apart (2999, 3001, 3003).
			var tableMeasurements = new ModbusHoldingRegTable(modbusDevice, 2999, 86, (uint)MeterEntries.RefreshSpeedMsFast) { AllowChangeRefreshSpeed = true };
			MeterEntries.I1 = tableMeasurements.RegisterEntryFloat(2999, 2);
			// Each phase exposes the same entry registered on MeterEntries, so the phase view and
			// the meter view read one value.
			PhaseA.EntCurrent = MeterEntries.I1;
			MeterEntries.I2 = tableMeasurements.RegisterEntryFloat(3001, 2);
			PhaseB.EntCurrent = MeterEntries.I2;
			MeterEntries.I3 = tableMeasurements.RegisterEntryFloat(3003, 2);
			PhaseC.EntCurrent = MeterEntries.I3;
			// Averages are registered only outside power-tag mode.
			if (!PowerTagMode)
				MeterEntries.Iavg = tableMeasurements.RegisterEntryFloat(3009, 2);

			MeterEntries.U12 = tableMeasurements.RegisterEntryFloat(3019, 2);
			PhaseA.EntVoltageLL = MeterEntries.U12;
			MeterEntries.U23 = tableMeasurements.RegisterEntryFloat(3021, 2);
			PhaseB.EntVoltageLL = MeterEntries.U23;
			MeterEntries.U31 = tableMeasurements.RegisterEntryFloat(3023, 2);
			PhaseC.EntVoltageLL = MeterEntries.U31;
			if (!PowerTagMode)
				MeterEntries.UllAvg = tableMeasurements.RegisterEntryFloat(3025, 2);

			MeterEntries.U1N = tableMeasurements.RegisterEntryFloat(3027, 2);
			PhaseA.EntVoltageLN = MeterEntries.U1N;
			MeterEntries.U2N = tableMeasurements.RegisterEntryFloat(3029, 2);
			PhaseB.EntVoltageLN = MeterEntries.U2N;
			MeterEntries.U3N = tableMeasurements.RegisterEntryFloat(3031, 2);
			PhaseC.EntVoltageLN = MeterEntries.U3N;
			if (!PowerTagMode)
				MeterEntries.UlnAvg = tableMeasurements.RegisterEntryFloat(3035, 2);

			// Per-phase and total active and reactive powers pass through FloatMultipliedBy1000
			// normally and through FloatNothing in power-tag mode; power factor uses FloatNothing
			// in both modes.
			var delegateMultiplyValue = SomeDelegatesBytesToFloat.FloatMultipliedBy1000;
			if (powerTag)
				delegateMultiplyValue = SomeDelegatesBytesToFloat.FloatNothing;

			MeterEntries.Pi1 = tableMeasurements.RegisterEntryFloat(3053, 2, delegateMultiplyValue);
			PhaseA.EntPower = MeterEntries.Pi1;
			MeterEntries.Pi2 = tableMeasurements.RegisterEntryFloat(3055, 2, delegateMultiplyValue);
			PhaseB.EntPower = MeterEntries.Pi2;
			MeterEntries.Pi3 = tableMeasurements.RegisterEntryFloat(3057, 2, delegateMultiplyValue);
			PhaseC.EntPower = MeterEntries.Pi3;
			MeterEntries.Ptoti = tableMeasurements.RegisterEntryFloat(3059, 2, delegateMultiplyValue);
			MeterEntries.Qtoti = tableMeasurements.RegisterEntryFloat(3067, 2, delegateMultiplyValue);
			MeterEntries.PowerFactorToti = tableMeasurements.RegisterEntryFloat(3083, 2, SomeDelegatesBytesToFloat.FloatNothing);

			var tableStatus2 = new ModbusHoldingRegTable(modbusDevice, 3109, 2, MeterEntries.RefreshSpeedMsSlow) { AllowChangeRefreshSpeed = false };
			MeterEntries.Frequencyi = tableStatus2.RegisterEntryFloat(3109, 2);

			// 60 registers from 3203 reach 3262, enough for the resettable import entry at 3255,
			// which ends at 3258. Each energy is 4 registers converted by
			// FloatDivideBy1000FromInt64.
			var tableEnergies = new ModbusHoldingRegTable(modbusDevice, 3203, 2 * 30, MeterEntries.RefreshSpeedMsSlow) { AllowChangeRefreshSpeed = false };
			// In power-tag mode import and export shift up one slot: import reads 3207, the export
			// address of the other layout, and export reads 3211. Reactive energies are not
			// registered in this mode.
			if (PowerTagMode)
			{
				MeterEntries.EnergyActiveImportGlobal = tableEnergies.RegisterEntryFloat(3207, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);
				MeterEntries.EnergyActiveExportGlobal = tableEnergies.RegisterEntryFloat(3211, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);
			}
			else
			{
				MeterEntries.EnergyActiveImportGlobal = tableEnergies.RegisterEntryFloat(3203, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);
				MeterEntries.EnergyActiveExportGlobal = tableEnergies.RegisterEntryFloat(3207, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);
				MeterEntries.EnergyReactiveImportGlobal = tableEnergies.RegisterEntryFloat(3219, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);
				MeterEntries.EnergyReactiveExportGlobal = tableEnergies.RegisterEntryFloat(3223, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);
			}
			
			MeterEntries.EnergyActiveImportGlobalResetable = tableEnergies.RegisterEntryFloat(3255, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);

			// 12 registers from 3517 hold three 4-register partial counters at 3517, 3521 and
			// 3525.
			var tableEnergiesPartials = new ModbusHoldingRegTable(modbusDevice, 3517, 2 * 6, MeterEntries.RefreshSpeedMsSlow) { AllowChangeRefreshSpeed = false };
			MeterEntries.EnergyActiveImportP1Resetable = tableEnergiesPartials.RegisterEntryFloat(3517, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);
			MeterEntries.EnergyActiveImportP2Resetable = tableEnergiesPartials.RegisterEntryFloat(3521, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);
			MeterEntries.EnergyActiveImportP3Resetable = tableEnergiesPartials.RegisterEntryFloat(3525, 4, SomeDelegatesBytesToFloat.FloatDivideBy1000FromInt64);

			if (!powerTag)
			{
				// Keys are raw mode codes; codes 3 to 7 all map to TriphaseLLL and codes 8 to 12
				// all map to TriphaseLLLN.
				MeterEntries.ModeMapping = new Dictionary<uint, MeterMode>()
				{
					{ 0, MeterMode.MonophaseLN },
					{ 1, MeterMode.MonophaseLL },
					{ 2, MeterMode.MonophaseLLN },
					{ 3, MeterMode.TriphaseLLL },
					{ 4, MeterMode.TriphaseLLL },
					{ 5, MeterMode.TriphaseLLL },
					{ 6, MeterMode.TriphaseLLL },
					{ 7, MeterMode.TriphaseLLL },
					{ 8, MeterMode.TriphaseLLLN },
					{ 9, MeterMode.TriphaseLLLN },
					{ 10, MeterMode.TriphaseLLLN },
					{ 11, MeterMode.TriphaseLLLN },
					{ 12, MeterMode.TriphaseLLLN },
					{ 13, MeterMode.MonophaseLLLN }
				};
				// Four consecutive one-register values, 2013 to 2016, each widened to uint by
				// UintNothingFromUshort.
				var tableConfig1 = new ModbusHoldingRegTable(modbusDevice, 2013, 4, MeterEntries.RefreshSpeedMsSlow) { AllowChangeRefreshSpeed = false };
				MeterEntries.NumberOfPhases = tableConfig1.RegisterEntryUint(2013, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
				MeterEntries.NumberOfWires = tableConfig1.RegisterEntryUint(2014, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
				MeterEntries.Mode = tableConfig1.RegisterEntryUint(2015, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
				MeterEntries.NominalFrequency = tableConfig1.RegisterEntryUint(2016, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
			}

		}

		/// <summary>
		/// Only voltage, power, frequency, neutral current and line-to-line voltage come from
		/// MeterEntries; the other totals return null.
		/// </summary>
		public IEntryFloatR EntCurrent => null;

		public IEntryFloatR EntVoltage => MeterEntries.UlnAvg;

		public IEntryFloatR EntPower => MeterEntries.Ptoti;

		public IEntryFloatR EntNetEnergy => null;

		public IEntryFloatR EntImportEnergy => null;

		public IEntryFloatR EntExportEnergy => null;

		public IEntryFloatR EntReactivePower => null;

		public IEntryFloatR EntApparentPower => null;

		public IEntryFloatR EntFrequency => MeterEntries.Frequencyi;

		public IEntryFloatR EntCosPhi => null;

		public IEntryFloatR EntNetApparentEnergy => null;

		public IEntryFloatR EntImportApparentEnergy => null;

		public IEntryFloatR EntExportApparentEnergy => null;

		public IEntryFloatR EntNetReactiveEnergy => null;

		public IEntryFloatR EntImportReactiveEnergy => null;

		public IEntryFloatR EntExportReactiveEnergy => null;

		public IEntryFloatR EntCurrentN => MeterEntries.In;

		public IEntryFloatR EntVoltageLL => MeterEntries.UllAvg;

		/// <summary>
		/// These are the objects built in the constructor, so they exist before initialisation but
		/// carry entries only after it.
		/// </summary>
		public AcPhase AcPhaseA => PhaseA;

		public AcPhase AcPhaseB => PhaseB;

		public AcPhase AcPhaseC => PhaseC;
	}
}
