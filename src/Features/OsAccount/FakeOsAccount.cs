/*
 * Stands in for an OS account by keeping a login and a password hash in memory. A password change
 * reports success without touching the hash. SetNewHash replaces the stored hash. Every SSH key
 * operation reports that keys are unsupported.
 */
namespace ZalmeMex.Features.OsAccount
{
    public class FakeOsAccount : IOsAccount
    {
        private string _login;
        private string _hash;

        public FakeOsAccount(string login)
        {
            _hash = "FEFoejpfjzeofjopejfoezpfjez";//in case some better emulated account has a null hash
            _login = login;
        }

        public string Login
        {
            get { return _login; }
        }

        public string PasswordHash
        {
            get { return _hash; }
        }

        public string SShKey
        {
            get { return ""; }
        }

        public bool CanChangePassword { get { return true; } }
        public bool CanChangeSshKey { get { return false; } }
        public bool HasSshKey { get { return false; } }
        public bool HasPassword { get { return true; } }

        /// <summary>
        /// Reports success but leaves _hash unchanged.
        /// </summary>
        public bool SetNewPassword(string password)
        {
            return true;
        }

        public bool SetNewHash(string hash)
        {
            _hash = hash;
            return true;
        }

        /// <summary>
        /// Refuses every key, which matches CanChangeSshKey and HasSshKey being false.
        /// </summary>
        public bool AddSshKey(string sshKey)
        {
            return false;
        }

        public bool ClearSshKeys()
        {
            return false;
        }
    }
}
