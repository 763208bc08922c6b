using System.Security.Cryptography;
using System.Text;

namespace ZalmeMex.Authentication
{
    /// <summary>
    /// One login of the controller. The password is kept either as plain text (Password) or, when
    /// Password is empty, only as its MD5 hash (Hash); Authenticator.Authenticate checks whichever
    /// is in use. EncPassword is the form written back to the configuration.
    /// </summary>
    public class UserInfo
    {
        public int Id;
        public string Username;
        public string Password;
        public byte[] Hash;
        public string EncPassword;

        public UserInfo(int id, string username, string password)
        {
            Id = id;
            Username = username;
            Password = password;
            EncPassword = password;
            using (MD5 md5 = MD5.Create())
            {
                Hash = md5.ComputeHash(new UTF8Encoding(false, false).GetBytes(password));
            }
        }

        /// <summary>
        /// Keeps only the MD5 hash given in hex (32 characters); the plain password is cleared.
        /// </summary>
        public void SetHashAndResetPassword(string hexHash)
        {
            var hash = new byte[hexHash.Length / 2];
            for (int i = 0; i < hash.Length; i++)
            {
                hash[i] = byte.Parse(hexHash.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
            }
            Hash = hash;
            Password = "";
            EncPassword = "";
        }
    }
}
