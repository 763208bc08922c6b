/*
 * Bridges the DC system model and a raw unsigned-integer interface by pairing a Get and often a
 * Set accessor for each measurement, configuration setting, alarm field and relay. Getters read
 * live values from TheBattery, the phase-voltage fields, the rectifier and relay helpers, or the
 * SysModel configuration sections, and most pass the value through the SetDelegate of a
 * CanOpen.SomeDelegates converter to get the uint. Setters run the raw uint back through the same
 * converter's GetDelegate, format the result as text and hand it to a matching _ec field's Set.
 * Setters write only to those _ec fields and never to SysModel, which the getters read. Every
 * accessor carries MethodImplOptions.NoInlining, so the JIT keeps each one as its own method.
 */
using System;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Monitoring;
using System.Runtime.CompilerServices;

namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
    {
        //Measurements
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcBtAmp()
        {
            // Battery current is read from TheBattery.Current and encoded with the
            // FloatFromSint16DivBy10 converter. The temperature and the three phase voltages below
            // use the same converter, so all five measurements share one raw encoding.
            return CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(TheBattery.Current);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcBtTemp()
        {
            return CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(TheBattery.Temperature);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcAcV1()
        {
            // Each phase accessor reads its own field, so GetEcAcV1 to GetEcAcV3 report phases 1
            // to 3 in that order.
            return CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_phase1Voltage);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcAcV2()
        {
            return CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_phase2Voltage);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcAcV3()
        {
            return CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_phase3Voltage);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcDc1Amp()
        {
            // Rectifier currents skip the converters: the value from TryGetRectifierCurrent is
            // multiplied by ten and cast to uint. A reading of 4.5 becomes 45, and a
            // floating-point 4.56 becomes 45 because the cast drops the fraction. The argument is
            // the rectifier number, 1 to 6, matching the method suffix.
            return (uint) (TryGetRectifierCurrent(1) * 10);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcDc2Amp()
        {
            return (uint) (TryGetRectifierCurrent(2) * 10);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcDc3Amp()            
        {
            return (uint) (TryGetRectifierCurrent(3) * 10);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcDc4Amp()
        {
            return (uint) (TryGetRectifierCurrent(4) * 10);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcDc5Amp()
        {
            return (uint) (TryGetRectifierCurrent(5) * 10);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcDc6Amp()
        {
            return (uint) (TryGetRectifierCurrent(6) * 10);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcDiVect()
        {
            // RelayVector is returned unchanged, with no scaling or converter, unlike the
            // measurements above.
            return RelayVector;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcGdcvC25()
        {
            // The bus-voltage thresholds read from SysModel.MyConfigVbus and all use
            // FloatDivideBy100FromUint16. A getter and its setter must name the same converter so
            // that a raw value read out is decoded by the same rule when it is written back.
            return CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(SysModel.MyConfigVbus.Float25);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcGdcvC25(uint val)
        {
            // Steps of every setter in this file: decode val with the converter's GetDelegate,
            // format it with CompasStaticVars.TheNumberFormat so all setters emit text in one
            // format, then pass the string to the field's Set. SysModel is not touched here, so
            // the matching getter only reflects the new value once MyConfigVbus itself changes.
            _ecDCBusVotageAt25.Set(CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcGdcvEl()
        {
            // Extra-low, low, high and extra-high thresholds follow the same pair pattern. Each
            // reads its own MyConfigVbus member and writes its own _ecDCBusVoltage field.
            return CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(SysModel.MyConfigVbus.ExtraLow);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcGdcvEl(uint val)
        {
            _ecDCBusVoltageExtraLow.Set(CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcGdcvL()
        {
            return CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(SysModel.MyConfigVbus.Low);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcGdcvL(uint val)
        {
            _ecDCBusVoltageLow.Set(CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcGdcvH()
        {
            return CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(SysModel.MyConfigVbus.High);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcGdcvH(uint val)
        {
            // The high-threshold setter writes _ecDCBusVoltageHigh, while the getter above reads
            // MyConfigVbus.High.
            _ecDCBusVoltageHigh.Set(CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcGdcvEh()
        {
            return CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(SysModel.MyConfigVbus.ExtraHigh);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcGdcvEh(uint val)
        {
            _ecDCBusVoltageExtraHigh.Set(CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSTempCS()
        {
            // The temperature-compensation slope uses OdIntDelegateIntFromSint16 rather than a
            // float converter. Both directions of this pair use it.
            return CanOpen.SomeDelegates.OdIntDelegateIntFromSint16.SetDelegate(SysModel.MyConfigTempCompensation.Slope);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSTempCS(uint val)
        {
            _ecTemperatureCompensationSlope.Set(CanOpen.SomeDelegates.OdIntDelegateIntFromSint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSBtL()
        {
            // The charge current limit comes from MyConfigBattery.ChLim1 and is encoded with
            // FloatFromSint16DivBy10, the same converter as the battery measurements.
            return CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(SysModel.MyConfigBattery.ChLim1);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSBtL(uint val)
        {
            _ecBatteryChargeCurrentLimit.Set(CanOpen.SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSBtS()
        {
            // This getter reports the result of GetTotalBatteryCapacity() rather than a stored
            // configuration member, while its setter writes _ecBatteryStringCapacity.
            return CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(GetTotalBatteryCapacity());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSBtS(uint val)
        {
            _ecBatteryStringCapacity.Set(CanOpen.SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSBtTL()
        {
            // The battery temperature limits read MyConfigBattery.TempLow and TempHigh. Each is
            // paired with its own _ecBatteryTemperature field.
            return CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(SysModel.MyConfigBattery.TempLow);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSBtTL(uint val)
        {
            _ecBatteryTemperatureLow.Set(CanOpen.SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSBtTH()
        {
            return CanOpen.SomeDelegates.FloatFromSint16DivBy10.SetDelegate(SysModel.MyConfigBattery.TempHigh);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSBtTH(uint val)
        {
            _ecBatteryTemperatureHigh.Set(CanOpen.SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSEqAtv()
        {
            // The EnableAutoEqualize flag is exposed as 1 when true and 0 when false, with no
            // converter.
            return SysModel.MyConfigBoost.EnableAutoEqualize ? 1u : 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSEqAtv(uint val)
        {
            // Only 1 and 0 are accepted, becoming the strings "True" and "False". Any other value,
            // such as 2, leaves _ecEqualizeAutomatic unchanged.
            if (val == 1)
                _ecEqualizeAutomatic.Set("True");
            else if (val == 0)
                _ecEqualizeAutomatic.Set("False");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSEqTelleTia()
        {
            // The arming voltage comes from MyConfigBoost.ArmingLowVoltage. Its setter writes
            // _ecEqualizeActivationLowVoltage, using the by-100 converter in both directions.
            return CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(SysModel.MyConfigBoost.ArmingLowVoltage);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSEqTelleTia(uint val)
        {
            _ecEqualizeActivationLowVoltage.Set(CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSEqATV()
        {
            // GetEcSEqATV differs from GetEcSEqAtv only in letter case. C# treats them as separate
            // methods: this one reads the equalize voltage, while the other reads the
            // auto-equalize flag.
            return CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(SysModel.MyConfigBoost.EqualizeVoltage);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSEqATV(uint val)
        {
            _ecEqualizeTerminationVoltage.Set(CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSEqATC()
        {
            // The termination current uses FloatDivideBy10FromUint16, not the by-100 converter
            // used for the voltages. A raw value decoded with the wrong one of these would differ
            // in scale.
            return CanOpen.SomeDelegates.FloatDivideBy10FromUint16.SetDelegate(SysModel.MyConfigBoost.TerminationCurrentThreshold);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSEqATC(uint val)
        {
            _ecEqualizeTerminationCurrent.Set(CanOpen.SomeDelegates.FloatDivideBy10FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSEqATT()
        {
            // The termination time passes through OdUIntDelegateNothing in both directions, as do
            // the test interval, test timeout and rectifier count below.
            return CanOpen.SomeDelegates.OdUIntDelegateNothing.SetDelegate(SysModel.MyConfigBoost.TerminationTime);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSEqATT(uint val)
        {
            _ecEqualizeTerminationTime.Set(CanOpen.SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcBtTPS()
        {
            // The battery-test settings from here on read SysModel.MyConfigTestBat and write the
            // matching _ecBatteryTest fields.
            return CanOpen.SomeDelegates.OdUIntDelegateNothing.SetDelegate(SysModel.MyConfigTestBat.DaysPeriod);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcBtTPS(uint val)
        {
            _ecBatteryTestInterval.Set(CanOpen.SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcBtTDC()
        {
            // The discharge ratio and end voltage use the by-100 converter, while the two
            // discharge currents that follow use the by-10 one.
            return CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(SysModel.MyConfigTestBat.DischargeRatioCapacity);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcBtTDC(uint val)
        {
            _ecBatteryTestDischargeRatio.Set(CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcBtTEV()
        {
            return CanOpen.SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(SysModel.MyConfigTestBat.EndVoltage);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcBtTEV(uint val)
        {
            _ecBatteryTestEndVoltage.Set(CanOpen.SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcBtTRDC()
        {
            return CanOpen.SomeDelegates.FloatDivideBy10FromUint16.SetDelegate(SysModel.MyConfigTestBat.DischargeCurrent);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcBtTRDC(uint val)
        {
            _ecBatteryTestRegulatedDischargeCurrent.Set(CanOpen.SomeDelegates.FloatDivideBy10FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcBtTMDC()
        {
            // The minimal discharge current reads DischargeCurrentMin and is kept separate from
            // the regulated DischargeCurrent above.
            return CanOpen.SomeDelegates.FloatDivideBy10FromUint16.SetDelegate(SysModel.MyConfigTestBat.DischargeCurrentMin);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcBtTMDC(uint val)
        {
            _ecBatteryTestMinimalDischargeCurrent.Set(CanOpen.SomeDelegates.FloatDivideBy10FromUint16.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcBtTTO()
        {
            // TimeOutInMinutes is read through the pass-through converter, so it is not rescaled
            // on the way out.
            return CanOpen.SomeDelegates.OdUIntDelegateNothing.SetDelegate(SysModel.MyConfigTestBat.TimeOutInMinutes);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcBtTTO(uint val)
        {
            _ecBatteryTestTimeOut.Set(CanOpen.SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcSNoRect()
        {
            // The minimum rectifier count comes from ConfMinimalNumberOfRectifiers on this class,
            // not from a SysModel section. The setter writes _ecMinimalNumberOfPresentRectifiers.
            return CanOpen.SomeDelegates.OdUIntDelegateNothing.SetDelegate(ConfMinimalNumberOfRectifiers);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcSNoRect(uint val)
        {
            _ecMinimalNumberOfPresentRectifiers.Set(CanOpen.SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(CompasStaticVars.TheNumberFormat));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcDiAl()
        {
            // Builds the alarm bit field from the active alarms, skipping any whose severity is
            // Disabled. Each alarm Id is a 1-based position, so Id 1 sets bit 0 and Id 24 sets bit
            // 23.
            int al = 0;

            // Any exception ends the scan early. The bits gathered so far are still returned, so a
            // partial field can come back instead of an error.
            try
            {
                // TableAlarm.Count is re-read on every pass, and entries are visited in index
                // order.
                for (int i = 0; i < TableAlarm.Count; i++)
                {
                    if (TableAlarm[i].IsOn && TableAlarm[i].SeverityType != Elements.SomeEnum.SeverityType.Disabled)
                    {
                        // Ids below 25 use the direct mapping. Ids above 37 match neither branch
                        // and set no bit.
                        if (TableAlarm[i].Id < 25)
                        {
                            // Bits are combined with a bitwise OR, so two Ids that map to the
                            // same bit leave that one bit set.
                            al |= (1 << (int)(TableAlarm[i].Id - 1));
                        }
                        else if (TableAlarm[i].Id >= 25 && TableAlarm[i].Id <= 37)
                        {
                            // Ids 25 to 37 are shifted down by five, so Id 25 sets bit 19 and Id
                            // 37 sets bit 31. Bits 19 to 23 are therefore shared between Ids 20 to
                            // 24 and Ids 25 to 29.
                            al |= (1 << (int)(TableAlarm[i].Id - 1 - 5));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // When Id 37 sets bit 31, al becomes negative as an int. In the default unchecked
            // context the cast keeps the bit pattern, giving 0x80000000.
            return (uint) al;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS1()
        {
            // Each relay getter passes the number in its own name to TryGetRelay. That name is the
            // only link between an accessor and its relay, so the literal must match the suffix.
            return TryGetRelay(1);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS1(uint val)
        {
            // val is cast to int before TrySetRelay sees it. In the default unchecked context,
            // values above int.MaxValue arrive as negative numbers.
            TrySetRelay(1, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS2()
        {
            return TryGetRelay(2);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS2(uint val)
        {
            TrySetRelay(2, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS3()
        {
            return TryGetRelay(3);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS3(uint val)
        {
            TrySetRelay(3, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS4()
        {
            return TryGetRelay(4);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS4(uint val)
        {
            TrySetRelay(4, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS5()
        {
            return TryGetRelay(5);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS5(uint val)
        {
            TrySetRelay(5, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS6()
        {
            // Relays 6 to 24 repeat the same pair, differing only in the relay number literal.
            return TryGetRelay(6);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS6(uint val)
        {
            TrySetRelay(6, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS7()
        {
            return TryGetRelay(7);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS7(uint val)
        {
            TrySetRelay(7, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS8()
        {
            return TryGetRelay(8);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS8(uint val)
        {
            TrySetRelay(8, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS9()
        {
            return TryGetRelay(9);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS9(uint val)
        {
            TrySetRelay(9, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS10()
        {
            return TryGetRelay(10);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS10(uint val)
        {
            TrySetRelay(10, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS11()
        {
            // Relay 11 follows the same rule: the literal 11 here and in the setter must stay
            // equal to the suffix.
            return TryGetRelay(11);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS11(uint val)
        {
            TrySetRelay(11, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS12()
        {
            return TryGetRelay(12);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS12(uint val)
        {
            TrySetRelay(12, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS13()
        {
            return TryGetRelay(13);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS13(uint val)
        {
            TrySetRelay(13, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS14()
        {
            return TryGetRelay(14);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS14(uint val)
        {
            TrySetRelay(14, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS15()
        {
            return TryGetRelay(15);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS15(uint val)
        {
            TrySetRelay(15, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS16()
        {
            // Relay 16 is addressed by the same number in TryGetRelay and TrySetRelay.
            return TryGetRelay(16);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS16(uint val)
        {
            TrySetRelay(16, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS17()
        {
            return TryGetRelay(17);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS17(uint val)
        {
            TrySetRelay(17, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS18()
        {
            return TryGetRelay(18);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS18(uint val)
        {
            TrySetRelay(18, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS19()
        {
            return TryGetRelay(19);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS19(uint val)
        {
            TrySetRelay(19, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS20()
        {
            return TryGetRelay(20);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS20(uint val)
        {
            TrySetRelay(20, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS21()
        {
            // Relay 21 is read and written through the same helpers, with its number passed
            // unchanged.
            return TryGetRelay(21);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS21(uint val)
        {
            TrySetRelay(21, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS22()
        {
            return TryGetRelay(22);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS22(uint val)
        {
            TrySetRelay(22, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS23()
        {
            return TryGetRelay(23);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS23(uint val)
        {
            TrySetRelay(23, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS24()
        {
            return TryGetRelay(24);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetEcRlPS24(uint val)
        {
            // The setter for relay 24 is the last TrySetRelay call in this class part.
            TrySetRelay(24, (int)val);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        uint GetEcRlPS25()
        {
            // Relay 25 is read through TryGetRelay(25) and is the highest relay number these
            // accessors address.
            return TryGetRelay(25);
        }
    }
}
