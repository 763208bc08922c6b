/*
 * Keeps a user's credentials with the tick count of their last validation, to tell when
 * revalidation is due.
 */
using ZalmeMex.Monitoring;

namespace ZalmeMex.Authentication
{
    public class RadiusUserInfo
    {
        public string Name;
        public string Password;
        public int LastValidation;

        public RadiusUserInfo(string name, string password)
        {
            Name = name;
            Password = password;
            LastValidation = CompasStaticVars.CachedTickCount;
        }

        public bool UserRefreshRequired(int timeouts)
        {
            var delta = CompasStaticVars.CachedTickCount - LastValidation;
            // Example: timeouts 30 gives a threshold of 30000 ticks, so a delta of exactly 30000
            // still counts as fresh.
            return (delta) > (timeouts * 1000);
        }
    }
}
