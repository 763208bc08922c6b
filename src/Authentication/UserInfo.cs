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

        /// <summary>
        /// The login as the configuration keeps it: "name:password", or "name:hash" when only the
        /// hash is kept.
        /// </summary>
        public string GetStringLogPassword()
        {
            if (Password == "")
            {
                return Username + ":" + Authenticator.BytesToHex(Hash);
            }
            return Username + ":" + EncPassword;
        }

        /// <summary>
        /// Takes a login "name:password" from the configuration; a text without ':' is refused.
        /// </summary>
        public ZalmeMex.Elements.SomeEnum.SetValueCode UpdateFromConfig(string nameAndPassword)
        {
            int iDotPoint = nameAndPassword.IndexOf(':');
            if (iDotPoint < 0)
            {
                return ZalmeMex.Elements.SomeEnum.SetValueCode.InvalidData;
            }
            var updated = new UserInfo(Id, nameAndPassword.Substring(0, iDotPoint), nameAndPassword.Substring(iDotPoint + 1));
            Username = updated.Username;
            Password = updated.Password;
            EncPassword = updated.EncPassword;
            Hash = updated.Hash;
            return ZalmeMex.Elements.SomeEnum.SetValueCode.Ok;
        }
    }
}
