/*
 * Translates between 32-bit unsigned values and this car's live readings, its configuration model
 * and its relays, in paired read and write methods. Most getters read a field or a `_sysModel`
 * configuration group and encode it with a `SomeDelegates` converter's `SetDelegate`. Most setters
 * decode the incoming uint with the same converter's `GetDelegate`, format the result as text with
 * `CompasStaticVars.TheCultureInfo`, and pass that string to a matching `_ec` field's `Set`. So
 * reads and writes take different routes: a getter never reads back the `_ec` field its setter
 * writes. Rectifier currents, relay states and the alarm vector are worked out here or handed to
 * `TryGetRectifierCurrent`, `TryGetRelay` and `TrySetRelay`, and `NoInlining` keeps each method a
 * separate call frame.
 */
using System;
using System.Runtime.CompilerServices;
namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        
        /// <summary>
        /// Encodes the ambient temperature by passing the `_temperatureAmbient` field itself to the
        /// converter. The phase voltage getters below pass the `Value` of their fields instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetTemperatureAmbient()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_temperatureAmbient);
        }
        
        /// <summary>
        /// Phases 1 to 3 all use `FloatFromSint16DivBy10`, so their encoded values share one
        /// integer scale. If the converter changes for one phase, change it for all three to keep
        /// them comparable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetPhase1Voltage()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_phase1Voltage.Value);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetPhase2Voltage()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_phase2Voltage.Value);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetPhase3Voltage()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_phase3Voltage.Value);
        }
        
        /// <summary>
        /// Scales the current here instead of through a `SomeDelegates` converter. The reading from
        /// `TryGetRectifierCurrent` is multiplied by 10 and then cast to uint. If the reading has a
        /// fraction, the cast drops what remains after scaling: 12.34 becomes 123.4 and then 123. A
        /// reader divides by 10 to recover 12.3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRectifier1Current()
        {
            return (uint)((TryGetRectifierCurrent(1)) * 10);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRectifier2Current()
        {
            return (uint)((TryGetRectifierCurrent(2)) * 10);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRectifier3Current()
        {
            return (uint)((TryGetRectifierCurrent(3)) * 10);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRectifier4Current()
        {
            return (uint)((TryGetRectifierCurrent(4)) * 10);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRectifier5Current()
        {
            return (uint)((TryGetRectifierCurrent(5)) * 10);
        }
        
        /// <summary>
        /// Each rectifier accessor hard-codes its own number, from 1 to 6, in the call to
        /// `TryGetRectifierCurrent` and repeats the same times-10 scaling. Adding a rectifier
        /// therefore means adding another method like this one with the next number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRectifier6Current()
        {
            return (uint)((TryGetRectifierCurrent(6)) * 10);
        }
        
        /// <summary>
        /// Only casts `RelayVector` to uint. No converter or scaling is applied, unlike the
        /// measurement and configuration getters in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelayVector()
        {
            return (uint)(RelayVector);
        }
        
        /// <summary>
        /// Reads `MyConfigVbus.Float25` from the model, while the matching setter below writes
        /// through `_ecDCBusVotageAt25`. Both halves use `FloatDivideBy100FromUint16`. If the two
        /// ever used different converters, a value read and then written back unchanged would not
        /// land where it started.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetDcBusVoltageAt25()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigVbus.Float25);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetDcBusVoltageAt25(uint val)
        {
            // Formats the decoded number with the shared culture from `CompasStaticVars`, not the
            // thread's culture. Every `_ec` field therefore receives numbers written with the same
            // decimal separator.
            _ecDCBusVotageAt25.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// `ExtraLow`, `Low`, `High` and `ExtraHigh` follow the same pattern as the voltage at 25
        /// and share its converter. Their encoded values are on one scale, so a reader can compare
        /// them directly with each other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetDcBusVoltageExtraLow()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigVbus.ExtraLow);
        }
        
        /// <summary>
        /// Like every setter here, this one does not change `_sysModel` directly. The new value
        /// reaches the configuration only through `_ecDCBusVoltageExtraLow.Set`, so the getter
        /// above reports whatever the model holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetDcBusVoltageExtraLow(uint val)
        {
            _ecDCBusVoltageExtraLow.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetDcBusVoltageLow()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigVbus.Low);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetDcBusVoltageLow(uint val)
        {
            _ecDCBusVoltageLow.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetDcBusVoltageHigh()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigVbus.High);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetDcBusVoltageHigh(uint val)
        {
            _ecDCBusVoltageHigh.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetDcBusVoltageExtraHigh()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigVbus.ExtraHigh);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetDcBusVoltageExtraHigh(uint val)
        {
            _ecDCBusVoltageExtraHigh.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// The LVD disconnect voltage uses `FloatDivideBy100FromUint16`, the same converter as the
        /// bus thresholds above. Its encoded value therefore sits on the same integer scale as
        /// those limits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetLvdDisconnectVoltage()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigVbus.LVDDisconnectVoltage);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetLvdDisconnectVoltage(uint val)
        {
            _ecLVDDisconnectVoltage.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// The disconnect delay uses `OdUIntDelegateNothing` in both directions, not the converter
        /// the voltages around it use. Keep both halves on the same converter when changing either
        /// one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetLvdDisconnectDelay()
        {
            return ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.SetDelegate(_sysModel.MyConfigVbus.LVDDisconnectDelaySeconds);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetLvdDisconnectDelay(uint val)
        {
            _ecLVDDisconnectDelay.Set(ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// The compensation slope goes through `OdIntDelegateIntFromSint16`, a converter no other
        /// setting in this class uses. The setter decodes with it too, so a slope read and written
        /// back comes out the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetTemperatureCompensationSlope()
        {
            return ZalmeMex.CanOpen.SomeDelegates.OdIntDelegateIntFromSint16.SetDelegate(_sysModel.MyConfigTempCompensation.Slope);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetTemperatureCompensationSlope(uint val)
        {
            _ecTemperatureCompensationSlope.Set(ZalmeMex.CanOpen.SomeDelegates.OdIntDelegateIntFromSint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// The battery settings `ChLim1`, `Capacity`, `TempLow`, `TempHigh` and `ShuntRatingAt60mV`
        /// all go through `FloatFromSint16DivBy10`. This is the converter the phase voltages and
        /// ambient temperature also use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryChargeCurrentLimit()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_sysModel.MyConfigBattery.ChLim1);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryChargeCurrentLimit(uint val)
        {
            _ecBatteryChargeCurrentLimit.Set(ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// Reads `MyConfigBattery.Capacity` and writes through `_ecBatteryStringCapacity`, with the
        /// same converter on both sides as the other battery settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryStringCapacity()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_sysModel.MyConfigBattery.Capacity);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryStringCapacity(uint val)
        {
            _ecBatteryStringCapacity.Set(ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryTemperatureLow()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_sysModel.MyConfigBattery.TempLow);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryTemperatureLow(uint val)
        {
            _ecBatteryTemperatureLow.Set(ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryTemperatureHigh()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_sysModel.MyConfigBattery.TempHigh);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryTemperatureHigh(uint val)
        {
            _ecBatteryTemperatureHigh.Set(ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// The shunt rating keeps the battery group's converter in both directions, like the charge
        /// limit and temperature limits above it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetShuntRatingAt60mV()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_sysModel.MyConfigBattery.ShuntRatingAt60mV);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetShuntRatingAt60mV(uint val)
        {
            _ecShuntRatingAt60mV.Set(ZalmeMex.CanOpen.SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// Maps `EnableAutoEqualize` straight to 1 for true and 0 for false, with no converter,
        /// matching the values the setter below accepts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBoostAutomatic()
        {
            return _sysModel.MyConfigBoost.EnableAutoEqualize ? 1U : 0U;
        }
        
        /// <summary>
        /// Acts only on 1 and 0: 1 writes the text "True" and 0 writes "False" to
        /// `_ecBoostAutomatic`. Any other value, such as 2, leaves the setting untouched and raises
        /// no error, so the caller gets no sign the write was ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBoostAutomatic(uint val)
        {
            if (1U == val)
            {
                _ecBoostAutomatic.Set("True");
            }
            else
                if (0U == val)
            {
                _ecBoostAutomatic.Set("False");
            }
        }
        
        /// <summary>
        /// The arming low voltage and the equalize voltage both use `FloatDivideBy100FromUint16`,
        /// the same converter as the bus voltage settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBoostActivationLowVoltage()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigBoost.ArmingLowVoltage);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBoostActivationLowVoltage(uint val)
        {
            _ecBoostActivationLowVoltage.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBoostTerminationVoltage()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigBoost.EqualizeVoltage);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBoostTerminationVoltage(uint val)
        {
            _ecBoostTerminationVoltage.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// The termination current uses `FloatDivideBy10FromUint16`, a different converter from the
        /// boost voltages beside it. Its integer form is not interchangeable with theirs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBoostTerminationCurrent()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy10FromUint16.SetDelegate(_sysModel.MyConfigBoost.TerminationCurrentThreshold);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBoostTerminationCurrent(uint val)
        {
            _ecBoostTerminationCurrent.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy10FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// The termination time uses `OdUIntDelegateNothing` in both directions, like the other
        /// time settings in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBoostTerminationTime()
        {
            return ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.SetDelegate(_sysModel.MyConfigBoost.TerminationTime);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBoostTerminationTime(uint val)
        {
            _ecBoostTerminationTime.Set(ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// The battery test settings use three converters. `DaysPeriod` and `TimeOutInMinutes` use
        /// `OdUIntDelegateNothing`, `DischargeRatioCapacity` and `EndVoltage` use
        /// `FloatDivideBy100FromUint16`, and `DischargeCurrent` and `DischargeCurrentMin` use
        /// `FloatDivideBy10FromUint16`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryTestInterval()
        {
            return ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.SetDelegate(_sysModel.MyConfigTestBat.DaysPeriod);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryTestInterval(uint val)
        {
            _ecBatteryTestInterval.Set(ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryTestDischargeRatio()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigTestBat.DischargeRatioCapacity);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryTestDischargeRatio(uint val)
        {
            _ecBatteryTestDischargeRatio.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryTestEndVoltage()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_sysModel.MyConfigTestBat.EndVoltage);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryTestEndVoltage(uint val)
        {
            _ecBatteryTestEndVoltage.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// Discharge current and minimal discharge current share `FloatDivideBy10FromUint16`, so
        /// their encoded values compare directly, as with the boost termination current.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryTestDischargeCurrent()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy10FromUint16.SetDelegate(_sysModel.MyConfigTestBat.DischargeCurrent);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryTestDischargeCurrent(uint val)
        {
            _ecBatteryTestDischargeCurrent.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy10FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryTestMinimalDischargeCurrent()
        {
            return ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy10FromUint16.SetDelegate(_sysModel.MyConfigTestBat.DischargeCurrentMin);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryTestMinimalDischargeCurrent(uint val)
        {
            _ecBatteryTestMinimalDischargeCurrent.Set(ZalmeMex.CanOpen.SomeDelegates.FloatDivideBy10FromUint16.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// The timeout goes through `OdUIntDelegateNothing` in both directions, the same as the
        /// test interval above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetBatteryTestTimeOut()
        {
            return ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.SetDelegate(_sysModel.MyConfigTestBat.TimeOutInMinutes);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetBatteryTestTimeOut(uint val)
        {
            _ecBatteryTestTimeOut.Set(ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// Reads the class field `_confMinimalNumberOfRectifiers`, not a `_sysModel` group, while
        /// the setter still writes through its `_ec` field like the others.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetMinimalNumberOfPresentRectifiers()
        {
            return ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.SetDelegate(_confMinimalNumberOfRectifiers);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetMinimalNumberOfPresentRectifiers(uint val)
        {
            _ecMinimalNumberOfPresentRectifiers.Set(ZalmeMex.CanOpen.SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
        }
        
        /// <summary>
        /// Builds a bit vector of active alarms from `TableAlarm`, where alarm Id n sets bit n-1.
        /// With alarms 1 and 3 on and enabled, the result is 1 + 4 = 5. Alarms whose Id is above 32
        /// never appear, because the result has only 32 bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetActiveAlarmVector()
        {
            // Holds the result as an int. For Id 32, the shift sets bit 31 and makes the int
            // negative. The final cast keeps the same bits, so that alarm alone reads as
            // 0x80000000.
            var res0 = 0;
            // Any exception while walking `TableAlarm` is swallowed. The method then returns the
            // bits gathered before the failure, so a caller sees a partial or zero vector rather
            // than an error.
            try
            {
                for (var i = 0; i < TableAlarm.Count; i++)
                {
                    // An alarm counts only if it is on, its severity is not `Disabled`, and its Id
                    // is at most 32. An alarm that is on but has `Disabled` severity is left out
                    // of the vector.
                    if ((TableAlarm[i].IsOn) && (TableAlarm[i].SeverityType != ZalmeMex.Elements.SomeEnum.SeverityType.Disabled) && TableAlarm[i].Id <= 32)
                    {
                        // Shifts 1 left by Id minus 1, so Id 1 gives 1, Id 2 gives 2 and Id 5
                        // gives 16.
                        res0 += 1 << (int)(TableAlarm[i].Id - 1);
                    }
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }
            return (uint)res0;
        }
        
        /// <summary>
        /// Each relay accessor hands its own hard-coded relay number to `TryGetRelay`, which alone
        /// determines the returned value. No converter is applied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay1()
        {
            return TryGetRelay(1);
        }
        
        /// <summary>
        /// Passes relay number 1 and the incoming value to `TrySetRelay` without checking it; any
        /// range handling is left to `TrySetRelay`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay1(uint val)
        {
            // Casts the uint to int before the call. In an unchecked context, a value above
            // `int.MaxValue`, such as 0xFFFFFFFF, arrives as a negative number, here -1.
            TrySetRelay(1, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay2()
        {
            return TryGetRelay(2);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay2(uint val)
        {
            TrySetRelay(2, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay3()
        {
            return TryGetRelay(3);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay3(uint val)
        {
            TrySetRelay(3, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay4()
        {
            return TryGetRelay(4);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay4(uint val)
        {
            TrySetRelay(4, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay5()
        {
            return TryGetRelay(5);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay5(uint val)
        {
            TrySetRelay(5, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay6()
        {
            return TryGetRelay(6);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay6(uint val)
        {
            TrySetRelay(6, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay7()
        {
            return TryGetRelay(7);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay7(uint val)
        {
            TrySetRelay(7, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay8()
        {
            return TryGetRelay(8);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay8(uint val)
        {
            TrySetRelay(8, (int)val);
        }
        
        /// <summary>
        /// Relay 9 follows the same pattern: it reads through `TryGetRelay(9)`, and its setter
        /// casts and forwards to `TrySetRelay(9, ...)`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay9()
        {
            return TryGetRelay(9);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay9(uint val)
        {
            TrySetRelay(9, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay10()
        {
            return TryGetRelay(10);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay10(uint val)
        {
            TrySetRelay(10, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay11()
        {
            return TryGetRelay(11);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay11(uint val)
        {
            TrySetRelay(11, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay12()
        {
            return TryGetRelay(12);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay12(uint val)
        {
            TrySetRelay(12, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay13()
        {
            return TryGetRelay(13);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay13(uint val)
        {
            TrySetRelay(13, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay14()
        {
            return TryGetRelay(14);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay14(uint val)
        {
            TrySetRelay(14, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay15()
        {
            return TryGetRelay(15);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay15(uint val)
        {
            TrySetRelay(15, (int)val);
        }
        
        /// <summary>
        /// Relay 16 reads through `TryGetRelay` with index 16. As with every relay, the index is
        /// fixed in the method body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay16()
        {
            return TryGetRelay(16);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay16(uint val)
        {
            TrySetRelay(16, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay17()
        {
            return TryGetRelay(17);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay17(uint val)
        {
            TrySetRelay(17, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay18()
        {
            return TryGetRelay(18);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay18(uint val)
        {
            TrySetRelay(18, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay19()
        {
            return TryGetRelay(19);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay19(uint val)
        {
            TrySetRelay(19, (int)val);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay20()
        {
            return TryGetRelay(20);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OdSetRelay20(uint val)
        {
            TrySetRelay(20, (int)val);
        }
        
        /// <summary>
        /// Relay 21 reads through `TryGetRelay(21)` the same way as relays 1 to 20, with no scaling
        /// or converter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint OdGetRelay21()
        {
            return TryGetRelay(21);
        }
    }
}
