/*
 * Exposes this rectifier system's live state and configuration through small accessor methods in
 * three forms: strings for display, boxed values for generic readers, and uint encodings for
 * object-dictionary entries. Most readers pull from the battery, the DC output, the master MCU
 * node, the alarm objects or DcSysConfiguration, and compute on every call with no caching.
 * Writers go the other way: a raw uint is decoded by the same conversion pair the matching getter
 * uses to encode, turned into a culture-formatted string, and handed to a config entry's Set.
 * Battery test states are written by parsing a state-number string instead.
 */
using ZalmeMex.CStr;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.StoredState;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Entry;
using static ZalmeMex.Features.CanOpen.OdEntries.SomeDelegates;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.CanOpen.OdEntries;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
    {
        /// <summary>
        /// Active means the digital input differs from the configured normally-closed flag, so with
        /// _input11IsNC true the input counts as active when Dig11 is false; with no master node it
        /// reports inactive.
        /// </summary>
        private bool IsInput11Active() { return MyNodeMcuMaster != null && MyNodeMcuMaster.Dig11 != _input11IsNC.Value;  }

        /// <summary>
        /// Unlike the node-based readers, this and the next check do not test MyBattery for null,
        /// so MyBattery must be set before either is called.
        /// </summary>
        private bool IsBattery1Disconnected() { return MyBattery.BatteryCustomStatus.Bat1Disconnected; }

        private bool IsBattery2Disconnected() { return MyBattery.BatteryCustomStatus.Bat2Disconnected; }

        /// <summary>
        /// Total failure needs no rescue-branch rectifier active and at least one with an input
        /// failure; with Active=0 and InputFail=2 this is true, and the partial check below is
        /// false.
        /// </summary>
        private bool IsRescueBranchTotalInputFailure() { return NumberRescueBranchRectActive.Value == 0 && NumberRescueBranchRectInputFail.Value != 0; }

        /// <summary>
        /// Partial failure is the complement case with some rectifier still active: Active=3 and
        /// InputFail=1 gives true here and false above, so the two conditions never hold at once.
        /// </summary>
        private bool IsRescueBranchPartialInputFailure() { return NumberRescueBranchRectInputFail.Value > 0 && NumberRescueBranchRectActive.Value != 0; }

        /// <summary>
        /// A single DC failure is reported only while neither the DC input failure alarm (Ea55) nor
        /// the multiple DC rectifier failure alarm (Ea61) is live; with 2 failures and Ea61 on,
        /// this returns false while the multiple-failure check below can still return true.
        /// </summary>
        private bool IsRescueBranchDcFailure() { return NumberRescueBranchRectDcFail.Value > 0 && !Ea55DcInputFailure.MyAlarmLiveState.AlarmValue() && !Ea61MoreThanOneDcPoweredRectifierFailure.MyAlarmLiveState.AlarmValue(); }

        /// <summary>
        /// Needs more than one DC-failed rescue-branch rectifier and is suppressed only by Ea55,
        /// not by Ea61.
        /// </summary>
        private bool IsRescueBranchMultipleDcFailure() { return NumberRescueBranchRectDcFail.Value > 1 && !Ea55DcInputFailure.MyAlarmLiveState.AlarmValue(); }

        /// <summary>
        /// Inverts ApplicationOk so the check reads as a fault condition.
        /// </summary>
        private bool IsApplicationFailed() { return !ApplicationOk; }

        private bool IsRescueBranchDisconnectionAllowed() { return _rescueBranchDisconnectionAllowed; }

        /// <summary>
        /// Inverts _internalIsOk so the check reads as a fault condition.
        /// </summary>
        private bool IsInternalFailure() { return !_internalIsOk; }

        /// <summary>
        /// Failure is decided by exclusion: any state other than Success, FailedCanceledUser,
        /// FailedTimeout, OnGoing or NeverTested counts as failed, so a newly added state value is
        /// reported as a failure unless it is added to this list.
        /// </summary>
        private bool IsBatteryTestFailed() { return MyBatteryTestState.Value != BatteryTestState.Success && MyBatteryTestState.Value != BatteryTestState.FailedCanceledUser && MyBatteryTestState.Value != BatteryTestState.FailedTimeout && MyBatteryTestState.Value != BatteryTestState.OnGoing && MyBatteryTestState.Value != BatteryTestState.NeverTested; }

        /// <summary>
        /// Same exclusion rule as the first battery test, applied to MyBatteryTestState2.
        /// </summary>
        private bool IsBatteryTest2Failed() { return MyBatteryTestState2.Value != BatteryTestState.Success && MyBatteryTestState2.Value != BatteryTestState.FailedCanceledUser && MyBatteryTestState2.Value != BatteryTestState.FailedTimeout && MyBatteryTestState2.Value != BatteryTestState.OnGoing && MyBatteryTestState2.Value != BatteryTestState.NeverTested; }

        private string GetNimhBatModeString() { return _myNimhBatMode.NiMhBatModeToString().Str; }

        /// <summary>
        /// Returns the mode as its underlying integer boxed in an object, not as the enum.
        /// </summary>
        private object GetNimhBatModeValue() { return (int)_myNimhBatMode; }

        private string GetNumberRectMaxTotalString() { return _numberRectMaxTotal.ToString(StringMgr.TheCultureInfo); }

        private object GetNumberRectMaxTotalValue() { return _numberRectMaxTotal; }

        /// <summary>
        /// Two-decimal text in the shared number format, so an offset of 0.5 appears as 0.50 with
        /// that format's decimal separator.
        /// </summary>
        private string GetVoltageConsigneOffsetString() { return _compasVoltageConsigneOffset.ToString("F2", StringMgr.TheNumberFormat); }

        private object GetVoltageConsigneOffsetValue() { return _compasVoltageConsigneOffset; }

        private SetValueCode SetBatteryTestState(string astring)
        {
            // Passes through whatever SetValueCode the parse returns, so the caller sees whether
            // the string was accepted.
            return MyBatteryTestState.InitFromStateNumString(astring);
        }

        private SetValueCode SetPreviousBatteryTestState(string astring)
        {
            return MyPreviousBatteryTestState.InitFromStateNumString(astring);
        }

        private string GetMinutesSinceBatteryTestString()
        {
            // Elapsed time is measured from the timestamp of the stored final-voltage state
            // against the cached clock; a state stored 90 minutes ago gives 90.00, and no stored
            // state gives -1.
            var state = CompasGlobals.StoredStates.GetSateInfo(EdBattTestFinalVoltage);
            return state != null ? TimeMgr.CachedNow.Subtract(state.TimeStamp).TotalMinutes.ToString("F2", StringMgr.TheNumberFormat) : "-1";
        }

        private object GetMinutesSinceBatteryTestValue()
        {
            var state = CompasGlobals.StoredStates.GetSateInfo(EdBattTestFinalVoltage);
            // Same computation as the string form, but returned as a boxed float with -1f as the
            // no-test marker.
            return state != null ? (float)TimeMgr.CachedNow.Subtract(state.TimeStamp).TotalMinutes : -1f;
        }

        private string GetNextBatteryTestString() { return DcSysConfiguration.MyConfigTestBat.GetNextScheduledBatteryTestString(); }

        /// <summary>
        /// Static helper that yields a boxed float zero for entries with no backing value.
        /// </summary>
        private static object GetZeroFloatValue() {  return 0.0f; }

        private SetValueCode SetBatteryTestState2(string astring)
        {
            return MyBatteryTestState2.InitFromStateNumString(astring);
        }

        private SetValueCode SetPreviousBatteryTestState2(string astring)
        {
            return MyPreviousBatteryTestState2.InitFromStateNumString(astring);
        }

        /// <summary>
        /// Priority order matters: a forced open wins, then a required open, and only when neither
        /// applies does the Ea17 alarm turn Closed into Cannot Close.
        /// </summary>
        private string GetLvdStateString() { return !MyBattery.ForceOpenLvd ? (!MyBattery.MustOpenLvd ? (!Ea17LvdOpened.IsOn ? "Closed" : "Cannot Close") : "Opened") : "Forced Opened"; }

        /// <summary>
        /// Numeric codes match the string form above: 0 Closed, 1 Opened, 2 Forced Opened, 3 Cannot
        /// Close.
        /// </summary>
        private object GetLvdStateValue() { return !MyBattery.ForceOpenLvd ? (!MyBattery.MustOpenLvd ? (!Ea17LvdOpened.IsOn ? 0 : 3) : 1) : 2; }

        /// <summary>
        /// Each relay reads one bit of CoVectorRelays: relay 1 is 0x1, relay 2 is 0x2, relay 3 is
        /// 0x4, relay 4 is 0x8. A vector of 0x5 therefore shows relays 1 and 3 as set. With no
        /// master node the text is Unknown.
        /// </summary>
        private string GetRelay1StateString() { return MyNodeMcuMaster != null ? GetRelayStateString(!((MyNodeMcuMaster.CoVectorRelays.Value & 0x1) == 0)) : CStrApi.Unknown.Str; }

        /// <summary>
        /// Numeric form of the same bit test; -1 stands for no master node.
        /// </summary>
        private object GetRelay1StateValue() { return MyNodeMcuMaster != null ? GetRelayStateInt(!((MyNodeMcuMaster.CoVectorRelays.Value & 0x1) == 0)) : -1; }

        private string GetRelay2StateString() { return MyNodeMcuMaster != null ? GetRelayStateString(!((MyNodeMcuMaster.CoVectorRelays.Value & 0x2) == 0)) : CStrApi.Unknown.Str; }

        private object GetRelay2StateValue() { return MyNodeMcuMaster != null ? GetRelayStateInt(!((MyNodeMcuMaster.CoVectorRelays.Value & 0x2) == 0)) : -1; }

        private string GetRelay3StateString() { return MyNodeMcuMaster != null ? GetRelayStateString(!((MyNodeMcuMaster.CoVectorRelays.Value & 0x4) == 0)) : CStrApi.Unknown.Str; }

        private object GetRelay3StateValue() { return MyNodeMcuMaster != null ? GetRelayStateInt(!((MyNodeMcuMaster.CoVectorRelays.Value & 0x4) == 0)) : -1; }

        private string GetRelay4StateString() { return MyNodeMcuMaster != null ? GetRelayStateString(!((MyNodeMcuMaster.CoVectorRelays.Value & 0x8) == 0)) : CStrApi.Unknown.Str; }

        private object GetRelay4StateValue() { return MyNodeMcuMaster != null ? GetRelayStateInt(!((MyNodeMcuMaster.CoVectorRelays.Value & 0x8) == 0)) : -1; }

        private string GetNumberRectEfficiencyOptimisedString() { return _numberRectEfficiencyOptimised.ToString(StringMgr.TheCultureInfo); }

        private object GetNumberRectEfficiencyOptimisedValue() { return _numberRectEfficiencyOptimised; }

        /// <summary>
        /// The loss is recomputed on each call and shown with two decimals; the value accessor
        /// below returns the same computation unformatted.
        /// </summary>
        private string GetSystemLossWithoutOptimizationString() { return SystemLossWithoutOptimization().ToString("F2", StringMgr.TheNumberFormat); }

        private object GetSystemLossWithoutOptimizationValue() { return SystemLossWithoutOptimization(); }

        private string GetSystemLossWithOptimizationString() { return SystemLossWithOptimization().ToString("F2", StringMgr.TheNumberFormat); }

        private object GetSystemLossWithOptimizationValue() { return SystemLossWithOptimization(); }

        /// <summary>
        /// A null model is shown as Disabled rather than failing.
        /// </summary>
        private string GetRectifierModelName() { return TheRectifierModel == null ? "Disabled" : TheRectifierModel.Name; }

        /// <summary>
        /// Static helper that yields a boxed int zero.
        /// </summary>
        private static object GetZeroIntValue() { return 0; }

        /// <summary>
        /// The savings are recomputed on each call and formatted to two decimals.
        /// </summary>
        private string GetSmartSavingsString() { return GetSmartSavingsInWatt().ToString("F2", StringMgr.TheNumberFormat); }

        private object GetSmartSavingsValue() { return GetSmartSavingsInWatt(); }

        /// <summary>
        /// Humidity uses the number format's default layout, with no fixed decimal count, unlike
        /// the sense voltages.
        /// </summary>
        private string GetHumidityString() { return _humidity.ToString(StringMgr.TheNumberFormat); }

        private object GetHumidityValue() { return _humidity; }

        /// <summary>
        /// Sense voltages are shown with one decimal.
        /// </summary>
        private string GetVSense1String() { return _vSense1.ToString("F1", StringMgr.TheNumberFormat); }

        private object GetVSense1Value() { return _vSense1; }

        private string GetVSense2String() { return _vSense2.ToString("F1", StringMgr.TheNumberFormat); }

        private object GetVSense2Value() { return _vSense2; }

        private string GetVSense3String() { return _vSense3.ToString("F1", StringMgr.TheNumberFormat); }

        private object GetVSense3Value() { return _vSense3; }

        /// <summary>
        /// The SenseVoltage1 to 3 accessors read the same fields as VSense1 to 3, so both sets
        /// always report identical readings.
        /// </summary>
        private string GetSenseVoltage1String() { return _vSense1.ToString("F1", StringMgr.TheNumberFormat); }

        private object GetSenseVoltage1Value() { return _vSense1; }

        private string GetSenseVoltage2String() { return _vSense2.ToString("F1", StringMgr.TheNumberFormat); }

        private object GetSenseVoltage2Value() { return _vSense2; }

        private string GetSenseVoltage3String() { return _vSense3.ToString("F1", StringMgr.TheNumberFormat); }

        private object GetSenseVoltage3Value() { return _vSense3; }

        private string GetSenseVoltage4String() { return _vSense4.ToString("F1", StringMgr.TheNumberFormat); }

        private object GetSenseVoltage4Value() { return _vSense4; }

        private string GetSenseVoltage5String() { return _vSense5.ToString("F1", StringMgr.TheNumberFormat); }

        private object GetSenseVoltage5Value() { return _vSense5; }

        private string GetSenseVoltage6String() { return _vSense6.ToString("F1", StringMgr.TheNumberFormat); }

        private object GetSenseVoltage6Value() { return _vSense6; }

        /// <summary>
        /// The text form prints the counter whether or not it is marked valid and shows N/A only
        /// when there is no master node.
        /// </summary>
        private string GetCounterDig4String() { return MyNodeMcuMaster != null ? MyNodeMcuMaster.CoCounterDig4.Value.ToString(StringMgr.TheCultureInfo) : "N/A"; }

        /// <summary>
        /// The value form is stricter than the text form: it returns 0.0f both when the node is
        /// missing and when the counter is not valid.
        /// </summary>
        private object GetCounterDig4Value() { return MyNodeMcuMaster == null || !MyNodeMcuMaster.CoCounterDig4.Valid ? 0.0f : (float)MyNodeMcuMaster.CoCounterDig4.Value; }

        /// <summary>
        /// A third zero helper, boxed as int like GetZeroIntValue.
        /// </summary>
        private static object GetZeroValue() { return 0; }

        /// <summary>
        /// Object-dictionary form of the DC mode: the enum's underlying number as uint.
        /// </summary>
        private uint GetDcModeOd() { return (uint)MyDcMode.Value; }

        private uint GetPreviousDcModeOd() { return (uint)MyPreviousDcMode.Value; }

        private uint GetNumberRectMaxTotalOd() { return (uint)_numberRectMaxTotal; }

        private uint GetNumberRectPresentOd() { return NumberRectPresent.Value; }

        private uint GetNumberRectAbsentOd() { return NumberRectAbsent.Value; }

        private uint GetNumberRectActiveOd() { return NumberRectActive.Value; }

        private uint GetNumberRectRemoteOffOd() { return NumberRectRemoteOff.Value; }

        private uint GetNumberRectDcFailOd() { return NumberRectDcFail.Value; }

        private uint GetNumberRectOvtOd() { return NumberRectOvt.Value; }

        private uint GetNumberRectAcFailOd() { return NumberRectAcFail.Value; }

        /// <summary>
        /// The minutes counters are cast straight to uint for the object dictionary.
        /// </summary>
        private uint GetMinutesSinceLastAcFailEndOd() { return (uint)MinutesSinceLastAcFailEnd; }

        private uint GetMinutesSinceLastAcFailBeginOd() { return (uint)MinutesSinceLastAcFailBegin; }

        /// <summary>
        /// The battery test state goes to the object dictionary as its enum number.
        /// </summary>
        private uint GetBatteryTestStateOd() { return (uint)MyBatteryTestState.Value; }

        private uint GetPreviousBatteryTestStateOd() { return (uint)MyPreviousBatteryTestState.Value; }

        private uint GetBatteryStateOfChargeOd() { return (uint)BatteryStateOfCharge.Value; }

        private uint GetMinutesAutonomyOd() { return (uint)CalculatedMinutesAutonomy.Value; }

        /// <summary>
        /// Voltages are encoded for the object dictionary through the FloatDivideBy100FromUint16
        /// pair; the matching setters decode with GetDelegate of that same pair.
        /// </summary>
        private uint GetDcOutputVoltageOd()
        {
            return FloatDivideBy100FromUint16.SetDelegate(MyDcOutput.Voltage.Value);
        }

        private uint GetVSense1Od()
        {
            return FloatDivideBy100FromUint16.SetDelegate(_vSense1);
        }

        private uint GetVSense2Od()
        {
            return FloatDivideBy100FromUint16.SetDelegate(_vSense2);
        }

        private uint GetVSense3Od()
        {
            return FloatDivideBy100FromUint16.SetDelegate(_vSense3);
        }

        private uint GetDcOutputCurrentOd()
        {
            // Currents, temperatures and phase voltages use the FloatFromSint16DivBy10 pair
            // instead, whose name marks it as the signed encoding.
            return FloatFromSint16DivBy10.SetDelegate(MyDcOutput.Current.Value);
        }

        private uint GetBatteryCurrentOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(MyBattery.Current.Value);
        }

        private uint GetBatteryTemperatureOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(MyBattery.Temperature.Value);
        }

        private uint GetAmbientTemperatureOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(_temperatureAmbient.Value);
        }

        private uint GetPhase1VoltageOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(Phase1Voltage.Value);
        }

        private uint GetPhase2VoltageOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(Phase2Voltage.Value);
        }

        private uint GetPhase3VoltageOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(Phase3Voltage.Value);
        }

        /// <summary>
        /// Rectifier currents are scaled by 10 and truncated toward zero, so 12.34 A becomes 123;
        /// rectifiers are addressed by the indices 1 to 6.
        /// </summary>
        private uint GetRectifier1CurrentOd() { return (uint)(TryGetRectifierCurrent(1) * 10); }

        private uint GetRectifier2CurrentOd() { return (uint)(TryGetRectifierCurrent(2) * 10); }

        private uint GetRectifier3CurrentOd() { return (uint)(TryGetRectifierCurrent(3) * 10); }

        private uint GetRectifier4CurrentOd() { return (uint)(TryGetRectifierCurrent(4) * 10); }

        private uint GetRectifier5CurrentOd() { return (uint)(TryGetRectifierCurrent(5) * 10); }

        private uint GetRectifier6CurrentOd() { return (uint)(TryGetRectifierCurrent(6) * 10); }

        /// <summary>
        /// The relay vector is passed through unchanged.
        /// </summary>
        private uint GetRelayVectorOd() { return RelayVector; }

        private uint GetDcBusVoltageAt25Od()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.Float25.Value);
        }

        /// <summary>
        /// Decodes the raw value with the same pair the getter uses, formats it with the shared
        /// culture and sets the config entry through its string path; any validation happens inside
        /// that entry's Set.
        /// </summary>
        private void SetDcBusVoltageAt25Od(uint val)
        {
            EcDcBusVotageAt25.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetDcBusVoltageExtraLowOd()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.ExtraLow.Value);
        }

        private void SetDcBusVoltageExtraLowOd(uint val)
        {
            EcDcBusVoltageExtraLow.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetDcBusVoltageLowOd()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.Low.Value);
        }

        private void SetDcBusVoltageLowOd(uint val)
        {
            EcDcBusVoltageLow.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetDcBusVoltageHighOd()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.High.Value);
        }

        private void SetDcBusVoltageHighOd(uint val)
        {
            EcDcBusVoltageHigh.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetDcBusVoltageExtraHighOd()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.ExtraHigh.Value);
        }

        private void SetDcBusVoltageExtraHighOd(uint val)
        {
            EcDcBusVoltageExtraHigh.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetLvdDisconnectVoltageOd()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.LvdDisconnectVoltage.Value);
        }

        private void SetLvdDisconnectVoltageOd(uint val)
        {
            _ecLvdDisconnectVoltage.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        /// <summary>
        /// The LVD delay in seconds goes through OdUIntDelegateNothing, and the setter below
        /// decodes with the same pair.
        /// </summary>
        private uint GetLvdDisconnectDelayOd()
        {
            return OdUIntDelegateNothing.SetDelegate(DcSysConfiguration.Vbus.LvdDisconnectDelaySeconds.Value);
        }

        private void SetLvdDisconnectDelayOd(uint val)
        {
            _ecLvdDisconnectDelay.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        /// <summary>
        /// The compensation slope uses OdIntDelegateIntFromSint16, so the setter and getter must
        /// keep using this same pair to round-trip.
        /// </summary>
        private uint GetTemperatureCompensationSlopeOd()
        {
            return OdIntDelegateIntFromSint16.SetDelegate(DcSysConfiguration.TempCompensation.Slope.Value);
        }

        private void SetTemperatureCompensationSlopeOd(uint val)
        {
            EcTemperatureCompensationSlope.Set(OdIntDelegateIntFromSint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        /// <summary>
        /// Battery settings (charge limit, capacity, temperature limits, shunt rating) all use the
        /// FloatFromSint16DivBy10 pair in both directions.
        /// </summary>
        private uint GetBatteryChargeCurrentLimitOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(DcSysConfiguration.BatteryCfg.ChLim1.Value);
        }

        private void SetBatteryChargeCurrentLimitOd(uint val)
        {
            EcBatteryChargeCurrentLimit.Set(FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetBatteryStringCapacityOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(DcSysConfiguration.BatteryCfg.Capacity.Value);
        }

        private void SetBatteryStringCapacityOd(uint val)
        {
            EcBatteryStringCapacity.Set(FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetBatteryTemperatureLowOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(DcSysConfiguration.BatteryCfg.TempLow.Value);
        }

        private void SetBatteryTemperatureLowOd(uint val)
        {
            EcBatteryTemperatureLow.Set(FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetBatteryTemperatureHighOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(DcSysConfiguration.BatteryCfg.TempHigh.Value);
        }

        private void SetBatteryTemperatureHighOd(uint val)
        {
            EcBatteryTemperatureHigh.Set(FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetShuntRatingAt60MvOd()
        {
            return FloatFromSint16DivBy10.SetDelegate(DcSysConfiguration.BatteryCfg.ShuntRatingAt60Mv.Value);
        }

        private void SetShuntRatingAt60MvOd(uint val)
        {
            _ecShuntRatingAt60Mv.Set(FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
        }

        private uint GetBoostAutomaticOd()
        {
            // Encodes the automatic equalize flag as 1 for enabled and 0 for disabled.
            return DcSysConfiguration.MyConfigBoost.EnableAutoEqualize.Value ? (uint)1 : 0;
        }

        private void SetBoostAutomaticOd(uint val)
        {
            // Only 1 and 0 are accepted; any other value, such as 2, falls through both branches
            // and leaves the setting unchanged without any signal.
            if (val == 1)
            {
                _ecBoostAutomatic.Set("True");
            }
            else if (val == 0)
            {
                _ecBoostAutomatic.Set("False");
            }
        }

        private uint GetBoostArmingLowVoltageOd()
        {
            // The arming low voltage uses the same FloatDivideBy100FromUint16 encoding as the DC
            // bus thresholds.
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.MyConfigBoost.ArmingLowVoltage.Value);
        }
    }
}
