/*
 * Collects named byte arrays as entries of one in-memory DotNetZip archive and returns the whole
 * archive as bytes, so every AddFile call must come before GetCompressedBytes.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Ionic.Zip;

namespace ZalmeMex.Helpers
{
    public class ZipMultipleFile
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ZipMultipleFile()
        {
            _zip = new ZipFile();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFile(string fileName, byte[] data)
        {
            _zip.AddEntry(fileName, data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] GetCompressedBytes()
        {
            var memory = new MemoryStream();
            _zip.Save(memory);
            // ToArray copies the whole stream contents, whatever the stream's position is after
            // Save.
            var compressed = memory.ToArray();
            return compressed;
        }

        private readonly ZipFile _zip;
    }
}
