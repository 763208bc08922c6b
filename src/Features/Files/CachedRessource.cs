/*
 * Holds one resource's uncompressed length plus optional raw and gzip byte caches.
 */
namespace ZalmeMex.Features.Files
{
    public class CachedRessource
    {
        public byte[] Bytes;
        public byte[] BytesGz;
        public readonly int Length;

        public CachedRessource(int length)
        {
            Length = length;
        }
    }
}
