using System.Security.Cryptography;
using System.Text;
using ZalmeMex.Features.Authentication;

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

        /// <summary>
        /// What the login may reach in the pages that check a level: admin (Id 0) everything, the
        /// other users what each equipment allows them (Custom).
        /// </summary>
        public AuthLevel AuthLevel;

        public UserInfo(int id, string username, string password)
        {
            Id = id;
            Username = username;
            Password = password;
            EncPassword = password;
            AuthLevel = id == 0 ? AuthLevel.Admin : AuthLevel.Custom;
            using (MD5 md5 = MD5.Create())
            {
                Hash = md5.ComputeHash(new UTF8Encoding(false, false).GetBytes(password));
            }
        }

        /// <summary>
        /// The password in plain text, as the digest login needs it; empty when only the hash is
        /// kept.
        /// </summary>
        public string DecryptedPassword
        {
            get { return Password; }
        }

        public static string BytesToHex(byte[] bytes)
        {
            return Authenticator.BytesToHex(bytes);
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
