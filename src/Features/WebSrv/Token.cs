using System;
using ZalmeMex.Authentication;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// A login of the token mode (GARDERA-TOKEN cookie): the user it stands for and, when it was made
    /// for a request, the hash of that request's session (client address and user agent).
    /// </summary>
    public class Token
    {
        public readonly string TokenStr;
        public readonly UserInfo UserInfo;
        private readonly byte[] _sessionHash;
        public DateTime LastUse;

        public Token(UserInfo userInfo, byte[] sessionHash)
        {
            TokenStr = Guid.NewGuid().ToString("N");
            UserInfo = userInfo;
            _sessionHash = sessionHash;
            LastUse = TimeMgr.CachedNow;
        }

        /// <summary>
        /// A token made without a request holds no session hash and is valid for any request.
        /// </summary>
        public bool IsValidHashForRequest(HttpReq httpReq)
        {
            if (_sessionHash == null)
            {
                return true;
            }
            var hash = httpReq.GetSessionHash();
            if (hash.Length != _sessionHash.Length)
            {
                return false;
            }
            for (int i = 0; i < hash.Length; i++)
            {
                if (hash[i] != _sessionHash[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
