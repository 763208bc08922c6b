/*
 * Builds ProxyDcSystemCar's table of DC-system entries by calling the VodEntry constructor once
 * per entry. Each call passes the shared ListVodDcSystem, two numbers that place the entry (a
 * group and a position within it), a third number that is always 1, 2 or 4, a getter delegate, and
 * either a setter delegate or null. All of this happens in the single method InitVodDc, and the
 * constructed objects are not kept in any variable here. Getters and setters are lambdas, so the
 * wrapped methods run each time a delegate is invoked, not while InitVodDc runs; the values read
 * are those current at call time.
 */
using ZalmeMex.Features.CanOpen.OdEntries;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar : ZalmeMex.EquipmentProxy.ProxyDcSystem 
    {
		/// <summary>
		/// NoInlining stops the JIT from folding this method into its caller, so it keeps its own
		/// stack frame and appears by name in stack traces.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitVodDc()
		{
			// Group 8192 (0x2000) is read-only: every entry passes null as the setter. Its
			// sub-numbers run from 1 to 17 but skip 13, so the second number is not a dense index.
			// A new entry must use a group and sub pair that is still free; no pair repeats
			// anywhere in this method.
			new VodEntry(this.ListVodDcSystem, 8192, 1, 2, () => GetDcModeRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 2, 1, () => GetPreviousDcModeRaw(), null);
			// The rectifier counters from here through sub 10 all use width 1, while sub 1 above
			// uses width 2.
			new VodEntry(this.ListVodDcSystem, 8192, 3, 1, () => GetNumberRectMaxTotalRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 4, 1, () => GetNumberRectPresentRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 5, 1, () => GetNumberRectAbsentRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 6, 1, () => GetNumberRectActiveRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 7, 1, () => GetNumberRectRemoteOffRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 8, 1, () => GetNumberRectDcFailRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 9, 1, () => GetNumberRectOvtRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 10, 1, () => GetNumberRectAcFailRaw(), null);
			// These two minute counters are the only width-4 entries in group 8192; every other
			// entry in the group uses width 1 or 2.
			new VodEntry(this.ListVodDcSystem, 8192, 11, 4, () => GetMinutesSinceLastAcFailEndRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 12, 4, () => GetMinutesSinceLastAcFailBeginRaw(), null);
			// Sub 14 follows sub 12 directly, so the numbering here is not contiguous.
			new VodEntry(this.ListVodDcSystem, 8192, 14, 1, () => GetBatteryTestStateRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 15, 1, () => GetPreviousBatteryTestStateRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 16, 2, () => GetBatteryRemainingCapacityRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 17, 2, () => GetCalculatedMinutesAutonomyRaw(), null);
			// Groups 8193, 8194 and 8196 (0x2001, 0x2002, 0x2004) are also getter-only, and every
			// entry in them uses width 2. Group 8195 is not used.
			new VodEntry(this.ListVodDcSystem, 8193, 1, 2, () => GetDcOutputVoltageRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 2, 2, () => GetVSense1Raw(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 3, 2, () => GetVSense2Raw(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 4, 2, () => GetVSense3Raw(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 5, 2, () => GetDcOutputCurrentRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 6, 2, () => GetBatteryCurrentRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 7, 2, () => GetBatteryTemperatureRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 8, 2, () => GetTemperatureAmbientRaw(), null);
			// The three phase voltages take subs 1 to 3 of group 8194, one entry per phase.
			new VodEntry(this.ListVodDcSystem, 8194, 1, 2, () => GetPhase1VoltageRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8194, 2, 2, () => GetPhase2VoltageRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8194, 3, 2, () => GetPhase3VoltageRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 1, 2, () => GetRectifier1CurrentRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 2, 2, () => GetRectifier2CurrentRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 3, 2, () => GetRectifier3CurrentRaw(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 4, 2, () => GetRectifier4CurrentRaw(), null);
			// Subs 5 and 6 wrap ODGetRectifierOutputCurrent_n methods instead of the Get...Raw
			// form used for subs 1 to 4. Because only a lambda is passed, changing which method a
			// sub wraps changes only the lambda body.
			new VodEntry(this.ListVodDcSystem, 8196, 5, 2, () => ODGetRectifierOutputCurrent_5(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 6, 2, () => ODGetRectifierOutputCurrent_6(), null);
			// Group 8198 (0x2006) holds a single getter-only entry of width 1; group 8197 is not
			// used.
			new VodEntry(this.ListVodDcSystem, 8198, 1, 1, () => ODGetRelayVector(), null);
			// From group 8225 (0x2021) on, most entries also pass a setter. It calls a
			// one-parameter overload of the same method name the getter uses, so each OD... name
			// must exist both without arguments and with one. The lambda passes value on unchanged
			// and adds no conversion or range check of its own. The sub-numbers in this group are
			// 1, 2, 4, 6, 8, 10 and 11.
			new VodEntry(this.ListVodDcSystem, 8225, 1, 2, () => OD25DcBusVoltageAt25(), (value) => OD25DcBusVoltageAt25((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 2, 2, () => OD26DcBusVoltageExtraLow(), (value) => OD26DcBusVoltageExtraLow((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 4, 2, () => OD27DcBusVoltageLow(), (value) => OD27DcBusVoltageLow((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 6, 2, () => OD28DcBusVoltageHigh(), (value) => OD28DcBusVoltageHigh((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 8, 2, () => OD29DcBusVoltageExtraHigh(), (value) => OD29DcBusVoltageExtraHigh((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 10, 2, () => OD31LvdDisconnectVoltage(), (value) => OD31LvdDisconnectVoltage((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 11, 2, () => OD32LvdDisconnectDelay(), (value) => OD32LvdDisconnectDelay((value)));
			// Group 8226 (0x2022) holds one writable entry. Group 8227 that follows uses subs 1 to
			// 4 and then jumps to 8.
			new VodEntry(this.ListVodDcSystem, 8226, 1, 2, () => OD34TemperatureCompensationSlope(), (value) => OD34TemperatureCompensationSlope((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 1, 2, () => OD35BatteryChargeCurrentLimit(), (value) => OD35BatteryChargeCurrentLimit((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 2, 2, () => OD36BatteryStringCapacity(), (value) => OD36BatteryStringCapacity((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 3, 2, () => OD37BatteryTemperatureLow(), (value) => OD37BatteryTemperatureLow((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 4, 2, () => OD38BatteryTemperatureHigh(), (value) => OD38BatteryTemperatureHigh((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 8, 2, () => OD40ShuntRatingAt60Mv(), (value) => OD40ShuntRatingAt60Mv((value)));
			// Group 8228 (0x2024) mixes widths: sub 1 uses width 1 and subs 2 to 5 use width 2.
			new VodEntry(this.ListVodDcSystem, 8228, 1, 1, () => OD41BoostAutomatic(), (value) => OD41BoostAutomatic((value)));
			new VodEntry(this.ListVodDcSystem, 8228, 2, 2, () => OD42BoostActivationLowVoltage(), (value) => OD42BoostActivationLowVoltage((value)));
			new VodEntry(this.ListVodDcSystem, 8228, 3, 2, () => OD50BoostTerminationVoltage(), (value) => OD50BoostTerminationVoltage((value)));
			new VodEntry(this.ListVodDcSystem, 8228, 4, 2, () => OD51BoostTerminationCurrent(), (value) => OD51BoostTerminationCurrent((value)));
			new VodEntry(this.ListVodDcSystem, 8228, 5, 2, () => OD52BoostTerminationTime(), (value) => OD52BoostTerminationTime((value)));
			// Group 8229 (0x2025) is the only writable group here whose subs run without a gap,
			// from 1 to 6, all with width 2.
			new VodEntry(this.ListVodDcSystem, 8229, 1, 2, () => OD53BatteryTestInterval(), (value) => OD53BatteryTestInterval((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 2, 2, () => OD54BatteryTestDischargeRatio(), (value) => OD54BatteryTestDischargeRatio((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 3, 2, () => OD55BatteryTestEndVoltage(), (value) => OD55BatteryTestEndVoltage((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 4, 2, () => OD56BatteryTestDischargeCurrent(), (value) => OD56BatteryTestDischargeCurrent((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 5, 2, () => OD57BatteryTestMinimalDischargeCurrent(), (value) => OD57BatteryTestMinimalDischargeCurrent((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 6, 2, () => OD58BatteryTestTimeOut(), (value) => OD58BatteryTestTimeOut((value)));
			// Group 8231 (0x2027) comes straight after 8229; 8230 is not used. Its single entry
			// has width 1.
			new VodEntry(this.ListVodDcSystem, 8231, 1, 1, () => OD59MinimalNumberOfPresentRectifiers(), (value) => OD59MinimalNumberOfPresentRectifiers((value)));
			// Group 8240 (0x2030) is read-only with width 4, unlike the writable relay entries of
			// group 8241 that follow.
			new VodEntry(this.ListVodDcSystem, 8240, 1, 4, () => OD90AlarmVector(), null);
			// Group 8241 (0x2031) holds 32 writable width-4 entries. Sub n wraps the method
			// numbered n + 90 with suffix n: sub 1 maps to OD91Relay_1 and sub 32 to OD122Relay_32
			// (32 + 90 = 122).
			new VodEntry(this.ListVodDcSystem, 8241, 1, 4, () => OD91Relay_1(), (value) => OD91Relay_1((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 2, 4, () => OD92Relay_2(), (value) => OD92Relay_2((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 3, 4, () => OD93Relay_3(), (value) => OD93Relay_3((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 4, 4, () => OD94Relay_4(), (value) => OD94Relay_4((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 5, 4, () => OD95Relay_5(), (value) => OD95Relay_5((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 6, 4, () => OD96Relay_6(), (value) => OD96Relay_6((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 7, 4, () => OD97Relay_7(), (value) => OD97Relay_7((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 8, 4, () => OD98Relay_8(), (value) => OD98Relay_8((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 9, 4, () => OD99Relay_9(), (value) => OD99Relay_9((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 10, 4, () => OD100Relay_10(), (value) => OD100Relay_10((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 11, 4, () => OD101Relay_11(), (value) => OD101Relay_11((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 12, 4, () => OD102Relay_12(), (value) => OD102Relay_12((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 13, 4, () => OD103Relay_13(), (value) => OD103Relay_13((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 14, 4, () => OD104Relay_14(), (value) => OD104Relay_14((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 15, 4, () => OD105Relay_15(), (value) => OD105Relay_15((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 16, 4, () => OD106Relay_16(), (value) => OD106Relay_16((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 17, 4, () => OD107Relay_17(), (value) => OD107Relay_17((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 18, 4, () => OD108Relay_18(), (value) => OD108Relay_18((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 19, 4, () => OD109Relay_19(), (value) => OD109Relay_19((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 20, 4, () => OD110Relay_20(), (value) => OD110Relay_20((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 21, 4, () => OD111Relay_21(), (value) => OD111Relay_21((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 22, 4, () => OD112Relay_22(), (value) => OD112Relay_22((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 23, 4, () => OD113Relay_23(), (value) => OD113Relay_23((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 24, 4, () => OD114Relay_24(), (value) => OD114Relay_24((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 25, 4, () => OD115Relay_25(), (value) => OD115Relay_25((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 26, 4, () => OD116Relay_26(), (value) => OD116Relay_26((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 27, 4, () => OD117Relay_27(), (value) => OD117Relay_27((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 28, 4, () => OD118Relay_28(), (value) => OD118Relay_28((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 29, 4, () => OD119Relay_29(), (value) => OD119Relay_29((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 30, 4, () => OD120Relay_30(), (value) => OD120Relay_30((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 31, 4, () => OD121Relay_31(), (value) => OD121Relay_31((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 32, 4, () => OD122Relay_32(), (value) => OD122Relay_32((value)));
			// Group 8256 (0x2040) uses separate Get... and Set... methods instead of one
			// overloaded name, and every entry has width 1. Its sub-numbers jump in blocks: 1 to
			// 4, 11 and 12, 41, 51, then 201 to 203.
			new VodEntry(this.ListVodDcSystem, 8256, 1, 1, () => GetCommandBackToFloat(), (value) => SetCommandBackToFloat((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 2, 1, () => GetCommandBattTest(), (value) => SetCommandBattTest((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 3, 1, () => GetCommandForceBattTest(), (value) => SetCommandForceBattTest((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 4, 1, () => GetCommandBoostMode(), (value) => SetCommandBoostMode((value)));
			// Subs 11 and 12 wrap a separate pair of methods each, one for OpenTheLVD and one for
			// CloseTheLVD, rather than sharing a single entry.
			new VodEntry(this.ListVodDcSystem, 8256, 11, 1, () => GetCommandOpenTheLVD(), (value) => SetCommandOpenTheLVD((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 12, 1, () => GetCommandCloseTheLVD(), (value) => SetCommandCloseTheLVD((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 41, 1, () => GetCommandResetLastBatTestState(), (value) => SetCommandResetLastBatTestState((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 51, 1, () => GetCommandSaveConfigurationInMCU(), (value) => SetCommandSaveConfigurationInMCU((value)));
			// Subs 201 to 203 are the highest sub-numbers used in this method.
			new VodEntry(this.ListVodDcSystem, 8256, 201, 1, () => GetCommandResetBatteryEnergyMeter(), (value) => SetCommandResetBatteryEnergyMeter((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 202, 1, () => GetCommandForceBatt1Test(), (value) => SetCommandForceBatt1Test((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 203, 1, () => GetCommandForceBatt2Test(), (value) => SetCommandForceBatt2Test((value)));
			// Group 8258 (0x2042) passes null as the setter, so these width-4 entries get no write
			// delegate from this method, unlike the GetCommand entries of group 8256.
			new VodEntry(this.ListVodDcSystem, 8258, 1, 4, () => GetCommandResetIpChangedFlg(), null);
			new VodEntry(this.ListVodDcSystem, 8258, 2, 4, () => GetCommandResetIpTryConnectedFlg(), null);
		}
	}
}
