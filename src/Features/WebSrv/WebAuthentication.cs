/*
 * Holds the web server's authentication settings and forwards credential checks to the
 * authentication manager. The mode setting is a configurable enum entry that starts as basic
 * access and takes its display strings from DicoAutModes. Each attempt to change the mode goes
 * through PreCheckSetAuthenticationMode. Login, token and user lookups pass straight to
 * AuthenticationMgr or its TokenMgr.
 */
using System.Collections.Generic;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv;
using ZalmeMex.Authentication;

namespace ZalmeMex.Features.WebSrv
{
    public class WebAuthentication
    {
        public enum AuthenticationMode
        {
            BasicAccess = 0,
            DigestAccess = 1,
            RadiusAndBasic = 2,
            Invalid = 3,
            Token = 4
        }
        /// <summary>
        /// Invalid has no display string in this map.
        /// </summary>
        public static Dictionary<AuthenticationMode, IStrPtr> DicoAutModes = new Dictionary<AuthenticationMode, IStrPtr>()
        {
            {AuthenticationMode.BasicAccess, InternalStr.New("Basic access")},
            {AuthenticationMode.DigestAccess, InternalStr.New("Digest access")},
            {AuthenticationMode.RadiusAndBasic, InternalStr.New("Radius + Basic")},
            {AuthenticationMode.Token, InternalStr.New("Token access")},
        };
        public EntStringEnumCf<AuthenticationMode> EntAuthMode;
        private WebServer _webServer;
        private AuthenticationMgr _authenticationMgr;
        private CompasGlobals _compasGlobals;
        /// <summary>
        /// Starts enabled (true).
        /// </summary>
        public readonly EntBoolCf WebSecurityEnabled;

        public WebAuthentication(WebServer webServer, AuthenticationMgr authenticationMgr, CompasGlobals compasGlobals)
        {
            _webServer = webServer;
            _authenticationMgr = authenticationMgr;
            _compasGlobals = compasGlobals;
            WebSecurityEnabled = new EntBoolCf(true);
            EntAuthMode = new EntStringEnumCf<AuthenticationMode>(AuthenticationMode.BasicAccess, DicoAutModes, null)
            {
                Precheck = PreCheckSetAuthenticationMode
            };
        }

        public AuthenticationMode TheAuthenticationMode
        {
            get { return EntAuthMode.Value; }
        }

        /// <summary>
        /// Refreshes the manager's mode first. It then refuses Radius + Basic without the
        /// Cybersecurity license option, and refuses any change while some user has a hashed
        /// password; otherwise it allows the change. The license check runs first, so a Radius
        /// request without the license reports NeedLicense even when hashed passwords exist.
        /// </summary>
        private SetValueCode PreCheckSetAuthenticationMode(AuthenticationMode anAuth)
        {
            _authenticationMgr.RefreshAuthenticationMode();
            if (!_compasGlobals.MyLicense.HasOption(License.LicInfo.Cybersecurity) && anAuth == AuthenticationMode.RadiusAndBasic)
            {
                return SetValueCode.NeedLicense;
            }
            if (_authenticationMgr.SomeUsersHaveHashedPassword)
            {
                return SetValueCode.CommandCanceled;
            }
            return SetValueCode.Ok;
        }

        public Token AuthenticateWithToken(string token)
        {
            return _authenticationMgr.TokenMgr.GetToken(token);
        }

        /// <summary>
        /// Passes null as Login's third argument and returns only the Token from its result.
        /// </summary>
        public Token AuthenticateGetToken(string login, string password)
        {
            return _authenticationMgr.TokenMgr.Login(login, password, null).Token;
        }

        /// <summary>
        /// tooManyAttempts and challenged are set by the manager's Authenticate.
        /// </summary>
        public UserInfo Authenticate(string authLogin, string authPassword, out bool tooManyAttempts, out bool challenged)
        {
            return _authenticationMgr.Authenticate(authLogin, authPassword, out tooManyAttempts, out challenged);
        }


        public UserInfo GetUserNameId(string digestUsername)
        {
            return _authenticationMgr.GetUserByName(digestUsername);
        }

        /// <summary>
        /// Indexes CompasUsers by the given id and returns that user's DecryptedPassword as an
        /// object.
        /// </summary>
        public object GetUserPassword(int tempAuthId)
        {
            return _authenticationMgr.CompasUsers[tempAuthId].DecryptedPassword;
        }
    }
}
