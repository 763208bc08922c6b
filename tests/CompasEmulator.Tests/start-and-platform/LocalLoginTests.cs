/*
 * Builds the static user list from a default admin password and checks logins against it.
 * Authenticate returns the user's index (admin 0, userN N), or -1 for a wrong password or an
 * unknown user. A user whose password is replaced by an MD5 hash still logs in and blocks the
 * switch to digest access.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZalmeMex.Authentication;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    // The user list is static: these tests give it back as they found it, for the program started by later tests.
    public class LocalLoginTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test copies the list as it found it
        /// and Dispose puts that copy back.
        /// </summary>
        private readonly List<UserInfo> _savedUsers = new List<UserInfo>(Authenticator.CompasUsers);

        public void Dispose()
        {
            Authenticator.CompasUsers.Clear();
            Authenticator.CompasUsers.AddRange(_savedUsers);
        }

        static void InitUsers(string defaultPassword)
        {
            // A CompasGlobals without its constructor: Init only reads DefaultAdminPassword.
            var globals = (CompasGlobals)FormatterServices.GetUninitializedObject(typeof(CompasGlobals));
            globals.DefaultAdminPassword = defaultPassword;
            // Clearing first means Init starts from an empty list rather than adding to users left
            // by another test.
            Authenticator.CompasUsers.Clear();
            new Authenticator(globals).Init();
        }

        [Fact]
        public void AdminAndUsersOneToFiveLogInWithTheDefaultPassword()
        {
            InitUsers("pw-of-test");
            Assert.Equal(0, Authenticator.Authenticate("admin", "pw-of-test"));
            Assert.Equal(5, Authenticator.Authenticate("user5", "pw-of-test"));
            Assert.Equal(-1, Authenticator.Authenticate("admin", "wrong"));
            Assert.Equal(-1, Authenticator.Authenticate("user6", "pw-of-test"));
            // The SNMP form takes login and password as one "login:password" string and returns
            // the same index as Authenticate.
            Assert.Equal(0, Authenticator.AuthenticateSNMPLogPass("admin:pw-of-test"));
        }

        [Fact]
        public void AUserKeptAsMd5HashLogsInAndForbidsDigestAccess()
        {
            InitUsers("pw-of-test");
            var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("secret"));
            Authenticator.CompasUsers[2].SetHashAndResetPassword(Authenticator.BytesToHex(hash));

            Assert.Equal(2, Authenticator.Authenticate("user2", "secret"));
            Assert.Equal(-1, Authenticator.Authenticate("user2", "pw-of-test"));
            // With user 2 kept only as a hash, the request to switch to digest access returns
            // false.
            Assert.False(Authenticator.SetAuthenticationMode(Authenticator.AuthenticationMode.DigestAccess));
            // For a hashed user, the stored pair gives the hex hash in place of a password.
            Assert.Equal("user2:" + Authenticator.BytesToHex(hash), Authenticator.GetStringLogPassword(2));
        }
    }
}
