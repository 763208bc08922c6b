/*
 * Builds the configuration table of a Cordex DC system proxy by creating one ElementConfig per
 * setting inside the single method InitTableConfig. Each entry ties a table column id to a label,
 * category strings, a unit, a getter and setter delegate pair (or a writable entry object), a help
 * text, an allowed range string and sometimes a license requirement. The settings cover bus
 * voltage alarm thresholds, temperature compensation, battery, equalize, battery test, rectifier
 * and power save, mains and pointer settings. Some entries are kept in _ec fields and others are
 * created without being stored. The standard equipment settings are then added, followed by the
 * per-rectifier event table length.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.Strings;
using ZalmeMex.WebSrv.Content.HtmlV2;

namespace ZalmeMex.EquipmentProxy
{
	using CStr = ZalmeMex.Strings.CStr;

	public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
	{
		/// <summary>
		/// NoInlining keeps InitTableConfig as its own method for the JIT, so it appears as a
		/// separate frame in stack traces. The method is an override and only builds entries; every
		/// value is read and written later through the getter and setter delegates passed to each
		/// ElementConfig.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void InitTableConfig()
		{
			{
				// The float bus voltage at 25 °C has no second category string (null), unlike the
				// alarm thresholds that follow. Its range call takes the Float25 value from the
				// model's Min, Max and base Vbus config objects, in that order; every Range call
				// in this method that is built from the model follows the same pattern.
				_ecDCBusVotageAt25 = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.DCBusFloatVoltageat25DegC,
					CStr.DcSyst.DCBusFloatVoltageat25DegC, CStr.DcSyst.BusVoltage, null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetVbusFloat25String),
					new ElementConfig.MySetDelegate(SetVbusFloat25),
					"The floating dc bus voltage of the system at 25 Celsius degree", SomeFunctions.Range(SysModel.MyConfigVbusMin.Float25,
					  SysModel.MyConfigVbusMax.Float25, SysModel.MyConfigVbus.Float25));

				// Bus Voltage Low Limit
				_ecDCBusVoltageExtraLow = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.DCBusVoltageExtraLow,
					CStr.DcSyst.DCBusVoltageExtraLow, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
					SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetVbusExtraLowString),
					new ElementConfig.MySetDelegate(SetVbusExtraLow),
					"The bus voltage under which the alarm 'DC Bus Voltage Extra Low' is set.", SomeFunctions.Range(
					SysModel.MyConfigVbusMin.ExtraLow, SysModel.MyConfigVbusMax.ExtraLow, SysModel.MyConfigVbus.ExtraLow));

				// Each voltage alarm threshold is followed by its own hysteresis entry. All eight
				// use the BusVoltage and AlarmParameters category pair, so they are listed
				// together under the same headings.
				_ecDCBusVoltageExtraLowHyst = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.DCBusVoltageExtraLowHysteresis,
					CStr.DcSyst.DCBusVoltageExtraLowHysteresis, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
					SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetVbusExtraLowHystString),
					new ElementConfig.MySetDelegate(SetVbusExtraLowHyst),
					"The voltage hysteresis on the alarm 'DC Bus Voltage Extra Low'.", SomeFunctions.Range(
					SysModel.MyConfigVbusMin.ExtraLowHyst, SysModel.MyConfigVbusMax.ExtraLowHyst, SysModel.MyConfigVbus.ExtraLowHyst));

				// The Low threshold uses the same constructor shape as ExtraLow; only the column,
				// label, delegates and the Low fields of the three model config objects change.
				_ecDCBusVoltageLow = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.DCBusVoltageLow,
					CStr.DcSyst.DCBusVoltageLow, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
					SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetVbusLowString),
					new ElementConfig.MySetDelegate(SetVbusLow),
					"The bus voltage under which the alarm 'DC Bus Voltage Low' is set.", SomeFunctions.Range(
					SysModel.MyConfigVbusMin.Low, SysModel.MyConfigVbusMax.Low, SysModel.MyConfigVbus.Low));

				// The hysteresis entry for the Low alarm reads its range from the LowHyst fields,
				// separate from the Low threshold fields used just above.
				_ecDCBusVoltageLowHyst = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.DCBusVoltageLowHysteresis,
					CStr.DcSyst.DCBusVoltageLowHysteresis, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
					SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetVbusLowHystString),
					new ElementConfig.MySetDelegate(SetVbusLowHyst),
					"The voltage hysteresis on the alarm 'DC Bus Voltage Low", SomeFunctions.Range(
					SysModel.MyConfigVbusMin.LowHyst, SysModel.MyConfigVbusMax.LowHyst, SysModel.MyConfigVbus.LowHyst));

				// The High entries mirror the Low pair, but the alarm is raised above the
				// threshold rather than below it, as the help text states.
				_ecDCBusVoltageHigh = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.DCBusVoltageHigh,
					CStr.DcSyst.DCBusVoltageHigh, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
					SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetVbusHighString),
					new ElementConfig.MySetDelegate(SetVbusHigh),
					"The bus voltage over which the alarm 'DC Bus Voltage High' is set.", SomeFunctions.Range(
					SysModel.MyConfigVbusMin.High, SysModel.MyConfigVbusMax.High, SysModel.MyConfigVbus.High));

				// HighHyst fields give the range for the High alarm hysteresis, independent of the
				// Low hysteresis range.
				_ecDCBusVoltageHighHyst = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.DCBusVoltageHighHysteresis,
					CStr.DcSyst.DCBusVoltageHighHysteresis, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
					SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetVbusHighHystString),
					new ElementConfig.MySetDelegate(SetVbusHighHyst),
					"The voltage hysteresis on the alarm 'DC Bus Voltage High", SomeFunctions.Range(
					SysModel.MyConfigVbusMin.HighHyst, SysModel.MyConfigVbusMax.HighHyst, SysModel.MyConfigVbus.HighHyst));

				// The Extra High threshold completes the four voltage alarm levels: extra low,
				// low, high, extra high.
				_ecDCBusVoltageExtraHigh = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.DCBusVoltageExtraHigh,
					CStr.DcSyst.DCBusVoltageExtraHigh, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
					SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetVbusExtraHighString),
					new ElementConfig.MySetDelegate(SetVbusExtraHigh),
					"The bus voltage over which the alarm 'DC Bus Voltage Extra High' is set.", SomeFunctions.Range(
					SysModel.MyConfigVbusMin.ExtraHigh, SysModel.MyConfigVbusMax.ExtraHigh, SysModel.MyConfigVbus.ExtraHigh));

				// This is the last bus voltage alarm entry; the next entries switch to the
				// TemperatureCompensation category.
				_ecDCBusVoltageExtraHighHyst = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.DCBusVoltageExtraHighHysteresis,
					CStr.DcSyst.DCBusVoltageExtraHighHysteresis, CStr.DcSyst.BusVoltage, CStr.Sensact.AlarmParameters,
					SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetVbusExtraHighHystString),
					new ElementConfig.MySetDelegate(SetVbusExtraHighHyst),
					"The voltage hysteresis on the alarm 'DC Bus Voltage Extra High", SomeFunctions.Range(
					SysModel.MyConfigVbusMin.ExtraHighHyst, SysModel.MyConfigVbusMax.ExtraHighHyst, SysModel.MyConfigVbus.ExtraHighHyst));

				// The slope unit is mVbyDegreeC rather than Volt, so the getter and setter
				// exchange millivolts per degree. The range comes from the Slope fields of the
				// temperature compensation Min, Max and base config objects.
				_ecTemperatureCompensationSlope = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.TemperatureCompensationSlope,
					CStr.DcSyst.TemperatureCompensationSlope, CStr.DcSyst.TemperatureCompensation, null,
					SomeEnum.Unit.mVbyDegreeC, new ElementConfig.MyGetDelegate(GetTempCompensationSlopeString),
					new ElementConfig.MySetDelegate(SetTempCompensationSlope), "The slope of the battery temperature compensation in " +
						"mv/degree. For a 48V system, -72mV/degree is often used.",
					SomeFunctions.Range(SysModel.MyConfigTempCompensationMin.Slope, SysModel.MyConfigTempCompensationMax.Slope,
					SysModel.MyConfigTempCompensation.Slope));

				// The maximum positive compensation is expressed in volts, and its range is read
				// from the MaxPositiveTempCompensation fields of the same three config objects.
				_ecMaximumPositiveTemperatureCompensation = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.MaximumPositiveTemperatureCompensation, CStr.DcSyst.MaximumPositiveTemperatureCompensation,
					CStr.DcSyst.TemperatureCompensation, null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetMaxPositiveTempCompensationString),
					new ElementConfig.MySetDelegate(SetMaxPositiveTempCompensation),
					"The maximal allowed positive compensation.", SomeFunctions.Range(
					SysModel.MyConfigTempCompensationMin.MaxPositiveTempCompensation,
					SysModel.MyConfigTempCompensationMax.MaxPositiveTempCompensation, SysModel.MyConfigTempCompensation.MaxPositiveTempCompensation));

				// The negative counterpart has its own range fields, so the positive and negative
				// limits can differ.
				_ecMaximumNegativeTemperatureCompensation = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.MaximumNegativeTemperatureCompensation, CStr.DcSyst.MaximumNegativeTemperatureCompensation,
					CStr.DcSyst.TemperatureCompensation, null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetMaxNegativeTempCompensationString),
					new ElementConfig.MySetDelegate(SetMaxNegativeTempCompensation),
					"The maximal allowed negative compensation.", SomeFunctions.Range(
					SysModel.MyConfigTempCompensationMin.MaxNegativeTempCompensation,
					SysModel.MyConfigTempCompensationMax.MaxNegativeTempCompensation, SysModel.MyConfigTempCompensation.MaxNegativeTempCompensation));

				// The float-mode compensation switch is a boolean entry (Unit.NoneBool) with an
				// empty help text and requires the Battery license. Its Range call passes literal
				// values true, false, true instead of model fields.
				ElementConfig tmpEc1 = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.EnableTemperatureCompensationInFloatMode, CStr.DcSyst.EnableTemperatureCompensationInFloatMode,
					CStr.DcSyst.TemperatureCompensation, null, SomeEnum.Unit.NoneBool, new ElementConfig.MyGetDelegate(GetTempCompensationInFloatModeString), new ElementConfig.MySetDelegate(SetTempCompensationInFloatMode), "", 
					SomeFunctions.Range(true, false, true), LicInfo.Battery);
				// The choice list is set after construction, so this assignment must follow the
				// constructor; ArraysOfChoices.Boolean supplies the selectable values for the
				// switch.
				tmpEc1.GetArrayOfChoices = ArraysOfChoices.Boolean;

				// The equalize-mode compensation switch matches the float-mode one except that the
				// third Range argument is false instead of true.
				ElementConfig tmpEc2 = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.EnableTemperatureCompensationInEqualizeMode, CStr.DcSyst.EnableTemperatureCompensationInEqualizeMode,
					CStr.DcSyst.TemperatureCompensation, null, SomeEnum.Unit.NoneBool, new ElementConfig.MyGetDelegate(GetTempCompensationInEqualizeModeString), new ElementConfig.MySetDelegate(SetTempCompensationInEqualizeMode), "", 
					SomeFunctions.Range(true, false, false), LicInfo.Battery);
				// Like tmpEc1, the local variable exists only so the choice list can be attached
				// after construction.
				tmpEc2.GetArrayOfChoices = ArraysOfChoices.Boolean;

				// The battery string count is not stored in a field and uses literal range values:
				// 0 to 4 with a third value of 1. The help text states that at least 1 is needed
				// for battery features such as temperature compensation.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.NumberOfBatteryString,
					CStr.DcSyst.NumberOfBatteryString, CStr.DcSyst.Battery, null, SomeEnum.Unit.None,
					new ElementConfig.MyGetDelegate(GetBatteryStringCountString), new ElementConfig.MySetDelegate(SetBatteryStringCount),
					"This is the number of battery string you want to monitor. If you have a battery, it must be set to at least 1. " +
						"If not, the battery features like the battery temperature compensation won't be enabled. You are able to specify " + 
						"current limitation globally at the dc system level, and string by string at the battery level.",
					SomeFunctions.Range(0,
					4, 1));

				// The charge current limit takes its range from the ChLim1 fields of the battery
				// config objects. Per its help text it limits the sum of all strings, while the
				// Battery equipment can hold per-string limits.
				_ecBatteryChargeCurrentLimit = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.BatteryChargeCurrentLimit, CStr.DcSyst.BatteryChargeCurrentLimit,
					CStr.DcSyst.Battery, null, SomeEnum.Unit.Ampere, new ElementConfig.MyGetDelegate(GetBatteryChargeLimitString),
					new ElementConfig.MySetDelegate(SetBatteryChargeLimit), "The maximal battery current when the battery is " +
						"charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is " +
						"often equal to the nominal battery capacity divided by 10. This limitation applies to the sum of the battery " +
						"current strings. It is also possible to specify a limitation by string in the Battery Equipment",
					SomeFunctions.Range(SysModel.MyConfigBatteryMin.ChLim1,
					SysModel.MyConfigBatteryMax.ChLim1, SysModel.MyConfigBattery.ChLim1));

				// Capacity is in ampere-hours; the field name and delegate names say total
				// capacity while the column and label say string capacity.
				_ecBatteryStringCapacity = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.BatteryStringCapacity, CStr.DcSyst.BatteryStringCapacity,
					CStr.DcSyst.Battery, null, SomeEnum.Unit.AmpereHour, new ElementConfig.MyGetDelegate(GetTotalBatteryCapacityString),
					new ElementConfig.MySetDelegate(SetTotalBatteryCapacity), "The battery capacity in Ah.",
					SomeFunctions.Range(SysModel.MyConfigBatteryMin.Capacity, SysModel.MyConfigBatteryMax.Capacity,
					SysModel.MyConfigBattery.Capacity));

				// The low battery temperature alarm threshold, in degrees Celsius, with range from
				// the TempLow fields.
				_ecBatteryTemperatureLow = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.BatteryTemperatureLow, CStr.DcSyst.BatteryTemperatureLow, CStr.DcSyst.Battery, null,
					SomeEnum.Unit.DegreeCelcius, new ElementConfig.MyGetDelegate(GetBatteryTempLowString),
					new ElementConfig.MySetDelegate(SetBatteryTempLow), "The temperature under which the alarm " +
					"'Battery Temperature Too Low' must be set.", SomeFunctions.Range(
					SysModel.MyConfigBatteryMin.TempLow, SysModel.MyConfigBatteryMax.TempLow, SysModel.MyConfigBattery.TempLow));

				// The high battery temperature threshold reads its range from TempHigh, separate
				// from the low threshold.
				_ecBatteryTemperatureHigh = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.BatteryTemperatureHigh, CStr.DcSyst.BatteryTemperatureHigh, CStr.DcSyst.Battery, null,
					SomeEnum.Unit.DegreeCelcius, new ElementConfig.MyGetDelegate(GetBatteryTempHighString),
					new ElementConfig.MySetDelegate(SetBatteryTempHigh), "The temperature over which the alarm " +
					"'Battery Temperature Too High' must be set.", SomeFunctions.Range(
					SysModel.MyConfigBatteryMin.TempHigh, SysModel.MyConfigBatteryMax.TempHigh, SysModel.MyConfigBattery.TempHigh));

				// A single hysteresis value applies to both battery temperature alarms, as the
				// help text states.
				_ecBatteryTemperatureHysteresis = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.BatteryTemperatureHysteresis,
					CStr.DcSyst.BatteryTemperatureHysteresis, CStr.DcSyst.Battery, null, SomeEnum.Unit.DegreeCelcius,
					new ElementConfig.MyGetDelegate(GetBatteryTempHysteresisString),
					new ElementConfig.MySetDelegate(SetBatteryTempHysteresis),
					"The hysteresis on the 'Battery Temperature Too High' and 'Battery Temperature Too Low' alarms.",
					SomeFunctions.Range(SysModel.MyConfigBatteryMin.TempHysteresis,
					SysModel.MyConfigBatteryMax.TempHysteresis, SysModel.MyConfigBattery.TempHysteresis));

				// The getter and setter names have no String suffix, unlike most delegates above;
				// the range comes from IsDischargingCurrent fields.
				_ecMinimalCurrentForDischargingAlarm = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.MinimalCurrentForDischargingAlarm,
					CStr.DcSyst.MinimalCurrentForDischargingAlarm, CStr.DcSyst.Battery, null,
					SomeEnum.Unit.Ampere, new ElementConfig.MyGetDelegate(GetIsDischargingCurrent),
					new ElementConfig.MySetDelegate(SetIsDischargingCurrent),
					"The minimal discharging current to set the 'Battery On Discharge' alarm.",
					SomeFunctions.Range(SysModel.MyConfigBatteryMin.IsDischargingCurrent,
					SysModel.MyConfigBatteryMax.IsDischargingCurrent, SysModel.MyConfigBattery.IsDischargingCurrent));

				// Hysteresis for the 'Battery On Discharge' alarm, with range from the
				// IsDischargingCurrentHyst fields.
				_ecCurrentHysteresisForDischargingAlarm = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.CurrentHysteresisForDischargingAlarm,
					CStr.DcSyst.CurrentHysteresisForDischargingAlarm, CStr.DcSyst.Battery, null,
					SomeEnum.Unit.Ampere, new ElementConfig.MyGetDelegate(GetIsDischargingCurrentHyst),
					new ElementConfig.MySetDelegate(SetIsDischargingCurrentHyst),
					"The hysteresis on the 'Battery On Discharge' alarm.", SomeFunctions.Range(
					SysModel.MyConfigBatteryMin.IsDischargingCurrentHyst,
					SysModel.MyConfigBatteryMax.IsDischargingCurrentHyst, SysModel.MyConfigBattery.IsDischargingCurrentHyst));

  				// The Peukert number uses a literal range of 1 to 2, with the third value taken
  				// from the model's battery config. The help text gives the formula
  				// (log(t2)-log(t1))/(log(i1)-log(i2)).
  				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.PeukertNumber,
					CStr.DcSyst.PeukertNumber, CStr.DcSyst.Battery, null, SomeEnum.Unit.None, new ElementConfig.MyGetDelegate(GetPeukertNumber),
					new ElementConfig.MySetDelegate(SetPeukertNumber), "The Peukert number relates to the internal resistance " +
						"of a battery and provides an indication of the excpected capacity. The ideal number is 1. This value can be " +
						"calculated with the formula: (log(t2)-log(t1))/(log(i1)-log(i2)) where tx is the autonomy in hours at a " +
						"constant discharge current of ix Amps. Often, we use t1 = 1h and t2 = 10h",
					SomeFunctions.Range(1, 2, SysModel.MyConfigBattery.PeukertNumber));

				// The column is EqualizeTerminationVoltage while the label string is
				// CStr.DcSyst.EqualizeVoltage. Each equalize entry from here down to 250 uses the
				// Equalize category, and all of them except the periodic pair (203, 209) require
				// the Battery license.
				_ecEqualizeTerminationVoltage = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.EqualizeTerminationVoltage,
					CStr.DcSyst.EqualizeVoltage, CStr.DcSyst.Equalize, null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetEqualizeVoltage),
					new ElementConfig.MySetDelegate(SetEqualizeVoltage),
					"The Equalize voltage", SomeFunctions.Range(SysModel.MyConfigBoostMin.EqualizeVoltage, 
					SysModel.MyConfigBoostMax.EqualizeVoltage, SysModel.MyConfigBoost.EqualizeVoltage), LicInfo.Battery);

				// The equalize duration is in minutes; per the help text the system returns to
				// float mode when it expires.
				_ecEqualizeTerminationTime = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.EqualizeTerminationTime,
					CStr.DcSyst.EqualizeDuration, CStr.DcSyst.Equalize, null, SomeEnum.Unit.minute, new ElementConfig.MyGetDelegate(GetEqualizeTerminationTime),
					new ElementConfig.MySetDelegate(SetEqualizeTerminationTime), "The timeout in minute after which a " +
					"system in equalize mode must go back in floating mode.", SomeFunctions.Range(
					SysModel.MyConfigBoostMin.TerminationTime, SysModel.MyConfigBoostMax.TerminationTime, SysModel.MyConfigBoost.TerminationTime), LicInfo.Battery);

				// The periodic equalize switch requires LicInfo.UnderDev instead of
				// LicInfo.Battery. Its Range call passes false, true, false.
				ElementConfig tmpEc9 = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.EnablePeriodicEqualize,
					CStr.DcSyst.EnablePeriodicEqualize, CStr.DcSyst.Equalize, null, SomeEnum.Unit.NoneBool, new ElementConfig.MyGetDelegate(GetEnablePeriodicEqualize),
					new ElementConfig.MySetDelegate(SetEnablePeriodicEqualize), "The equalize mode must be started " +
					"periodically", SomeFunctions.Range(false, true, false), LicInfo.UnderDev);
				// The choice list is attached after construction, as for the other boolean
				// switches held in local variables.
				tmpEc9.GetArrayOfChoices = ArraysOfChoices.Boolean;

				// The interval between periodic equalizes is in days, with a literal range of 1 to
				// 1000. It shares the UnderDev license with the switch above and is not stored in
				// a field.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.PeriodicEqualizeInterval,
					CStr.DcSyst.PeriodicEqualizeInterval, CStr.DcSyst.Equalize, null, SomeEnum.Unit.day, new ElementConfig.MyGetDelegate(GetPeriodicEqualizeIntervalInDays),
					new ElementConfig.MySetDelegate(SetPeriodicEqualizeIntervalInDays), "The number of days between " +
					"two periodic started equalize mode.", SomeFunctions.Range(1, 1000, SysModel.MyConfigBoost.PeriodicEqualizeIntervalInDays), LicInfo.UnderDev);

				// The auto-equalize switch sets its choice list through an object initializer
				// rather than a later assignment. Unlike the other switches, its range comes from
				// the model's EnableAutoEqualize fields. Its help text refers to the arming
				// voltage configured at 223.
				_ecEqualizeAutomatic = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.EqualizeAutomatic,
					CStr.DcSyst.EnableAutoEqualize, CStr.DcSyst.Equalize, null, SomeEnum.Unit.NoneBool,
					new ElementConfig.MyGetDelegate(GetEnableAutoEqualize), new ElementConfig.MySetDelegate(SetEnableAutoEqualize),
					"The equalize mode must be automatically after the fact that during a " +
						"mains failure, the bus voltage went under the configured 'Arming Low Voltage'. This " +
						"allows charging the battery faster.", SomeFunctions.Range(SysModel.MyConfigBoostMin.EnableAutoEqualize, 
						SysModel.MyConfigBoostMax.EnableAutoEqualize, SysModel.MyConfigBoost.EnableAutoEqualize), LicInfo.Battery) 
						{ GetArrayOfChoices = ArraysOfChoices.Boolean };

				// The arming voltage is stored in a field. Per its help text, equalize is armed
				// when the bus voltage falls below this value, and it then starts at the
				// activation voltage at 229.
				_ecEqualizeActivationLowVoltage = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.EqualizeActivationLowVoltage,
					CStr.DcSyst.EqualizeArmingVoltageThreshold, CStr.DcSyst.Equalize, null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetArmingLowVoltage),
					new ElementConfig.MySetDelegate(SetArmingLowVoltage), "The voltage under which the equalize mode must be armed.",
					SomeFunctions.Range(SysModel.MyConfigBoostMin.ArmingLowVoltage, SysModel.MyConfigBoostMax.ArmingLowVoltage,
					SysModel.MyConfigBoost.ArmingLowVoltage), LicInfo.Battery);

				// The activation threshold is not stored in a field and reads its range from the
				// ActivationThresholdVoltage fields.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.EqualizeActivationVoltage,
					CStr.DcSyst.EqualizeActivationThreshold, CStr.DcSyst.Equalize, null, SomeEnum.Unit.Volt, new ElementConfig.MyGetDelegate(GetActivationThresholdVoltage),
					new ElementConfig.MySetDelegate(SetActivationThresholdVoltage), "The voltage at which the " +
					"equalize mode must be started (when armed)",
					SomeFunctions.Range(SysModel.MyConfigBoostMin.ActivationThresholdVoltage, SysModel.MyConfigBoostMax.ActivationThresholdVoltage,
					SysModel.MyConfigBoost.ActivationThresholdVoltage), LicInfo.Battery);

				// This boolean switch enables ending equalize on battery current. Its Range call
				// passes false, true, false.
				ElementConfig tmpEc12 = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.EqualizeCurrentTerminated,
					CStr.DcSyst.EnableEqualizeBatteryCurrentTerminated, CStr.DcSyst.Equalize, null, SomeEnum.Unit.NoneBool, new ElementConfig.MyGetDelegate(GetEnableBatteryCurrentTerminatedEqualize),
					new ElementConfig.MySetDelegate(SetEnableBatteryCurrentTerminatedEqualize), "The equalize mode must be stopped " +
					"based on battery current conditions", SomeFunctions.Range(false, true, false), LicInfo.Battery);
				// Attaches the boolean choice list to the switch built just above.
				tmpEc12.GetArrayOfChoices = ArraysOfChoices.Boolean;

				// The current threshold under which equalize may end. Its help text says the
				// return to float happens after some duration, which is set at 250.
				_ecEqualizeTerminationCurrent = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.EqualizeTerminationCurrentThreshold,
					CStr.DcSyst.EqualizeTerminationCurrentThreshold, CStr.DcSyst.Equalize, null, SomeEnum.Unit.Ampere, new ElementConfig.MyGetDelegate(GetTerminationCurrentThreshold),
					new ElementConfig.MySetDelegate(SetTerminationCurrentThreshold),
					"The battery charging current under " +
					"which the system must go back to floating mode when in equalize. (after some duration)",
					SomeFunctions.Range(SysModel.MyConfigBoostMin.TerminationCurrentThreshold, SysModel.MyConfigBoostMax.TerminationCurrentThreshold,
					SysModel.MyConfigBoost.TerminationCurrentThreshold), LicInfo.Battery);

				// The duration after the termination current is reached uses a literal range of 5
				// to 1000 minutes, with the third value from the model's boost config.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.EqualizeCurrentTerminatedDuration,
					CStr.DcSyst.EqualizeTerminationCurrentDuration, CStr.DcSyst.Equalize, null, SomeEnum.Unit.minute, new ElementConfig.MyGetDelegate(GetTimeAfterTerminationCurrentThreshold),
					new ElementConfig.MySetDelegate(SetTimeAfterTerminationCurrentThreshold), "The timeout in minute after " +
					"which a system in equalize mode must go back in floating mode after the Battery Curent Terminated is achieved",
					SomeFunctions.Range(5, 1000, SysModel.MyConfigBoost.TimeAfterTerminationCurrentThreshold), LicInfo.Battery);

				// The battery test entries from here to 308 use the Battery and BatteryTest
				// category pair; all except the scheduler require the Battery license. The end
				// voltage ends any battery test.
				_ecBatteryTestEndVoltage = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.BatteryTestEndVoltage,
					CStr.DcSyst.BatteryTestEndVoltage, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.Volt,
					new ElementConfig.MyGetDelegate(GetTestEndVoltage), new ElementConfig.MySetDelegate(SetTestEndVoltage),
					"The voltage at which any battery test must be stopped.", SomeFunctions.Range(
					SysModel.MyConfigTestBatMin.EndVoltage, SysModel.MyConfigTestBatMax.EndVoltage, SysModel.MyConfigTestBat.EndVoltage), LicInfo.Battery);

				// The discharge ratio is a percentage of capacity, with range from the
				// DischargeRatioCapacity fields.
				_ecBatteryTestDischargeRatio = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.BatteryTestDischargeRatio,
					CStr.DcSyst.BatteryTestDischargeRatio, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.Percent,
					new ElementConfig.MyGetDelegate(GetTestDischargeRatioCapacity), new ElementConfig.MySetDelegate(SetTestDischargeRatioCapacity),
					"The ratio of the battery capacity to discharge. If 30 is set, 30% of the battery will be discharged during the test",
					SomeFunctions.Range(SysModel.MyConfigTestBatMin.DischargeRatioCapacity, SysModel.MyConfigTestBatMax.DischargeRatioCapacity,
					SysModel.MyConfigTestBat.DischargeRatioCapacity), LicInfo.Battery);

				// Per the help text, an interval of 0 disables automatic starts, so the range read
				// from DaysPeriod must allow 0 for that mode to be settable.
				_ecBatteryTestInterval = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.BatteryTestInterval,
					CStr.DcSyst.BatteryTestInterval, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.day,
					new ElementConfig.MyGetDelegate(GetTestDaysPeriod), new ElementConfig.MySetDelegate(SetTestDaysPeriod),
					"The number of days between two automatically started battery test. If this parameter is set to 0, the battery " +
					"test is not started automatically. The user can remotely or locally start or force this test.", SomeFunctions.Range(
					SysModel.MyConfigTestBatMin.DaysPeriod, SysModel.MyConfigTestBatMax.DaysPeriod, SysModel.MyConfigTestBat.DaysPeriod), LicInfo.Battery);

				// The regulated discharge current is in amperes. Per the help text, 0 turns off
				// regulation, so this value works as both a setpoint and an on/off setting.
				_ecBatteryTestRegulatedDischargeCurrent = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.BatteryTestRegulatedDischargeCurrentSetpoint,
					CStr.DcSyst.BatteryTestDischargeCurrent, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.Ampere,
					new ElementConfig.MyGetDelegate(GetTestDischargeCurrent),
					new ElementConfig.MySetDelegate(SetTestDischargeCurrent), "The current at which the battery " +
					"must be discharged during a battery test. The monitoring regulates the bus voltage in order to satisfy this condition. " +
					"The load current must be of course higher than this parameter. If the parameter is set to 0, no regulation will be " +
					"done", SomeFunctions.Range(SysModel.MyConfigTestBatMin.DischargeCurrent,
					SysModel.MyConfigTestBatMax.DischargeCurrent, SysModel.MyConfigTestBat.DischargeCurrent), LicInfo.Battery);

				// The minimal discharge current below which the test stops because the load is too
				// low.
				_ecBatteryTestMinimalDischargeCurrent = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.BatteryTestMinimalDischargeCurrent, CStr.DcSyst.BatteryTestMinimalDischargeCurrent,
					CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.Ampere, new ElementConfig.MyGetDelegate(GetTestDischargeCurrentMin),
					new ElementConfig.MySetDelegate(SetTestDischargeCurrentMin), "The battery current under " +
					"which the battery test must be stopped because the load is too low.", SomeFunctions.Range(SysModel.MyConfigTestBatMin.DischargeCurrentMin,
					SysModel.MyConfigTestBatMax.DischargeCurrentMin, SysModel.MyConfigTestBat.DischargeCurrentMin), LicInfo.Battery);

				// The test timeout is in minutes, with range from the TimeOutInMinutes fields.
				_ecBatteryTestTimeOut = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.BatteryTestTimeOut,
					CStr.DcSyst.BatteryTestTimeOut, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.minute,
					new ElementConfig.MyGetDelegate(GetTestTimeOutInMinutes), new ElementConfig.MySetDelegate(SetTestTimeOutInMinutes),
					"The timeout in minute after which the battery test must be stopped.", SomeFunctions.Range(
					SysModel.MyConfigTestBatMin.TimeOutInMinutes, SysModel.MyConfigTestBatMax.TimeOutInMinutes, SysModel.MyConfigTestBat.TimeOutInMinutes),
					 LicInfo.Battery);

				// The column is named RequiredMinutes while the label string says
				// RequestedMinutes. Per the help text, this delay is ignored when the test is
				// forced.
				_ecBatteryTestRequiredMinutesWithoutMainsFailure = new ElementConfig(BindedEqu,
					(uint)DcSystTableColumns.BatteryTestRequiredMinutesWithoutMainsFailure, CStr.DcSyst.BatteryTestRequestedMinutesWithoutMainsFailure,
					CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.minute, new ElementConfig.MyGetDelegate(
					GetTestOnlyAfterNoAcFailMinutes), new ElementConfig.MySetDelegate(SetTestOnlyAfterNoAcFailMinutes),
					"The minimal time in minute without mains failure in order to allow a battery start. This parameter is not " +
					"taken into account when the battery test is forced.", SomeFunctions.Range(SysModel.MyConfigTestBatMin.OnlyAfterNoACfailMinutes,
					SysModel.MyConfigTestBatMax.OnlyAfterNoACfailMinutes, SysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes), LicInfo.Battery);

				// The cron rule entry has empty help and range strings and no license argument. It
				// must be kept in a field because its Id is read at 312.
				_ecBatteryTestScheduler = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.BatteryTestScheduler,
					CStr.DcSyst.BatteryTestSchedulerCronRule, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.None,
					new ElementConfig.MyGetDelegate(GetTestCronRule), new ElementConfig.MySetDelegate(SetTestCronRule), "", "");

				// The wizard points back to this entry through a path string. For example, with
				// ParentPath "a", GetRelPath "/b" and an Id of 7, the argument becomes
				// "cron_element=a/b/config_table/config/7". The entry must already exist when this
				// line runs, because its Id is read here.
				_ecBatteryTestScheduler.Wizard = new HtmlV2Wizards.WizardInfo(HtmlV2Wizards.WizardPages.CronRuleWizard,
					"cron_element=" + MyDcSystem.ParentPath + MyDcSystem.GetRelPath() + "/config_table/config/" + _ecBatteryTestScheduler.Id);

				// This overload passes the condition object cast to IEntryW instead of getter and
				// setter delegates. The license is set through the RequLic initializer rather than
				// a constructor argument.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.PowerSaveBooleanCondition,
					CStr.DcSyst.SmartEnergyBooleanCondition, CStr.DcSyst.Rectifiers, CStr.DcSyst.PowerSave, SomeEnum.Unit.None, (IEntryW)_smartRectOffCondition,
					"This is the boolean condition which allows or not to automatically enable the Power Save feature") { RequLic = LicInfo.Asset };

				// The range is passed as the literal string "0-100" instead of a
				// SomeFunctions.Range result, so any change to the limits has to be made in this
				// text.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.ExtraRedundantRectifiers,
					CStr.DcSyst.NumberOfRedundantRectifiers, CStr.DcSyst.Rectifiers, CStr.DcSyst.PowerSave, SomeEnum.Unit.None,
					new ElementConfig.MyGetDelegate(GetRedundantRectifiers), new ElementConfig.MySetDelegate(SetRedundantRectifiers),
					"Specify the number of extra rectifiers to turn on when power save is enabled", "0-100", LicInfo.Asset);

				// The unit is None although the help text describes a percentage, and the range is
				// the literal string "30-100".
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.MaximumPowerUsage,
					CStr.DcSyst.MaximumPowerUsage, CStr.DcSyst.Rectifiers, CStr.DcSyst.PowerSave, SomeEnum.Unit.None,
					new ElementConfig.MyGetDelegate(GetMaxPowerUsage), new ElementConfig.MySetDelegate(SetMaxPowerUsage),
					"Specify the percentage (of maximum power usage) per rectifier module used in the computation of the Power Save feature.",
					"30-100", LicInfo.Asset);

				// The minimal present rectifier count uses a literal range of 0 to 100 with a
				// third value of 0. Per the help text, falling below it sets 'Missing Rectifiers'.
				_ecMinimalNumberOfPresentRectifiers = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.MinimalNumberOfPresentRectifiers,
					CStr.DcSyst.MinimalNumberOfPresentRectifiers, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.None,
					new ElementConfig.MyGetDelegate(GetMinimalNumberOfRectifiers), new ElementConfig.MySetDelegate(SetMinimalNumberOfRectifiers),
					"The minimal number of rectifier which must be present. If there is less present rectifiers, the " +
					"alarm 'Missing Rectifiers' is set.", SomeFunctions.Range(0, 100, 0));

				// The value is a comma-separated list of rectifier ids, converted by
				// ListForcedRectifierIdToString and SetForcedRectifierIds. The range string is
				// empty, since a list has no numeric bounds.
				_ecForcedRemoteOffRectifiers = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.ForcedRemoteOffRectifiers,
					CStr.DcSyst.ForcedRemoteOffRectifers, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.None,
					new ElementConfig.MyGetDelegate(ListForcedRectifierIdToString), new ElementConfig.MySetDelegate(SetForcedRectifierIds), "A list of" +
					" rectifier which are forced in remote off. The id of the rectifiers must be coma separated. Ex: 1,3 will " +
					"maintain rectifier 1 and 3 off.", "");

				// The system start delay is in seconds, with a literal range of 0 to 300 and the
				// third value from SysModel.CordexSystemStartDelay. The getter and setter names
				// start with a lower-case letter and are used as they stand.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.SystemStartDelay,
					CStr.DcSyst.SystemStartDelay, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.second,
					new ElementConfig.MyGetDelegate(getCordexSystemStartDelay), new ElementConfig.MySetDelegate(setCordexSystemStartDelay),
					"", SomeFunctions.Range(0, 300, SysModel.CordexSystemStartDelay));

				// The module start delay shares the 0 to 300 second literal range, with its third
				// value from SysModel.CordexModuleStartDelay.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.ModuleStartDelay,
					CStr.DcSyst.ModuleStartDelay, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.second,
					new ElementConfig.MyGetDelegate(GetModuleStartDelay), new ElementConfig.MySetDelegate(SetModuleStartDelay),
					"", SomeFunctions.Range(0, 300, SysModel.CordexModuleStartDelay));

				// The safe voltage range comes from the CordexSafeVoltage fields of the Vbus
				// config objects, and its help text is empty.
				_ecSafeVoltage = new ElementConfig(BindedEqu, (uint)DcSystTableColumns.SafeVoltage,
					CStr.DcSyst.SafeVoltage, CStr.DcSyst.Rectifiers, null, SomeEnum.Unit.Volt,
					new ElementConfig.MyGetDelegate(GetSafeVoltage), new ElementConfig.MySetDelegate(SetSafeVoltage),
					"", SomeFunctions.Range(SysModel.MyConfigVbusMin.CordexSafeVoltage, SysModel.MyConfigVbusMax.CordexSafeVoltage, 
					SysModel.MyConfigVbus.CordexSafeVoltage));


				// The three mains entries use Phase123 getters and setters, so one value covers
				// all three phases. Their range strings are empty.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.ACVoltageLow,
					CStr.DcSyst.ACVoltageLow, CStr.DcSyst.Mains, null, SomeEnum.Unit.Volt,
					new ElementConfig.MyGetDelegate(GetPhase123LowLimit), new ElementConfig.MySetDelegate(SetPhase123LowLimit),
					"The AC voltage under which the alarm AC Low is set.", "");

				// The AC high limit is the counterpart of the AC low limit above, with the same
				// empty range.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.ACVoltageHigh,
					CStr.DcSyst.ACVoltageHigh, CStr.DcSyst.Mains, null, SomeEnum.Unit.Volt,
					new ElementConfig.MyGetDelegate(GetPhase123HighLimit), new ElementConfig.MySetDelegate(SetPhase123HighLimit),
					"The AC voltage over which the alarm AC High is set.", "");

				// One hysteresis value serves both AC alarms.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.ACVoltageHysteresis,
					CStr.DcSyst.ACVoltageHysteris, CStr.DcSyst.Mains, null, SomeEnum.Unit.Volt,
					new ElementConfig.MyGetDelegate(GetPhase123Hysteresis), new ElementConfig.MySetDelegate(SetPhase123Hysteresis),
					"The AC voltage hysteresis on alarms AC High and AC Low.", "");

				// This pointer entry, like the one at 378, passes an IEntryW object instead of
				// delegates and has no range or license argument.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.BusVoltageVariablePointer,
					CStr.DcSyst.BusVoltageVariablePointer, CStr.DcSyst.AlternateRegulationPointerSettings, null, SomeEnum.Unit.None,
					(IEntryW)_evalBusVoltage, "PLC Pointer to variable related to Bus Voltage");

				// This is the last Cordex-specific entry before the standard equipment settings
				// are added.
				new ElementConfig(BindedEqu, (uint)DcSystTableColumns.BatteryTemperatureVariablePointer,
					CStr.DcSyst.BatteryTemperatureVariablePointer, CStr.DcSyst.AlternateRegulationPointerSettings, null, SomeEnum.Unit.None,
					(IEntryW)_evalBatTemperature, "PLC Pointer to variable related to Battery Temperature");

				// AddStandardEquipmentConfig is called after all DC system entries and before the
				// event table entry, so this call sits between the two groups in the order of
				// creation.
				MyDcSystem.AddStandardEquipmentConfig();

				// The event table length uses the ProxyEquTableColumns column set rather than
				// DcSystTableColumns. Its literal range of 10 to 4000 matches the bounds stated in
				// its help text, and its third value is MyDcSystem.TableEventMaxLengthByRectifier.
				new ElementConfig(BindedEqu, (uint)ProxyEquTableColumns.TableEventMaxLengthByRectifier, CStr.Gen.EventTableLengthByRectifier, CStr.Gen.Generic,
					CStr.Gen.Events, SomeEnum.Unit.None, new ElementConfig.MyGetDelegate(GetTableEventMaxLengthByRectifier), new ElementConfig.MySetDelegate(SetTableEventMaxLengthByRectifier),
					"The maximum length of the table. The value must be comprised between 10 and 4000", SomeFunctions.Range(10,
					4000, MyDcSystem.TableEventMaxLengthByRectifier));
			}
		}
	}
}
