/*
 * Polls an IEM3150 energy meter over RS-485 Modbus and publishes its readings as monitoring
 * elements. CreateTables builds the description, alarm and data elements, whose getters read the
 * private fields, and keeps references to the data elements. RefreshData relies on those
 * references: it reads several blocks of holding registers, decodes them into the fields, sets or
 * clears LastReadTimeOut, which drives the communication-lost alarm, and enables or disables the
 * per-phase elements according to the power system code the meter reports. The helper methods turn
 * register pairs or quads into numbers.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ModbusDevice
{
	public class ModbusDeviceIem3150 : Rs485ModbusDevice
	{
		private float _year;
		private float _day;
		private float _month;
		private float _minutes;
		private float _hour;
		private float _millisecond;
		/// <summary>
		/// Raw power system code taken from the first register read; it selects which elements
		/// RefreshData enables.
		/// </summary>
		private ushort _powerSystem;
		private ushort _nominalFrequency;
		private float _currentPhase1;
		private float _currentPhase2;
		private float _currentPhase3;
		private float _voltage12;
		private float _voltage23;
		private float _voltage31;
		private float _voltage_1N;
		private float _voltage_2N;
		private float _voltage_3N;
		private float _frequency;
		private float _powerActiveTotal;
		private float _powerFactorTotal;
		private float _energyActiveTotalImport;
		private float _energyActivePartialImport;
		private float _energyActivePhase1Import;
		private float _energyActivePhase2Import;
		private float _energyActivePhase3Import;

		private ElementDescription _edeModel;
		private ElementDescription _edePowSys;
		private ElementDescription _edeNomFreq;
		/// <summary>
		/// Data element references are kept so RefreshData can change their Disabled flags.
		/// </summary>
		private ElementData _edI1;
		private ElementData _edI2;
		private ElementData _edI3;
		private ElementData _edU12;
		private ElementData _edU23;
		private ElementData _edU31;
		private ElementData _edV1N;
		private ElementData _edV2N;
		private ElementData _edV3N;
		private ElementData _edFrequency;
		private ElementData _edPtot;
		private ElementData _edPf;
		private ElementData _edEATI;
		private ElementData _edEAPI;
		private ElementData _edEAP1I;
		private ElementData _edEAP2I;
		private ElementData _edEAP3I;

		public ModbusDeviceIem3150(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
			: base(deviceInfo, compasMonitoringGlobals)
		{
		}


		// ---------- CreateTables -----------------------------------------

		public override void CreateTables(uint idOffset) {
			// Group name shared by every element of this device, so meters at different RS-485
			// addresses stay apart.
			var linkable = "Energy Meter IEM3150 " + InfoRs485.Rs485Address;
			// The descriptions, the alarm and the data elements each number their ids from
			// idOffset, so the same id appears in more than one kind of element.
			_edeModel = new ElementDescription(LinkableElements, idOffset, "Model", linkable, "",
				() => "IEM3150", null,
				"System Model"); ;
			// Shown as a whole number through F0; the text lists the codes that the switch in
			// RefreshData groups.
			_edePowSys = new ElementDescription(LinkableElements, idOffset + 1, "Power System", linkable, "",
				() => { return _powerSystem.ToString("F0", CompasStaticVars.TheNumberFormat); }, null,
				"Current Power System (0 = 1PH2W L-N, 1 = 1PH2W L - L, 2 = 1PH3W LL with N, 3 = 3PH3W, 11 = 3PH4W, 13 = 1PH4W Multi L with N"); ;
			_edeNomFreq = new ElementDescription(LinkableElements, idOffset + 2, "Nominal Frequency", linkable, "",
				() => _nominalFrequency.ToString("F0", CompasStaticVars.TheNumberFormat), null,
				"Nominal Frequency in Hertz"); ;
			// Reads LastReadTimeOut each time it is evaluated, so it follows the result of the
			// latest RefreshData.
			new ElementAlarm(LinkableElements, idOffset, "Communication Lost", linkable, SomeEnum.SeverityType.Major, 1,
				() => LastReadTimeOut,
				"Communication is lost with IEM3150 device");
			// Each data element gets a two-decimal text getter and a raw numeric getter; both read
			// the field when called, so they show whatever the last refresh stored.
			_edI1 = new ElementData(LinkableElements, idOffset, "I1", linkable, "", SomeEnum.Unit.Ampere,
				() => _currentPhase1.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _currentPhase1,
				true,
				"Current Phase 1");
			_edI2 = new ElementData(LinkableElements, idOffset + 1, "I2", linkable, "", SomeEnum.Unit.Ampere,
				() => _currentPhase2.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _currentPhase2,
				true,
				"Current Phase 2");
			_edI3 = new ElementData(LinkableElements, idOffset + 2, "I3", linkable, "", SomeEnum.Unit.Ampere,
				() => _currentPhase3.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _currentPhase3,
				true,
				"Current Phase 3");
			_edU12 = new ElementData(LinkableElements, idOffset + 3, "U12", linkable, "", SomeEnum.Unit.Volt,
				() => _voltage12.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _voltage12,
				true,
				"Line 1 to Line 2 Voltage");
			_edU23 = new ElementData(LinkableElements, idOffset + 4, "U23", linkable, "", SomeEnum.Unit.Volt,
				() => _voltage23.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _voltage23,
				true,
				"Line 2 to Line 3 Voltage");
			_edU31 = new ElementData(LinkableElements, idOffset + 5, "U31", linkable, "", SomeEnum.Unit.Volt,
				() => _voltage31.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _voltage31,
				true,
				"Line 3 to Line 1 Voltage");
			_edV1N = new ElementData(LinkableElements, idOffset + 6, "V1N", linkable, "", SomeEnum.Unit.Volt,
				() => _voltage_1N.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _voltage_1N,
				true,
				"Line 1 to Neutral Voltage");
			_edV2N = new ElementData(LinkableElements, idOffset + 7, "V2N", linkable, "", SomeEnum.Unit.Volt,
				() => _voltage_2N.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _voltage_2N,
				true,
				"Line 2 to Neutral Voltage");
			_edV3N = new ElementData(LinkableElements, idOffset + 8, "V3N", linkable, "", SomeEnum.Unit.Volt,
				() => _voltage_3N.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _voltage_3N,
				true,
				"Line 3 to Neutral Voltage");
			_edFrequency = new ElementData(LinkableElements, idOffset + 9, "Frequency", linkable, "", SomeEnum.Unit.hertz,
				() => _frequency.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _frequency,
				true,
				"Frequency");
			_edPtot = new ElementData(LinkableElements, idOffset + 10, "Ptot", linkable, "", SomeEnum.Unit.kW,
				() => _powerActiveTotal.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _powerActiveTotal,
				true,
				"Total Active Power");
			_edPf = new ElementData(LinkableElements, idOffset + 11, "PF", linkable, "", SomeEnum.Unit.None,
				() => _powerFactorTotal.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _powerFactorTotal,
				true,
				"Total Power Factor");
			_edEATI = new ElementData(LinkableElements, idOffset + 12, "Active Etot Import", linkable, "", SomeEnum.Unit.kWh,
				() => _energyActiveTotalImport.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _energyActiveTotalImport,
				true,
				"Total Active Energy Import");
			_edEAPI = new ElementData(LinkableElements, idOffset + 13, "Active Epart Import", linkable, "", SomeEnum.Unit.kWh,
				() => _energyActivePartialImport.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _energyActivePartialImport,
				true,
				"Partial Active Energy Import");
			_edEAP1I = new ElementData(LinkableElements, idOffset + 14, "Active E Phase 1 Import", linkable, "", SomeEnum.Unit.kWh,
				() => _energyActivePhase1Import.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _energyActivePhase1Import,
				true,
				"Phase 1 Active Energy Import");
			_edEAP2I = new ElementData(LinkableElements, idOffset + 15, "Active E Phase 2 Import", linkable, "", SomeEnum.Unit.kWh,
				() => _energyActivePhase2Import.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _energyActivePhase2Import,
				true,
				"Phase 2 Active Energy Import");
			_edEAP3I = new ElementData(LinkableElements, idOffset + 16, "Active E Phase 3 Import", linkable, "", SomeEnum.Unit.kWh,
				() => _energyActivePhase3Import.ToString("F2", CompasStaticVars.TheNumberFormat),
				() => _energyActivePhase3Import,
				true,
				"Phase 3 Active Energy Import");
		}

		//---------- RefreshData -----------------------------------------

		public override void RefreshData() {
			// Any exception from the reads or the decoding is caught below, marks the link as lost
			// and is logged instead of escaping.
			try {
				// Registers 2015 and 2016 hold the power system code and the nominal frequency; a
				// null result ends the refresh without touching LastReadTimeOut or any field.
				var arrayTemp = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 2015, 2);
				if (arrayTemp == null) { return; }
				// Each block is requested from its start register with the given count. Unlike the
				// first read, these results are used without a null check, so a null would raise
				// an exception during decoding, which the catch handles.
				var arrayCurrent = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 2999, 34);
				var arrayPActive = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 3059, 2);
				var arrayPfactor = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 3083, 3);
				var arrayFrequency = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 3109, 3);
				var arrayActiveEnergy = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 3203, 32);
				var arrayPartialActiveEnergy = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 3255, 20);
				var arrayPhaseActiveEnergy = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 3517, 12);
				// Every read has completed at this point, so a failing read leaves all fields at
				// their previous values.
				LastReadTimeOut = false;
				_powerSystem = arrayTemp[0];
				_nominalFrequency = arrayTemp[1];
				// Each float spans two registers, high word first: indices 0-1, 2-3 and 4-5 hold
				// the three phase currents.
				_currentPhase1 = GetFloatFromByteArray(arrayCurrent[0], arrayCurrent[1]);
				_currentPhase2 = GetFloatFromByteArray(arrayCurrent[2], arrayCurrent[3]);
				_currentPhase3 = GetFloatFromByteArray(arrayCurrent[4], arrayCurrent[5]);
				// Indices 20 to 25 hold the line-to-line voltages (registers 3019 to 3024) and 28 to
				// 33 the line-to-neutral ones (3027 to 3032), two registers each.
				_voltage12 = GetFloatFromByteArray(arrayCurrent[20], arrayCurrent[21]);
				_voltage23 = GetFloatFromByteArray(arrayCurrent[22], arrayCurrent[23]);
				_voltage31 = GetFloatFromByteArray(arrayCurrent[24], arrayCurrent[25]);
				_voltage_1N = GetFloatFromByteArray(arrayCurrent[28], arrayCurrent[29]);
				_voltage_2N = GetFloatFromByteArray(arrayCurrent[30], arrayCurrent[31]);
				_voltage_3N = GetFloatFromByteArray(arrayCurrent[32], arrayCurrent[33]);
				// Only the first two registers of the power factor and frequency blocks are
				// decoded.
				_powerFactorTotal = GetFloatFromByteArray(arrayPfactor[0], arrayPfactor[1]);
				_frequency = GetFloatFromByteArray(arrayFrequency[0], arrayFrequency[1]);
				_powerActiveTotal = GetFloatFromByteArray(arrayPActive[0], arrayPActive[1]);
				// Energies span four registers and decode as a 64-bit integer, which is divided by
				// 1000 before storing for elements declared in kWh; e.g. registers 0, 0, 1, 0x86A0
				// give 100000 and thus 100.0.
				_energyActiveTotalImport = GetFloatFromByteArray(arrayActiveEnergy[0], arrayActiveEnergy[1], arrayActiveEnergy[2], arrayActiveEnergy[3]) / 1000;
				_energyActivePartialImport = GetFloatFromByteArray(arrayPartialActiveEnergy[0], arrayPartialActiveEnergy[1], arrayPartialActiveEnergy[2], arrayPartialActiveEnergy[3]) / 1000;
				// Per-phase energies start at offsets 0, 4 and 8 of the 12-register block.
				_energyActivePhase1Import = GetFloatFromByteArray(arrayPhaseActiveEnergy[0], arrayPhaseActiveEnergy[1], arrayPhaseActiveEnergy[2], arrayPhaseActiveEnergy[3]) / 1000;
				_energyActivePhase2Import = GetFloatFromByteArray(arrayPhaseActiveEnergy[4], arrayPhaseActiveEnergy[5], arrayPhaseActiveEnergy[6], arrayPhaseActiveEnergy[7]) / 1000;
				_energyActivePhase3Import = GetFloatFromByteArray(arrayPhaseActiveEnergy[8], arrayPhaseActiveEnergy[9], arrayPhaseActiveEnergy[10], arrayPhaseActiveEnergy[11]) / 1000;
				// Single-phase codes leave only the phase 1 current and energy, the
				// line-to-neutral voltage and the totals enabled; the two three-phase codes enable
				// all seventeen data elements; 12 and any unlisted code leave the flags as they
				// were.
				switch (_powerSystem) {
					case 0: // L-N
					case 1: // L-L
					case 2: // LL+N
					case 13:
						_edI1.Disabled = false;
						_edI2.Disabled = true;
						_edI3.Disabled = true;
						_edU12.Disabled = true;
						_edU23.Disabled = true;
						_edU31.Disabled = true;
						_edV1N.Disabled = false;
						_edV2N.Disabled = true;
						_edV3N.Disabled = true;
						_edFrequency.Disabled = false;
						_edPtot.Disabled = false;
						_edPf.Disabled = false;
						_edEATI.Disabled = false;
						_edEAPI.Disabled = false;
						_edEAP1I.Disabled = false;
						_edEAP2I.Disabled = true;
						_edEAP3I.Disabled = true;
						break;
					case 3:  // 3 Phases, 3 Wires
					case 11: // 3 Phases, 4 Wires
						_edI1.Disabled = false;
						_edI2.Disabled = false;
						_edI3.Disabled = false;
						_edU12.Disabled = false;
						_edU23.Disabled = false;
						_edU31.Disabled = false;
						_edV1N.Disabled = false;
						_edV2N.Disabled = false;
						_edV3N.Disabled = false;
						_edFrequency.Disabled = false;
						_edPtot.Disabled = false;
						_edPf.Disabled = false;
						_edEATI.Disabled = false;
						_edEAPI.Disabled = false;
						_edEAP1I.Disabled = false;
						_edEAP2I.Disabled = false;
						_edEAP3I.Disabled = false;
						break;
					case 12:
						break;
				}
			} catch (Exception ex) {
				// Marks the link as lost so the communication-lost alarm fires; fields already
				// decoded in this round keep their new values and the rest keep their old ones.
				LastReadTimeOut = true;
				CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
			}
		}

		/// <summary>
		/// Joins two 16-bit words as an unsigned integer, high word first; e.g. hb 1 and lb 2 give
		/// 65538.
		/// </summary>
		public float GetFloatFrom2Short(ushort hb, ushort lb) {
			float hbf = hb;
			float lbf = lb;
			return hbf * 256 * 256 + lbf;
		}


		public float GetSignedFloatFrom2Short(ushort hb, ushort lb) {
			uint hbu = hb;
			uint lbu = lb;
			uint valu = (hbu) * 256 * 256 + lbu;
			var vals = (short)valu;
			return vals;
		}

		/// <summary>
		/// Lays the two words out as four big-endian bytes and reads them as an IEEE 754 single;
		/// e.g. hb 0x3F80 and lb 0 give 1.0. On little-endian hosts the bytes are reversed first
		/// because BitConverter uses the host's byte order.
		/// </summary>
		public float GetFloatFromByteArray(ushort hb, ushort lb) {
			byte[] tempByteArray = new byte[4];
			tempByteArray[0] = (byte)((hb & 0xFF00) >> 8);
			tempByteArray[1] = (byte)(hb & 0xFF);
			tempByteArray[2] = (byte)((lb & 0xFF00) >> 8);
			tempByteArray[3] = (byte)(lb & 0xFF);
			float ret;
			if (BitConverter.IsLittleEndian) { ret = BitConverter.ToSingle(ReverseBytes(tempByteArray), 0); }
			else { ret = BitConverter.ToSingle(tempByteArray, 0); }
			return ret;
		}

		/// <summary>
		/// Uses the same layout over four words, but the eight bytes are read as a signed 64-bit
		/// integer and only then converted to float, so the result is always a whole number.
		/// </summary>
		public float GetFloatFromByteArray(ushort hb, ushort m1b, ushort m2b, ushort lb) {
			byte[] tempByteArray = new byte[8];
			tempByteArray[0] = (byte)((hb & 0xFF00) >> 8);
			tempByteArray[1] = (byte)(hb & 0xFF);
			tempByteArray[2] = (byte)((m1b & 0xFF00) >> 8);
			tempByteArray[3] = (byte)(m1b & 0xFF);
			tempByteArray[4] = (byte)((m2b & 0xFF00) >> 8);
			tempByteArray[5] = (byte)(m2b & 0xFF);
			tempByteArray[6] = (byte)((lb & 0xFF00) >> 8);
			tempByteArray[7] = (byte)(lb & 0xFF);
			long ret;
			if (BitConverter.IsLittleEndian) { ret = BitConverter.ToInt64(ReverseBytes(tempByteArray), 0); }
			else { ret = BitConverter.ToInt64(tempByteArray, 0); }
			return ret;
		}

		/// <summary>
		/// Reverses the array in place and returns the same instance by swapping from both ends
		/// toward the middle; for four bytes, 0 swaps with 3 and 1 with 2.
		/// </summary>
		private static byte[] ReverseBytes(byte[] inArray) {
			var highCtr = inArray.Length - 1;
			for (var ctr = 0; ctr < inArray.Length / 2; ctr++) {
				var temp = inArray[ctr];
				inArray[ctr] = inArray[highCtr];
				inArray[highCtr] = temp;
				highCtr -= 1;
			}
			return inArray;
		}
	}
}
