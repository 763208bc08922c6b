/*
 * Runs every DC mode transition through ChangeDcMode, which first closes the old mode (end stamps,
 * cancelling a battery test still going on, disarming equalize), then swaps the current and
 * previous mode, then opens the new one (start stamps, current integration, test state, equalize
 * threshold reset) and last posts an information event. The derived proxies supply the two
 * abstract methods, which this state machine calls in the middle of a transition. The tick and
 * time stamps it writes are shared with the derived classes, which read them. DebugMsg sends
 * regulation trace text to the monitoring debug strings.
 */
using System;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    /// <summary>
    /// The DC mode state machine (float, equalize, battery test, mains failure) and the regulation
    /// debug trace that ProxyDcSystemCordex and ProxyDcSystemDpc both run, on the mode and the
    /// start/end stamps of each mode that they share.
    /// </summary>
    public abstract class ProxyDcSystemWithDcMode : ProxyDcSystem
    {
        /// <summary>
        /// Only ChangeDcMode writes these two here, so the previous mode is always the mode that
        /// was left at the last real change.
        /// </summary>
        public DCMode MyDCMode;
        public DCMode MyPreviousDCMode;

        protected BatteryTestState _myBatteryTestState;
        protected BatteryTestState _myPreviousBatteryTestState;

        /// <summary>
        /// Cleared on every exit from Equalize, so an arming made during one equalize never carries
        /// into the next.
        /// </summary>
        public bool ArmedThresholdLowVoltageForEqualize;
        protected float _equalizeRemainingTime;

        /// <summary>
        /// Tick stamps start at the construction tick, while the start and end times built with new
        /// DateTime() equal DateTime.MinValue until their first transition.
        /// </summary>
        protected int _tickstampLastModeChange = CompasStaticVars.CachedTickCount;
        protected DateTime _timeLastModeChange = CompasStaticVars.CachedNow;
        protected int _tickstampLastMainsFailStart = CompasStaticVars.CachedTickCount;
        protected DateTime _timeLastMainsFailStart = new DateTime();
        protected int _tickstampLastMainsFailEnd = CompasStaticVars.CachedTickCount;
        protected DateTime _timeLastMainsFailEnd = new DateTime();
        protected int _tickstampLastBatTestStart = CompasStaticVars.CachedTickCount;
        protected DateTime _timeLastBatTestStart = new DateTime();
        protected int _tickstampLastBatTestEnd = CompasStaticVars.CachedTickCount;
        protected DateTime _timeLastBatTestEnd = DateTime.MinValue;
        protected int _tickstampLastEqualizeStart = CompasStaticVars.CachedTickCount;
        protected DateTime _timeLastEqualizeStart = new DateTime();
        protected int _tickstampLastEqualizeEnd = CompasStaticVars.CachedTickCount;
        protected DateTime _timeLastEqualizeEnd = new DateTime();
        /// <summary>
        /// Both are reset only when Equalize is entered, so every equalize run starts with the
        /// current threshold not yet crossed.
        /// </summary>
        protected bool _crossedEqualizeCurrentThresold;
        protected int _tickEquCrossedCurrentThresold;

        protected ProxyDcSystemWithDcMode(DcSystem dcsystem)
            : base(dcsystem)
        {
        }

        /// <summary>
        /// Starts the battery current integration from the given time (the start of a battery test).
        /// </summary>
        public abstract void UpdateCurrentIntegrationInfo(DateTime startTime);

        /// <summary>
        /// Ends the running battery test with the given state; with decideToChangeOfMode the system
        /// also leaves the battery test mode.
        /// </summary>
        public abstract void ExitBatteryTestMode(SomeEnum.BatteryTestState btstate, bool decideToChangeOfMode);

        #region change DC mode

        /// <summary>
        /// Changes Dc mode. It is the most important function for the top level instance of [ProxyDcSystemDpc]. It
        /// realizes the state machine of the DC System.
        /// </summary>
        /// <param name="dcmode"></param>
        public void ChangeDcMode(SomeEnum.DCMode dcmode)
        {
            // A request for the mode already running returns early, with no stamps and no event,
            // so MyPreviousDCMode never becomes equal to MyDCMode.
            if (dcmode == MyDCMode)
                return;

            _tickstampLastModeChange = CompasStaticVars.CachedTickCount;
            _timeLastModeChange = CompasStaticVars.CachedNow;

            // Exit actions switch on the old mode, so they must run before MyDCMode is reassigned.
            switch (MyDCMode)
            {
                case SomeEnum.DCMode.ACFailure:
                    {
                        _tickstampLastMainsFailEnd = CompasStaticVars.CachedTickCount;
                        _timeLastMainsFailEnd = CompasStaticVars.CachedNow;

                    }
                    break;

                case SomeEnum.DCMode.BatteryTest:
                    {
                        _tickstampLastBatTestEnd = CompasStaticVars.CachedTickCount;
                        _timeLastBatTestEnd = CompasStaticVars.CachedNow;

                        // ExitBatteryTestMode runs while MyDCMode still reads BatteryTest, and
                        // false keeps it from asking for a mode change that this call is already
                        // making.
                        if (_myBatteryTestState == SomeEnum.BatteryTestState.OnGoing)
                        {
                            ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedCanceled, false);
                        }
                    }
                    break;

                case SomeEnum.DCMode.Equalize:
                    {
                        ArmedThresholdLowVoltageForEqualize = false;
                        // A remaining time left over from an interrupted equalize would otherwise
                        // still show once the system is back in float.
                        _equalizeRemainingTime = 0.0f;
                        _tickstampLastEqualizeEnd = CompasStaticVars.CachedTickCount;
                        _timeLastEqualizeEnd = CompasStaticVars.CachedNow;

                    }
                    break;
            }


            // The previous mode is saved first; swapping these two lines would lose the old mode.
            MyPreviousDCMode = MyDCMode;
            MyDCMode = dcmode;

            switch (MyDCMode)
            {
                case SomeEnum.DCMode.ACFailure:
                    {
                        _tickstampLastMainsFailStart = CompasStaticVars.CachedTickCount;
                        _timeLastMainsFailStart = CompasStaticVars.CachedNow;

                    }
                    break;

                case SomeEnum.DCMode.BatteryTest:
                    {
                        _tickstampLastBatTestStart = CompasStaticVars.CachedTickCount;
                        _timeLastBatTestStart = CompasStaticVars.CachedNow;
                        // The integration starts from the same instant just stamped as the test
                        // start.
                        UpdateCurrentIntegrationInfo(_timeLastBatTestStart);

                        // The old test state is kept as the previous one before OnGoing is set,
                        // and OnGoing is what the exit from BatteryTest checks to cancel an
                        // unfinished test.
                        _myPreviousBatteryTestState = _myBatteryTestState;
                        _myBatteryTestState = SomeEnum.BatteryTestState.OnGoing;
                    }
                    break;

                case SomeEnum.DCMode.Equalize:
                    {
                        _tickEquCrossedCurrentThresold = 0;
                        _crossedEqualizeCurrentThresold = false;
                        _tickstampLastEqualizeStart = CompasStaticVars.CachedTickCount;
                        _timeLastEqualizeStart = CompasStaticVars.CachedNow;

                    }
                    break;


            }

            // Posted after both switches, so the event names the new mode in MyDCMode.
            MyDcSystem.AddEvent(
                new ElementEvent(0, new StrPtrEventName(CStr.Event.DCModeChanged, StrPtr.New(SomeEnum.DCModeToString(MyDCMode))),
                                CStr.Gen.System,
                                null,
                                SomeEnum.SeverityType.None,
                                SomeEnum.EventType.Information));
        }

        #endregion

        public void DebugMsg(string msg)
        {
            // The console copy is printed only in Pc mode, but every message is added to the
            // regulation debug strings.
            if (CompasStaticVars.CompasMode == CompasMode.Pc)
            {
                Console.WriteLine(msg);
            }
            CompasMonitoringGlobals.Debug.DebugStringsRegulation.AddString(msg);
        }
    }
}
