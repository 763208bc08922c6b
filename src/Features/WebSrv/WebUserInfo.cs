/*
 * Holds one client's web request statistics, identified by IP plus login, for WebServer's tracking
 * table, with a fixed-width text form and a browsing flag derived from time since the last
 * request.
 */
using System;
using System.Globalization;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.WebSrv
{
    public class WebUserInfo
    {
        public readonly string IpAddress;
        public readonly string Login;
        public DateTime LastRequestTime;
        public int RequestCounter;
        
        /// <summary>
        /// Creation counts as the last request time, while the counter starts at zero.
        /// </summary>
        public WebUserInfo(string ipAddress, string login)
        {
            IpAddress = ipAddress;
            Login = login;
            LastRequestTime = TimeMgr.CachedNow;
            RequestCounter = 0;
        }
        
        public string GetKey()
        {
            return IpAddress + Login;
        }

        public override string ToString()
        {
            // Columns are padded to 16, 16, 25, 8 and 10 characters; PadRight never truncates
            // longer values.
            return  IpAddress.PadRight(16) + 
                    Login.PadRight(16) +
                    LastRequestTime.ToString("s", StringMgr.TheCultureInfo).PadRight(25) +
                    RequestCounter.ToString(CultureInfo.InvariantCulture).PadRight(8) +
                    IsBrowsing.ToString(CultureInfo.InvariantCulture).PadRight(10);
        }

        public bool IsBrowsing
        {
            // True while the last request is under 10 seconds old, measured against
            // TimeMgr.CachedNow.
            get { return (TimeMgr.CachedNow - LastRequestTime).TotalSeconds < 10; }
        }
    }
}
