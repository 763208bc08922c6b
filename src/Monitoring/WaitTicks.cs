/*
 * Holds the period timers for the monitor loop's periodic jobs: node checks every 1500 ms, slow
 * refresh every 1000 ms, CANopen refresh requests every 10 ms and event posting every
 * PeriodSendPostEventsSecond seconds.
 */
using System;
using ZalmeMex.TimeLib;

namespace ZalmeMex.Monitoring
{
    public class WaitTicks
    {
        private const uint PeriodCheckNodes = 1500;
        private const uint PeriodSlowRefresh = 1000;
        private const uint PeriodAskCANOpenRefresh = 10;
        public uint PeriodSendPostEventsSecond;
        public WaitForTicks WaitCheckNodes;
        public WaitForTicks WaitSlowRefresh;
        public WaitForTicks WaitAskCANOpenRefresh;
        public WaitForTicks WaitSendPostEvents;

        public WaitTicks()
        {
            // Must be set before ResetSendPostEvents below reads it, otherwise that timer would be
            // built with a period of 0 seconds.
            PeriodSendPostEventsSecond = 2;
            ResetCheckNodes();
            ResetSlowRefresh();
            ResetAskCanOpenRefresh();
            ResetSendPostEvents();
        }
        /// <summary>
        /// Each Reset method replaces its public timer with a new one built from the period.
        /// </summary>
        public void ResetCheckNodes()
        {
            WaitCheckNodes = new WaitForTicks(TimeSpan.FromMilliseconds(PeriodCheckNodes));
        }
        public void ResetSlowRefresh()
        {
            WaitSlowRefresh = new WaitForTicks(TimeSpan.FromMilliseconds(PeriodSlowRefresh));
        }
        public void ResetAskCanOpenRefresh()
        {
            WaitAskCANOpenRefresh = new WaitForTicks(TimeSpan.FromMilliseconds(PeriodAskCANOpenRefresh));
        }
        /// <summary>
        /// The period is read only here, so a change to PeriodSendPostEventsSecond takes effect
        /// only on the next call.
        /// </summary>
        public void ResetSendPostEvents()
        {
            WaitSendPostEvents = new WaitForTicks(TimeSpan.FromSeconds(PeriodSendPostEventsSecond));
        }
    }
}
