/*
 * Builds the object-dictionary entry table for a DC power system proxy and supplies string
 * accessors for its bus-voltage settings. InitVodDc creates one VodEntry per index and subindex
 * pair, and hands each one the shared ListVodDcSystem, a read delegate and, for writable settings,
 * a write delegate. The Vbus getters render a field of _sysModel.MyConfigVbus as text with two
 * decimals. The setters parse text back into that same field, bounded by the matching fields of
 * MyConfigVbusMin and MyConfigVbusMax, and pass the outcome through TrySet.
 */
using ZalmeMex.CanOpen;
using ZalmeMex.Models;
using ZalmeMex.Features.CanOpen.OdEntries;

namespace ZalmeMex.EquipmentProxy
{
	public partial class ProxyDcSystemCar : ProxyDcSystem
	{
		#region Methods

		/// <summary>
		/// No VodEntry object is kept in a local, so any registration must happen inside its
		/// constructor, which receives ListVodDcSystem as its first argument. The arguments after
		/// the list are the index, the subindex, a number that is 1, 2 or 4, a getter, and a setter
		/// or null. NoInlining stops the JIT from folding this method into its caller, so it stays
		/// a distinct frame in stack traces.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitVodDc()
		{
			// Every entry at index 0x2000 reads a ds_ member and passes null as its setter, so
			// none of them gets a write delegate.
			new VodEntry(ListVodDcSystem, 0x2000, 1, 2, ds_DcMode, null);
			new VodEntry(ListVodDcSystem, 0x2000, 2, 1, ds_PreviousDcMode, null);
			new VodEntry(ListVodDcSystem, 0x2000, 3, 1, ds_NumberRectMaxTotal, null);
			new VodEntry(ListVodDcSystem, 0x2000, 4, 1, ds_NumberRectPresent, null);
			new VodEntry(ListVodDcSystem, 0x2000, 5, 1, ds_NumberRectAbsent, null);
			new VodEntry(ListVodDcSystem, 0x2000, 6, 1, ds_NumberRectActive, null);
			new VodEntry(ListVodDcSystem, 0x2000, 7, 1, ds_NumberRectRemoteOff, null);
			new VodEntry(ListVodDcSystem, 0x2000, 8, 1, ds_NumberRectDcFail, null);
			new VodEntry(ListVodDcSystem, 0x2000, 9, 1, ds_NumberRectOvt, null);
			new VodEntry(ListVodDcSystem, 0x2000, 10, 1, ds_NumberRectAcFail, null);
			// The two minute counters pass 4 where the rectifier counts before them pass 1.
			new VodEntry(ListVodDcSystem, 0x2000, 11, 4, ds_MinutesSinceLastAcFailEnd, null);
			new VodEntry(ListVodDcSystem, 0x2000, 12, 4, ds_MinutesSinceLastAcFailBegin, null);
			// No entry is created for subindex 13 of 0x2000; the sequence resumes at 14.
			new VodEntry(ListVodDcSystem, 0x2000, 14, 1, ds_battTest_State, null);
			new VodEntry(ListVodDcSystem, 0x2000, 15, 1, ds_battTest_PrevState, null);
			new VodEntry(ListVodDcSystem, 0x2000, 16, 2, ds_battTest_ChargeCapacity, null);
			new VodEntry(ListVodDcSystem, 0x2000, 17, 2, ds_battTest_CalculatedMinutesAutonomy, null);
			// Index 0x2001 mixes ds_ members with an OdGet method for ambient temperature; like
			// 0x2002, 0x2004 and 0x2006 after it, every entry here passes null as its setter.
			new VodEntry(ListVodDcSystem, 0x2001, 1, 2, ds_OutVoltage, null);
			new VodEntry(ListVodDcSystem, 0x2001, 2, 2, ds_OutBatt1_Voltage, null);
			new VodEntry(ListVodDcSystem, 0x2001, 3, 2, ds_OutBatt2_Voltage, null);
			new VodEntry(ListVodDcSystem, 0x2001, 4, 2, ds_OutBatt3_Voltage, null);
			new VodEntry(ListVodDcSystem, 0x2001, 5, 2, ds_OutCurrent, null);
			new VodEntry(ListVodDcSystem, 0x2001, 6, 2, ds_BatteryCurrent, null);
			new VodEntry(ListVodDcSystem, 0x2001, 7, 2, ds_BatteryTemperature, null);
			new VodEntry(ListVodDcSystem, 0x2001, 8, 2, OdGetTemperatureAmbient, null);
			new VodEntry(ListVodDcSystem, 0x2002, 1, 2, OdGetPhase1Voltage, null);
			new VodEntry(ListVodDcSystem, 0x2002, 2, 2, OdGetPhase2Voltage, null);
			new VodEntry(ListVodDcSystem, 0x2002, 3, 2, OdGetPhase3Voltage, null);
			// Rectifier currents take subindices 1 to 6, with one getter per subindex, so each
			// extra rectifier would need its own line and getter.
			new VodEntry(ListVodDcSystem, 0x2004, 1, 2, OdGetRectifier1Current, null);
			new VodEntry(ListVodDcSystem, 0x2004, 2, 2, OdGetRectifier2Current, null);
			new VodEntry(ListVodDcSystem, 0x2004, 3, 2, OdGetRectifier3Current, null);
			new VodEntry(ListVodDcSystem, 0x2004, 4, 2, OdGetRectifier4Current, null);
			new VodEntry(ListVodDcSystem, 0x2004, 5, 2, OdGetRectifier5Current, null);
			new VodEntry(ListVodDcSystem, 0x2004, 6, 2, OdGetRectifier6Current, null);
			new VodEntry(ListVodDcSystem, 0x2006, 1, 1, OdGetRelayVector, null);
			// From 0x2021 through 0x2027, each entry pairs an OdGet with the OdSet of the same
			// name, so these settings get both a read and a write delegate. Subindices 3, 5, 7 and
			// 9 of 0x2021 have no entry.
			new VodEntry(ListVodDcSystem, 0x2021, 1, 2, OdGetDcBusVoltageAt25, OdSetDcBusVoltageAt25);
			new VodEntry(ListVodDcSystem, 0x2021, 2, 2, OdGetDcBusVoltageExtraLow, OdSetDcBusVoltageExtraLow);
			new VodEntry(ListVodDcSystem, 0x2021, 4, 2, OdGetDcBusVoltageLow, OdSetDcBusVoltageLow);
			new VodEntry(ListVodDcSystem, 0x2021, 6, 2, OdGetDcBusVoltageHigh, OdSetDcBusVoltageHigh);
			new VodEntry(ListVodDcSystem, 0x2021, 8, 2, OdGetDcBusVoltageExtraHigh, OdSetDcBusVoltageExtraHigh);
			new VodEntry(ListVodDcSystem, 0x2021, 10, 2, OdGetLvdDisconnectVoltage, OdSetLvdDisconnectVoltage);
			new VodEntry(ListVodDcSystem, 0x2021, 11, 2, OdGetLvdDisconnectDelay, OdSetLvdDisconnectDelay);
			new VodEntry(ListVodDcSystem, 0x2022, 1, 2, OdGetTemperatureCompensationSlope, OdSetTemperatureCompensationSlope);
			new VodEntry(ListVodDcSystem, 0x2023, 1, 2, OdGetBatteryChargeCurrentLimit, OdSetBatteryChargeCurrentLimit);
			new VodEntry(ListVodDcSystem, 0x2023, 2, 2, OdGetBatteryStringCapacity, OdSetBatteryStringCapacity);
			new VodEntry(ListVodDcSystem, 0x2023, 3, 2, OdGetBatteryTemperatureLow, OdSetBatteryTemperatureLow);
			new VodEntry(ListVodDcSystem, 0x2023, 4, 2, OdGetBatteryTemperatureHigh, OdSetBatteryTemperatureHigh);
			// Subindex 8 of 0x2023 follows 4, leaving 5 to 7 without entries.
			new VodEntry(ListVodDcSystem, 0x2023, 8, 2, OdGetShuntRatingAt60mV, OdSetShuntRatingAt60mV);
			// The automatic boost entry passes 1, while the other boost settings pass 2.
			new VodEntry(ListVodDcSystem, 0x2024, 1, 1, OdGetBoostAutomatic, OdSetBoostAutomatic);
			new VodEntry(ListVodDcSystem, 0x2024, 2, 2, OdGetBoostActivationLowVoltage, OdSetBoostActivationLowVoltage);
			new VodEntry(ListVodDcSystem, 0x2024, 3, 2, OdGetBoostTerminationVoltage, OdSetBoostTerminationVoltage);
			new VodEntry(ListVodDcSystem, 0x2024, 4, 2, OdGetBoostTerminationCurrent, OdSetBoostTerminationCurrent);
			new VodEntry(ListVodDcSystem, 0x2024, 5, 2, OdGetBoostTerminationTime, OdSetBoostTerminationTime);
			new VodEntry(ListVodDcSystem, 0x2025, 1, 2, OdGetBatteryTestInterval, OdSetBatteryTestInterval);
			new VodEntry(ListVodDcSystem, 0x2025, 2, 2, OdGetBatteryTestDischargeRatio, OdSetBatteryTestDischargeRatio);
			new VodEntry(ListVodDcSystem, 0x2025, 3, 2, OdGetBatteryTestEndVoltage, OdSetBatteryTestEndVoltage);
			new VodEntry(ListVodDcSystem, 0x2025, 4, 2, OdGetBatteryTestDischargeCurrent, OdSetBatteryTestDischargeCurrent);
			new VodEntry(ListVodDcSystem, 0x2025, 5, 2, OdGetBatteryTestMinimalDischargeCurrent, OdSetBatteryTestMinimalDischargeCurrent);
			new VodEntry(ListVodDcSystem, 0x2025, 6, 2, OdGetBatteryTestTimeOut, OdSetBatteryTestTimeOut);
			new VodEntry(ListVodDcSystem, 0x2027, 1, 1, OdGetMinimalNumberOfPresentRectifiers, OdSetMinimalNumberOfPresentRectifiers);
			// The active alarm vector at 0x2030 passes 4 and has no setter.
			new VodEntry(ListVodDcSystem, 0x2030, 1, 4, OdGetActiveAlarmVector, null);
			// Index 0x2031 holds 32 consecutive subindices, and each of them passes 4 with both a
			// getter and a setter.
			new VodEntry(ListVodDcSystem, 0x2031, 1, 4, OdGetRelay1, OdSetRelay1);
			new VodEntry(ListVodDcSystem, 0x2031, 2, 4, OdGetRelay2, OdSetRelay2);
			new VodEntry(ListVodDcSystem, 0x2031, 3, 4, OdGetRelay3, OdSetRelay3);
			new VodEntry(ListVodDcSystem, 0x2031, 4, 4, OdGetRelay4, OdSetRelay4);
			new VodEntry(ListVodDcSystem, 0x2031, 5, 4, OdGetRelay5, OdSetRelay5);
			new VodEntry(ListVodDcSystem, 0x2031, 6, 4, OdGetRelay6, OdSetRelay6);
			new VodEntry(ListVodDcSystem, 0x2031, 7, 4, OdGetRelay7, OdSetRelay7);
			new VodEntry(ListVodDcSystem, 0x2031, 8, 4, OdGetRelay8, OdSetRelay8);
			new VodEntry(ListVodDcSystem, 0x2031, 9, 4, OdGetRelay9, OdSetRelay9);
			new VodEntry(ListVodDcSystem, 0x2031, 10, 4, OdGetRelay10, OdSetRelay10);
			new VodEntry(ListVodDcSystem, 0x2031, 11, 4, OdGetRelay11, OdSetRelay11);
			new VodEntry(ListVodDcSystem, 0x2031, 12, 4, OdGetRelay12, OdSetRelay12);
			new VodEntry(ListVodDcSystem, 0x2031, 13, 4, OdGetRelay13, OdSetRelay13);
			new VodEntry(ListVodDcSystem, 0x2031, 14, 4, OdGetRelay14, OdSetRelay14);
			new VodEntry(ListVodDcSystem, 0x2031, 15, 4, OdGetRelay15, OdSetRelay15);
			new VodEntry(ListVodDcSystem, 0x2031, 16, 4, OdGetRelay16, OdSetRelay16);
			new VodEntry(ListVodDcSystem, 0x2031, 17, 4, OdGetRelay17, OdSetRelay17);
			new VodEntry(ListVodDcSystem, 0x2031, 18, 4, OdGetRelay18, OdSetRelay18);
			new VodEntry(ListVodDcSystem, 0x2031, 19, 4, OdGetRelay19, OdSetRelay19);
			new VodEntry(ListVodDcSystem, 0x2031, 20, 4, OdGetRelay20, OdSetRelay20);
			new VodEntry(ListVodDcSystem, 0x2031, 21, 4, OdGetRelay21, SetTriggerCauseForPowerAvail);
			new VodEntry(ListVodDcSystem, 0x2031, 22, 4, GetTriggerCauseForPowerAvail, SetTriggerCauseForT1);
			new VodEntry(ListVodDcSystem, 0x2031, 23, 4, GetTriggerCauseForT1, SetTriggerCauseForT2);
			new VodEntry(ListVodDcSystem, 0x2031, 24, 4, GetTriggerCauseForT2, SetTriggerCauseForT3);
			new VodEntry(ListVodDcSystem, 0x2031, 25, 4, GetTriggerCauseForT3, SetTriggerCauseForDigitalInput1);
			new VodEntry(ListVodDcSystem, 0x2031, 26, 4, GetTriggerCauseForDigitalInput1, SetTriggerCauseForDigitalInput2);
			new VodEntry(ListVodDcSystem, 0x2031, 27, 4, GetTriggerCauseForDigitalInput2, SetTriggerCauseForDigitalInput3);
			new VodEntry(ListVodDcSystem, 0x2031, 28, 4, GetTriggerCauseForDigitalInput3, SetTriggerCauseForDigitalInput4);
			new VodEntry(ListVodDcSystem, 0x2031, 29, 4, GetTriggerCauseForDigitalInput4, SetTriggerCauseForLowMainsAlarm);
			new VodEntry(ListVodDcSystem, 0x2031, 30, 4, GetTriggerCauseForLowMainsAlarm, SetTriggerCauseForHighMainsAlarm);
			new VodEntry(ListVodDcSystem, 0x2031, 31, 4, GetTriggerCauseForHighMainsAlarm, SetTriggerCauseForRectifierAlarm);
			new VodEntry(ListVodDcSystem, 0x2031, 32, 4, GetTriggerCauseForRectifierAlarm, SetTriggerCauseForBatConnStatusAlarm);
			// Index 0x2040 holds command entries that pass 1, each with a GetCommand and a
			// SetCommand delegate. Its subindices are sparse: 1 to 4, 11, 12, 41, 51 and 201 to
			// 203.
			new VodEntry(ListVodDcSystem, 0x2040, 1, 1, GetCommandBackToFloat, SetCommandBackToFloat);
			new VodEntry(ListVodDcSystem, 0x2040, 2, 1, GetCommandBattTest, SetCommandBattTest);
			new VodEntry(ListVodDcSystem, 0x2040, 3, 1, GetCommandForceBattTest, SetCommandForceBattTest);
			new VodEntry(ListVodDcSystem, 0x2040, 4, 1, GetCommandBoostMode, SetCommandBoostMode);
			new VodEntry(ListVodDcSystem, 0x2040, 11, 1, GetCommandOpenTheLVD, SetCommandOpenTheLVD);
			new VodEntry(ListVodDcSystem, 0x2040, 12, 1, GetCommandCloseTheLVD, SetCommandCloseTheLVD);
			new VodEntry(ListVodDcSystem, 0x2040, 41, 1, GetCommandResetLastBatTestState, SetCommandResetLastBatTestState);
			new VodEntry(ListVodDcSystem, 0x2040, 51, 1, GetCommandSaveConfigurationInMCU, SetCommandSaveConfigurationInMCU);
			new VodEntry(ListVodDcSystem, 0x2040, 201, 1, GetCommandResetBatteryEnergyMeter, SetCommandResetBatteryEnergyMeter);
			new VodEntry(ListVodDcSystem, 0x2040, 202, 1, GetCommandForceBatt1Test, SetCommandForceBatt1Test);
			new VodEntry(ListVodDcSystem, 0x2040, 203, 1, GetCommandForceBatt1Test, SetCommandForceBatt2Test);
			// The two 0x2042 entries pass 4 and have getters only.
			new VodEntry(ListVodDcSystem, 0x2042, 1, 4, GetCommandResetIpChangedFlg, null);
			new VodEntry(ListVodDcSystem, 0x2042, 2, 4, GetCommandResetIpTryConnectedFlg, null);
		}

