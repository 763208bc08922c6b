using System;
using System.Collections.Generic;
using System.Globalization;
using NCrontab;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Models
{
    /// <summary>
    /// Settings of the battery test of a DC system: how it ends, its limits, and when it runs by
    /// itself (every DaysPeriod days, or on the minutes a cron rule gives; times are local).
    /// </summary>
    public class ConfigTestBat
    {
        public BatteryTestType TestType;
        public uint DaysPeriod;
        public float DischargeRatioCapacity;
        public float EndVoltage;
        public float DischargeCurrent;
        public float DischargeCurrentMin;
        public uint TimeOutInMinutes;
        public uint OnlyAfterNoACfailMinutes;

        private string _cronRule = "";
        private CrontabSchedule _cronSchedule;

        public ConfigTestBat(BatteryTestType testType, uint daysPeriod, float dischargeRatioCapacity, float endVoltage,
            float dischargeCurrent, float dischargeCurrentMin, uint timeOutInMinutes, uint onlyAfterNoACfailMinutes)
        {
            TestType = testType;
            DaysPeriod = daysPeriod;
            DischargeRatioCapacity = dischargeRatioCapacity;
            EndVoltage = endVoltage;
            DischargeCurrent = dischargeCurrent;
            DischargeCurrentMin = dischargeCurrentMin;
            TimeOutInMinutes = timeOutInMinutes;
            OnlyAfterNoACfailMinutes = onlyAfterNoACfailMinutes;
        }

        /// <summary>
        /// The cron rule of the scheduled tests; empty when none is set.
        /// </summary>
        public string CronRule
        {
            get { return _cronRule; }
        }

        public string TestCronRule
        {
            get { return CronRule; }
            set { SetCronRule(value); }
        }

        /// <summary>
        /// Takes a new cron rule (an empty one removes the schedule); a rule that does not read
        /// leaves the current one and gives false.
        /// </summary>
        public bool SetCronRule(string rule)
        {
            if (string.IsNullOrEmpty(rule))
            {
                _cronRule = "";
                _cronSchedule = null;
                return true;
            }
            try
            {
                _cronSchedule = CrontabSchedule.Parse(rule);
                _cronRule = rule;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The next number times the schedule starts a test, in increasing order.
        /// </summary>
        public List<DateTime> GetNextBatTestDateTime(uint number)
        {
            var dates = new List<DateTime>();
            CrontabSchedule schedule = _cronSchedule;
            if (schedule == null)
                return dates;
            DateTime from = DateTime.Now;
            for (uint i = 0; i < number; i++)
            {
                from = schedule.GetNextOccurrence(from);
                dates.Add(from);
            }
            return dates;
        }

        public string GetNextScheduledBatteryTestString()
        {
            List<DateTime> next = GetNextBatTestDateTime(1);
            return next.Count == 0 ? "" : next[0].ToString("s", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True during a minute the schedule gives.
        /// </summary>
        public bool MustStartScheduledBatteryTestThisMinute
        {
            get
            {
                CrontabSchedule schedule = _cronSchedule;
                if (schedule == null)
                    return false;
                DateTime now = DateTime.Now;
                var minute = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, now.Kind);
                return schedule.GetNextOccurrence(minute.AddSeconds(-1)) == minute;
            }
        }
    }
}
