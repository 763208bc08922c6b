using System;
using System.Collections.Generic;
using Microsoft.Win32;
using ZalmeMex.Monitoring;

namespace ZalmeMex.TimeLib
{
    /// <summary>
    /// Uptime and clock helpers of one monitoring instance.
    /// </summary>
    public class Time
    {
        private readonly CompasGlobals _compasMonitoringGlobals;

        /// <summary>
        /// When the application started (UTC); uptime is counted from here.
        /// </summary>
        public DateTime StartTimeUTC;

        public Time(CompasGlobals compasMonitoringGlobals)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
            StartTimeUTC = DateTime.UtcNow;
        }

        /// <summary>
        /// If the clock went back behind the start time, the start is pulled back to now, so the
        /// uptime never goes negative.
        /// </summary>
        public TimeSpan GetUptime()
        {
            DateTime now = DateTime.UtcNow;
            if (now < StartTimeUTC)
            {
                StartTimeUTC = now;
            }
            return now - StartTimeUTC;
        }

        /// <summary>
        /// Ids of the time zones the operating system knows.
        /// </summary>
        public List<string> GetTimeZones()
        {
            var timeZones = new List<string>();
            foreach (TimeZoneInfo timeZone in TimeZoneInfo.GetSystemTimeZones())
            {
                timeZones.Add(timeZone.Id);
            }
            return timeZones;
        }

        /// <summary>
        /// Writes a registry key, given by its predefined handle (0x80000002 is
        /// HKEY_LOCAL_MACHINE, 0x80000001 HKEY_CURRENT_USER), to its store, so that changes made
        /// under it are kept.
        /// </summary>
        public static void RegFlushKey(uint hKey)
        {
            RegistryKey key = hKey == 0x80000002 ? Registry.LocalMachine : hKey == 0x80000001 ? Registry.CurrentUser : null;
            if (key != null)
            {
                key.Flush();
            }
        }

        /// <summary>
        /// A real-time clock that lost its time after a power cut reads a date before 2000. The
        /// uptime is then counted again from now and the fault is logged.
        /// </summary>
        public void CorrectRtcBugIfNecessary()
        {
            if (DateTime.Now.Year < 2000)
            {
                _compasMonitoringGlobals.Debug.AddToListDebug("RTC lost its time: " + DateTime.Now.ToString(CompasStaticVars.TheCultureInfo));
                StartTimeUTC = DateTime.UtcNow;
            }
        }
    }
}
