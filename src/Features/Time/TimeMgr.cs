/*
 * Keeps a process-wide cache of UTC time, local time and tick count that callers can read cheaply,
 * and exposes the monitoring's clock, time zone and NTP settings as configuration, data and
 * control elements. RefreshCachedEnvironment must be called periodically. It updates the tick
 * cache on every call but re-reads the clocks at most every 200 ms, and it shifts the uptime start
 * when the clock jumps. The cached values are seeded by the static constructor, and again by
 * SetCustomDateTimeProvider, from the active IDateTimeProvider. Every platform action goes through
 * PlatformMgr.OsPlatformInterface; when that is null, the action does nothing or returns false, an
 * empty result, InvalidData or a placeholder string. The Bind methods register elements whose
 * getter and setter callbacks are the private methods of this class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Optimization;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;
using static ZalmeMex.WebSrv.Content.HtmlV2.HtmlV2Wizards;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.SiteMgr;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;
using ZalmeMex.CStr;


using ZalmeMex.Entry;

namespace ZalmeMex.Features.Time
{
    // ***************************
    // **    This Feature Class **
    // ***************************
    #region Description

    /// <summary>
    /// This class derivates CompasFeature and manage Time implementation
    /// </summary>
    #endregion
    public class TimeMgr : CompasFeature, IGenerateContent
    {
        /// <summary>
        /// UTC time captured at the last clock re-read; RefreshCachedEnvironment compares it with a
        /// fresh reading to detect clock jumps.
        /// </summary>
        private static DateTime _cachedNow ;
        private static DateTime _cachedNowLocal ;
        /// <summary>
        /// Tick count refreshed on every RefreshCachedEnvironment call; all tick comparisons in
        /// this class measure against this value rather than the live counter.
        /// </summary>
        private static int _cachedLastTickCount ;
        /// <summary>
        /// Cached tick at which the clocks were last re-read; it gates the 200 ms re-read interval.
        /// </summary>
        private static int _tickLastDatetimeRefresh ;
        /// <summary>
        /// Getter/setter pair for the time zone configuration element; the setter returns
        /// InvalidData when the platform rejects the name.
        /// </summary>
        public readonly EntStringCfDelegates EntTimeZone;
        public readonly EntStringCfDelegates EntNtpServers;
        /// <summary>
        /// Utc-kind epoch, so results of UnixTimeToDateTime carry DateTimeKind.Utc.
        /// </summary>
        private static DateTime _unixEpoch;
        /// <summary>
        /// Assigned in BindConfigElements11To16 and null until that runs.
        /// </summary>
        public ElementConfig CfTimeServer;

        static TimeMgr()
        {
            _unixEpoch = new DateTime(1970, 01, 01, 0, 0, 0, 0, DateTimeKind.Utc);

            DateTimeProvider = new DateTimeProviderStd();
            _cachedNow = DateTimeProvider.UtcNow;
            _cachedNowLocal = DateTimeProvider.LocalNow;
            _cachedLastTickCount = DateTimeProvider.TickCount;

            // Backdating by 1000 ms makes the first RefreshCachedEnvironment call see more than
            // 200 ms elapsed, so it re-reads the clocks at once instead of waiting a full
            // interval.
            _tickLastDatetimeRefresh = DateTimeProvider.TickCount - 1000;
        }

        /// <summary>
        /// Reseeds the caches exactly as the static constructor does, so no value from the previous
        /// provider is kept; StartTimeUtc is not reseeded, so uptime still counts from the earlier
        /// start.
        /// </summary>
        public static void SetCustomDateTimeProvider(IDateTimeProvider dateTimeProvider)
        {
            DateTimeProvider = dateTimeProvider;

            _cachedNow = DateTimeProvider.UtcNow;
            _cachedNowLocal = DateTimeProvider.LocalNow;
            _cachedLastTickCount = DateTimeProvider.TickCount;

            _tickLastDatetimeRefresh = DateTimeProvider.TickCount - 1000;
        }
        
        public static IDateTimeProvider DateTimeProvider
        {
            get; 
            private set;
        }

        public override string FeatureDescription()
        {
            return "Time management: RTC, NTP, Timezone, format, etc." ;
        }

        public TimeMgr(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals, "Time Mgr", null)
        {
            _entLocalTimeStr = new EntStringDelegate(EntGetLocalTimeStr);
            _entUtcTimeStr = new EntStringDelegate(EntGetUtcTimeStr);

            // StartTimeUtc is static, so constructing another instance restarts the uptime for
            // every reader.
            StartTimeUtc = DateTimeProvider.UtcNow ;

            // These getter/setter pairs are handed to the configuration elements in
            // BindConfigElements11To16 as their read and write callbacks.
            EntTimeZone = new EntStringCfDelegates(TimeZoneGetActual, SetTimeZoneIfNameExist);
            EntNtpServers = new EntStringCfDelegates(NtpGetServersCsv, SetNtpServers);
        }
        #region ConvertToTimeStampUtc
        /// <summary>
        /// Whole seconds since the epoch for the cached UTC time, so it advances only when
        /// RefreshCachedEnvironment or RefreshDateTimeUtcForLog updates the cache.
        /// </summary>
        public static long CachedNowUtcLinuxTimeStamp
        {
            get { return ConvertToUnixTimeUtc(CachedNow); }
        }

        /// <summary>
        /// Utc values are subtracted directly; Local and Unspecified values go through
        /// ToUniversalTime, which treats Unspecified as local. The cast truncates toward zero, so
        /// 1970-01-01T00:00:01.9Z gives 1, and a time 0.5 s before the epoch gives 0.
        /// </summary>
        public static long ConvertToUnixTimeUtc(DateTime dt)
        {
            if (dt.Kind == DateTimeKind.Utc)
            {
                TimeSpan timeSpan = dt - _unixEpoch;
                return (long)timeSpan.TotalSeconds;
            }
            return (long)((dt.ToUniversalTime() - _unixEpoch).TotalSeconds);
        }

        /// <summary>
        /// Converts element by element in input order; an empty list gives an empty list, and a
        /// null list throws when enumerated.
        /// </summary>
        public static List<long> DatetimeListToEpoch(List<DateTime> dts)
        {
            List<long> longs = new List<long>();
            foreach(DateTime dt in dts)
            {
                longs.Add(ConvertToUnixTimeUtc(dt));
            }
                
            return longs;
        }

        #endregion ConvertToTimeStampUtc
        /// <summary>
        /// Negative values give dates before 1970; the result has DateTimeKind.Utc.
        /// </summary>
        public static DateTime UnixTimeToDateTime(long unixtimeS)
        {
            return _unixEpoch.AddSeconds(unixtimeS);
        }

        /// <summary>
        /// Integer division drops the sub-millisecond part before conversion, e.g. 1,500,999 ns
        /// becomes 1 ms.
        /// </summary>
        public static DateTime UnixTimeToDateTimeFromNs(UInt64 unixtimeNs)
        {
            return _unixEpoch.AddMilliseconds(unixtimeNs/1000000ul);
        }
        #region CachedTimingOptimization
        public static int CachedTickCount
        {
            get { return _cachedLastTickCount; }
        }
        /// <summary>
        /// Under unchecked arithmetic, the UInt32 cast keeps the result correct across the Int32
        /// wrap of the tick counter: a start of Int32.MaxValue - 10 and a cached tick of
        /// Int32.MinValue + 5 give 16 ms.
        /// </summary>
        public static bool CachedTimeIsUp(int startTick, int millisecond)
        {
            UInt32 timeElapsed = (UInt32)(_cachedLastTickCount - startTick);
            return timeElapsed >= millisecond;
        }

        /// <summary>
        /// Unlike CachedTimeIsUp, a negative difference, such as a start tick later than the cached
        /// tick, is not wrapped but reported as UInt32.MaxValue, so callers see it as long expired.
        /// </summary>
        public static UInt32 TimeMsSinceTick(int startTick)
        {
            Int32 msSinceTick = _cachedLastTickCount - startTick;
            if(msSinceTick<0)
            {
                return UInt32.MaxValue ;
            }
            return (UInt32)(msSinceTick);
        }

        /// <summary>
        /// The tick cache is updated on every call, but the clocks are re-read only after at least
        /// 200 ms of ticks since the last re-read, which keeps frequent callers cheap.
        /// </summary>
        public static void RefreshCachedEnvironment()
        {
            _cachedLastTickCount = DateTimeProvider.TickCount;

            if (CachedTimeIsUp(_tickLastDatetimeRefresh, 200))
            {
                DateTime newUtcDt = DateTimeProvider.UtcNow;
                
                // A step of more than half an hour between the cached and the fresh UTC time, in
                // either direction, is treated as a clock change, and StartTimeUtc is moved by the
                // same delta so the step does not show up in GetUpTime. For example, setting the
                // clock 2 hours ahead moves the start 2 hours ahead too.
                TimeSpan delta = newUtcDt - _cachedNow;
                Double hourDeltaBetweenLocalNowAndCached = Math.Abs(delta.TotalHours);

                if (hourDeltaBetweenLocalNowAndCached > 0.5)
                {
                    StartTimeUtc = StartTimeUtc.Add(delta);
                }

                _cachedNowLocal = DateTimeProvider.LocalNow;
                _cachedNow = newUtcDt;

                // Taken from the tick just cached, so the next re-read is due 200 ms after this
                // one.
                _tickLastDatetimeRefresh = _cachedLastTickCount;
            }
        }

        /// <summary>
        /// Refreshes only the UTC value and leaves local time, the tick cache and the re-read timer
        /// as they are, so CachedNow and CachedNowLocal can briefly disagree.
        /// </summary>
        public static void RefreshDateTimeUtcForLog()
        {
            _cachedNow = DateTimeProvider.UtcNow;
        }

        public static DateTime CachedNow
        {
            get { return _cachedNow; }
        }
        public static DateTime CachedNowLocal
        {
            get { return _cachedNowLocal; }
        }
        #endregion CachedTimingOptimization

        private void ResetUptime()
        {
            StartTimeUtc = DateTimeProvider.UtcNow ;
        }

        private static DateTime StartTimeUtc { get; set; }

        /// <summary>
        /// If the cached time is earlier than the start, the start is pulled back to now, so the
        /// result is TimeSpan.Zero rather than negative and later calls count from there.
        /// </summary>
        public static TimeSpan GetUpTime()
        {
            DateTime now = CachedNow.ToUniversalTime();
            if (now < StartTimeUtc)
            {
                StartTimeUtc = now;
            }
            return now - StartTimeUtc;
        }

        /// <summary>
        /// DateTime.Parse uses the current culture, and any parse or platform exception is logged
        /// and reported as false. When no platform interface exists, the parsed time is dropped but
        /// true is still returned.
        /// </summary>
        private bool SetLocalTimeFromString(String value)
        {
            try
            {
                DateTime newDateTime = DateTime.Parse(value);
                SetLocalTime(newDateTime);
                return true;
            }
            catch (Exception ex)
            {
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// Same parse, log and return-false flow as SetLocalTimeFromString, but the value is handed
        /// to the platform as UTC.
        /// </summary>
        public bool SetUtcTimeFromString(String value)
        {
            try
            {
                DateTime newDateTime = DateTime.Parse(value);
                SetUtcTime(newDateTime);
                return true;
            }
            catch (Exception ex)
            {
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                return false;
            }
        }

        private void SetUtcTime(DateTime aDateTime)
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                PlatformMgr.OsPlatformInterface.TimeSetUtc(aDateTime);
            }
        }

        private void SetLocalTime(DateTime aDateTime)
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                PlatformMgr.OsPlatformInterface.TimeSetLocal(aDateTime);
            }
        }

        /// <summary>
        /// False when no platform interface exists; otherwise the platform's answer to a forced
        /// refresh request.
        /// </summary>
        public bool NtpForceRefresh()
        {
            return PlatformMgr.OsPlatformInterface != null && PlatformMgr.OsPlatformInterface.NtpForceRefresh(true);
        }

        /// <summary>
        /// Feeds the NTP server configuration element and joins several servers as 'a,b', the comma
        /// form described for that element. A missing interface or a null array gives 'NOT
        /// AVAILABLE'.
        /// </summary>
        private String NtpGetServersCsv()
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                var arrNtpServers = PlatformMgr.OsPlatformInterface.NtpGetServers();
                if (arrNtpServers != null)
                {
                    if (arrNtpServers.Length == 1)
                    {
                        return arrNtpServers[0];
                    }
                    return string.Join(",", arrNtpServers);
                }
            }
            return "NOT AVAILABLE";
        }

        /// <summary>
        /// Returns an empty list, never null, when there is no interface or no server array.
        /// </summary>
        public List<string> GetNtpServerList()
        {
            var result = new List<string>();
            if (PlatformMgr.OsPlatformInterface != null)
            {
                var arrNtpServers = PlatformMgr.OsPlatformInterface.NtpGetServers();
                if (arrNtpServers != null)
                {
                    foreach (var ntpServer in arrNtpServers)
                    {
                        result.Add(ntpServer);
                    }
                }
            }
            return result;
        }

        private void NtpSetServers(String newServer)
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                Logger.Debug("Setting time server: " + newServer);
                PlatformMgr.OsPlatformInterface.NtpSetServers(newServer);
            }
        }

        /// <summary>
        /// Serves as the choice list of the time zone element and as the source of timezones.txt;
        /// empty when no platform interface exists.
        /// </summary>
        private static string[] TimeZoneGetArray()
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                return
                    PlatformMgr.OsPlatformInterface.TimeZoneGetList().ToArray();
            }
            return new string[] { };
        }

        private String TimeZoneGetActual()
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                return PlatformMgr.OsPlatformInterface.TimeZoneGetActual();
            }
            return "Not Available";
        }

        private String NtpGetTimeRefresh()
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                return PlatformMgr.OsPlatformInterface.NtpGetTimeRefresh();
            }
            return "NOT AVAILABLE";
        }

        private String NtpGetTimeRefreshRecovery()
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                return PlatformMgr.OsPlatformInterface.NtpGetTimeRefreshRecovery();
            }
            return "NOT AVAILABLE";
        }

        private void NtpSetTimeRefresh(UInt32 timeRecoveryRefreshInMs)
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                PlatformMgr.OsPlatformInterface.NtpSetTimeRefresh(timeRecoveryRefreshInMs);
            }
        }

        private void NtpSetTimeRefreshRecovery(UInt32 timeRecoveryRefreshInMs)
        {
            if (PlatformMgr.OsPlatformInterface != null)
            {
                PlatformMgr.OsPlatformInterface.NtpSetTimeRefreshRecovery(timeRecoveryRefreshInMs);
            }
        }

        public bool MustRebootBecauseTimeZoneChanged
        {
            get
            {
                return PlatformMgr.OsPlatformInterface != null && PlatformMgr.OsPlatformInterface.MustRebootBecauseTimeZoneChanged;
            }
        }

        /// <summary>
        /// InvalidData covers both a missing platform interface and a name the platform rejects.
        /// </summary>
        private SetValueCode SetTimeZoneIfNameExist(String name)
        {
            if (PlatformMgr.OsPlatformInterface != null && PlatformMgr.OsPlatformInterface.TimeZoneSetIfNameExist(name))
            {
                FastToLocalDateTime.Reset(); // timezone can have changed, recalculate tick timezone offset
                return SetValueCode.Ok;
            }
            return SetValueCode.InvalidData;
        }

        /// <summary>
        /// Writes a header line, then one zone per CRLF-terminated line; with no zones, only the
        /// header is written.
        /// </summary>
        private void AppendTimeZones(StringBuilder strB)
        {
            String[] zones = TimeZoneGetArray();
            StringBuilder timeZonesB = new StringBuilder("Available TimeZones:\r\n");

            foreach (String s in zones)
            {
                timeZonesB.Append(s + "\r\n");
            }

            strB.Append(timeZonesB);
        }

        public void RegisterContent()
        {
            AddVirtualFileSimple("timezones.txt", AppendTimeZones);
        }

        /// <summary>
        /// The forced refresh is tried only on the Cf and Inview platforms and its result is
        /// ignored, so Ok is returned whenever this setter runs.
        /// </summary>
        private SetValueCode SetNtpServers(String value)
        {
            NtpSetServers(value);
            if (PlatformMgr.IsRunningOnCf ||
                PlatformMgr.IsRunningOnInview)
            {
                NtpForceRefresh();
            }
            return SetValueCode.Ok;
        }

        #region UI
        /// <summary>
        /// Element ids 11 and 14 are always created; 15 and 16, the refresh intervals in hours, are
        /// created only when not running on Linux. The time zone element offers TimeZoneGetArray as
        /// its list of choices.
        /// </summary>
        public void BindConfigElements11To16(Equipment bindedEqu)
        {
            CfTimeServer = new ElementConfig(bindedEqu, 11, CStrSite.SntpTimeserver, CStrGeneric.Time, null, Unit.None, EntNtpServers,
                                             "The address or hostname of the server acting as NTP time server. " +
                                             "If this server is invalid, the time of the monitoring cannot be updated automatically. " +
                                             "You can enter several comma-separated time servers (e.g. 'time.google.com,0.pool.ntp.org').");

            var elTimeZone = new ElementConfig(bindedEqu, 14, CStrSite.TimeZoneName, CStrGeneric.Time, null, Unit.None,
                                               EntTimeZone, "The Time Zone of the site");
            elTimeZone.GetArrayOfChoices = TimeZoneGetArray;

            if (!PlatformMgr.IsRunningOnLinux)
            {
                new ElementConfig(bindedEqu, 15, CStrSite.SntpTimeRefresh, CStrGeneric.Time, null, Unit.Hour,
                                  NtpGetTimeRefresh,
                                  SetNtpGetTimeRefreshRefresh,
                                  "Set the time between synchronization with the SNTP server (max 1000 hours, by default 178)", "178");
                new ElementConfig(bindedEqu, 16, CStrSite.SntpTimeRecoveryRefresh, CStrGeneric.Time, null, Unit.Hour,
                                  NtpGetTimeRefreshRecovery,
                                  SetNtpGetTimeRefreshRecoveryRefresh,
                                  "Set the time to wait before retry if a synchronization fail (max 1000 hours, by default 24)", "24");
            }
        }

        /// <summary>
        /// Both data elements read the cached clocks, so their values are only as fresh as the last
        /// refresh; only the local one is on the dashboard by default.
        /// </summary>
        public void BindDa21To22(Equipment bindedEqu)
        {
            var elDatetimeLocal = new ElementData(bindedEqu, 21, CStrSite.LocalDateAndTime, CStrGeneric.Time, null, Unit.NoneTime,
                                                  EntGetDateTimeLocalStr, EntGetLocalTimeObject, RecordMode.DisabledByDefault,
                                                  "This is the local time of the monitoring.");
            elDatetimeLocal.InDashboardDefault = true;

            new ElementData(bindedEqu, 22, CStrSite.UtcDateAndTime, CStrGeneric.Time, null, Unit.NoneTime,
                            EntGetDateTimeUtcStr, EntGetUtcTimeObj, RecordMode.DisabledByDefault,
                            "This is the UTC time of the monitoring.");
        }

        public void BindCt11To14(Equipment bindedEqu)
        {
            bindedEqu.ElementControl(11, CStrSite.ForceSntpTimeRefresh, CStrGeneric.Time, null, ControlForceSntpTimeRefresh,
                                     "Writing a '1' to this control element will force the monitoring to try to refresh his time with the configured SNTP Time Server.", null);

            ElementControl ctrlDatetimeLocal = bindedEqu.ElementControl(12, CStrSite.SetLocalTime, CStrGeneric.Time, null, ControlLocalTimeSet,
                "Writing a date and time to this control element allows to manually change the local time of the monitoring. " +
                "The syntax of the date and the time is: 2007-11-19T13:02:34", _entLocalTimeStr);
            // The wizard's onclick target is built from the equipment path and the control id,
            // e.g. <path>/control_table/12; the UTC control below follows the same pattern with id
            // 13.
            ctrlDatetimeLocal.Wizard = new WizardInfo(WizardPages.TimeWizard, "onclick=" + ctrlDatetimeLocal.Equip.FullPath + "/control_table/" + ctrlDatetimeLocal.Id);

            ElementControl ctrlDatetimeUtc = bindedEqu.ElementControl(13, CStrSite.SetUtcTime, CStrGeneric.Time, null, ControlUtcTimeSet,
                    "Writing a date and time to this control element allows to manually change the UTC time of the monitoring. " +
                    "The syntax of the date and the time is: 2007-11-19T13:02:34", _entUtcTimeStr);
            ctrlDatetimeUtc.Wizard = new WizardInfo(WizardPages.TimeWizard, "onclick=" + ctrlDatetimeUtc.Equip.FullPath + "/control_table/" + ctrlDatetimeUtc.Id);

            bindedEqu.ElementControl(14, CStrSite.ResetUptime, CStrGeneric.Time, null, ControlResetUpTime,
                                     "Reset the uptime of the monitoring.", null);
        }
        #endregion UI
        #region Tools
        /// <summary>
        /// Builds the string by plain concatenation. Month to second are zero-padded to two digits
        /// and milliseconds to three, but the year is not padded, e.g. 2007-11-19T13:02:34.005.
        /// </summary>
        public static string FastDateTimeToStringYYYYMMddTHHmmssDotMs(DateTime adatetime)
        {
            return adatetime.Year.ToString() + "-" +
                   adatetime.Month.ToString("00") + "-" +
                   adatetime.Day.ToString("00") + "T" +
                   adatetime.Hour.ToString("00") + ":" +
                   adatetime.Minute.ToString("00") + ":" +
                   adatetime.Second.ToString("00") + "." +
                   adatetime.Millisecond.ToString("000");
        }
        #endregion Tools
        #region Callbacks
        #region TimeRelated
        /// <summary>
        /// Delegate fields wrap the static time getters and are passed to the set-time controls in
        /// BindCt11To14.
        /// </summary>
        private readonly EntStringDelegate _entLocalTimeStr;

        private static String EntGetLocalTimeStr()
        {
            return DateTimeOptimized.ToStringFormatS(CachedNowLocal);
        }

        private readonly EntStringDelegate _entUtcTimeStr;
        private static string EntGetUtcTimeStr()
        {
            return DateTimeOptimized.ToStringFormatS(CachedNow);
        }

        /// <summary>
        /// Takes whole hours, with bounds 0 and 1000 given to the parser, and passes milliseconds
        /// to the platform. For example, 178 hours becomes 640,800,000 ms, and 1000 hours,
        /// 3,600,000,000 ms, still fits in UInt32.
        /// </summary>
        private SetValueCode SetNtpGetTimeRefreshRefresh(String value)
        {
            UInt32 newRefresh = 0;
            if (!SomeFunctions.TryParseAndWriteUInt(value, ref newRefresh, 0, 1000))
            {
                return SetValueCode.BadArgument;
            }
            NtpSetTimeRefresh(newRefresh*60*60*1000);
            return SetValueCode.Ok;
        }

        /// <summary>
        /// Uses the same hours-to-milliseconds conversion, e.g. the default 24 hours becomes
        /// 86,400,000 ms.
        /// </summary>
        private SetValueCode SetNtpGetTimeRefreshRecoveryRefresh(String value)
        {
            UInt32 newRefreshRecovery = 0;
            if (!SomeFunctions.TryParseAndWriteUInt(value, ref newRefreshRecovery, 0, 1000))
            {
                return SetValueCode.BadArgument;
            }
            NtpSetTimeRefreshRecovery(newRefreshRecovery*60*60*1000);
            return SetValueCode.Ok;
        }

        private static String EntGetDateTimeLocalStr()
        {
            return DateTimeOptimized.ToStringFormatS(CachedNowLocal);
        }
        private static object EntGetLocalTimeObject()
        {
            return CachedNowLocal;
        }

        private static String EntGetDateTimeUtcStr()
        {
            return DateTimeOptimized.ToStringFormatS(CachedNow);
        }

        private static object EntGetUtcTimeObj()
        {
            return CachedNow;
        }

        /// <summary>
        /// CommandExecuting when the platform accepts the request; a missing interface or a refusal
        /// gives CommandCanceled. The argument is not read.
        /// </summary>
        private SetValueCode ControlForceSntpTimeRefresh(String a)
        {
            if (NtpForceRefresh())
            {
                return SetValueCode.CommandExecuting;
            }
            return SetValueCode.CommandCanceled;
        }

        /// <summary>
        /// A parse or platform failure maps to BadArgument; otherwise the command reports
        /// CommandExecuted.
        /// </summary>
        private SetValueCode ControlLocalTimeSet(String value)
        {
            if (!SetLocalTimeFromString(value))
            {
                return SetValueCode.BadArgument;
            }
            return SetValueCode.CommandExecuted;
        }

        private SetValueCode ControlUtcTimeSet(String value)
        {
            if (!SetUtcTimeFromString(value))
            {
                return SetValueCode.BadArgument;
            }
            return SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Restarts uptime from the provider's current UTC time, not from the cached value.
        /// </summary>
        private SetValueCode ControlResetUpTime(String a)
        {
            ResetUptime();
            return SetValueCode.CommandExecuted;
        }
        #endregion TimeRelated
        #endregion Callbacks
    }
}
