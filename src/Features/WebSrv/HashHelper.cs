using System.Security.Cryptography;
using System.Text;
using ZalmeMex.Authentication;

namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// The text encoding of the digest login's hashes, and the MD5 of a text, which HttpReq takes
    /// as the hash of a session (client address and user agent).
    /// </summary>
    public static class HashHelper
    {
        public static readonly Encoding Encoding = Authenticator.Encoding;

        public static byte[] ComputeMd5(string text)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                return md5.ComputeHash(Encoding.GetBytes(text));
            }
        }
    }
}
