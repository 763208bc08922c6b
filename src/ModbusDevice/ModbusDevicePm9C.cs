/*
 * Exposes a three-phase energy meter on an RS-485 Modbus line as monitoring elements. CreateTables
 * registers an alarm, data points, configuration entries and reset controls, and their lambdas
 * read the cached fields of this class. RefreshData fills those fields on each poll. It first
 * writes any queued reset code, then reads 56 measurement registers starting at 1000 and 5
 * configuration registers starting at 100, scales the 32-bit values, and enables or disables
 * per-phase elements according to the reported system type. CreateTables must run before
 * RefreshData: otherwise the enable step dereferences null element fields, the exception is caught
 * and the poll counts as a timeout.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ModbusDevice
{
	/// <summary>
	/// Reset controls only queue a command code. Nothing is written to the device until the next
	/// RefreshData call.
	/// </summary>
	public class ModbusDevicePm9C : Rs485ModbusDevice
	{
		/// <summary>
		/// Cached measurements in engineering units. Only RefreshData writes them, and the element
		/// lambdas read them whenever the monitoring layer asks, so a display shows the last
		/// successful poll.
		/// </summary>
		private float _currentPhase1;
		private float _currentPhase2;
		private float _currentPhase3;
		private float _currentNeutral;
		private float _voltage12;
		private float _voltage23;
		private float _voltage31;
		private float _voltage_1N;
		private float _voltage_2N;
		private float _voltage_3N;
		private float _frequency;
		private float _powerActiveTotal;
		private float _powerReactiveTotal;
		private float _powerApparentTotal;
		private float _powerFactorTotal;
		/// <summary>
		/// Raw sector code from the device. The PF Sector element shows 1 as Inductive, 2 as
		/// Capacitive and any other value as Error.
		/// </summary>
		private uint _powerFactorSector;
		private float _powerDemand;
		private float _powerDemandMax;
		private float _operatingTimeCounter;
		private float _activeEnergyTotalCounter;
		private float _reactiveEnergyTotalCounter;
		private float _activeEnergyPartialCounter;
		private float _activePowerPhase1;
		private float _activePowerPhase2;
		private float _activePowerPhase3;
		private float _reactivePowerPhase1;
		private float _reactivePowerPhase2;
		private float _reactivePowerPhase3;
		/// <summary>
		/// Set only by the Current Transformer Ratio setter, which passes bounds 1 and 500 to the
		/// parse helper. The displayed ratio comes from _confCurrentTransformerRatioRead instead.
		/// </summary>
		private ushort _confCurrentTransformerRatio;
		/// <summary>
		/// Set only by the Voltage Transformer Ratio setter, with bounds 0.1 and 500.0. The
		/// displayed value comes from _confVoltageTransformerRatioRead.
		/// </summary>
		private float _confVoltageTransformerRatio;
		/// <summary>
		/// The *Read fields mirror holding registers 100 to 104 as last reported by the device, so
		/// the configuration getters show the device's state and not the locally entered values.
		/// </summary>
		private ushort _confCurrentTransformerRatioRead;
		private float _confVoltageTransformerRatioRead;
		private ushort _confSystemTypeRead;
		private ushort _confTypeOfPowerDemandRead;
		private ushort _confDemandCalculationIntervalRead;

		/// <summary>
		/// Element handles are kept in fields so that RefreshData can toggle Disabled once it knows
		/// the wiring type. They are null until CreateTables runs.
		/// </summary>
		private ElementData _edI1;
		private ElementData _edI2;
		private ElementData _edI3;
		private ElementData _edIn;
		private ElementData _edU12;
		private ElementData _edU23;
		private ElementData _edU31;
		private ElementData _edV1N;
		private ElementData _edV2N;
		private ElementData _edV3N;
		private ElementData _edP1;
		private ElementData _edP2;
		private ElementData _edP3;
		private ElementData _edQ1;
		private ElementData _edQ2;
		private ElementData _edQ3;
		private ElementData _edFrequency;
		private ElementData _edPtot;
		private ElementData _edQtot;
		private ElementData _edStot;
		private ElementData _edPf;
		private ElementData _edPfSector;
		private ElementData _edPowerDemand;
		private ElementData _edPowerDemandMax;
		private ElementData _edOperatingTimeCounter;
		private ElementData _edActiveEnergyTotalCounter;
		private ElementData _edReactiveEnergyTotalCounter;
		private ElementData _edActiveEnergyPartialCounter;

		/// <summary>
		/// Pending reset code, where zero means nothing is pending. There is a single slot, so a
		/// second control press before the next poll replaces the first code.
		/// </summary>
		private ushort _resetCmdToSend;

		public ModbusDevicePm9C(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
			: base(deviceInfo, compasMonitoringGlobals)
		{
		}

		/// <summary>
		/// Alarm, data, config and control elements each number their ids from idOffset
		/// independently, so the data points use idOffset to idOffset+27 and the controls use
		/// idOffset to idOffset+4.
		/// </summary>
		public override void CreateTables(uint idOffset)
		{
			// The bus address is appended so that several meters on the same line get distinct
			// names.
			string fullName = "Energy Meter PM9C " + InfoRs485.Rs485Address;

			// The alarm condition is a lambda, so it reflects LastReadTimeOut at evaluation time.
			// RefreshData sets that flag to true on any exception and to false after a non-null
			// measurement read.
			new ElementAlarm(LinkableElements, idOffset,
							 "Communication Lost", "PM9C " + fullName,
							 SomeEnum.SeverityType.Major, 1,
							 () => { return LastReadTimeOut; },
							 "Communication is lost with PM9C device");

			// Each data point has two lambdas. The first formats the cached value with two
			// decimals in the shared number format, and the second returns the raw value.
			_edI1 = new ElementData(LinkableElements, idOffset,
									"I1", fullName, "", SomeEnum.Unit.Ampere,
									() => { return _currentPhase1.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _currentPhase1; },
									true, "Current Phase 1");
			_edI2 = new ElementData(LinkableElements, idOffset + 1,
									"I2", fullName, "", SomeEnum.Unit.Ampere,
									() => { return _currentPhase2.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _currentPhase2; },
									true, "Current Phase 2");
			LinkableElements.Add(_edI2);
			_edI3 = new ElementData(LinkableElements, idOffset + 2,
									"I3", fullName, "", SomeEnum.Unit.Ampere,
									() => { return _currentPhase3.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _currentPhase3; },
									true, "Current Phase 3");
			_edIn = new ElementData(LinkableElements, idOffset + 3,
									"IN", fullName, "", SomeEnum.Unit.Ampere,
									() => { return _currentNeutral.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _currentNeutral; },
									true, "Current Neutral");
			_edU12 = new ElementData(LinkableElements, idOffset + 4,
									 "U12", fullName, "", SomeEnum.Unit.Volt,
									 () => { return _voltage12.ToString("F2", CompasStaticVars.TheNumberFormat); },
									 () => { return _voltage12; },
									 true, "line 1 to line 2 voltage");
			_edU23 = new ElementData(LinkableElements, idOffset + 5,
									 "U23", fullName, "", SomeEnum.Unit.Volt,
									 () => { return _voltage23.ToString("F2", CompasStaticVars.TheNumberFormat); },
									 () => { return _voltage23; },
									 true, "line 2 to line 3 voltage");
			_edU31 = new ElementData(LinkableElements, idOffset + 6,
									 "U31", fullName, "", SomeEnum.Unit.Volt,
									 () => { return _voltage31.ToString("F2", CompasStaticVars.TheNumberFormat); },
									 () => { return _voltage31; },
									 true, "line 3 to line 1 voltage");
			_edV1N = new ElementData(LinkableElements, idOffset + 7,
									 "V1N", fullName, "", SomeEnum.Unit.Volt,
									 () => { return _voltage_1N.ToString("F2", CompasStaticVars.TheNumberFormat); },
									 () => { return _voltage_1N; },
									 true, "line 1 to Neutral voltage");
			_edV2N = new ElementData(LinkableElements, idOffset + 8,
									 "V2N", fullName, "", SomeEnum.Unit.Volt,
									 () => { return _voltage_2N.ToString("F2", CompasStaticVars.TheNumberFormat); },
									 () => { return _voltage_2N; },
									 true, "line 2 to Neutral voltage");
			_edV3N = new ElementData(LinkableElements, idOffset + 9,
									 "V3N", fullName, "", SomeEnum.Unit.Volt,
									 () => { return _voltage_3N.ToString("F2", CompasStaticVars.TheNumberFormat); },
									 () => { return _voltage_3N; },
									 true, "line 3 to Neutral voltage");
			// Frequency is stored in hertz after RefreshData divides the register pair by 100.
			_edFrequency = new ElementData(LinkableElements, idOffset + 10,
									       "Frequency", fullName, "", SomeEnum.Unit.hertz,
									       () => { return _frequency.ToString("F2", CompasStaticVars.TheNumberFormat); },
									       () => { return _frequency; },
										   true, "frequency");
			_edPtot = new ElementData(LinkableElements, idOffset + 11,
									  "Ptot", fullName, "", SomeEnum.Unit.kW,
									  () => { return _powerActiveTotal.ToString("F2", CompasStaticVars.TheNumberFormat); },
									  () => { return _powerActiveTotal; },
									  true, "total active power");
			_edQtot = new ElementData(LinkableElements, idOffset + 12,
									  "Qtot", fullName, "", SomeEnum.Unit.kvar,
									  () => { return _powerReactiveTotal.ToString("F2", CompasStaticVars.TheNumberFormat); },
									  () => { return _powerReactiveTotal; },
									  true, "total reactive power");
			_edStot = new ElementData(LinkableElements, idOffset + 13,
			                          "Stot", fullName, "", SomeEnum.Unit.kVA,
			                          () => { return _powerApparentTotal.ToString("F2", CompasStaticVars.TheNumberFormat); },
			                          () => { return _powerApparentTotal; },
									  true, "total apparent power");
			_edPf = new ElementData(LinkableElements, idOffset + 14,
			                        "PF", fullName, "", SomeEnum.Unit.None,
			                        () => { return _powerFactorTotal.ToString("F2", CompasStaticVars.TheNumberFormat); },
			                        () => { return _powerFactorTotal; },
									true, "total power factor");
			// The sector is a code and not a measurement, so its text lambda maps codes to labels
			// instead of formatting a number.
			_edPfSector = new ElementData(LinkableElements, idOffset + 15,
			                              "PF Sector", fullName, "", SomeEnum.Unit.None,
			                              () => { return (_powerFactorSector == 1) ? "Inductive" : (_powerFactorSector == 2) ? "Capacitive" : "Error"; },
			                              () => { return _powerFactorSector; },
										  false, "Power factor sector - Inductive or Capacitive");
			_edPowerDemand = new ElementData(LinkableElements, idOffset + 16,
			                                 "Power Demand", fullName, "", SomeEnum.Unit.kW,
			                                 () => { return _powerDemand.ToString("F2", CompasStaticVars.TheNumberFormat); },
			                                 () => { return _powerDemand; },
											 true, "Power demand");
			_edPowerDemandMax = new ElementData(LinkableElements, idOffset + 17,
			                                    "Power Demand Max", fullName, "", SomeEnum.Unit.kW,
			                                    () => { return _powerDemandMax.ToString("F2", CompasStaticVars.TheNumberFormat); },
			                                    () => { return _powerDemandMax; },
												true, "Power Demand Max");
			_edOperatingTimeCounter = new ElementData(LinkableElements, idOffset + 18,
			                                          "Operating Time Counter", fullName, "", SomeEnum.Unit.hour,
			                                          () => { return _operatingTimeCounter.ToString("F2", CompasStaticVars.TheNumberFormat); },
			                                          () => { return _operatingTimeCounter; },
													  false, "Operating Time Counter");
			// The energy counters use F0 because RefreshData stores them unscaled, as whole
			// register counts.
			_edActiveEnergyTotalCounter = new ElementData(LinkableElements, idOffset + 19,
			                                              "Active Energy Total Counter", fullName, "", SomeEnum.Unit.kWh,
			                                              () => { return _activeEnergyTotalCounter.ToString("F0", CompasStaticVars.TheNumberFormat); },
			                                              () => { return _activeEnergyTotalCounter; },
														  true, "Active energy total counter");
			_edReactiveEnergyTotalCounter = new ElementData(LinkableElements, idOffset + 20,
			                                                "Reactive Energy Total Counter", fullName, "", SomeEnum.Unit.kvarh,
			                                                () => { return _reactiveEnergyTotalCounter.ToString("F0", CompasStaticVars.TheNumberFormat); },
			                                                () => { return _reactiveEnergyTotalCounter; },
															true, "Reactive energy total counter");
			_edActiveEnergyPartialCounter = new ElementData(LinkableElements, idOffset + 21,
			                                                "Active Energy Partial Counter", fullName, "", SomeEnum.Unit.kWh,
			                                                () => { return _activeEnergyPartialCounter.ToString("F0", CompasStaticVars.TheNumberFormat); },
			                                                () => { return _activeEnergyPartialCounter; },
															true, "Active energy partial counter");
			// The per-phase powers use ids 22 to 27, after the counters, so their ids do not
			// follow the order of the fields.
			_edP1 = new ElementData(LinkableElements, idOffset + 22, "P1", fullName, "", SomeEnum.Unit.kW,
									() => { return _activePowerPhase1.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _activePowerPhase1; },
									true, "phase 1 active power");
			_edP2 = new ElementData(LinkableElements, idOffset + 23, "P2", fullName, "", SomeEnum.Unit.kW,
									() => { return _activePowerPhase2.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _activePowerPhase2; },
									true, "phase 2 active power");
			_edP3 = new ElementData(LinkableElements, idOffset + 24, "P3", fullName, "", SomeEnum.Unit.kW,
									() => { return _activePowerPhase3.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _activePowerPhase3; },
									true, "phase 3 active power");
			_edQ1 = new ElementData(LinkableElements, idOffset + 25, "Q1", fullName, "", SomeEnum.Unit.kvar,
									() => { return _reactivePowerPhase1.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _reactivePowerPhase1; },
									true, "phase 1 reactive power");
			_edQ2 = new ElementData(LinkableElements, idOffset + 26, "Q2", fullName, "", SomeEnum.Unit.kvar,
									() => { return _reactivePowerPhase2.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _reactivePowerPhase2; },
									true, "phase 2 reactive power");
			_edQ3 = new ElementData(LinkableElements, idOffset + 27, "Q3", fullName, "", SomeEnum.Unit.kvar,
									() => { return _reactivePowerPhase3.ToString("F2", CompasStaticVars.TheNumberFormat); },
									() => { return _reactivePowerPhase3; },
									true, "phase 3 reactive power");

			// The getter shows the ratio read back from register 100. The setter stores the parsed
			// text in _confCurrentTransformerRatio and returns Ok whatever the parse outcome. The
			// range is built from the field's value at the time CreateTables runs, which is 0 on
			// first creation.
			new ElementConfig(LinkableElements, idOffset,
			                  "Current Transformer Ratio", fullName, "",
			                  SomeEnum.Unit.None,
							  () => { return _confCurrentTransformerRatioRead.ToString("F0", CompasStaticVars.TheNumberFormat); },
			                  (value2) =>
			                  {
								  SomeFunctions.TryParseAndWriteUShort(value2, ref _confCurrentTransformerRatio, 1, 500);
								  return SomeEnum.SetValueCode.Ok;
			                  },
							  "Current transformer Ratio",
							  SomeFunctions.Range(1, 500, _confCurrentTransformerRatio));

			new ElementConfig(LinkableElements, idOffset + 1,
							  "Voltage Transformer Ratio", fullName, "",
			                  SomeEnum.Unit.None,
			                  () => { return _confVoltageTransformerRatioRead.ToString("F1", CompasStaticVars.TheNumberFormat); },
			                  (value2) =>
								  {
									  SomeFunctions.TryParseAndWriteFloat(value2, ref _confVoltageTransformerRatio, 0.1f, 500.0f);
									  return SomeEnum.SetValueCode.Ok;
								  },
							  "Voltage Transformer Ratio",
							  SomeFunctions.Range(0.1, 500.0, _confVoltageTransformerRatio));
			// Read-only from this side: the setter always returns CommandCanceled. The getter maps
			// register codes 0 to 3 to wiring labels and shows ERROR for any other code.
			new ElementConfig(LinkableElements, idOffset + 2,
							  "System Type", fullName, "",
			                  SomeEnum.Unit.None,
							  () => 
			                      {
									  switch (_confSystemTypeRead)
									  {
										  case 0: return "4-3 Ct";
										  case 1: return "3-3 Ct";
										  case 2: return "3-2 Ct";
										  case 3: return "2-1 Ct";
										  default: return "ERROR";
									  }
								  },
			                  ((a) => { return SomeEnum.SetValueCode.CommandCanceled; }),
							  SomeEnum.ECType.Pm9CSystemType,
							  "System type: 0(4-3 Ct); 1(3-3 Ct); 2(3-2 Ct); 3(2-1 Ct)", "");

			// Also read-only: every write attempt returns BadArgument. Codes 0 to 2 map to the
			// three kinds of power, and anything else shows ERROR.
			new ElementConfig(LinkableElements, idOffset + 3,
			                  "Type Of Power Demand", fullName, "",
			                  SomeEnum.Unit.None,
							  () 
			                      =>
								  {
									  switch (_confTypeOfPowerDemandRead)
									  {
										  case 0: return "Active Power";
										  case 1: return "Reactive Power";
										  case 2: return "Apparent Power";
										  default: return "ERROR";
									  }
								  },
			                  ((a) => { return SomeEnum.SetValueCode.BadArgument; }),
							  SomeEnum.ECType.Pm9CTypeOfPowerDemand,
							  "Active Power, Reactive Power, Apparent Power", "");

			// Each control queues its own code through PrepareSendResetCmd and reports
			// CommandExecuted right away, before the device has received anything.
			new ElementControl(LinkableElements, idOffset,
			                   "Reset Active Energy Partial Counter", fullName, "",
							   (a) => 
			                       {
									   PrepareSendResetCmd(1);
									   return SomeEnum.SetValueCode.CommandExecuted;
								   },
							   "Reset active energy partial counter");
			new ElementControl(LinkableElements, idOffset + 1,
			                   "Reset Reactive Energy Total Counter", fullName, "",
							   (a) =>
								   {
									   PrepareSendResetCmd(2);
									   return SomeEnum.SetValueCode.CommandExecuted;
			                       },
							   "Reset reactive energy total counter");
			new ElementControl(LinkableElements, idOffset + 2,
			                   "Reset Operating Time Counter", fullName, "",
							   (a) => 
			                       {
									   PrepareSendResetCmd(8);
									   return SomeEnum.SetValueCode.CommandExecuted;
								   },
							   "Reset operating time counter");
			new ElementControl(LinkableElements, idOffset + 3,
			                   "Reset Maximum Power Demand", fullName, "",
							   (a) => 
			                       {
									   PrepareSendResetCmd(16);
									   return SomeEnum.SetValueCode.CommandExecuted;
								   },
							   "Reset maximum power demand");
			new ElementControl(LinkableElements, idOffset + 4,
			                   "Reset All", fullName, "",
							   (a) =>
			                       {
									   // This code is meant to cover all four resets at once,
									   // according to the element's own description.
									   PrepareSendResetCmd(0x1000);
									   return SomeEnum.SetValueCode.CommandExecuted;
								   },
							   "Reset active energy partial counter, reactive energy total counter, operating time counter, maximum power demand");
		}

		/// <summary>
		/// Overwrites any pending code. RefreshData sends it to register 200 and then clears it.
		/// </summary>
		public void PrepareSendResetCmd(ushort cmd)
		{
			_resetCmdToSend = cmd;
		}

		/// <summary>
		/// Runs one poll cycle. Any exception, including one raised halfway through decoding,
		/// leaves the fields assigned so far updated and marks the link as lost.
		/// </summary>
		public override void RefreshData()
		{
			try
			{
				//first send pending reset commands
				if (_resetCmdToSend != 0)
				{
					// The write happens before the read, so counters cleared by the reset are read
					// back within the same poll. If the write throws, the code stays pending and
					// is sent again on the next poll.
					MyModbusMaster.WriteSingleRegister(Rs485Address, 200, _resetCmdToSend);
					_resetCmdToSend = 0;
				}

				// The 56 registers form 28 pairs of 32-bit values, each stored high word first at
				// even offsets.
				ushort[] buffer = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 1000, 56);
				if (buffer==null)
				{
					// A null reply returns early without touching LastReadTimeOut, so the previous
					// values and the previous alarm state remain.
					return;
				}
				LastReadTimeOut = false;

				// Currents and voltages come in thousandths. For example, buffer[0]=0 and
				// buffer[1]=12345 give 12345 / 1000 = 12.345 A.
				_currentPhase1 = GetFloatFrom2Short(buffer[0], buffer[1])/1000.0f;
				_currentPhase2 = GetFloatFrom2Short(buffer[2], buffer[3])/1000.0f;
				_currentPhase3 = GetFloatFrom2Short(buffer[4], buffer[5])/1000.0f;
				_currentNeutral = GetFloatFrom2Short(buffer[6], buffer[7])/1000.0f;
				_voltage12 = GetFloatFrom2Short(buffer[8], buffer[9])/1000.0f;
				_voltage23 = GetFloatFrom2Short(buffer[10], buffer[11])/1000.0f;
				_voltage31 = GetFloatFrom2Short(buffer[12], buffer[13]) / 1000.0f;
				_voltage_1N = GetFloatFrom2Short(buffer[14], buffer[15]) / 1000.0f;
				_voltage_2N = GetFloatFrom2Short(buffer[16], buffer[17]) / 1000.0f;
				_voltage_3N = GetFloatFrom2Short(buffer[18], buffer[19]) / 1000.0f;
				// Frequency comes in hundredths: a pair 0 and 5000 gives 50.00 Hz.
				_frequency = GetFloatFrom2Short(buffer[20], buffer[21])/100.0f;
				// Total active and reactive power and the power factor use signed decoding, so a
				// pair 0xFFFF, 0xFF9C gives -100 and then -1.00 after scaling.
				_powerActiveTotal = GetSignedFloatFrom2Short(buffer[22], buffer[23]) / 100.0f;
				_powerReactiveTotal = GetSignedFloatFrom2Short(buffer[24], buffer[25]) / 100.0f;
				// Apparent power is decoded unsigned, unlike P and Q, and is scaled by 1/100.
				_powerApparentTotal = GetFloatFrom2Short(buffer[26], buffer[27]) / 100.0f;
				_powerFactorTotal = GetSignedFloatFrom2Short(buffer[28], buffer[29]) / 100.0f;
				// The sector code is read unscaled and truncated to uint to match the 1 and 2
				// codes used by its element.
				_powerFactorSector = (uint) GetFloatFrom2Short(buffer[30], buffer[31]);

				_powerDemand = GetFloatFrom2Short(buffer[32], buffer[33]) / 100.0f;
				_powerDemandMax = GetFloatFrom2Short(buffer[34], buffer[35]) / 100.0f;
				// The operating time is scaled by 1/100, so a pair 0 and 250 shows as 2.50 hours.
				_operatingTimeCounter = GetFloatFrom2Short(buffer[36], buffer[37]) / 100.0f;
				// The energy counters are kept as raw counts with no scaling, which matches their
				// F0 display.
				_activeEnergyTotalCounter = GetFloatFrom2Short(buffer[38], buffer[39]);
				_reactiveEnergyTotalCounter = GetFloatFrom2Short(buffer[40], buffer[41]);
				_activeEnergyPartialCounter = GetFloatFrom2Short(buffer[42], buffer[43]);

				// The per-phase powers occupy the last twelve registers and are decoded signed
				// with 1/100 scaling, like the totals.
				_activePowerPhase1 = GetSignedFloatFrom2Short(buffer[44], buffer[45]) / 100.0f;
				_activePowerPhase2 = GetSignedFloatFrom2Short(buffer[46], buffer[47]) / 100.0f;
				_activePowerPhase3 = GetSignedFloatFrom2Short(buffer[48], buffer[49]) / 100.0f;
				_reactivePowerPhase1 = GetSignedFloatFrom2Short(buffer[50], buffer[51]) / 100.0f;
				_reactivePowerPhase2 = GetSignedFloatFrom2Short(buffer[52], buffer[53]) / 100.0f;
				_reactivePowerPhase3 = GetSignedFloatFrom2Short(buffer[54], buffer[55]) / 100.0f;

				//read config table
				//Read the configuration data taken from the device to update the ElementConfigs values.
				buffer = MyModbusMaster.ReadHoldingRegisters(Rs485Address, 100, 5);
				_confCurrentTransformerRatioRead = buffer[0];
				// The voltage transformer ratio is held in tenths: a register value of 25 shows as
				// 2.5.
				_confVoltageTransformerRatioRead = (float) buffer[1] / 10.0f;
				_confSystemTypeRead = buffer[2];
				_confTypeOfPowerDemandRead = buffer[3];
				// This value is stored for reference, and no element in this class displays it.
				_confDemandCalculationIntervalRead = buffer[4];


				
				// Codes 1 and 2 hide neutral current and the phase-to-neutral voltages. Code 3
				// keeps only I1 and V1N. Codes above 3 change no flags, so the previous enable
				// state stays.
				if (_confSystemTypeRead==0)
				{
					// Code 0 enables every per-phase element.
					_edIn.Disabled = false;
					_edI1.Disabled = false;
					_edI2.Disabled = false;
					_edI3.Disabled = false;
					_edU12.Disabled = false;
					_edU23.Disabled = false;
					_edU31.Disabled = false;
					_edV1N.Disabled = false;
					_edV2N.Disabled = false;
					_edV3N.Disabled = false;
					_edP1.Disabled = false;
					_edP2.Disabled = false;
					_edP3.Disabled = false;
					_edQ1.Disabled = false;
					_edQ2.Disabled = false;
					_edQ3.Disabled = false;

				} else if (_confSystemTypeRead==1)
				{
					_edIn.Disabled = true;
					_edI1.Disabled = false;
					_edI2.Disabled = false;
					_edI3.Disabled = false;
					_edU12.Disabled = false;
					_edU23.Disabled = false;
					_edU31.Disabled = false;
					_edV1N.Disabled = true;
					_edV2N.Disabled = true;
					_edV3N.Disabled = true;
					_edP1.Disabled = false;
					_edP2.Disabled = false;
					_edP3.Disabled = false;
					_edQ1.Disabled = false;
					_edQ2.Disabled = false;
					_edQ3.Disabled = false;

				}else if (_confSystemTypeRead==2)
				{
					_edIn.Disabled = true;
					_edI1.Disabled = false;
					_edI2.Disabled = false;
					_edI3.Disabled = false;
					_edU12.Disabled = false;
					_edU23.Disabled = false;
					_edU31.Disabled = false;
					_edV1N.Disabled = true;
					_edV2N.Disabled = true;
					_edV3N.Disabled = true;
					_edP1.Disabled = false;
					_edP2.Disabled = false;
					_edP3.Disabled = false;
					_edQ1.Disabled = false;
					_edQ2.Disabled = false;
					_edQ3.Disabled = false;
				}else if (_confSystemTypeRead==3)
				{
					// With code 3 only phase 1 current and phase 1 to neutral voltage remain. The
					// totals, frequency and counters are never toggled by this block.
					_edIn.Disabled = true;
					_edI1.Disabled = false;
					_edI2.Disabled = true;
					_edI3.Disabled = true;
					_edU12.Disabled = true;
					_edU23.Disabled = true;
					_edU31.Disabled = true;
					_edV1N.Disabled = false;
					_edV2N.Disabled = true;
					_edV3N.Disabled = true;
					_edP1.Disabled = true;
					_edP2.Disabled = true;
					_edP3.Disabled = true;
					_edQ1.Disabled = true;
					_edQ2.Disabled = true;
					_edQ3.Disabled = true;
				}
			} catch (Exception ex)
			{
				// The exception is logged and the alarm condition becomes true until a later
				// non-null read clears it.
				LastReadTimeOut = true;
				CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
			}

		}

		/// <summary>
		/// Combines two 16-bit registers as hb * 65536 + lb in float arithmetic. For example, hb=1
		/// and lb=2 give 65538. Results above 16777216 are rounded to the nearest value a float can
		/// represent.
		/// </summary>
		public float GetFloatFrom2Short(ushort hb, ushort lb)
		{
			float h = (float) hb;
			float l = (float) lb;
			return (h*256.0f*256.0f + l);
		}

		public float GetSignedFloatFrom2Short(ushort hb, ushort lb)
		{
			// Both words are widened to uint, and the maximum sum 0xFFFF * 65536 + 0xFFFF =
			// 0xFFFFFFFF still fits in uint, so the sum never overflows.
			uint h = (uint) hb;
			uint l = (uint) lb;
			uint ret = h*256*256 + l;
			// The 32-bit sum is read as a signed 32-bit value; example: hb=0xFFFF, lb=0xFFFE gives
			// -2, and hb=1, lb=5 gives 65541.
			return (float) ((int) ret);
		}
	}
}
