/*
 * Runs the slow periodic refresh of a DC system proxy. When the proxy is in MCU mode and the
 * master MCU node is missing or unavailable, it marks the system absent and stops there. Otherwise
 * it runs a fixed sequence of steps: heartbeats, rectifier and mode updates, reading MCU values,
 * tracking battery test state, measurements, AC phases, relays, LVD control and slave relays.
 * Fields such as _myDcMode, the battery test states, CronManaged and _lvdWillBeDisconnected keep
 * their values between calls, so several steps act once on a change and then hold. Order matters:
 * values read early, such as _minutesSinceLastAcFailEnd, are used by later steps in the same call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.CanOpen;
using ZalmeMex.Elements ;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.TimeLib;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Entry;
using ZalmeMex.Models ;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy {
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCar : ProxyDcSystem {

        #region Functions for slow access to data.
        //--------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void RefreshSlow() {

            // In MCU mode the system counts as present only while the master node exists and is
            // available. Otherwise Present is cleared and the rest of the refresh is skipped, so
            // no later step touches the master node.
            if (ProxyOptions.ModeWithMcu) {
                if (MyNodeMcuMaster == null || !MyNodeMcuMaster.IsAvailable) {
                    MyDcSystem.Present = false;
                    return;
                }
            }
            MyDcSystem.Present = true;

            SendHeartBeats();
            UpdateRectifierPresence();

            ManagerElectronicLvdIfAny();
            CheckForDcModeChange();
            UpdateRectifierNumbers();

            // MCU-only block: copies the previous DC mode and the alarm vector from the master's
            // object entries into fields, so later steps and other members can read them without
            // another bus access.
            if (ProxyOptions.ModeWithMcu) {
                this._myPreviousDcMode = (DCMode)MyNodeMcuMaster.CoPreviousDcMode.Value;
                this._alarmVector = (uint)MyNodeMcuMaster.CoAlarmStateVector.Value;

                // For MCU300Vdc the minutes since the last mains-failure start and end come from
                // local tick stamps, dividing a tick difference by 60000. For example, a
                // difference of 185000 gives 3, because the integer division truncates. Other
                // models read both counters from the master.
                if (McuModel == PellaNors.MCU300Vdc) {
                    this._minutesSinceLastAcFailBegin = (uint)(CompasStaticVars.CachedTickCount - this._tickstampLastMainsFailStart)/60000;
                    this._minutesSinceLastAcFailEnd = (uint)(CompasStaticVars.CachedTickCount - this._tickstampLastMainsFailEnd)/60000;

                } else {
                    _minutesSinceLastAcFailBegin = MyNodeMcuMaster.CoMinutesSinceLastAcFailBegin.Value;
                    _minutesSinceLastAcFailEnd = MyNodeMcuMaster.CoMinutesSinceLastAcFailEnd.Value;
                }




                // The wait is renewed before the recompute, so this runs about once per 10-second
                // window. The 1900 start date is what UpdateCurrentIntegrationInfo receives on
                // this path.
                if (this._waitTimeoutBatteryIntegration.TimeIsUp) {
                    ResetWaitTimeoutBatteryIntegration();
                    DateTime invalidStartTimeDiscardTempBari = new DateTime(1900, 1, 1); // discard temp BATtery current ANalyser value if time-outed
                    UpdateCurrentIntegrationInfo(invalidStartTimeDiscardTempBari);
                }

                // After test mode ends, the result is decoded only once the master's test-state
                // entry is valid. Until then a refresh is requested and the check repeats on the
                // next call.
                if (this._hasJustExitedBattTestMode) {

                    if ((MyNodeMcuMaster != null) && MyNodeMcuMaster.CoBatteryTestState.Valid) {

                        BatteryTestState batTestState1or1and2or3or4 = SomeEnum.BatteryTestState.NeverTested;
                        // The low nibble holds string 1 and the high nibble holds string 2. For
                        // example, a raw value of 0x32 gives 2 for string 1 and 3 for string 2. If
                        // neither option matches, the event reports NeverTested and no stored
                        // state changes.
                        if (lastBatTestOptions == BatTestOptions.BatAll || lastBatTestOptions == BatTestOptions.Bat1) {
                            batTestState1or1and2or3or4 = GetBatTestResultWithFailedFiltered((BatteryTestState)(this.MyNodeMcuMaster.CoBatteryTestState.Value & 0xf));
                            _myBatteryTestState = batTestState1or1and2or3or4;
                        } else if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt && lastBatTestOptions == BatTestOptions.Bat2) {
                            batTestState1or1and2or3or4 = GetBatTestResultWithFailedFiltered((BatteryTestState)((this.MyNodeMcuMaster.CoBatteryTestState.Value & 0xf0) >> 4));
                            _myBatteryTestState2 = batTestState1or1and2or3or4;
                        }

                        IStrPtr extra = StrPtr.NewCheckForParams(ExtraInfos(new List<uint>() {73,74,75,76}));
                        // The event and the clearing of the exit flag happen together, so each
                        // exit from test mode produces exactly one result event.
                        MyDcSystem.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr.Event.BatteryTestResult, StrPtr.New(SomeEnum.BatteryTestStateToString(batTestState1or1and2or3or4)), extra), CStr.DcSyst.BatteryTest, null, SeverityType.None, EventType.Information));
                        _hasJustExitedBattTestMode = false;
                    } else if (MyNodeMcuMaster != null) {
                        MyNodeMcuMaster.CoBatteryTestState.AskRefresh();
                    }

                } else {
                    // While the mode is BatteryTest, the string chosen by the last test option is
                    // shown as OnGoing. Outside test mode, with no pending exit flag, a leftover
                    // OnGoing becomes FailedCanceled. String 2 is handled only when string 1 is
                    // not OnGoing, so at most one string changes per call.
                    if (_myDcMode == DCMode.BatteryTest) {
                        if (lastBatTestOptions == BatTestOptions.BatAll || lastBatTestOptions == BatTestOptions.Bat1) {
                            _myBatteryTestState = SomeEnum.BatteryTestState.OnGoing;
                        } else if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt && lastBatTestOptions == BatTestOptions.Bat2) {
                            _myBatteryTestState2 = SomeEnum.BatteryTestState.OnGoing;
                        }
                    } else {
                        if (_myBatteryTestState == SomeEnum.BatteryTestState.OnGoing) {
                            _myBatteryTestState = SomeEnum.BatteryTestState.FailedCanceled;

                        } else {
                            if (_myBatteryTestState2 == SomeEnum.BatteryTestState.OnGoing) {
                                _myBatteryTestState2 = SomeEnum.BatteryTestState.FailedCanceled;
                            }

                        }
                    }
                }
            }

            // Everything from here runs in every present state, with or without an MCU.
            this.UpdateMeasurements();

            this.ManageRectifiersIfNoMcu();
            this.UpdateAcPhaseInfo();
            this.UpdateSumOfCurPow();

            this.CheckLvdState();

            this.UpdateRelaysOnMcuMaster();
            this.ManageRemoteOff();
            this.CheckCurrentLimitationOnOtherShunts();
            this.CheckForCronBatteryTest();

            this.SynchronizeConfigWithMCUMaster();
            this.ManageLvd();
            this.SynchronizeMcuSlaveRelays();


            // Without an MCU and in full-CAN mode, the bus-voltage frame is sent on every slow
            // refresh, except for the DcSystem6X1500W24V model.
            if (!ProxyOptions.ModeWithMcu && ProxyOptions.ModeFullCan) {
                if (!(_sysModel == DcSystemModel.DcSystem6X1500W24V))
                    SendTPdoBusVoltage();
            }


            if (this.NeedToDetectRectifierModel) {
                TryToUpdateRectifierModel();
            }

            // The discharge-ratio setting is disabled whenever the battery test is time-based and
            // re-enabled otherwise, on each call.
            if (_ecBatteryTestDischargeRatio != null) _ecBatteryTestDischargeRatio.Disabled = this._sysModel.MyConfigTestBat.TestType == BatteryTestType.Time;

            // The counter goes down by one per call only while both it and the timeout setting are
            // positive, so it stops at zero.
            if (this._counterApplicationOk > 0 && _applicationCounterTimeout.Value > 0) {
                this._counterApplicationOk--;
            }

            // The internal-OK check keeps running until _internalIsOk becomes true; after that it
            // is never re-evaluated.
            if (McuModel == PellaNors.MCU300Vdc && !_internalIsOk)
                ComputeCalnoraInternalOk();
        }
        #endregion

        /// <summary>
        /// The frame is sent only when the configured bus voltage lies within the configured min
        /// and max, both inclusive. Bytes 0 and 1 are the voltage times 100 as a UInt16 in
        /// BitConverter's machine byte order; for example, 53.5 V gives 5350, that is 0xE6 0x14 on
        /// a little-endian machine. Bytes 2 and 3 are the low bytes of the first and last rectifier
        /// node ids. Convert.ToUInt16 rounds, and it throws for values above 655.35 V.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SendTPdoBusVoltage() {
            if ((_sysModel.MyConfigVbus.Float25 >= _sysModel.MyConfigVbusMin.Float25) && (_sysModel.MyConfigVbus.Float25 <= _sysModel.MyConfigVbusMax.Float25)) {
                //Used by slave rectifiers
                byte[] f = BitConverter.GetBytes((UInt16)(Convert.ToUInt16(_sysModel.MyConfigVbus.Float25 * 100)));
                byte[] vecBytes = new byte[] {
                                f[0],
                                f[1],
                                BitConverter.GetBytes(MyDcSystem.FirstRectNodeId)[0],
                                BitConverter.GetBytes(MyDcSystem.LastRectNodeId)[0]
                                };
                // The 4-byte frame goes to the priority send queue of the first CANopen channel of
                // the first CAN channel, using identifier 1152.
                CompasMonitoringGlobals.CANChannels[0].CANOpenChannels[0].AddToPrioritySendMessageQueue(1152u, (byte)(vecBytes.Length), vecBytes);
            }

        }

        /// <summary>
        /// Works in two phases. The first call that passes every check stores a time stamp and
        /// returns without setting the flag. Once a stamp exists, later calls skip the checks and
        /// set _internalIsOk when more than 20000 ticks have passed since that stamp. A failed
        /// check returns before the stamp is stored, so the whole check repeats on the next call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ComputeCalnoraInternalOk() {
            if (_internalIsOkTimeStamp != 0) {
                if (CompasStaticVars.CachedTickCount - this._internalIsOkTimeStamp > 20000) {
                    CompasMonitoringGlobals.Debug.DebugStrings.AddString("Internal is OK");
                    this._internalIsOk = true;
                }
                return;
            }

            // Any polled entry outside the excluded indexes whose abort code is zero or below and
            // that is not valid or not written makes the check fail this cycle, and it is retried
            // on the next.
            foreach (OdEnt ent in this.MyNodeMcuMaster.EntriesGlobalDico.Values) {
                if (ent.RefreshTimeMs != 0) {
                    if (ent.IndexSubIndex != 0x20000A && ent.IndexSubIndex != 0x200111) {
                        if (ent.IndexSubIndex < 0x200401 || ent.IndexSubIndex > 0x200406) {
                            if (ent.IndexSubIndex < 0x202401 || ent.IndexSubIndex > 0x202406) {
                                if (ent.IndexSubIndex < 0x202401 || ent.IndexSubIndex > 0x202406) {
                                    if (ent.SdoAbortErrorCode <= 0 && (!ent.Valid || !ent.WriteSuccess)) {
                                        CompasMonitoringGlobals.Debug.DebugStrings.AddString("Internal Not OK :" + ent.IndexSubIndex.ToString("X6")+"\t (valid:"+ent.Valid +", WriteSucess:" +ent.WriteSuccess + ")"  );
                                        return;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            // Even when every entry passes, the check fails until all configuration is recorded as
            // saved in the MCU. No stamp is stored, so the 20000-tick delay starts only after both
            // conditions hold.
            if (!this._allConfigIsSavedInMcu) {
                CompasMonitoringGlobals.Debug.DebugStrings.AddString("Internal Not OK (Config not completely sync)");
                return;

            }

            CompasMonitoringGlobals.Debug.DebugStrings.AddString("Internal is OK, Alarm is on for 20 more seconds (security margin)");
            this._internalIsOkTimeStamp = CompasStaticVars.CachedTickCount;
        }

        /// <summary>
        /// In a time-based test, reaching the timeout is reported as Success. Every other result,
        /// including FailedTimeout in other test types, is passed through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private BatteryTestState GetBatTestResultWithFailedFiltered(BatteryTestState bat) {

            if ((this._sysModel.MyConfigTestBat.TestType == BatteryTestType.Time) && (bat == SomeEnum.BatteryTestState.FailedTimeout)) {
                return SomeEnum.BatteryTestState.Success;
            }

            return bat;
        }


        /// <summary>
        /// Replacing the wait object restarts the 10-second countdown from now.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResetWaitTimeoutBatteryIntegration() {
            this._waitTimeoutBatteryIntegration = new WaitForTicks(TimeSpan.FromSeconds(10));
        }



        /// <summary>
        /// NiMh batteries use the master's charge capacity and current integration. The integration
        /// is divided by 3600 to turn ampere-seconds into ampere-hours. The load is clamped to at
        /// least 1, which keeps the Peukert divisor at one or more.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateCurrentIntegrationInfo(DateTime startTime) {


            if (this._sysModel.MyBatteryType == DcSystemModel.BatteryType.NiMh) {
                this._batteryChargeCapacity = this.MyNodeMcuMaster.CoBatteryChargeCapacity.Value;
                this._actualBatteryCurrentIntegrationAh = this.MyNodeMcuMaster.CoActualBatteryCurrentIntegrationAs.Value / 3600;
                float ttCurrent = TheOutput.CurrentLoad;
                if (ttCurrent < 1) {
                    ttCurrent = 1;
                }

                // Autonomy in hours = (charge% × capacity / 100 − (1 − DoD / 100) × capacity) /
                // load^Peukert. For example, with floating-point values, capacity 100, charge 80,
                // DoD 50, load 10 and Peukert 1 give (80 − 50) / 10 = 3 h, stored as 180 minutes.
                // A negative result is stored as 0.
                double newAutonomy =
                    (this._batteryChargeCapacity *
                        this.GetTotalBatteryCapacity() / 100 -
                            (1 - this._sysModel.MyConfigBattery.MaxDepthOfDischarge / 100) *
                                this.GetTotalBatteryCapacity()) /
                                    Math.Pow(ttCurrent, this._sysModel.MyConfigBattery.PeukertNumber);

                if (newAutonomy < 0.0) {
                    this._calculatedMinutesAutonomy = 0;
                } else {
                    this._calculatedMinutesAutonomy = (float)newAutonomy * 60;
                }
                return;
            }


            // Other battery types use a local analyser over the battery-current record. It is
            // created on first use and reused afterwards. It is refreshed with the start time,
            // capacity, Peukert number, DoD and the minute equivalent of the seconds since the
            // record's last shift.
            if (this._tempEBatCurAnalyser == null) {
                this._tempEBatCurAnalyser = new ElementBatteryCurrentAnalyser(this._edBatteryCurrent.TheElementDataRecord, 10);
            }
            float sumSeconds = this._edBatteryCurrent.TheElementDataRecord.GetMinuteEquivalentOfLastSecondsSincLastShift();
            this._tempEBatCurAnalyser.Refresh(startTime, this.GetTotalBatteryCapacity(), this._sysModel.MyConfigBattery.PeukertNumber, this._sysModel.MyConfigBattery.MaxDepthOfDischarge, sumSeconds);
            CompasMonitoringGlobals.Debug.DebugStringsBattery.AddString(this._tempEBatCurAnalyser.GetSummary());
            // The analyser reports ampere-minutes, so dividing by 60 gives ampere-hours. The
            // remaining capacity and the autonomy at the present load are also taken from it.
            float ah = this._tempEBatCurAnalyser.DischargedAminutes;
            this._actualBatteryCurrentIntegrationAh = ah / 60;
            this._batteryChargeCapacity = this._tempEBatCurAnalyser.RemainingCapacity;
            this._calculatedMinutesAutonomy = this._tempEBatCurAnalyser.GetAutonomyInMinutesAt(this.TheOutput.CurrentLoad);

        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ManageRectifiersIfNoMcu() {
        }


        /// <summary>
        /// Each phase voltage has a source order. First comes the phase's expression, when it is
        /// non-empty and its evaluation does not throw. Next comes the AC input of the first
        /// rectifier with that phase number, in dictionary order. Failing both, the value is -1.
        /// Evaluation exceptions are discarded silently, which lets the rectifier fallback take
        /// over.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateAcPhaseInfo() {
            bool isPhase1Ok = false, isPhase2Ok = false, isPhase3Ok = false;
            if (this._evalAcPhase1Voltage.Expression != "") {
                try {
                    this._phase1Voltage.Value = this._evalAcPhase1Voltage.GetFloatFromEval();
                    isPhase1Ok = true;
                } catch {
                }
            }
            if (this._evalAcPhase2Voltage.Expression != "") {
                try {
                    this._phase2Voltage.Value = this._evalAcPhase2Voltage.GetFloatFromEval();
                    isPhase2Ok = true;
                } catch {
                }
            }
            if (this._evalAcPhase3Voltage.Expression != "") {
                try {
                    this._phase3Voltage.Value = this._evalAcPhase3Voltage.GetFloatFromEval();
                    isPhase3Ok = true;
                } catch {
                }
            }
            // Rectifiers with phase numbers other than 1 to 3 are ignored. Once a phase has a
            // value, later rectifiers on the same phase leave it alone.
            foreach (Rectifier rec in this.DicoOfRectifiers.Values) {
                switch (rec.ProxyRectifierCar.PhaseNumber) {
                    case 1:
                        if (!isPhase1Ok) {
                            this._phase1Voltage.Value = rec.ProxyRectifierCar.AcInputVoltage.Value;
                            isPhase1Ok = true;
                        }
                        break;
                    case 2:
                        if (!isPhase2Ok) {
                            this._phase2Voltage.Value = rec.ProxyRectifierCar.AcInputVoltage.Value;
                            isPhase2Ok = true;
                        }
                        break;
                    case 3:
                        if (!isPhase3Ok) {
                            this._phase3Voltage.Value = rec.ProxyRectifierCar.AcInputVoltage.Value;
                            isPhase3Ok = true;
                        }
                        break;
                    default: break;
                }
            }
            // -1 marks a phase that had neither a working expression nor a rectifier reporting it.
            if (!isPhase1Ok) {
                this._phase1Voltage.Value = -1;
            }
            if (!isPhase2Ok) {
                this._phase2Voltage.Value = -1;
            }
            if (!isPhase3Ok) {
                this._phase3Voltage.Value = -1;
            }
        }





        /// <summary>
        /// Starts from the system's relay vector and ORs in bits 0 to 3 from the four dry-alarm
        /// expressions, then sets the PLD command when a PLD exists. If an evaluation throws, it is
        /// logged and the remaining evaluations are skipped, but the pulse handling and the write
        /// below still run.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateRelaysOnMcuMaster() {

            this.RelayVector = this.MyDcSystem.GetRelayVector(4);
            if (ProxyOptions.NumberOfRelays > 0) {
                try {
                    if (RelayVector != 0) GC.KeepAlive(this.RelayVector);
                    if (this.EvalDryAlarm1.GetBoolFromEval()) {
                        this.RelayVector |= (1 << 0);
                    }
                    if (this.EvalDryAlarm2.GetBoolFromEval()) {
                        this.RelayVector |= (1 << 1);
                    }
                    if (this.EvalDryAlarm3.GetBoolFromEval()) {
                        this.RelayVector |= (1 << 2);
                    }
                    if (this.EvalDryAlarm4.GetBoolFromEval()) {
                        this.RelayVector |= (1 << 3);
                    }
                    if (ProxyOptions.HasPLD) {
                        if (this.EvalPld1.GetBoolFromEval()) {
                            this.MustCommandPld = true;
                        } else {
                            this.MustCommandPld = false;
                        }
                    }
                } catch (Exception x) {
                    CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(x);
                }

                // Each positive pulse counter inverts its bit and counts down by one, so that bit
                // is flipped for as many calls as the counter held. For example, with bit 0 set
                // and counter 2, bit 0 is sent cleared on two calls and then set again.
                if (this.CounterRelayPulse1 > 0) {
                    CounterRelayPulse1--;
                    this.RelayVector ^= (1 << 0);
                }
                if (this.CounterRelayPulse2 > 0) {
                    CounterRelayPulse2--;
                    this.RelayVector ^= (1 << 1);
                }
                if (this.CounterRelayPulse3 > 0) {
                    CounterRelayPulse3--;
                    this.RelayVector ^= (1 << 2);
                }
                if (this.CounterRelayPulse4 > 0) {
                    CounterRelayPulse4--;
                    this.RelayVector ^= (1 << 3);
                }

                CanOpenNode.CheckAndUpdateIfNecessary(this.RelayVector, this.MyNodeMcuMaster.CoVectorRelays);
            }
        }

        /// <summary>
        /// CronManaged latches once per scheduled minute, so the cancel event or the start command
        /// is issued only once while the schedule flag stays true. The latch is cleared once the
        /// flag is false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckForCronBatteryTest() {
            if (ProxyOptions.McuManageBattery) {
                if (this._sysModel.MyConfigTestBat.MustStartScheduledBatteryTestThisMinute) {
                    if (this._myDcMode != DCMode.Float) {
                        if (CronManaged == false) {
                            CompasMonitoringGlobals.Debug.DebugStrings.AddString("Scheduled Battery Test cannot start: Not in Float");
                            MyDcSystem.AddEvent(new ElementEvent(0, CStr.DcSyst.ScheduledBatteryTestCanceled, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SeverityType.None, EventType.Information));
                            CronManaged = true;
                        }
                        return;
                    }
                    // A test starts only in Float mode and only after at least
                    // OnlyAfterNoACfailMinutes since the last mains failure ended. That value was
                    // computed earlier in RefreshSlow.
                    if (_minutesSinceLastAcFailEnd < _sysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes) {
                        if (CronManaged == false) {
                            CompasMonitoringGlobals.Debug.DebugStrings.AddString("Scheduled Battery Test cannot start: Not in floating-mode for enough minutes");
                            MyDcSystem.AddEvent(new ElementEvent(0, CStr.DcSyst.ScheduledBatteryTestCanceled, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SeverityType.None, EventType.Information));
                            CronManaged = true;
                        }
                        return;
                    }
                    MyDcSystem.AddEvent(new ElementEvent(0, CStr.DcSyst.ScheduledBatteryTestIsStarting, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SeverityType.None, EventType.Information));
                    CompasMonitoringGlobals.Debug.DebugStrings.AddString("Scheduled Battery Test is starting");
                    this.CmdForceBattTest(BatTestOptions.BatAll);
                    CronManaged = true;
                } else {
                    CronManaged = false;
                }
            }
        }
        /// <summary>
        /// Two triggers exist. One is the bus voltage being too low: the Vbus entry is valid, the
        /// output is above 5 V and below the disconnect voltage, and there is no sense-failure
        /// alarm. The other, for MCU300Vdc only, is a mains failure while rescue-branch
        /// disconnection is allowed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ManageLvd() {
            if (!ProxyOptions.McuManageBattery) return;
            bool busVoltageToLowForLVD = false;
            bool lvdDischargeAuthorized = false;


            if (this.MyNodeMcuMaster.CoVbus.Valid && (this.TheOutput.Voltage > 5f) && (this.TheOutput.Voltage < this._sysModel.MyConfigVbus.LVDDisconnectVoltage)) {
                if (!(this.Ea05BusVoltageSenseFailure.IsOn)) {
                    busVoltageToLowForLVD = true;
                }
            }

            if (this.McuModel == PellaNors.MCU300Vdc) {
                if (this.Ea06MainsFailure.IsOn && _rescueBranchDisconnectionAllowed) lvdDischargeAuthorized = true;
            }

            if (busVoltageToLowForLVD || lvdDischargeAuthorized) {
                // The first triggered call only latches the state, logs an event, leaves any
                // battery test and saves events and records. It does not open the LVD, so the
                // earliest opening is on the next call. Which branch runs is fixed at latch time:
                // a delay timer created for low voltage stays in use even if the discharge trigger
                // appears later.
                if (!this._lvdWillBeDisconnected) {
                    this._lvdWillBeDisconnected = true;

                    if (lvdDischargeAuthorized) {
                        _lvdDisconnectTimer = null;
                        MyDcSystem.AddEvent(new ElementEvent(0, CStr.Specific.RescueBranchDisconnectionAllowed, CStr.Gen.System, null, SeverityType.Major, EventType.Information));
                    } else {
                        this._lvdDisconnectTimer = new WaitForTicks(new TimeSpan(0, 0, (int)this._sysModel.MyConfigVbus.LVDDisconnectDelaySeconds));
                        MyDcSystem.AddEvent(new ElementEvent(0, CStr.Event.DCSystemDying, CStr.Gen.System, null, SeverityType.Major, EventType.Information));
                    }

                    if (this._myDcMode == DCMode.BatteryTest) {
                        this.CmdBackToFloat();
                    }
                    CompasMonitoringGlobals.XMLGenerator.ForceEventsSaveSync(false);
                    CompasMonitoringGlobals.XMLGenerator.SaveRecords("",false);
                } else {
                    // A null timer means the discharge trigger latched, so the LVD opens at once.
                    // Otherwise it opens after the delay has expired, or immediately when the
                    // delay is 0; a delay of 30 s opens it on the first refresh after 30 s.
                    if (this._lvdDisconnectTimer == null) { //lvdDischargeAuthorized
                        this.TheBatteryVar.MustOpenLvd = true;

                    } else {
                        if (this._lvdDisconnectTimer.TimeIsUp || this._sysModel.MyConfigVbus.LVDDisconnectDelaySeconds == 0) {

                            this.TheBatteryVar.MustOpenLvd = true;

                        }
                    }
                }
            } else {
                // As soon as neither trigger holds, the latch, the timer and the open request are
                // all reset, so a new trigger starts the sequence again from the beginning.
                this._lvdWillBeDisconnected = false;
                this._lvdDisconnectTimer = null;
                this.TheBatteryVar.MustOpenLvd = false;
            }
        }

        /// <summary>
        /// For each slave, the same four dry-alarm expressions are evaluated again and weighted 1,
        /// 2, 4 and 8. Each evaluation has its own guard, so one failure leaves only its bit at 0.
        /// Unlike the master, no system relay vector or pulse counters are included.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SynchronizeMcuSlaveRelays() {
            if (!ProxyOptions.ModeWithMcu) return;

            foreach (NodeMcu m in this.MyNodesMcuSlave) {
                uint dryAlarmsVector = 0;

                try {
                    if (this.EvalDryAlarm1.GetBoolFromEval()) {
                        dryAlarmsVector = dryAlarmsVector + 1;
                    }
                } catch (Exception ex) {
                    CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                }
                try {
                    if (this.EvalDryAlarm2.GetBoolFromEval()) {
                        dryAlarmsVector = dryAlarmsVector + 2;
                    }
                } catch (Exception ex) {
                    CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                }
                try {
                    if (this.EvalDryAlarm3.GetBoolFromEval()) {
                        dryAlarmsVector = dryAlarmsVector + 4;
                    }
                } catch (Exception ex) {
                    CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                }

                try {
                    if (this.EvalDryAlarm4.GetBoolFromEval()) {
                        dryAlarmsVector = dryAlarmsVector + 8;
                    }
                } catch (Exception ex) {
                    CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                }
                CanOpenNode.CheckAndUpdateIfNecessary(dryAlarmsVector, m.CoVectorRelays);
                // The LVD lock command is written to a slave only when the result of EvalCmd1
                // differs from the slave's current MustOpenLvd.
                try {
                    bool cmd = this.EvalCmd1.GetBoolFromEval();

                    if (m.MustOpenLvd != cmd) { m.WriteLvdLockCommand(cmd, false, false); }
                } catch (Exception ex) {
                    CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                }


            }
        }
    }
}
