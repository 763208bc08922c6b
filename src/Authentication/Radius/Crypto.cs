/*
 * Hides a clear-text password for a RADIUS PAP request. Each 16-byte block of the padded password
 * is XORed with an MD5 digest. The first digest is taken over the shared secret followed by the
 * request authenticator, and each later one over the secret followed by the previous output block.
 * SecretWith builds the byte input for every digest, so both the secret encoding and the chaining
 * rest on it.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using ZalmeMex.Helpers;

namespace ZalmeMex.Authentication.Radius
{
    internal static class Crypto
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Byte[] GeneratePapPw(String clearTextPw, String sharedSecret, Byte[] requestAuthenticator)
        {
            Byte[] toCrypt = SecretWith(sharedSecret, requestAuthenticator);
            MD5 md5 = new MD5CryptoServiceProvider();
            Byte[] crypted = md5.ComputeHash(toCrypt);
            String hexStr = Utils.ToHexString(crypted);
            // The block count rounds up. A 20-character password gives 1, then 2 iterations and a
            // 32-byte result, and the last 12 bytes of block two are digest bytes XORed with zero.
            // An empty password gives an empty array.
            Int32 iterations = clearTextPw.Length / 16;
            if ((clearTextPw.Length % 16) != 0) iterations++;
            Byte[] hexReadyPw = new Byte[iterations * 16];

            for (int i = 0; i < iterations; i++)
            {
                String singlePwPart = "";
                if (clearTextPw.Length < (i + 1) * 16)
                    singlePwPart = clearTextPw.Substring(i * 16, (clearTextPw.Length - (i * 16)));
                else
                    singlePwPart = clearTextPw.Substring(i * 16, 16);

                for (int j = 0; j <= 15; j++)
                {
                    Int32 a, b, c;
                    // Digest byte j is read back as the two hex characters at position 2*j, parsed
                    // in base 16.
                    if ((2 * j) > hexStr.Length)
                        a = 0;
                    else
                        a = Convert.ToInt32(hexStr.Substring(2 * j, 2), 16);
                    if (j >= singlePwPart.Length)
                        b = 0;
                    else
                        b = singlePwPart[j];
                    c = a ^ b;
                    hexReadyPw[(i * 16) + j] = (byte) c;
                }
                // The block just produced keys the next digest, so the blocks must be built in
                // order.
                Byte[] temp = new byte[16];
                Array.Copy(hexReadyPw, i * 16, temp, 0, 16);
                toCrypt = SecretWith(sharedSecret, temp);
                md5 = new MD5CryptoServiceProvider();
                crypted = md5.ComputeHash(toCrypt);
                hexStr = Utils.ToHexString(crypted);
            }
            return hexReadyPw;
        }

        private static Byte[] SecretWith(String sharedSecret, Byte[] data)
        {
            // Encoding.Default depends on the platform, so the secret's bytes must match what the
            // server uses.
            Byte[] secret = Encoding.Default.GetBytes(sharedSecret);
            Byte[] result = new Byte[secret.Length + data.Length];
            Array.Copy(secret, 0, result, 0, secret.Length);
            Array.Copy(data, 0, result, secret.Length, data.Length);
            return result;
        }
    }
}
