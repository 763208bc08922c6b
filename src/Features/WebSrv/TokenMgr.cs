using System;
using System.Collections.Generic;
using ZalmeMex.Authentication;
using ZalmeMex.Entry;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// The tokens of the token login mode: Login makes one for a user whose login and password
    /// pass, GetToken finds it again while it has been used within EntTokenTimeOutMinutes, Delete
    /// ends it (logout).
    /// </summary>
    public class TokenMgr
    {
        /// <summary>
        /// What Login answers: the token, null when the login or password was refused.
        /// </summary>
        public class LoginResult
        {
            public Token Token;
        }

        private readonly AuthenticationMgr _authenticationMgr;
        private readonly Dictionary<string, Token> _tokens = new Dictionary<string, Token>();

        public readonly EntUintCf EntTokenTimeOutMinutes = new EntUintCf(30, 1, 10080);

        public TokenMgr(AuthenticationMgr authenticationMgr)
        {
            _authenticationMgr = authenticationMgr;
        }

        public LoginResult Login(string login, string password, HttpReq httpReq)
        {
            bool tooManyAttempts;
            bool challenged;
            UserInfo user = _authenticationMgr.Authenticate(login, password, out tooManyAttempts, out challenged);
            if (user == null)
            {
                return new LoginResult();
            }
            var token = new Token(user, httpReq == null ? null : httpReq.GetSessionHash());
            lock (_tokens)
            {
                _tokens[token.TokenStr] = token;
            }
            return new LoginResult { Token = token };
        }

        public Token GetToken(string tokenStr)
        {
            if (string.IsNullOrEmpty(tokenStr))
            {
                return null;
            }
            lock (_tokens)
            {
                Token token;
                if (!_tokens.TryGetValue(tokenStr, out token))
                {
                    return null;
                }
                if (TimeMgr.CachedNow - token.LastUse > TimeSpan.FromMinutes(EntTokenTimeOutMinutes.Value))
                {
                    _tokens.Remove(tokenStr);
                    return null;
                }
                token.LastUse = TimeMgr.CachedNow;
                return token;
            }
        }

        public void Delete(string tokenStr)
        {
            if (string.IsNullOrEmpty(tokenStr))
            {
                return;
            }
            lock (_tokens)
            {
                _tokens.Remove(tokenStr);
            }
        }
    }
}
