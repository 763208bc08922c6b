/*
 * Exposes the proxy's battery-test, LVD, relay, rectifier-count and sensor values as accessor
 * methods, mostly in pairs. Each string form formats a field or computed value with the shared
 * number format or culture, and the matching _Obj form returns the raw value boxed as an object.
 * The _Set and _PrevSet methods parse text into the battery-test fields within fixed limits and
 * hand back the SetValueCode that the field or helper reports. The ds_ methods return the same
 * kind of state as uint values, either by a plain cast or through a conversion helper.
 */
using System;
using System.Windows.Forms;
using System.Security.AccessControl;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.CanOpen;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCar : ProxyDcSystem
    {

        /// <summary>
        /// The final-voltage display reads the battery's second current string and shows one
        /// decimal, e.g. 53.27 becomes "53.3" if TheNumberFormat uses a dot as its decimal
        /// separator.
        /// </summary>
        private string BatteryTestFinalVoltage()
        {
            return TheBatteryVar.CurrentString2.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BatteryTestFinalVoltage_Obj2()
        {
            return TheBatteryVar.CurrentString2;
        }
        private string BatteryTestUnknown()
        {
            return TheBatteryVar.CurrentString3.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BatteryTestUnknown_Obj3()
        {
            return TheBatteryVar.CurrentString3;
        }
        /// <summary>
        /// This value uses two decimals where most battery values here use one, so small offsets
        /// such as 0.05 stay visible.
        /// </summary>
        private string BatteryTestLvdMidVoltageOffset()
        {
            return _compasVoltageConsigneOffset.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        private object BatteryTestLvdMidVoltageOffset_Obj()
        {
            return _compasVoltageConsigneOffset;
        }
        private string BatteryAmbiantTemperature()
        {
            return TheBatteryVar.Temperature.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BatteryAmbiantTemperature_Obj()
        {
            return TheBatteryVar.Temperature;
        }

        

       /// <summary>
       /// Three test-state slots share one pattern: the string form goes through the shared enum
       /// helper, the _Obj form casts the enum to int, and the setter passes the field by ref so
       /// the helper can write the parsed state straight into it.
       /// </summary>
       private string BatteryTestState()
        {
            return SomeEnum.BatteryTestStateToString(_myBatteryTestState);
        }
        private object BatteryTestState_Obj()
        {
            return (int)_myBatteryTestState;
        }
        private SomeEnum.SetValueCode BatteryTestState_Set(string astring)
        {
            return SomeEnum.TryToSetBattTestStateFromString(ref _myBatteryTestState, astring);
        }

        /// <summary>
        /// The limits are the inclusive bounds given to SetValue: capacity 0 to 100, capacity in Ah
        /// -100000 to 100000, final voltage 0 to 500, and duration 0 to 1440 minutes (24 * 60, one
        /// day). Whatever SetValue reports for text outside these limits is returned to the caller
        /// unchanged.
        /// </summary>
        private SomeEnum.SetValueCode BatteryTestCapacity_Set(string astring)
        {
            return _lastBatTestDischargedCapacity.SetValue(astring, 0, 100);
        }
        private SomeEnum.SetValueCode BatteryTestCapacityAh_Set(string astring)
        {
            return _lastBatTestDischargedCapacityAh.SetValue(astring, -100000, 100000);
        }
        private SomeEnum.SetValueCode BatteryTestFinalVoltage_Set(string astring)
        {
            return _lastBatTestFinalVoltage.SetValue(astring, 0, 500);
        }
        private SomeEnum.SetValueCode BatteryTestDurationMin_Set(string astring)
        {
            return _lastBatteryTestDuration.SetValue(astring, 0, 24 * 60);
        }


        /// <summary>
        /// The setters for the previous test apply exactly the same limits to the _previous fields.
        /// If a limit is changed on one side it should be changed on the other too, or the last and
        /// previous results would accept different ranges.
        /// </summary>
        private SomeEnum.SetValueCode BatteryTestCapacity_PrevSet(string astring)
        {
            return _previousBatTestDischargedCapacity.SetValue(astring, 0, 100);
        }
        private SomeEnum.SetValueCode BatteryTestCapacityAh_PrevSet(string astring)
        {
            return _previousBatTestDischargedCapacityAh.SetValue(astring, -100000, 100000);
        }
        private SomeEnum.SetValueCode BatteryTestFinalVoltage_PrevSet(string astring)
        {
            return _previousBatTestFinalVoltage.SetValue(astring, 0, 500);
        }
        private SomeEnum.SetValueCode BatteryTestDurationMin_PrevSet(string astring)
        {
            return _previousBatteryTestDuration.SetValue(astring, 0, 24 * 60);
        }


        /// <summary>
        /// The previous-test state uses its own field, so writing it never touches the current test
        /// state.
        /// </summary>
        private string BatteryPreviousTestState()
        {
            return SomeEnum.BatteryTestStateToString(_myPreviousBatteryTestState);
        }
        private object BatteryPreviousTestState_Obj()
        {
            return (int)_myPreviousBatteryTestState;
        }
        private SomeEnum.SetValueCode BatteryPreviousTestState_Set(string astring)
        {
            return SomeEnum.TryToSetBattTestStateFromString(ref _myPreviousBatteryTestState, astring);
        }



        /// <summary>
        /// The elapsed time is measured from the stored state's TimeStamp for the final-voltage
        /// event to the cached current time, not to the real clock. For example, a timestamp 90
        /// seconds before CachedNow gives "1.50". When no stored state exists the text is "-1".
        /// </summary>
        private string BatteryTestMinutesSinceLvdOpenedEnded()
        {
            var state = CompasMonitoringGlobals.CompasStoredStates.GetSateInfo(_edBattTestFinalVoltage);
            if (state != null)
            {
                return (CompasStaticVars.CachedNow - state.TimeStamp).TotalMinutes.ToString("F2", CompasStaticVars.TheNumberFormat);
            }
            return "-1";
        }
        /// <summary>
        /// This repeats the lookup of the string form. Both branches produce a float, so callers
        /// get a boxed float in either case, with -1f when no state is stored.
        /// </summary>
        private object BatteryTestMinutesSinceLvdOpenedEnded_Obj()
        {
            var state = CompasMonitoringGlobals.CompasStoredStates.GetSateInfo(_edBattTestFinalVoltage);
            return state == null ? (object)-1f : (float)(CompasStaticVars.CachedNow - state.TimeStamp).TotalMinutes;
        }



        /// <summary>
        /// The string comes from the battery-test configuration, while the numeric form below is
        /// always 0f and does not read that schedule.
        /// </summary>
        private string BatteryTestMinutesUntilNextRegularBatteryTest()
        {
            return _sysModel.MyConfigTestBat.GetNextScheduledBatteryTestString();
        }
        private static object BatteryTestMinutesUntilNextRegularBatteryTest_Obj()
        {
            return 0f;
        }







        /// <summary>
        /// The second pair of current and previous test-state slots follows the same display, int
        /// and parse pattern as the first pair, backed by separate fields.
        /// </summary>
        private string BatteryTestState2()
        {
            return SomeEnum.BatteryTestStateToString(_myBatteryTestState2);
        }
        private object BatteryTestState2_Obj()
        {
            return (int)_myBatteryTestState2;
        }
        private SomeEnum.SetValueCode BatteryTestState2_Set(string astring)
        {
            return SomeEnum.TryToSetBattTestStateFromString(ref _myBatteryTestState2, astring);
        }



        private string BatteryPreviousTestState2()
        {
            return SomeEnum.BatteryTestStateToString(_myPreviousBatteryTestState2);
        }
        private object BatteryPreviousTestState2_Obj()
        {
            return (int)_myPreviousBatteryTestState2;
        }
        private SomeEnum.SetValueCode BatteryPreviousTestState2_Set(string astring)
        {
            return SomeEnum.TryToSetBattTestStateFromString(ref _myPreviousBatteryTestState2, astring);
        }


        /// <summary>
        /// Charge capacity and autonomy are shown with two decimals and the integrated current with
        /// three, so small amp-hour changes remain visible between readings.
        /// </summary>
        private string BatteryTestChargeCapacity()
        {
            return _batteryChargeCapacity.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        private object BatteryTestChargeCapacity_Obj()
        {
            return _batteryChargeCapacity;
        }

        private string BatteryAutonomy1()
        {
            return _calculatedMinutesAutonomy.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        private object BatteryAutonomy1_Obj()
        {
            return _calculatedMinutesAutonomy;
        }

        private string BatteryActualBatteryCurrentIntegrationAh()
        {
            return _actualBatteryCurrentIntegrationAh.ToString("F3", CompasStaticVars.TheNumberFormat);
        }
        private object BatteryActualBatteryCurrentIntegrationAh_Obj()
        {
            return _actualBatteryCurrentIntegrationAh;
        }
 


        /// <summary>
        /// The checks run in a fixed order and the order matters. A forced open wins over
        /// everything else. If the LVD is not required open but the Ea17 input still reports it as
        /// opened, the result is "Cannot Close". Otherwise the MustOpenLvd flag decides between
        /// "Closed" and "Opened".
        /// </summary>
        private string LvdStateString()
        {
            if (TheBatteryVar.ForceOpenLvd == true)
                return "Forced Opened";
            if (TheBatteryVar.MustOpenLvd == false)
            {
                if (Ea17LvdOpened.IsOn == true)
                    return "Cannot Close";
                else
                    return "Closed";
            }
            else
                return "Opened";
        }
        /// <summary>
        /// The numeric codes follow the same branch order as LvdStateString: 2 forced open, 3
        /// cannot close, 0 closed, 1 opened. If one method changes, the other must change with it
        /// so text and number keep meaning the same state.
        /// </summary>
        private object LvdStateString_Obj()
        {
            if (TheBatteryVar.ForceOpenLvd == true)
                return (int)2;
            if (TheBatteryVar.MustOpenLvd == false)
            {
                if (Ea17LvdOpened.IsOn == true)
                    return (int)3;
                else
                    return (int)0;
            }
            else
                return (int)1;
        }



        /// <summary>
        /// Each relay is one bit of the master node's relay vector: mask 1, 2, 4 or 8 for relays 1
        /// to 4. For example, a vector value of 5 (binary 0101) reports relays 1 and 3 as set. When
        /// there is no master node the text is the generic Unknown string.
        /// </summary>
        private string RelayString1()
        {
            if (MyNodeMcuMaster != null)
                return GetRelayStateString((MyNodeMcuMaster.CoVectorRelays.Value & 1) != 0);
            return CStr.Gen.Unknown.Str;
        }
        /// <summary>
        /// When the master node is missing this returns -1, so callers can tell "no node" apart
        /// from either relay state returned by GetRelayStateInt.
        /// </summary>
        private object RelayObj1()
        {
            if (MyNodeMcuMaster != null)
                return (int)GetRelayStateInt((MyNodeMcuMaster.CoVectorRelays.Value & 1) != 0);
            return (int)-1;
        }

        private string RelayString2()
        {
            if (MyNodeMcuMaster != null)
                return GetRelayStateString((MyNodeMcuMaster.CoVectorRelays.Value & 2) != 0);
            return CStr.Gen.Unknown.Str;
        }
        private object RelayObj2()
        {
            if (MyNodeMcuMaster != null)
                return (int)GetRelayStateInt((MyNodeMcuMaster.CoVectorRelays.Value & 2) != 0);
            return (int)-1;
        }

        private string RelayString3()
        {
            if (MyNodeMcuMaster != null)
                return GetRelayStateString((MyNodeMcuMaster.CoVectorRelays.Value & 4) != 0);
            return CStr.Gen.Unknown.Str;
        }
        private object RelayObj3()
        {
            if (MyNodeMcuMaster != null)
                return (int)GetRelayStateInt((MyNodeMcuMaster.CoVectorRelays.Value & 4) != 0);
            return (int)-1;
        }

        private string RelayString4()
        {
            if (MyNodeMcuMaster != null)
                return GetRelayStateString((MyNodeMcuMaster.CoVectorRelays.Value & 8) != 0);
            return CStr.Gen.Unknown.Str;
        }
        private object RelayObj4()
        {
            if (MyNodeMcuMaster != null)
                return (int)GetRelayStateInt((MyNodeMcuMaster.CoVectorRelays.Value & 8) != 0);
            return (int)-1;
        }






        /// <summary>
        /// The value returned is _numberRectEfficiencyOptimised, formatted with the culture and
        /// without a fixed number of decimals.
        /// </summary>
        private string BatteryMinutesSinceLastAcFailEndVirt()
        {
            return _numberRectEfficiencyOptimised.ToString(CompasStaticVars.TheCultureInfo);
        }
        private object BatteryMinutesSinceLastAcFailEndVirt_Obj()
        {
            return _numberRectEfficiencyOptimised;
        }

        /// <summary>
        /// Both forms call SystemLossWithoutOptimization on every read, so each call recomputes the
        /// value rather than reading a cached field.
        /// </summary>
        private string NumberRectMaxEmittingPowerCurrentVirt()
        {
            return SystemLossWithoutOptimization().ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        private object NumberRectMaxEmittingPowerCurrentVirt_Obj()
        {
            return SystemLossWithoutOptimization();
        }

        /// <summary>
        /// This is the optimised loss, computed on every read in the same way as the non-optimised
        /// one above.
        /// </summary>
        private string SystemLossWithOptimizationString()
        {
            return SystemLossWithOptimization().ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        private object SystemLossWithOptimization_Obj()
        {
            return SystemLossWithOptimization();
        }

        /// <summary>
        /// A null rectifier model is shown as "Disabled" instead of causing a null dereference.
        /// </summary>
        private string RectifierModel()
        {
            return TheRectifierModel == null? "Disabled" : TheRectifierModel.Name;
        }



        private static object unknown_Obj()            
        {
            return 0;
        }

        /// <summary>
        /// The smart savings value is recomputed by GetSmartSavingsInWatt on each call and shown
        /// with two decimals.
        /// </summary>
        private string CalculatedDcSavings()
        {
            return GetSmartSavingsInWatt().ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        private object CalculatedDcSavings_Obj()
        {
            return GetSmartSavingsInWatt();
        }

        /// <summary>
        /// The six DC-powered rectifier counters are formatted with the culture info and no fixed
        /// decimals, while their _Obj forms return the raw fields.
        /// </summary>
        private string ds_numberDcPoweredRectPresent()
        {
            return _numberDcPoweredRectPresent.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo);
        }
        private object ds_numberDcPoweredRectPresent_Obj()
        {
            return _numberDcPoweredRectPresent;
        }

        private string ds_numberDcPoweredRectActive()
        {
            return _numberDcPoweredRectActive.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo);
        }
        private object ds_numberDcPoweredRectActive_Obj()
        {
            return _numberDcPoweredRectActive;
        }

        private string ds_numberDcPoweredRectInputFail()
        {
            return _numberDcPoweredRectInputFail.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo);
        }
        private object ds_numberDcPoweredRectInputFail_Obj()
        {
            return _numberDcPoweredRectInputFail;
        }

        private string ds_numberDcPoweredRectDcFail()
        {
            return _numberDcPoweredRectDcFail.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo);
        }
        private object ds_numberDcPoweredRectDcFail_Obj()
        {
            return _numberDcPoweredRectDcFail;
        }

        private string ds_numberDcPoweredRectRemoteOff()
        {
            return _numberDcPoweredRectRemoteOff.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo);
        }
        private object ds_numberDcPoweredRectRemoteOff_Obj()
        {
            return _numberDcPoweredRectRemoteOff;
        }

        private string ds_numberDcPoweredRectOvt()
        {
            return _numberDcPoweredRectOvt.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo);
        }
        private object ds_numberDcPoweredRectOvt_Obj()
        {
            return _numberDcPoweredRectOvt;
        }


        private string AmbiantTemperature()
        {
            return _temperatureAmbient.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object AmbiantTemperature_Obj()
        {
            return _temperatureAmbient;
        }

        /// <summary>
        /// Unlike the temperature, humidity uses the number format without a fixed precision
        /// string, so its decimals depend on the stored value.
        /// </summary>
        private string AmbiantHumidity()
        {
            return _humidity.ToString((System.IFormatProvider)CompasStaticVars.TheNumberFormat);
        }
        private object AmbiantHumidity_Obj()
        {
            return _humidity;
        }

        private string BattV1()
        {
            return _vSense1.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BattV1_Obj()
        {
            return _vSense1;
        }

        private string BattV2()
        {
            return _vSense2.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BattV2_Obj()
        {
            return _vSense2;
        }

        private string BattV3()
        {
            return _vSense3.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BattV3_Obj()
        {
            return _vSense3;
        }

        /// <summary>
        /// BattVb1 to BattVb3 read the same _vSense1 to _vSense3 fields as BattV1 to BattV3, so
        /// each pair reports identical values. Only BattVb4 to BattVb6 read the further sense
        /// fields.
        /// </summary>
        private string BattVb1()
        {
            return _vSense1.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BattVb1_Obj()
        {
            return _vSense1;
        }

        private string BattVb2()
        {
            return _vSense2.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BattVb2_Obj()
        {
            return _vSense2;
        }

        private string BattVb3()
        {
            return _vSense3.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BattVb3_Obj()
        {
            return _vSense3;
        }

        private string BattVb4()
        {
            return _vSense4.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BattVb4_Obj()
        {
            return _vSense4;
        }

        private string BattVb5()
        {
            return _vSense5.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BattVb5_Obj()
        {
            return _vSense5;
        }

        private string BattVb6()
        {
            return _vSense6.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        private object BattVb6_Obj()
        {
            return _vSense6;
        }


        /// <summary>
        /// The string form checks only that the master node exists, while the _Obj form also
        /// requires the counter's Valid flag. An invalid counter therefore still shows its stored
        /// value as text but reads as 0 numerically.
        /// </summary>
        private string ds_AcFailCounter()
        {
            if (MyNodeMcuMaster != null)
                return MyNodeMcuMaster.CoCounterDig4.Value.ToString((System.IFormatProvider)CompasStaticVars.TheCultureInfo);
            return "N/A";
        }
        private object ds_AcFailCounter_Obj()
        {
            return MyNodeMcuMaster != null && MyNodeMcuMaster.CoCounterDig4.Valid ? (float)MyNodeMcuMaster.CoCounterDig4.Value : (float)0;
        }
        private static object ds_reserved08_Obj()
        {
            return 0;
        }


        /// <summary>
        /// The enum is cast to int first and then to uint, so a negative enum value would wrap to a
        /// large uint instead of being rejected.
        /// </summary>
        private uint ds_DcMode()
        {
            return (uint)(int)_myDcMode;
        }

        private uint ds_PreviousDcMode()
        {
            return (uint)(int)_myPreviousDcMode;
        }

        /// <summary>
        /// The rectifier counters are returned unchanged, since their fields are already uint.
        /// </summary>
        private uint ds_NumberRectMaxTotal()
        {
            return _numberRectMaxTotal;
        }
        private uint ds_NumberRectPresent()
        {
            return _numberRectPresent;
        }
        private uint ds_NumberRectAbsent()
        {
            return _numberRectAbsent;
        }
        private uint ds_NumberRectActive()
        {
            return _numberRectActive;
        }
        private uint ds_NumberRectRemoteOff()
        {
            return _numberRectRemoteOff;
        }
        private uint ds_NumberRectDcFail()
        {
            return _numberRectDcFail;
        }
        private uint ds_NumberRectOvt()
        {
            return _numberRectOvt;
        }
        private uint ds_NumberRectAcFail()
        {
            return _numberRectAcFail;
        }

        private uint ds_MinutesSinceLastAcFailEnd()
        {
            return _minutesSinceLastAcFailEnd;
        }

        private uint ds_MinutesSinceLastAcFailBegin()
        {
            return _minutesSinceLastAcFailBegin;
        }


        private uint ds_battTest_State()
        {
            return (uint)_myBatteryTestState;
        }

        private uint ds_battTest_PrevState()
        {
            return (uint)_myPreviousBatteryTestState;
        }
        /// <summary>
        /// Capacity and autonomy are cast to uint here, so any fractional part is dropped, e.g.
        /// 12.7 becomes 12.
        /// </summary>
        private uint ds_battTest_ChargeCapacity()
        {
            return (uint)_batteryChargeCapacity;
        }
        private uint ds_battTest_CalculatedMinutesAutonomy()
        {
            return (uint)_calculatedMinutesAutonomy;
        }


        /// <summary>
        /// The output voltage and the three battery sense voltages go through the
        /// FloatDivideBy100FromUint16 helper to become a uint.
        /// </summary>
        private uint ds_OutVoltage()
        {
            return SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(TheOutput.Voltage);
        }

        private uint ds_OutBatt1_Voltage()
        {
            return SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_vSense1);
        }
        private uint ds_OutBatt2_Voltage()
        {
            return SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_vSense2);
        }
        private uint ds_OutBatt3_Voltage()
        {
            return SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_vSense3);
        }
        /// <summary>
        /// The currents and the battery temperature use the FloatFromSint16DivBy10 helper instead,
        /// a different conversion from the one used for voltages.
        /// </summary>
        private uint ds_OutCurrent()
        {
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(TheOutput.Current);
        }
        private uint ds_BatteryCurrent()
        {
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(TheBatteryVar.Current);
        }
        private uint ds_BatteryTemperature()
        {
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(TheBatteryVar.Temperature);
        }
    }
}
