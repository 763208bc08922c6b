/*
 * Maintains a set of IO/battery board extensions keyed by board number and runs the slow-refresh
 * state machine that moves a DC system between ACFailure, Float, Equalize, BatteryTest and Safe.
 * RefreshSlowStandard reads alarms, bus voltage, battery current and the model configuration each
 * pass, then calls ChangeDcMode or ExitBatteryTestMode. ChangeDcMode stamps the end of the old
 * mode and the start of the new one, runs an optional hook and logs an event. Two optional
 * delegates let subclasses add regulation and mode-change work. InitVodDCStd registers
 * object-dictionary entries that expose live values and send writes to configuration elements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalmeMex.Collections;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Equipments;
using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen.Telletia;
using ZalmeMex.Elements;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// Extended features for ProxyDcSys for old 10W dc system equiped with IO and battery boards.
    /// </summary>
    public class ProxyDcSystemWithAdio : ProxyDcSystem
    {
        /// <summary>
        /// Delegate to do myself at the end of ChangeDcMode().
        /// </summary>
        protected delegate void OnChangeDcMode();

        /// <summary>
        /// We can initialize it from outer instance.
        /// </summary>
        public Dictionary<uint, NodeExtensionAdio10Mcu> MyUccNodesMcus;

        /// <summary>
        /// Delegate to do myself at the end of ChangeDcMode().
        /// </summary>
        protected OnChangeDcMode MyOnChangeDcMode;

        /// <summary>
        /// Delegate to do myself in slow refresh if some charging is enabled.
        /// </summary>
        protected RegulateVoltageAndCurrent MyRegulateVoltageAndCurrent;

        /// <summary>
        /// Delegate to do myself in slow refresh if some charging is enabled.
        /// </summary>
        protected delegate void RegulateVoltageAndCurrent();
        
        /// <summary>
        /// VodEntry configuration boost, automatically OnlyIfAcFail
        /// </summary>
        protected ElementConfig EcEqualizeAutomatic;

        /// <summary>
        /// VodEntry configuration boost, dcVOltage LOW
        /// </summary>
        protected ElementConfig EcEqualizeActivationLowVoltage;

        /// <summary>
        /// VodEntry configuration boost, dcVOltage HIGH
        /// </summary>
        protected ElementConfig EcEqualizeTerminationVoltage;

        /// <summary>
        /// VodEntry configuration boost, Flaot Current Threshold
        /// </summary>
        protected ElementConfig EcEqualizeTerminationCurrent;

        /// <summary>
        /// VodEntry configuration boost, Duration
        /// </summary>
        protected ElementConfig EcEqualizeTerminationTime;

        /// <summary>
        /// Ctr.
        /// </summary>
        /// <param name="dcsystem"></param>
        protected ProxyDcSystemWithAdio(DcSystem dcsystem)
            : base(dcsystem)
        {
            // Keys are zero-based board numbers. GetDcLinkableElements builds each board's display
            // name and numeric parameters from the key, and RefreshSlowStandard pushes the relay
            // vector only to the board stored under key 0.
            MyUccNodesMcus = new Dictionary<uint, NodeExtensionAdio10Mcu>();
        }

        /// <summary>
        /// Add an IO board, mark it proxy member and update it's dc alarm relays list with each detected IO board.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="nd"></param>
        /// <param name="isDpc"></param>
        public void AddOrUpdateNodeUcc(uint number, NodeExtensionAdio10Mcu nd, bool isDpc)
        {
            // A number already present is replaced, not rejected. The old board's elements are
            // unlinked before Remove because GetDcLinkableElements only finds boards that are
            // still in the dictionary; once the entry is removed it returns null and nothing could
            // be unlinked.
            if (MyUccNodesMcus.ContainsKey(number))
            {
                LinkableElements leToRemove = GetDcLinkableElements(number); // This is the element that we want to remove
                if(leToRemove!=null)
                    leToRemove.UnlinkWithEquipment(false);
                MyUccNodesMcus.Remove(number);
            }
            // After the removal above, this test always passes, so the supplied node is added on
            // every call.
            if (!MyUccNodesMcus.ContainsKey(number))
            {
                // The node is tied to this DC system and stored before its elements are fetched.
                // InitDpcFeatures runs only for DPC boards.
                nd.EquipmentSimpleLink = MyDcSystem;
                MyUccNodesMcus.Add(number, nd);
                if (isDpc)
                {
                    nd.InitDpcFeatures();
                }
                // This lookup only succeeds now that the node is in the dictionary. The resulting
                // elements are linked to the bound equipment, which mirrors the unlink done when a
                // board is replaced.
                LinkableElements newle=GetDcLinkableElements(number);
                if (newle != null)
                    newle.LinkWithEquipment(BindedEqu);
            }
        }

        /// <summary>
        /// Returns null for a number with no board. Otherwise the board supplies its elements, and
        /// every value passed to it comes from the zero-based number n. The name and first value
        /// use n+1, the next uses 30+10n, and the last three are all 50n+201; for n=0 that gives 1,
        /// 30, 201, and for n=2 it gives 3, 50, 301.
        /// </summary>
        private LinkableElements GetDcLinkableElements(uint adio10Number)
        {
            if (MyUccNodesMcus.ContainsKey(adio10Number))
            {
                // The name is formatted with the one-based board number, so board key 0 appears as
                // number 1.
                StrPtrWithParams name = StrPtrWithParams.New(CStrDcSys.AdioX, adio10Number + 1);
                return MyUccNodesMcus[adio10Number].GetLinkableElementsForDcSystem(MyDcSystem, adio10Number + 1, name, 30+10*(adio10Number), adio10Number * 50 + 201, adio10Number * 50 + 201, adio10Number * 50 + 201);
            }
            return null;
        }

        /// <summary>
        /// Set the current DcMode to the specified one. If dcmode is unchanged, do nothing.
        /// </summary>
        /// <param name="dcmode"></param>
        public void ChangeDcMode(SomeEnum.DCMode dcmode)
        {
            // Asking for the current mode is a no-op: no timestamps change, the hook does not run
            // and no event is logged. Every real transition runs in a fixed order: end-of-old-mode
            // work, the previous/current swap, start-of-new-mode work, the hook, then the event.
            if (dcmode == MyDcMode)
                return;
            // State is changing

            TickstampLastModeChange = TimeMgr.CachedTickCount;
            // These stamps mark each transition. The Equalize branch of RefreshSlowStandard
            // measures its elapsed minutes from TickstampLastModeChange, so it restarts at zero on
            // every mode change.
            TimeLastModeChange = TimeMgr.CachedNow;
            // do stuff that belong to the last DcMode ending
            switch (MyDcMode)
            {
                // The first switch still sees the mode being left, because MyDcMode is not
                // reassigned until after it.
                case SomeEnum.DCMode.ACFailure:
                    TickstampLastMainsFailEnd = TimeMgr.CachedTickCount;
                    TimeLastMainsFailEnd = TimeMgr.CachedNow;
                    break;
                case SomeEnum.DCMode.BatteryTest:
                    TickstampLastBatTestEnd = TimeMgr.CachedTickCount;
                    TimeLastBatTestEnd = TimeMgr.CachedNow;
                    // Leaving BatteryTest while the test is still OnGoing records it as
                    // FailedCanceled. MyDcMode is still BatteryTest at this point, so the guard in
                    // ExitBatteryTestMode passes. Passing false stops that method from calling
                    // back into ChangeDcMode.
                    if (MyBatteryTestState == SomeEnum.BatteryTestState.OnGoing)
                        ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedCanceled, false);
                    break;
                case SomeEnum.DCMode.Equalize:
                    ArmedThresholdLowVoltageForEqualize = false;    // I must not be armed any longer. If it is still Slow Refresh due to too low voltage, it will rearm rapidly.
                    // An ended equalize shows no time left. RefreshSlowStandard recomputes this
                    // value only while in Equalize.
                    EqualizeRemainingTime = 0.0f;
                    TickstampLastEqualizeEnd = TimeMgr.CachedTickCount;
                    TimeLastEqualizeEnd = TimeMgr.CachedNow;
                    break;
                default: break; // nothing
            }
            // set members for the next DC mode
            MyPreviousDcMode = MyDcMode;
            // The new mode is stored before the start actions and the hook, so the hook sees the
            // new MyDcMode and the old one in MyPreviousDcMode.
            MyDcMode = dcmode;
            // Do stuff at the beginning of the new dcmode
            switch (MyDcMode)
            {
                case SomeEnum.DCMode.ACFailure:
                    TickstampLastMainsFailStart = TimeMgr.CachedTickCount;
                    TimeLastMainsFailStart = TimeMgr.CachedNow;
                    break;
                case SomeEnum.DCMode.BatteryTest:
                    TickstampLastBatTestStart = TimeMgr.CachedTickCount;
                    TimeLastBatTestStart = TimeMgr.CachedNow;
                    // Reinit battery measurement members.
                    UpdateCurrentIntegrationInfo(TimeLastBatTestStart);     // Now I use two methods to calc autonomy. Odd?
                    // The outcome of the previous test is kept before the state is overwritten
                    // with OnGoing.
                    MyPreviousBatteryTestState = MyBatteryTestState;
                    MyBatteryTestState = SomeEnum.BatteryTestState.OnGoing;
                    // The last test's capacities are copied (by value) before this test's passes
                    // in RefreshSlowStandard overwrite them.
                    PreviousBatTestDischargedCapacity.Value = LastBatTestDischargedCapacity.Value;
                    PreviousBatTestDischargedCapacityAh.Value = LastBatTestDischargedCapacityAh.Value;
                    break;
                case SomeEnum.DCMode.Equalize:
                    // The current-threshold tracking is cleared so that each equalize cycle judges
                    // its termination current from scratch and not from a crossing recorded in an
                    // earlier cycle.
                    TickEquCrossedCurrentThresold = 0;
                    CrossedEqualizeCurrentThresold = false;
                    TickstampLastEqualizeStart = TimeMgr.CachedTickCount;
                    TimeLastEqualizeStart = TimeMgr.CachedNow;
                    break;
                default: break; // nothing
            }

            // The hook runs after both switches, once the new mode's start stamps are in place,
            // and before the event is logged.
            if (MyOnChangeDcMode != null)
                MyOnChangeDcMode();

            // put event
            MyDcSystem.AddEvent(new ElementEvent(0, new StrPtrEventName(CStrDcSys.DCModeChanged, SomeEnum.DCModeToString(MyDcMode)), CStrGeneral.System, null, SomeEnum.SeverityType.None, SomeEnum.EventType.Information));
        }

        
        /// <summary>
        /// Exit from battery test mode using the specified result state. If I'm not in BatteryTest DcMode, do nothing.
        /// 
        /// </summary>
        /// <param name="btstate"></param>
        /// <param name="decideToChangeOfMode">Some device layers will call this and then change Xxx by themselves.</param>
        public void ExitBatteryTestMode(SomeEnum.BatteryTestState btstate, bool decideToChangeOfMode)
        {
            // Outside BatteryTest the call does nothing: no state is written and no record is
            // saved.
            if (MyDcMode != SomeEnum.DCMode.BatteryTest)
                return;

            // The result is stored before any mode change. When ChangeDcMode then leaves
            // BatteryTest, its exit case sees a state other than OnGoing (for any result except
            // OnGoing) and does not cancel the test a second time.
            MyBatteryTestState = btstate;
            // With false, the mode stays BatteryTest and the caller changes it. ChangeDcMode's own
            // cancel path uses false to avoid recursion.
            if (decideToChangeOfMode)
                ChangeDcMode(SomeEnum.DCMode.Float);
            // The record runs from the start of the test. Errors in building or saving the record
            // are logged and swallowed, so the mode change stands either way.
            try
            {
                ElementBatteryDischargingRecord record = new ElementBatteryDischargingRecord(
                    EdBatteryCurrent.TheElementDataRecord,
                    EdBusVoltage.TheElementDataRecord,
                    EdTempBat.TheElementDataRecord,
                    TimeLastBatTestStart);
                // The final voltage is copied by value before it is overwritten; the capacities
                // were shifted when the test started.
                PreviousBatTestFinalVoltage.Value = LastBatTestFinalVoltage.Value;
                // The final voltage is the DC output voltage at the moment the test is exited.
                LastBatTestFinalVoltage.Value = MyDcOutput.Voltage;
                // The record is saved under the DC system Id, using the monitoring globals of the
                // bound equipment.
                record.SaveAsCsv(MyDcSystem.Id, BindedEqu.CompasMonitoringGlobals);
            }
            catch (Exception ex)
            {
                // The exception is logged and then dropped, so the caller carries on as if the
                // save had succeeded.
                CompasGlobals.Debug.DebugStringsExceptions.AddException(ex);
            }
        }// end of ExitBatteryTestMode()

        /// <summary>
        /// Refresh known or computed dc system members (on software view point) about external events.
        /// 
        /// </summary>
        public void RefreshSlowStandard()
        {
            // Refresh battery integration information if necesary
            if (WaitTimeoutBatteryIntegration.TimeIsUp)
            {
                // The timeout is rearmed before integrating, so integration runs at most once per
                // timeout period, however often this method is called.
                ResetWaitTimeoutBatteryIntegration();
                // During a test, current is integrated from the test start. In any other mode it
                // is integrated from a fixed early date set in the code.
                if (MyDcMode == SomeEnum.DCMode.BatteryTest)
                    UpdateCurrentIntegrationInfo(TimeLastBatTestStart);
                else
                {
                    DateTime dt = new DateTime(1900, 1, 1);
                    UpdateCurrentIntegrationInfo(dt);
                }
            }
            // Use dc state machine
            if (Ea06MainsFailure.IsOn && MyDcMode != SomeEnum.DCMode.ACFailure)
                ChangeDcMode(SomeEnum.DCMode.ACFailure);
            else if (MyDcMode == SomeEnum.DCMode.ACFailure)
            {
                // The mains-failure alarm takes priority over every other branch and forces
                // ACFailure from any mode. Inside ACFailure, the mode returns to Float once the
                // alarm clears. While the alarm stays on, the only work is arming equalize on low
                // voltage.
                if (!Ea06MainsFailure.IsOn)
                    ChangeDcMode(SomeEnum.DCMode.Float);
                else
                {
                    // Search Arm Equalize start even if disabled. I don't know how to set Enable then Disable and let it go on if already ON...
                    // so Maybe unexpected result, it doesn't matter, just don't enabled boost and you will see...
                    if (BusVoltageIsValid 
                        && DcSysModel.MyConfigBoost.EnableAutoEqualize 
                        && MyDcOutput.Voltage < DcSysModel.MyConfigBoost.ArmingLowVoltage 
                        && !ArmedThresholdLowVoltageForEqualize)
                    {
                        // The arm flag stays set until an Equalize mode ends, when ChangeDcMode
                        // clears it. The Float branch uses it: for example, with an arming voltage
                        // of 50.0 the flag is set at 48.0, and Equalize starts once the voltage is
                        // back in Float at or above the activation threshold.
                        ArmedThresholdLowVoltageForEqualize = true;
                        // The same message goes to both the regulation debug list and the general
                        // one.
                        CompasGlobals.Debug.DebugStringsRegulation.AddString("Triggered Low Voltage To Start Equalize");
                        CompasGlobals.Debug.DebugStrings.AddString("Triggered Low Voltage To Start Equalize");
                    }
                }
            }
            else if (MyDcMode == SomeEnum.DCMode.BatteryTest)
            {
                // The discharged share is 100 minus the remaining capacity; for example, a
                // remaining capacity of 70 gives 30. It is refreshed before the termination checks
                // below, because the success check reads it.
                LastBatTestDischargedCapacity.Value = 100.0f - BatteryRemainingCapacity;
                // The amp-hour figure is taken from the running integration, which
                // RefreshSlowStandard updates from the test start whenever the integration timeout
                // expires.
                LastBatTestDischargedCapacityAh.Value = ActualBatteryCurrentIntegrationAh;

                // Do charge regulation gestion, including arbitrage (e.g. I don't recieve enough current to prevent voltage down at bus.
                if (MyRegulateVoltageAndCurrent != null)
                    MyRegulateVoltageAndCurrent();

                // Check battery test termination
                if (TimeSinceLastModeChangeInSeconds > (DcSysModel.MyConfigTestBat.TimeOutInMinutes * 60))
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedTimeout, true);
                else if (MyDcOutput.Voltage < DcSysModel.MyConfigTestBat.EndVoltage)
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedVbusTooLow, true);
                else if (TimeSinceLastModeChangeInSeconds > 300 && MyBattery.Current > -DcSysModel.MyConfigTestBat.DischargeCurrentMin)
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedLoadTooLow, true);            // There is a lot of discussion about this one, this match with early 2011 specification
                else if (LastBatTestDischargedCapacity.Value >= DcSysModel.MyConfigTestBat.DischargeRatioCapacity)
                {
                    // The checks run in order and the first match ends the test: timeout
                    // (TimeOutInMinutes*60 seconds, so 120 minutes gives 7200 s), then bus below
                    // EndVoltage, then low load after 300 s, then success, then any rectifier in
                    // AC failure. Low load means the battery current is above minus
                    // DischargeCurrentMin; for example, with a minimum of 5, a current of -3 fails
                    // the test.
                    CompasGlobals.Debug.DebugStringsRegulation.AddString(string.Format("Batt Test Success: Discharged Bat Cap: {0}>={1}", LastBatTestDischargedCapacity, DcSysModel.MyConfigTestBat.DischargeRatioCapacity));
                    // Passing true makes ExitBatteryTestMode move the system to Float itself.
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.Success, true);
                }
                else if (NumberRectAcFail >= 1)
                    ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedACFailure, true);
                else // check if Equalize is to arm.
                    // Search Arm Equalize start even if disabled. I don't know how to set Enable then Disable and let it go on if already ON...
                    if (BusVoltageIsValid 
                        && DcSysModel.MyConfigBoost.EnableAutoEqualize 
                        && MyDcOutput.Voltage < DcSysModel.MyConfigBoost.ArmingLowVoltage 
                        && !ArmedThresholdLowVoltageForEqualize)
                    {
                        // This is the same arming as in the ACFailure branch, so a bus that falls
                        // low during a battery test also queues an equalize for when Float is
                        // reached.
                        ArmedThresholdLowVoltageForEqualize = true;
                        CompasGlobals.Debug.DebugStringsRegulation.AddString("Triggered Low Voltage To Start Equalize");
                        CompasGlobals.Debug.DebugStrings.AddString("Triggered Low Voltage To Start Equalize");
                    }
            }
            else if (MyDcMode == SomeEnum.DCMode.Float && !Ea05BusVoltageSenseFailure.IsOn)
            {
                // Float reaches this point only while the bus-voltage sense alarm is off. If the
                // bus voltage is not valid, Float stays Float and nothing runs this pass. If the
                // sense alarm is on, Float falls through to the Safe transition below.
                if (BusVoltageIsValid)
                {
                    // Regulation runs before any new cycle is chosen, so it always acts in the
                    // Float context on this pass.
                    if (MyRegulateVoltageAndCurrent != null)
                        MyRegulateVoltageAndCurrent();

                    // is an automatic cycle to be sarted?
                    if (DcSysModel.MyConfigBoost.EnableAutoEqualize && ArmedThresholdLowVoltageForEqualize && MyDcOutput.Voltage >= DcSysModel.MyConfigBoost.ActivationThresholdVoltage)
                    {
                        // At most one new cycle starts per pass, in this priority: armed automatic
                        // equalize, periodic equalize, periodic battery test, scheduled battery
                        // test. If periodic equalize is overdue but blocked by a recent AC
                        // failure, the battery-test checks are skipped on that pass as well.
                        CompasGlobals.Debug.DebugStrings.AddString("Starting Equalize Mode because Armed and over voltage Threshold");
                        ChangeDcMode(SomeEnum.DCMode.Equalize);
                    }
                    // is a periodic cycle to be sarted?
                    else if (DcSysModel.MyConfigBoost.EnablePeriodicEqualize && DaysSinceLastEqualiseEnd > DcSysModel.MyConfigBoost.PeriodicEqualizeIntervalInDays)
                    {
                        // Don't launch too short equalize (e.g. just after a battery test end)
                        if (MinutesSinceLastAcFailEnd > DcSysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes)
                        {
                            // Periodic equalize runs only once the last AC failure ended more than
                            // OnlyAfterNoACfailMinutes ago. Until then it is retried on each later
                            // pass.
                            CompasGlobals.Debug.DebugStrings.AddString("Starting Equalize Mode because periodic equalize enabled");
                            ChangeDcMode(SomeEnum.DCMode.Equalize);
                        }
                    }
                    // else check if a periodic battery test is to be started
                    else if (DcSysModel.MyConfigTestBat.DaysPeriod != 0 && DaysSinceLastBatteryTestEnd > DcSysModel.MyConfigTestBat.DaysPeriod)
                    {
                        // Don't launch too short battery test (e.g. just after a mains outage)
                        if (MinutesSinceLastAcFailEnd > DcSysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes)
                        {
                            // A DaysPeriod of 0 turns the periodic test off. With DaysPeriod 30
                            // and 31 days since the last test ended, the test starts as soon as
                            // the AC-failure delay has also passed.
                            CompasGlobals.Debug.DebugStrings.AddString("Periodic battery test");
                            ChangeDcMode(SomeEnum.DCMode.BatteryTest);
                        }
                    }
                    else if (DcSysModel.MyConfigTestBat.MustStartScheduledBatteryTestThisMinute)
                    {
                        if (MinutesSinceLastAcFailEnd > DcSysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes)
                        {
                            // A scheduled minute cannot start a second test within 2 minutes of
                            // the last test ending, for example after a test that failed at once.
                            if ((TimeMgr.CachedNow - TimeLastBatTestEnd).TotalMinutes > 2)
                            {
                                CompasGlobals.Debug.DebugStrings.AddString("Scheduled Battery Test is starting");
                                // The informational event is logged before the mode change, so it
                                // comes before the DCModeChanged event that ChangeDcMode adds.
                                MyDcSystem.AddEvent(new ElementEvent(0, CStrDcSys.ScheduledBatteryTestIsStarting, CStrEquipments.Battery, CStrDcSys.BatteryTest, SomeEnum.SeverityType.None, SomeEnum.EventType.Information));
                                ChangeDcMode(SomeEnum.DCMode.BatteryTest);
                            }
                        }
                    }
                }
            }
            else if (MyDcMode == SomeEnum.DCMode.Equalize)
            {
                // Do charge regulation gestion, including demux control end of process.
                if (MyRegulateVoltageAndCurrent != null)
                    MyRegulateVoltageAndCurrent();

                // Equalize is continued; is duration achieved?
                float ElapsedMinutes = (TimeMgr.CachedTickCount - TickstampLastModeChange) / 1000.0f / 60;
                // Elapsed minutes are the tick difference divided by 1000 and then by 60, so
                // 1,800,000 ticks is 30 minutes. With MinimalTimeInEqualize 60, TerminationTime
                // 480 and 30 minutes elapsed, minimalTime is 30 and terminationTime is 450.
                float minimalTime = DcSysModel.MyConfigBoost.MinimalTimeInEqualize - ElapsedMinutes;
                float terminationTime = DcSysModel.MyConfigBoost.TerminationTime - ElapsedMinutes;
                // By default the published remaining time is the time left to the fixed duration.
                // The current-termination path below can lower it.
                float signal = terminationTime;

                // A duration-based end needs both conditions. The minimal time must be strictly
                // past, so a TerminationTime shorter than MinimalTimeInEqualize still waits for
                // the minimal time.
                if (minimalTime < 0 && terminationTime <= 0)
                {
                    CompasGlobals.Debug.DebugStrings.AddString("Dc system Equalize mode ending because Duration achieved.");
                    ChangeDcMode(SomeEnum.DCMode.Float);
                }
                // Else, is current termination achieved?
                else if (minimalTime < 0 && DcSysModel.MyConfigBoost.EnableBatteryCurrentTerminatedEqualize)
                {
                    // Check if threshold has been crossed the first time
                    if (!CrossedEqualizeCurrentThresold && MyBattery.Current < DcSysModel.MyConfigBoost.TerminationCurrentThreshold)
                    {
                        // The first time the current drops below the threshold, the tick is
                        // recorded as the start of the below-threshold period. Later passes do not
                        // move it except through the reset below.
                        CrossedEqualizeCurrentThresold = true;
                        TickEquCrossedCurrentThresold = TimeMgr.CachedTickCount; // Record the date of first crossing so to apply MyConfigBoost.MinimalDurationOfCurrentBelowBoostTermination
                    }
                    // if crossed, analyze further
                    if (CrossedEqualizeCurrentThresold)
                    {
                        // Has current stayed enought time below terminationcurrent?
                        float ElapsedMinBelowTerminCurrent = (TimeMgr.CachedTickCount - TickEquCrossedCurrentThresold) / 1000.0f / 60;
                        // The result is the minutes still required below the threshold. For
                        // example, with TimeAfterTerminationCurrentThreshold 30 and 12 minutes
                        // elapsed, 18 remain.
                        float durationBelowTerminationCurrent = DcSysModel.MyConfigBoost.TimeAfterTerminationCurrentThreshold - ElapsedMinBelowTerminCurrent;
                        // During the first 5 minutes after crossing, a current back above the
                        // threshold restarts the count from now. After 5 minutes, a rise no longer
                        // resets it and the count keeps running.
                        if (ElapsedMinBelowTerminCurrent < 5 && MyBattery.Current > DcSysModel.MyConfigBoost.TerminationCurrentThreshold)
                            TickEquCrossedCurrentThresold = TimeMgr.CachedTickCount;    // we don't want glitch
                        else if (durationBelowTerminationCurrent <= 0)
                        {
                            CompasGlobals.Debug.DebugStrings.AddString("Dc system Equalize mode ending because Battery Current Terminated Threshold and duration");
                            ChangeDcMode(SomeEnum.DCMode.Float);
                        }
                        // The remaining time shown is the smaller of the two ways the cycle can
                        // end, so it reflects whichever termination is closer.
                        if (durationBelowTerminationCurrent < signal)
                            signal = durationBelowTerminationCurrent;
                    }
                }
                // The remaining time is written on every Equalize pass, including a pass that has
                // just called ChangeDcMode.
                EqualizeRemainingTime = signal;
                // Get back to not Safe
            }
            else if (MyDcMode == SomeEnum.DCMode.Safe && BusVoltageIsValid && !Ea05BusVoltageSenseFailure.IsOn)
            {
                // Safe returns to Float only once the bus voltage is valid and the sense alarm is
                // off. Otherwise it stays Safe, because the branch below excludes Safe.
                ChangeDcMode(SomeEnum.DCMode.Float);
            }
            // Or go to Safe
            else if (MyDcMode != SomeEnum.DCMode.Safe)
            {
                // This is reached by Float while the bus-voltage sense alarm is on, and by any
                // mode value that none of the branches above handles.
                ChangeDcMode(SomeEnum.DCMode.Safe);
            }

            // Refresh alarm Relay on all UccNodes
            if (MyUccNodesMcus.ContainsKey(0))
            {
                // The vector is recomputed on every pass and kept in RelayVector, which the 0x2006
                // entry also reads. Only the board under key 0 receives it.
                RelayVector = MyDcSystem.GetRelayVector(8);
                MyUccNodesMcus[0].DcAlarmRelay = RelayVector;
            }
        }// end of refreshslow Standard

        /// <summary>
        /// Try to get the relay (slot number) where the specified alarm id is attached (0=none).
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private uint TryGetRelay(uint a)
        {
            // An unknown alarm id returns 0, the same value as an alarm with no relay, so a reader
            // cannot tell the two apart.
            if (TableAlarm.Contains(a))
                return (uint)TableAlarm[a].RelayNumber;
            return 0;
        }

        /// <summary>
        /// Try to set the relay (slot number) where the specified alarm id is attached. 0 if no rely used.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="value"></param>
        private void TrySetRelay(uint a, int value)
        {
            // Writes outside 0 to 4 are ignored without error. A uint above int.MaxValue becomes
            // negative when cast to int by the caller and is rejected too; for example, writing 3
            // sets relay 3, while writing 7 changes nothing.
            if (TableAlarm.Contains(a) && value < 5 && value >= 0)
                TableAlarm[a].RelayNumber = value;
        }

        /// <summary>
        /// Try to return the output current of the specified rect Uid.
        /// </summary>
        /// <param name="rectId"></param>
        /// <returns></returns>
        private float TryGetRectifierCurrent(uint rectId)
        {
            // A missing id, a proxy that is not ProxyRectifierCordex, and any exception all give
            // 0, so a reading of 0 does not prove the rectifier is there and idle.
            try
            {
                if (DicoOfRectifiers.ContainsKey(rectId))
                {
                    // The 'as' cast gives null for any other proxy type, which leads to the 0
                    // result below.
                    ProxyRectifierCordex theRect = DicoOfRectifiers[rectId].Proxy as ProxyRectifierCordex;
                    if (theRect != null)
                        return theRect.OutputCurrent;
                }
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// INit Vod that are specifics of dc system with Adio and battery boards.
        /// </summary>
        protected void InitVodDCStd()
        {
            #region Dc values
            // Each VodEntry is given the list, an index, a subindex, a size-like count, a getter
            // and an optional setter. The new objects are not kept here, and entries with a null
            // setter get no write handler. The getters read live fields, so every read sees the
            // current value.
            new VodEntry(ListVodDcSystem, 0x2000, 1, 2, () => (uint)MyDcMode, null);

            new VodEntry(ListVodDcSystem, 0x2000, 2, 1, () => (uint)MyPreviousDcMode, null);

            new VodEntry(ListVodDcSystem, 0x2000, 4, 1, () => NumberRectPresent, null);
            new VodEntry(ListVodDcSystem, 0x2000, 5, 1, () => NumberRectAbsent, null);
            new VodEntry(ListVodDcSystem, 0x2000, 6, 1, () => NumberRectActive, null);
            new VodEntry(ListVodDcSystem, 0x2000, 7, 1, () => NumberRectRemoteOff, null);
            new VodEntry(ListVodDcSystem, 0x2000, 8, 1, () => NumberRectDcFail, null);
            new VodEntry(ListVodDcSystem, 0x2000, 9, 1, () => NumberRectOvt, null);
            new VodEntry(ListVodDcSystem, 0x2000, 10, 1, () => NumberRectAcFail, null);
            
            // Floats are turned into the raw uint by a SomeDelegates helper's SetDelegate.
            // Configuration setters below apply the matching GetDelegate to turn the written uint
            // back into a float.
            new VodEntry(ListVodDcSystem, 0x2001, 1, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(MyDcOutput.Voltage), null);
            new VodEntry(ListVodDcSystem, 0x2001, 5, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(MyDcOutput.Current), null);
            new VodEntry(ListVodDcSystem, 0x2001, 6, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(MyBattery.Current), null);
            new VodEntry(ListVodDcSystem, 0x2001, 7, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(MyBattery.Temperature), null );

            new VodEntry(ListVodDcSystem, 0x2002, 1, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(Phase1Voltage.Value), null );
            new VodEntry(ListVodDcSystem, 0x2002, 2, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(Phase2Voltage.Value), null );
            new VodEntry(ListVodDcSystem, 0x2002, 3, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(Phase3Voltage.Value), null );

            // Rectifier ids 1 to 6 map to subindexes 1 to 6. The current is multiplied by 10 and
            // truncated by the uint cast, so 12.34 becomes 123, and an absent rectifier reads as
            // 0.
            new VodEntry(ListVodDcSystem, 0x2004, 1, 2, () => (uint)(TryGetRectifierCurrent(1) * 10), null );
            new VodEntry(ListVodDcSystem, 0x2004, 2, 2, () => (uint)(TryGetRectifierCurrent(2) * 10), null );
            new VodEntry(ListVodDcSystem, 0x2004, 3, 2, () => (uint)(TryGetRectifierCurrent(3) * 10), null );
            new VodEntry(ListVodDcSystem, 0x2004, 4, 2, () => (uint)(TryGetRectifierCurrent(4) * 10), null );
            new VodEntry(ListVodDcSystem, 0x2004, 5, 2, () => (uint)(TryGetRectifierCurrent(5) * 10), null );
            new VodEntry(ListVodDcSystem, 0x2004, 6, 2, () => (uint)(TryGetRectifierCurrent(6) * 10), null );
                
            // RelayVector is only updated in RefreshSlowStandard, so this value can lag by up to
            // one slow-refresh pass.
            new VodEntry(ListVodDcSystem, 0x2006, 1, 1, () => RelayVector, null );

            // Reads come from the model configuration, but a write does not touch that field. It
            // decodes the raw value, formats it with StringMgr.TheNumberFormat and hands the
            // string to the matching ElementConfig.
            new VodEntry(ListVodDcSystem, 0x2021, 1, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.Float25), (uint val) => { EcDcBusVotageAt25.Set(SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2021, 2, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.ExtraLow), (uint val) => { EcDcBusVoltageExtraLow.Set(SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2021, 4, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.Low), (uint val) => { EcDcBusVoltageLow.Set(SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2021, 6, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.High), (uint val) => { EcDcBusVoltageHigh.Set(SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2021, 8, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.ExtraHigh), (uint val) => { EcDcBusVoltageExtraHigh.Set(SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            
            new VodEntry(ListVodDcSystem, 0x2022, 1, 2, () => SomeDelegates.OdIntDelegateIntFromSint16.SetDelegate(DcSysModel.MyConfigTempCompensation.Slope), (uint val) => { EcTemperatureCompensationSlope.Set(SomeDelegates.OdIntDelegateIntFromSint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });

            new VodEntry(ListVodDcSystem, 0x2023, 1, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(DcSysModel.MyConfigBattery.ChLim1), (uint val) => { EcBatteryChargeCurrentLimit.Set(SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            // The read reports the system's total battery capacity, while a write goes to the
            // battery string capacity configuration element.
            new VodEntry(ListVodDcSystem, 0x2023, 2, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(MyDcSystem.GetTotalBatteryCapacity()), (uint val) => { EcBatteryStringCapacity.Set(SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2023, 3, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(DcSysModel.MyConfigBattery.TempLow), (uint val) => { EcBatteryTemperatureLow.Set(SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2023, 4, 2, () => SomeDelegates.FloatFromSint16DivBy10.SetDelegate(DcSysModel.MyConfigBattery.TempHigh), (uint val) => { EcBatteryTemperatureHigh.Set(SomeDelegates.FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });

            // These five equalize entries are registered only when EcEqualizeAutomatic has been
            // assigned. The other equalize configuration elements used in the setters are not
            // checked on their own.
            if (EcEqualizeAutomatic != null)
            {
                new VodEntry(ListVodDcSystem, 0x2024, 1, 1, () => { return DcSysModel.MyConfigBoost.EnableAutoEqualize ? (uint)1 : (uint)0; }, (uint val) =>
                {
                    // Only 1 and 0 are accepted. Any other written value leaves the configuration
                    // unchanged.
                    if (val == 1)
                        EcEqualizeAutomatic.Set("True");
                    else if (val == 0)
                        EcEqualizeAutomatic.Set("False");
                });
                new VodEntry(ListVodDcSystem, 0x2024, 2, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigBoost.ArmingLowVoltage), (uint val) => { EcEqualizeActivationLowVoltage.Set(SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
                new VodEntry(ListVodDcSystem, 0x2024, 3, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigBoost.EqualizeVoltage), (uint val) => { EcEqualizeTerminationVoltage.Set(SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
                new VodEntry(ListVodDcSystem, 0x2024, 4, 2, () => SomeDelegates.FloatDivideBy10FromUint16.SetDelegate(DcSysModel.MyConfigBoost.TerminationCurrentThreshold), (uint val) => { EcEqualizeTerminationCurrent.Set(SomeDelegates.FloatDivideBy10FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
                new VodEntry(ListVodDcSystem, 0x2024, 5, 2, () => SomeDelegates.OdUIntDelegateNothing.SetDelegate(DcSysModel.MyConfigBoost.TerminationTime), (uint val) => { EcEqualizeTerminationTime.Set(SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            }

            // Writing 0 here turns off the periodic battery test checked in RefreshSlowStandard.
            new VodEntry(ListVodDcSystem, 0x2025, 1, 2, () => SomeDelegates.OdUIntDelegateNothing.SetDelegate(DcSysModel.MyConfigTestBat.DaysPeriod), (uint val) => { EcBatteryTestInterval.Set(SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2025, 2, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigTestBat.DischargeRatioCapacity), (uint val) => { EcBatteryTestDischargeRatio.Set(SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2025, 3, 2, () => SomeDelegates.FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigTestBat.EndVoltage), (uint val) => { EcBatteryTestEndVoltage.Set(SomeDelegates.FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2025, 4, 2, () => SomeDelegates.FloatDivideBy10FromUint16.SetDelegate(DcSysModel.MyConfigTestBat.DischargeCurrent), (uint val) => { EcBatteryTestDischargeCurrent.Set(SomeDelegates.FloatDivideBy10FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2025, 5, 2, () => SomeDelegates.FloatDivideBy10FromUint16.SetDelegate(DcSysModel.MyConfigTestBat.DischargeCurrentMin), (uint val) => { EcBatteryTestMinimalDischargeCurrent.Set(SomeDelegates.FloatDivideBy10FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            new VodEntry(ListVodDcSystem, 0x2025, 6, 2, () => SomeDelegates.OdUIntDelegateNothing.SetDelegate(DcSysModel.MyConfigTestBat.TimeOutInMinutes), (uint val) => { EcBatteryTestTimeOut.Set(SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            
            new VodEntry(ListVodDcSystem, 0x2027, 1, 1, () => SomeDelegates.OdUIntDelegateNothing.SetDelegate(ConfMinimalNumberOfRectifiers), (uint val) => { EcMinimalNumberOfPresentRectifiers.Set(SomeDelegates.OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheNumberFormat)); });
            #endregion  // Dc Values

            // Active alarms of any severity other than None are packed into one 32-bit value. Ids
            // 1 to 24 map to bits 0 to 23 (id-1), and ids 25 to 37 map to bits 19 to 31 (id-6). Id
            // 25 lands on bit 19, id 37 on bit 31, and ids above 37 are left out.
            new VodEntry(ListVodDcSystem, 0x2030, 1, 4, () =>
            {
                // If an exception occurs, the bits gathered so far are still returned.
                int alarmVector = 0;
                try
                {
                    for (int i = 0; i < TableAlarm.Count; i++)
                    {
                        // TableAlarm is walked by position through the Collection cast.
                        // TryGetRelay, by contrast, indexes it by alarm id.
                        ElementAlarm alarm = ((Collection<ElementAlarm>)TableAlarm)[i];
                        if (alarm.IsOn && alarm.SeverityType != SomeEnum.SeverityType.None)
                        {
                            if (alarm.Id < 25)
                                alarmVector |= 1 << ((int)alarm.Id - 1);
                            else if (alarm.Id >= 25 && alarm.Id <= 37)
                                alarmVector |= 1 << ((int)alarm.Id - 1 - 5);
                        }
                    }
                }
                catch (Exception)
                {
                }
                return (uint)alarmVector;
            }, null);
            
            #region "Relays"
            // Subindex n reads and writes the relay of alarm id n, for ids 1 to 32. The written
            // uint is cast to int, and TrySetRelay then checks the range.
            new VodEntry(ListVodDcSystem, 0x2031, 1, 4, () => TryGetRelay(1), (uint val) => { TrySetRelay(1, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 2, 4, () => TryGetRelay(2), (UInt32 val) => { TrySetRelay(2, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 3, 4, () => TryGetRelay(3), (UInt32 val) => { TrySetRelay(3, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 4, 4, () => TryGetRelay(4), (UInt32 val) => { TrySetRelay(4, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 5, 4, () => TryGetRelay(5), (UInt32 val) => { TrySetRelay(5, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 6, 4, () => TryGetRelay(6), (UInt32 val) => { TrySetRelay(6, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 7, 4, () => TryGetRelay(7), (UInt32 val) => { TrySetRelay(7, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 8, 4, () => TryGetRelay(8), (UInt32 val) => { TrySetRelay(8, (int)val); });
            
            new VodEntry(ListVodDcSystem, 0x2031, 9, 4, () => TryGetRelay(9), (UInt32 val) => { TrySetRelay(9, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 10, 4, () => TryGetRelay(10), (UInt32 val) => { TrySetRelay(10, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 11, 4, () => TryGetRelay(11), (UInt32 val) => { TrySetRelay(11, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 12, 4, () => TryGetRelay(12), (UInt32 val) => { TrySetRelay(12, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 13, 4, () => TryGetRelay(13), (UInt32 val) => { TrySetRelay(13, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 14, 4, () => TryGetRelay(14), (UInt32 val) => { TrySetRelay(14, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 15, 4, () => TryGetRelay(15), (UInt32 val) => { TrySetRelay(15, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 16, 4, () => TryGetRelay(16), (UInt32 val) => { TrySetRelay(16, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 17, 4, () => TryGetRelay(17), (UInt32 val) => { TrySetRelay(17, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 18, 4, () => TryGetRelay(18), (UInt32 val) => { TrySetRelay(18, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 19, 4, () => TryGetRelay(19), (UInt32 val) => { TrySetRelay(19, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 20, 4, () => TryGetRelay(20), (UInt32 val) => { TrySetRelay(20, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 21, 4, () => TryGetRelay(21), (UInt32 val) => { TrySetRelay(21, (int)val); });
            
            new VodEntry(ListVodDcSystem, 0x2031, 22, 4, () => TryGetRelay(22), (UInt32 val) => { TrySetRelay(22, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 23, 4, () => TryGetRelay(23), (UInt32 val) => { TrySetRelay(23, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 24, 4, () => TryGetRelay(24), (UInt32 val) => { TrySetRelay(24, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 25, 4, () => TryGetRelay(25), (UInt32 val) => { TrySetRelay(25, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 26, 4, () => TryGetRelay(26), (UInt32 val) => { TrySetRelay(26, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 27, 4, () => TryGetRelay(27), (UInt32 val) => { TrySetRelay(27, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 28, 4, () => TryGetRelay(28), (UInt32 val) => { TrySetRelay(28, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 29, 4, () => TryGetRelay(29), (UInt32 val) => { TrySetRelay(29, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 30, 4, () => TryGetRelay(30), (UInt32 val) => { TrySetRelay(30, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 31, 4, () => TryGetRelay(31), (UInt32 val) => { TrySetRelay(31, (int)val); });
            new VodEntry(ListVodDcSystem, 0x2031, 32, 4, () => TryGetRelay(32), (UInt32 val) => { TrySetRelay(32, (int)val); });
            #endregion
            
            // The IP address and network mask are exposed read-only as uint values from the
            // network configuration.
            new VodEntry(ListVodDcSystem, 0x2042, 1, 4, () => CompasGlobals.NetworkConfig.MyIpUint(), null);
            new VodEntry(ListVodDcSystem, 0x2042, 2, 4, () => CompasGlobals.NetworkConfig.MyMaskUint(), null);
        }
    }
}
