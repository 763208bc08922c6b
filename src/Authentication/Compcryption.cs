/*
 * Encrypts UTF-8 text with Rijndael in CBC mode and returns it as Base64, and reverses that. Both
 * methods turn the key and IV strings into bytes the same way, so decryption needs exactly the key
 * and IV strings used for encryption.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZalmeMex.Authentication
{
    static class Compcryption
    {
        public static string EncryptString(string clearText, string strKey, string strIv)
        {
            var clearTextBytes = Encoding.UTF8.GetBytes(clearText);

            // The key is the first 32 UTF-8 bytes of strKey, a 256-bit key. A longer key is cut to
            // 32 bytes, and a key that encodes to fewer than 32 bytes makes Array.Copy throw
            // ArgumentException.
            var keyBytes = Encoding.UTF8.GetBytes(strKey);
            {
                var keyTempBytes = new byte[32];
                Array.Copy(keyBytes, keyTempBytes, 32);
                keyBytes = keyTempBytes;
            }
            // The IV bytes are used as given, so strIv must encode to the block size, 16 bytes by
            // default, or CreateEncryptor throws.
            var ivBytes = Encoding.UTF8.GetBytes(strIv);

            var rij = new RijndaelManaged { Mode = CipherMode.CBC };

            var encryptor = rij.CreateEncryptor(keyBytes, ivBytes);
            var msEncrypt = new MemoryStream();
            var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
            csEncrypt.Write(clearTextBytes, 0, clearTextBytes.Length);
            // FlushFinalBlock pads and writes the last block; without it, ToArray would return the
            // ciphertext without its final block.
            csEncrypt.FlushFinalBlock();
            var encrypted = msEncrypt.ToArray();
            msEncrypt.Close();
            csEncrypt.Close();
            return Convert.ToBase64String(encrypted);
        }
        public static string DecryptString(string cipherText, string strKey, string strIv)
        {
            var encrypted = Convert.FromBase64String(cipherText);

            // Same key rule as EncryptString: first 32 bytes, and shorter keys throw.
            var keyBytes = Encoding.UTF8.GetBytes(strKey);
            {
                var keyTempBytes = new byte[32];
                Array.Copy(keyBytes, keyTempBytes, 32);
                keyBytes = keyTempBytes;
            }
            var ivBytes = Encoding.UTF8.GetBytes(strIv);

            var rij = new RijndaelManaged { Mode = CipherMode.CBC };

            var decryptor = rij.CreateDecryptor(keyBytes, ivBytes);
            var msDecrypt = new MemoryStream(encrypted);
            var cDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
            // Once the padding is removed, the plaintext is never longer than the ciphertext, so a
            // buffer of encrypted.Length bytes is large enough.
            var decrypted = new byte[encrypted.Length];
            var lengthDecrypted = cDecrypt.Read(decrypted, 0, decrypted.Length);
            msDecrypt.Close();
            cDecrypt.Close();
            return Encoding.UTF8.GetString(decrypted, 0, lengthDecrypted);
        }
    }
}
