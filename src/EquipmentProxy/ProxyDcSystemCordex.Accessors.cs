/*
 * Publishes the Cordex DC system's readings and configuration as accessor pairs. Each reading has
 * a method that renders it as text through the shared culture or number format, and one that
 * returns the raw value boxed as object. Readings come from private fields, from TheOutput and
 * TheBattery, or from SysModel, so each call reflects whatever those hold at that moment. Each
 * setting stored in SysModel pairs a string getter with a setter that parses text, writes it into
 * the model using that field's Min and Max entries as bounds, and reports a SetValueCode.
 */
using System;
using System.Runtime.CompilerServices;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCordex: ProxyDcSystemWithDcMode
    {
        #region variable paramétrées
        #region ========== Configuration DCSystem ==========
        /// <summary>
        /// NoInlining keeps every accessor in this file as a separate method that the JIT never
        /// folds into its caller. The counts use no format string, so only the culture's digit
        /// rules apply.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetNumberRectPresentString() => _numberRectPresent.ToString(CompasStaticVars.TheCultureInfo); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetNumberRectPresentValue() => _numberRectPresent; // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetNumberRectActiveString() => _numberRectActive.ToString(CompasStaticVars.TheCultureInfo); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetNumberRectActiveValue() => _numberRectActive; // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetNumberRectACFailString() => _numberRectACFail.ToString(CompasStaticVars.TheCultureInfo); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetNumberRectACFailValue() => _numberRectACFail; // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetNumberRectDCFailString() => _numberRectDCFail.ToString(CompasStaticVars.TheCultureInfo); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetNumberRectDCFailValue() => _numberRectDCFail; // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetNumberRectRemoteOffString() => _numberRectRemoteOff.ToString(CompasStaticVars.TheCultureInfo); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetNumberRectRemoteOffValue() => _numberRectRemoteOff; // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetNumberRectOvtString() => _numberRectOvt.ToString(CompasStaticVars.TheCultureInfo); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetNumberRectOvtValue() => _numberRectOvt; // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetNumberRectComFailString() => _numberRectComFail.ToString(CompasStaticVars.TheCultureInfo); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetNumberRectComFailValue() => _numberRectComFail; // PR
        /// <summary>
        /// F1 rounds to one decimal, so a phase voltage of 53.47 is rendered as "53.5". The object
        /// form still returns the unrounded value.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetPhase1VoltageString() => _phase1Voltage.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetPhase1VoltageValue() => _phase1Voltage; // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetPhase2VoltageString() => _phase2Voltage.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetPhase2VoltageValue() => _phase2Voltage; // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetPhase3VoltageString() => _phase3Voltage.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetPhase3VoltageValue() => _phase3Voltage; // PR
        /// <summary>
        /// The average mains voltage uses the same one-decimal formatting as the three phase
        /// voltages above.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetAverageACMainsVoltageString() => _averageACMainsVoltage.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetAverageACMainsVoltageValue() => _averageACMainsVoltage; // PR
        /// <summary>
        /// Power load is not cached in this class. Both forms read TheOutput at call time, so the
        /// text and the object can differ if TheOutput changes between the two calls.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetPowerLoadString() => TheOutput.PowerLoad.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetPowerLoadValue() => TheOutput.PowerLoad; // PR

        #endregion

        #region ========== Output ==========
        /// <summary>
        /// Current load is also read live from TheOutput and formatted to one decimal through
        /// TheNumberFormat.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetCurrentLoadString() => TheOutput.CurrentLoad.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetCurrentLoadValue() => TheOutput.CurrentLoad; // PR

        #endregion

        #region ========== Battery ==========

        /// <summary>
        /// The battery figures come from TheBattery, not from private fields, and each is rounded
        /// to one decimal only in its string form.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryCurrentString() => TheBattery.Current.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetBatteryCurrentValue() => TheBattery.Current; // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryPowerString() => TheBattery.Power.ToString("F1", CompasStaticVars.TheNumberFormat);  // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetBatteryPowerValue() => TheBattery.Power;   // PR
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryTemperatureString() => TheBattery.Temperature.ToString("F1", CompasStaticVars.TheNumberFormat);  // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetBatteryTemperatureValue() => TheBattery.Temperature; // PR
        /// <summary>
        /// The text comes from SomeEnum.BatteryTestStateToString, not from the enum's own ToString,
        /// so the wording is whatever that helper maps each state to.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryTestStateString() => SomeEnum.BatteryTestStateToString(_myBatteryTestState);  // PP
        /// <summary>
        /// The object form casts the state to float and returns its numeric code, not the name
        /// shown by the string form.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetBatteryTestStateValue() => (float)_myBatteryTestState; // PR
        /// <summary>
        /// This one formats with two decimals through TheCultureInfo, while the Ah variant below
        /// goes through TheNumberFormat. The decimal separator can therefore differ between the two
        /// if those providers differ.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetLastBatTestDischargedCapacityString() => _lastBatTestDischargedCapacity.ToString("F2", CompasStaticVars.TheCultureInfo);  // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetLastBatTestDischargedCapacityValue() => _lastBatTestDischargedCapacity; // PR
        /// <summary>
        /// Two decimals, so a value of 1.5 is rendered as "1.50".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetLastBatTestDischargedCapacityAhString() => _lastBatTestDischargedCapacityAh.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetLastBatTestDischargedCapacityAhValue() => _lastBatTestDischargedCapacityAh; // PR
        /// <summary>
        /// The final voltage of the last test keeps the one-decimal style used by the other
        /// voltages.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetLastBatTestFinalVoltageString() => _lastBatTestFinalVoltage.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetLastBatTestFinalVoltageValue() => _lastBatTestFinalVoltage; // PR
        /// <summary>
        /// The previous test state uses the same text helper and float cast as the current state.
        /// This keeps the two states comparable when shown side by side.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetPreviousBatteryTestStateString() => SomeEnum.BatteryTestStateToString(_myPreviousBatteryTestState); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetPreviousBatteryTestStateValue() => (float)_myPreviousBatteryTestState; // PR
        /// <summary>
        /// DaysSinceLastBatteryTestEnd is a property and may be computed on each read. The text
        /// form rounds it to two decimals, so half a day is rendered as "0.50".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetDaysSinceLastBatteryTestEndString() => DaysSinceLastBatteryTestEnd.ToString("F2", CompasStaticVars.TheCultureInfo);  // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetDaysSinceLastBatteryTestEndValue() => DaysSinceLastBatteryTestEnd; // PR
        /// <summary>
        /// The schedule text is delegated entirely to the battery-test configuration in SysModel.
        /// This class does no formatting of its own here.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetNextScheduledBatteryTestString() => SysModel.MyConfigTestBat.GetNextScheduledBatteryTestString(); // PP
        /// <summary>
        /// Being static, this reads no instance state and returns a boxed 0f on every call.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static object GetNextScheduledBatteryTestValue() => 0f; // PR
        /// <summary>
        /// Two decimals through TheNumberFormat, matching the other capacity and autonomy figures
        /// below.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryRemainingCapacityString() => _batteryRemainingCapacity.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetBatteryRemainingCapacityValue() => _batteryRemainingCapacity;
        /// <summary>
        /// The autonomy is taken as already computed from the stored field. No calculation happens
        /// in this accessor.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetCalculatedMinutesAutonomyString() => _calculatedMinutesAutonomy.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetCalculatedMinutesAutonomyValue() => _calculatedMinutesAutonomy; // PR
        /// <summary>
        /// This returns the stored Ah integration figure with two decimals in text form.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetActualBatteryCurrentIntegrationAhString() => _actualBatteryCurrentIntegrationAh.ToString("F2", CompasStaticVars.TheNumberFormat);  // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetActualBatteryCurrentIntegrationAhValue() => _actualBatteryCurrentIntegrationAh; // PR

        #endregion

        #region ========== DcSystem ==========
        /// <summary>
        /// The mode check comes first, so "Running" wins even when the low-voltage arm flag is also
        /// set. "Armed" appears only outside Equalize mode with the flag true, and every other case
        /// yields "Unactived". Callers matching on these strings must use them exactly as spelled.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetEqualizeStateString() => MyDCMode == SomeEnum.DCMode.Equalize ? "Running" : ArmedThresholdLowVoltageForEqualize ? "Armed" : "Unactived";  // PP
        /// <summary>
        /// This boxes the int 0 on every call. Other value forms here box floats, so callers that
        /// unbox to float need to handle this one differently.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static object GetEqualizeStateValue() => 0; // PR
        /// <summary>
        /// The remaining time is formatted with two decimals through TheCultureInfo, not
        /// TheNumberFormat.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetEqualizeRemainingTimeString() => _equalizeRemainingTime.ToString("F2", CompasStaticVars.TheCultureInfo);
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        object GetEqualizeRemainingTimeValue() => _equalizeRemainingTime;

        /// <summary>
        /// The count is formatted with no format string, like the rectifier counts at the top of
        /// the file.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetNumberRectEfficiencyOptimisedString() => _numberRectEfficiencyOptimised.ToString(CompasStaticVars.TheCultureInfo);

        /// <summary>
        /// Like the equalize state value, this is static and boxes the int 0.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static object GetNumberRectEfficiencyOptimisedValue() => 0;
        #endregion

        #region ========== Configuration DCSystem ==========
        /// <summary>
        /// The configuration getters read SysModel.MyConfigVbus directly. A successful setter call
        /// is therefore visible to the next getter call without any refresh.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetVbusFloat25String() => SysModel.MyConfigVbus.Float25.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        /// <summary>
        /// The target field is passed by ref, so the parse helper writes straight into the shared
        /// SysModel configuration. The matching fields of MyConfigVbusMin and MyConfigVbusMax
        /// supply the bounds, and TrySet turns the helper's outcome into a SetValueCode.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusFloat25(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.Float25, SysModel.MyConfigVbusMin.Float25, SysModel.MyConfigVbusMax.Float25)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetVbusExtraLowString() => SysModel.MyConfigVbus.ExtraLow.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        /// <summary>
        /// Every threshold setter below follows the same pattern, and each takes its bounds from
        /// the entry with the same name in the Min and Max models. Adding a new threshold needs the
        /// field in all three models.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusExtraLow(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.ExtraLow, SysModel.MyConfigVbusMin.ExtraLow, SysModel.MyConfigVbusMax.ExtraLow)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetVbusExtraLowHystString() => SysModel.MyConfigVbus.ExtraLowHyst.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        /// <summary>
        /// Each hysteresis value is bounded separately from the threshold it belongs to. The two
        /// are not checked against each other here.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusExtraLowHyst(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.ExtraLowHyst, SysModel.MyConfigVbusMin.ExtraLowHyst, SysModel.MyConfigVbusMax.ExtraLowHyst)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetVbusLowString() => SysModel.MyConfigVbus.Low.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusLow(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.Low, SysModel.MyConfigVbusMin.Low, SysModel.MyConfigVbusMax.Low)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetVbusLowHystString() => SysModel.MyConfigVbus.LowHyst.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusLowHyst(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.LowHyst, SysModel.MyConfigVbusMin.LowHyst, SysModel.MyConfigVbusMax.LowHyst)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetVbusHighString() => SysModel.MyConfigVbus.High.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        /// <summary>
        /// The high threshold goes through the same parse, bounds and TrySet chain as the low ones,
        /// with no ordering check against Low or ExtraHigh.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusHigh(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.High, SysModel.MyConfigVbusMin.High, SysModel.MyConfigVbusMax.High)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetVbusHighHystString() => SysModel.MyConfigVbus.HighHyst.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusHighHyst(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.HighHyst, SysModel.MyConfigVbusMin.HighHyst, SysModel.MyConfigVbusMax.HighHyst)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetVbusExtraHighString() => SysModel.MyConfigVbus.ExtraHigh.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusExtraHigh(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.ExtraHigh, SysModel.MyConfigVbusMin.ExtraHigh, SysModel.MyConfigVbusMax.ExtraHigh)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetVbusExtraHighHystString() => SysModel.MyConfigVbus.ExtraHighHyst.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusExtraHighHyst(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.ExtraHighHyst, SysModel.MyConfigVbusMin.ExtraHighHyst, SysModel.MyConfigVbusMax.ExtraHighHyst)); // PD
        /// <summary>
        /// Slope is rendered with no format string, unlike the two-decimal float settings around
        /// it.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetTempCompensationSlopeString() => SysModel.MyConfigTempCompensation.Slope.ToString(CompasStaticVars.TheCultureInfo); // PP
        /// <summary>
        /// Slope goes through the integer parse helper, which takes an extra true argument before
        /// the Min and Max slope bounds.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetTempCompensationSlope(string value) => TrySet(SomeFunctions.TryParseAndWriteInt(value, ref SysModel.MyConfigTempCompensation.Slope, true, SysModel.MyConfigTempCompensationMin.Slope, SysModel.MyConfigTempCompensationMax.Slope)); // PD
        /// <summary>
        /// The positive and negative compensation limits each have their own bounds in
        /// MyConfigTempCompensationMin and MyConfigTempCompensationMax.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetMaxPositiveTempCompensationString() => SysModel.MyConfigTempCompensation.MaxPositiveTempCompensation.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetMaxPositiveTempCompensation(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigTempCompensation.MaxPositiveTempCompensation, SysModel.MyConfigTempCompensationMin.MaxPositiveTempCompensation, SysModel.MyConfigTempCompensationMax.MaxPositiveTempCompensation)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetMaxNegativeTempCompensationString() => SysModel.MyConfigTempCompensation.MaxNegativeTempCompensation.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetMaxNegativeTempCompensation(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigTempCompensation.MaxNegativeTempCompensation, SysModel.MyConfigTempCompensationMin.MaxNegativeTempCompensation, SysModel.MyConfigTempCompensationMax.MaxNegativeTempCompensation)); // PD
        /// <summary>
        /// bool.ToString ignores the provider and always yields "True" or "False".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetTempCompensationInFloatModeString() => SysModel.MyConfigTempCompensation.EnableInFloatMode.ToString(CompasStaticVars.TheCultureInfo); // PP
        /// <summary>
        /// Boolean settings take no bounds. Only the text parse decides whether the flag is
        /// written.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetTempCompensationInFloatMode(string value) => TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref SysModel.MyConfigTempCompensation.EnableInFloatMode)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetTempCompensationInEqualizeModeString() => SysModel.MyConfigTempCompensation.EnableInEqualizeMode.ToString(CompasStaticVars.TheCultureInfo); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetTempCompensationInEqualizeMode(string value) => TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref SysModel.MyConfigTempCompensation.EnableInEqualizeMode)); // PD
        /// <summary>
        /// The count is the number of entries actually in DicoOfBattery, not a stored setting, so
        /// it follows whatever the setter below has created.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryStringCountString() => MyDcSystem.DicoOfBattery.Count.ToString(CompasStaticVars.TheCultureInfo); // PP
        /// <summary>
        /// The text is parsed into a local with the limits 0 and 4. Strings are then created with
        /// index Count+1 until the collection reaches the request: from 1 string, a request of 3
        /// creates strings 2 and 3. The loop depends on each call adding an entry to DicoOfBattery,
        /// otherwise its condition never changes. Nothing is ever removed, so a request below the
        /// current count, for example 2 when 3 exist, returns BadArgument and leaves all 3. The
        /// uint and int are compared as long, so no wraparound occurs.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryStringCount(string value) { uint intValue = 0; if (SomeFunctions.TryParseAndWriteUInt(value, ref intValue, 0, 4)) { while (intValue > MyDcSystem.DicoOfBattery.Count) BatteryString.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, MyDcSystem, (uint)(MyDcSystem.DicoOfBattery.Count + 1), 0, true); return intValue < MyDcSystem.DicoOfBattery.Count ? SomeEnum.SetValueCode.BadArgument : SomeEnum.SetValueCode.Ok; } return SomeEnum.SetValueCode.BadArgument; } // PD
        /// <summary>
        /// The charge limit shown and set here is ChLim1 of the battery configuration.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryChargeLimitString() => SysModel.MyConfigBattery.ChLim1.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        /// <summary>
        /// The charge limit is bounded by ChLim1 in MyConfigBatteryMin and MyConfigBatteryMax.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryChargeLimit(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.ChLim1, SysModel.MyConfigBatteryMin.ChLim1, SysModel.MyConfigBatteryMax.ChLim1)); // PD
        /// <summary>
        /// The total comes from GetTotalBatteryCapacity rather than from a single stored field, and
        /// it is formatted with no format string.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetTotalBatteryCapacityString() => GetTotalBatteryCapacity().ToString(CompasStaticVars.TheCultureInfo); // PP
        /// <summary>
        /// Unlike the other setters, this parses into a local first. The model is touched only
        /// through SetTotalBatteryCapacityIfOnlyOne, and only after the parse succeeds within the
        /// Capacity bounds. A failed parse returns BadArgument without calling TrySet.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetTotalBatteryCapacity(string value) { float floatValue = 0; if (SomeFunctions.TryParseAndWriteFloat(value, ref floatValue, SysModel.MyConfigBatteryMin.Capacity, SysModel.MyConfigBatteryMax.Capacity)) { return TrySet(SetTotalBatteryCapacityIfOnlyOne(floatValue)); } return SomeEnum.SetValueCode.BadArgument; } // PD
        /// <summary>
        /// The battery temperature limits use one decimal, while their hysteresis further down uses
        /// two.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryTempLowString() => SysModel.MyConfigBattery.TempLow.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryTempLow(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.TempLow, SysModel.MyConfigBatteryMin.TempLow, SysModel.MyConfigBatteryMax.TempLow)); // PD
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryTempHighString() => SysModel.MyConfigBattery.TempHigh.ToString("F1", CompasStaticVars.TheNumberFormat); // PP
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryTempHigh(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.TempHigh, SysModel.MyConfigBatteryMin.TempHigh, SysModel.MyConfigBatteryMax.TempHigh)); // PD
        /// <summary>
        /// The temperature hysteresis is a separate field with its own Min and Max entries,
        /// independent of TempLow and TempHigh.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        string GetBatteryTempHysteresisString() => SysModel.MyConfigBattery.TempHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat); // PP
        /// <summary>
        /// As with the other direct setters, a successful parse writes straight into
        /// SysModel.MyConfigBattery through the ref argument.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryTempHysteresis(string value) => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.TempHysteresis, SysModel.MyConfigBatteryMin.TempHysteresis, SysModel.MyConfigBatteryMax.TempHysteresis)); // PD
        #endregion
        #endregion
    }
}