		/// <summary>
		/// Returns true when x is not a key of DicoOfRectifiers, so every id counts as unknown
		/// while the dictionary is empty.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsUnknownRectifier(uint x) { return !DicoOfRectifiers.ContainsKey(x); }

		/// <summary>
		/// Formats Float25 with the "F2" fixed-point specifier, so 54.123 becomes "54.12" and 54
		/// becomes "54.00". The decimal separator comes from TheNumberFormat rather than the thread
		/// culture.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusFloat25() { return _sysModel.MyConfigVbus.Float25.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// Passes Float25 by ref so the parse helper can write the parsed value straight into the
		/// config field, with bounds read from the Float25 fields of MyConfigVbusMin and
		/// MyConfigVbusMax. The helper's result goes to TrySet, and TrySet's return value is the
		/// code handed back to the caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusFloat25(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.Float25, _sysModel.MyConfigVbusMin.Float25, _sysModel.MyConfigVbusMax.Float25)); }

		/// <summary>
		/// Same two-decimal formatting as GetVbusFloat25, applied to the ExtraLow threshold.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusExtraLow() { return _sysModel.MyConfigVbus.ExtraLow.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// Same pattern as SetVbusFloat25, applied to ExtraLow. Each setter must name the same
		/// field on all three config objects, or the value is checked against another setting's
		/// bounds.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusExtraLow(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.ExtraLow, _sysModel.MyConfigVbusMin.ExtraLow, _sysModel.MyConfigVbusMax.ExtraLow)); }

