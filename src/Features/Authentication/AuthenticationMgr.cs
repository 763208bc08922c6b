using System.Collections.Generic;
using System.Text;
using ZalmeMex.Authentication;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Authentication
{
    /// <summary>
    /// The logins as the Features files ask for them, on the controller's users of the
    /// Authenticator (admin and user1 to user5): the check of a login and password, the users by
    /// name, and the fixed users that internal operations, a disabled web security and the
    /// unprotected pages act as.
    /// </summary>
    public class AuthenticationMgr
    {
        public static string DefaultAdmin = "admin";

        /// <summary>
        /// The default password of the controller's users (CompasGlobals.DefaultAdminPassword).
        /// </summary>
        public static string DefaultAdminPassword { get; private set; }

        public static readonly Encoding Encoding = Authenticator.Encoding;

        /// <summary>
        /// Set true, each equipment gives its own rights to each user; it needs the Syneno
        /// licence option, which Equipment checks beside it.
        /// </summary>
        public static bool WithAuthCustomPerEqu = false;

        public static readonly UserInfo UserInternalOperation = new UserInfo(0, "internal", "") { AuthLevel = AuthLevel.Admin };
        public static readonly UserInfo UserNoSecurity = new UserInfo(0, "nosecurity", "") { AuthLevel = AuthLevel.Admin };
        public static readonly UserInfo UserUnprotected = new UserInfo(-1, "unprotected", "") { AuthLevel = AuthLevel.None };

        private readonly CompasGlobals _compasGlobals;

        /// <summary>
        /// The tokens of the token login mode.
        /// </summary>
        public readonly TokenMgr TokenMgr;

        public AuthenticationMgr(CompasGlobals compasGlobals)
        {
            _compasGlobals = compasGlobals;
            TokenMgr = new TokenMgr(this);
            DefaultAdminPassword = compasGlobals.DefaultAdminPassword;
        }

        public List<UserInfo> CompasUsers
        {
            get { return Authenticator.CompasUsers; }
        }

        /// <summary>
        /// True while a user keeps only the MD5 hash of its password: the digest login needs the
        /// plain password, so the web stays on basic login.
        /// </summary>
        public bool SomeUsersHaveHashedPassword
        {
            get { return Authenticator.Md5PasswordHashStillInUse; }
        }

        public void RefreshAuthenticationMode()
        {
            Authenticator.RefreshAuthenticationMode();
        }

        /// <summary>
        /// The user of this login and password, or null. The Authenticator neither counts failed
        /// attempts nor challenges, so both come back false.
        /// </summary>
        public UserInfo Authenticate(string login, string password, out bool tooManyAttempts, out bool challenged)
        {
            tooManyAttempts = false;
            challenged = false;
            int id = Authenticator.Authenticate(login, password);
            return id < 0 ? null : CompasUsers[id];
        }

        public UserInfo GetUserByName(string name)
        {
            int id = Authenticator.GetUserNameId(name);
            return id < 0 ? null : CompasUsers[id];
        }
    }
}
