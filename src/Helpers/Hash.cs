/*
 * Computes SHA-256 digests of files by streaming them through a BouncyCastle digest in fixed-size
 * chunks, optionally appending caller-supplied bytes after the file contents, and renders digests
 * as hex text. Each method builds its own digest, so calls share no state.
 */
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;
using System.IO;

namespace ZalmeMex.Helpers
{
    public class Hash
    {
        public static byte[] GetSha256ForFile(string filename)
        {
            var digest = new Sha256Digest();
            var hash = new byte[digest.GetDigestSize()];
            var buffer = new byte[4092];
            
            // ReadWrite sharing lets the file be hashed while other handles still have it open for
            // writing.
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                int size;
                while ((size = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    digest.BlockUpdate(buffer, 0, size);
                }
                
                digest.DoFinal(hash, 0);
            }

            return hash;
        }

        public static byte[] GetSha256ForFileWithExtraBytes(string filename, byte[] extraBytes)
        {
            var digest = new Sha256Digest();
            var hash = new byte[digest.GetDigestSize()];
            var buffer = new byte[4092];
            
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                int size;
                while ((size = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    digest.BlockUpdate(buffer, 0, size);
                }

                // Fed after the last file chunk, so the result is SHA-256 of the file bytes
                // followed by extraBytes.
                digest.BlockUpdate(extraBytes, 0, extraBytes.Length);
                digest.DoFinal(hash, 0);
            }

            return hash;
        }

        public static string ToHexString(byte[] bytes)
        {
            // A 32-byte SHA-256 result becomes 64 hex characters.
            return Hex.ToHexString(bytes);
        }
    }
}
