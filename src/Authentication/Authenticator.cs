/*
 * Holds a fixed table of six user accounts in a static list and checks login credentials against
 * it. Init fills slots 0 to 5, all with the globals' default admin password. UpdateFromConfig
 * later overwrites one slot from a "name:secret" string and picks the storage form by the length
 * of the secret. Authenticate finds the name and compares either the MD5 of the given password
 * with the stored hash, or the plain text. RefreshAuthenticationMode recomputes the flag that
 * blocks switching to digest access, and it runs after every config update.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Authentication
{
    public class Authenticator
    {
        /// <summary>
        /// Shared by every instance; a user's id is its index in this list, so Init must run before
        /// UpdateFromConfig or GetStringLogPassword index into it, or they throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static List<UserInfo> CompasUsers = new List<UserInfo>();
        private readonly CompasGlobals _compasMonitoringGlobals;
        public static AuthenticationMode TheAuthenticationMode = AuthenticationMode.BasicAccess;
        /// <summary>
        /// Set by RefreshAuthenticationMode to true when any account has a non-empty name and an
        /// empty Password; while true, SetAuthenticationMode refuses DigestAccess.
        /// </summary>
        public static bool Md5PasswordHashStillInUse = false;
        public enum AuthenticationMode
        {
            BasicAccess,
            DigestAccess
        }
        public Authenticator(CompasGlobals compasMonitoringGlobals)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }
        public void Init()
        {
            // The slot ids 0 to 5 match the list indexes, which is the range UpdateFromConfig and
            // GetStringLogPassword accept.
            CompasUsers.Add(new UserInfo(0, "admin", _compasMonitoringGlobals.DefaultAdminPassword));
            CompasUsers.Add(new UserInfo(1, "user1", _compasMonitoringGlobals.DefaultAdminPassword));
            CompasUsers.Add(new UserInfo(2, "user2", _compasMonitoringGlobals.DefaultAdminPassword));
            CompasUsers.Add(new UserInfo(3, "user3", _compasMonitoringGlobals.DefaultAdminPassword));
            CompasUsers.Add(new UserInfo(4, "user4", _compasMonitoringGlobals.DefaultAdminPassword));
            CompasUsers.Add(new UserInfo(5, "user5", _compasMonitoringGlobals.DefaultAdminPassword));
        }

        /// <summary>
        /// Refreshes first so the flag reflects the current accounts; BasicAccess is always
        /// accepted, DigestAccess only when the flag is false, otherwise false is returned and the
        /// mode stays as the refresh left it.
        /// </summary>
        public static bool SetAuthenticationMode(AuthenticationMode anAuth)
        {
            RefreshAuthenticationMode();
            if (anAuth == AuthenticationMode.BasicAccess)
            {
                TheAuthenticationMode = AuthenticationMode.BasicAccess;
                return true;
            }
            if (Md5PasswordHashStillInUse == false)
            {
                TheAuthenticationMode = anAuth;
                return true;
            }
            return false;
        }
        public static void RefreshAuthenticationMode()
        {
            bool aNonMd5UsacePresentIsOn = false;
            for (int i = 0; i < CompasUsers.Count; i++)
            {
                // An empty Password is how an account stored as a hash is marked, which is the
                // same test Authenticate uses; such an account forces BasicAccess.
                if (CompasUsers[i].Username != "" && CompasUsers[i].Password == "")
                {
                    TheAuthenticationMode = AuthenticationMode.BasicAccess;
                    aNonMd5UsacePresentIsOn = true;
                }
            }
            Md5PasswordHashStillInUse = aNonMd5UsacePresentIsOn;
        }
        /// <summary>
        /// Returns the first index whose name matches exactly (ordinal, case-sensitive), or -1 when
        /// none does.
        /// </summary>
        public static int GetUserNameId(string name)
        {
            for (int i = 0; i < CompasUsers.Count; i++)
            {
                if(CompasUsers[i].Username == name)
                {
                    return i;
                }
            }
            return -1;
        }
        public void UpdateFromConfig(int num, string nameHash)
        {
            // security checkups
            if (num < 0 || num > 5)
            {
                return;
            }
            // end security checkups
            int iDotPoint = nameHash.IndexOf(':');
            // The colon must be at index 4 or later, so names shorter than four characters, or
            // strings with no colon (IndexOf gives -1), leave the slot unchanged; e.g.
            // "admin:secret" gives 5, name "admin", secret "secret".
            if (iDotPoint > 3)
            {
                // Drops the name and the first colon, so the secret may itself contain colons.
                string hash = nameHash.Remove(0, iDotPoint + 1);
                string name = nameHash.Substring(0, iDotPoint);
                CompasUsers[num].Username = name;
                // Length picks the form: "secret" (6 chars) is stored as plain Password, exactly
                // 32 goes to SetHashAndResetPassword, anything longer is kept in EncPassword.
                if (hash.Length < 32)
                {
                    CompasUsers[num].Password = hash;
                }
                else if (hash.Length == 32) // md5
                {
                    CompasUsers[num].SetHashAndResetPassword(hash);
                }
                else // byte array for the new authenticator
                {
                    CompasUsers[num].EncPassword = hash;
                }
            }
            // Runs even when the string was rejected above, so mode and SNMP users are recomputed
            // on every in-range call.
            RefreshAuthenticationMode();
            _compasMonitoringGlobals.Snmp.RefreshUsers();
        }
        /// <summary>
        /// Builds "name:value" for slots 0 to 5: hashed accounts give the uppercase hex of Hash,
        /// any other account gives EncPassword, not the plain Password.
        /// </summary>
        public static string GetStringLogPassword(int num)
        {
            if (num < 6 && num >= 0)
            {
                if (CompasUsers[num].Password == "")
                {
                    return CompasUsers[num].Username + ":" + BytesToHex(CompasUsers[num].Hash);
                }
                return CompasUsers[num].Username + ":" + CompasUsers[num].EncPassword;
            }
            return "error";
        }
        public static string BytesToHex(byte[] bytes)
        {
            // Two uppercase digits per byte, e.g. {0x0A, 0xFF} gives "0AFF"; a null array throws.
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Inverse of BytesToHex and accepts either letter case; "0aff" gives {0x0A, 0xFF}, while a
        /// non-hex pair makes byte.Parse throw FormatException.
        /// </summary>
        public static byte[] HexToBytes(string hex)
        {
            if (hex.Length % 2 != 0)
            {
                throw new ArgumentException("String must have an even length", "hex");
            }
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = byte.Parse(hex.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return result;
        }

        /// <summary>
        /// UTF-8 without a byte order mark; turns the password into bytes before hashing, so the
        /// stored hash must come from the same encoding.
        /// </summary>
        public static Encoding Encoding = new UTF8Encoding(false, false);
        /// <summary>
        /// One HashAlgorithm instance keeps internal state between calls, so Authenticate runs
        /// ComputeHash under a lock on it.
        /// </summary>
        public static MD5CryptoServiceProvider Md5 = new MD5CryptoServiceProvider();

        /// <summary>
        /// Compares lengths first, then bytes in order, and returns at the first mismatch.
        /// </summary>
        private static bool BytesEquals(byte[] array1, byte[] array2)
        {
            if (array1.Length != array2.Length)
            {
                return false;
            }
            for (int k = 0; k < array1.Length; k++)
            {
                if (array1[k] != array2[k])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the matching user's index, or -1 when the name or password is null, the name is
        /// unknown, or the password does not match.
        /// </summary>
        public static int Authenticate(string username, string password)
        {
            if (username == null)
            {
                return -1;
            }
            if (password == null)
            {
                return -1;
            }
            int i = GetUserNameId(username);
            if (i != -1)
            {
                // now we have to check for password :P
                if (CompasUsers[i].Password == "") // the password it stored as hash
                {
                    // Hashes the UTF-8 bytes of the password with MD5 and compares them with the
                    // stored Hash bytes.
                    lock (Md5)
                    {
                        if (BytesEquals(CompasUsers[i].Hash, Md5.ComputeHash(Encoding.GetBytes(password))))
                        {
                            return i; 
                        }
                        return -1;
                    }
                }
                if (CompasUsers[i].Password == password) // it's stored as plain text, sad :P
                {
                    return i;
                }

                return -1;
            }

            return -1;
        }

        public static int AuthenticateSNMPLogPass(string logpass)
        {
            // Split with a count of 2 breaks only at the first colon, so "user1:a:b" checks user
            // "user1" with password "a:b"; a string with no colon returns -1.
            string[] togo = logpass.Split(new[] { ':' }, 2);
            if (togo.Length != 2)
            {
                return -1;
            }
            return Authenticate(togo[0], togo[1]);
        }
    }
}
