/*
 * Wraps kernel32 calls that set the system clock in UTC or local time and that read or replace the
 * time zone settings. Both setters copy each DateTime component into a private struct of eight
 * 16-bit fields and pass it by reference. The time zone methods pass the public
 * TimeZoneInformation struct straight through.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalmeMex.OsPlatform.Windows
{
    internal static class Win32ApiTime
    {
        /// <summary>
        /// This is the public counterpart with the same eight 16-bit fields in the same order, used
        /// inside TimeZoneInformation for the standard and daylight transition dates.
        /// </summary>
        public struct SystemTime
        {
            public short year;
            public short month;
            public short dayOfWeek;
            public short day;
            public short hour;
            public short minute;
            public short second;
            public short milliseconds;
        }

        private struct Systemtime
        {
            /// <summary>
            /// Each field is marshalled as an unsigned 16-bit value; every value fits, since the
            /// largest, the year, stays at or below 9999.
            /// </summary>
            [MarshalAs(UnmanagedType.U2)]
            public short Year;
            [MarshalAs(UnmanagedType.U2)]
            public short Month;
            [MarshalAs(UnmanagedType.U2)]
            public short DayOfWeek;
            [MarshalAs(UnmanagedType.U2)]
            public short Day;
            [MarshalAs(UnmanagedType.U2)]
            public short Hour;
            [MarshalAs(UnmanagedType.U2)]
            public short Minute;
            [MarshalAs(UnmanagedType.U2)]
            public short Second;
            [MarshalAs(UnmanagedType.U2)]
            public short Milliseconds;
        }

        /// <summary>
        /// Sequential layout with two fixed 32-character Unicode names gives the bias, standard
        /// name, date and bias, then the daylight name, date and bias, in that order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct TimeZoneInformation
        {
            public Int32 bias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string standardName;
            public SystemTime standardDate;
            public Int32 standardBias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string daylightName;
            public SystemTime daylightDate;
            public Int32 daylightBias;
        }

        [DllImport("kernel32.dll")]
        private static extern bool SetSystemTime(ref Systemtime time);
        [DllImport("kernel32.dll")]
        private static extern bool SetLocalTime(ref Systemtime time);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetTimeZoneInformation(out TimeZoneInformation lpTimeZoneInformation);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetTimeZoneInformation([In] ref TimeZoneInformation lpTimeZoneInformation);

        public static void SetUtcTime(DateTime aDateTime)
        {
            Systemtime st;

            st.Year = (short)aDateTime.Year;
            st.Month = (short)aDateTime.Month;
            // The DayOfWeek enum numbers Sunday as 0, the same numbering the native struct uses.
            st.DayOfWeek = (short)aDateTime.DayOfWeek;
            st.Day = (short)aDateTime.Day;
            st.Hour = (short)aDateTime.Hour;
            st.Minute = (short)aDateTime.Minute;
            st.Second = (short)aDateTime.Second;
            st.Milliseconds = (short)aDateTime.Millisecond;

            SetSystemTime(ref st);
        }

        public static void SetLocalTime(DateTime aDateTime)
        {
            Systemtime st;

            st.Year = (short)aDateTime.Year;
            st.Month = (short)aDateTime.Month;
            st.DayOfWeek = (short)aDateTime.DayOfWeek;
            st.Day = (short)aDateTime.Day;
            st.Hour = (short)aDateTime.Hour;
            st.Minute = (short)aDateTime.Minute;
            st.Second = (short)aDateTime.Second;
            st.Milliseconds = (short)aDateTime.Millisecond;

            // This call binds to the extern overload rather than recursing, because its argument
            // is a ref Systemtime, not a DateTime.
            SetLocalTime(ref st);
        }

        public static void SetTimeZone(TimeZoneInformation tzi)
        {
            SetTimeZoneInformation(ref tzi);
        }

        public static TimeZoneInformation GetTimeZone()
        {
            TimeZoneInformation tzi;
            // The returned time zone ID is not used; only the filled struct is handed back.
            GetTimeZoneInformation(out tzi);
            return tzi;
        }
    }
}
