/*
 * Supplies the per-item callbacks of the car DC system proxy: setters that check text and store
 * relay pulse counts or switch multiple-string management, predicates that decide whether each
 * alarm is active, and getters that expose measurements and rectifier counts both as formatted
 * text and as raw boxed values. The predicates read shared state that this file does not fill:
 * _alarmVector, the rectifier counters, the phase voltages and limits, the battery test states,
 * the master node, TheBatteryVar and TheOutput. Several predicates also read the live state of
 * other alarms, and some read their own, so their result depends on what the alarm system last
 * recorded. Setters report a SetValueCode instead of throwing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ZalmeMex.Elements;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        // Esa13PulseCounterRelay2
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetEsa13PulseCounterRelay2(string value)
        {
            // Stores a pulse count for relay 2 from text. The checks run in a fixed order: the
            // application state, then the parse, then the master node. So a malformed value sent
            // while the application is down reports CommandCanceled, not InvalidData. Any
            // exception in these steps is swallowed by the empty catch, and the method falls
            // through to BadArgument.
            try
            {
                if (!ApplicationOk)
                {
                    return SomeEnum.SetValueCode.CommandCanceled;
                }
                uint value2 = 0u;
                // TryParseAndWriteUInt gets the bounds 0 and 3600 and writes into value2 by
                // reference. The parsed number reaches CounterRelayPulse2 only when this call
                // returns true; otherwise the property is left untouched and InvalidData is
                // returned.
                if (!SomeFunctions.TryParseAndWriteUInt(value, ref value2, 0u, 3600u))
                {
                    return SomeEnum.SetValueCode.InvalidData;
                }
                // The value is written only while a master node exists. Without one the method
                // reports InvalidData, whereas the Esa16 setter answers a missing master with
                // CommandCanceled.
                if (MyNodeMcuMaster != null)
                {
                    CounterRelayPulse2 = value2;
                    // The result is CommandExecuting rather than Ok: the setter only updates the
                    // property here and reports the command as in progress.
                    return SomeEnum.SetValueCode.CommandExecuting;
                }
                return SomeEnum.SetValueCode.InvalidData;
            }
            catch
            {
            }
            // Reached only after an exception, since every path inside the try returns.
            return SomeEnum.SetValueCode.BadArgument;
        }

        /// <summary>
        /// The default offered for relay 2 is the text "5", which lies between the bounds 0 and
        /// 3600 that the setter passes to the parser.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetEsa13PulseCounterRelay2Default()
        {
            return "5";
        }

        // Esa14PulseCounterRelay3
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetEsa14PulseCounterRelay3(string value)
        {
            // Same sequence as the relay 2 setter, but writing CounterRelayPulse3: application
            // check, parse with bounds 0 and 3600, master-node check, then the write. The three
            // relay setters share these codes and limits, so keep them in step when changing one.
            try
            {
                if (!ApplicationOk)
                {
                    return SomeEnum.SetValueCode.CommandCanceled;
                }
                uint value2 = 0u;
                if (!SomeFunctions.TryParseAndWriteUInt(value, ref value2, 0u, 3600u))
                {
                    return SomeEnum.SetValueCode.InvalidData;
                }
                if (MyNodeMcuMaster != null)
                {
                    CounterRelayPulse3 = value2;
                    return SomeEnum.SetValueCode.CommandExecuting;
                }
                return SomeEnum.SetValueCode.InvalidData;
            }
            catch
            {
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        /// <summary>
        /// Relay 3 default, also "5".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetEsa14PulseCounterRelay3Default()
        {
            return "5";
        }

        // Esa15PulseCounterRelay4
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetEsa15PulseCounterRelay4(string value)
        {
            // Same sequence again, writing CounterRelayPulse4 with the same bounds and return
            // codes.
            try
            {
                if (!ApplicationOk)
                {
                    return SomeEnum.SetValueCode.CommandCanceled;
                }
                uint value2 = 0u;
                if (!SomeFunctions.TryParseAndWriteUInt(value, ref value2, 0u, 3600u))
                {
                    return SomeEnum.SetValueCode.InvalidData;
                }
                if (MyNodeMcuMaster != null)
                {
                    CounterRelayPulse4 = value2;
                    return SomeEnum.SetValueCode.CommandExecuting;
                }
                return SomeEnum.SetValueCode.InvalidData;
            }
            catch
            {
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        /// <summary>
        /// Relay 4 default; all three relay defaults are "5".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetEsa15PulseCounterRelay4Default()
        {
            return "5";
        }

        //Esa16OptionMultiplesStrings
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetEsa16OptionMultiplesStrings(string value)
        {
            // Turns multiple-string management on or off on the master node. Unlike the relay
            // setters, it does not check ApplicationOk and answers a missing master with
            // CommandCanceled. A parsed boolean goes straight to EnableMultipleStringMgmt and the
            // result is Ok at once. A value the boolean parser rejects, or any exception, gives
            // BadArgument.
            try
            {
                if (MyNodeMcuMaster == null)
                {
                    return SomeEnum.SetValueCode.CommandCanceled;
                }
                bool value2 = false;
                if (SomeFunctions.TryParseAndWriteBoolean(value, ref value2 ))
                {
                    MyNodeMcuMaster.EnableMultipleStringMgmt(value2);
                    return SomeEnum.SetValueCode.Ok;
                }
                return SomeEnum.SetValueCode.BadArgument;
            }
            catch
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Returns the fixed texts "True" and "False" rather than the raw status byte, so callers
        /// comparing strings must use those spellings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetEsa16OptionMultiplesStrings()
        {
            // The multiple-string option reads as enabled only when the status byte is exactly
            // 255; any other value, including zero, reports "False". Without a master node it
            // also reports "False".
            if (MyNodeMcuMaster == null || MyNodeMcuMaster.CoOpNetMultipleStringManagementStatus.Value != 255)
            {
                return "False";
            }
            return "True";
        }

        // Ea05GroundFault
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa05GroundFault()
        {
            // Ground fault comes from position 5 of _alarmVector through AlarmVector. The
            // positions used in this file do not follow the alarm numbers (Ea15 reads 14, Ea16
            // reads 17, Ea33 reads 30), so check each index against its own alarm when editing.
            return AlarmVector(5, _alarmVector);
        }

        // Ea06MainsFailure
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa06MainsFailure()
        {
            // Mains failure is judged from rectifier counts alone: no rectifier active and at
            // least one reporting an AC failure. With 0 active and 3 AC failures it is on; with 1
            // active and 3 AC failures it is off, and Ea07 is on instead.
            return _numberRectActive == 0 && _numberRectAcFail != 0;
        }

        // Ea07OneRectifierFailure
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa07OneRectifierFailure()
        {
            // Complement of Ea06 on the same counters: AC failures are present while at least one
            // rectifier is still active. For any pair of counts at most one of Ea06 and Ea07 is
            // true, and both are false when no rectifier reports an AC failure.
            return _numberRectAcFail > 0 && _numberRectActive != 0;
        }

        // Ea08MainsLow
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa08MainsLow()
        {
            // For the three listed MCU models the alarm is computed here from the three phase
            // voltages. Every other model reads position 8 of the alarm vector.
            if (McuModel == PellaNors.MCU30110M6 || McuModel == PellaNors.MCU3096 || McuModel == PellaNors.MCU3048M6)
            {
                float num = _phase123LowLimit.Value;
                // Hysteresis: once the alarm is on, the threshold rises by the hysteresis, so the
                // alarm does not clear until every phase climbs past limit plus hysteresis. With a
                // low limit of 180 and a hysteresis of 10, the alarm trips below 180 and, once on,
                // stays on until every phase reads 190 or more.
                if (Ea08MainsLow.IsOn)
                {
                    num += _phase123Hysteresis.Value;
                }
                // A phase reading of exactly -1 never counts as low, so such a phase alone cannot
                // raise the alarm. Any single other phase below the threshold is enough.
                bool flag = _phase1Voltage.Value < num && _phase1Voltage.Value != -1;
                bool flag2 = _phase2Voltage.Value < num && _phase2Voltage.Value != -1;
                bool flag3 = _phase3Voltage.Value < num && _phase3Voltage.Value != -1;
                if (flag || flag2)
                {
                    return true;
                }
                return flag3;
            }
            return AlarmVector(8, _alarmVector);
        }

        // Ea09MainsHigh
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa09MainsHigh()
        {
            // Mirror of Ea08 for the same three models, except that models outside the list always
            // report false here, with no alarm-vector fallback.
            if (McuModel == PellaNors.MCU30110M6 || McuModel == PellaNors.MCU3096 || McuModel == PellaNors.MCU3048M6)
            {
                float num = _phase123HighLimit.Value;
                // When the alarm is on, the threshold is lowered by the hysteresis. With a high
                // limit of 260 and a hysteresis of 10, the alarm trips above 260 and, once on,
                // stays on while any phase is above 250.
                if (Ea09MainsHigh.IsOn)
                {
                    num -= _phase123Hysteresis.Value;
                }
                // Readings of -1 are excluded as in Ea08, and one phase above the threshold is
                // enough.
                bool flag = _phase1Voltage.Value > num && _phase1Voltage.Value != -1;
                bool flag2 = _phase2Voltage.Value > num && _phase2Voltage.Value != -1;
                bool flag3 = _phase3Voltage.Value > num && _phase3Voltage.Value != -1;
                if (flag || flag2)
                {
                    return true;
                }
                return flag3;
            }
            return false;
        }

        // Ea11MoreThanOneRectifierFailure
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa11MoreThanOneRectifierFailure()
        {
            // Requires at least one rectifier with a DC failure and the Ea06 mains-failure live
            // state off. The result is then the inverse of this alarm's own live state, so it
            // depends on what the alarm system last recorded for Ea11, not only on the counters.
            if (_numberRectDcFail > 0 && !Ea06MainsFailure.MyAlarmLiveState.AlarmValue())
            {
                return !Ea11MoreThanOneRectifierFailure.MyAlarmLiveState.AlarmValue();
            }
            return false;
        }

        // Ea12MoreThanOneFailuresOn16Rects
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa12MoreThanOneFailuresOn16Rects()
        {
            // A DC-failure count above 1 raises this alarm, again held off while Ea06 is live.
            // Unlike Ea11, it does not consult its own live state.
            if (_numberRectDcFail > 1)
            {
                return !Ea06MainsFailure.MyAlarmLiveState.AlarmValue();
            }
            return false;
        }

        // Ea13TooFewRectifiersPresent
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa13TooFewRectifiersPresent()
        {
            // The comparison is strict: with a configured minimum of 4, three present rectifiers
            // raise the alarm and four do not.
            return _numberRectPresent < _confMinimalNumberOfRectifiers;
        }

        // Ea14BatteryTestFailed
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa14BatteryTestFailed()
        {
            // Two rule sets apply, chosen by the configured test type. For a time-based test, any
            // state other than FailedTimeout, FailedCanceled, Success, OnGoing and the enum's
            // default counts as failed. Without a system model, or for other test types, the lower
            // rule applies, and it looks at the first string only.
            if (_sysModel != null
                && _sysModel.MyConfigTestBat.TestType == SomeEnum.BatteryTestType.Time)
            {
                if (_myBatteryTestState != SomeEnum.BatteryTestState.FailedTimeout
                    && _myBatteryTestState != SomeEnum.BatteryTestState.FailedCanceled
                    && _myBatteryTestState != SomeEnum.BatteryTestState.Success
                    && _myBatteryTestState != SomeEnum.BatteryTestState.OnGoing
                    && _myBatteryTestState != default(SomeEnum.BatteryTestState))
                {
                    return true;
                }
                // The second string's state counts only when ProxyOptions.SupportMultipleString is
                // set; otherwise _myBatteryTestState2 has no effect on this alarm.
                if (ProxyOptions.SupportMultipleString
                    && _myBatteryTestState2 != SomeEnum.BatteryTestState.FailedTimeout
                    && _myBatteryTestState2 != SomeEnum.BatteryTestState.FailedCanceled
                    && _myBatteryTestState2 != SomeEnum.BatteryTestState.Success
                    && _myBatteryTestState2 != SomeEnum.BatteryTestState.OnGoing
                    && _myBatteryTestState2 != default(SomeEnum.BatteryTestState))
                {
                    return true;
                }
                return false;
            }
            // In this branch FailedTimeout is not excluded, so a timed-out test counts as failed,
            // while NeverTested is excluded by name instead of through the default value.
            if (_myBatteryTestState != SomeEnum.BatteryTestState.FailedCanceled && _myBatteryTestState != SomeEnum.BatteryTestState.Success && _myBatteryTestState != SomeEnum.BatteryTestState.OnGoing)
            {
                return _myBatteryTestState != SomeEnum.BatteryTestState.NeverTested;
            }
            return false;
        }

        // Ea15BankReplacementNeeded
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa15BankReplacementNeeded()
        {
            // Bank replacement reads position 14 of the alarm vector.
            return AlarmVector(14, _alarmVector);
        }

        // Ea16BatteryOpenCircuit
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa16BatteryOpenCircuit()
        {
            try
            {
                // For the two listed MCU models, only the battery's MustOpenLvd flag decides.
                // Other models first check position 17 of the alarm vector and fall back to the
                // same flag when it is clear.
                if (McuModel == PellaNors.MCU1848M6 || McuModel == PellaNors.MCU_1X6)
                {
                    return TheBatteryVar.MustOpenLvd;
                }
                if (AlarmVector(17, _alarmVector))
                {
                    return true;
                }
                return TheBatteryVar.MustOpenLvd;
            }
            catch (Exception ex)
            {
                // An exception is added to the shared exception list and the alarm reads false
                // instead of propagating.
                CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                return false;
            }
        }

        // Ea17BatteryCurrentLimitation
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa17BatteryCurrentLimitation()
        {
            // Battery current limitation, short circuit (Ea18) and current unbalance (Ea26) are
            // read from positions 18, 19 and 25, with no further logic.
            return AlarmVector(18, _alarmVector);
        }

        // Ea18BatteryShortCircuit
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa18BatteryShortCircuit()
        {
            return AlarmVector(19, _alarmVector);
        }

        // Ea20HighBatteryVoltage
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa20HighBatteryVoltage()
        {
            // Raised either by position 20 of the alarm vector or, when that is clear, by
            // TheBatteryVar.Temperature above 300. The temperature is read only when the vector
            // position is clear.
            if (!AlarmVector(20, _alarmVector))
            {
                return TheBatteryVar.Temperature > 300f;
            }
            return true;
        }

        // Ea26BatteryCurrentUnbalance
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa26BatteryCurrentUnbalance()
        {
            return AlarmVector(25, _alarmVector);
        }

        // Ea27TwoStringsOutOfService 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa27TwoStringsOutOfService()
        {
            // Ea27 to Ea29 use the consecutive positions 26, 27 and 28. Each is read on its own,
            // so more than one can be on at once if the vector says so.
            return AlarmVector(26, _alarmVector);
        }

        // Ea28MoreThanTwoStringsOutOfService
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa28MoreThanTwoStringsOutOfService()
        {
            return AlarmVector(27, _alarmVector);
        }

        // Ea29MoreThanThreeStringsOutOfService
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa29MoreThanThreeStringsOutOfService()
        {
            return AlarmVector(28, _alarmVector);
        }

        // Ea30BatteryUnsafe
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa30BatteryUnsafe()
        {
            // Ea30, Ea33, Ea34 and Ea35 continue the run at positions 29 to 32.
            return AlarmVector(29, _alarmVector);
        }

        // Ea33AllRectifiersOff
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa33AllRectifiersOff()
        {
            return AlarmVector(30, _alarmVector);
        }

        // Ea34MainsOff
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa34MainsOff()
        {
            return AlarmVector(31, _alarmVector);
        }

        // Ea35TheDoorIsOpen
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa35TheDoorIsOpen()
        {
            return AlarmVector(32, _alarmVector);
        }

        // Ea37Input9IsNc
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa37Input9IsNc()
        {
            // The alarm is on when the master node's digital input 9 differs from the configured
            // _input9IsNC value, so flipping the configured value inverts the alarm's sense.
            // Without a master node it is off.
            if (MyNodeMcuMaster != null)
            {
                return MyNodeMcuMaster.Dig09 != _input9IsNC.Value;
            }
            return false;
        }

        // Ea38Input10IsNc
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa38Input10IsNc()
        {
            // Same comparison for input 10 against _input10IsNC.
            if (MyNodeMcuMaster != null)
            {
                return MyNodeMcuMaster.Dig10 != _input10IsNC.Value;
            }
            return false;
        }

        // Ea39Input11IsNc
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa39Input11IsNc()
        {
            // Same comparison for input 11 against _input11IsNC.
            if (MyNodeMcuMaster != null)
            {
                return MyNodeMcuMaster.Dig11 != _input11IsNC.Value;
            }
            return false;
        }

        // Ea41Battery1Disconnected
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa41Battery1Disconnected()
        {
            // Both battery-disconnected alarms come straight from the battery's custom status
            // flags, with no master-node or application check.
            return TheBatteryVar.BatteryCustomStatus.Bat1Disconnected;
        }

        // Ea42Battery2Disconnected
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa42Battery2Disconnected()
        {
            return TheBatteryVar.BatteryCustomStatus.Bat2Disconnected;
        }

        // Ea55DcInputFailure
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa55DcInputFailure()
        {
            // Same pattern as Ea06 on the DC-powered rectifier counters: none active and at least
            // one with an input failure.
            return _numberDcPoweredRectActive == 0 && _numberDcPoweredRectInputFail != 0;
        }

        // One DC powered rectifier failure
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsOneDcPoweredRectifierFailure()
        {
            // Counterpart of Ea07 for DC-powered rectifiers: input failures are present while at
            // least one is still active, and zero failures gives false.
            if (_numberDcPoweredRectInputFail > 0)
            {
                return _numberDcPoweredRectActive != 0;
            }
            return false;
        }

        // Ea61MoreThanOneDcPoweredRectifierFailure
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa61MoreThanOneDcPoweredRectifierFailure()
        {
            // Mirrors Ea11 on the DC-powered counters. It is held off by Ea55's live state and
            // inverted against its own live state.
            if (_numberDcPoweredRectDcFail > 0 && !Ea55DcInputFailure.MyAlarmLiveState.AlarmValue())
            {
                return !Ea61MoreThanOneDcPoweredRectifierFailure.MyAlarmLiveState.AlarmValue();
            }
            return false;
        }

        // Ea62MoreThanOneFailuresIfEight
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEa62MoreThanOneFailuresIfEight()
        {
            // Mirrors Ea12: more than one DC failure among DC-powered rectifiers, held off while
            // Ea55 is live.
            if (_numberDcPoweredRectDcFail > 1)
            {
                return !Ea55DcInputFailure.MyAlarmLiveState.AlarmValue();
            }
            return false;
        }

        // ProxyNoDataReceived
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsProxyNoDataReceived()
        {
            // Inverse of ApplicationOk, the same flag that makes the relay setters answer
            // CommandCanceled.
            return !ApplicationOk;
        }

        // RescueBranchDisconnectionAllowed
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRescueBranchDisconnectionAllowed()
        {
            return _rescueBranchDisconnectionAllowed;
        }

        // ProxyDataNotSynchronized
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsProxyDataNotSynchronized()
        {
            // Inverse of _internalIsOk.
            return !_internalIsOk;
        }

        // BatteryTest1Failed
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsBatteryTest1Failed()
        {
            // Unlike the Ea14 rules, every state listed here, including FailedTimeout and
            // NeverTested, reads as not failed, and any other state value reads as failed.
            return _myBatteryTestState != SomeEnum.BatteryTestState.Success
                && _myBatteryTestState != SomeEnum.BatteryTestState.FailedCanceled
                && _myBatteryTestState != SomeEnum.BatteryTestState.FailedTimeout
                && _myBatteryTestState != SomeEnum.BatteryTestState.OnGoing
                && _myBatteryTestState != SomeEnum.BatteryTestState.NeverTested;
        }

        // BatteryTest2Failed
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsBatteryTest2Failed()
        {
            // Same rule applied to the second string's state, with no check of
            // SupportMultipleString.
            return _myBatteryTestState2 != SomeEnum.BatteryTestState.Success
                && _myBatteryTestState2 != SomeEnum.BatteryTestState.FailedCanceled
                && _myBatteryTestState2 != SomeEnum.BatteryTestState.FailedTimeout
                && _myBatteryTestState2 != SomeEnum.BatteryTestState.OnGoing
                && _myBatteryTestState2 != SomeEnum.BatteryTestState.NeverTested;
        }

        // Emidc1SystemState
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDcModeString()
        {
            // The DC mode and its previous value are each exposed twice: as text through
            // DCModeToString and as the enum cast to int, boxed as object.
            return SomeEnum.DCModeToString(_myDcMode);
        }

        // Emidc1SystemState
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDcModeValue()
        {
            return (int)_myDcMode;
        }

        // Emidc1SystemState
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPreviousDcModeString()
        {
            return SomeEnum.DCModeToString(_myPreviousDcMode);
        }

        // Emidc1SystemState
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetPreviousDcModeValue()
        {
            return (int)_myPreviousDcMode;
        }

        // Emidc1SystemState
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNimhBatModeString()
        {
            // NiMHBatModeToString returns an object whose Str member carries the text.
            return SomeEnum.NiMHBatModeToString(_myNimhBatMode).Str;
        }

        // Emidc1SystemState
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNimhBatModeValue()
        {
            return (int)_myNimhBatMode;
        }

        // Emidc1Output1Voltage
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputVoltageString()
        {
            // Output voltage as text with one decimal in TheNumberFormat; the Value twin returns
            // the unformatted number.
            return TheOutput.Voltage.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1Output1Voltage
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputVoltageValue()
        {
            return TheOutput.Voltage;
        }

        // Emidc1DcLoadSens
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDcSystemLoadString()
        {
            // System load uses two decimals, unlike the one-decimal output readings.
            return _dcSystemLoad.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1DcLoadSens
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDcSystemLoadValue()
        {
            return _dcSystemLoad;
        }

        // Emidc1Esa25TimeSinceLastAcFailurBegin
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMinutesSinceLastAcFailBeginString()
        {
            // Minutes since the last AC failure began are formatted with TheCultureInfo rather
            // than a fixed-decimal pattern, and the end counterpart below works the same way.
            return _minutesSinceLastAcFailBegin.ToString(CompasStaticVars.TheCultureInfo);
        }

        // Emidc1Esa25TimeSinceLastAcFailurBegin
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetMinutesSinceLastAcFailBeginValue()
        {
            return _minutesSinceLastAcFailBegin;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMinutesSinceLastAcFailEndString()
        {
            return _minutesSinceLastAcFailEnd.ToString(CompasStaticVars.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetMinutesSinceLastAcFailEndValue()
        {
            return _minutesSinceLastAcFailEnd;
        }

        // Emidc1Output1Power
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputPowerString()
        {
            // Output power, current and their maxima all follow the same pairing of one-decimal
            // text and raw value.
            return TheOutput.Power.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1Output1Power
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputPowerValue()
        {
            return TheOutput.Power;
        }

        // Emidc1Output1Current
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputCurrentString()
        {
            return TheOutput.Current.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1Output1Current
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputCurrentValue()
        {
            return TheOutput.Current;
        }

        // Emidc1PowerMax
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputPowerMaxString()
        {
            return TheOutput.PowerMax.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1PowerMax
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputPowerMaxValue()
        {
            return TheOutput.PowerMax;
        }

        // Emidc1CurrentMax
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputCurrentMaxString()
        {
            return TheOutput.CurrentMax.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1CurrentMax
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputCurrentMaxValue()
        {
            return TheOutput.CurrentMax;
        }

        // Emidc1Converter1Power
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetConverterPowerString()
        {
            // Converter readings come from the same TheOutput object with the same pairing.
            return TheOutput.ConverterPower.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1Converter1Power
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetConverterPowerValue()
        {
            return TheOutput.ConverterPower;
        }

        // Emidc1Converter1Current
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetConverterCurrentString()
        {
            return TheOutput.ConverterCurrent.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1Converter1Current
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetConverterCurrentValue()
        {
            return TheOutput.ConverterCurrent;
        }

        // Emidc1Converter1PowerMax
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetConverterPowerMaxString()
        {
            return TheOutput.ConverterPowerMax.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1Converter1PowerMax
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetConverterPowerMaxValue()
        {
            return TheOutput.ConverterPowerMax;
        }

        // Emidc1Converter1CurrentMax
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetConverterCurrentMaxString()
        {
            return TheOutput.ConverterCurrentMax.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1Converter1CurrentMax
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetConverterCurrentMaxValue()
        {
            return TheOutput.ConverterCurrentMax;
        }

        // Emidc1Esa22NumberOfRectifiersTotal
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberRectMaxTotalString()
        {
            // Rectifier counts are formatted with TheCultureInfo and no decimal pattern. Several
            // are the counters that the alarm predicates above compare.
            return _numberRectMaxTotal.ToString(CompasStaticVars.TheCultureInfo);
        }

        // Emidc1Esa22NumberOfRectifiersTotal
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNumberRectMaxTotalValue()
        {
            return _numberRectMaxTotal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberRectPresentString()
        {
            return _numberRectPresent.ToString(CompasStaticVars.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNumberRectPresentValue()
        {
            return _numberRectPresent;
        }

        // Emidc1Esa22NumberOfRectifiersAbsent
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberRectAbsentString()
        {
            return _numberRectAbsent.ToString(CompasStaticVars.TheCultureInfo);
        }

        // Emidc1Esa22NumberOfRectifiersAbsent
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNumberRectAbsentValue()
        {
            return _numberRectAbsent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberRectActiveString()
        {
            // _numberRectActive feeds both Ea06 and Ea07.
            return _numberRectActive.ToString(CompasStaticVars.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNumberRectActiveValue()
        {
            return _numberRectActive;
        }

        // Emidc1Esa22NumberOfRectifiersWithAcFailure
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberRectAcFailString()
        {
            // _numberRectAcFail feeds Ea06 and Ea07, and _numberRectDcFail below feeds Ea11 and
            // Ea12.
            return _numberRectAcFail.ToString(CompasStaticVars.TheCultureInfo);
        }

        // Emidc1Esa22NumberOfRectifiersWithAcFailure
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNumberRectAcFailValue()
        {
            return _numberRectAcFail;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberRectDcFailString()
        {
            return _numberRectDcFail.ToString(CompasStaticVars.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNumberRectDcFailValue()
        {
            return _numberRectDcFail;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberRectRemoteOffString()
        {
            return _numberRectRemoteOff.ToString(CompasStaticVars.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNumberRectRemoteOffValue()
        {
            return _numberRectRemoteOff;
        }

        // Emidc1Esa22NumberOfRectifiersInOvt
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberRectOvtString()
        {
            return _numberRectOvt.ToString(CompasStaticVars.TheCultureInfo);
        }

        // Emidc1Esa22NumberOfRectifiersInOvt
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNumberRectOvtValue()
        {
            return _numberRectOvt;
        }

        // Emidc1Meterf15LoadPower
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLoadPowerString()
        {
            // Load power and current come from TheOutput, while battery current, power and string
            // 1 current come from TheBatteryVar, all with one decimal in text form.
            return TheOutput.PowerLoad.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1Meterf15LoadPower
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetLoadPowerValue()
        {
            return TheOutput.PowerLoad;
        }

        // Emidc1Meterf16LoadCurrent
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLoadCurrentString()
        {
            return TheOutput.CurrentLoad.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1Meterf16LoadCurrent
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetLoadCurrentValue()
        {
            return TheOutput.CurrentLoad;
        }

        // Emidc1MeteredVarf005BatteryCurrent
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryCurrentString()
        {
            return TheBatteryVar.Current.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1MeteredVarf005BatteryCurrent
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetBatteryCurrentValue()
        {
            return TheBatteryVar.Current;
        }

        // Emidc1MeteredVarf020BatteryPower
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryPowerString()
        {
            return TheBatteryVar.Power.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1MeteredVarf020BatteryPower
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetBatteryPowerValue()
        {
            return TheBatteryVar.Power;
        }

        // Emidc1MeteredVarc107BatteryString1Current
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryString1CurrentString()
        {
            return TheBatteryVar.CurrentString1.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        // Emidc1MeteredVarc107BatteryString1Current
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetBatteryString1CurrentValue()
        {
            // Raw string 1 current, unformatted.
            return TheBatteryVar.CurrentString1;
        }
    }
}
