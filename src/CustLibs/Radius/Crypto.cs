/*
 * Hides a password for a RADIUS User-Password attribute by XORing it, 16 bytes at a time, with an
 * MD5 keystream. The first block's key is MD5 of the shared secret followed by the request
 * authenticator. Each later block's key is MD5 of the secret followed by the previous encrypted
 * block, so the blocks must be produced in order.
 */
namespace ZalmeMex.CustLibs.Radius
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    internal static class Crypto
    {
        /// <summary>
        /// ISO-8859-1 maps each byte value 0 to 255 to the char of the same value and back, so
        /// authenticator and ciphertext bytes pass through strings unchanged.
        /// </summary>
        private static readonly Encoding _encoding = Encoding.GetEncoding("ISO-8859-1");

        public static byte[] GeneratePapPw(string clearTextPw, string sharedSecret, byte[] requestAuthenticator)
        {
            var toBeEncrypted = sharedSecret + _encoding.GetString(requestAuthenticator, 0, requestAuthenticator.Length);
            var md5 = new MD5CryptoServiceProvider();
            var encrypted = md5.ComputeHash(_encoding.GetBytes(toBeEncrypted));
            var hexString = Utils.ToHexString(encrypted);

            // padding
            var numBlks = clearTextPw.Length / 16;
            // Rounds up to whole blocks: a 20-char password gives 2 blocks and a 32-byte result,
            // while an empty password gives 0 blocks and an empty array.
            if (clearTextPw.Length % 16 != 0)
            {
                numBlks++;
            }

            var pwArray = new byte[numBlks * 16];

            for (var blkIdx = 0; blkIdx < numBlks; blkIdx++)
            {
                var pwBlk = "";
                if (clearTextPw.Length < (blkIdx + 1) * 16)
                {
                    pwBlk = clearTextPw.Substring(blkIdx * 16, clearTextPw.Length - blkIdx * 16);
                }
                else
                {
                    pwBlk = clearTextPw.Substring(blkIdx * 16, 16);
                }


                for (var j = 0; j <= 15; j++)
                {
                    int c1;
                    if (2 * j > hexString.Length)
                    {
                        c1 = 0;
                    }
                    else
                    {
                        // The digest is read back from its hex text, two hex digits per byte.
                        c1 = Convert.ToInt32(hexString.Substring(2 * j, 2), 16);
                    }

                    int c2;
                    // Past the end of a short last block the password byte is 0, so the output
                    // there is the keystream byte itself, which acts as zero padding.
                    if (j >= pwBlk.Length)
                    {
                        c2 = 0;
                    }
                    else
                    {
                        c2 = pwBlk[j];
                    }

                    var c3 = c1 ^ c2;
                    pwArray[blkIdx * 16 + j] = (byte)c3;
                }

                var prevAuthenticator = new byte[16];

                // The block just encrypted becomes the input for the next block's key.
                Array.Copy(pwArray, blkIdx * 16, prevAuthenticator, 0, 16);
                var toBeEncryptedString = sharedSecret + _encoding.GetString(prevAuthenticator, 0, prevAuthenticator.Length);
                var md5b = new MD5CryptoServiceProvider();
                encrypted = md5b.ComputeHash(_encoding.GetBytes(toBeEncryptedString));
                hexString = Utils.ToHexString(encrypted);
            }

            return pwArray;
        }
    }
}