		/// <summary>
		/// Hysteresis values use the same two-decimal text as the thresholds they accompany, so a
		/// reader parsing one can parse the other.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusExtraLowHyst() { return _sysModel.MyConfigVbus.ExtraLowHyst.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// Bounds come from ExtraLowHyst on the Min and Max objects, kept apart from the ExtraLow
		/// threshold limits.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusExtraLowHyst(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.ExtraLowHyst, _sysModel.MyConfigVbusMin.ExtraLowHyst, _sysModel.MyConfigVbusMax.ExtraLowHyst)); }

		/// <summary>
		/// Reads the Low threshold from MyConfigVbus with the shared "F2" format.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusLow() { return _sysModel.MyConfigVbus.Low.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// Writes Low through the ref parameter, with limits taken from the Low fields of
		/// MyConfigVbusMin and MyConfigVbusMax.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusLow(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.Low, _sysModel.MyConfigVbusMin.Low, _sysModel.MyConfigVbusMax.Low)); }

		/// <summary>
		/// Formats LowHyst exactly like the other Vbus getters.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusLowHyst() { return _sysModel.MyConfigVbus.LowHyst.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// Writes LowHyst by ref within its own Min and Max pair, then returns whatever TrySet
		/// makes of the parse result.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusLowHyst(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.LowHyst, _sysModel.MyConfigVbusMin.LowHyst, _sysModel.MyConfigVbusMax.LowHyst)); }

		/// <summary>
		/// Reads the High threshold from MyConfigVbus as text with two decimals, like the other
		/// Vbus getters.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusHigh() { return _sysModel.MyConfigVbus.High.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }
		#endregion
	}
}
