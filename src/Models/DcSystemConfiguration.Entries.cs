/*
 * Builds the bounded settings entries of each settings group of a DC system configuration from a
 * built preset chosen by nominal voltage. Each of the five nested group constructors calls
 * GetDefaultModel to get the preset and a voltage factor. It then reads the value, minimum and
 * maximum sets of its group and passes each triple through Scaled, with the voltage factor,
 * DcConfigExtender's current factor, or 1. Time, count and flag settings are copied without
 * scaling, and a few bounds are fixed here rather than taken from the preset. The battery test
 * group also keeps the preset's test object and forwards its cron schedule calls to it.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Models
{
    /// <summary>
    /// The entry-valued forms of the settings of a DC system configuration, as ProxyDcSystemRect and
    /// the proxies deriving from it bind them to their config elements (each value an entry with its
    /// Min and Max). Inside DcSystemConfiguration they take the place of the float Config* classes of
    /// DcSystemModel, which the running ProxyDcSystemCar keeps.
    /// Defaults: the DcSystemModel preset of the nominal voltage (value, Min, Max of its Config*
    /// groups); a nominal voltage without a preset takes the 48 V one scaled through DcConfigExtender.
    /// Currents are scaled through DcConfigExtender against its 100 A reference.
    /// </summary>
    public partial class DcSystemConfiguration
    {
        /// <summary>
        /// Two decimals, shared by every float entry built in this file, including those made
        /// through Scaled.
        /// </summary>
        private const string FloatFormat = "F2";

        /// <summary>
        /// The built preset whose values are the defaults, and the factor its voltages are scaled by
        /// (1 where the preset is of the nominal voltage).
        /// </summary>
        private DcSystemModel GetDefaultModel(out float voltageScale)
        {
            // An out parameter has to be set on every return path; each preset match below keeps
            // this 1, so its values pass through unscaled.
            voltageScale = 1;
            // The nominal voltage the configuration holds at the moment a group is built, so
            // groups built after it changes follow the new value.
            float v = NominalVoltage.Value;
            // Floats are matched within 0.1 rather than exactly: 24.05 takes the 24 V preset,
            // while 24.2 matches no preset and falls through to the scaled 48 V one.
            if (Math.Abs(v - 24) < 0.1F) return DcSystemModel.DcSystem6X1500W24V;
            if (Math.Abs(v - 48) < 0.1F) return DcSystemModel.DcSystem6X1800W;
            if (Math.Abs(v - 96) < 0.1F) return DcSystemModel.DcSystem6X3Kw96V;
            if (Math.Abs(v - 110) < 0.1F) return DcSystemModel.DcSystem6X3Kw110V;
            if (Math.Abs(v - 125) < 0.1F) return DcSystemModel.DcSystem6X3Kw125V;
            if (Math.Abs(v - 300) < 0.1F) return DcSystemModel.DcSystem6X3Kw300V;
            // Only reached when no listed voltage matched, so only here does the factor differ
            // from 1.
            voltageScale = new DcConfigExtender(this).ScaleFactorVoltage;
            return DcSystemModel.DcSystem6X1800W;
        }

        /// <summary>
        /// Value, minimum and maximum get the same factor, so their ratios stay those of the
        /// preset: with value 54, min 40, max 60 and a factor of 0.5, the entry holds 27 within
        /// 20..30.
        /// </summary>
        private static EntFloatCf Scaled(float value, float min, float max, float scale)
        {
            return new EntFloatCf(value * scale, min * scale, max * scale, FloatFormat);
        }

        /// <summary>
        /// Bus voltage alarm levels and their hysteresis, the LVD disconnect settings and the
        /// Cordex safe voltage, all from the preset's bus voltage groups.
        /// </summary>
        public class ConfigVBus : DcConfigExtender
        {
            public readonly EntFloatCf Float25;
            public readonly EntFloatCf ExtraLow;
            public readonly EntFloatCf ExtraLowHyst;
            public readonly EntFloatCf Low;
            public readonly EntFloatCf LowHyst;
            public readonly EntFloatCf High;
            public readonly EntFloatCf HighHyst;
            public readonly EntFloatCf ExtraHigh;
            public readonly EntFloatCf ExtraHighHyst;
            public readonly EntFloatCf LvdDisconnectVoltage;
            public readonly EntUintCf LvdDisconnectDelaySeconds;
            public readonly EntFloatCf CordexSafeVoltage;

            public ConfigVBus(DcSystemConfiguration dcSystemConfiguration) : base(dcSystemConfiguration)
            {
                float s;
                // The factor s is 1 for a preset voltage, and otherwise scales every voltage below
                // from the 48 V preset.
                DcSystemModel m = dcSystemConfiguration.GetDefaultModel(out s);
                ZalmeMex.Models.ConfigVBus v = m.MyConfigVbus, min = m.MyConfigVbusMin, max = m.MyConfigVbusMax;
                Float25 = Scaled(v.Float25, min.Float25, max.Float25, s);
                ExtraLow = Scaled(v.ExtraLow, min.ExtraLow, max.ExtraLow, s);
                ExtraLowHyst = Scaled(v.ExtraLowHyst, min.ExtraLowHyst, max.ExtraLowHyst, s);
                Low = Scaled(v.Low, min.Low, max.Low, s);
                LowHyst = Scaled(v.LowHyst, min.LowHyst, max.LowHyst, s);
                High = Scaled(v.High, min.High, max.High, s);
                HighHyst = Scaled(v.HighHyst, min.HighHyst, max.HighHyst, s);
                ExtraHigh = Scaled(v.ExtraHigh, min.ExtraHigh, max.ExtraHigh, s);
                ExtraHighHyst = Scaled(v.ExtraHighHyst, min.ExtraHighHyst, max.ExtraHighHyst, s);
                LvdDisconnectVoltage = Scaled(v.LVDDisconnectVoltage, min.LVDDisconnectVoltage, max.LVDDisconnectVoltage, s);
                // The disconnect delay is a time in seconds, so it is copied as the preset gives
                // it, without the voltage factor.
                LvdDisconnectDelaySeconds = new EntUintCf(v.LVDDisconnectDelaySeconds, min.LVDDisconnectDelaySeconds, max.LVDDisconnectDelaySeconds);
                CordexSafeVoltage = Scaled(v.CordexSafeVoltage, min.CordexSafeVoltage, max.CordexSafeVoltage, s);
            }
        }

        /// <summary>
        /// Temperature compensation of the charge voltage: slope, positive and negative limits, and
        /// whether it acts in float mode.
        /// </summary>
        public class ConfigTempCompensation : DcConfigExtender
        {
            public readonly EntIntCf Slope;
            public readonly EntFloatCf MaxPositiveTempCompensation;
            public readonly EntFloatCf MaxNegativeTempCompensation;
            public readonly EntBoolCf EnableInFloatMode;

            public ConfigTempCompensation(DcSystemConfiguration dcSystemConfiguration) : base(dcSystemConfiguration)
            {
                float s;
                DcSystemModel m = dcSystemConfiguration.GetDefaultModel(out s);
                ZalmeMex.Models.ConfigTempCompensation v = m.MyConfigTempCompensation, min = m.MyConfigTempCompensationMin, max = m.MyConfigTempCompensationMax;
                // The slope is in mV per degree of the whole bus: it scales with the voltage.
                Slope = new EntIntCf((int)Math.Round(v.Slope * s), (int)Math.Round(min.Slope * s), (int)Math.Round(max.Slope * s));
                // The compensation limits are voltages on the bus, so they take the same factor as
                // the bus levels.
                MaxPositiveTempCompensation = Scaled(v.MaxPositiveTempCompensation, min.MaxPositiveTempCompensation, max.MaxPositiveTempCompensation, s);
                MaxNegativeTempCompensation = Scaled(v.MaxNegativeTempCompensation, min.MaxNegativeTempCompensation, max.MaxNegativeTempCompensation, s);
                // A flag has no bounds, so only the preset's value is taken.
                EnableInFloatMode = new EntBoolCf(v.EnableInFloatMode);
            }
        }

        /// <summary>
        /// Battery settings: charge limits, capacities, temperature alarms, discharge detection,
        /// shunt ratings, depth of discharge and the initial impedance.
        /// </summary>
        public class ConfigBattery : DcConfigExtender
        {
            public readonly EntFloatCf PeukertNumber;
            public readonly EntFloatCf ChLim1;
            public readonly EntFloatCf ChLim2;
            public readonly EntFloatCf ChLim3;
            public readonly EntFloatCf Capacity;
            public readonly EntFloatCf Capacity2;
            public readonly EntFloatCf Capacity3;
            public readonly EntFloatCf TempLow;
            public readonly EntFloatCf TempHigh;
            public readonly EntFloatCf TempHysteresis;
            public readonly EntFloatCf IsDischargingCurrent;
            public readonly EntFloatCf IsDischargingCurrentHyst;
            public readonly EntFloatCf ShuntRatingAt60Mv;
            public readonly EntFloatCf Shunt2RatingAt60Mv;
            public readonly EntFloatCf Shunt3RatingAt60Mv;
            public readonly EntFloatCf MaxDepthOfDischarge;
            /// <summary>
            /// The battery impedance at installation, the reference of the state of health; 0 while
            /// none is given (the callers then report no state of health).
            /// </summary>
            public readonly EntFloatCf ImpedanceInit = new EntFloatCf(0, 0, float.MaxValue, FloatFormat);

            public ConfigBattery(DcSystemConfiguration dcSystemConfiguration) : base(dcSystemConfiguration)
            {
                float s;
                DcSystemModel m = dcSystemConfiguration.GetDefaultModel(out s);
                ZalmeMex.Models.ConfigBattery v = m.MyConfigBattery, min = m.MyConfigBatteryMin, max = m.MyConfigBatteryMax;
                // The current factor comes from the DcConfigExtender base; the currents below take
                // it, and the voltage factor s plays no part in this group.
                float c = ScaleFactorCurrent;
                // Bounds of the Peukert number and of the depth of discharge as the running
                // ProxyDcSystemCar takes them (1..2, 10..100 %).
                PeukertNumber = new EntFloatCf(v.PeukertNumber, 1, 2, FloatFormat);
                MaxDepthOfDischarge = new EntFloatCf(v.MaxDepthOfDischarge, 10, 100, FloatFormat);
                // The charge limits are currents, so they follow the current factor.
                ChLim1 = Scaled(v.ChLim1, min.ChLim1, max.ChLim1, c);
                ChLim2 = Scaled(v.ChLim2, min.ChLim2, max.ChLim2, c);
                ChLim3 = Scaled(v.ChLim3, min.ChLim3, max.ChLim3, c);
                // The capacities and the temperature settings below pass a factor of 1; they go
                // through Scaled only to get the same format.
                Capacity = Scaled(v.Capacity, min.Capacity, max.Capacity, 1);
                Capacity2 = Scaled(v.Capacity2, min.Capacity2, max.Capacity2, 1);
                Capacity3 = Scaled(v.Capacity3, min.Capacity3, max.Capacity3, 1);
                TempLow = Scaled(v.TempLow, min.TempLow, max.TempLow, 1);
                TempHigh = Scaled(v.TempHigh, min.TempHigh, max.TempHigh, 1);
                TempHysteresis = Scaled(v.TempHysteresis, min.TempHysteresis, max.TempHysteresis, 1);
                // The current that counts as discharging and its hysteresis are scaled like the
                // charge limits, so both keep their ratio to the system size.
                IsDischargingCurrent = Scaled(v.IsDischargingCurrent, min.IsDischargingCurrent, max.IsDischargingCurrent, c);
                IsDischargingCurrentHyst = Scaled(v.IsDischargingCurrentHyst, min.IsDischargingCurrentHyst, max.IsDischargingCurrentHyst, c);
                // A shunt rating is the current at 60 mV, so each of the three follows the current
                // factor.
                ShuntRatingAt60Mv = Scaled(v.ShuntRatingAt60mV, min.ShuntRatingAt60mV, max.ShuntRatingAt60mV, c);
                Shunt2RatingAt60Mv = Scaled(v.Shunt2RatingAt60mV, min.Shunt2RatingAt60mV, max.Shunt2RatingAt60mV, c);
                Shunt3RatingAt60Mv = Scaled(v.Shunt3RatingAt60mV, min.Shunt3RatingAt60mV, max.Shunt3RatingAt60mV, c);
            }
        }

        /// <summary>
        /// Battery test settings as entries, with the cron schedule held by the preset's own test
        /// settings object.
        /// </summary>
        public class ConfigTestBat : DcConfigExtender
        {
            /// <summary>
            /// Only the capacity and time tests get a display string, so these two are the choices
            /// the test type entry offers.
            /// </summary>
            private static readonly Dictionary<BatteryTestType, IStrPtr> DicoTestType = new Dictionary<BatteryTestType, IStrPtr>
            {
                { BatteryTestType.Capacity, BatteryTestTypeToStrPtr(BatteryTestType.Capacity) },
                { BatteryTestType.Time, BatteryTestTypeToStrPtr(BatteryTestType.Time) }
            };

            public readonly EntStringEnumCf<BatteryTestType> TestType;
            public readonly EntUintCf DaysPeriod;
            public readonly EntFloatCf DischargeRatioCapacity;
            public readonly EntFloatCf EndVoltage;
            public readonly EntFloatCf DischargeCurrent;
            public readonly EntFloatCf DischargeCurrentMin;
            public readonly EntUintCf TimeOutInMinutes;
            public readonly EntUintCf OnlyAfterNoACfailMinutes;
            /// <summary>
            /// Minutes the low bus voltage alarms stay off during a test and after it; 0 leaves them on.
            /// </summary>
            public readonly EntUintCf DisableAlarmLowVoltageDuringTestAndForMinutesAfter = new EntUintCf(0, 0, uint.MaxValue);
            /// <summary>
            /// Seconds the battery current may stay under DischargeCurrentMin before the test stops;
            /// 300 as ProxyDcSystemRectWithADIO waits.
            /// </summary>
            public readonly EntUintCf DischargeCurrentMinTimeoutSecond = new EntUintCf(300, 0, uint.MaxValue);

            /// <summary>
            /// The schedule of the tests: DcSystemModel's ConfigTestBat keeps the cron rule.
            /// </summary>
            private readonly ZalmeMex.Models.ConfigTestBat _schedule;

            public ConfigTestBat(DcSystemConfiguration dcSystemConfiguration) : base(dcSystemConfiguration)
            {
                float s;
                DcSystemModel m = dcSystemConfiguration.GetDefaultModel(out s);
                ZalmeMex.Models.ConfigTestBat v = m.MyConfigTestBat, min = m.MyConfigTestBatMin, max = m.MyConfigTestBatMax;
                float c = ScaleFactorCurrent;
                // The object read from the preset is kept, not copied, so a cron rule set through
                // this group is stored in that object.
                _schedule = v;
                // The test type has no minimum or maximum, only the two choices of the table
                // above.
                TestType = new EntStringEnumCf<BatteryTestType>(v.TestType, DicoTestType, null);
                DaysPeriod = new EntUintCf(v.DaysPeriod, min.DaysPeriod, max.DaysPeriod);
                // The discharge ratio is a fraction of capacity, which is unscaled, so it keeps
                // the preset's figure.
                DischargeRatioCapacity = Scaled(v.DischargeRatioCapacity, min.DischargeRatioCapacity, max.DischargeRatioCapacity, 1);
                // The end voltage is a bus voltage, so it takes the voltage factor like the alarm
                // levels.
                EndVoltage = Scaled(v.EndVoltage, min.EndVoltage, max.EndVoltage, s);
                // Both discharge currents follow the current factor, so the minimum stays in
                // proportion to the discharge current.
                DischargeCurrent = Scaled(v.DischargeCurrent, min.DischargeCurrent, max.DischargeCurrent, c);
                DischargeCurrentMin = Scaled(v.DischargeCurrentMin, min.DischargeCurrentMin, max.DischargeCurrentMin, c);
                // The timeout and the wait after a mains failure are minutes, copied without
                // scaling.
                TimeOutInMinutes = new EntUintCf(v.TimeOutInMinutes, min.TimeOutInMinutes, max.TimeOutInMinutes);
                OnlyAfterNoACfailMinutes = new EntUintCf(v.OnlyAfterNoACfailMinutes, min.OnlyAfterNoACfailMinutes, max.OnlyAfterNoACfailMinutes);
            }

            /// <summary>
            /// Cron schedule members are plain pass-throughs to the kept object; they have no entry
            /// and no Min or Max.
            /// </summary>
            public string CronRule
            {
                get { return _schedule.CronRule; }
            }

            /// <summary>
            /// Gives false and leaves the previous rule when the parser refuses the text; an empty
            /// text removes the schedule.
            /// </summary>
            public bool SetCronRule(string rule)
            {
                return _schedule.SetCronRule(rule);
            }

            /// <summary>
            /// Empty when no rule is set; otherwise each date is the next occurrence after the one
            /// before, starting from the current local time.
            /// </summary>
            public List<DateTime> GetNextBatTestDateTime(uint number)
            {
                return _schedule.GetNextBatTestDateTime(number);
            }

            /// <summary>
            /// The first scheduled start in sortable "s" form with the invariant culture, or an
            /// empty string when there is no schedule.
            /// </summary>
            public string GetNextScheduledBatteryTestString()
            {
                return _schedule.GetNextScheduledBatteryTestString();
            }

            /// <summary>
            /// True when the next occurrence after one second before the start of the current
            /// minute is exactly that minute.
            /// </summary>
            public bool MustStartScheduledBatteryTestThisMinute
            {
                get { return _schedule.MustStartScheduledBatteryTestThisMinute; }
            }
        }

        /// <summary>
        /// Equalize charge settings: its voltage and timing, periodic and automatic starts, and
        /// current-terminated ending.
        /// </summary>
        public class ConfigBoost : DcConfigExtender
        {
            public readonly EntFloatCf EqualizeVoltage;
            public readonly EntUintCf TerminationTime;
            public readonly EntUintCf MinimalTimeInEqualize;
            public readonly EntBoolCf EnablePeriodicEqualize;
            public readonly EntFloatCf PeriodicEqualizeIntervalInDays;
            public readonly EntBoolCf EnableAutoEqualize;
            public readonly EntFloatCf ArmingLowVoltage;
            public readonly EntFloatCf ActivationThresholdVoltage;
            public readonly EntBoolCf EnableBatteryCurrentTerminatedEqualize;
            public readonly EntFloatCf TerminationCurrentThreshold;
            public readonly EntUintCf TimeAfterTerminationCurrentThreshold;

            public ConfigBoost(DcSystemConfiguration dcSystemConfiguration) : base(dcSystemConfiguration)
            {
                float s;
                DcSystemModel m = dcSystemConfiguration.GetDefaultModel(out s);
                ZalmeMex.Models.ConfigBoost v = m.MyConfigBoost, min = m.MyConfigBoostMin, max = m.MyConfigBoostMax;
                float c = ScaleFactorCurrent;
                // The equalize voltage, like the arming and activation voltages below, follows the
                // voltage factor.
                EqualizeVoltage = Scaled(v.EqualizeVoltage, min.EqualizeVoltage, max.EqualizeVoltage, s);
                // The termination time and the minimal time in equalize are times, so they are
                // copied unscaled with the preset's bounds.
                TerminationTime = new EntUintCf(v.TerminationTime, min.TerminationTime, max.TerminationTime);
                MinimalTimeInEqualize = new EntUintCf(v.MinimalTimeInEqualize, min.MinimalTimeInEqualize, max.MinimalTimeInEqualize);
                EnablePeriodicEqualize = new EntBoolCf(v.EnablePeriodicEqualize);
                // Bounds of the two as the running ProxyDcSystemCordex takes them.
                PeriodicEqualizeIntervalInDays = new EntFloatCf(v.PeriodicEqualizeIntervalInDays, 0.01f, 1000.0f, FloatFormat);
                // The wait after the termination current threshold is bounded 5..1000 here,
                // whatever bounds the preset gives.
                TimeAfterTerminationCurrentThreshold = new EntUintCf(v.TimeAfterTerminationCurrentThreshold, 5, 1000);
                EnableAutoEqualize = new EntBoolCf(v.EnableAutoEqualize);
                ArmingLowVoltage = Scaled(v.ArmingLowVoltage, min.ArmingLowVoltage, max.ArmingLowVoltage, s);
                ActivationThresholdVoltage = Scaled(v.ActivationThresholdVoltage, min.ActivationThresholdVoltage, max.ActivationThresholdVoltage, s);
                EnableBatteryCurrentTerminatedEqualize = new EntBoolCf(v.EnableBatteryCurrentTerminatedEqualize);
                // The termination current follows the current factor, so a larger system ends
                // equalize at a proportionally larger current.
                TerminationCurrentThreshold = Scaled(v.TerminationCurrentThreshold, min.TerminationCurrentThreshold, max.TerminationCurrentThreshold, c);
            }
        }
    }
}
