/*
 * Exposes the Cordex DC system's battery, equalize, battery-test, rectifier and AC-phase settings
 * as string getters and setters, plus commands that change DC mode or locate rectifiers, and uint
 * status readers. Each getter formats a field held in SysModel, MyDcSystem or this proxy. The
 * matching setter parses text and writes it by reference into that same field, so the next get
 * returns the stored value. Most setters bound the value by the same-named field of a SysModel
 * Min/Max configuration object or by literal limits, then hand the parser's outcome to TrySet,
 * whose SetValueCode is returned.
 */
using System;
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
namespace ZalmeMex.EquipmentProxy {
public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode {
    /// <summary>
    /// Formatting with only TheNumberFormat uses the float's default general format rather than a
    /// fixed number of decimals, so the text may carry as many digits as the stored value needs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetIsDischargingCurrent()
    {
        return SysModel.MyConfigBattery.IsDischargingCurrent.ToString(CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetIsDischargingCurrent(string value)
    {
        // The accepted range is read from MyConfigBatteryMin and MyConfigBatteryMax when the call
        // is made, so changing those objects changes what this setter passes as bounds.
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.IsDischargingCurrent, SysModel.MyConfigBatteryMin.IsDischargingCurrent, SysModel.MyConfigBatteryMax.IsDischargingCurrent));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetIsDischargingCurrentHyst()
    {
        return SysModel.MyConfigBattery.IsDischargingCurrentHyst.ToString(CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetIsDischargingCurrentHyst(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.IsDischargingCurrentHyst, SysModel.MyConfigBatteryMin.IsDischargingCurrentHyst, SysModel.MyConfigBatteryMax.IsDischargingCurrentHyst));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetPeukertNumber()
    {
        return SysModel.MyConfigBattery.PeukertNumber.ToString(CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetPeukertNumber(string value)
    {
        // Unlike the neighbouring setters, the bounds here are the literals 1.0 and 2.0 rather
        // than Min/Max configuration fields; for example, "1.25" lies inside the range passed and
        // "2.5" lies outside it.
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBattery.PeukertNumber, 1.0f, 2.0f));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetEqualizeVoltage()
    {
        // "F2" fixes two decimals, so a stored 56.4 is returned as "56.40" in TheNumberFormat's
        // notation.
        return SysModel.MyConfigBoost.EqualizeVoltage.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetEqualizeVoltage(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBoost.EqualizeVoltage, SysModel.MyConfigBoostMin.EqualizeVoltage, SysModel.MyConfigBoostMax.EqualizeVoltage));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetEqualizeTerminationTime()
    {
        return SysModel.MyConfigBoost.TerminationTime.ToString(CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetEqualizeTerminationTime(string value)
    {
        // TerminationTime is an unsigned integer field, so it goes through the UInt parser with
        // the boost Min/Max fields as bounds, not the float parser.
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.MyConfigBoost.TerminationTime, SysModel.MyConfigBoostMin.TerminationTime, SysModel.MyConfigBoostMax.TerminationTime));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetEnablePeriodicEqualize()
    {
        // Boolean.ToString ignores the format provider, so the text is "True" or "False" whatever
        // TheCultureInfo is.
        return SysModel.MyConfigBoost.EnablePeriodicEqualize.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetEnablePeriodicEqualize(string value)
    {
        // The same field is updated in place through the ref, so the next
        // GetEnablePeriodicEqualize call reflects it.
        return TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref SysModel.MyConfigBoost.EnablePeriodicEqualize));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetPeriodicEqualizeIntervalInDays()
    {
        return SysModel.MyConfigBoost.PeriodicEqualizeIntervalInDays.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetPeriodicEqualizeIntervalInDays(string value)
    {
        // The interval is a float bounded by 0.01 and 1000 days, so fractional intervals such as
        // "0.5" lie inside the range passed.
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBoost.PeriodicEqualizeIntervalInDays, 0.01f, 1000.0f));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetEnableAutoEqualize()
    {
        return SysModel.MyConfigBoost.EnableAutoEqualize.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetEnableAutoEqualize(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref SysModel.MyConfigBoost.EnableAutoEqualize));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetArmingLowVoltage()
    {
        return SysModel.MyConfigBoost.ArmingLowVoltage.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetArmingLowVoltage(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBoost.ArmingLowVoltage, SysModel.MyConfigBoostMin.ArmingLowVoltage, SysModel.MyConfigBoostMax.ArmingLowVoltage));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetActivationThresholdVoltage()
    {
        return SysModel.MyConfigBoost.ActivationThresholdVoltage.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetActivationThresholdVoltage(string value)
    {
        // Both bounds are live values rather than fixed limits: the lower bound is the current
        // ArmingLowVoltage and the upper bound is MyConfigVbus.Float25. Order of writes therefore
        // matters; with ArmingLowVoltage at 48.00, a threshold of 47 lies below the range passed,
        // and raising ArmingLowVoltage first narrows what this setter accepts.
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBoost.ActivationThresholdVoltage, SysModel.MyConfigBoost.ArmingLowVoltage, SysModel.MyConfigVbus.Float25));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetEnableBatteryCurrentTerminatedEqualize()
    {
        return SysModel.MyConfigBoost.EnableBatteryCurrentTerminatedEqualize.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetEnableBatteryCurrentTerminatedEqualize(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref SysModel.MyConfigBoost.EnableBatteryCurrentTerminatedEqualize));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTerminationCurrentThreshold()
    {
        return SysModel.MyConfigBoost.TerminationCurrentThreshold.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTerminationCurrentThreshold(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigBoost.TerminationCurrentThreshold, SysModel.MyConfigBoostMin.TerminationCurrentThreshold, SysModel.MyConfigBoostMax.TerminationCurrentThreshold));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTimeAfterTerminationCurrentThreshold()
    {
        return SysModel.MyConfigBoost.TimeAfterTerminationCurrentThreshold.ToString(CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTimeAfterTerminationCurrentThreshold(string value)
    {
        // Bounds are the literals 5 and 1000, not boost Min/Max fields.
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.MyConfigBoost.TimeAfterTerminationCurrentThreshold, 5, 1000));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTestEndVoltage()
    {
        return SysModel.MyConfigTestBat.EndVoltage.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTestEndVoltage(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigTestBat.EndVoltage, SysModel.MyConfigTestBatMin.EndVoltage, SysModel.MyConfigTestBatMax.EndVoltage));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTestDischargeRatioCapacity()
    {
        return SysModel.MyConfigTestBat.DischargeRatioCapacity.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTestDischargeRatioCapacity(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigTestBat.DischargeRatioCapacity, SysModel.MyConfigTestBatMin.DischargeRatioCapacity, SysModel.MyConfigTestBatMax.DischargeRatioCapacity));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTestDaysPeriod()
    {
        return SysModel.MyConfigTestBat.DaysPeriod.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTestDaysPeriod(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.MyConfigTestBat.DaysPeriod, SysModel.MyConfigTestBatMin.DaysPeriod, SysModel.MyConfigTestBatMax.DaysPeriod));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTestDischargeCurrent()
    {
        return SysModel.MyConfigTestBat.DischargeCurrent.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTestDischargeCurrent(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigTestBat.DischargeCurrent, SysModel.MyConfigTestBatMin.DischargeCurrent, SysModel.MyConfigTestBatMax.DischargeCurrent));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTestDischargeCurrentMin()
    {
        return SysModel.MyConfigTestBat.DischargeCurrentMin.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTestDischargeCurrentMin(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigTestBat.DischargeCurrentMin, SysModel.MyConfigTestBatMin.DischargeCurrentMin, SysModel.MyConfigTestBatMax.DischargeCurrentMin));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTestTimeOutInMinutes()
    {
        return SysModel.MyConfigTestBat.TimeOutInMinutes.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTestTimeOutInMinutes(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.MyConfigTestBat.TimeOutInMinutes, SysModel.MyConfigTestBatMin.TimeOutInMinutes, SysModel.MyConfigTestBatMax.TimeOutInMinutes));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTestOnlyAfterNoAcFailMinutes()
    {
        return SysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTestOnlyAfterNoAcFailMinutes(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes, SysModel.MyConfigTestBatMin.OnlyAfterNoACfailMinutes, SysModel.MyConfigTestBatMax.OnlyAfterNoACfailMinutes));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTestCronRule()
    {
        // The cron rule is stored as text and returned unchanged, with no culture formatting.
        return SysModel.MyConfigTestBat.CronRule;
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTestCronRule(string value)
    {
        // This setter bypasses TrySet: the boolean result of SetCronRule is mapped directly, true
        // to Ok and false to InvalidData.
        return SysModel.MyConfigTestBat.SetCronRule(value) ? SetValueCode.Ok : SetValueCode.InvalidData;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetRedundantRectifiers()
    {
        return _redudantRectifiers.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetRedundantRectifiers(string value)
    {
        // The redundant-rectifier count lives in this proxy's own field, bounded 0 to 100.
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref _redudantRectifiers, 0, 100));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetMaxPowerUsage()
    {
        return _maxPowerUsage.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetMaxPowerUsage(string value)
    {
        // Bounds are 30 to 100 for this proxy-level field.
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref _maxPowerUsage, 30, 100));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetMinimalNumberOfRectifiers()
    {
        return ConfMinimalNumberOfRectifiers.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetMinimalNumberOfRectifiers(string value)
    {
        // ConfMinimalNumberOfRectifiers is written by reference, bounded 0 to 100 like the
        // redundant count.
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref ConfMinimalNumberOfRectifiers, 0, 100));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetForcedRectifierIds(string value)
    {
        // Parsing of the id list is done entirely by ListForcedRectifierIdFromString; this method
        // reports Ok once that call returns, without a separate range check.
        ListForcedRectifierIdFromString(value);
        return SetValueCode.Ok;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetModuleStartDelay()
    {
        // CordexModuleStartDelay is a uint, so "F0" yields a whole number with no decimal part,
        // for example 30 becomes "30".
        return SysModel.CordexModuleStartDelay.ToString("F0", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetModuleStartDelay(string value)
    {
        // Bounds are 0 to 300 for the start delay.
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.CordexModuleStartDelay, 0, 300));
    }

    /// <summary>
    /// This pair reads and writes the same SysModel.CordexModuleStartDelay with the same format and
    /// 0 to 300 range, so a value set through either pair is returned by both getters.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetModuleStartDelayAlternate()
    {
        return SysModel.CordexModuleStartDelay.ToString("F0", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetModuleStartDelayAlternate(string value)
    {
        return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.CordexModuleStartDelay, 0, 300));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetSafeVoltage()
    {
        return SysModel.MyConfigVbus.CordexSafeVoltage.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetSafeVoltage(string value)
    {
        // The safe voltage is bounded by the vbus Min/Max configuration objects, the same pattern
        // as the battery and boost setters.
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref SysModel.MyConfigVbus.CordexSafeVoltage, SysModel.MyConfigVbusMin.CordexSafeVoltage, SysModel.MyConfigVbusMax.CordexSafeVoltage));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetPhase123LowLimit()
    {
        return _phase123LowLimit.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetPhase123LowLimit(string value)
    {
        // The phase low limit is bounded 0 to 240.
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref _phase123LowLimit, 0.0f, 240.0f));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetPhase123HighLimit()
    {
        return _phase123HighLimit.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetPhase123HighLimit(string value)
    {
        // The phase high limit is bounded 80 to 600; these bounds are fixed literals and do not
        // depend on the current low limit, unlike ActivationThresholdVoltage.
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref _phase123HighLimit, 80.0f, 600.0f));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetPhase123Hysteresis()
    {
        return _phase123Hysteresis.ToString("F2", CompasStaticVars.TheNumberFormat);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetPhase123Hysteresis(string value)
    {
        // The phase hysteresis is bounded 0 to 40.
        return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref _phase123Hysteresis, 0.0f, 40.0f));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTableEventMaxLengthByRectifier()
    {
        return MyDcSystem.TableEventMaxLengthByRectifier.ToString(CompasStaticVars.TheCultureInfo);
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode SetTableEventMaxLengthByRectifier(string value)
    {
        // The parser writes the table length within 10 to 4000, but its outcome is not passed to
        // TrySet; the method returns Ok directly.
        SomeFunctions.TryParseAndWriteUInt(value, ref MyDcSystem.TableEventMaxLengthByRectifier, 10, 4000);
        return SetValueCode.Ok;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode CommandFloat(string argument)
    {
        // The argument is not used; the command switches to Float mode through ChangeDcMode and
        // reports CommandExecuted.
        ChangeDcMode(DCMode.Float);
        return SetValueCode.CommandExecuted;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode CommandStartBatteryTest(string argument)
    {
        // Both conditions must hold: the minutes since the last AC fail ended must strictly exceed
        // OnlyAfterNoACfailMinutes, and the current mode must be Float. With 60 configured, 60
        // elapsed minutes gives CommandCanceled and 61 starts the test; a start requested from
        // Equalize mode is also canceled.
        if (_minutesSinceLastAcFailEnd > SysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes && MyDCMode == DCMode.Float)
        {
            ChangeDcMode(DCMode.BatteryTest);
            return SetValueCode.CommandExecuted;
        }

        return SetValueCode.CommandCanceled;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode CommandForceBatteryTest(string argument)
    {
        // Skips both checks of CommandStartBatteryTest and enters BatteryTest from any mode.
        ChangeDcMode(DCMode.BatteryTest);
        return SetValueCode.CommandExecuted;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode CommandEqualize(string argument)
    {
        // Like CommandFloat, the argument is ignored and the mode change is made without
        // preconditions.
        ChangeDcMode(DCMode.Equalize);
        return SetValueCode.CommandExecuted;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode CommandClearLocate(string argument)
    {
        ClearLocateRectifiers();
        return SetValueCode.CommandExecuted;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode CommandLocatePhase(string value)
    {
        // Existing locates are cleared before the phase text is parsed, so even a call that ends
        // in BadArgument leaves no rectifier located.
        ClearLocateRectifiers();
        try
        {
            // UInt32.Parse throws on empty, non-numeric, negative or too-large text; the outer
            // catch logs that exception and the method returns BadArgument.
            var phaseNumber = UInt32.Parse(value);
            foreach (var rectifier in DicoOfRectifiers.Values)
            {
                // Each rectifier has its own try block, so an exception from one rectifier is
                // logged and the loop moves on to the next.
                try
                {
                    // Rectifiers without a Cordex proxy are skipped; only those whose reported
                    // phase number equals the parsed value are located.
                    if (rectifier.ProxyRectifierCordex != null && rectifier.ProxyRectifierCordex.GetPhaseNumber() == phaseNumber)
                    {
                        Locate(rectifier.Id);
                    }
                }
                catch (Exception ex)
                {
                    CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                }
            }

            // CommandExecuted is returned once the loop finishes, including when no rectifier
            // matched the phase.
            return SetValueCode.CommandExecuted;
        }
        catch (Exception ex)
        {
            CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
        }

        return SetValueCode.BadArgument;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetDefaultPhase()
    {
        // The default "0" is one of the entries returned by GetPhaseChoices.
        return "0";
    }
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string[] GetPhaseChoices()
    {
        // A new array is built on each call, so a caller that modifies it does not affect later
        // calls.
        string[] strArr = { "0", "1", "2", "3" };
        return strArr;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private SetValueCode CommandResetBatteryTestState(string argument)
    {
        // The current state is copied to the previous state before the reset, so the state held
        // before the reset stays readable after it.
        _myPreviousBatteryTestState = _myBatteryTestState;
        _myBatteryTestState = BatteryTestState.NeverTested;
        return SetValueCode.CommandExecuted;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetDcMode()
    {
        // The enum is cast to uint, so the numeric value of the DCMode member is reported, not its
        // name.
        return (uint)MyDCMode;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetPreviousDcMode()
    {
        return (uint)MyPreviousDCMode;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetNumberRectPresent()
    {
        // The rectifier counters are returned as stored; these getters only read the fields and do
        // not recount rectifiers.
        return _numberRectPresent;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetNumberRectAbsent()
    {
        return _numberRectAbsent;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetNumberRectActive()
    {
        return _numberRectActive;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetNumberRectRemoteOff()
    {
        return _numberRectRemoteOff;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetNumberRectDcFail()
    {
        return _numberRectDCFail;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetNumberRectOvt()
    {
        return _numberRectOvt;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetNumberRectAcFail()
    {
        return _numberRectACFail;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetOutputVoltage()
    {
        // The raw TheOutput values pass through the SomeDelegates conversions, and the uint each
        // returns is what callers receive.
        return SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(TheOutput.Voltage);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private uint GetOutputCurrent()
    {
        return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(TheOutput.Current);
    }
}
}
