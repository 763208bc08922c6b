/*
 * Exposes the DC system proxy's settings, commands and alarm states as private string, number and
 * boolean accessors that return SetValueCode results. Getters format the current configuration or
 * live values. Setters parse the incoming text, apply any range bounds and write into shared state
 * such as MyBattery, MyDcSystem, DcSysConfiguration and MyNodeMcuMaster, which can be null. The
 * Cmd handlers return CommandCanceled while ApplicationOk is false, before anything is changed.
 * The alarm getters derive booleans from _alarmVector, rectifier counts, phase voltages and
 * battery test states.
 */
using System;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;
using ZalmeMex.Products;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
    {
        /// <summary>
        /// True when DicoOfRectifiers has no entry keyed by the given node id, meaning no rectifier
        /// model is known for that node.
        /// </summary>
        private Boolean IsRectifierModelMissingForDefinedNode(uint nodeRectifierId)
        {
            return !DicoOfRectifiers.ContainsKey(nodeRectifierId);
        }

        private String GetListRectifierDeclared()
        {
            // UintListToString formats the declared list, and SetListRectifierDeclared parses text
            // back into it with UpdateListFromString.
            return UintListToString(ListRectifierDeclared);
        }

        private SetValueCode SetListRectifierDeclared(string value)
        {
            // The whole list is replaced by the parsed result rather than merged with the old one,
            // and Ok is returned without checking what was parsed.
            ListRectifierDeclared = UpdateListFromString(value);
            return SetValueCode.Ok;
        }

        private String GetBatteryLinkType()
        {
            // Goes through BatteryTypeToStrPtr so the returned text matches the CStrDcSys strings
            // that SetBatteryLinkType compares against.
            return SomeEnum.BatteryTypeToStrPtr(DcSysConfiguration.MyBatteryType).ToString();
        }

        private SetValueCode SetBatteryLinkType(String value)
        {
            // Only the exact LeadAcid or NiMh strings are accepted. Any other value returns
            // BadArgument and leaves MyBatteryType unchanged.
            if (value == CStrDcSys.LeadAcid.Str)
            {
                this.DcSysConfiguration.MyBatteryType = ZalmeMex.Models.ConfigBattery.BatteryType.LeadAcid;
                // Unlink Nimh if existing
                if (_linkableNiMh != null)
                {
                    // The NiMh link is undone and the field is cleared, so a later switch back to
                    // NiMh builds a new LinkableNiMh.
                    this._linkableNiMh.UnlinkWithEquipment();
                    this._linkableNiMh = null;
                    _edNimhBatteryMode.Disabled = true;
                }

                return SetValueCode.Ok;
            }
            else if (value == CStrDcSys.NiMh.Str)
            {
                this.DcSysConfiguration.MyBatteryType = ZalmeMex.Models.ConfigBattery.BatteryType.NiMh;
                // Link Nimh if it was not yet used
                if (this._linkableNiMh == null)
                {
                    // Because of the null check, setting NiMh twice does not create or link a
                    // second LinkableNiMh. The NiMh battery mode editor is enabled only when the
                    // link is made.
                    this._linkableNiMh = new LinkableNiMh(proxy: this);
                    this._linkableNiMh.InitAndGetCollection().LinkWithEquipment(this.BindedEqu);

                    _edNimhBatteryMode.Disabled = false;
                }
                return SetValueCode.Ok;
            }

            return SetValueCode.BadArgument;

        }

        // RectifierModel
        private String GetRectifierModelDefinedConfig()
        {
            return RectifierModelDefinedConfig;
        }

        private SetValueCode SetRectifierModelDefinedConfig(String value)
        {
            // "AUTO" is stored as "AUTODETECT", so the getter only ever returns the long form for
            // autodetect.
            if (value == "AUTODETECT" || value == "AUTO")
            {
                RectifierModelDefinedConfig = "AUTODETECT";
                return SetValueCode.Ok;
            }

            foreach (RectifierModel model in RectifierModel.ListOfRectifierModels.Values)
            {
                // The match is an ordinal substring test, so any value that contains a model name
                // is accepted, and only the bare model name is stored. When several names occur in
                // the value, the first one in the enumeration order of
                // ListOfRectifierModels.Values wins. A null value passes both comparisons above
                // and then throws here.
                if (value.IndexOf(model.Name, StringComparison.Ordinal) != -1)
                {
                    RectifierModelDefinedConfig = model.Name;
                    return SetValueCode.Ok;
                }
            }

            return SetValueCode.BadArgument;
        }

        private SetValueCode SetForcedRectifierIdList(string value)
        {
            // Ok is returned whatever ListForcedRectifierIdFromString makes of the text.
            ListForcedRectifierIdFromString(value);
            return SetValueCode.Ok;
        }

        private String GetRectifierNodeIdRangeFromString()
        {
            // Formats the range as "first-last", for example FirstRectNodeId 3 and LastRectNodeId
            // 10 give "3-10". The setter passes the text to SetRectifierNodeIdRangeFromString, and
            // a false result becomes BadArgument.
            return MyDcSystem.FirstRectNodeId.ToString(StringMgr.TheCultureInfo) + "-" + MyDcSystem.LastRectNodeId.ToString(StringMgr.TheCultureInfo);
        }


        private SetValueCode SetRectifierNodeIdRange(string value)
        {
            return SetRectifierNodeIdRangeFromString(value) ? SetValueCode.Ok : SetValueCode.BadArgument;
        }

        private String GetMaximumBatteryNumber()
        {
            return MyBattery.NumberOfString.ToString(StringMgr.TheCultureInfo);
        }

        private SetValueCode SetMaximumBatteryNumber(string value)
        {
            // The bounds depend on the MCU model: 0 and 2 for Mcu300Vdc, 1 and 3 for every other
            // model. ProxyEquipment.TrySet turns the parse result into the returned code.
            return (McuModel == CompatibleProducts.Mcu300Vdc) ? ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref MyBattery.NumberOfString, 0, 2)) :
                ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref MyBattery.NumberOfString, 1, 3));
        }

        private string GetListRectifierRescueBranchDeclared()
        {
            return UintListToString(ListRectifierRescueBranchDeclared);
        }

        private SetValueCode SetListRectifierRescueBranchDeclared(string value)
        {
            // Like the declared list, the rescue branch list is replaced as a whole by the parsed
            // text.
            ListRectifierRescueBranchDeclared = UpdateListFromString(value);
            return SetValueCode.Ok;
        }

        /// <summary>
        /// The eleven digital input name accessors follow one pattern, each tied to its own Ea25 to
        /// Ea35 element. The getter returns NamePtr.Str.
        /// </summary>
        private string GetDigitalInput1Name()
        {
            return Ea25DigitalInput1.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput1Name(string value)
        {
            // NamePtr is reassigned to whatever StrPtr.GetUpdatedIfDifferent returns for the new
            // text and the current pointer.
            Ea25DigitalInput1.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea25DigitalInput1.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput2Name()
        {
            return Ea26DigitalInput2.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput2Name(string value)
        {
            Ea26DigitalInput2.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea26DigitalInput2.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput3Name()
        {
            return Ea27DigitalInput3.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput3Name(string value)
        {
            Ea27DigitalInput3.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea27DigitalInput3.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput4Name()
        {
            return Ea28DigitalInput4.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput4Name(string value)
        {
            Ea28DigitalInput4.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea28DigitalInput4.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput5Name()
        {
            return Ea29DigitalInput5.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput5Name(string value)
        {
            Ea29DigitalInput5.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea29DigitalInput5.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput6Name()
        {
            return Ea30DigitalInput6.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput6Name(string value)
        {
            Ea30DigitalInput6.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea30DigitalInput6.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput7Name()
        {
            return Ea31DigitalInput7.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput7Name(string value)
        {
            Ea31DigitalInput7.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea31DigitalInput7.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput8Name()
        {
            return Ea32DigitalInput8.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput8Name(string value)
        {
            Ea32DigitalInput8.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea32DigitalInput8.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput9Name()
        {
            return Ea33DigitalInput9.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput9Name(string value)
        {
            Ea33DigitalInput9.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea33DigitalInput9.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput10Name()
        {
            return Ea34DigitalInput10.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput10Name(string value)
        {
            Ea34DigitalInput10.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea34DigitalInput10.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetDigitalInput11Name()
        {
            return Ea35DigitalInput11.NamePtr.Str;
        }

        private SetValueCode SetDigitalInput11Name(string value)
        {
            Ea35DigitalInput11.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea35DigitalInput11.NamePtr);
            return SetValueCode.Ok;
        }

        private string GetMaxHumidity()
        {
            // "F2" always gives two decimals, for example 45.5 becomes "45.50". The separator
            // comes from StringMgr.TheNumberFormat.
            return _maxHumidity.ToString("F2", StringMgr.TheNumberFormat);
        }

        private SetValueCode SetMaxHumidity(string value)
        {
            // The value is parsed with bounds 0 and 100, and Ok is returned whatever the parse
            // reports.
            SomeFunctions.TryParseAndWriteFloat(value, ref _maxHumidity, 0.0f, 100.0f);
            return SetValueCode.Ok;
        }

        private string GetMinHumidity()
        {
            return _minHumidity.ToString("F2", StringMgr.TheNumberFormat);
        }

        private SetValueCode SetMinHumidity(string value)
        {
            SomeFunctions.TryParseAndWriteFloat(value, ref _minHumidity, 0.0f, 100.0f);
            return SetValueCode.Ok;
        }

        private String GetTableEventMaxLengthByRectifier()
        {
            return MyDcSystem.TableEventMaxLengthByRectifier.ToString(StringMgr.TheCultureInfo);
        }

        private SetValueCode SetTableEventMaxLengthByRectifier(String value)
        {
            // The length is bounded to 10 and 1000.
            SomeFunctions.TryParseAndWriteUInt(value, ref MyDcSystem.TableEventMaxLengthByRectifier, 10, 1000);
            // CleanRectifierEvents runs right after the write, even when the parse did not change
            // the value, so stored rectifier events are trimmed to the current maximum at once.
            MyDcSystem.CleanRectifierEvents(); // apply change immediately
            return SetValueCode.Ok;
        }

        /// <summary>
        /// Cmd Backtofloat
        /// </summary>
        private SetValueCode CmdCommandStopCharging(string aArg)
        {
            // Starting and stopping charging both forward to CmdBackToFloat or CmdStartBoost only
            // after the ApplicationOk gate, and they report CommandExecuted without checking any
            // result.
            if (!ApplicationOk) return SetValueCode.CommandCanceled;
            CmdBackToFloat();
            return SetValueCode.CommandExecuted;
        }

        private SetValueCode CmdCommandStartCharging(string aArg)
        {
            if (!ApplicationOk) return SetValueCode.CommandCanceled;
            CmdStartBoost();
            return SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// The new modifier hides a base-class member with the same signature. A call made through
        /// a ProxyDcSystemRect reference reaches the base version, not this one.
        /// </summary>
        private new SetValueCode CmdCommandForceLvdOpen(string aArg)
        {
            if (!ApplicationOk) return SetValueCode.CommandCanceled;
            // The flag is set before the Major information event is logged, and the cancel handler
            // below mirrors this by clearing the flag and logging the canceled event.
            MyBattery.ForceOpenLvd = true;
            DCsyst.AddEvent(ElementEvent.NewInformation(CStrDcSys.ManualLvdOpenRequest, CStrGeneric.LowVoltageDisconnect, null, SomeEnum.SeverityType.Major));
            return SetValueCode.CommandExecuted;
        }

        private new SetValueCode CmdCommandForceLvdOpenCancel(string aArg)
        {
            if(!ApplicationOk) return SetValueCode.CommandCanceled;
            MyBattery.ForceOpenLvd = false;
            DCsyst.AddEvent(ElementEvent.NewInformation(CStrDcSys.ManualLvdOpenRequestCanceled, CStrGeneric.LowVoltageDisconnect, null, SomeEnum.SeverityType.Major));
            return SetValueCode.CommandExecuted;
        }


        /// <summary>
        /// Each of these three handlers forwards to a same-named or similar parameterless command,
        /// and the string argument is ignored.
        /// </summary>
        private SetValueCode CmdCorrectIbatOffset(string aArg)
        {
            if (!ApplicationOk) return SetValueCode.CommandCanceled;
            CmdCorrectIbatOffset();
            return SetValueCode.CommandExecuted;
        }

        private SetValueCode CmdResetBatCurrentIntegration(string aArg)
        {
            if (!ApplicationOk) return SetValueCode.CommandCanceled;
            CmdResetBatCurrentIntegration();
            return SetValueCode.CommandExecuted;
        }

        private new SetValueCode CmdResetLastBatteryTestState(string aArg)
        {
            if (!ApplicationOk) return SetValueCode.CommandCanceled;
            CmdResetLastBatTestState();
            return SetValueCode.CommandExecuted;
        }

        private SetValueCode CmdCommandSaveConfig(string aArg)
        {
            // Gives three outcomes: CommandCanceled when the application is not ok,
            // CommandExecuted when CmdSaveConfig returns true, and CommandError otherwise.
            return !ApplicationOk ? SetValueCode.CommandCanceled : (CmdSaveConfig() ? SetValueCode.CommandExecuted : SetValueCode.CommandError);
        }


        private SetValueCode SetSpecificId(string value)
        {
            try
            {
                if (!ApplicationOk) return SetValueCode.CommandCanceled;
                UInt32 v = 0;
                // Checked before parsing, so a missing master node returns CommandCanceled even
                // for an invalid value.
                if (MyNodeMcuMaster == null) return SetValueCode.CommandCanceled;
                // The accepted range is bounded to 0 and 100. Text outside it returns BadArgument
                // and nothing is written to the node.
                if (SomeFunctions.TryParseAndWriteUInt(value, ref v, 0, 100))
                {
                    // The factory access write comes first, then the specific id write, then the
                    // config save, and finally the reboot flag is set. An exception at any of
                    // these steps is caught below and reported as BadArgument, so earlier writes
                    // may already have happened.
                    MyNodeMcuMaster.CoSetFactoryAccess.Write(0x1234);
                    MyNodeMcuMaster.CoConfSoftSpecificId.Write(v);
                    CmdSaveConfig();
                    CompasGlobals.RebootMgr.MustReboot = true;
                    return SetValueCode.CommandExecuted;
                }
                else
                    return SetValueCode.BadArgument;
            }
            catch
            {
                return SetValueCode.BadArgument;
            }
        }

        private UInt32 GetSpecificId()
        {
            // Returns 0 when no master node exists, so a 0 result cannot tell a missing node from
            // a stored id of 0.
            return (MyNodeMcuMaster == null) ? 0 : MyNodeMcuMaster.CoConfSoftSpecificId.Value;
        }


        private SetValueCode SetCounterDig4(string value)
        {
            if (!ApplicationOk) return SetValueCode.CommandCanceled;
            try
            {
                // UInt32.Parse uses the current culture and throws on empty, non-numeric, negative
                // or too-large text such as "4294967296". The catch turns any of these into
                // BadArgument. Unlike SetSpecificId, this path does not check MyNodeMcuMaster for
                // null.
                UInt32 v = UInt32.Parse(value);
                CmdSetCounterDig4(v);
                return SetValueCode.CommandExecuted;
            }
            catch
            {

            }
            return SetValueCode.BadArgument;

        }

        private UInt32 GetCounterDig4()
        {
            return (MyNodeMcuMaster == null) ? 0 : MyNodeMcuMaster.CoCounterDig4.Value; ;
        }

        /// <summary>
        /// Set the counter.
        /// </summary>
        private SetValueCode SetGlobalCounter1(string value)
        {
            try
            {
                if (!ApplicationOk) return SetValueCode.CommandCanceled;
                UInt32 v = 0;
                // The four global counter setters share this sequence. Values are bounded to 0 and
                // 60*60 (3600), and out-of-range text gives InvalidData.
                if (!SomeFunctions.TryParseAndWriteUInt(value, ref v, 0, 60 * 60)) return SetValueCode.InvalidData;
                // A missing master node also gives InvalidData, but only after the parse. Success
                // returns CommandExecuting rather than CommandExecuted.
                if (MyNodeMcuMaster != null) { CounterRelayPulse1 = v; return SetValueCode.CommandExecuting; }
                return SetValueCode.InvalidData;
            }
            catch
            {
            }
            return SetValueCode.BadArgument;
        }

        private SetValueCode SetGlobalCounter2(string value)
        {
            try
            {
                if (!ApplicationOk) return SetValueCode.CommandCanceled;
                uint v = 0;
                if (!SomeFunctions.TryParseAndWriteUInt(value, ref v, 0, 60 * 60)) return SetValueCode.InvalidData;
                if (MyNodeMcuMaster != null) { CounterRelayPulse2 = v; return SetValueCode.CommandExecuting; }
                return SetValueCode.InvalidData;
            }
            catch { }
            return SetValueCode.BadArgument;
        }

        private SetValueCode SetGlobalCounter3(string value)
        {
            try
            {
                if (!ApplicationOk) return SetValueCode.CommandCanceled;
                UInt32 v = 0;
                if (!SomeFunctions.TryParseAndWriteUInt(value, ref v, 0, 60 * 60))
                {
                    return SetValueCode.InvalidData;
                }

                if (MyNodeMcuMaster != null)
                {
                    CounterRelayPulse3 = v;
                    return SetValueCode.CommandExecuting;
                }
                return SetValueCode.InvalidData;
            }
            catch
            {

            }
            return SetValueCode.BadArgument;
        }

        private SetValueCode SetGlobalCounter4(string value)
        {
            try
            {
                if (!ApplicationOk) return SetValueCode.CommandCanceled;
                UInt32 v = 0;
                if (!SomeFunctions.TryParseAndWriteUInt(value, ref v, 0, 60 * 60))
                {
                    return SetValueCode.InvalidData;
                }
                if (MyNodeMcuMaster != null)
                {
                    CounterRelayPulse4 = v;
                    return SetValueCode.CommandExecuting;
                }
                return SetValueCode.InvalidData;
            }
            catch
            {
            }
            return SetValueCode.BadArgument;
        }

        private SetValueCode SetManagementMultiStringDctrl(String value)
        {
            try
            {
                // This setter has no ApplicationOk gate. Only a missing master node cancels it.
                if (MyNodeMcuMaster == null) return SetValueCode.CommandCanceled;

                Boolean v = false;

                // The text must parse as a boolean through TryParseAndWriteBoolean. Otherwise
                // BadArgument is returned and the node is left unchanged.
                if (SomeFunctions.TryParseAndWriteBoolean(value, ref v))
                {
                    MyNodeMcuMaster.EnableMultipleStringMgmt(v);

                    return SetValueCode.Ok;
                }

                return SetValueCode.BadArgument;
            }
            catch
            {
                return SetValueCode.BadArgument;
            }
        }

        private Boolean GetManagementMultiStringDctrl()
        {
            // Reports enabled only when the node's status value is exactly 255. Any other value,
            // or a missing node, reads as false.
            return (MyNodeMcuMaster != null) && (MyNodeMcuMaster.CoOpNetMultipleStringManagementStatus.Value == 255);
        }



        #region Alarms
        private Boolean GetAlarmMaxTemp()
        {
            // Several alarm getters read a fixed position of _alarmVector through AlarmVector. The
            // index passed is the only difference between them.
            return AlarmVector(5, _alarmVector);
        }

        private bool GetAlarmMainsAbsent()
        {
            // Absent and failed are kept apart by the active count. For example, 0 active with 3
            // AC-failed gives absent only, while 2 active with 1 AC-failed gives failed only.
            return (NumberRectActive.Value == 0 && NumberRectAcFail.Value != 0);
        }

        private bool GetAlarmMainsFailed()
        {
            return (NumberRectAcFail.Value > 0 && NumberRectActive.Value != 0);
        }

        private bool GetAlarmMainsLow()
        {
            // For these three MCU models the alarm is computed here from phase voltages. Every
            // other model takes position 8 of _alarmVector.
            if (McuModel == CompatibleProducts.Mcu30110M6 || McuModel == CompatibleProducts.Mcu3096 || McuModel == CompatibleProducts.Mcu3048M6)
            {
                float phaseLowLimit = Phase123LowLimit.Value;
                if (Ea08MainsLow.IsOn)
                {
                    // Hysteresis keeps the alarm latched. For example, with a limit of 200 and
                    // hysteresis of 10, a raised alarm (Ea08MainsLow on) uses 210, so a phase at
                    // 205 keeps it on until the phase rises to 210.
                    phaseLowLimit += Phase123Hysteresis.Value;
                }
                // A reading within 0.1 of -1 is ignored, so such a phase never counts as low.
                bool phase1low = ((Phase1Voltage.Value < phaseLowLimit) && ((Math.Abs(Phase1Voltage.Value - (-1f))) > 0.1f));
                bool phase2low = ((Phase2Voltage.Value < phaseLowLimit) && ((Math.Abs(Phase2Voltage.Value - (-1f))) > 0.1f));
                bool phase3low = ((Phase3Voltage.Value < phaseLowLimit) && ((Math.Abs(Phase3Voltage.Value - (-1f))) > 0.1f));
                // The alarm is true when any of the three phases is low.
                if (!phase1low && ! phase2low)
                {
                    return phase3low;
                }
                return true;
            }
            else
                return AlarmVector(8, _alarmVector);
        }

        private bool GetAlarmMainsHigh()
        {
            // Computed from phase voltages only for the same three MCU models. Every other model
            // always reports false.
            if (McuModel == CompatibleProducts.Mcu30110M6 || McuModel == CompatibleProducts.Mcu3096 || McuModel == CompatibleProducts.Mcu3048M6)
            {
                float phaseHighLimit = Phase123HighLimit.Value;
                if (Ea09MainsHigh.IsOn)
                {
                    // The mirror of the low case: with a limit of 260 and hysteresis of 10, a
                    // raised alarm uses 250, so a phase at 255 keeps it on.
                    phaseHighLimit -= Phase123Hysteresis.Value;
                }
                bool phase1low = ((Phase1Voltage.Value > phaseHighLimit) && ((Math.Abs(Phase1Voltage.Value - (-1f))) > 0.1f));
                bool phase2low = ((Phase2Voltage.Value > phaseHighLimit) && ((Math.Abs(Phase2Voltage.Value - (-1f))) > 0.1f));
                bool phase3low = ((Phase3Voltage.Value > phaseHighLimit) && ((Math.Abs(Phase3Voltage.Value - (-1f))) > 0.1f));
                if (!phase1low && !phase2low)
                {
                    return phase3low;
                }
                return true;
            }
            else
                return false;
            ;
        }

        private bool GetAlarmAllRectsAbsent()
        {
            // True when fewer rectifiers are present than ConfMinimalNumberOfRectifiers. For
            // example, a minimum of 2 with 1 present raises it, and a minimum of 0 never does.
            return NumberRectPresent.Value < ConfMinimalNumberOfRectifiers;
        }

        private Boolean GetAlarmBatteriesNotCharged()
        {
            // A null DcSysConfiguration falls through to the current-test branch.
            if (DcSysConfiguration != null && DcSysConfiguration.MyConfigTestBat.TestType.Value == ZalmeMex.Models.ConfigTestBat.BatteryTestType.Time)
            {
                // TIME

                if (((MyBatteryTestState.Value != SomeEnum.BatteryTestState.FailedTimeout) &&
                     (MyBatteryTestState.Value != SomeEnum.BatteryTestState.FailedCanceledUser) &&
                     (MyBatteryTestState.Value != SomeEnum.BatteryTestState.Success) &&
                     (MyBatteryTestState.Value != SomeEnum.BatteryTestState.OnGoing) &&
                     (MyBatteryTestState.Value != SomeEnum.BatteryTestState.NeverTested))
                     ||
                     (_proxyOptions.SupportMultipleString &&
                      (MyBatteryTestState2.Value != SomeEnum.BatteryTestState.FailedTimeout) &&
                     (MyBatteryTestState2.Value != SomeEnum.BatteryTestState.FailedCanceledUser) &&
                     (MyBatteryTestState2.Value != SomeEnum.BatteryTestState.Success) &&
                     (MyBatteryTestState2.Value != SomeEnum.BatteryTestState.OnGoing) &&
                     (MyBatteryTestState2.Value != SomeEnum.BatteryTestState.NeverTested))

                    )
                    return true;
                else
                    return false;
            }
            else
            {
                // CURRENT
                return (MyBatteryTestState.Value != SomeEnum.BatteryTestState.FailedCanceledUser) &&
                       (MyBatteryTestState.Value != SomeEnum.BatteryTestState.Success) &&
                       (MyBatteryTestState.Value != SomeEnum.BatteryTestState.OnGoing) &&
                       (!(MyBatteryTestState.Value == SomeEnum.BatteryTestState.NeverTested));
            }
        }

        private bool GetAlarmMinHumidity()
        {
            return AlarmVector(14, _alarmVector);
        }

        private bool GetAlarmMaxHumidity()
        {
            return AlarmVector(18, _alarmVector);
        }

        private bool GetAlarmMinTemp()
        {
            return AlarmVector(19, _alarmVector);
        }

        private bool GetAlarmBatteryHighTemp()
        {
            // Either the alarm vector bit or a battery temperature above 300 raises this alarm.
            return AlarmVector(20, _alarmVector) || MyBattery.Temperature.Value > 300f;
        }


        private bool GetAlarmDigitalInput1()
        {
            return AlarmVector(25, _alarmVector);

        }
        private bool GetAlarmDigitalInput2()
        {
            return AlarmVector(26, _alarmVector);
        }
        private bool GetAlarmDigitalInput3()
        {
            return AlarmVector(27, _alarmVector);
        }
        private bool GetAlarmDigitalInput4()
        {
            return AlarmVector(28, _alarmVector);
        }
        private bool GetAlarmDigitalInput5()
        {
            return AlarmVector(29, _alarmVector);
        }
        private bool GetAlarmDigitalInput6()
        {
            return AlarmVector(30, _alarmVector);
        }
        private bool GetAlarmDigitalInput7()
        {
            return AlarmVector(31, _alarmVector);
        }
        private bool GetAlarmDigitalInput8()
        {
            return AlarmVector(32, _alarmVector);
        }
        private bool GetAlarmDigitalInput9()
        {
            // Inputs 9 and 10 are computed from the master node's live Dig09 and Dig10 rather than
            // from _alarmVector. The alarm is on when the reading differs from the normally-closed
            // flag, and off when no master node exists.
            return (MyNodeMcuMaster != null) && (MyNodeMcuMaster.Dig09 != _input9IsNC.Value);
        }
        private bool GetAlarmDigitalInput10()
        {
            return (MyNodeMcuMaster != null) && (MyNodeMcuMaster.Dig10 != _input10IsNC.Value);
        }

        #endregion


    }
}
