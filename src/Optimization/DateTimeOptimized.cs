using System;
using System.Globalization;
using System.Text;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Optimization
{
    /// <summary>
    /// Date and time to and from the texts the controller writes: ISO 8601 for records, events and
    /// XML ("2024-01-02T03:04:05", with a "Z" when written in UTC), seconds since 1970 for the
    /// records kept in flash, milliseconds for the web charts. Stored times are UTC ("KindUtc");
    /// a time of Kind Unspecified is taken as UTC, one of Kind Local is brought to UTC first.
    /// </summary>
    public static class DateTimeOptimized
    {
        public enum EIsoAccuracy
        {
            Minute,
            Second
        }

        public enum EResolution
        {
            Second,
            Minute,
            Hour,
            Day
        }

        private static readonly DateTime Epoch1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static DateTime AsUtc(DateTime time)
        {
            if (time.Kind == DateTimeKind.Local)
                return time.ToUniversalTime();
            return DateTime.SpecifyKind(time, DateTimeKind.Utc);
        }

        /// <summary>
        /// The UTC time shown in the given zone (local, or UTC for any other value).
        /// </summary>
        private static DateTime InZone(DateTime time, ETimeZone timeZone)
        {
            DateTime utc = AsUtc(time);
            return timeZone == ETimeZone.Local ? utc.ToLocalTime() : utc;
        }

        public static DateTime FromTimeStamp1970(this uint secondsSince1970)
        {
            return Epoch1970.AddSeconds(secondsSince1970);
        }

        public static uint ToTimeStamp1970(this DateTime time)
        {
            return (uint)(AsUtc(time) - Epoch1970).TotalSeconds;
        }

        private static void Append2(StringBuilder strb, int value)
        {
            strb.Append((char)('0' + value / 10));
            strb.Append((char)('0' + value % 10));
        }

        /// <summary>
        /// Appends "yyyy-MM-ddTHH:mm" or "yyyy-MM-ddTHH:mm:ss", then "Z" when the zone is UTC.
        /// </summary>
        public static void AppendKindUtcToIso(DateTime time, StringBuilder strb, ETimeZone timeZone, EIsoAccuracy accuracy)
        {
            DateTime t = InZone(time, timeZone);
            strb.Append(t.Year.ToString("0000", CultureInfo.InvariantCulture));
            strb.Append('-');
            Append2(strb, t.Month);
            strb.Append('-');
            Append2(strb, t.Day);
            strb.Append('T');
            Append2(strb, t.Hour);
            strb.Append(':');
            Append2(strb, t.Minute);
            if (accuracy == EIsoAccuracy.Second)
            {
                strb.Append(':');
                Append2(strb, t.Second);
            }
            if (timeZone == ETimeZone.Utc)
                strb.Append('Z');
        }

        public static string ToStringKindUtcToIso(this DateTime time, ETimeZone timeZone = ETimeZone.Utc)
        {
            StringBuilder strb = new StringBuilder(20);
            AppendKindUtcToIso(time, strb, timeZone, EIsoAccuracy.Second);
            return strb.ToString();
        }

        /// <summary>
        /// Capacity for count times written by AppendKindUtcToIso, each followed by a separator.
        /// </summary>
        public static int GetStrbCsvSizeFor(int count, ETimeZone timeZone, bool withSeconds)
        {
            int oneTime = withSeconds ? 19 : 16;
            if (timeZone == ETimeZone.Utc)
                oneTime++;
            return Math.Max(0, count) * (oneTime + 1);
        }

        /// <summary>
        /// Reads a local "yyyy-MM-ddTHH:mm" or "yyyy-MM-ddTHH:mm:ss" and gives it in UTC.
        /// </summary>
        public static DateTime ParseDtOptimizedToUtc(string localIso)
        {
            DateTime local = DateTime.ParseExact(localIso, new[] { "yyyy-MM-ddTHH:mm", "yyyy-MM-ddTHH:mm:ss" },
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
            return local.ToUniversalTime();
        }

        /// <summary>
        /// Reads a date in any format the invariant culture knows; a text without a zone is local.
        /// </summary>
        public static DateTime ParseToUtcUnknownExactFormat(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Milliseconds from 1970 of the local wall-clock time, as the web charts (UTC axis) show it.
        /// </summary>
        public static string ToDateTimeLocalTickJavascript(DateTime time)
        {
            DateTime local = InZone(time, ETimeZone.Local);
            DateTime asIfUtc = DateTime.SpecifyKind(local, DateTimeKind.Utc);
            return ((long)(asIfUtc - Epoch1970).TotalMilliseconds).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The sortable "s" form of the time as it is, without conversion.
        /// </summary>
        public static string ToStringFormatS(DateTime time)
        {
            return time.ToString("s", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Local "yyyy-MM-dd HH:mm:ss" for the web pages.
        /// </summary>
        public static string WebToString(DateTime time)
        {
            return InZone(time, ETimeZone.Local).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
