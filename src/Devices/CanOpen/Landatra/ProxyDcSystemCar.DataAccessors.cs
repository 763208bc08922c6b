/*
 * Supplies the read accessors, plus text setters for the battery test states, behind entries
 * tagged with hex codes such as ED43 to EE28. Most codes get a pair: a Text getter that formats
 * the quantity for display with StringMgr's number format or culture, and a Value getter that
 * returns the same quantity boxed, sometimes as an int code. Raw getters give uint forms by
 * casting enums and counts or by passing floats through shared converters in SomeDelegates. All
 * read state that the partial class holds elsewhere, such as MyDcOutput, MyBattery,
 * MyNodeMcuMaster, the sense voltages and the rectifier counts. Only the battery test state
 * setters write anything, and they write through a ref argument.
 */
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.StoredState;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;


namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// ED43 numeric form returns the converter current exactly as held on MyDcOutput, boxed,
        /// without rounding.
        /// </summary>
        private object GetConverterCurrentValue() // ED43
        {
            return MyDcOutput.ConverterCurrent;
        }

        // ED44
        private string GetConverterPowerMaxText()
        {
            // Measured values are shown with "F1" and StringMgr.TheNumberFormat. For example,
            // 52.347 shows as "52.3" with that format's decimal separator, while the Value getter
            // keeps 52.347.
            return MyDcOutput.ConverterPowerMax.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetConverterPowerMaxValue() // ED44
        {
            return MyDcOutput.ConverterPowerMax;
        }

        // ED45
        private string GetConverterCurrentMaxText()
        {
            return MyDcOutput.ConverterCurrentMax.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetConverterCurrentMaxValue() // ED45
        {
            return MyDcOutput.ConverterCurrentMax;
        }

        // ED46
        private string GetNumberRectMaxTotalText()
        {
            // Counts are formatted with the culture only and no fixed decimals, so 12 shows as
            // "12".
            return _numberRectMaxTotal.ToString(StringMgr.TheCultureInfo);
        }

        private object GetNumberRectMaxTotalValue() // ED46
        {
            return _numberRectMaxTotal;
        }

        // ED47
        private string GetBatteryCurrentString1Text()
        {
            // The three battery string currents (ED47 to ED49) follow the same F1 pattern, and
            // each reads its own property on MyBattery.
            return MyBattery.CurrentString1.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetBatteryCurrentString1Value() // ED47
        {
            return MyBattery.CurrentString1;
        }

        // ED48
        private string GetBatteryCurrentString2Text()
        {
            return MyBattery.CurrentString2.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetBatteryCurrentString2Value() // ED48
        {
            return MyBattery.CurrentString2;
        }

        // ED49
        private string GetBatteryCurrentString3Text()
        {
            return MyBattery.CurrentString3.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetBatteryCurrentString3Value() // ED49
        {
            return MyBattery.CurrentString3;
        }

        // ED4A
        private string GetVoltageConsigneOffsetText()
        {
            // This offset is shown with two decimals ("F2"), so 0.5 displays as "0.50".
            return _compasVoltageConsigneOffset.ToString("F2", StringMgr.TheNumberFormat);
        }

        private object GetVoltageConsigneOffsetValue() // ED4A
        {
            return _compasVoltageConsigneOffset;
        }

        // ED66
        private string GetBatteryTestStateText()
        {
            // The text comes from SomeEnum.BatteryTestStateToString, while the Value getter
            // returns the enum's integer code. A client reading the number therefore needs that
            // enum's values to interpret it.
            return SomeEnum.BatteryTestStateToString(MyBatteryTestState).Str;
        }

        private object GetBatteryTestStateValue() // ED66
        {
            return (int)MyBatteryTestState;
        }

        private SomeEnum.SetValueCode SetBatteryTestStateFromText(string astring) // ED66
        {
            // Any change to MyBatteryTestState is made by the helper through the ref argument. The
            // caller learns whether parsing succeeded only from the returned SetValueCode.
            return SomeEnum.TryToSetBattTestStateFromString(ref MyBatteryTestState, astring);
        }

        // ED68
        private string GetPreviousBatteryTestStateText()
        {
            // ED68 mirrors ED66 on MyPreviousBatteryTestState, using the same helpers so both
            // states share one text form and one parser.
            return SomeEnum.BatteryTestStateToString(MyPreviousBatteryTestState).Str;
        }

        private object GetPreviousBatteryTestStateValue() // ED68
        {
            return (int)MyPreviousBatteryTestState;
        }

        private ZalmeMex.Elements.SomeEnum.SetValueCode SetPreviousBatteryTestStateFromText(string astring) // ED68
        {
            return SomeEnum.TryToSetBattTestStateFromString(ref MyPreviousBatteryTestState, astring);
        }

        // ED6B
        private string GetMinutesSinceBattTestFinalVoltageText()
        {
            // Elapsed time is measured from the time stamp of the stored state for
            // EdBattTestFinalVoltage to TimeMgr.CachedNow, the cached clock, not a fresh reading.
            StateInfo stateInfo = CompasGlobals.StoredStates.GetSateInfo(EdBattTestFinalVoltage);
            if (stateInfo != null)
            {
                // Example: a stamp 90 seconds before CachedNow gives 1.5 minutes, shown as "1.50".
                return TimeMgr.CachedNow.Subtract(stateInfo.TimeStamp).TotalMinutes.ToString("F2", StringMgr.TheNumberFormat);
            }
            // With no stored state the text is "-1", matching the -1f of the Value getter, so both
            // forms mark absence the same way.
            return "-1";
        }

        private object GetMinutesSinceBattTestFinalVoltageValue() // ED6B
        {
            StateInfo stateInfo = CompasGlobals.StoredStates.GetSateInfo(EdBattTestFinalVoltage);
            if (stateInfo == null)
            {
                return -1f;
            }
            // TotalMinutes is a double. The float cast keeps the boxed type the same as the -1f
            // fallback.
            return (float)TimeMgr.CachedNow.Subtract(stateInfo.TimeStamp).TotalMinutes;
        }

        // ED6D
        private string GetNextScheduledBatteryTestText()
        {
            // The schedule text is produced by the battery test configuration held on DcSysModel.
            return DcSysModel.MyConfigTestBat.GetNextScheduledBatteryTestString();
        }

        private static object GetNextScheduledBatteryTestValue() // ED6D
        {
            // The numeric form is the constant 0f, so the schedule is carried only by the text
            // getter.
            return 0f;
        }

        // ED6E
        private string GetBatteryTestState2Text()
        {
            // ED6E and ED70 form a second battery test state pair. They use the same SomeEnum
            // helpers as ED66 and ED68, each on its own field.
            return SomeEnum.BatteryTestStateToString(MyBatteryTestState2).Str;
        }

        private object GetBatteryTestState2Value() // ED6E
        {
            return (int)MyBatteryTestState2;
        }

        private SomeEnum.SetValueCode SetBatteryTestState2FromText(string astring) // ED6E
        {
            // Same ref pattern as ED66: the helper may write MyBatteryTestState2, and the returned
            // code reports the outcome.
            return SomeEnum.TryToSetBattTestStateFromString(ref MyBatteryTestState2, astring);
        }

        // ED70 Previous BatteryTestState 2
        private string GetPreviousBatteryTestState2Text()
        {
            return SomeEnum.BatteryTestStateToString(MyPreviousBatteryTestState2).Str;
        }

        private object GetPreviousBatteryTestState2Value() // ED70
        {
            return (int)MyPreviousBatteryTestState2;
        }

        private ZalmeMex.Elements.SomeEnum.SetValueCode SetPreviousBatteryTestState2FromText(string astring) // ED70
        {
            return SomeEnum.TryToSetBattTestStateFromString(ref MyPreviousBatteryTestState2, astring);
        }

        private string GetLvdStateText()
        {
            // Checks run in priority order: a forced open beats everything, then a required open,
            // then the Ea17LvdOpened input. GetLvdStateValue follows the same order, giving Closed
            // 0, Opened 1, Forced Opened 2 and Cannot Close 3.
            if (!MyBattery.ForceOpenLvd)
            {
                if (!MyBattery.MustOpenLvd)
                {
                    // Reaching this point means no open is forced or required. If Ea17LvdOpened is
                    // still on, the LVD is reported as unable to close.
                    if (!Ea17LvdOpened.IsOn)
                        return "Closed";
                    return "Cannot Close"; // Closed - open
                }
                return "Opened"; // open
            }
            return "Forced Opened";
        }

        private object GetLvdStateValue() // ED71
        {
            // Keep this branch order identical to GetLvdStateText, or a text would pair with a
            // different code. Example: with ForceOpenLvd and MustOpenLvd both true, both getters
            // report the forced case (2), not 1.
            if (!MyBattery.ForceOpenLvd)
            {
                if (!MyBattery.MustOpenLvd)
                {
                    if (!Ea17LvdOpened.IsOn)
                        return 0;
                    return 3;
                }
                return 1;
            }
            return 2;
        }

        // ED73, getter
        private string GetRelay1StateText()
        {
            if (MyNodeMcuMaster != null)
            {
                // Relays 1 to 4 map to bits 0x1, 0x2, 0x4 and 0x8 of CoVectorRelays.Value. For
                // example, a value of 0x5 reports relays 1 and 3 set and relays 2 and 4 clear.
                // Without a master node the text is CStrGeneral.Unknown.
                return GetRelayStateString((MyNodeMcuMaster.CoVectorRelays.Value & 0x1) != 0);
            }
            return CStrGeneral.Unknown.Str;
        }

        // ED73, int getter
        private object GetRelay1StateValue()
        {
            if (MyNodeMcuMaster != null)
            {
                return GetRelayStateInt((MyNodeMcuMaster.CoVectorRelays.Value & 0x1) != 0);
            }
            // -1 is the numeric counterpart of Unknown when there is no master node.
            return -1;
        }

        // ED74
        private string GetRelay2StateText()
        {
            if (MyNodeMcuMaster != null)
            {
                // Relay 2 reads bit 0x2, with the same null handling as relay 1.
                return GetRelayStateString((MyNodeMcuMaster.CoVectorRelays.Value & 0x2) != 0);
            }
            return CStrGeneral.Unknown.Str;
        }

        // ED74
        private object GetRelay2StateValue()
        {
            if (MyNodeMcuMaster != null)
            {
                return GetRelayStateInt((MyNodeMcuMaster.CoVectorRelays.Value & 0x2) != 0);
            }
            return -1;
        }

        // ED75
        private string GetRelay3StateText()
        {
            if (MyNodeMcuMaster != null)
            {
                // Relay 3 reads bit 0x4. For a value of 0x6 this reports set and relay 1 reports
                // clear.
                return GetRelayStateString((MyNodeMcuMaster.CoVectorRelays.Value & 0x4) != 0);
            }
            return CStrGeneral.Unknown.Str;
        }

        // ED75
        private object GetRelay3StateValue()
        {
            if (MyNodeMcuMaster != null)
            {
                return GetRelayStateInt((MyNodeMcuMaster.CoVectorRelays.Value & 0x4) != 0);
            }
            return -1;
        }

        // ED76
        private string GetRelay4StateText()
        {
            if (MyNodeMcuMaster != null)
            {
                // Relay 4 reads bit 0x8, the highest of the four bits these getters inspect.
                return GetRelayStateString((MyNodeMcuMaster.CoVectorRelays.Value & 0x8) != 0);
            }
            return CStrGeneral.Unknown.Str;
        }

        // ED76
        private object GetRelay4StateValue()
        {
            if (MyNodeMcuMaster != null)
            {
                return GetRelayStateInt((MyNodeMcuMaster.CoVectorRelays.Value & 0x8) != 0);
            }
            return -1;
        }

        // ED90
        private string GetNumberRectEfficiencyOptimisedText()
        {
            // Count shown with culture formatting, like the other rectifier counts.
            return _numberRectEfficiencyOptimised.ToString(StringMgr.TheCultureInfo);
        }

        private object GetNumberRectEfficiencyOptimisedValue() // ED90
        {
            return _numberRectEfficiencyOptimised;
        }

        // ED92
        private string GetSystemLossWithoutOptimizationText()
        {
            // SystemLossWithoutOptimization is called separately by the text and value getters.
            // Two reads can therefore differ if its inputs change between them.
            return SystemLossWithoutOptimization().ToString("F2", StringMgr.TheNumberFormat);
        }

        private object GetSystemLossWithoutOptimizationValue() // ED92
        {
            return SystemLossWithoutOptimization();
        }

        // ED96
        private string GetSystemLossWithOptimizationText()
        {
            // Same pattern for the optimised loss: two decimals in the text, the unrounded result
            // in the value.
            return SystemLossWithOptimization().ToString("F2", StringMgr.TheNumberFormat);
        }

        private object GetSystemLossWithOptimizationValue() // ED96
        {
            return SystemLossWithOptimization();
        }

        private string GetRectifierModelNameText() // ED97
        {
            // Without a rectifier model the text is "Disabled". The numeric form is a constant 0,
            // so the name travels only as text.
            if (TheRectifierModel == null)
                return "Disabled";
            return TheRectifierModel.Name;
        }

        private static object GetRectifierModelNameValue() // ED97
        {
            return 0;
        }

        // ED98
        private string GetSmartSavingsText()
        {
            // The savings figure from GetSmartSavingsInWatt is shown to two decimals. The value
            // getter calls it again.
            return GetSmartSavingsInWatt().ToString("F2", StringMgr.TheNumberFormat);
        }

        private object GetSmartSavingsValue() // ED98
        {
            return GetSmartSavingsInWatt();
        }

        // EDA0
        private string GetNumberDcPoweredRectPresentText()
        {
            // The DC-powered rectifier counts EDA0 to EDA5 all use plain culture formatting and
            // return the count unchanged as the value.
            return NumberDcPoweredRectPresent.ToString(StringMgr.TheCultureInfo);
        }

        private object GetNumberDcPoweredRectPresentValue() // EDA0
        {
            return NumberDcPoweredRectPresent;
        }

        // EDA1
        private string GetNumberDcPoweredRectActiveText()
        {
            return NumberDcPoweredRectActive.ToString(StringMgr.TheCultureInfo);
        }

        private object GetNumberDcPoweredRectActiveValue() // EDA1
        {
            return NumberDcPoweredRectActive;
        }

        // EDA2
        private string GetNumberDcPoweredRectInputFailText()
        {
            return NumberDcPoweredRectInputFail.ToString(StringMgr.TheCultureInfo);
        }

        private object GetNumberDcPoweredRectInputFailValue() // EDA2
        {
            return NumberDcPoweredRectInputFail;
        }

        // EDA3
        private string GetNumberDcPoweredRectDcFailText()
        {
            return NumberDcPoweredRectDcFail.ToString(StringMgr.TheCultureInfo);
        }

        private object GetNumberDcPoweredRectDcFailValue() // EDA3
        {
            return NumberDcPoweredRectDcFail;
        }

        // EDA4
        private string GetNumberDcPoweredRectRemoteOffText()
        {
            return NumberDcPoweredRectRemoteOff.ToString(StringMgr.TheCultureInfo);
        }

        private object GetNumberDcPoweredRectRemoteOffValue() // EDA4
        {
            return NumberDcPoweredRectRemoteOff;
        }

        // EDA5
        private string GetNumberDcPoweredRectOvtText()
        {
            return NumberDcPoweredRectOvt.ToString(StringMgr.TheCultureInfo);
        }

        private object GetNumberDcPoweredRectOvtValue() // EDA5
        {
            return NumberDcPoweredRectOvt;
        }

        // EDA7
        private string GetTemperatureAmbientText()
        {
            // Ambient temperature is shown with one decimal. The same field also feeds the EE18
            // raw getter.
            return _temperatureAmbient.ToString("F1", StringMgr.TheNumberFormat);
        }

        // EDA7
        private object GetTemperatureAmbientValue()
        {
            return _temperatureAmbient;
        }

        // EDA8
        private string GetHumidityText()
        {
            // Humidity has no format string, so it shows its full default representation rather
            // than a fixed number of decimals.
            return _humidity.ToString(StringMgr.TheNumberFormat);
        }

        private object GetHumidityValue() // EDA8
        {
            return _humidity;
        }

        private string GetVSense1Text() // EDA9
        {
            // The sense voltages are shown with one decimal. _vSense1 to _vSense3 also feed EDAC
            // to EDAE and the raw getters EE09 to EE0B.
            return _vSense1.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetVSense1Value() // EDA9
        {
            return _vSense1;
        }

        // EDAA
        private string GetVSense2Text()
        {
            return _vSense2.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetVSense2Value() // EDAA
        {
            return _vSense2;
        }

        // EDAB
        private string GetVSense3Text()
        {
            return _vSense3.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetVSense3Value() // EDAB
        {
            return _vSense3;
        }

        // EDAC spec is incorrect, same datatype as EDA9 (NOT int)
        private string GetSenseVoltage1Text()
        {
            // EDAC to EDAE read the same _vSense1 to _vSense3 fields as EDA9 to EDAB, so both
            // ranges report identical values. EDAF to EDB1 add _vSense4 to _vSense6.
            return _vSense1.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetSenseVoltage1Value() // EDAC
        {
            return _vSense1;
        }

        // EDAD
        private string GetSenseVoltage2Text()
        {
            return _vSense2.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetSenseVoltage2Value() // EDAD
        {
            return _vSense2;
        }

        // EDAE
        private string GetSenseVoltage3Text()
        {
            return _vSense3.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetSenseVoltage3Value() // EDAE
        {
            return _vSense3;
        }

        // EDAF
        private string GetSenseVoltage4Text()
        {
            return _vSense4.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetSenseVoltage4Value() // EDAF
        {
            return _vSense4;
        }

        // EDB0
        private string GetSenseVoltage5Text()
        {
            return _vSense5.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetSenseVoltage5Value() // EDB0
        {
            return _vSense5;
        }

        // EDB1
        private string GetSenseVoltage6Text()
        {
            return _vSense6.ToString("F1", StringMgr.TheNumberFormat);
        }

        private object GetSenseVoltage6Value() // EDB1
        {
            return _vSense6;
        }

        // EDC0, string getter
        private string GetCounterDig4Text()
        {
            if (MyNodeMcuMaster != null)
            {
                // The text checks only that the master node exists, not CoCounterDig4.Valid. The
                // value getter below checks both.
                return MyNodeMcuMaster.CoCounterDig4.Value.ToString(StringMgr.TheCultureInfo);
            }
            return "N/A";
        }

        // EDC0, object getter
        private object GetCounterDig4Value()
        {
            // 0f stands for both a missing node and a counter not marked Valid. Otherwise the
            // count is cast to float.
            if (MyNodeMcuMaster == null || !MyNodeMcuMaster.CoCounterDig4.Valid)
            {
                return 0f;
            }
            return (float)MyNodeMcuMaster.CoCounterDig4.Value;
        }

        // EDC2, getter
        private static object GetEdc2Value()
        {
            // EDC2 numeric form is the constant 0.
            return 0;
        }

        // EDC3, get setter
        private uint GetDcModeRaw()
        {
            // Raw getters return uint. Enums are cast to their underlying number, so renumbering
            // the enum's members changes the value reported here.
            return (uint)MyDcMode;
        }

        //EDC4, get setter
        private uint GetPreviousDcModeRaw()
        {
            return (uint)MyPreviousDcMode;
        }

        // EDD3
        private uint GetNumberRectMaxTotalRaw()
        {
            // Rectifier counts EDD3 to EDDA are returned directly. The same _numberRectMaxTotal
            // also backs ED46.
            return _numberRectMaxTotal;
        }

        // EDD4
        private uint GetNumberRectPresentRaw()
        {
            return NumberRectPresent;
        }

        // EDD5
        private uint GetNumberRectAbsentRaw()
        {
            return NumberRectAbsent;
        }

        // EDD6
        private uint GetNumberRectActiveRaw()
        {
            return NumberRectActive;
        }

        // EDD7
        private uint GetNumberRectRemoteOffRaw()
        {
            return NumberRectRemoteOff;
        }

        // EDD8
        private uint GetNumberRectDcFailRaw()
        {
            return NumberRectDcFail;
        }

        // EDD9
        private uint GetNumberRectOvtRaw()
        {
            return NumberRectOvt;
        }

        // EDDA
        private uint GetNumberRectAcFailRaw()
        {
            return NumberRectAcFail;
        }

        // EDDE
        private uint GetMinutesSinceLastAcFailEndRaw()
        {
            // The minute counters since the last AC fail end and begin are cast to uint. The
            // numeric conversion is left to the cast.
            return (uint)MinutesSinceLastAcFailEnd;
        }

        // EDDF
        private uint GetMinutesSinceLastAcFailBeginRaw()
        {
            return (uint)MinutesSinceLastAcFailBegin;
        }

        // EDE0
        private uint GetBatteryTestStateRaw()
        {
            // These raw forms of ED66 and ED68 return the same codes as the Value getters, but as
            // uint instead of boxed int.
            return (uint)MyBatteryTestState;
        }

        // EDE1
        private uint GetPreviousBatteryTestStateRaw()
        {
            return (uint)MyPreviousBatteryTestState;
        }

        // EDE2
        private uint GetBatteryRemainingCapacityRaw()
        {
            // Remaining capacity and calculated autonomy are both cast to uint like the minute
            // counters.
            return (uint)BatteryRemainingCapacity;
        }

        // EDE3
        private uint GetCalculatedMinutesAutonomyRaw()
        {
            return (uint)CalculatedMinutesAutonomy;
        }

        // EE08
        private uint GetDcOutputVoltageRaw()
        {
            // Voltages EE08 to EE0B use FloatDivideBy100FromUint16.SetDelegate, which owns the
            // scaling and range handling. Changing that converter changes every entry that uses
            // it.
            return SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(MyDcOutput.Voltage);
        }

        // EE09
        private uint GetVSense1Raw()
        {
            return SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_vSense1);
        }

        // EE0A
        private uint GetVSense2Raw()
        {
            return SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_vSense2);
        }

        // EE0B
        private uint GetVSense3Raw()
        {
            return SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(_vSense3);
        }

        // EE12
        private uint GetDcOutputCurrentRaw()
        {
            // Currents, temperatures and phase voltages EE12 to EE22 share
            // FloatFromSint16DivBy10.SetDelegate, so all of them use one encoding.
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(MyDcOutput.Current);
        }

        // EE13
        private uint GetBatteryCurrentRaw()
        {
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(MyBattery.Current);
        }

        // EE16
        private uint GetBatteryTemperatureRaw()
        {
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(MyBattery.Temperature);
        }

        // EE18
        private uint GetTemperatureAmbientRaw()
        {
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(_temperatureAmbient);
        }

        // EE20
        private uint GetPhase1VoltageRaw()
        {
            // Phase voltages pass their .Value to the converter.
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(Phase1Voltage.Value);
        }

        // EE21
        private uint GetPhase2VoltageRaw()
        {
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(Phase2Voltage.Value);
        }

        // EE22
        private uint GetPhase3VoltageRaw()
        {
            return SomeDelegates.FloatFromSint16DivBy10.SetDelegate(Phase3Voltage.Value);
        }

        // EE25
        private uint GetRectifier1CurrentRaw()
        {
            // Rectifier indexes start at 1, and the current is scaled by ten before the uint cast.
            // If TryGetRectifierCurrent returns a fractional 12.34, the product 123.4 is cast to
            // 123.
            return (uint)(TryGetRectifierCurrent(1) * 10);
        }

        // EE26
        private uint GetRectifier2CurrentRaw()
        {
            // Rectifier 2, scaled by ten as for rectifier 1.
            return (uint)(TryGetRectifierCurrent(2) * 10);
        }

        // EE27
        private uint GetRectifier3CurrentRaw()
        {
            return (uint)(TryGetRectifierCurrent(3) * 10);
        }

        // EE28
        private uint GetRectifier4CurrentRaw()
        {
            // Rectifier 4 is the last current read by index here, scaled by ten like the others.
            return (uint)(TryGetRectifierCurrent(4) * 10);
        }
    }
}
