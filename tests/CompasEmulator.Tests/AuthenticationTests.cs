using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZalmeMex.Authentication;
using ZalmeMex.CustLibs.Radius;

namespace CompasEmulator.Tests
{
    public class AuthenticationTests
    {
        const string Key = "0123456789abcdef0123456789abcdef";
        const string Iv = "fedcba9876543210";

        [Fact]
        public void CompcryptionDecryptsWhatItEncrypts()
        {
            var cipher = Compcryption.EncryptString("admin password é", Key, Iv);
            Assert.NotEqual("admin password é", cipher);
            Assert.Equal("admin password é", Compcryption.DecryptString(cipher, Key, Iv));
        }

        [Fact]
        public void RadiusPapPasswordIsXoredWithMd5OfSecretAndAuthenticator()
        {
            var authenticator = new byte[16];
            for (var i = 0; i < 16; i++) authenticator[i] = (byte)(i * 7);
            var hidden = Crypto.GeneratePapPw("compas", "secret", authenticator);

            // RFC 2865: one block, padded with zeros, each byte XORed with MD5(secret + authenticator).
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var b1 = MD5.Create().ComputeHash(latin1.GetBytes("secret" + latin1.GetString(authenticator)));
            Assert.Equal(16, hidden.Length);
            var clear = new byte[16];
            for (var i = 0; i < 16; i++) clear[i] = (byte)(hidden[i] ^ b1[i]);
            Assert.Equal("compas", latin1.GetString(clear).TrimEnd('\0'));
        }
    }
}
