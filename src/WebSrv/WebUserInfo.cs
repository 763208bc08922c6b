/*
 * Holds one web client's IP address and login with a last request time and a counter, and renders
 * them as one fixed-width table row.
 */
using System;
using System.Globalization;
using ZalmeMex.Monitoring;

namespace ZalmeMex.WebSrv
{
    public class WebUserInfo
    {
        public string IpAddress;
        public string Login;
        public DateTime LastRequestTime;
        public int RequestCounter;
        
        public WebUserInfo(string ipAddress, string login)
        {
            IpAddress = ipAddress;
            Login = login;
            // Starting at the cached current time makes a new user count as browsing for its first
            // 10 seconds.
            LastRequestTime = CompasStaticVars.CachedNow;
            RequestCounter = 0;
        }

        public string GetKey()
        {
            return IpAddress + Login;
        }

        public override string ToString()
        {
            return IpAddress.PadRight(16) + Login.PadRight(16) +
                   LastRequestTime.ToString("s", CompasStaticVars.TheCultureInfo).PadRight(25) +
                   RequestCounter.ToString(CultureInfo.InvariantCulture).PadRight(8) +
                   IsBrowsing.ToString(CultureInfo.InvariantCulture).PadRight(10);
        }

        /// <summary>
        /// Пользователь активен в последние 10 секунд.
        /// </summary>
        public bool IsBrowsing
        {
            // The limit is strictly under 10 seconds, so a request 9.5 s ago gives true and one
            // exactly 10 s ago gives false.
            get { return (CompasStaticVars.CachedNow - LastRequestTime).TotalSeconds < 10; }
        }
    }
}
