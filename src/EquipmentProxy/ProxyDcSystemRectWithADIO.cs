/*
 * Extends the rectifier DC system proxy with ADIO measurement nodes, LVD units, a periodic mode
 * state machine and a table of object dictionary entries for live values and settings.
 * AddOrUpdateIDcSystemMeasures and AddOrUpdateLvd register nodes by number or id and link their
 * element collections to the bound equipment. RefreshSlowStandard, called repeatedly, moves the
 * system between MainsFailure, Test, Float, Boost and Safe through ChangeDcMode, which stamps the
 * end and start of each mode and raises an event. ExitBatteryTestMode closes a battery test and
 * saves a discharge record. InitVodDCStd registers getter and setter pairs that convert between
 * raw integers and the configuration elements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalmeMex.Abstractions;
using ZalmeMex.Devices;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanOpen.OdEntries;
using static ZalmeMex.CanOpen.SomeDelegates;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// Adds ADIO and LVD registration, the slow refresh state machine and the object dictionary
    /// table on top of ProxyDcSystemRect; the mode values, timestamps, alarms and configuration it
    /// reads are inherited members.
    /// </summary>
    public class ProxyDcSystemRectWithAdio : ProxyDcSystemRect
    {
        /// <summary>
        /// ADIO measurement nodes keyed by their zero-based number; key 0 also receives the alarm
        /// relay vector at the end of each RefreshSlowStandard pass. AddOrUpdateIDcSystemMeasures
        /// replaces an entry rather than updating it in place.
        /// </summary>
        protected readonly Dictionary<uint, IDcSystemMeasures> DcSystemMeasures;
        /// <summary>
        /// LVD wrappers keyed by LVD id; an entry is created and linked once, and afterwards only
        /// its info is refreshed.
        /// </summary>
        protected readonly Dictionary<uint, LinkableLvd> LinkableLvds;

        /// <summary>
        /// Optional hook run near the end of ChangeDcMode, after the new mode and its timestamps
        /// are set and before the mode-change event is added; when null nothing is called.
        /// </summary>
        protected delegate void OnChangeDcMode();
        protected OnChangeDcMode MyOnChangeDcMode;

        /// <summary>
        /// Optional regulation hook that RefreshSlowStandard calls on each pass in Test, in Float
        /// with a valid bus voltage, and in Boost; it is skipped when null.
        /// </summary>
        protected delegate void RegulateVoltageAndCurrent();
        protected RegulateVoltageAndCurrent MyRegulateVoltageAndCurrent;
       
        /// <summary>
        /// Configuration elements written by the 0x2024 setters. They are not assigned in this
        /// class; InitVodDCStd registers the equalize entries only when EcEqualizeAutomatic is
        /// non-null, and the other four setters use their fields without a null check, so all five
        /// must be set before those entries can be written.
        /// </summary>
        protected ElementConfig EcEqualizeAutomatic;
        protected ElementConfig EcEqualizeActivationLowVoltage;
        protected ElementConfig EcEqualizeTerminationVoltage;
        protected ElementConfig EcEqualizeTerminationCurrent;
        protected ElementConfig EcEqualizeTerminationTime;

        #region Constructors
        /// <summary>
        /// Protected, so only subclasses build it; the base constructor runs first, then both
        /// dictionaries start empty.
        /// </summary>
        protected ProxyDcSystemRectWithAdio(DcSystem dcsystem)
            : base(dcsystem)
        {
            DcSystemMeasures = new Dictionary<uint, IDcSystemMeasures>();
            LinkableLvds = new Dictionary<uint, LinkableLvd>();
        }
        #endregion Constructors

        /// <summary>
        /// Creates an LVD wrapper the first time an id is seen and links its elements to the bound
        /// equipment; later calls with the same id skip creation and linking and only push the new
        /// info.
        /// </summary>
        public void AddOrUpdateLvd(LvdInfo lvdInfo)
        {
            var id = lvdInfo.Id;

            if (!LinkableLvds.ContainsKey(lvdInfo.Id))
            {
                LinkableLvds.Add(lvdInfo.Id, new LinkableLvd(lvdInfo.Id, BindedEqu));

                LinkableElements LEs;
                // Id 1 gets a fixed set of five numbers; every other id gets 100 + 5 × id for all
                // five, so id 2 gives 110 and id 3 gives 115.
                if (id == 1)
                {
                    LEs = LinkableLvds[lvdInfo.Id].InitAndGetCollection(null, 0, 17, 101, 10, 11);
                }
                else
                {
                    LEs = LinkableLvds[lvdInfo.Id].InitAndGetCollection(null, 100 + (id * 5),
                        100 + (id * 5), 100 + (id * 5), 100 + (id * 5), 100 + (id * 5));
                }
                // The collection is held only in this local, so linking happens once, at creation,
                // and later calls for the same id do not relink it.
                LEs.LinkWithEquipment(BindedEqu);
            }

            // Runs on the first call and on every later one, so a newly created wrapper also
            // receives its initial info here.
            LinkableLvds[lvdInfo.Id].UpdateLvdInfo(lvdInfo);
        }

        /// <summary>
        /// Replaces any node already stored under number: its elements are unlinked while it is
        /// still in the dictionary, because GetDcLinkableElements returns null for numbers it does
        /// not hold, and only then is it removed. The new node is then tied to the DC system,
        /// stored, given its DPC features when asked, and its elements linked.
        /// </summary>
        public void AddOrUpdateIDcSystemMeasures(uint number, IDcSystemMeasures nd, bool isDpc)
        {
            if (DcSystemMeasures.ContainsKey(number))
            {
                var linkableElements = GetDcLinkableElements(number);
                if (linkableElements != null)
                {
                    linkableElements.UnlinkWithEquipment(false);
                }

                DcSystemMeasures.Remove(number);
            }

            // Always true at this point, since any existing entry was just removed above.
            if (!DcSystemMeasures.ContainsKey(number))
            {
                // The node is tied to this DC system before it is stored and before its elements
                // are built and linked.
                nd.EquipmentSimpleLink = MyDcSystem;
                DcSystemMeasures.Add(number, nd);

                // At initialisation if DPC 
                var nea10 = nd as NodeExtensionAdio10Mcu;
                // DPC initialisation applies only to nodes of type NodeExtensionAdio10Mcu; other
                // measures implementations are stored without it.
                if (isDpc && nea10 != null)
                {
                    nea10.InitDpcFeatures();
                }

                // Looked up after the Add above, so the lookup finds the new node; a node that is
                // not NodeExtensionAdio10Mcu yields null and nothing is linked.
                var linkableElements = GetDcLinkableElements(number);
                if (linkableElements != null)
                {
                    linkableElements.LinkWithEquipment(BindedEqu);
                }
            }
        }

        /// <summary>
        /// Builds the element collection for the ADIO node stored under a zero-based number, or
        /// returns null when the number is absent or the node is not NodeExtensionAdio10Mcu. The
        /// node receives the one-based number plus values derived from the zero-based one: number 0
        /// gives 1, 30 and 201 three times; number 2 gives 3, 50 and 301 three times.
        /// </summary>
        private LinkableElements GetDcLinkableElements(uint adio10Number)
        {
            if (DcSystemMeasures.ContainsKey(adio10Number))
            {
                // The name parameter is built before the type check, so it is made even when the
                // method then returns null.
                var strPtrWithParams = StrPtrWithParams.New(CStrDcSys.AdioX, adio10Number + 1);                
                // The built ADIO10 node makes its DC system elements itself (ProxyDcSystemCordex's
                // call form); its control ids follow its config ids, as there.
                var nodeAdio10 = DcSystemMeasures[adio10Number] as NodeExtensionAdio10Mcu;
                // The as-cast yields null instead of throwing, so a measures object of another
                // type simply has no DC system elements.
                return nodeAdio10 == null ? null : nodeAdio10.GetLinkableElementsForDcSystem(
                    MyDcSystem, adio10Number + 1, strPtrWithParams, 30 + (10 * adio10Number), (adio10Number * 50) + 201, (adio10Number * 50) + 201, (adio10Number * 50) + 201);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Switches the DC mode and keeps the bookkeeping in order: end stamps for the mode being
        /// left, then previous and current mode, then start stamps for the mode being entered, then
        /// the hook and an information event. Asking for the mode already set returns at once, so
        /// no timestamps move and no event is raised.
        /// </summary>
        protected void ChangeDcMode(EDcOperatingMode dcmode)
        {
            if (dcmode == MyDcMode.Value)
            {
                return;
            }

            // Stamped on every real change; the Boost branch of RefreshSlowStandard measures
            // equalize duration from this tick count.
            TickstampLastModeChange = TimeMgr.CachedTickCount;

            TimeLastModeChange = TimeMgr.CachedNow;
            // Handles the mode being left, read before MyDcMode is overwritten below.
            switch (MyDcMode.Value)
            {
                case EDcOperatingMode.MainsFailure:
                    // Mains failure end is stamped when this mode is left, which
                    // RefreshSlowStandard does on the first pass after Ea06MainsFailure clears.
                    TickstampLastMainsFailEnd = TimeMgr.CachedTickCount;
                    TimeLastMainsFailEnd = TimeMgr.CachedNow;
                    break;
                case EDcOperatingMode.Test:
                    // The battery test just ended 
                    TickstampLastBatTestEnd = TimeMgr.CachedTickCount;
                    TimeLastBatTestEnd = TimeMgr.CachedNow;

                    // ExitBatteryTestMode only acts while the mode is still Test, so this call
                    // must come before MyDcMode changes below; passing false keeps it from calling
                    // back into ChangeDcMode. When ExitBatteryTestMode itself started this change,
                    // the state is already no longer OnGoing and this is skipped.
                    if (MyBatteryTestState.Value == BatteryTestState.OnGoing)
                    {
                        ExitBatteryTestMode(BatteryTestState.FailedCanceledUser, false);
                    }
                    break;
                case EDcOperatingMode.Boost:
                    // The equalization just finished
                    ArmedThresholdLowVoltageForEqualize = false;
                    // Together with the cleared arming flag, leaving Boost means a new low-voltage
                    // dip is needed before automatic equalize can start again.
                    EqualizeRemainingTime = 0f;
                    TickstampLastEqualizeEnd = TimeMgr.CachedTickCount;
                    TimeLastEqualizeEnd = TimeMgr.CachedNow;
                    break;
            }

            // Previous mode is written before the new one, so it holds the mode just left.
            MyPreviousDcMode.Value = MyDcMode.Value;
            MyDcMode.Value = dcmode;

            // Handles the mode being entered, now that MyDcMode holds it.
            switch (MyDcMode.Value)
            {
                case EDcOperatingMode.MainsFailure:
                    TickstampLastMainsFailStart = TimeMgr.CachedTickCount;
                    TimeLastMainsFailStart = TimeMgr.CachedNow;
                    break;
                case EDcOperatingMode.Test:
                    // We decided to start a battery discharge test !
                    TickstampLastBatTestStart = TimeMgr.CachedTickCount;
                    TimeLastBatTestStart = TimeMgr.CachedNow;
                    // Reinitialize current integrator
                    UpdateCurrentIntegrationInfo(TimeLastBatTestStart);

                    // The old test state is kept in its Previous slot before the new test is
                    // marked OnGoing.
                    MyPreviousBatteryTestState.Value = MyBatteryTestState.Value;
                    MyBatteryTestState.Value = BatteryTestState.OnGoing;
                    // The last test's capacities go to the Previous slots before this test's
                    // Test passes (RefreshSlowStandard) overwrite them.
                    PreviousBatTestDischargedCapacity.Value = LastBatTestDischargedCapacity.Value;
                    PreviousBatTestDischargedCapacityAh.Value = LastBatTestDischargedCapacityAh.Value;
                    break;
                case EDcOperatingMode.Boost:
                    // We decided to start an equalization
                    TickEquCrossedCurrentThresold = 0;
                    // Current-threshold tracking starts fresh for each equalize, so the Boost
                    // branch waits for a new crossing before the current-based end can apply.
                    CrossedEqualizeCurrentThresold = false;
                    TickstampLastEqualizeStart = TimeMgr.CachedTickCount;
                    TimeLastEqualizeStart = TimeMgr.CachedNow;
                    break;
            }

            // Runs after all mode fields and timestamps are updated, so the hook sees both the new
            // and the previous mode.
            if (MyOnChangeDcMode != null)
            {
                MyOnChangeDcMode();
            }

            // The event text carries the new mode's display string.
            MyDcSystem.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrGeneric.DCModeChanged, MyDcMode.ValueStringPtr), CStrGeneric.System));
        }

        /// <summary>
        /// Closes a running battery test with the given outcome and does nothing unless the mode is
        /// Test. With decideToChangeOfMode true it also returns the system to Float; ChangeDcMode
        /// calls it with false while leaving Test, which avoids a second mode change. In both cases
        /// the final voltage is recorded and the discharge record saved afterwards.
        /// </summary>
        public void ExitBatteryTestMode(BatteryTestState btstate, bool decideToChangeOfMode)
        {
            if (MyDcMode.Value != EDcOperatingMode.Test)
            {
                return;
            }

            // The outcome is stored before any mode change, so for any outcome other than OnGoing,
            // ChangeDcMode does not call back here.
            MyBatteryTestState.Value = btstate;

            if (decideToChangeOfMode)
            {
                // Leaving Test here stamps TimeLastBatTestEnd before the record below is built.
                ChangeDcMode(EDcOperatingMode.Float);
            }

            // A failure while building or saving the record is logged and swallowed; any mode
            // change above has already taken effect.
            try
            {
                // The record runs from the start of the test.
                var ebdr = new ElementBatteryDischargingRecord(EdBatteryCurrent.TheElementDataRecord,
                    EdBusVoltage.TheElementDataRecord, EdTempBat.TheElementDataRecord, TimeLastBatTestStart);

                // Shift the last final voltage into its Previous slot before overwriting it.
                // The capacities were shifted when the test started: RefreshSlowStandard
                // updates LastBatTestDischargedCapacity and its Ah value on every Test pass.
                PreviousBatTestFinalVoltage.Value = LastBatTestFinalVoltage.Value;

                // The final voltage is the DC output voltage at the moment of exit.
                LastBatTestFinalVoltage.Value = MyDcOutput.Voltage.Value;
                // The CSV is saved under the DC system id.
                ebdr.SaveAsCSV(MyDcSystem.Id);
            }
            catch (Exception ex)
            {
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
            }
        }

        /// <summary>
        /// One pass of the periodic control loop. It refreshes the battery current integration when
        /// its timer expires, runs the one branch of the mode state machine chosen by the current
        /// mode, and finally pushes the alarm relay vector to ADIO node 0. Each pass changes the
        /// mode at most once, so a chain of transitions such as Safe to Float to Boost spans
        /// several passes.
        /// </summary>
        protected void RefreshSlowStandard()
        {
            // The timer is reset as soon as it fires, so integration is refreshed once per timeout
            // period rather than on every pass.
            if (WaitTimeoutBatteryIntegration.TimeIsUp)
            {
                ResetWaitTimeoutBatteryIntegration();

                if (MyDcMode.Value == EDcOperatingMode.Test)
                {
                    // Update battery current integration & discharge ratio
                    UpdateCurrentIntegrationInfo(TimeLastBatTestStart);
                }
                else
                {
                    // Handle case of AC Failure
                    var oldestDateForIntegration = new DateTime(1900, 1, 1);
                    // Outside a test the integration start is a fixed 1900-01-01 date instead of
                    // the test start.
                    UpdateCurrentIntegrationInfo(oldestDateForIntegration);
                }
            }

            // Manage mains failure start/stop
            if (Ea06MainsFailure.IsOn && MyDcMode.Value != EDcOperatingMode.MainsFailure)
            {
                // Mains failure takes priority over every other mode, including a running test or
                // equalize; leaving Test this way cancels an ongoing test as FailedCanceledUser
                // through ChangeDcMode.
                ChangeDcMode(EDcOperatingMode.MainsFailure);
            }
            else if (MyDcMode.Value == EDcOperatingMode.MainsFailure)
            {
                // The only exit from mains failure is to Float, once the alarm clears.
                if (!Ea06MainsFailure.IsOn)
                {
                    ChangeDcMode(EDcOperatingMode.Float);
                }
                else
                {
                    // While on mains failure, a bus voltage below the arming level arms automatic
                    // equalize once; the flag is cleared only when Boost is left, and the Float
                    // branch starts Boost when the voltage later reaches the activation threshold.
                    if (BusVoltageIsValid &&
                        DcSysConfiguration.MyConfigBoost.EnableAutoEqualize.Value &&
                        MyDcOutput.Voltage.Value < DcSysConfiguration.MyConfigBoost.ArmingLowVoltage.Value &&
                        !ArmedThresholdLowVoltageForEqualize)
                    {
                        ArmedThresholdLowVoltageForEqualize = true;
                        CompasGlobals.LogMgr.LogStringsRegulation.Info("Triggered Low Voltage To Start Equalize");
                        CompasGlobals.LogMgr.Logger.Info("DC SYS - Triggered Low Voltage To Start Equalize");
                    }
                }
            }
            else if (MyDcMode.Value == EDcOperatingMode.Test)
            {
                // Discharged capacity is the percentage missing from the state of charge, so a
                // state of charge of 82 gives 18; the Ah value comes from the current integration.
                LastBatTestDischargedCapacity.Value = 100 - BatteryStateOfCharge.Value;
                LastBatTestDischargedCapacityAh.Value = ActualBatteryCurrentIntegrationAh;

                if (MyRegulateVoltageAndCurrent != null)
                {
                    MyRegulateVoltageAndCurrent();
                }

                // The exit checks run in order and the first match ends the test. The timeout is
                // configured in minutes and compared in seconds, so 90 minutes ends the test after
                // more than 5400 s in Test.
                if (TimeSinceLastModeChangeInSeconds > DcSysConfiguration.MyConfigTestBat.TimeOutInMinutes.Value * 60)
                {
                    ExitBatteryTestMode(BatteryTestState.FailedTimeout, true);
                }
                else if (MyDcOutput.Voltage.Value < DcSysConfiguration.MyConfigTestBat.EndVoltage.Value)
                {
                    // Bus voltage below the configured end voltage fails the test before the
                    // capacity goal is checked.
                    ExitBatteryTestMode(BatteryTestState.FailedVbusTooLow, true);
                }
                else if (TimeSinceLastModeChangeInSeconds > 300 && MyBattery.Current.Value > -DcSysConfiguration.MyConfigTestBat.DischargeCurrentMin.Value)
                {
                    // After the first 300 s, a battery current above the negated minimum discharge
                    // current fails the test: discharge is negative here, so with a minimum of 5,
                    // a reading of -3 fails and -8 continues.
                    ExitBatteryTestMode(BatteryTestState.FailedLoadTooLow, true);
                }
                else if (LastBatTestDischargedCapacity.Value >= DcSysConfiguration.MyConfigTestBat.DischargeRatioCapacity.Value)
                {
                    CompasGlobals.LogMgr.LogStringsRegulation.Notice(string.Format("Batt Test Success: Discharged Bat Cap: {0}>={1}", LastBatTestDischargedCapacity, DcSysConfiguration.MyConfigTestBat.DischargeRatioCapacity));
                    // Success needs the discharged percentage to reach the configured ratio, e.g.
                    // 18 against a ratio of 15.
                    ExitBatteryTestMode(BatteryTestState.Success, true);
                }
                else if (NumberRectAcFail.Value >= 1)
                {
                    // A single rectifier in AC failure is enough to end the test.
                    ExitBatteryTestMode(BatteryTestState.FailedACFailure, true);
                }
                else
                {
                    // With the test still running, a low bus voltage can also arm automatic
                    // equalize, as in the mains failure branch.
                    if (BusVoltageIsValid && DcSysConfiguration.MyConfigBoost.EnableAutoEqualize.Value &&
                        MyDcOutput.Voltage.Value < DcSysConfiguration.MyConfigBoost.ArmingLowVoltage.Value &&
                        !ArmedThresholdLowVoltageForEqualize)
                    {
                        ArmedThresholdLowVoltageForEqualize = true;
                        CompasGlobals.LogMgr.LogStringsRegulation.Notice("Triggered Low Voltage To Start Equalize");
                        CompasGlobals.LogMgr.Logger.Notice("DC SYS - Triggered Low Voltage To Start Equalize");
                    }
                }
               }
            else if (MyDcMode.Value == EDcOperatingMode.Float && !Ea05BusVoltageSenseFailure.IsOn)
            {

                // With an invalid bus voltage Float does nothing on this pass: no regulation and
                // no automatic start.
                if (BusVoltageIsValid)
                {
                    if (MyRegulateVoltageAndCurrent != null)
                    {
                        MyRegulateVoltageAndCurrent();
                    }

                    // Start conditions form an else-if chain, so at most one applies per pass, in
                    // this priority: armed automatic equalize, periodic equalize, periodic battery
                    // test, scheduled battery test.
                    if (DcSysConfiguration.MyConfigBoost.EnableAutoEqualize.Value && ArmedThresholdLowVoltageForEqualize &&
                        MyDcOutput.Voltage.Value >= DcSysConfiguration.MyConfigBoost.ActivationThresholdVoltage.Value)
                    {
                        CompasGlobals.LogMgr.Logger.Notice("Starting Equalize Mode because Armed and over voltage Threshold");
                        ChangeDcMode(EDcOperatingMode.Boost);
                    }
                    else if (DcSysConfiguration.MyConfigBoost.EnablePeriodicEqualize.Value &&
                             DaysSinceLastEqualiseEnd > DcSysConfiguration.MyConfigBoost.PeriodicEqualizeIntervalInDays.Value)
                    {
                        // When periodic equalize is due but the quiet time after the last AC
                        // failure has not passed, the chain stops here, so no battery test can
                        // start on that pass either. The quiet time uses the battery test's
                        // OnlyAfterNoACfailMinutes setting.
                        if (MinutesSinceLastAcFailEnd > DcSysConfiguration.MyConfigTestBat.OnlyAfterNoACfailMinutes.Value)
                        {
                            CompasGlobals.LogMgr.Logger.Notice("Starting Equalize Mode because periodic equalize enabled");
                            ChangeDcMode(EDcOperatingMode.Boost);
                        }
                    }
                    else if (DcSysConfiguration.MyConfigTestBat.DaysPeriod.Value != 0 &&
                             DaysSinceLastBatteryTestEnd() > DcSysConfiguration.MyConfigTestBat.DaysPeriod.Value)
                    {
                        // A DaysPeriod of 0 disables the periodic test; with 30, a test starts
                        // once more than 30 days have passed since the last test ended and the
                        // AC-fail quiet time has elapsed.
                        if (MinutesSinceLastAcFailEnd > DcSysConfiguration.MyConfigTestBat.OnlyAfterNoACfailMinutes.Value)
                        {
                            CompasGlobals.LogMgr.Logger.Notice("Periodic battery test");
                            ChangeDcMode(EDcOperatingMode.Test);
                        }
                    }
                    else if(DcSysConfiguration.MyConfigTestBat.MustStartScheduledBatteryTestThisMinute &&
                             MinutesSinceLastAcFailEnd > DcSysConfiguration.MyConfigTestBat.OnlyAfterNoACfailMinutes.Value)
                    {
                        // Requiring more than 2 minutes since the last test ended keeps a test
                        // that has just finished from being started again by the same scheduled
                        // trigger.
                        var time = TimeMgr.CachedNow - TimeLastBatTestEnd;

                        if (time.TotalMinutes > 2)
                        {
                            CompasGlobals.LogMgr.Logger.Notice("Scheduled Battery Test is starting");
                            MyDcSystem.AddEvent(ElementEvent.NewInformation(CStrDcSys.ScheduledBatteryTestIsStarting, CStrGeneric.Battery, CStrGeneric.Test));
                            ChangeDcMode(EDcOperatingMode.Test);
                        }
                    }
                }
            }
            else if (MyDcMode.Value == EDcOperatingMode.Boost)
            {
                // Regulation runs before the end checks, on every Boost pass.
                if (MyRegulateVoltageAndCurrent != null)
                {
                    MyRegulateVoltageAndCurrent();
                }

                // Boost End Regarding Duration
                var actualDurationInMinutes = ((TimeMgr.CachedTickCount - TickstampLastModeChange) / 1000.0F / 60.0F);
                // Elapsed time comes from tick counts in milliseconds, so 5400000 ticks since the
                // mode change gives 90 minutes. No end condition is checked while the minimum-time
                // difference is zero or more.
                var actualMinimumDurationInMinutes = DcSysConfiguration.MyConfigBoost.MinimalTimeInEqualize.Value - actualDurationInMinutes;
                // Minutes left before TerminationTime ends Boost; 480 configured and 90 elapsed
                // leaves 390.
                var MaxDurationModeInMinutes = DcSysConfiguration.MyConfigBoost.TerminationTime.Value - actualDurationInMinutes;
                var remainingTime = MaxDurationModeInMinutes;

                if (actualMinimumDurationInMinutes < 0)
                {
                    if (MaxDurationModeInMinutes <= 0)
                    {
                        // Once the minimum time has passed, reaching TerminationTime ends Boost
                        // whatever the current-based rule says.
                        CompasGlobals.LogMgr.Logger.Notice("Dc system Equalize mode ending because Duration achieved.");
                        ChangeDcMode(EDcOperatingMode.Float);
                    }
                    else if(DcSysConfiguration.MyConfigBoost.EnableBatteryCurrentTerminatedEqualize.Value)
                    {
                        // The first reading below the termination current starts the hold timer;
                        // the crossed flag is not cleared again during this Boost.
                        if (!CrossedEqualizeCurrentThresold &&
                             MyBattery.Current.Value < DcSysConfiguration.MyConfigBoost.TerminationCurrentThreshold.Value)
                        {
                            CrossedEqualizeCurrentThresold = true;
                            TickEquCrossedCurrentThresold = TimeMgr.CachedTickCount;
                        }

                        if (CrossedEqualizeCurrentThresold)
                        {
                            // Within the first 5 minutes after the crossing, a current back above
                            // the threshold restarts the hold timer instead of ending Boost; after
                            // 5 minutes a rise no longer resets it.
                            var timeAfterCTthresold = ((TimeMgr.CachedTickCount - TickEquCrossedCurrentThresold) / 1000.0F / 60.0F);
                            var timeLeftAfterCTthresold = DcSysConfiguration.MyConfigBoost.TimeAfterTerminationCurrentThreshold.Value - timeAfterCTthresold;
                            // Reset time after thresold.
                            if (timeAfterCTthresold < 5.0F && MyBattery.Current.Value > DcSysConfiguration.MyConfigBoost.TerminationCurrentThreshold.Value)
                            {
                                TickEquCrossedCurrentThresold = TimeMgr.CachedTickCount;
                            }
                            // Boost ends
                            else if (timeLeftAfterCTthresold <= 0)
                            {
                                CompasGlobals.LogMgr.Logger.Notice("Dc system Equalize mode ending because Battery Current Terminated Threshold and duration");
                                ChangeDcMode(EDcOperatingMode.Float);
                            }

                            // The reported remaining time is the smaller of the two limits: with
                            // 390 minutes to TerminationTime and a 60 minute hold crossed 20
                            // minutes ago, 40 is reported.
                            if (timeLeftAfterCTthresold < remainingTime)
                            {
                                remainingTime = timeLeftAfterCTthresold;
                            }
                        }
                    }
                }

                // Written on every Boost pass, also before the minimum time has passed, when it
                // holds the time left to TerminationTime.
                EqualizeRemainingTime = remainingTime;
            }
            else if (MyDcMode.Value == EDcOperatingMode.Safe)
            {
                // Safe returns to Float only when the bus voltage is valid and the sense failure
                // alarm is off.
                if (BusVoltageIsValid && !Ea05BusVoltageSenseFailure.IsOn)
                {
                    ChangeDcMode(EDcOperatingMode.Float);
                }
            }
            else
            {
                // Reached by Float with a bus voltage sense failure and by any mode not handled
                // above; all of these go to Safe.
                if (MyDcMode.Value != EDcOperatingMode.Safe)
                {
                    ChangeDcMode(EDcOperatingMode.Safe);
                }
            }


            // Set Relays values if there is an ADIO
            if (DcSystemMeasures.ContainsKey(0))
            {
                // The vector is fetched only when an ADIO node is stored under number 0; it is
                // also kept in RelayVector, which the 0x2006 entry reads, so without node 0 that
                // entry keeps its last value.
                RelayVector = MyDcSystem.GetRelayVector(8);
                DcSystemMeasures[0].DcAlarmRelay = RelayVector;
            }
        }

        /// <summary>
        /// Returns the relay number configured for an alarm id, or 0 when the table has no such
        /// alarm, so an unknown alarm and relay 0 read the same.
        /// </summary>
        private uint TryGetRelay(uint alarmId)
        {
            if (TableAlarm.Contains(alarmId))
            {
                return (uint)TableAlarm[alarmId].RelayNumber;
            }
            return 0;
        }

        private void TrySetRelay(uint alarmId, int value)
        {
            // Only relay numbers 0 to 4 are accepted; other values and unknown alarm ids are
            // ignored without error. In an unchecked context a uint above int.MaxValue turns
            // negative in the callers' cast and is rejected here too.
            if (TableAlarm.Contains(alarmId) && value < 5 && value >= 0)
            {
                TableAlarm[alarmId].RelayNumber = value;
            }
        }

        /// <summary>
        /// Returns the output current of a rectifier by id, or 0 when the id is absent, its proxy
        /// is not ProxyRectifierCordex, or the lookup throws.
        /// </summary>
        private float TryGetRectifierCurrent(uint rectId)
        {
            try
            {
                if (DicoOfRectifiers.ContainsKey(rectId))
                {
                    var TelletiaRect = DicoOfRectifiers[rectId].Proxy as ProxyRectifierCordex;
                    if (TelletiaRect != null)
                    {
                        return TelletiaRect.OutputCurrent;
                    }
                }

                return 0.0f;
            }
            catch (Exception)
            {
                return 0.0f;
            }
        }

        /// <summary>
        /// Registers the object dictionary entries: each call passes ListVodDcSystem, an index, a
        /// subindex, a third number and a getter with an optional setter, and entries with a null
        /// setter get no write delegate. The created VodEntry objects are not kept, so registration
        /// rests on the constructor receiving the list.
        /// </summary>
        protected void InitVodDCStd()
        {
            new VodEntry(ListVodDcSystem, 0x2000, 1, 2,
                GetDcMode,
                null);
            new VodEntry(ListVodDcSystem, 0x2000, 2, 1,
                GetPreviousDcMode,
                null);
            new VodEntry(ListVodDcSystem, 0x2000, 4, 1,
                GetNumberRectPresent,
                null);
            new VodEntry(ListVodDcSystem, 0x2000, 5, 1,
                GetNumberRectAbsent,
                null);
            new VodEntry(ListVodDcSystem, 0x2000, 6, 1,
                GetNumberRectActive,
                null);
            new VodEntry(ListVodDcSystem, 0x2000, 7, 1,
                GetNumberRectRemoteOff,
                null);
            new VodEntry(ListVodDcSystem, 0x2000, 8, 1,
                GetNumberRectDcFail,
                null);
            new VodEntry(ListVodDcSystem, 0x2000, 9, 1,
                GetNumberRectOvt,
                null);
            new VodEntry(ListVodDcSystem, 0x2000, 10, 1,
                GetNumberRectAcFail,
                null);
            new VodEntry(ListVodDcSystem, 0x2001, 1, 2,
                GetDcOutputVoltage,
                null);
            new VodEntry(ListVodDcSystem, 0x2001, 5, 2,
                GetDcOutputCurrent,
                null);
            new VodEntry(ListVodDcSystem, 0x2001, 6, 2,
                GetBatteryCurrent,
                null);
            new VodEntry(ListVodDcSystem, 0x2001, 7, 2,
                GetBatteryTemperature,
                null);
            new VodEntry(ListVodDcSystem, 0x2002, 1, 2,
                GetPhase1Voltage,
                null);
            new VodEntry(ListVodDcSystem, 0x2002, 2, 2,
                GetPhase2Voltage,
                null);
            new VodEntry(ListVodDcSystem, 0x2002, 3, 2,
                GetPhase3Voltage,
                null);
            // Sub-indices 1 to 6 read rectifier ids 1 to 6; no entry exists for a seventh
            // rectifier.
            new VodEntry(ListVodDcSystem, 0x2004, 1, 2,
                GetRectifier1Current,
                null);
            new VodEntry(ListVodDcSystem, 0x2004, 2, 2,
                GetRectifier2Current,
                null);
            new VodEntry(ListVodDcSystem, 0x2004, 3, 2,
                GetRectifier3Current,
                null);
            new VodEntry(ListVodDcSystem, 0x2004, 4, 2,
                GetRectifier4Current,
                null);
            new VodEntry(ListVodDcSystem, 0x2004, 5, 2,
                GetRectifier5Current,
                null);
            new VodEntry(ListVodDcSystem, 0x2004, 6, 2,
                GetRectifier6Current,
                null);
            new VodEntry(ListVodDcSystem, 0x2006, 1, 1,
                GetAlarmRelayVector,
                null);
            new VodEntry(ListVodDcSystem, 0x2021, 1, 2,
                GetVbusFloat25, SetVbusFloat25);
            new VodEntry(ListVodDcSystem, 0x2021, 2, 2,
                GetVbusExtraLow, SetVbusExtraLow);
            new VodEntry(ListVodDcSystem, 0x2021, 4, 2,
                GetVbusLow, SetVbusLow);
            new VodEntry(ListVodDcSystem, 0x2021, 6, 2,
                GetVbusHigh, SetVbusHigh);
            new VodEntry(ListVodDcSystem, 0x2021, 8, 2,
                GetVbusExtraHigh, SetVbusExtraHigh);
            new VodEntry(ListVodDcSystem, 0x2022, 1, 2,
                GetTempCompensationSlope, SetTempCompensationSlope);
            new VodEntry(ListVodDcSystem, 0x2023, 1, 2,
                GetBatteryChargeCurrentLimit, SetBatteryChargeCurrentLimit);
            new VodEntry(ListVodDcSystem, 0x2023, 2, 2,
                GetBatteryStringCapacity, SetBatteryStringCapacity);
            new VodEntry(ListVodDcSystem, 0x2023, 3, 2,
                GetBatteryTemperatureLow, SetBatteryTemperatureLow);
            new VodEntry(ListVodDcSystem, 0x2023, 4, 2,
                GetBatteryTemperatureHigh, SetBatteryTemperatureHigh);
            // The five equalize entries exist only when EcEqualizeAutomatic was set before this
            // call.
            if (EcEqualizeAutomatic != null)
            {
                new VodEntry(ListVodDcSystem, 0x2024, 1, 1,
                    GetEqualizeAutomatic, SetEqualizeAutomatic);
                new VodEntry(ListVodDcSystem, 0x2024, 2, 2,
                    GetEqualizeActivationLowVoltage, SetEqualizeActivationLowVoltage);
                new VodEntry(ListVodDcSystem, 0x2024, 3, 2,
                    GetEqualizeTerminationVoltage, SetEqualizeTerminationVoltage);
                new VodEntry(ListVodDcSystem, 0x2024, 4, 2,
                    GetEqualizeTerminationCurrent, SetEqualizeTerminationCurrent);
                new VodEntry(ListVodDcSystem, 0x2024, 5, 2,
                    GetEqualizeTerminationTime, SetEqualizeTerminationTime);
            }
            new VodEntry(ListVodDcSystem, 0x2025, 1, 2,
                GetBatteryTestInterval, SetBatteryTestInterval);
            new VodEntry(ListVodDcSystem, 0x2025, 2, 2,
                GetBatteryTestDischargeRatio, SetBatteryTestDischargeRatio);
            new VodEntry(ListVodDcSystem, 0x2025, 3, 2,
                GetBatteryTestEndVoltage, SetBatteryTestEndVoltage);
            new VodEntry(ListVodDcSystem, 0x2025, 4, 2,
                GetBatteryTestDischargeCurrent, SetBatteryTestDischargeCurrent);
            new VodEntry(ListVodDcSystem, 0x2025, 5, 2,
                GetBatteryTestMinimalDischargeCurrent, SetBatteryTestMinimalDischargeCurrent);
            new VodEntry(ListVodDcSystem, 0x2025, 6, 2,
                GetBatteryTestTimeOut, SetBatteryTestTimeOut);
            new VodEntry(ListVodDcSystem, 0x2027, 1, 1,
                GetMinimalNumberOfPresentRectifiers, SetMinimalNumberOfPresentRectifiers);
            new VodEntry(ListVodDcSystem, 0x2030, 1, 4,
                GetActiveAlarmsBitField,
                null);
            // One entry per alarm id 1 to 32, with the subindex equal to the alarm id.
            new VodEntry(ListVodDcSystem, 0x2031, 1, 4,
                GetRelayOfAlarm1, SetRelayOfAlarm1);
            new VodEntry(ListVodDcSystem, 0x2031, 2, 4,
                GetRelayOfAlarm2, SetRelayOfAlarm2);
            new VodEntry(ListVodDcSystem, 0x2031, 3, 4,
                GetRelayOfAlarm3, SetRelayOfAlarm3);
            new VodEntry(ListVodDcSystem, 0x2031, 4, 4,
                GetRelayOfAlarm4, SetRelayOfAlarm4);
            new VodEntry(ListVodDcSystem, 0x2031, 5, 4,
                GetRelayOfAlarm5, SetRelayOfAlarm5);
            new VodEntry(ListVodDcSystem, 0x2031, 6, 4,
                GetRelayOfAlarm6, SetRelayOfAlarm6);
            new VodEntry(ListVodDcSystem, 0x2031, 7, 4,
                GetRelayOfAlarm7, SetRelayOfAlarm7);
            new VodEntry(ListVodDcSystem, 0x2031, 8, 4,
                GetRelayOfAlarm8, SetRelayOfAlarm8);
            new VodEntry(ListVodDcSystem, 0x2031, 9, 4,
                GetRelayOfAlarm9, SetRelayOfAlarm9);
            new VodEntry(ListVodDcSystem, 0x2031, 10, 4,
                GetRelayOfAlarm10, SetRelayOfAlarm10);
            new VodEntry(ListVodDcSystem, 0x2031, 11, 4,
                GetRelayOfAlarm11, SetRelayOfAlarm11);
            new VodEntry(ListVodDcSystem, 0x2031, 12, 4,
                GetRelayOfAlarm12, SetRelayOfAlarm12);
            new VodEntry(ListVodDcSystem, 0x2031, 13, 4,
                GetRelayOfAlarm13, SetRelayOfAlarm13);
            new VodEntry(ListVodDcSystem, 0x2031, 14, 4,
                GetRelayOfAlarm14, SetRelayOfAlarm14);
            new VodEntry(ListVodDcSystem, 0x2031, 15, 4,
                GetRelayOfAlarm15, SetRelayOfAlarm15);
            new VodEntry(ListVodDcSystem, 0x2031, 16, 4,
                GetRelayOfAlarm16, SetRelayOfAlarm16);
            new VodEntry(ListVodDcSystem, 0x2031, 17, 4,
                GetRelayOfAlarm17, SetRelayOfAlarm17);
            new VodEntry(ListVodDcSystem, 0x2031, 18, 4,
                GetRelayOfAlarm18, SetRelayOfAlarm18);
            new VodEntry(ListVodDcSystem, 0x2031, 19, 4,
                GetRelayOfAlarm19, SetRelayOfAlarm19);
            new VodEntry(ListVodDcSystem, 0x2031, 20, 4,
                GetRelayOfAlarm20, SetRelayOfAlarm20);
            new VodEntry(ListVodDcSystem, 0x2031, 21, 4,
                GetRelayOfAlarm21, SetRelayOfAlarm21);
            new VodEntry(ListVodDcSystem, 0x2031, 22, 4,
                GetRelayOfAlarm22, SetRelayOfAlarm22);
            new VodEntry(ListVodDcSystem, 0x2031, 23, 4,
                GetRelayOfAlarm23, SetRelayOfAlarm23);
            new VodEntry(ListVodDcSystem, 0x2031, 24, 4,
                GetRelayOfAlarm24, SetRelayOfAlarm24);
            new VodEntry(ListVodDcSystem, 0x2031, 25, 4,
                GetRelayOfAlarm25, SetRelayOfAlarm25);
            new VodEntry(ListVodDcSystem, 0x2031, 26, 4,
                GetRelayOfAlarm26, SetRelayOfAlarm26);
            new VodEntry(ListVodDcSystem, 0x2031, 27, 4,
                GetRelayOfAlarm27, SetRelayOfAlarm27);
            new VodEntry(ListVodDcSystem, 0x2031, 28, 4,
                GetRelayOfAlarm28, SetRelayOfAlarm28);
            new VodEntry(ListVodDcSystem, 0x2031, 29, 4,
                GetRelayOfAlarm29, SetRelayOfAlarm29);
            new VodEntry(ListVodDcSystem, 0x2031, 30, 4,
                GetRelayOfAlarm30, SetRelayOfAlarm30);
            new VodEntry(ListVodDcSystem, 0x2031, 31, 4,
                GetRelayOfAlarm31, SetRelayOfAlarm31);
            new VodEntry(ListVodDcSystem, 0x2031, 32, 4,
                GetRelayOfAlarm32, SetRelayOfAlarm32);
            // The primary interface's address and mask are read-only entries.
            new VodEntry(ListVodDcSystem, 0x2042, 1, 4,
                GetPrimaryIpAddress,
                null);
            new VodEntry(ListVodDcSystem, 0x2042, 2, 4,
                GetPrimaryNetworkMask,
                null);
        }

        #region VODdcStd
        private uint GetDcMode()
        {
            return (uint)MyDcMode.Value;
        }
        private uint GetPreviousDcMode()
        {
            return (uint)MyPreviousDcMode.Value;
        }
        private uint GetNumberRectPresent()
        {
            return NumberRectPresent.Value;
        }
        private uint GetNumberRectAbsent()
        {
            return NumberRectAbsent.Value;
        }
        private uint GetNumberRectActive()
        {
            return NumberRectActive.Value;
        }
        private uint GetNumberRectRemoteOff()
        {
            return NumberRectRemoteOff.Value;
        }
        private uint GetNumberRectDcFail()
        {
            return NumberRectDcFail.Value;
        }
        private uint GetNumberRectOvt()
        {
            return NumberRectOvt.Value;
        }
        private uint GetNumberRectAcFail()
        {
            return NumberRectAcFail.Value;
        }

        /// <summary>
        /// Getters convert the live float to the raw value through the named delegate's
        /// SetDelegate; the matching setters further down convert a raw value back with
        /// GetDelegate.
        /// </summary>
        private uint GetDcOutputVoltage()
        {
            return FloatDivideBy100FromUint16.SetDelegate(MyDcOutput.Voltage.Value);
        }
        private uint GetDcOutputCurrent()
        {
            return FloatFromSint16DivBy10.SetDelegate(MyDcOutput.Current.Value);
        }
        private uint GetBatteryCurrent()
        {
            return FloatFromSint16DivBy10.SetDelegate(MyBattery.Current.Value);
        }
        private uint GetBatteryTemperature()
        {
            return FloatFromSint16DivBy10.SetDelegate(MyBattery.Temperature.Value);
        }
        private uint GetPhase1Voltage()
        {
            return FloatFromSint16DivBy10.SetDelegate(Phase1Voltage.Value);
        }
        private uint GetPhase2Voltage()
        {
            return FloatFromSint16DivBy10.SetDelegate(Phase2Voltage.Value);
        }
        private uint GetPhase3Voltage()
        {
            return FloatFromSint16DivBy10.SetDelegate(Phase3Voltage.Value);
        }
        /// <summary>
        /// The current is scaled by 10 and truncated, so 12.37 A reads 123.
        /// </summary>
        private uint GetRectifier1Current()
        {
            return (uint)(TryGetRectifierCurrent(1) * 10.0f);
        }
        private uint GetRectifier2Current()
        {
            return (uint)(TryGetRectifierCurrent(2) * 10.0f);
        }
        private uint GetRectifier3Current()
        {
            return (uint)(TryGetRectifierCurrent(3) * 10.0f);
        }
        private uint GetRectifier4Current()
        {
            return (uint)(TryGetRectifierCurrent(4) * 10.0f);
        }
        private uint GetRectifier5Current()
        {
            return (uint)(TryGetRectifierCurrent(5) * 10.0f);
        }
        private uint GetRectifier6Current()
        {
            return (uint)(TryGetRectifierCurrent(6) * 10.0f);
        }
        /// <summary>
        /// Returns the vector stored by the last RefreshSlowStandard pass that found ADIO node 0.
        /// </summary>
        private uint GetAlarmRelayVector()
        {
            return RelayVector;
        }
        private uint GetVbusFloat25()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.Float25.Value);
        }
        /// <summary>
        /// Setters do not write DcSysConfiguration directly; they format the converted number with
        /// StringMgr.TheNumberFormat and pass the text to the config element's Set.
        /// </summary>
        private void SetVbusFloat25(uint val)
        {
            EcDcBusVotageAt25.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetVbusExtraLow()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.ExtraLow.Value);
        }
        private void SetVbusExtraLow(uint val)
        {
            EcDcBusVoltageExtraLow.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetVbusLow()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.Low.Value);
        }
        private void SetVbusLow(uint val)
        {
            EcDcBusVoltageLow.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetVbusHigh()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.High.Value);
        }
        private void SetVbusHigh(uint val)
        {
            EcDcBusVoltageHigh.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetVbusExtraHigh()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.Vbus.ExtraHigh.Value);
        }
        private void SetVbusExtraHigh(uint val)
        {
            EcDcBusVoltageExtraHigh.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetTempCompensationSlope()
        {
            return OdIntDelegateIntFromSint16.SetDelegate(DcSysConfiguration.TempCompensation.Slope.Value);
        }
        private void SetTempCompensationSlope(uint val)
        {
            EcTemperatureCompensationSlope.Set(OdIntDelegateIntFromSint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetBatteryChargeCurrentLimit()
        {
            return FloatFromSint16DivBy10.SetDelegate(DcSysConfiguration.BatteryCfg.ChLim1.Value);
        }
        private void SetBatteryChargeCurrentLimit(uint val)
        {
            EcBatteryChargeCurrentLimit.Set(FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        /// <summary>
        /// Reads the system's total battery capacity, while the setter writes
        /// EcBatteryStringCapacity.
        /// </summary>
        private uint GetBatteryStringCapacity()
        {
            return FloatFromSint16DivBy10.SetDelegate(MyDcSystem.GetTotalBatteryCapacity());
        }
        private void SetBatteryStringCapacity(uint val)
        {
            EcBatteryStringCapacity.Set(FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetBatteryTemperatureLow()
        {
            return FloatFromSint16DivBy10.SetDelegate(DcSysConfiguration.BatteryCfg.TempLow.Value);
        }
        private void SetBatteryTemperatureLow(uint val)
        {
            EcBatteryTemperatureLow.Set(FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetBatteryTemperatureHigh()
        {
            return FloatFromSint16DivBy10.SetDelegate(DcSysConfiguration.BatteryCfg.TempHigh.Value);
        }
        private void SetBatteryTemperatureHigh(uint val)
        {
            EcBatteryTemperatureHigh.Set(FloatFromSint16DivBy10.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetEqualizeAutomatic()
        {
            return DcSysConfiguration.MyConfigBoost.EnableAutoEqualize.Value ? (uint)1 : (uint)0;
        }
        /// <summary>
        /// Only 1 and 0 are accepted; any other raw value leaves the setting unchanged.
        /// </summary>
        private void SetEqualizeAutomatic(uint val)
        {
            if (val == 1)
            {
                EcEqualizeAutomatic.Set("True");
            }
            else if (val == 0)
            {
                EcEqualizeAutomatic.Set("False");
            }
        }
        private uint GetEqualizeActivationLowVoltage()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.MyConfigBoost.ArmingLowVoltage.Value);
        }
        private void SetEqualizeActivationLowVoltage(uint val)
        {
            EcEqualizeActivationLowVoltage.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetEqualizeTerminationVoltage()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.MyConfigBoost.EqualizeVoltage.Value);
        }
        private void SetEqualizeTerminationVoltage(uint val)
        {
            EcEqualizeTerminationVoltage.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        /// <summary>
        /// Currents here use FloatDivideBy10FromUint16 instead of the FloatDivideBy100FromUint16
        /// used for voltages above.
        /// </summary>
        private uint GetEqualizeTerminationCurrent()
        {
            return FloatDivideBy10FromUint16.SetDelegate(DcSysConfiguration.MyConfigBoost.TerminationCurrentThreshold.Value);
        }
        private void SetEqualizeTerminationCurrent(uint val)
        {
            EcEqualizeTerminationCurrent.Set(FloatDivideBy10FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetEqualizeTerminationTime()
        {
            return OdUIntDelegateNothing.SetDelegate(DcSysConfiguration.MyConfigBoost.TerminationTime.Value);
        }
        private void SetEqualizeTerminationTime(uint val)
        {
            EcEqualizeTerminationTime.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetBatteryTestInterval()
        {
            return OdUIntDelegateNothing.SetDelegate(DcSysConfiguration.MyConfigTestBat.DaysPeriod.Value);
        }
        private void SetBatteryTestInterval(uint val)
        {
            EcBatteryTestInterval.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetBatteryTestDischargeRatio()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.MyConfigTestBat.DischargeRatioCapacity.Value);
        }
        private void SetBatteryTestDischargeRatio(uint val)
        {
            EcBatteryTestDischargeRatio.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetBatteryTestEndVoltage()
        {
            return FloatDivideBy100FromUint16.SetDelegate(DcSysConfiguration.MyConfigTestBat.EndVoltage.Value);
        }
        private void SetBatteryTestEndVoltage(uint val)
        {
            EcBatteryTestEndVoltage.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetBatteryTestDischargeCurrent()
        {
            return FloatDivideBy10FromUint16.SetDelegate(DcSysConfiguration.MyConfigTestBat.DischargeCurrent.Value);
        }
        private void SetBatteryTestDischargeCurrent(uint val)
        {
            EcBatteryTestDischargeCurrent.Set(FloatDivideBy10FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetBatteryTestMinimalDischargeCurrent()
        {
            return FloatDivideBy10FromUint16.SetDelegate(DcSysConfiguration.MyConfigTestBat.DischargeCurrentMin.Value);
        }
        private void SetBatteryTestMinimalDischargeCurrent(uint val)
        {
            EcBatteryTestMinimalDischargeCurrent.Set(FloatDivideBy10FromUint16.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        private uint GetBatteryTestTimeOut()
        {
            return OdUIntDelegateNothing.SetDelegate(DcSysConfiguration.MyConfigTestBat.TimeOutInMinutes.Value);
        }
        private void SetBatteryTestTimeOut(uint val)
        {
            EcBatteryTestTimeOut.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        /// <summary>
        /// Reads ConfMinimalNumberOfRectifiers, while the setter writes
        /// EcMinimalNumberOfPresentRectifiers.
        /// </summary>
        private uint GetMinimalNumberOfPresentRectifiers()
        {
            return OdUIntDelegateNothing.SetDelegate(ConfMinimalNumberOfRectifiers);
        }
        private void SetMinimalNumberOfPresentRectifiers(uint val)
        {
            EcMinimalNumberOfPresentRectifiers.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheNumberFormat));
        }
        /// <summary>
        /// Packs active alarms into a 32-bit field, skipping alarms whose severity is
        /// Indeterminate. Ids below 25 use bit id - 1, so id 3 sets bit 2; ids 25 to 37 use bit id
        /// - 6, so id 30 sets bit 24; higher ids are not reported.
        /// </summary>
        private uint GetActiveAlarmsBitField()
        {
            var s = 0;

            try
            {
                // An exception, for instance from this cast, is swallowed and the bits gathered so
                // far are returned.
                var alarms = (Collection<ElementAlarm>)TableAlarm;
                for (var i = 0; i < alarms.Count; i++)
                {
                    if (alarms[i].IsOn && alarms[i].SeverityType != SeverityType.Indeterminate)
                    {
                        if (alarms[i].Id < 25)
                        {
                            s |= 1 << (int)(alarms[i].Id - 1);
                        }
                        else if (alarms[i].Id >= 25 && alarms[i].Id <= 37)
                        {
                            s |= 1 << (int)(alarms[i].Id - 1 - 5);
                        }
                    }
                }
            }
            catch(Exception)
            { }

            return (uint)s;
        }
        /// <summary>
        /// Each getter and setter pair forwards a fixed alarm id to TryGetRelay or TrySetRelay; the
        /// raw value is cast to int before the range check.
        /// </summary>
        private uint GetRelayOfAlarm1()
        {
            return TryGetRelay(1);
        }
        private void SetRelayOfAlarm1(uint val)
        {
            TrySetRelay(1, (int)val);
        }
        private uint GetRelayOfAlarm2()
        {
            return TryGetRelay(2);
        }
        private void SetRelayOfAlarm2(uint val)
        {
            TrySetRelay(2, (int)val);
        }
        private uint GetRelayOfAlarm3()
        {
            return TryGetRelay(3);
        }
        private void SetRelayOfAlarm3(uint val)
        {
            TrySetRelay(3, (int)val);
        }
        private uint GetRelayOfAlarm4()
        {
            return TryGetRelay(4);
        }
        private void SetRelayOfAlarm4(uint val)
        {
            TrySetRelay(4, (int)val);
        }
        private uint GetRelayOfAlarm5()
        {
            return TryGetRelay(5);
        }
        private void SetRelayOfAlarm5(uint val)
        {
            TrySetRelay(5, (int)val);
        }
        private uint GetRelayOfAlarm6()
        {
            return TryGetRelay(6);
        }
        private void SetRelayOfAlarm6(uint val)
        {
            TrySetRelay(6, (int)val);
        }
        private uint GetRelayOfAlarm7()
        {
            return TryGetRelay(7);
        }
        private void SetRelayOfAlarm7(uint val)
        {
            TrySetRelay(7, (int)val);
        }
        private uint GetRelayOfAlarm8()
        {
            return TryGetRelay(8);
        }
        private void SetRelayOfAlarm8(uint val)
        {
            TrySetRelay(8, (int)val);
        }
        private uint GetRelayOfAlarm9()
        {
            return TryGetRelay(9);
        }
        private void SetRelayOfAlarm9(uint val)
        {
            TrySetRelay(9, (int)val);
        }
        private uint GetRelayOfAlarm10()
        {
            return TryGetRelay(10);
        }
        private void SetRelayOfAlarm10(uint val)
        {
            TrySetRelay(10, (int)val);
        }
        private uint GetRelayOfAlarm11()
        {
            return TryGetRelay(11);
        }
        private void SetRelayOfAlarm11(uint val)
        {
            TrySetRelay(11, (int)val);
        }
        private uint GetRelayOfAlarm12()
        {
            return TryGetRelay(12);
        }
        private void SetRelayOfAlarm12(uint val)
        {
            TrySetRelay(12, (int)val);
        }
        private uint GetRelayOfAlarm13()
        {
            return TryGetRelay(13);
        }
        private void SetRelayOfAlarm13(uint val)
        {
            TrySetRelay(13, (int)val);
        }
        private uint GetRelayOfAlarm14()
        {
            return TryGetRelay(14);
        }
        private void SetRelayOfAlarm14(uint val)
        {
            TrySetRelay(14, (int)val);
        }
        private uint GetRelayOfAlarm15()
        {
            return TryGetRelay(15);
        }
        private void SetRelayOfAlarm15(uint val)
        {
            TrySetRelay(15, (int)val);
        }
        private uint GetRelayOfAlarm16()
        {
            return TryGetRelay(16);
        }
        private void SetRelayOfAlarm16(uint val)
        {
            TrySetRelay(16, (int)val);
        }
        private uint GetRelayOfAlarm17()
        {
            return TryGetRelay(17);
        }
        private void SetRelayOfAlarm17(uint val)
        {
            TrySetRelay(17, (int)val);
        }
        private uint GetRelayOfAlarm18()
        {
            return TryGetRelay(18);
        }
        private void SetRelayOfAlarm18(uint val)
        {
            TrySetRelay(18, (int)val);
        }
        private uint GetRelayOfAlarm19()
        {
            return TryGetRelay(19);
        }
        private void SetRelayOfAlarm19(uint val)
        {
            TrySetRelay(19, (int)val);
        }
        private uint GetRelayOfAlarm20()
        {
            return TryGetRelay(20);
        }
        private void SetRelayOfAlarm20(uint val)
        {
            TrySetRelay(20, (int)val);
        }
        private uint GetRelayOfAlarm21()
        {
            return TryGetRelay(21);
        }
        private void SetRelayOfAlarm21(uint val)
        {
            TrySetRelay(21, (int)val);
        }
        private uint GetRelayOfAlarm22()
        {
            return TryGetRelay(22);
        }
        private void SetRelayOfAlarm22(uint val)
        {
            TrySetRelay(22, (int)val);
        }
        private uint GetRelayOfAlarm23()
        {
            return TryGetRelay(23);
        }
        private void SetRelayOfAlarm23(uint val)
        {
            TrySetRelay(23, (int)val);
        }
        private uint GetRelayOfAlarm24()
        {
            return TryGetRelay(24);
        }
        private void SetRelayOfAlarm24(uint val)
        {
            TrySetRelay(24, (int)val);
        }
        private uint GetRelayOfAlarm25()
        {
            return TryGetRelay(25);
        }
        private void SetRelayOfAlarm25(uint val)
        {
            TrySetRelay(25, (int)val);
        }
        private uint GetRelayOfAlarm26()
        {
            return TryGetRelay(26);
        }
        private void SetRelayOfAlarm26(uint val)
        {
            TrySetRelay(26, (int)val);
        }
        private uint GetRelayOfAlarm27()
        {
            return TryGetRelay(27);
        }
        private void SetRelayOfAlarm27(uint val)
        {
            TrySetRelay(27, (int)val);
        }
        private uint GetRelayOfAlarm28()
        {
            return TryGetRelay(28);
        }
        private void SetRelayOfAlarm28(uint val)
        {
            TrySetRelay(28, (int)val);
        }
        private uint GetRelayOfAlarm29()
        {
            return TryGetRelay(29);
        }
        private void SetRelayOfAlarm29(uint val)
        {
            TrySetRelay(29, (int)val);
        }
        private uint GetRelayOfAlarm30()
        {
            return TryGetRelay(30);
        }
        private void SetRelayOfAlarm30(uint val)
        {
            TrySetRelay(30, (int)val);
        }
        private uint GetRelayOfAlarm31()
        {
            return TryGetRelay(31);
        }
        private void SetRelayOfAlarm31(uint val)
        {
            TrySetRelay(31, (int)val);
        }
        private uint GetRelayOfAlarm32()
        {
            return TryGetRelay(32);
        }
        /// <summary>
        /// The last pair covers alarm id 32, the highest 0x2031 subindex registered in
        /// InitVodDCStd.
        /// </summary>
        private void SetRelayOfAlarm32(uint val)
        {
            TrySetRelay(32, (int)val);
        }
        /// <summary>
        /// Read from the primary network interface as a packed uint on each request.
        /// </summary>
        private uint GetPrimaryIpAddress()
        {
            return CompasGlobals.NetworkConfig.NetworkInterfaceInfoPrimary.MyIpUint();
        }
        private uint GetPrimaryNetworkMask()
        {
            return CompasGlobals.NetworkConfig.NetworkInterfaceInfoPrimary.MyMaskUint();
        }

        #endregion VODdcStd
    }
}
