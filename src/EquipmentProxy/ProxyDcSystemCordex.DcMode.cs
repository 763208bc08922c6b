using System;
using ZalmeMex.Elements;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    /// <summary>
    /// The DC mode state machine and the regulation debug trace of the Cordex DC system, the same
    /// as those of ProxyDcSystemDpc, which runs the same modes on the same fields.
    /// </summary>
    public partial class ProxyDcSystemCordex : ProxyDcSystem
    {

        /// <summary>
        /// Changes Dc mode. It is the most important function for the top level instance of [ProxyDcSystemCordex]. It
        /// realizes the state machine of the DC System.
        /// </summary>
        /// <param name="dcmode"></param>
        public void ChangeDcMode(SomeEnum.DCMode dcmode)
        {
            // Re-entering the current mode would restart its timers and log a second event, so a
            // request for the same mode is ignored.
            if (dcmode == MyDCMode)
                return;

            // Mode timers such as the battery test timeout and the equalize duration are measured
            // from this tick stamp, so it is taken on every real transition.
            _tickstampLastModeChange = CompasStaticVars.CachedTickCount;
            _timeLastModeChange = CompasStaticVars.CachedNow;

            // Exit actions run on the old mode before MyDCMode is overwritten. ExitBatteryTestMode
            // needs MyDCMode to still be BatteryTest, and the end timestamps must belong to the
            // mode that is being left.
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

                        // Leaving a test that has not finished counts as a cancel. The false
                        // argument keeps ExitBatteryTestMode from requesting another mode change
                        // while this one is in progress.
                        if (_myBatteryTestState == SomeEnum.BatteryTestState.OnGoing)
                        {
                            ExitBatteryTestMode(SomeEnum.BatteryTestState.FailedCanceled, false);
                        }
                    }
                    break;

                case SomeEnum.DCMode.Equalize:
                    {
                        // The arming flag is cleared once equalize ends. A new auto equalize needs
                        // the bus to drop below the arming voltage again.
                        ArmedThresholdLowVoltageForEqualize = false;
                        _equalizeRemainingTime = 0.0f;
                        _tickstampLastEqualizeEnd = CompasStaticVars.CachedTickCount;
                        _timeLastEqualizeEnd = CompasStaticVars.CachedNow;

                    }
                    break;
            }


            MyPreviousDCMode = MyDCMode;
            MyDCMode = dcmode;

            // Entry actions run after the new mode is assigned. In BatteryTest the integration is
            // reset to the test start time before the state becomes OnGoing.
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
                        // Starts the current integration from the test start, so the discharged
                        // capacity counts only this test.
                        UpdateCurrentIntegrationInfo(_timeLastBatTestStart);

                        _myPreviousBatteryTestState = _myBatteryTestState;
                        _myBatteryTestState = SomeEnum.BatteryTestState.OnGoing;
                    }
                    break;

                case SomeEnum.DCMode.Equalize:
                    {
                        // Clears the battery-current termination tracking, so a crossing recorded
                        // in an earlier equalize cannot end this one early.
                        _tickEquCrossedCurrentThresold = 0;
                        _crossedEqualizeCurrentThresold = false;
                        _tickstampLastEqualizeStart = CompasStaticVars.CachedTickCount;
                        _timeLastEqualizeStart = CompasStaticVars.CachedNow;

                    }
                    break;


            }

            MyDcSystem.AddEvent(
                new ElementEvent(0, new StrPtrEventName(CStr.Event.DCModeChanged, StrPtr.New(SomeEnum.DCModeToString(MyDCMode))),
                                CStr.Gen.System,
                                null,
                                SomeEnum.SeverityType.None,
                                SomeEnum.EventType.Information));
        }

        public void DebugMsg(string msg)
        {
            if (CompasStaticVars.CompasMode == CompasMode.Pc)
            {
                Console.WriteLine(msg);
            }
            CompasMonitoringGlobals.Debug.DebugStringsRegulation.AddString(msg);
        }
    }
}
